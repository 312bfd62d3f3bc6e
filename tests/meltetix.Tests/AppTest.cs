using System;
using System.IO;
using System.Linq;
using meltetix.Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ServerStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace meltetix.Tests
{
    /// <summary>
    /// Base of every test: the company server stand-in on a free loopback port with its seed, a
    /// fresh data folder, the phone booted on both, and `new App()` started as the host starts it.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly WebApplication Server;
        protected readonly ServerData Data;
        protected readonly string ServerUrl;
        protected readonly string DataDir;

        protected AppTest()
        {
            Server = CompanyServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            Server.StartAsync().GetAwaiter().GetResult();
            ServerUrl = Server.Urls.First();
            Data = Server.Services.GetRequiredService<ServerData>();
            DataDir = Path.Combine(Path.GetTempPath(), "meltetix-tests", Guid.NewGuid().ToString("N"));
            Phone.Echo = false;
            Phone.Boot(DataDir, ServerUrl);
            // The session and the services (their clients keep the server address they were made
            // with) and the state table live in singletons: a test starts as a phone that nobody used, on its server.
            Phone.Ui?.Invoke(() => { SessionManager.TransportDetailStates = null; SessionManager.Instance.UserData = null; SessionManager.Instance.EmployeeData = null; RemoteDataManager.RenewInstance(); StandIns.SetNetwork(true); });
            Phone.StartApp();
        }

        /// <summary>Runs a host command and returns the screen after it.</summary>
        protected ScreenSnapshot Run(string command)
        {
            return Commands.Run(command);
        }

        /// <summary>Taps the first item whose text holds the given text.</summary>
        protected ScreenSnapshot Tap(string text)
        {
            var item = Screen.Read().Find(text);
            Assert.True(item != null, "no item '" + text + "' on:\n" + Screen.Last.Text);
            return Run("tap " + item.Number);
        }

        /// <summary>Types into the first item whose text holds the given text.</summary>
        protected ScreenSnapshot Type(string text, string value)
        {
            var item = Screen.Read().Find(text);
            Assert.True(item != null, "no item '" + text + "' on:\n" + Screen.Last.Text);
            return Run("type " + item.Number + " " + value);
        }

        /// <summary>Logs in from the login page with a seed user and PIN.</summary>
        protected ScreenSnapshot Login(string user = "mario.rossi", string pin = "1234")
        {
            Type("utente", user);
            // The PIN field's Completed logs in as LOGIN does.
            var screen = Type("pin", pin);
            if (screen.Dialogs.Count == 0 && screen.Find("LOGIN") != null && screen.Find("LOGIN (disabled)") == null)
                screen = Tap("LOGIN");
            // A busy machine may look quiet before the login's answer is handled: wait while it is under way.
            for (int i = 0; i < 100 && screen.Dialogs.Count == 0 && screen.Find("LOGIN (disabled)") != null; i++)
            {
                Phone.Wait(TimeSpan.FromMilliseconds(100));
                screen = Screen.Read();
            }
            return screen;
        }

        public virtual void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Lets the phone run until it shows a page of that type (at most 10 s): a login or a
        /// tile's animation may outlast one settle on a busy machine. Returns the screen.
        /// </summary>
        protected ScreenSnapshot WaitForPage(string pageType)
        {
            for (int i = 0; i < 100 && Screen.Read().PageType != pageType; i++)
                Phone.Wait(TimeSpan.FromMilliseconds(100));
            return Screen.Read();
        }
    }
}
