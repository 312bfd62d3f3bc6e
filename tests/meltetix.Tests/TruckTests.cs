/*
 * Drives the app through its truck pages (the trucks of the user's mission, the admin fleet, the
 * map popups and the Visirun lookup) and checks what each screen shows against the server data.
 * Each UI test logs in, taps a tile, then polls the screen with Eventually until the expected page
 * or dialog appears. Data is read and changed only under Data.SyncRoot, because the app's requests
 * use it at the same time. The last tests call VisirunSoapService and the Truck counters directly,
 * without a page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using meltetix.Host;
using Xamarin.Forms;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>Waits for what the app does after a step in its own time (its calls, its pages), at most 15 s.</summary>
    static class Eventually
    {
        /// <summary>
        /// Does not fail on timeout; it only stops waiting, so each caller asserts the condition
        /// again afterwards.
        /// </summary>
        public static void True(Func<bool> condition)
        {
            // The 15 s limit is wall-clock time measured here, so a slow Settle still ends the
            // loop.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(15))
                Phone.Settle(100, 1000);
        }

        /// <summary>The screen once it satisfies the condition (or the last one read).</summary>
        public static ScreenSnapshot Shows(Func<ScreenSnapshot, bool> condition)
        {
            var screen = Screen.Read();
            // The assignment inside the lambda keeps the latest read, so on timeout the caller
            // gets the last screen rather than the first one, and its text goes into the failure
            // message.
            True(() => condition(screen = Screen.Read()));
            return screen;
        }
    }

    /// <summary>My trucks (TruckPage), the fleet (TrucksPage), their maps and the Visirun positions.</summary>
    public class TruckTests : AppTest
    {
        /// <summary>Logs in and waits for the home page.</summary>
        ScreenSnapshot Home(string user = "mario.rossi", string pin = "1234")
        {
            Login(user, pin);
            return Eventually.Shows(s => s.PageType == "HomePage");
        }

        /// <summary>The blocks of the list rows on the screen, one a row.</summary>
        static string[] Rows(ScreenSnapshot screen)
        {
            // Skip(1) drops the text before the first row marker. Each element runs from one
            // marker to the next, so a row's plates and names can be matched together.
            return screen.Text.Split("] row:").Skip(1).ToArray();
        }

        /// <summary>The server's position of a plate, as the host's map shows a pin's position.</summary>
        string PositionOf(string plate)
        {
            lock (Data.SyncRoot)
            {
                var truck = Data.Trucks.Single(t => t.Plate == plate);
                // Formatting through the Maps Position type makes the text match the map pin's
                // text exactly. .Value needs the truck to have a position.
                return new Xamarin.Forms.Maps.Position(truck.Latitude.Value, truck.Longitude.Value).ToString();
            }
        }

        [Fact]
        public void MyTrucksShowTheMissionTrucksAndProgress()
        {
            Home();
            Tap("VEICOLI");
            var screen = Eventually.Shows(s => s.PageType == "TruckPage" && s.Shows("FA 123 BC"));
            var mission = DataHandlerManager.Instance.Mission;
            // A missing archive counts as zero done.
            int toDo = mission.Active.Count, done = mission.Archived?.Count ?? 0;
            // Both counts must be non-zero, or the percentage below would be a trivial 0 or 100.
            Assert.True(toDo > 0 && done > 0, screen.Text);
            var rows = Rows(screen);
            Assert.Contains(rows, r => r.Contains("FA 123 BC") && r.Contains("XA 234 BC"));
            Assert.DoesNotContain(rows, r => r.Contains("GC 789 FG"));
            Assert.Contains(rows, r => r.Contains("Fatti: " + done + " su " + (toDo + done)));
            // The count sits on the line after the "Da fare:" label.
            Assert.Equal(toDo.ToString(), screen.Lines[screen.Lines.FindIndex(l => l.Trim() == "Da fare:") + 1].Trim());
            // With it-IT the decimal separator is a comma: done 1 and 2 to do give 33.333…,
            // rounded to 33.3 and shown as "33,3 %".
            var percentage = Math.Round(done / (double)(toDo + done) * 100, 1).ToString(new CultureInfo("it-IT")) + " %";
            Assert.True(screen.Shows(percentage), screen.Text);
            // The percentage is written in the bar's TextColor (white on the page).
            var bar = ((IElementController)screen.Page).Descendants().OfType<ProgressViewer>().First();
            Assert.Equal(Color.White, ((IElementController)bar).Descendants().OfType<Label>().Single().TextColor);
        }

        [Fact]
        public void FleetShowsEveryTruckWithItsCrewAndPullsToRefresh()
        {
            // Only the admin account is used for the fleet.
            Home("admin", "9999");
            Tap("Flotta");
            var screen = Eventually.Shows(s => s.PageType == "TrucksPage" && s.Shows("Luca Bianchi"));
            var rows = Rows(screen);
            Assert.Contains(rows, r => r.Contains("GC 789 FG") && r.Contains("Luca Bianchi") && !r.Contains("Mario Rossi"));
            Assert.Contains(rows, r => r.Contains("FA 123 BC") && r.Contains("XA 234 BC") && r.Contains("Mario Rossi"));

            // Counts the mission reloads already seen by the server, so the pull is proven by a
            // new request and not by the screen.
            int Loads() { lock (Data.SyncRoot) return Data.Requests.Count(r => r.Path.EndsWith("mission/current")); }
            var before = Loads();
            Run("pull");
            Eventually.True(() => Loads() > before);
            // Repeated because Eventually.True does not fail on its own.
            Assert.True(Loads() > before);
        }

        [Fact]
        public void MapAndVisirunOpenThePositionOfTheDrivingTruck()
        {
            Home();
            Tap("VEICOLI");
            Eventually.Shows(s => s.Find("map.png") != null);
            // The server plate has no spaces, while the page shows "FA 123 BC".
            var screen = Tap("map.png");
            Assert.Equal("PopupMap", screen.PageType);
            Assert.True(screen.Shows("pin CAMION " + PositionOf("FA123BC")), screen.Text);
            Tap("CloseButton");

            Tap("VS");
            screen = Eventually.Shows(s => s.PageType == "PopupMap");
            Assert.True(screen.Shows("VISIRUN") && screen.Shows("pin CAMION " + PositionOf("FA123BC")), screen.Text);
            Tap("CloseButton");

            // A plate the Visirun service doesn't know, and a truck without a position.
            lock (Data.SyncRoot)
                Data.Trucks.Single(t => t.Plate == "FA123BC").Plate = "FA999ZZ";
            Tap("VS");
            screen = Eventually.Shows(s => s.Dialogs.Count > 0);
            Assert.Equal("Posizione visirun non trovata!", Assert.Single(screen.Dialogs).Message);
            // The dialog must be dismissed before the next one can be read as the single dialog.
            Run("answer Ok");
            var binder = (TruckPageViewBinder)screen.Page.BindingContext;
            // A truck built only from a plate has no position, which leads to the second error
            // dialog. The command runs on the UI thread.
            Phone.Ui.Invoke(() => binder.OpenTruckMapCommand.Execute(new Truck(new TruckModel { Plate = "FA123BC" }, null)));
            Assert.Equal("Impossibile determinare la posizione", Assert.Single(Screen.Read().Dialogs).Message);
        }

        [Theory]
        [InlineData("GC789FG", true, "it-IT")]
        [InlineData("XA234BC", true, "it-IT")]
        [InlineData("gc789fg", false, "it-IT")]
        [InlineData("ZZ000ZZ", false, "it-IT")]
        [InlineData("GC789FG", true, "en-US")]
        public void VisirunReplyIsReadForTheExactPlateUnderTheDeviceCulture(string plate, bool known, string culture)
        {
            var latlon = Phone.Ui.Invoke(() =>
            {
                var appCulture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                // The finally restores the app's culture even if the call throws, so later tests
                // keep it.
                try { return VisirunSoapService.GetLocation(plate); }
                finally { CultureInfo.CurrentCulture = appCulture; }
            }).GetAwaiter().GetResult();
            // A lowercase plate counts as unknown, so the lookup needs the exact plate text.
            if (!known)
            {
                Assert.Null(latlon);
                return;
            }
            // Running under en-US as well checks that the reply's numbers are read the same
            // whatever the device culture.
            Assert.Equal(PositionOf(plate), new Xamarin.Forms.Maps.Position(latlon[0], latlon[1]).ToString());
        }

        [Fact]
        public void FleetWithoutActiveJobsStopsBeingBusy()
        {
            // With no transport details the fleet has no active jobs.
            lock (Data.SyncRoot)
                Data.TransportDetails.Clear();
            Home("admin", "9999");
            Tap("Flotta");
            // The page's IsBusy must fall back to false even with nothing to load.
            var screen = Eventually.Shows(s => s.PageType == "TrucksPage" && !s.Page.IsBusy);
            Assert.False(screen.Page.IsBusy, screen.Text);
        }

        [Theory]
        [InlineData("VEICOLI")]
        [InlineData("Flotta")]
        public void OfflineThePageStaysQuietAndARefusedSessionGoesToLogin(string tile)
        {
            Home("admin", "9999");
            // Offline, the page must still open and show no error dialog.
            Run("net off");
            Tap(tile);
            var screen = Eventually.Shows(s => s.PageType.StartsWith("Truck"));
            Assert.True(screen.PageType.StartsWith("Truck") && screen.Dialogs.Count == 0, screen.Text);
            Run("back");
            Run("net on");

            // After revocation the server refuses the session token, which sends the app back to
            // the login page.
            Data.RevokeTokens();
            Tap(tile);
            // The page asks for its alert from its constructor's load: when the server answers
            // before the page is shown, the alert never shows, so only its text is checked.
            screen = Eventually.Shows(s => s.PageType == "LoginPage");
            Assert.Equal("LoginPage", screen.PageType);
            Assert.All(screen.Dialogs, d => Assert.Equal("Sessione scaduta!", d.Message));
        }

        [Fact]
        public void TruckCountsTheJobsOfItsTrucksAndTheCrewOfItsDrivingTruck()
        {
            TransportViewModel Job(int? driving, int? trailer, int? employee) =>
                new TransportViewModel { IDDrivingTruck = driving, IDTrailerTruck = trailer, IdEmployee = employee };
            // Jobs are matched by truck id: a job counts when its driving or trailer id is one of
            // this truck's.
            var active = new List<TransportViewModel> { Job(1, 2, 7), Job(3, 2, 8), Job(3, null, 9), Job(1, null, 7) };
            var archived = new List<TransportViewModel> { Job(1, null, 10) };

            var pair = new Truck(new TruckModel { IdTruck = 1 }, new TruckModel { IdTruck = 2 }, active, archived);
            // Pair 1+2 matches the first, second and fourth active jobs (3 to do) and the archived
            // one (1 done), giving 1/(3+1) = 0.25.
            Assert.Equal((3, 1, 0.25), (pair.NJobsToDo, pair.NJobsDone, pair.PercentageDone));
            // Without a trailer, the jobs without one don't count for it.
            var solo = new Truck(new TruckModel { IdTruck = 3 }, null, active, archived);
            // Truck 3 matches the second and third active jobs and none of the archived ones.
            Assert.Equal((2, 0, 0.0), (solo.NJobsToDo, solo.NJobsDone, solo.PercentageDone));
            // With no active list and one done job, the truck counts as all done.
            var finished = new Truck(new TruckModel { IdTruck = 1 }, null, null, archived);
            Assert.Equal(1.0, finished.PercentageDone);
            // A trailer alone: its jobs count, and the crew of the jobs without a driving truck.
            var trailer = new Truck(null, new TruckModel { IdTruck = 2 }, new List<TransportViewModel> { Job(null, 2, 11), Job(1, 2, 7) }, archived);
            Assert.Equal((2, 0), (trailer.NJobsToDo, trailer.NJobsDone));
            // Job(1,2,7) has a driving truck, so only employee 11 is counted as crew.
            Assert.Equal(new[] { 11 }, trailer.IDEmplyees);

            var employees = new List<EmployeeModel>
            {
                new EmployeeModel { IdEmployee = 7, FullName = "Mario Rossi" }, new EmployeeModel { IdEmployee = 8, FullName = "Luca Bianchi" },
                new EmployeeModel { IdEmployee = 10, FullName = "Anna Verdi" }
            };
            // Only the jobs of driving truck 1 give crew (7, 7, 10). The duplicate appears once,
            // and employee 8, on truck 3, is left out.
            Assert.Equal("Mario Rossi;Anna Verdi", new TruckExt(pair, employees).EmplyeesOut);
        }
    }
}
