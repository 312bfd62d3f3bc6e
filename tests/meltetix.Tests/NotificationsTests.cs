/*
 * These tests cover push notifications. Each one sends a push through the host's push command,
 * written as "title | message | KEY=value". They then check push_data.json under the phone's data
 * folder, the server's request counts and the notifications page reached through the home page's
 * bell. Stored re-reads the file at every call, so it always reflects the app's last write.
 */
using System;
using System.IO;
using System.Linq;
using meltetix.Host;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>
    /// Push notifications (App.CheckPushData through the host's `push`), push_data.json and the
    /// notifications page.
    /// </summary>
    public class NotificationsTests : AppTest
    {
        string PushFile => Path.Combine(DataDir, "Documents", "push_data.json");

        /// <summary>
        /// This throws if the app has not yet written the file.
        /// </summary>
        PushNotificationList Stored() => JsonConvert.DeserializeObject<PushNotificationList>(File.ReadAllText(PushFile));

        int Requests(string path)
        {
            lock (Data.SyncRoot)
                return Data.Requests.Count(r => r.Path.EndsWith(path));
        }

        [Fact]
        public void PushIsStoredShownReloadsHomeAndIsListedAsRead()
        {
            Login();
            WaitForPage("HomePage");
            // Counting mission/current before the push lets the later comparison prove that the
            // push reloaded the home page.
            var missions = Requests("mission/current");
            var screen = Run("push Avviso | Nuovo viaggio | OPEN_TRANSPORT_PAGE=301");
            Assert.Equal("PopupNotification", screen.PageType);
            Assert.True(screen.Shows("Avviso") && screen.Shows("Nuovo viaggio"));
            Assert.True(Requests("mission/current") > missions, "RELOAD did not reload the home page");
            var list = Stored();
            Assert.False(list.Read);
            var entry = Assert.Single(Assert.Single(list.NotificationList).Notifications);
            // For OPEN_TRANSPORT_PAGE the text gets ". ID viaggio: " and the id appended, and
            // Content holds the id alone.
            Assert.Equal(("Avviso", "Nuovo viaggio. ID viaggio: 301", "301"), (entry.Key, entry.Data, entry.Content));

            screen = Tap("Ok");
            // bell_new.png marks unread notifications. Opening the page sets Read in the file, and
            // home then shows bell.png.
            screen = Tap("bell_new.png");
            Assert.Equal("NotificationsPage", screen.PageType);
            Assert.NotNull(screen.Find("Avviso | Nuovo viaggio. ID viaggio: 301"));
            Assert.True(Stored().Read);
            screen = Tap("back.png");
            Assert.Equal("HomePage", screen.PageType);
            Assert.NotNull(screen.Find("bell.png"));
        }

        [Fact]
        public void TappingANotificationOpensItsTransportAlsoAfterADelete()
        {
            Login();
            WaitForPage("HomePage");
            Run("push A | Carico | OPEN_TRANSPORT_PAGE=301");
            Tap("Ok");
            Run("push B | Scarico | OPEN_TRANSPORT_PAGE=202");
            Tap("Ok");
            Run("push C | Avviso | ALTRO=");
            Tap("Ok");
            var screen = Tap("bell_new.png");
            // Newest first; icons by the transport's type, "list" without content.
            var rows = ((NotificationsPageViewBinder)screen.Page.BindingContext).DataSource;
            // Pushes C, B and A appear in that order. C has no transport, so it shows "list".
            // Transport 202 is an unloading and 301 a loading.
            Assert.Equal(new[] { "list", "unload", "load" }, rows.Select(r => r.IconSource));

            // The row's Delete action follows the row.
            screen = Run("tap " + (screen.Find("ID viaggio: 202").Number + 1));
            Assert.False(screen.Shows("ID viaggio: 202"));
            Assert.Equal(2, Stored().NotificationList.Count);

            // After the deletion the rows have shifted, yet tapping 301's row must still open its
            // own transport.
            screen = Tap("ID viaggio: 301");
            Assert.Equal("TransportDetailPage", screen.PageType);
            Assert.True(screen.Shows("Mag. Alfa"));
        }

        [Fact]
        public void ANotificationOfACompletedTransportGetsItsIcon()
        {
            Login();
            WaitForPage("HomePage");
            Run("push A | Fatto | OPEN_TRANSPORT_PAGE=102");
            Tap("Ok");
            var screen = Tap("bell_new.png");
            // 102 is in the archived list only (an unloading closed yesterday).
            var row = Assert.Single(((NotificationsPageViewBinder)screen.Page.BindingContext).DataSource);
            Assert.Equal("unload", row.IconSource);
        }

        /// <summary>
        /// Both known keys send RELOAD once, and OPEN_TRANSPORT_PAGE also appends the id to the
        /// text. Any other key is stored unchanged and reloads nothing.
        /// </summary>
        [Theory]
        [InlineData("OPEN_TRANSPORT_PAGE=42", "Msg. ID viaggio: 42", "42", 1)]
        [InlineData("UPDATE_MISSION=1", "Msg", "1", 1)]
        [InlineData("ALTRO=x", "Msg", "x", 0)]
        public void EachKeyIsStoredAndOnlyTheKnownOnesSendReload(string data, string text, string content, int reloads)
        {
            int sent = 0;
            var subscriber = new object();
            // RELOAD messages are counted only while the push runs. The unsubscribe sits in
            // finally so the counter never outlives the test.
            MessagingCenter.Subscribe<string>(subscriber, "RELOAD", s => sent++);
            try
            {
                Run("push Titolo | Msg | " + data);
            }
            finally
            {
                MessagingCenter.Unsubscribe<string>(subscriber, "RELOAD");
            }
            var entry = Stored().NotificationList.Single().Notifications.Single();
            Assert.Equal(("Titolo", text, content), (entry.Key, entry.Data, entry.Content));
            Assert.Equal(reloads, sent);
        }

        [Fact]
        public void APushIsShownOnlyWithTitleAndMessageAndNoOtherPopup()
        {
            Run("push Primo | Uno | K=1");
            // The second push arrives while the first popup is open: it is stored but not shown.
            var screen = Run("push Secondo | Due | K=2");
            Assert.True(screen.Shows("Uno"));
            Assert.False(screen.Shows("Due"));
            screen = Tap("Ok");
            Assert.Equal("LoginPage", screen.PageType);
            // A push with no title shows nothing and stays on the login page, yet all three pushes
            // are stored.
            screen = Run("push | Tre | K=3");
            Assert.Equal("LoginPage", screen.PageType);
            Assert.Equal(3, Stored().NotificationList.Count);
        }

        [Fact]
        public void NotificationsOlderThanSevenDaysAreDroppedAtStart()
        {
            // The entries are made 9, 6 and 0 days old, with the age as the Guid. The restart
            // drops only the 9-day entry and keeps the order of the rest.
            var list = new PushNotificationList();
            foreach (var days in new[] { 9, 6, 0 })
                list.NotificationList.Add(new PushNotificationContainer { Guid = days.ToString(), Datetime = DateTime.Now.AddDays(-days) });
            File.WriteAllText(PushFile, JsonConvert.SerializeObject(list));
            Phone.StartApp();
            Assert.Equal(new[] { "6", "0" }, Stored().NotificationList.Select(n => n.Guid));
        }
    }
}
