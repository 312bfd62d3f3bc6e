using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using meltetix.Host;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xunit;

namespace meltetix.Tests
{
    /// <summary>
    /// The offline queue: changes kept while they can't be sent, shown on the data queue page,
    /// sent in order once they can, kept across a restart; and the refresh they block.
    /// </summary>
    public class QueueTests : StateFlowTest
    {
        [Fact]
        public void OfflineChangesAreQueuedThenSentInOrderAfterARestart()
        {
            SignIn();
            // The state table is loaded with the first mission list.
            Tap("MISSIONE");
            Run("back");
            // With the network off, the state change, its note and the report below are only
            // queued.
            Run("net off");
            OpenStatePage("Congressi Torino", "SCARICO");
            Press("NOTE");
            Run("type 1 Consegna parziale");
            Press("CONFERMA");
            Press("CON PROBLEMI");
            Answer("PROBLEMA GENERICO");
            // The COMPLETATE count changes once the change is applied on the phone, before
            // anything is sent.
            Until(() => Screen.Read().Find("COMPLETATE (3)") != null);
            // A report is queued the same way, on the UI thread, while still offline.
            Phone.Ui.Invoke(() => DataHandlerManager.Instance.AddReport(new List<int> { 1, 3 }, 1, "Specchio rotto"));

            Run("back");
            Until(() => Screen.Read().Find("Coda dati da inviare | (2)") != null);
            Tap("Coda dati da inviare");
            var screen = OnPage("DataQueuePage");
            // The page shows two rows, the start dated today and the completion with problems.
            var rows = screen.Items.Where(i => i.Kind == "row").Select(i => i.Text).ToList();
            Assert.Equal(2, rows.Count);
            Assert.Contains("Congressi Torino", rows[0]);
            Assert.Contains("IN CODA: Iniziato " + DateTime.Today.ToString("dd/MM/yyyy"), rows[0]);
            Assert.Contains("IN CODA: Completato con problemi", rows[1]);
            lock (Data.SyncRoot)
                Assert.DoesNotContain(Data.Requests, r => r.Path.Contains("transport-detail") || r.Path.Contains("add-report"));

            // The phone is restarted once the network is back: the queues come back from
            // Preferences and go out as the requests they were.
            var before = DataHandlerManager.Instance;
            Run("net on");
            Phone.StartApp();
            // The report is the last request in the send order, so its arrival means the queue has
            // gone out.
            Until(() => { lock (Data.SyncRoot) return Data.Reports.Count == 1; });
            List<string> sent;
            lock (Data.SyncRoot)
                sent = Data.Requests.Select(r => r.Path.Substring(r.Path.IndexOf("/v1/") + 4))
                                    .Where(p => p.StartsWith("transport-detail") || p.StartsWith("check/add")).ToList();
            Assert.Equal(new[] { "transport-detail-state/insert", "transport-detail-state/insert", "transport-detail-media/media", "check/add-report" }, sent);
            // Transport 202 must get states 4 and then 6, both marked offline and with no
            // sub-state.
            Assert.Equal(new int?[] { 4, 6 }, History(202).Select(h => (int?)h.IdState));
            Assert.All(History(202), h => Assert.True(h.Offline && h.IdSubState == null));
            Assert.Equal("Consegna parziale", Media(202).Single().Note);
            lock (Data.SyncRoot)
                Assert.Equal(new[] { 1, 3 }, Data.Reports.Single().IdChecks);
            Assert.Equal(0, DataHandlerManager.Instance.NDataToSend);
            // A sent queue is stored as an empty JSON array, not removed.
            foreach (var key in new[] { "DataQueue", "MediaList", "Reports" })
                Assert.Equal("[]", Preferences.Get(key, null));
            // The instance the restart replaced still holds its copies: it must send nothing more.
            Phone.Ui.Invoke(() => before.CleanAll());
        }

        /// <summary>The server refuses the session from now on; returns its tokens for RestoreSession.</summary>
        Dictionary<string, int> RevokeSession()
        {
            Dictionary<string, int> tokens;
            // The tokens are copied before the revoke so RestoreSession can put back exactly the
            // same ones.
            lock (Data.SyncRoot)
                tokens = new Dictionary<string, int>(Data.Tokens);
            Data.RevokeTokens();
            return tokens;
        }

        void RestoreSession(Dictionary<string, int> tokens)
        {
            lock (Data.SyncRoot)
                foreach (var token in tokens)
                    Data.Tokens[token.Key] = token.Value;
        }

