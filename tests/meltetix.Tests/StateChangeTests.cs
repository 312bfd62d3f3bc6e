using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using meltetix.Host;
using ServerStub;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>
    /// Base of the state page and queue tests: the way from the mission list to a detail's state
    /// page, and what the server received. Puts the network back on after each test.
    /// </summary>
    public abstract class StateFlowTest : AppTest
    {
        /// <summary>A real 1x1 PNG, the picture the camera takes.</summary>
        protected static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

        /// <summary>Presses the button with exactly that text.</summary>
        protected ScreenSnapshot Press(string text)
        {
            var item = Screen.Read().Items.FirstOrDefault(i => i.Text == "button " + text);
            Assert.True(item != null, "no button '" + text + "' on:\n" + Screen.Last.Text);
            return Run("tap " + item.Number);
        }

        /// <summary>
        /// From home: the mission list, the row, then read and start the detail as needed, and its
        /// COMPLETA button: the state page.
        /// </summary>
        protected ScreenSnapshot OpenStatePage(string row, string start)
        {
            Tap("MISSIONE");
            var screen = Tap(row);
            if (screen.Find("PRESA VISIONE") != null)
                Press("PRESA VISIONE");
            Press(start);
            Run("answer Si");
            screen = Press("COMPLETA");
            Assert.Equal("TransportDetailStatePage", screen.PageType);
            return screen;
        }

        /// <summary>Takes a picture with the FOTO or DDT button.</summary>
        protected ScreenSnapshot Photo(string button)
        {
            var file = Path.Combine(DataDir, Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, Png);
            Run("camera " + file);
            return Press(button);
        }

        protected static void Until(Func<bool> condition, int seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting");
                Thread.Sleep(50);
            }
            Phone.Settle();
        }

        protected List<StateChangeRecord> History(int idTransportDetail)
        {
            lock (Data.SyncRoot)
                return Data.StateHistory.Where(h => h.IdTransportDetail == idTransportDetail).ToList();
        }

        protected List<MediaRecord> Media(int idTransportDetail)
        {
            lock (Data.SyncRoot)
                return Data.Media.Where(m => m.IdTransportDetail == idTransportDetail).ToList();
        }

        public override void Dispose()
        {
            StandIns.SetNetwork(true);
            base.Dispose();
        }
    }

    /// <summary>
    /// The state page: closing a started detail with photos, DDT photo, note and signature, the
    /// requirements that block it, and the reason chosen from the server's sub-states.
    /// </summary>
    public class StateChangeTests : StateFlowTest
    {
        [Fact]
        public void CompleteWithDdtPhotoAndNoteReachesTheServer()
        {
            Login();
            var screen = OpenStatePage("Congressi Torino", "SCARICO");
            Assert.True(screen.Shows("Orario di inizio scarico"), screen.Text);

            // 202 needs its DDT photographed before it can be completed.
            Press("COMPLETATO");
            Assert.Contains(Dialogs.Open, d => d.Message == "Fotografare il DDT prima di continuare.");
            Run("answer Annulla");

            // A picture taken, zoomed, then deleted is not sent.
            Photo("FOTO");
            Assert.Equal("PopupImage", Tap("202_media").PageType);
            Press("CHIUDI");
            Press("CANCELLA FOTO");
            screen = Run("answer Sì");
            Assert.True(screen.Shows("(empty list)"));
            Assert.Null(screen.Find("CANCELLA FOTO"));

            Photo("DDT");
            Photo("FOTO");
            Press("NOTE");
            Run("type 1 Consegnato al magazziniere");
            Assert.True(Press("CONFERMA").Shows("Consegnato al magazziniere"));
            Press("COMPLETATO");
            Assert.Equal("TransportPage", Run("answer Si").PageType);

            Until(() => Media(202).Count == 2);
            Assert.Equal(new[] { 4, 5 }, History(202).Select(h => h.IdState));
            lock (Data.SyncRoot)
                Assert.True(Data.Requests.FindIndex(r => r.Path.EndsWith("/insert")) < Data.Requests.FindIndex(r => r.Path.EndsWith("/media")));
            // In the order taken; the note goes with the first file only.
            var media = Media(202);
            Assert.StartsWith("202_ddt", media[0].MediaName);
            Assert.StartsWith("202_media", media[1].MediaName);
            Assert.Equal("Consegnato al magazziniere", media[0].Note);
            Assert.True(string.IsNullOrEmpty(media[1].Note));
            Assert.All(media, m => Assert.Equal(Png, File.ReadAllBytes(m.FilePath)));
            Assert.Equal("Consegnato al magazziniere", File.ReadAllText(Path.Combine(DataDir, "Documents", "MEDIA", "202_note.txt")));
        }

        [Fact]
        public void SignatureIsRequiredThenSentAsAnImage()
        {
            Login();
            OpenStatePage("228 Km", "SCARICO");

            // 302 must be signed before any closing.
            Press("NON COMPLETATO");
            Assert.Contains(Dialogs.Open, d => d.Message == "Firma il documento prima di continuare.");
            Run("answer Annulla");

            Assert.Equal("PopupDetailState", Press("FIRMA").PageType);
            Run("draw 1 10,10 60,40 120,20");
            Assert.NotNull(Press("CONFERMA").Find("CANCELLA FIRMA"));

            // Leaving with a signature asks first.
            Tap("back.png");
            Assert.Contains(Dialogs.Open, d => d.Message.StartsWith("Tornando indietro, i dettagli dell'esito verrano persi."));
            Assert.Equal("TransportDetailStatePage", Run("answer Annulla").PageType);

            Press("COMPLETATO");
            Run("answer Si");
            Until(() => Media(302).Count == 1);
            Assert.Equal(5, History(302).Last().IdState);
            var sign = Media(302).Single();
            Assert.Equal("302_sign.jpg", sign.MediaName);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(sign.FilePath).Take(4));
        }

        [Theory]
        [InlineData("CON PROBLEMI", "Merce danneggiata", 6, 11)]
        [InlineData("NON COMPLETATO", "PROBLEMA GENERICO", 7, null)]
        [InlineData("CON PROBLEMI", "Annulla", null, null)]
        public void ProblemReasonComesFromTheServersSubStates(string button, string answer, int? idState, int? idSubState)
        {
            Login();
            OpenStatePage("Congressi Torino", "SCARICO");
            Press(button);
            var sheet = Dialogs.Open.Single();
            var reasons = idState == 7 ? new[] { "Destinatario assente", "Merce rifiutata", "Luogo non accessibile" }
                                       : new[] { "Quantità diversa", "Merce danneggiata", "Orario diverso dal previsto" };
            Assert.Equal(reasons.Concat(new[] { "PROBLEMA GENERICO", "Annulla" }), sheet.Buttons);

            var screen = Run("answer " + answer);
            if (idState == null)
            {
                Assert.Equal("TransportDetailStatePage", screen.PageType);
                Phone.Settle();
                Assert.Equal(new[] { 4 }, History(202).Select(h => h.IdState));
                return;
            }
            Assert.Equal("TransportPage", screen.PageType);
            Until(() => History(202).Count == 2);
            Assert.Equal(idState, History(202)[1].IdState);
            Assert.Equal(idSubState, History(202)[1].IdSubState);
        }
    }
}
