using System;
using System.Collections.Generic;
using System.Linq;
using meltetix.Helpers;
using meltetix.Host;
using ServerStub;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>
    /// The start, the home dashboard and its tiles, the night slept out, the logout, the version
    /// check and the device info.
    /// </summary>
    public class HomeTests : SessionTest
    {
        /// <summary>Logs in and waits for the home page (a driver's: with its mission counts).</summary>
        ScreenSnapshot Home(string user = "mario.rossi", string pin = "1234")
        {
            Login(user, pin);
            // The admin's dashboard has no mission counts, so for the admin only the page type is
            // awaited; for a driver the MISSIONE tile must already hold "(", which shows its
            // counts have loaded.
            return Until(s => s.PageType == "HomePage" && (user == "admin" || s.Find("MISSIONE").Text.Contains("(")));
        }

        [Fact]
        public void StartOpensTheSavedSessionAndANewBuildLogsOut()
        {
            Assert.Equal("LoginPage", Screen.Read().PageType);
            Home();
            // Counts the device-info posts so far, so the restart below can wait for one more.
            int deviceInfos = Paths().Count(p => p == "/api/web/v1/user/device-info");

            Phone.StartApp();
            // The saved session opens the home page, whose load sends the device info again.
            Until(s => s.PageType == "HomePage" && Paths().Count(p => p == "/api/web/v1/user/device-info") > deviceInfos);
            lock (Data.SyncRoot)
            {
                // Sending the info again still leaves a single server record for the device.
                var device = Assert.Single(Data.DeviceInfos);
                Assert.Equal(SessionManager.DeviceID, device.IdDevice);
                Assert.Equal(SessionManager.DeviceInfo, device.Info);
            }

            // A different build number makes the saved session look as if it came from an older
            // build, so the next start drops it and shows the login.
            AppInfo.BuildString = "2";
            Phone.StartApp();
            Assert.Equal("LoginPage", Screen.Read().PageType);
            Assert.False(SessionManager.Instance.IsUserLogged);
            Assert.Null(Settings.UserLastSession);
        }

        [Fact]
        public void DashboardShowsTheDriversMissionAndReloads()
        {
            // The seed's mission of Mario Rossi: 12 rows to do from today 07:30 to the day after
            // tomorrow 18:00 with two truck pairs, 2 done yesterday.
            var screen = Home();
            // 12 rows to do and 2 done, as the seed comment above says.
            Assert.Contains("(12/2)", screen.Find("MISSIONE").Text);
            Assert.Contains("(2)", screen.Find("VEICOLI").Text);
            Assert.Contains("(0)", screen.Find("Coda dati").Text);
            var end = DateTime.Today.AddDays(2).AddHours(18);
            // From today 07:30 to the day after tomorrow 18:00 is 2 days and 10h 30m, which is 58h
            // 30m.
            Assert.True(screen.Shows("58h 30m"), screen.Text);
            Assert.True(screen.Shows(end.ToString("dd/MM/yy HH:mm")));
            // Red when now plus the remaining time falls after the planned end.
            var binder = (HomePageViewBinder)screen.Page.BindingContext;
            // The expected colour depends on when the test runs. At 09:00, now plus 58.5 h is the
            // day after tomorrow at 19:30, which is past 18:00, so it is Red. Only at 07:30 or
            // earlier is it Black.
            Assert.Equal(DateTime.Now.AddHours(58.5) <= end ? Color.Black : Color.Red, binder.TimeColor);
            Assert.True(screen.Shows(DateTime.Now.ToString("dd/MM/yyyy")));
            Assert.True(screen.Shows("ver: 1.0.0 (1)"));

            // The office hands Mario one of Luca's rows (tomorrow, another truck) and closes one
            // of his; a push reloads, and the merge sorts them with the state table of the launch.
            lock (Data.SyncRoot)
            {
                // Row 901 goes to employee 1, Mario, and row 401 goes to state 5. This is why done
                // rises from 2 to 3 and the vehicles from 2 to 3.
                Data.TransportDetails.First(d => d.IdTransportDetail == 901).IdEmployee = 1;
                Data.TransportDetails.First(d => d.IdTransportDetail == 401).IdState = 5;
            }
            Run("push Missione | Missione aggiornata | UPDATE_MISSION=1");
            // Goes back to the dashboard, whose counts then show the reload.
            Run("back");
            screen = Until(s => s.PageType == "HomePage" && s.Find("MISSIONE").Text.Contains("(12/3)"));
            Assert.Contains("(3)", screen.Find("VEICOLI").Text);
        }

        [Fact]
        public void RefusedSessionSaysSessioneScadutaOnceAndOpensTheLogin()
        {
            Home();
            // With its tokens revoked the server refuses the saved session at the next start.
            Data.RevokeTokens();
            // Clears the earlier messages, so only those from this start are counted.
            Phone.TakeMessages();
            Phone.StartApp();

            Until(s => s.PageType == "LoginPage" && s.Dialogs.Count > 0);
            // The extra second gives a second "Sessione scaduta!" time to appear before Single
            // checks for exactly one.
            Phone.Wait(TimeSpan.FromSeconds(1));
            Assert.Single(Phone.Messages, m => m.Contains("Sessione scaduta!"));
        }

        [Fact]
        public void TilesOpenTheirPages()
        {
            // The fleet is the administrator's.
            Home("admin", "9999");
            Tap("Flotta");
            Until(s => s.PageType == "TrucksPage");
            Run("back");
            Tap("logout");
            Run("answer Sì");
            Until(s => s.PageType == "LoginPage");

            // Logged in again as the driver, the fleet tile is not offered.
            Assert.Null(Home().Find("Flotta"));
            var tiles = new[] { "MISSIONE", "VEICOLI", "Impostazioni", "bell", "Check" };
            var pages = new[] { "TransportPage", "TruckPage", "SettingsPage", "NotificationsPage", "PopupCheckList" };
            for (int i = 0; i < tiles.Length; i++)
            {
                Tap(tiles[i]);
                // Tile i must open page i; Until runs before i changes, so the captured index is
                // the current one.
                Until(s => s.PageType == pages[i]);
                Run("back");
                Until(s => s.PageType == "HomePage");
            }
            // The queue opens only while requests wait: a new row read offline makes one.
            Assert.Equal("HomePage", Tap("Coda dati").PageType);
            // Offline, reading the new row cannot be sent, so it waits in the queue and the tile
            // shows (1).
            Run("net off");
            Tap("MISSIONE");
            Until(s => s.PageType == "TransportPage" && s.Find("NUOVO") != null);
            Tap("NUOVO");
            Until(s => s.PageType == "TransportDetailPage");
            Tap("PRESA VISIONE");
            Run("back");
            Run("back");
            Until(s => s.PageType == "HomePage" && s.Find("Coda dati").Text.Contains("(1)"));
            Tap("Coda dati");
            Until(s => s.PageType == "DataQueuePage");
        }

        [Fact]
        public void SleptOutIsSentForLastSaturdayOnTheDaysTheCodeAllows()
        {
            var screen = Home();
            var binder = (HomePageViewBinder)screen.Page.BindingContext;
            // Offered on Saturday and Sunday; the presenter maps those days and Monday to the last
            // Saturday, and sends nothing on the other days.
            var day = DateTime.Today.DayOfWeek;
            // Days back to the last Saturday, e.g. Monday gives 2, so Today minus 2 is Saturday.
            // Tuesday to Friday give null.
            int? back = day == DayOfWeek.Saturday ? 0 : day == DayOfWeek.Sunday ? 1 : day == DayOfWeek.Monday ? 2 : (int?)null;
            bool weekend = back == 0 || back == 1;
            Assert.Equal(weekend, screen.Find("Ritorno in sede") != null);
            void Declare()
            {
                if (weekend)
                    Tap("Ritorno in sede");
                else
                    Phone.Ui.Invoke(() => binder.SetSpleptOut());
                Until(s => s.Dialogs.Count > 0);
                Run("answer Si");
            }

            // A server error first: the server refuses the session for a moment.
            Dictionary<string, int> tokens;
            lock (Data.SyncRoot)
                tokens = new Dictionary<string, int>(Data.Tokens);
            Data.RevokeTokens();
            Declare();
            // Only on the days the presenter sends a request is there an error to dismiss.
            if (back != null)
            {
                Assert.StartsWith("Impossibile salvare!", Until(s => s.Dialogs.Count > 0).Dialogs[0].Message);
                Run("answer Ok");
            }
            lock (Data.SyncRoot)
                foreach (var token in tokens)
                    Data.Tokens[token.Key] = token.Value;

            Declare();
            Phone.Settle();
            lock (Data.SyncRoot)
            {
                if (back == null)
                {
                    Assert.Empty(Data.SleptOuts);
                    return;
                }
                // The server stores the date as ServerData.ToDateInt of the last Saturday.
                Assert.Equal(ServerData.ToDateInt(DateTime.Today.AddDays(-back.Value)), Assert.Single(Data.SleptOuts).Date);
            }
            // The saved value is the user id 101 (the id LoginTests sees on the device record), a
            // dot, then that date.
            Assert.Equal("101." + ServerData.ToDateInt(DateTime.Today.AddDays(-back.Value)), Settings.UserLastSlept);
            // On the weekend the label replaces the button.
            screen = Until(s => s.Find("Ritorno in sede") == null);
            Assert.Equal(weekend, screen.Shows("Ritorno in sede"));
        }

        [Fact]
        public void LogoutAsksThenForgetsTheSession()
        {
            Home();
            Tap("logout");
            // Cancelling keeps the home page and the session.
            Assert.Equal("HomePage", Run("answer Annulla").PageType);

            Tap("logout");
            Run("answer Sì");
            Until(s => s.PageType == "LoginPage");
            Assert.False(SessionManager.Instance.IsUserLogged);
            Assert.Null(Settings.UserLastSession);
            Assert.Null(Settings.EmployeeLastSession);
            // With no saved session, a restart stays on the login.
            Phone.StartApp();
            Assert.Equal("LoginPage", Screen.Read().PageType);
        }

        /// <summary>
        /// The rows are: same version and build, so no dialog; a higher build; a higher version
        /// with no link, so only Chiudi; and a mandatory higher version that also logs out.
        /// </summary>
        [Theory]
        [InlineData("1.0.0", 1, "0", "", null, false)]
        [InlineData("1.0.0", 2, "0", "https://store.example/app", "Apri lo store", false)]
        [InlineData("1.1", 1, "0", "", "Chiudi", false)]
        [InlineData("2.0.0", 1, "1", "https://store.example/app", "Apri lo store", true)]
        public void VersionCheckAfterStart(string version, int build, string mandatory, string url, string button, bool logsOut)
        {
            Home();
            lock (Data.SyncRoot)
            {
                var record = Data.Versions.First(v => v.AppId == "AND_YOUR_APP_ID");
                record.Version = version;
                record.Build = build;
                record.MandatoryUpd = mandatory;
                record.UrlUpd = url;
                record.MessageUpd = "Aggiornare l'app";
            }
            Phone.TakeMessages();
            Phone.StartApp();
            // Waits past the version check made about 2 s after start.
            Phone.Wait(TimeSpan.FromSeconds(2.5));

            if (button == null)
            {
                // An app as new as the record: nothing.
                Assert.Empty(Screen.Read().Dialogs);
                Assert.Equal("HomePage", Screen.Read().PageType);
                return;
            }
            var dialog = Until(s => s.Dialogs.Count > 0).Dialogs.Last();
            // An action sheet has the message as its title, an alert as its message.
            Assert.Contains("Aggiornare l'app", dialog.ToString());
            Assert.Contains(button, dialog.Buttons);
            Run("answer " + button);
            // The store is opened only when the record has a link.
            Assert.Equal(url.Length > 0, Phone.Messages.Contains("opened store: " + url));
            Until(s => s.PageType == (logsOut ? "LoginPage" : "HomePage"));
            Assert.Equal(logsOut, Settings.UserLastSession == null);
        }

        [Fact]
        public void AppToUpdateComparesTheVersionThenTheBuild()
        {
            // Sets the app's version and build and the server record, then asks App.AppToUpdate.
            bool ToUpdate(string app, string appBuild, string server, int serverBuild)
            {
                AppInfo.VersionString = app;
                AppInfo.BuildString = appBuild;
                SessionManager.Instance.VersionInfo = new VersionModel { Version = server, Build = serverBuild };
                return App.AppToUpdate();
            }

            // Same version with a higher server build: update.
            Assert.True(ToUpdate("1.0.0", "1", "1.0.0", 2));
            Assert.False(ToUpdate("1.0.0", "2", "1.0.0", 2));
            // The lower version decides, whatever the builds.
            Assert.True(ToUpdate("1.2.0", "99", "1.3.0", 1));
            // "1.3" is newer than "1.2.9", so build 99 does not matter.
            Assert.False(ToUpdate("1.3", "1", "1.2.9", 99));
            // An empty server version never asks for an update.
            Assert.False(ToUpdate("1.0.0", "1", "", 9));
        }

        public override void Dispose()
        {
            // ToUpdate changes VersionString, so it goes back to 1.0.0. The base Dispose resets
            // the build string and the version record.
            AppInfo.VersionString = "1.0.0";
            base.Dispose();
        }
    }
}
