using System;
using System.Collections.Generic;
using System.Linq;
using meltetix.Host;
using ServerStub;
using Xamarin.Forms;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>
    /// What the mission list's and the transport detail's tests share. Seed: mario.rossi has 12
    /// open details (201 INC at the warehouse is the next stop) and 2 closed ones from yesterday.
    /// </summary>
    public abstract class MissionTest : AppTest
    {
        protected ScreenSnapshot OpenMissionList(string user = "mario.rossi", string pin = "1234")
        {
            Login(user, pin);
            Until(() => Screen.Read().Find("MISSIONE") != null);
            Tap("MISSIONE");
            // The tile fades before it opens the list.
            Until(() => Screen.Read().PageType == "TransportPage");
            return Run("");
        }

        protected static List<ScreenItem> Rows(ScreenSnapshot screen)
        {
            return screen.Items.Where(i => i.Kind == "row").ToList();
        }

        protected ScreenItem Row(ScreenSnapshot screen, string text)
        {
            var row = Rows(screen).FirstOrDefault(r => r.Text.Contains(text));
            Assert.True(row != null, "no row '" + text + "' on:\n" + screen.Text);
            return row;
        }

        /// <summary>Lets the phone run until the condition holds (at most 10 s).</summary>
        protected static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Phone.Wait(TimeSpan.FromMilliseconds(100));
            Assert.True(condition(), "the phone didn't get there in time");
        }

        protected TransportDetailRecord ServerDetail(int id)
        {
            return Data.TransportDetails.First(d => d.IdTransportDetail == id);
        }

        protected List<StateChangeRecord> History(string action)
        {
            lock (Data.SyncRoot)
                return Data.StateHistory.Where(h => h.Action == action).ToList();
        }

    }

    /// <summary>
    /// The mission list (TransportPage): the load, the tabs, the search, the confirm read, the
    /// reloads, the errors, and the merge of a reload into the mission the phone holds.
    /// </summary>
    public class TransportPageTests : MissionTest
    {

        [Fact]
        public void ListShowsTheNextStopTheRowsAndBothTabs()
        {
            var screen = OpenMissionList();
            var header = screen.Find("IN CORSO");
            Assert.Contains("FA123BC | XA234BC | Deposito | 0 Km | PORTA IN MAGAZZINO | 07:30 - 08:30", header.Text);
            var rows = Rows(screen);
            Assert.Equal(11, rows.Count);
            Assert.Equal("row: 215 Km | * NUOVO *", rows[0].Text);
            Assert.Contains("142,8 Km | Congressi Torino | 14:00 - 15:30 | Via Nizza 280", rows[1].Text);
            var tomorrow = DateTime.Today.AddDays(1).ToString("dddd d MMMM yyyy").ToUpper();
            Assert.StartsWith("row: " + tomorrow + " | 228 Km", rows[2].Text);
            // The plates show again where the vehicles change (the rental has no trailer).
            Assert.EndsWith("120 Km | FA123BC | CONFERMA MODIFICA", rows[3].Text);
            // 502 and 602 are one group of two.
            Assert.Equal(2, rows.Count(r => r.Text.EndsWith("* NUOVO *") && r.Element is ViewCell cell
                && ((TransportViewModel)cell.BindingContext).NGrouped == 2));
            Assert.NotNull(screen.Find("DA COMPLETARE (12)"));

            screen = Tap("COMPLETATE (2)");
            rows = Rows(screen);
            Assert.Equal(2, rows.Count);
            Assert.Contains("Fiera Nord | 11:30 - 12:30", rows[0].Text);
            Assert.EndsWith("Completato | Alle: 12:25", rows[0].Text);
            Assert.Null(screen.Find("IN CORSO"));

            screen = Tap("DA COMPLETARE");
            Assert.Equal(11, Rows(screen).Count);
        }

        [Fact]
        public void SearchFiltersTheRowsByTheirNote()
        {
            OpenMissionList();
            // Most rows have no note: they don't match and don't stop the search.
            var screen = Type("Cerca", "BETA");
            var row = Rows(screen).Single();
            Assert.Equal(502, ((TransportViewModel)((ViewCell)row.Element).BindingContext).IDTransportDetail);

            screen = Type("Cerca", "");
            Assert.True(Rows(screen).Count >= 11);
        }

        [Fact]
        public void ConfirmReadSendsEveryOpenDetailToLet()
        {
            lock (Data.SyncRoot)
            {
                foreach (var detail in Data.TransportDetails.Where(d => d.IdEmployee == 1 && (d.IdState == 3 || d.IdState == 4)))
                    detail.IdState = 1;
            }
            var screen = OpenMissionList();
            var binder = (TransportPageViewBinder)screen.Page.BindingContext;
            // Enabled only once the last row has appeared (the screen shows every row).
            Phone.Ui.Invoke(() => binder.RefreshData());
            Assert.False(Phone.Ui.Invoke(() => binder.IsListScrolledToEnd));
            screen = Run("");
            Assert.True(Phone.Ui.Invoke(() => binder.IsListScrolledToEnd));

            Tap("CONFERMA LETTURA");
            Until(() => History("insert-all").Count == 12);
            Assert.All(History("insert-all"), h => Assert.Equal(3, h.IdState));
            Assert.Equal(new[] { 201, 202, 301, 302, 401, 402, 501, 502, 601, 602, 903, 904 },
                         History("insert-all").Select(h => h.IdTransportDetail).OrderBy(i => i));

            screen = Tap("refresh.png");
            Assert.False(screen.Shows("NUOVO"));
            Assert.False(screen.Shows("CONFERMA"));
            Assert.Contains("PROSSIMO", screen.Find("Deposito").Text);
        }

        [Theory]
        [InlineData("pull")]
        [InlineData("refresh.png")]
        [InlineData("push")]
        [InlineData("RICARICA")]
        public void EachReloadShowsTheServersMissionAgain(string how)
        {
            // The administrator (employee 3) has no details: his list is empty and offers RICARICA.
            var admin = how == "RICARICA";
            var screen = admin ? OpenMissionList("admin", "9999") : OpenMissionList();
            Assert.Equal(admin, screen.Shows("Elenco vuoto"));
            lock (Data.SyncRoot)
            {
                if (admin)
                    ServerDetail(301).IdEmployee = 3;
                else
                    ServerDetail(301).IdEmployee = 2;
            }
            switch (how)
            {
                case "pull":
                    screen = Run("pull " + Rows(screen)[0].Number);
                    Assert.False(((ListView)((Cell)Rows(screen)[0].Element).Parent).IsRefreshing);
                    break;
                case "push":
                    Run("push Missione | Aggiornata | UPDATE_MISSION=1");
                    screen = Run("tap 1");
                    break;
                default:
                    screen = Tap(how);
                    break;
            }
            if (admin)
                Assert.NotNull(screen.Find("DA COMPLETARE (1)"));
            else
                Assert.Contains("CANCELLATO", Row(screen, "215 Km").Text);
        }

        [Theory]
        [InlineData("server down")]
        [InlineData("session refused")]
        [InlineData("queued")]
        public void ReloadErrors(string error)
        {
            var screen = OpenMissionList();
            switch (error)
            {
                case "server down":
                    Server.StopAsync().GetAwaiter().GetResult();
                    screen = Tap("refresh.png");
                    Assert.Equal(11, Rows(screen).Count);
                    break;
                case "session refused":
                    Data.RevokeTokens();
                    screen = Tap("refresh.png");
                    Assert.Equal("LoginPage", screen.PageType);
                    Assert.Contains(screen.Dialogs, d => d.ToString().Contains("Sessione scaduta!"));
                    break;
                case "queued":
                    // The server no longer knows 302: its reading can't be delivered and stays
                    // queued, so the reload leaves the list as it is (a merge would cancel 302).
                    lock (Data.SyncRoot)
                        Data.TransportDetails.Remove(ServerDetail(302));
                    Run("tap " + Row(screen, "228 Km").Number);
                    Tap("PRESA VISIONE");
                    screen = Run("back");
                    Assert.True(DataHandlerManager.Instance.IsDataToSend);
                    screen = Tap("refresh.png");
                    Assert.Contains("Fiera Nord", Row(screen, "228 Km").Text);
                    Assert.False(screen.Shows("CANCELLATO"));
                    break;
            }
        }

        [Fact]
        public void ReloadMergesTheServersChangesIntoTheHeldMission()
        {
            OpenMissionList();
            lock (Data.SyncRoot)
            {
                ServerDetail(301).IdEmployee = 2;      // gone from the mission: cancelled here
                ServerDetail(401).IdState = 5;         // held as PIAMOD, closed by the office: archived
                ServerDetail(202).IdState = 4;         // held as LET: the phone's state stays
                Data.TransportDetails.Add(new TransportDetailRecord
                {
                    IdTransportDetail = 305, Code = "S-305", IdTransport = 3, Type = "U", IdLocation = 4, IdEmployee = 1,
                    Date = ServerData.ToDateString(DateTime.Today.AddDays(1)), FromTime = "150000", ToTime = "160000",
                    IdTruck1 = 1, IdTruck2 = 2, IdState = 1
                });
            }
            var screen = Tap("refresh.png");
            var mission = DataHandlerManager.Instance.Mission;
            Assert.Equal(EN_TRANSPORT_STATE.CAN, mission.GetDetail(301).StateCode);
            Assert.Contains("CANCELLATO", Row(screen, "215 Km").Text);
            Assert.Contains(mission.Archived, t => t.IDTransportDetail == 401);
            Assert.DoesNotContain(mission.Active, t => t.IDTransportDetail == 401);
            Assert.Equal(EN_TRANSPORT_STATE.LET, mission.GetDetail(202).StateCode);
            // A new open detail comes in as changed, for the driver to confirm.
            Assert.Equal(EN_TRANSPORT_STATE.PIAMOD, mission.GetDetail(305).StateCode);
            Assert.NotNull(screen.Find("COMPLETATE (3)"));
        }
    }
}
