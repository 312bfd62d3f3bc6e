/*
 * Drives the transport detail page, opened from rows of the mission list through the MissionTest
 * helpers. Tests tap state buttons and answer dialogs, then check the page text and the page's
 * binder, which is read from its BindingContext. They also check the held mission and the state
 * history the stub server recorded. To set up undo, cancellation and rental groups, server records
 * are changed under Data.SyncRoot before the app reloads them. The last theory reads the state
 * transitions straight from SessionManager.
 */
using System;
using System.IO;
using System.Linq;
using meltetix.Host;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>
    /// The transport detail page opened from a row of the mission list: what it shows, the state
    /// buttons, the undo of the last state, a cancelled detail, the group bar and the map.
    /// </summary>
    public class TransportDetailTests : MissionTest
    {
        /// <summary>Opens the detail of the row with that text, or of the next stop ("IN CORSO").</summary>
        ScreenSnapshot OpenDetail(string rowText)
        {
            var screen = OpenMissionList();
            // "IN CORSO" is the next-stop header, not a row, so it is tapped by its text. Every
            // other row goes through Row, which fails with the screen text if the row is missing.
            screen = rowText == "IN CORSO" ? Tap(rowText) : Run("tap " + Row(screen, rowText).Number);
            Assert.Equal("TransportDetailPage", screen.PageType);
            return screen;
        }

        static TransportDetailPageViewBinder Binder(ScreenSnapshot screen)
        {
            // A direct cast: it throws if the page is bound to anything other than this binder.
            return (TransportDetailPageViewBinder)screen.Page.BindingContext;
        }

        [Fact]
        public void NewDetailIsReadThenStarted()
        {
            var screen = OpenDetail("215 Km");
            Assert.True(screen.Shows("Alfa Eventi S.r.l."));
            Assert.True(screen.Shows("Pianificato"));
            screen = Tap("PRESA VISIONE");
            Assert.True(screen.Shows("Letto"));
            // Reading detail 301 must reach the server as an "insert" with state 3.
            Until(() => History("insert").Any(h => h.IdTransportDetail == 301 && h.IdState == 3));

            screen = Tap("CARICO");
            Assert.Contains(screen.Dialogs, d => d.ToString().Contains("Confermi di iniziare l'operazione di carico?"));
            // Si confirms the start: the page shows Iniziato and offers COMPLETA, and state 4 is
            // sent.
            screen = Run("answer Si");
            Assert.True(screen.Shows("Iniziato"));
            Assert.NotNull(screen.Find("COMPLETA"));
            Until(() => History("insert").Any(h => h.IdTransportDetail == 301 && h.IdState == 4));

            screen = Run("back");
            Assert.Contains("Mag. Alfa | 10:30 - 11:00", Row(screen, "215 Km").Text);
        }

        [Fact]
        public void UndoTakesBackTheDriversLastState()
        {
            var screen = OpenDetail("Congressi Torino");
            Tap("SCARICO");
            Run("answer Si");
            // The office changes 401 later: the driver's last operation is still 202's start.
            lock (Data.SyncRoot)
            {
                // A change time of 23:59:59 today makes 401's change later than 202's start, yet
                // 202's start stays the driver's last operation.
                ServerDetail(401).StateDate = DateTime.Today.ToString("yyyyMMdd");
                ServerDetail(401).StateTime = "235959";
            }
            screen = Run("back");
            // 301 was not the driver's last operation, so its detail offers no ANNULLA.
            Assert.Null(Run("tap " + Row(screen, "215 Km").Number).Find("ANNULLA"));
            screen = Run("back");
            screen = Run("tap " + Row(screen, "Congressi Torino").Number);

            Tap("ANNULLA");
            screen = Run("answer Si");
            Assert.True(screen.Shows("Letto"));
            Assert.Null(screen.Find("ANNULLA"));
            // The undo sends a "remove" carrying state 3, the state 202 goes back to.
            Until(() => History("remove").Any(h => h.IdTransportDetail == 202 && h.IdState == 3));
            lock (Data.SyncRoot)
                Assert.Equal(3, ServerDetail(202).IdState);
        }

        [Fact]
        public void UndoOfAClosingWithAReasonSendsTheStateGoneBackTo()
        {
            lock (Data.SyncRoot)
            {
                // Marking 202 closed with reason 11 at 23:59:59 today makes that closing the last
                // operation, so it can be undone.
                ServerDetail(202).IdState = 6;
                ServerDetail(202).IdSubState = 11;
                ServerDetail(202).StateDate = DateTime.Today.ToString("yyyyMMdd");
                ServerDetail(202).StateTime = "235959";
            }
            // A closed detail counts its media: the folder the app makes once per process.
            Directory.CreateDirectory(Path.Combine(DataDir, "Documents", "MEDIA"));
            OpenMissionList();
            // Three completed details: the two seeded closed ones plus 202.
            var screen = Tap("COMPLETATE (3)");
            screen = Run("tap " + Row(screen, "Congressi Torino").Number);
            Assert.True(screen.Shows("Completato con problemi - Merce danneggiata"));

            Tap("ANNULLA");
            screen = Run("answer Si");
            Assert.True(screen.Shows("Iniziato"));
            Assert.False(screen.Shows("Merce danneggiata"));
            Until(() => History("remove").Any(h => h.IdTransportDetail == 202));
            // Going back to started sends state 4 with no sub-state, so the reason is dropped.
            Assert.Equal(4, History("remove").Single().IdState);
            Assert.Null(History("remove").Single().IdSubState);
        }

        [Theory]
        [InlineData("120 Km | FA123BC", "PRESA VISIONE", "", "Letto")]        // PIAMOD: read
        [InlineData("Congressi Torino", "SCARICO", "Si", "Iniziato")]         // LET: started after the question
        [InlineData("IN CORSO", null, null, "Iniziato")]                      // the warehouse's detail: no buttons
        public void StateButtons(string row, string button, string answer, string state)
        {
            var screen = OpenDetail(row);
            // A null button means the detail belongs to the warehouse: it has no COMPLETA and a
            // bottom bar of height 0.
            if (button == null)
            {
                Assert.Null(screen.Find("COMPLETA"));
                Assert.Equal(0, Binder(screen).BottomBarHeight.Value);
            }
            else
            {
                screen = Tap(button);
                // An empty answer means the tap opens no question.
                if (!string.IsNullOrEmpty(answer))
                    screen = Run("answer " + answer);
            }
            Assert.True(screen.Shows(state));
        }

        [Fact]
        public void RentalIsCompletedOnceRead()
        {
            var screen = OpenDetail("120 Km | FA123BC");
            Assert.True(screen.Shows("Luogo di inizio"));
            Tap("PRESA VISIONE");
            Tap("CARICO");
            screen = Run("answer Si");
            // For a rental, CARICO after reading closes the detail at once with state 5, leaves
            // the page and archives it.
            Assert.NotEqual("TransportDetailPage", screen.PageType);
            Until(() => History("insert").Any(h => h.IdTransportDetail == 401 && h.IdState == 5));
            Assert.Contains(DataHandlerManager.Instance.Mission.Archived, t => t.IDTransportDetail == 401);
        }

        [Fact]
        public void GroupOfRentalsTitlesEachPairedLocationAsRentals()
        {
            // Marking transports 5 and 6 as rentals makes both paired locations of the "165 Km"
            // group titled "Inizio".
            lock (Data.SyncRoot)
                Data.Transports.Where(t => t.IdTransport == 5 || t.IdTransport == 6).ToList().ForEach(t => t.Rental = "1");
            var screen = OpenDetail("165 Km");
            Assert.Equal(new[] { "Inizio", "Inizio" }, Binder(screen).TransportDetail.GroupedTransportDetails.Select(e => e.PairedLocation.DescriptionTitle));
        }

        [Fact]
        public void StartedDetailOpensTheStatePage()
        {
            var screen = OpenDetail("Congressi Torino");
            Tap("SCARICO");
            Run("answer Si");
            screen = Tap("COMPLETA");
            Assert.Equal("TransportDetailStatePage", screen.PageType);
        }

        [Fact]
        public void ViewedCancelledDetailLeavesTheList()
        {
            var screen = OpenMissionList();
            lock (Data.SyncRoot)
                ServerDetail(301).IdEmployee = 2;
            screen = Tap("refresh.png");
            screen = Run("tap " + Row(screen, "CANCELLATO").Number);
            Assert.True(screen.Shows("Cancellato"));
            screen = Tap("PRESA VISIONE");
            Assert.NotEqual("TransportDetailPage", screen.PageType);
            Assert.Null(DataHandlerManager.Instance.Mission.GetDetail(301));
            screen = Tap("MISSIONE");
            Assert.False(screen.Shows("CANCELLATO"));
            // Once the cancelled 301 has been viewed it is dropped: 12 open details less 301
            // leaves 11.
            Assert.NotNull(screen.Find("DA COMPLETARE (11)"));
        }

        [Fact]
        public void GroupBarSelectsTheElementShown()
        {
            var screen = OpenDetail("165 Km");
            var binder = Binder(screen);
            Assert.True(screen.Shows("Multi scarico"));
            // Each element of the group shows its own customer and note.
            var elements = binder.TransportDetail.GroupedTransportDetails;
            Assert.Equal(new[] { "Beta Allestimenti S.p.A.", "Gamma Congressi S.r.l." }, elements.Select(e => e.Customer.Name));
            Assert.Equal(new[] { "Scarico unico per Beta e Gamma", null }, elements.Select(e => e.Note));
            Assert.True(screen.Shows("Gamma Congressi S.r.l."));
            Assert.Equal(new[] { true, false }, binder.GrpElementList.Select(e => e.Selected));

            Tap("button 2");
            // The bar's "button 2" is index 1, counting from zero, and the carousel moves to the
            // same position.
            Assert.Equal(1, binder.GrpIdx);
            Assert.Equal(new[] { false, true }, binder.GrpElementList.Select(e => e.Selected));
            // The carousel is a view, so its position is read on the phone's UI thread.
            Assert.Equal(1, Phone.Ui.Invoke(() => screen.Page.FindByName<CarouselView>("LeftCarousel").Position));
        }

        [Fact]
        public void MapShowsThePinAndOpensTheRoute()
        {
            var screen = OpenDetail("228 Km");
            screen = Tap("Fiera Nord");
            Assert.Equal("PopupMap", screen.PageType);
            var pin = Phone.Ui.Invoke(() => screen.Page.FindByName<CustomMap>("MapView").Pins.Single());
            Assert.Equal(new Position(45.521, 9.083), pin.Position);
            // Emptying the messages first means the next check sees only what the route button
            // sent.
            Phone.TakeMessages();
            Tap("CALCOLA PERCORSO");
            Assert.Contains(Phone.TakeMessages(), m => m.StartsWith("opened: 45.521,9.083"));
            // The tap on item 1 closes the map popup and returns to the detail page.
            screen = Run("tap 1");
            Assert.Equal("TransportDetailPage", screen.PageType);
            screen = Run("back");
            Assert.Equal("TransportPage", screen.PageType);
        }

        [Theory]
        [InlineData(EN_TRANSPORT_STATE.PIAINV, "LET", "CAN")]
        [InlineData(EN_TRANSPORT_STATE.LET, "INC", "PIAINV PIAMOD")]
        [InlineData(EN_TRANSPORT_STATE.INC, "COM COMMOD NONCOM", "LET")]
        [InlineData(EN_TRANSPORT_STATE.COM, "SUBMOD", "INC")]
        [InlineData(EN_TRANSPORT_STATE.CAN, "", "")]
        public void NextAndPreviousStates(EN_TRANSPORT_STATE state, string next, string prev)
        {
            OpenMissionList();
            // A null array of states becomes an empty string, which is what the CAN case expects
            // for both directions.
            string Codes(StateModel[] states) => string.Join(" ", (states ?? new StateModel[0]).Select(s => s.CODE.ToString()));
            Assert.Equal(next, Codes(SessionManager.Instance.GetNextStates(state)));
            Assert.Equal(prev, Codes(SessionManager.Instance.GetPrevStates(state)));
        }
    }
}
