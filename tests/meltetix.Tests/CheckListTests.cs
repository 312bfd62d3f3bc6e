using System;
using System.Linq;
using meltetix.Host;
using ServerStub;
using Xamarin.Essentials;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>The truck check list report (PopupCheckList) from the home page's check tile.</summary>
    public class CheckListTests : AppTest
    {
        /// <summary>The check a row of the list shows, or null.</summary>
        static CheckViewModel CheckOf(ScreenItem item)
        {
            // A row is recognised by the view model bound to its cell. Items that are not cells,
            // or are bound to something else, give null, so headers and buttons drop out of the
            // filters below.
            return (item.Element as Xamarin.Forms.Cell)?.BindingContext as CheckViewModel;
        }

        /// <summary>Logs in as the driver and opens the check list once it is loaded.</summary>
        ScreenSnapshot OpenCheckList()
        {
            Login();
            Eventually.Shows(s => s.PageType == "HomePage");
            Tap("Check");
            // This waits for a bound check row and not just the page type, because the checks
            // arrive from the server after the popup is already shown.
            return Eventually.Shows(s => s.PageType == "PopupCheckList" && s.Items.Any(i => CheckOf(i) != null));
        }

        /// <summary>Ticks the check with that description (a tap on its row).</summary>
        ScreenSnapshot Tick(string description)
        {
            // First throws when no row has that description. Tapping a row that is already ticked
            // unticks it, which the main test relies on.
            var row = Screen.Read().Items.First(i => CheckOf(i)?.Description == description);
            return Run("tap " + row.Number);
        }

        ScreenSnapshot PickTruck(string plate)
        {
            // The placeholder text opens the truck list, and the plate's row is then tapped within
            // it.
            Tap("veicolo non selezionato");
            return Tap(plate);
        }

        ScreenSnapshot WriteNote(string note)
        {
            Tap("nessuna nota");
            Type("editor", note);
            return Tap("confirmok");
        }

        ReportRecord[] Reports()
        {
            // The records are copied while the lock is held, so assertions work on a snapshot even
            // if the server adds a report meanwhile.
            lock (Data.SyncRoot)
                return Data.Reports.ToArray();
        }

        [Fact]
        public void ReportOfTickedChecksTruckAndNoteReachesTheServer()
        {
            var screen = OpenCheckList();
            string[] checks;
            lock (Data.SyncRoot)
            {
                // The descriptions are read before check 99 is added, so the first assertion
                // covers only the seeded checks and the pull must bring in the new one.
                checks = Data.Checks.Select(c => c.Description).ToArray();
                // Pulling the list reloads it from the server.
                Data.Checks.Add(new CheckRecord { IdCheck = 99, Description = "Estintore presente" });
            }
            Assert.All(checks, c => Assert.True(screen.Shows(c), c));
            Run("pull");
            Eventually.Shows(s => s.Shows("Estintore presente"));

            // checks[1] is ticked twice and so ends unticked. The report must then hold only
            // checks[0] and 99, in the order they were ticked.
            Tick(checks[0]);
            Tick("Estintore presente");
            Tick(checks[1]);
            Tick(checks[1]);
            Tap("veicolo non selezionato");
            screen = Screen.Read();
            // The trucks of today's mission only.
            Assert.True(screen.Shows("FA 123 BC") && screen.Shows("XA 234 BC") && !screen.Shows("GC 789 FG"), screen.Text);
            Tap("XA 234 BC");
            WriteNote("Specchio destro incrinato");
            // This is taken just before CONFERMA, so the report's date and time must fall between
            // it and the end of the test.
            var before = DateTime.Now;
            screen = Tap("CONFERMA");
            Assert.Equal("Report inviato", Assert.Single(screen.Dialogs).Message);
            Assert.Equal("HomePage", Run("answer Ok").PageType);

            Eventually.True(() => Reports().Length > 0);
            var report = Assert.Single(Reports());
            int idCheck;
            lock (Data.SyncRoot)
                idCheck = Data.Checks.Single(c => c.Description == checks[0]).IdCheck;
            Assert.Equal(new[] { idCheck, 99 }, report.IdChecks);
            // XA 234 BC is expected to be truck 2 and the sender user 101, the ids of that plate
            // and of the default login.
            Assert.Equal(2, report.IdTruck);
            Assert.Equal("Specchio destro incrinato", report.Note);
            Assert.Equal((int?)101, report.IdUser);
            // yyyyMMdd and HHmmss of the moment the report was made.
            Assert.Equal((int?)int.Parse(before.ToString("yyyyMMdd")), report.Date);
            // The time is padded to six digits before parsing: a Time of 80512 becomes 080512,
            // that is 08:05:12.
            var made = DateTime.ParseExact(report.Date + report.Time.Value.ToString("000000"), "yyyyMMddHHmmss", null);
            // The report time has only whole seconds, so the lower bound is before cut to its
            // second: 10:15:30.7 becomes 10:15:30.0, and a report stamped 101530 still passes.
            Assert.InRange(made, new DateTime(before.Ticks - before.Ticks % TimeSpan.TicksPerSecond), DateTime.Now);
        }

        /// <summary>
        /// The truck is checked before the contents. Without a truck the send is refused whatever
        /// else is set. A truck with a note that was typed and then erased, and no check, has
        /// nothing to send. A note alone with a truck is enough.
        /// </summary>
        [Theory]
        [InlineData(false, true, null, "Nessun veicolo selezionato")]
        [InlineData(true, false, "cleared", "Nessuna informazione da inviare")]
        [InlineData(true, false, "Solo nota", "Report inviato")]
        public void SendNeedsATruckAndACheckOrANote(bool truck, bool check, string note, string message)
        {
            OpenCheckList();
            if (check)
                Tick(Screen.Read().Items.Select(CheckOf).First(c => c != null).Description);
            if (truck)
                PickTruck("FA 123 BC");
            // "cleared" is a marker, not a note. The text is typed and then wiped with the eraser
            // before confirming, so the note ends empty.
            if (note == "cleared")
            {
                Tap("nessuna nota");
                Type("editor", "da cancellare");
                Tap("eraser");
                Tap("confirmok");
            }
            else if (note != null)
                WriteNote(note);
            var screen = Tap("CONFERMA");
            Assert.Equal(message, Assert.Single(screen.Dialogs).Message);
            screen = Run("answer Ok");
            // Refused sends leave the popup open and put nothing on the server.
            if (message != "Report inviato")
            {
                Assert.Equal("PopupCheckList", screen.PageType);
                Assert.Empty(Reports());
                return;
            }
            Eventually.True(() => Reports().Length > 0);
            var report = Assert.Single(Reports());
            // FA 123 BC is expected to be truck 1, sent with no checks and with the note as
            // written.
            Assert.Equal((1, 0, note), (report.IdTruck, report.IdChecks.Count, report.Note));
        }

        [Theory]
        [InlineData("ANNULLA")]
        [InlineData("back")]
        public void ExitAndBackCloseThePopup(string how)
        {
            OpenCheckList();
            // "back" is the host's back command, and ANNULLA is the popup's own button; both must
            // return home.
            var screen = how == "back" ? Run("back") : Tap(how);
            Assert.Equal("HomePage", screen.PageType);
        }

        [Fact]
        public void AReportTheServerRefusedIsSentAgainWithTheNext()
        {
            OpenCheckList();
            Tick(Screen.Read().Items.Select(CheckOf).First(c => c != null).Description);
            PickTruck("FA 123 BC");
            ServerStub.TruckRecord truck;
            lock (Data.SyncRoot)
            {
                // The server doesn't know the truck for now: it answers 404.
                truck = Data.Trucks.Single(t => t.IdTruck == 1);
                Data.Trucks.Remove(truck);
            }
            Tap("CONFERMA");
            Run("answer Ok");
            // This waits until the app has tried the send. Settle then lets it process the 404
            // before the checks that nothing was stored and that the report was kept.
            Eventually.True(() => { lock (Data.SyncRoot) return Data.Requests.Any(r => r.Path.EndsWith("check/add-report")); });
            Phone.Settle();
            Assert.Empty(Reports());
            // The refused report stays in the "Reports" preference as JSON and still names truck
            // 1.
            Assert.Contains("\"idTruck\":1", Preferences.Get("Reports", ""));

            // With the truck back, the server accepts the kept report when the next one is sent.
            lock (Data.SyncRoot)
                Data.Trucks.Add(truck);
            Tap("Check");
            Eventually.Shows(s => s.PageType == "PopupCheckList" && s.Items.Any(i => CheckOf(i) != null));
            PickTruck("XA 234 BC");
            WriteNote("secondo");
            Tap("CONFERMA");
            Run("answer Ok");
            Eventually.True(() => Reports().Length == 2);
            // The kept report arrives ahead of the new one, so stored reports go out before the
            // report just made.
            Assert.Equal(new[] { (1, (string)null), (2, "secondo") }, Reports().Select(r => (r.IdTruck, r.Note)));
        }
    }
}
