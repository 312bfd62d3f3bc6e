using System;
using System.Linq;
using meltetix.Helpers;
using meltetix.Host;
using Xamarin.Essentials;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>
    /// What the login and home tests share: the server's requests, waiting for the screen.
    /// </summary>
    public abstract class SessionTest : AppTest
    {
        /// <summary>Paths of the requests the server answered, in order.</summary>
        protected string[] Paths()
        {
            lock (Data.SyncRoot)
                return Data.Requests.Select(r => r.Path).ToArray();
        }

        /// <summary>The screen once it meets the condition (a login, a dialog...), at most 10 s.</summary>
        protected ScreenSnapshot Until(Func<ScreenSnapshot, bool> condition)
        {
            var screen = Screen.Read();
            for (int i = 0; i < 100 && !condition(screen); i++)
            {
                Phone.Wait(TimeSpan.FromMilliseconds(100));
                screen = Screen.Read();
            }
            Assert.True(condition(screen), "unexpected screen:\n" + screen.Text);
            return screen;
        }

        /// <summary>What lives past the app in this process goes back as a new phone has it.</summary>
        public override void Dispose()
        {
            Run("finger fail");
            Run("net on");
            AppInfo.BuildString = "1";
            SessionManager.Instance.VersionInfo = null;
            base.Dispose();
        }
    }

    /// <summary>
    /// The login page: user and PIN, its errors, the fingerprint, the registration link and the gear.
    /// </summary>
    public class LoginTests : SessionTest
    {

        [Fact]
        public void DriverLogsInAndSeesTheHomePage()
        {
            Assert.Null(Screen.Read().Find("Impronta"));
            Login();
            var screen = Until(s => s.PageType == "HomePage");

            Assert.Equal("Mario Rossi", screen.Title);
            Assert.True(SessionManager.Instance.IsUserLogged);
            Assert.Contains("mario.rossi", Settings.UserLastSession);
            Assert.Contains("Mario Rossi", Settings.EmployeeLastSession);
            Assert.Equal("mario.rossi", SecureStorage.GetAsync("usrn").Result);
            Assert.Equal("1234", SecureStorage.GetAsync("pswd").Result);
            // The version check comes before the login, the employee after it.
            var paths = Paths().ToList();
            var login = paths.IndexOf("/api/web/v1/login/login");
            Assert.True(paths.LastIndexOf("/api/app.php", login) >= 0, string.Join(" ", paths));
            Assert.True(paths.IndexOf("/api/web/v1/employee/employee") > login);
            lock (Data.SyncRoot)
            {
                var device = Assert.Single(Data.DeviceInfos);
                Assert.Equal(101, device.UserId);
                Assert.Equal(Preferences.Get("DeviceID", null), device.IdDevice);
                Assert.False(string.IsNullOrEmpty(device.Info));
            }
        }

        [Fact]
        public void AccentedUserNameLogsIn()
        {
            lock (Data.SyncRoot)
                Data.Users.Single(u => u.Username == "luca.bianchi").Username = "niccolò.bianchi";
            Login("niccolò.bianchi", "5678");
            Assert.Equal("Luca Bianchi", Until(s => s.PageType == "HomePage").Title);
        }

        [Theory]
        [InlineData("", "", false, "Le credenziali inserite sono errate")]
        [InlineData("mario.rossi", "0000", false, "Le credenziali inserite sono errate")]
        [InlineData("mario.rossi", "1234", true, "La connessione internet non sta funzionando")]
        public void LoginErrorShowsItsAlertAndThePageStaysUsable(string user, string pin, bool serverDown, string message)
        {
            if (serverDown)
                Server.StopAsync().GetAwaiter().GetResult();
            if (user.Length > 0)
                Type("utente", user);
            if (pin.Length > 0)
                Type("pin", pin);
            else
                Tap("LOGIN");

            var alert = Assert.Single(Until(s => s.Dialogs.Count > 0).Dialogs);
            Assert.Contains(message, alert.Message);
            var screen = Run("answer Ok");
            Assert.Equal("LoginPage", screen.PageType);
            Assert.False(screen.Page.IsBusy);
            Assert.DoesNotContain("disabled", screen.Find("LOGIN").Text);
            // Empty fields never reach the server.
            Assert.Equal(user.Length > 0 && !serverDown, Paths().Contains("/api/web/v1/login/login"));
        }

        [Fact]
        public void FingerprintLogsInWithTheStoredCredentials()
        {
            Login();
            Until(s => s.PageType == "HomePage");
            Tap("logout");
            Run("answer Sì");
            var screen = Until(s => s.Find("Impronta") != null);
            // Offered once a PIN is stored; the automatic prompt was refused (the sensor's default).
            Assert.Equal("LoginPage", screen.PageType);
            Assert.NotNull(screen.Find("Impronta"));

            Run("finger fail");
            Assert.Equal("LoginPage", Tap("Impronta").PageType);
            Run("finger ok");
            Tap("Impronta");

            Until(s => s.PageType == "HomePage");
            Assert.Equal(2, Paths().Count(p => p == "/api/web/v1/login/login"));
        }

        [Fact]
        public void RegistrationLinkGearAndVersion()
        {
            var screen = Screen.Read();
            Assert.True(screen.Shows("ver: " + AppInfo.VersionString + " (" + AppInfo.BuildString + ")"));

            Phone.TakeMessages();
            Tap("Nuova iscrizione");
            Assert.Contains("opened: " + App.RegisterOnlineUrl, Phone.Messages);

            Assert.Equal("SettingsPage", Tap("settings.png").PageType);
            Assert.Equal("LoginPage", Run("back").PageType);
        }

        [Fact]
        public void MandatoryUpdateRefusesTheLogin()
        {
            // Past the check 2 s after start, so the record below is first read at the login.
            Phone.Wait(TimeSpan.FromSeconds(2));
            lock (Data.SyncRoot)
            {
                var record = Data.Versions.First(v => v.AppId == "AND_YOUR_APP_ID");
                record.Version = "9.0.0";
                record.MandatoryUpd = "1";
            }
            Type("utente", "mario.rossi");
            // Not through the PIN's Enter: once the record is known that only shows the update.
            Phone.Ui.Invoke(() => ((LoginPageViewBinder)Screen.Read().Page.BindingContext).LoginPassword = "1234");
            Tap("LOGIN");

            var screen = Until(s => s.Dialogs.Any(d => d.Message == "L'app deve essere aggiornata per continuare"));
            Assert.Equal("LoginPage", screen.PageType);
            Assert.DoesNotContain("/api/web/v1/login/login", Paths());
        }
    }
}
