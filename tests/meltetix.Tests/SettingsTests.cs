/*
 * Drives the settings page through the AppTest harness. Each test logs in with LoginHome and opens
 * the page with OpenSettings. It taps checkboxes by their position in the screen reading and
 * answers dialogs by button text. It then checks the static Settings, the session and mission
 * singletons and the requests the stub server recorded. Dispose puts the network back on before
 * the base teardown, and the last theory sets Settings directly, with no screen, to check how the
 * endpoints are derived.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using meltetix.Helpers;
using meltetix.Host;
using Microsoft.Extensions.DependencyInjection;
using ServerStub;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>
    /// The settings page: device information, server choice, log switch, update check, local wipe
    /// and the administrator's server reset.
    /// </summary>
    public class SettingsTests : AppTest
    {
        /// <summary>
        /// The network switch runs through Phone.Ui.Invoke, and it must run before base.Dispose
        /// tears the rest down.
        /// </summary>
        public override void Dispose()
        {
            // The network is the phone's, not the data folder's: the next test starts online.
            Phone.Ui.Invoke(() => StandIns.SetNetwork(true));
            base.Dispose();
        }

        /// <summary>
        /// The defaults are the seeded driver, and the admin tests pass "admin"/"9999". Asserting
        /// HomePage stops a test at once if the login lands anywhere else.
        /// </summary>
        void LoginHome(string user = "mario.rossi", string pin = "1234")
        {
            Login(user, pin);
            Assert.Equal("HomePage", WaitForPage("HomePage").PageType);
        }

        ScreenSnapshot OpenSettings()
        {
            Tap("Impostazioni");
            return WaitForPage("SettingsPage");
        }

        /// <summary>
        /// Checkboxes come in screen order and the tests pick them by index. Index 1 flips
        /// CustomServerSelected and index 2 flips LogEnabled.
        /// </summary>
        List<ScreenItem> Checkboxes() => Screen.Read().Items.Where(i => i.Kind == "checkbox").ToList();

        /// <summary>
        /// EndsWith matches only the tail of the path, so whatever base prefix the client adds
        /// doesn't matter. The status must match too, so a 401 on "mission/current" never counts as
        /// a 200.
        /// </summary>
        bool Received(ServerData data, string path, int status)
        {
            lock (data.SyncRoot)
                return data.Requests.Any(r => r.Path.EndsWith(path) && r.Status == status);
        }

        [Fact]
        public void PageShowsTheDeviceStoresTheLogSwitchChecksUpdatesAndGoesHome()
        {
            LoginHome();
            var screen = OpenSettings();
            Assert.Equal("SettingsPage", screen.PageType);
            Assert.True(screen.Shows(SessionManager.DeviceID));
            // Value fails if MissionUpdated is empty, so this line also requires that the login
            // loaded a mission.
            Assert.True(screen.Shows(DataHandlerManager.Instance.MissionUpdated.Value.ToString("dd/MM/yy HH:mm")));
            Assert.True(screen.Shows("Operazioni in sospeso: 0"));
            Run("tap " + Checkboxes()[2].Number);
            Assert.True(Settings.LogEnabled);
            screen = Tap("Verifica Aggiornamenti");
            Assert.Contains(screen.Dialogs, d => d.Title == "La tua app è aggiornata!");
            Run("answer Chiudi");
            Assert.Equal("HomePage", Tap("back.png").PageType);
        }

        [Fact]
        public void SwitchingServerAsksWipesStoresRenewsAndLogsOut()
        {
            LoginHome();
            OpenSettings();
            // Answering No leaves the switch on but keeps the session and its data.
            Run("tap " + Checkboxes()[1].Number);
            Run("answer No");
            Assert.True(Settings.CustomServerSelected);
            Assert.True(SessionManager.Instance.IsUserLogged);

            Tap("back.png");
            OpenSettings();
            // The instance is kept so that NotSame can prove the confirmed switch built a new
            // RemoteDataManager.
            var services = RemoteDataManager.Instance;
            Run("tap " + Checkboxes()[1].Number);
            // Two dialogs follow each other: Si confirms the switch, and Cancella confirms the
            // wipe.
            Run("answer Si");
            Run("answer Cancella");
            Assert.False(Settings.CustomServerSelected);
            Assert.NotSame(services, RemoteDataManager.Instance);
            Assert.False(SessionManager.Instance.IsUserLogged);
            Assert.Null(Settings.UserLastSession);
            Assert.Null(DataHandlerManager.Instance.Mission);
            // With the custom server off, BaseApi falls back to BaseApiSystems.
            Assert.Equal(ClientConstants.BaseEndpoint.BaseApiSystems, ClientConstants.BaseEndpoint.BaseApi);
            Assert.Equal("LoginPage", Tap("back.png").PageType);
        }

        [Fact]
        public void CustomServerUrlSendsTheNextRequestsToThatServer()
        {
            // Port 0 takes any free port, and the address actually used is read back from Urls
            // after start.
            var other = CompanyServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            other.StartAsync().GetAwaiter().GetResult();
            try
            {
                var otherData = other.Services.GetRequiredService<ServerData>();
                var url = other.Urls.First();
                LoginHome();
                OpenSettings();
                Type("entry:", url);
                Assert.Equal(url, Settings.CustomServerUrl);
                // Home reloads from the other server, which doesn't know this session: each
                // refusal says "Sessione scaduta!" (a timer of an earlier page may get there first).
                if (Screen.Read().PageType != "LoginPage")
                    Tap("back.png");
                WaitForPage("LoginPage");
                // Several refusals can each stack a dialog, so all of them are answered before the
                // next login.
                while (Dialogs.Open.Count > 0)
                    Run("answer Ok");
                Assert.True(Received(otherData, "mission/current", 401));
                LoginHome();
                Assert.True(Received(otherData, "login/login", 200));
            }
            finally
            {
                // The finally block stops and disposes the second server even when an assertion
                // fails.
                other.StopAsync().GetAwaiter().GetResult();
                other.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void AdminResetsTheServerDataThenWipesTheLocalData()
        {
            // The server's copy of 301 is set to state 2 before login, and the reset must bring it
            // back to 1.
            lock (Data.SyncRoot)
                Data.TransportDetails.Single(d => d.IdTransportDetail == 301).IdState = 2;
            LoginHome("admin", "9999");
            OpenSettings();
            Assert.NotNull(DataHandlerManager.Instance.Mission);
            Tap("RESET DATI SERVER");
            Run("answer Cancella");
            // Waits for both the recorded reset and the cleared mission, then asserts them again
            // one at a time so a failure names the check.
            Eventually.True(() => Received(Data, "mission/reset", 200) && DataHandlerManager.Instance.Mission == null);
            Assert.True(Received(Data, "mission/reset", 200));
            lock (Data.SyncRoot)
                Assert.Equal(1, Data.TransportDetails.Single(d => d.IdTransportDetail == 301).IdState);
            Assert.Null(DataHandlerManager.Instance.Mission);
        }

        [Theory]
        [InlineData("mario.rossi", "1234", false)]
        [InlineData("admin", "9999", true)]
        public void OnlyTheAdminIsOfferedTheServerReset(string user, string pin, bool offered)
        {
            LoginHome(user, pin);
            Assert.Equal(offered, OpenSettings().Find("RESET DATI SERVER") != null);
        }

        [Fact]
        public void DeleteDataEmptiesMissionQueuesAndPicturesOnlyWhenConfirmed()
        {
            LoginHome();
            Tap("MISSIONE");
            WaitForPage("TransportPage");
            Tap("215 Km");
            // With the network off, PRESA VISIONE can't reach the server and stays queued, so the
            // page then shows one pending operation.
            Run("net off");
            Tap("PRESA VISIONE");
            Run("back");
            Run("back");
            var media = Path.Combine(DataDir, "Documents", "MEDIA");
            Directory.CreateDirectory(media);
            // The ".jpg" picture must go with the wipe, while "301_note.txt" must survive it.
            File.WriteAllText(Path.Combine(media, "301_1.jpg"), "x");
            File.WriteAllText(Path.Combine(media, "301_note.txt"), "x");
            var screen = OpenSettings();
            Assert.True(screen.Shows("Operazioni in sospeso: 1"));

            Tap("CANCELLA DATI");
            // Indietro backs out of the wipe, so the queue and the mission are untouched.
            screen = Run("answer Indietro");
            Assert.True(screen.Shows("Operazioni in sospeso: 1"));
            Assert.NotNull(DataHandlerManager.Instance.Mission);

            Tap("CANCELLA DATI");
            screen = Run("answer Cancella");
            Assert.True(screen.Shows("Operazioni in sospeso: 0"));
            Assert.Null(DataHandlerManager.Instance.Mission);
            Assert.Null(SessionManager.TransportDetailStates);
            Assert.Equal(new[] { "301_note.txt" }, Directory.GetFiles(media).Select(Path.GetFileName));
        }

        [Theory]
        [InlineData(true, "127.0.0.1:9", false, "http://127.0.0.1:9")]
        [InlineData(true, "https://srv.example", true, "https://srv.example")]
        [InlineData(true, " ", true, "https://ims2.backend.example/ims/_app")]
        [InlineData(false, "http://srv.example", false, "https://app.backend.example")]
        public void BaseApiFollowsTheServerSettings(bool custom, string url, bool ims2, string expected)
        {
            Settings.CustomServerSelected = custom;
            Settings.CustomServerUrl = url;
            Settings.Ims2ServerSelected = ims2;
            Assert.Equal(expected, ClientConstants.BaseEndpoint.BaseApi);
            // BaseMediaPath is always BaseApi followed by "/api/web".
            Assert.Equal(expected + "/api/web", ClientConstants.BaseEndpoint.BaseMediaPath);
        }
    }
}