        [Fact]
        public void RefusedStateChangeStaysQueuedBlocksTheRefreshAndIsRetried()
        {
            SignIn();
            var tokens = RevokeSession();
            var dhm = DataHandlerManager.Instance;
            Phone.Ui.Invoke(() => dhm.ChangeTransportDetailState(202, null, 4, null));
            // The change was refused with 401, yet the queue still counts it.
            Until(() => { lock (Data.SyncRoot) return Data.Requests.Any(r => r.Path.EndsWith("/insert") && r.Status == 401); });
            Assert.Equal(1, dhm.NDataToSend);
            // While data waits to be sent, a refresh is refused with queuedRequests rather than
            // fetching the mission.
            Assert.Equal(MissionException.Types.queuedRequests, Refresh(dhm).Error.Type);

            RestoreSession(tokens);
            // The refresh sends the queue first (it still refuses while the send is under way).
            Refresh(dhm);
            Until(() => dhm.NDataToSend == 0);
            // Once the queue is empty a refresh succeeds, and the refused change reached the
            // server exactly once.
            Assert.Equal(OutcomeEvents.success, Refresh(dhm).Event);
            Assert.Equal(4, History(202).Single().IdState);
        }

        [Fact]
        public void RefusedPhotoStaysQueuedAndIsSentAgain()
        {
            SignIn();
            var tokens = RevokeSession();
            var file = Path.Combine(DataDir, "photo.png");
            // The photo is written from the base class's Png bytes so the upload can be compared
            // byte for byte.
            File.WriteAllBytes(file, Png);
            var info = new ChangeStateInfoViewModel { Pictures = new ObservableCollection<string> { file } };
            var dhm = DataHandlerManager.Instance;
            Phone.Ui.Invoke(() => dhm.ChangeTransportDetailState(202, info, 4, null));
            Until(() => { lock (Data.SyncRoot) return Data.Requests.Any(r => r.Path.Contains("/media") && r.Status == 401); });

            RestoreSession(tokens);
            Refresh(dhm);
            Until(() => Media(202).Count == 1);
            // The file the server stored must hold exactly the phone's bytes.
            Assert.Equal(Png, File.ReadAllBytes(Media(202).Single().FilePath));
        }

        [Fact]
        public void UnreadableStoredMediaListAndMissionAreDroppedAtStart()
        {
            SignIn();
            // Left by an older build: a media entry of a model this one lacks, a mission of another shape.
            Preferences.Set("MediaList", "[{\"Data\":{\"$type\":\"meltetix.OldMediaModel, meltetix\"},\"ID\":202}]");
            Preferences.Set("Mission", "{\"IdUser\":101,\"Active\":\"oggi\"}");
            // The restart reads both unreadable entries. The mission is loaded again from the
            // server, and MediaList is removed, so it reads as null and not as "[]".
            Phone.StartApp();
            Until(() => Screen.Read().Find("MISSIONE | (12/2)") != null);
            Assert.Null(Preferences.Get("MediaList", null));
        }

        [Fact]
        public void NewManagerSendsTheStoredQueueButNotFinishedOrOldEntries()
        {
            SignIn();
            var queue = new Queue<DataQueueRequest>(new[]
            {
                Request(202, 7, EN_DATAQUEUE_REQUEST_STATE.TOSEND),   // at the limit: kept
                Request(301, 8, EN_DATAQUEUE_REQUEST_STATE.TOSEND),   // older: dropped
                Request(302, 0, EN_DATAQUEUE_REQUEST_STATE.ERRSENT),  // finished: dropped
                Request(401, 0, EN_DATAQUEUE_REQUEST_STATE.SENTOK),
                Request(402, 0, EN_DATAQUEUE_REQUEST_STATE.TOSEND),
            });
            Preferences.Set("DataQueue", JsonConvert.SerializeObject(queue));
            // The new manager reads DataQueue as it starts. It sends only entries still TOSEND and
            // at most 7 days old, so 202 and 402 go out in queue order.
            Phone.Ui.Invoke(() => DataHandlerManager.NewIstance());
            Until(() => History(402).Count == 1);
            lock (Data.SyncRoot)
                Assert.Equal(new[] { 202, 402 }, Data.StateHistory.Select(h => h.IdTransportDetail));
            Assert.Equal("[]", Preferences.Get("DataQueue", null));
        }

        static DataQueueRequest Request(int idTransportDetail, int daysAgo, EN_DATAQUEUE_REQUEST_STATE state)
        {
            // Each entry is a change to state 4 by user 101, dated today at 080000. Only the queue
            // date set below varies.
            var model = new TransportDetailStateUpdateModel(idTransportDetail, 4, null, 101, DateTime.Today.ToDateString(), "080000");
            return new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE, model, idTransportDetail, DateTime.Today.AddDays(-daysAgo).ToDateInt()) { State = state };
        }

        static Outcome<bool, MissionException> Refresh(DataHandlerManager dhm)
        {
            // UpdateMission runs on the UI thread, and the test thread blocks until its task ends.
            return Phone.Ui.Invoke(() => dhm.UpdateMission()).GetAwaiter().GetResult();
        }
    }
}
