/*
 * Keeps a mission, split into active and archived transport details, and three request queues
 * (state changes, media uploads, reports), each saved to Preferences as JSON and restored by the
 * constructor. Public calls change the local mission under lockMission, save it, enqueue a request
 * model under lockQueues and call Send. Send runs SendAll on a worker task, which sends copies of
 * the data, media and report queues in that order, each behind its own static semaphore, and then
 * trims finished requests. While unfinished requests remain, CheckTimer retries every 30 seconds.
 * UpdateMission fetches the server mission and CheckMissionUpdate merges it into the local one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Threading;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Maps;

namespace meltetix
{
    /// <summary>
    /// Usually reached through Instance. Building one has side effects: the constructor reads
    /// Preferences, prunes the restored queues, starts loading states and attempts a send.
    /// </summary>
    public class DataHandlerManager : IDisposable
    {
        /// <summary>
        /// The semaphores are static, so every instance, including one built by NewIstance, shares
        /// them. A second send pass for the same queue waits for the running pass to release the
        /// semaphore instead of running alongside it.
        /// </summary>
        static SemaphoreSlim semaphoreSlimData = new SemaphoreSlim(1, 1);
        static SemaphoreSlim semaphoreSlimMedia = new SemaphoreSlim(1, 1);
        static SemaphoreSlim semaphoreSlimReport = new SemaphoreSlim(1, 1);

        /// <summary>
        /// State requests (CHANGESTATE, CHANGESTATES, REMOVELASTSTATE) in arrival order.
        /// CleanDataQueue removes only Completed requests at the head, so one unfinished request
        /// keeps every finished request behind it stored until it is done.
        /// </summary>
        Queue<DataQueueRequest> DataQueue;
        /// <summary>
        /// A List rather than a Queue, so CleanMediaQueue can drop Completed uploads from any
        /// position.
        /// </summary>
        List<DataQueueRequest> MediaQueue;
        Queue<DataQueueRequest> ReportsQueue;

        /// <summary>
        /// Send replaces this with a new source whenever any queue has entries. Dispose and
        /// CleanAll cancel whichever source is current, and each timer tick passes that current
        /// source's token.
        /// </summary>
        CancellationTokenSource cts;
        static DataHandlerManager instance;

        /// <summary>
        /// lockQueues guards the three collections and their saving. lockMission guards edits to
        /// Mission. Both are static, so they are shared across instances.
        /// </summary>
        static object lockQueues = new object();
        static object lockMission = new object();

        #region PROPERTIES 

        /// <summary>
        /// Drives the early exit in SendAll, the start check in CheckTimer and whether the timer
        /// keeps repeating.
        /// </summary>
        public bool IsDataMediaToSend => IsDataToSend || IsMediaToSend || IsReportToSend;
        public bool IsDataToSend
        {
            get
            {
                if (DataQueue is null) { return false; }
                // Counts only requests whose Completed is false. A queue that still holds finished
                // requests reports nothing to send even though its Count is above zero, which is
                // the test Send uses.
                return DataQueue.Where(o => !o.Completed)?.Count() > 0;
            }
        }

        public bool IsMediaToSend
        {
            get
            {
                if (MediaQueue is null) { return false; }
                return MediaQueue.Where(o => !o.Completed)?.Count() > 0;
            }
        }

        public bool IsReportToSend
        {
            get
            {
                if (ReportsQueue is null) { return false; }
                return ReportsQueue.Where(o => !o.Completed)?.Count() > 0;
            }
        }

        /// <summary>
        /// Zero when DataQueue is null, otherwise the number of unfinished state requests. For
        /// example, three queued requests with one Completed gives 2. Media and report requests are
        /// not counted.
        /// </summary>
        public int? NDataToSend => DataQueue is null ? 0 : DataQueue.Where(o => !o.Completed)?.Count();

        /// <summary>
        /// Set by the timer callback before its SendAll runs and cleared when that pass ends. While
        /// it is true, passes started by Send return at once, so timer and manual passes do not
        /// overlap.
        /// </summary>
        public bool IsTimerRunning { get; private set; }

        /// <summary>
        /// Needs at least one active detail, so an empty Active list counts as no active mission.
        /// </summary>
        public bool HasMissionActive => Mission != null && Mission.Active != null && Mission.Active.Count > 0;

        public bool HasMissionArchived => Mission != null && Mission.Archived != null && Mission.Archived.Count > 0;

        public bool HasMissionDetails => HasMissionActive || HasMissionArchived;

        /// <summary>
        /// True only for full Internet access. Local, constrained or unknown access all count as
        /// offline, which stops sends and refreshes.
        /// </summary>
        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// Notify sets this when a merge added, deleted or changed details. CheckMissionUpdate
        /// resets it at the start of each merge.
        /// </summary>
        public bool MissionChanged { get; set; }

        public MissionViewModel Mission { get; private set; }

        /// <summary>
        /// Stored as the text of DateTime.ToString and read back with Convert.ToDateTime, both in
        /// the current culture. Null until a merge has run once.
        /// </summary>
        public DateTime? MissionUpdated
        {
            get
            {
                string p = Preferences.Get(nameof(MissionUpdated), null);
                return (p is null) ? null : (DateTime?)Convert.ToDateTime(p);

            }
            private set
            {
                // Only CheckMissionUpdate writes this, and always with DateTime.Now.
                Preferences.Set(nameof(MissionUpdated), value.ToString());
            }

        }

        public double PercentageDone => Mission != null ? Mission.PercentageDone : 0;

        /// <summary>
        /// Sums Duration over active details that have one; Sum over int? skips nulls. For example,
        /// 30, null and 45 give 75. Null when there is no active mission, not zero.
        /// </summary>
        public int? EstimatedTimeForDetailsToDo
        {
            get
            {
                if (HasMissionActive)
                {
                    return Mission.Active.Where(td => td.Duration.HasValue).Sum(td => td.Duration);
                }
                return null;
            }
        }

        public int? EstimatedTimeForDetailsDone
        {
            get
            {
                if (HasMissionArchived)
                {
                    return Mission.Archived.Where(td => td.Duration.HasValue).Sum(td => td.Duration);
                }
                return null;
            }
        }

        /// <summary>
        /// Filters on Duration but adds Duration2. An archived detail contributes only when its
        /// Duration is set; for example, Duration set with Duration2 40 adds 40, while Duration
        /// null with Duration2 40 adds nothing.
        /// </summary>
        public int? TimeForDetailsDone
        {
            get
            {
                if (HasMissionArchived)
                {
                    return Mission.Archived.Where(td => td.Duration.HasValue).Sum(td => td.Duration2);
                }
                return null;
            }
        }

        /// <summary>
        /// Uses the last active detail in list order, joining its Date and ToTime through
        /// FormatDateTime. It depends on Active being ordered, and CheckMissionUpdate sorts it by
        /// Date, then FromTime.
        /// </summary>
        public DateTime? ActiveEnd
        {
            get
            {
                if (HasMissionActive)
                {
                    var tdEnd = Mission.Active.Last();
                    return tdEnd.Date.FormatDateTime(tdEnd.ToTime);
                }
                return null;
            }
        }


        /// <summary>
        /// Measures from the first active detail's start to the last one's end, not from now. With
        /// a start of 08:00 and an end of 17:30 on the same day it gives 9 h 30 min. Without an
        /// active mission it returns a zero span, where ActiveEnd returns null.
        /// </summary>
        public TimeSpan? ActiveRemaining
        {
            get
            {
                if (HasMissionActive)
                {
                    var timeStart = Mission.Active.First().Date.FormatDateTime(Mission.Active.First().FromTime);
                    var timeEnd = Mission.Active.Last().Date.FormatDateTime(Mission.Active.Last().ToTime);
                    return timeEnd - timeStart;
                }
                return new TimeSpan(0);
            }
        }


        #endregion PROPERTIES 

        #region GET

        /// <summary>
        /// Flattens the data queue into one row per transport detail per request for display. A
        /// CHANGESTATES batch listing 4 ids gives 4 rows, each with the batch's state, date and
        /// time. Completed requests still held in the queue are included, and media and reports are
        /// not.
        /// </summary>
        public List<TransportDetailStateQueueModel> GetQueueData()
        {
            // Works on a copy so the dequeues below leave DataQueue untouched. The copy is taken
            // without lockQueues.
            Queue<DataQueueRequest> clonedQueue = new Queue<DataQueueRequest>(DataQueue);
            List<TransportDetailStateQueueModel> list = new List<TransportDetailStateQueueModel>();

            while (clonedQueue.Count > 0)
            {
                var r = clonedQueue.Dequeue();
                TransportDetailStateQueueModel tdsQueued;
                switch (r.Action)
                {
                    case EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE:
                        var tds = (TransportDetailStateUpdateModel)r.Data;
                        tdsQueued = new TransportDetailStateQueueModel(tds.IdTransportDetail, SessionManager.GetStateCode(tds.IdState).Value, tds.Date, tds.Time);
                        list.Add(tdsQueued);
                        break;

                    case EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATES:
                        var tdsb = (TransportDetailStatesUpdateModel)r.Data;
                        foreach (var id in tdsb.IDTransportDetails)
                        {
                            tdsQueued = new TransportDetailStateQueueModel(id, SessionManager.GetStateCode(tdsb.IdState).Value, tdsb.Date, tdsb.Time);
                            list.Add(tdsQueued);
                        }
                        break;

                    case EN_DATAQUEUE_REQUEST_ACTION.REMOVELASTSTATE:
                        var tdsr = (TransportDetailStateRemoveModel)r.Data;
                        tdsQueued = new TransportDetailStateQueueModel(tdsr.IdTransportDetail, SessionManager.GetStateCode(tdsr.IdState).Value, tdsr.Date, tdsr.Time);
                        list.Add(tdsQueued);
                        break;

                }

            }
            return list;
        }
        /// <summary>
        /// Null when there is no mission or Active is null. An index outside the list throws the
        /// List's ArgumentOutOfRangeException.
        /// </summary>
        public TransportViewModel this[int i] => (Mission != null && Mission.Active != null) ? Mission.Active[i] : null;

        /// <summary>
        /// Returns -1 when there is no active mission or no active detail has the id, which is also
        /// FindIndex's result for a miss.
        /// </summary>
        public int GetActivePosition(int idTransportDetail)
        {
            if (Mission == null || !HasMissionActive) { return -1; }
            return Mission.Active.FindIndex(t => t.IDTransportDetail == idTransportDetail);
        }
        #endregion GET

        /// <summary>
        /// Created on first access, which runs the constructor's loading and its first send
        /// attempt.
        /// </summary>
        public static DataHandlerManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataHandlerManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Replaces the shared reference with a fresh object that reloads queues and mission from
        /// Preferences. The static semaphores and locks carry over to it.
        /// </summary>
        public static void NewIstance()
        {
            instance = new DataHandlerManager();
        }

        /// <summary>
        /// UpdateMission asks for dates from DAYSBACK days before today to DAYSBEFORE days after.
        /// Restored requests whose Age is above MAXDAYSBACKFORQUEUE are dropped when the queues are
        /// pruned.
        /// </summary>
        readonly public int DAYSBACK = 3;
        readonly public int DAYSBEFORE = 7;
        readonly public int MAXDAYSBACKFORQUEUE = 7;

        /// <summary>
        /// Order matters: queues are restored and pruned before anything can enqueue, the mission
        /// is restored before CheckUserMissionChanged tests it, and Send comes last so restored
        /// requests start flushing at once.
        /// </summary>
        public DataHandlerManager()
        {
            DataQueue = LoadDataQueueBK();
            // Null means nothing was stored or the JSON could not be read, since the Load methods
            // then remove the key. A fresh queue needs no pruning.
            if (DataQueue == null)
            { DataQueue = new Queue<DataQueueRequest>(); }
            else { FullCleanDataQueue(); }
            MediaQueue = LoadMediaListBK();
            if (MediaQueue == null)
            { MediaQueue = new List<DataQueueRequest>(); }
            else { FullCleanMediaQueue(); }
            ReportsQueue = LoadReportsBK();
            if (ReportsQueue == null)
            { ReportsQueue = new Queue<DataQueueRequest>(); }
            else { FullCleanReportQueue(); }

            // LoadStates is async void and returns at its first await, so the constructor goes on
            // before the state table is mapped.
            LoadStates();
            Mission = LoadMissionBK();
            // Can discard the restored mission when it belongs to another user or holds past-dated
            // active details. It reads NDataToSend, so it must run after the data queue is
            // restored.
            CheckUserMissionChanged();

            IsTimerRunning = false;
            Send();
        }
        void test()
        {
            var ts = new TransportDetailStateUpdateModel(32420, 15, null, 100, "01012020", "010000") { Offline = !IsConnected };

            DataQueue = new Queue<DataQueueRequest>();
            DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE, ts, 1) { State = EN_DATAQUEUE_REQUEST_STATE.TOSEND });
            DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE, ts, 2) { State = EN_DATAQUEUE_REQUEST_STATE.SENTOK });
            DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE, ts, 3) { State = EN_DATAQUEUE_REQUEST_STATE.TOSEND });
            DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE, ts, 4) { State = EN_DATAQUEUE_REQUEST_STATE.SENTOK });
            DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE, ts, 5) { State = EN_DATAQUEUE_REQUEST_STATE.TOSEND });
            DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE, ts, 6) { State = EN_DATAQUEUE_REQUEST_STATE.SENTOK });
        }

        #region ERRORS AND DIAGNOSTICS
        /// <summary>
        /// Both overloads forward to App.TrackError with the calling member's name, filled in by
        /// the compiler through CallerMemberName.
        /// </summary>
        void OnError(MissionException e, [CallerMemberName] string callerName = null)
        {
            App.TrackError(e, callerName);
        }

        void OnError(Exception e, [CallerMemberName] string callerName = null)
        {
            App.TrackError(e, callerName);
        }

        void AddToLog(int idTransportDetail, string message)
        {
        }
        #endregion ERRORS AND DIAGNOSTICS

        #region NOTIFY

        /// <summary>
        /// Raises nothing when all three counts are zero. Otherwise it sets MissionChanged and
        /// passes the counts as an array ordered added, deleted, changed. Skipped details and truck
        /// changes counted in CheckMissionUpdate are not passed on.
        /// </summary>
        void Notify(int nAdded, int nDeleted, int nChanged)
        {
            if (nAdded + nDeleted + nChanged > 0)
            {
                MissionChanged = true;
                MissionChangedEvent?.Invoke(this, new int[] { nAdded, nDeleted, nChanged });
                AddToLog(0, "Mission changed, add:" + nAdded.ToString() + " del:" + nDeleted.ToString() + "mod:" + nChanged.ToString());
            }
        }

        private event EventHandler<int[]> MissionChangedEvent;
        #endregion NOTIFY

        #region DATA BACKUP 
        /// <summary>
        /// Reads the JSON saved under the key "DataQueue". On any failure, such as malformed JSON,
        /// it removes the key so the next start begins empty, reports the error and returns null,
        /// like the other Load methods.
        /// </summary>
        Queue<DataQueueRequest> LoadDataQueueBK()
        {
            try
            {
                var jSON = Preferences.Get(nameof(DataQueue), null);
                if (jSON != null) { return JsonConvert.DeserializeObject<Queue<DataQueueRequest>>(jSON); }

            }
            catch (Exception e)
            {
                try { Preferences.Remove(nameof(DataQueue)); } catch { }
                App.TrackError(e);
            }
            return null;

        }
        /// <summary>
        /// The key is "MediaList", not the field name, and SaveMediaListBK uses the same key.
        /// </summary>
        List<DataQueueRequest> LoadMediaListBK()
        {
            try
            {
                var jSON = Preferences.Get("MediaList", null);
                if (jSON != null) { return JsonConvert.DeserializeObject<List<DataQueueRequest>>(jSON); }
            }
            catch (Exception e)
            {
                try { Preferences.Remove("MediaList"); } catch { }
                App.TrackError(e);
            }
            return null;

        }
        /// <summary>
        /// Mission JSON lives under "Mission". A failed read discards it, and the next
        /// UpdateMission then rebuilds the mission from the server.
        /// </summary>
        MissionViewModel LoadMissionBK()
        {
            try
            {
                var jSON = Preferences.Get(nameof(Mission), null);
                if (jSON != null) { return JsonConvert.DeserializeObject<MissionViewModel>(jSON); }
            }
            catch (Exception e)
            {
                try { Preferences.Remove(nameof(Mission)); } catch { }
                App.TrackError(e);
            }
            return null;

        }
        Queue<DataQueueRequest> LoadReportsBK()
        {
            try
            {
                var jSON = Preferences.Get("Reports", null);
                if (jSON != null) { return JsonConvert.DeserializeObject<Queue<DataQueueRequest>>(jSON); }
            }
            catch (Exception e)
            {
                try { Preferences.Remove("Reports"); } catch { }
                App.TrackError(e);
            }
            return null;

        }
        /// <summary>
        /// A null queue removes the key. Otherwise the whole queue, Completed requests included, is
        /// written. It always returns true, and serialization errors reach the caller.
        /// </summary>
        bool SaveDataQueueBK()
        {
            if (DataQueue is null)
            {
                Preferences.Remove(nameof(DataQueue));
                return true;
            }
            var jSON = JsonConvert.SerializeObject(DataQueue);

            Preferences.Set(nameof(DataQueue), jSON);

            return true;
        }
        bool SaveMediaListBK()
        {
            if (MediaQueue is null)
            {
                Preferences.Remove("MediaList");
                return true;
            }
            var jSON = JsonConvert.SerializeObject(MediaQueue);

            Preferences.Set("MediaList", jSON);

            return true;
        }
        /// <summary>
        /// Called after every mission edit so the saved copy matches memory. A null Mission removes
        /// the key rather than writing "null".
        /// </summary>
        void SaveMissionBK()
        {
            if (Mission is null)
            {
                Preferences.Remove(nameof(Mission));
                return;
            }
            var jSON = JsonConvert.SerializeObject(Mission);
            Preferences.Set(nameof(Mission), jSON);
        }
        void SaveReportsBK()
        {
            if (ReportsQueue is null)
            {
                Preferences.Remove("Reports");
                return;
            }
            var jSON = JsonConvert.SerializeObject(ReportsQueue);
            Preferences.Set("Reports", jSON);
        }
        #endregion DATA BACKUP    

        #region DataState CONTROL

        /// <summary>
        /// Local first, then queued: the detail is looked up only in Active. When it is not found,
        /// nothing changes and no request is queued. The date and time are read once so the
        /// mission, any archived clone and the queued request carry the same stamp.
        /// </summary>
        public async void ChangeTransportDetailState(int idTransportDetail, ChangeStateInfoViewModel stateInfo, int newIdState, int? idSubState)
        {
            // gestione mission

            var transportDetail = Mission?.Active?.Where(d => d.IDTransportDetail == idTransportDetail)?.FirstOrDefault();
            if (transportDetail != null)
            {
                var mdate = DateTime.Today.ToDateString();
                var mtime = DateTime.Now.ToTimeString();
                lock (lockMission)
                {
                    transportDetail.IDState = newIdState;
                    // A lifted int? comparison: a null idSubState is not >= 0, so newIdState
                    // stays. For example, newIdState 5 with idSubState 12 stores 12.
                    if (idSubState >= 0)
                    {
                        transportDetail.IDState = idSubState;
                    }
                    transportDetail.StateDate = mdate;
                    transportDetail.StateTime = mtime;

                    // True when the state table has an entry for newIdState with a non-null
                    // IdSubState. Such states archive the detail just as close states do.
                    bool hasSubState = SessionManager.TransportDetailStates.States.Find(s => s.IdState == newIdState && s.IdSubState != null) != null ? true : false;

                    if ((SessionManager.IsCloseState(newIdState)) || hasSubState)
                    {
                        if (Mission.Archived == null) { Mission.Archived = new List<TransportViewModel>(); }
                        // The archived clone gets newIdState even when the live detail was given
                        // the sub-state above, and its truck plate is shown. The original then
                        // leaves Active.
                        var transportDetailClone = transportDetail.Clone();
                        transportDetailClone.IDState = newIdState;
                        transportDetailClone.StateDate = mdate;
                        transportDetailClone.StateTime = mtime;
                        transportDetailClone.ShowTruckPlate = true;
                        Mission.Archived.Add(transportDetailClone);
                        Mission.Active.Remove(transportDetail);
                    }

                    var stateRealExchange = SessionManager.GetStateCode(newIdState);
                    // For NONCOM, the first active detail of the same transport with type U is
                    // archived too, with the same state and stamp.
                    if (stateRealExchange.Equals(EN_TRANSPORT_STATE.NONCOM))
                    {
                        var transportDetailCompanion = Mission?.Active?.Where(d => d.IDTransport == transportDetail.IDTransport && d.Type == EN_TRANSPORT_TYPE.U).FirstOrDefault();
                        if (transportDetailCompanion != null)
                        {
                            if (Mission.Archived == null) { Mission.Archived = new List<TransportViewModel>(); }
                            var transportDetailCompanionClone = transportDetailCompanion.Clone();
                            transportDetailCompanionClone.IDState = newIdState;
                            transportDetailCompanionClone.StateDate = mdate;
                            transportDetailCompanionClone.StateTime = mtime;
                            transportDetailCompanionClone.ShowTruckPlate = true;
                            Mission.Archived.Add(transportDetailCompanionClone);
                            Mission.Active.Remove(transportDetailCompanion);
                        }
                    }
                    // Saved inside the lock, before any request is built, so the local change
                    // survives even if queuing fails.
                    SaveMissionBK();
                }
                // Runs after the lock is released. Because this method is async void, any failure
                // has to be handled inside the remote part, which catches and reports it.
                await ChangeTransportDetailState_Remote(idTransportDetail, stateInfo, newIdState, idSubState, mdate, mtime).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Queues every media upload first with sendNow false, then the state request, then calls
        /// Send once. The note travels only once: on the first picture, else on the signature, else
        /// as a note-only upload.
        /// </summary>
        private async Task ChangeTransportDetailState_Remote(int idTransportDetail, ChangeStateInfoViewModel stateInfo, int newIdState, int? idSubState, string date, string time)
        {
            try
            {
                bool noteAdded = false;
                //BASE64STRING
                if (stateInfo?.Pictures != null && stateInfo.Pictures.Count > 0)
                {
                    // Each picture is saved to the local documents subfolder and the returned path
                    // goes into the upload model. This overload returns a path directly, while the
                    // signature overload below is awaited and returns an outcome.
                    foreach (var pict in stateInfo.Pictures)
                    {
                        var path = MediaServiceManager.Instance.SaveMedia(pict, EN_APP_FOLDER.DOCUMENTS, MediaServiceManager.LOCAL_MEDIA_SUBFOLDER);
                        var tdmodel = new TransportDetailMediaUploadModel
                        {
                            IdTransportDetail = idTransportDetail,
                            MediaPath = path
                        };
                        // With two pictures and a note, only the first picture's request carries
                        // the note. The second has none, and no separate note request is made.
                        if (!string.IsNullOrEmpty(stateInfo.Note) && !noteAdded)
                        {
                            tdmodel.Note = stateInfo.Note;
                            noteAdded = true;
                        }
                        AddRequest(tdmodel, idTransportDetail, false);
                        AddToLog(idTransportDetail, "AddRequest.Media:" + tdmodel.MediaPath.Split('/').Last());

                    }
                }


                //SIGNPOINTS
                if (stateInfo?.SignaturePointsArr != null)
                {
                    var outPath = await MediaServiceManager.Instance.SaveMedia(stateInfo.SignaturePointsArr, idTransportDetail.ToString() + "_sign.jpg", EN_APP_FOLDER.DOCUMENTS, MediaServiceManager.LOCAL_MEDIA_SUBFOLDER);
                    // The signature is queued only when saving it succeeded. On failure it is
                    // skipped without a report.
                    if (outPath.Event == OutcomeEvents.success)
                    {
                        var tdMediaModel = new TransportDetailMediaUploadModel()
                        {
                            IdTransportDetail = idTransportDetail,
                            MediaPath = outPath.Element
                        };
                        if (!string.IsNullOrEmpty(stateInfo.Note) && !noteAdded)
                        {
                            tdMediaModel.Note = stateInfo.Note;
                            noteAdded = true;
                        }
                        AddRequest(tdMediaModel, idTransportDetail, false);
                        AddToLog(idTransportDetail, "AddRequest.Media:" + tdMediaModel.MediaPath.Split('/').Last());
                    }

                }

                //NOTA IN TESTO
                if (!string.IsNullOrEmpty(stateInfo?.Note) && !noteAdded)
                {
                    noteAdded = true;
                    var tdModel = new TransportDetailMediaUploadModel()
                    {
                        IdTransportDetail = idTransportDetail,
                        Note = stateInfo.Note
                    };
                    AddRequest(tdModel, idTransportDetail, false);
                    AddToLog(idTransportDetail, "AddRequest.Note");
                }

                // The note is also written to a local "<id>_note.txt" whenever it was attached to
                // any request.
                if (noteAdded)
                {
                    MediaServiceManager.Instance.SaveFile(stateInfo.Note, idTransportDetail.ToString() + "_note.txt");
                }

                Position? position = null;
                // A null code means the state is unknown, so no position is read.
                var stateCode = SessionManager.Instance.GetState(newIdState);

                if (stateCode != null)
                {
                    switch (stateCode)
                    {
                        case EN_TRANSPORT_STATE.PRESSO:
                        case EN_TRANSPORT_STATE.CONS:
                        case EN_TRANSPORT_STATE.PARZ:
                            // Only these three codes read the device position. The wait happens
                            // before the state request is queued, so a slow fix delays it.
                            position = await GeoUtility.GetCurrentPosition(true);
                            break;
                        default:
                            break;
                    }
                }

                TransportDetailStateUpdateModel tsmodel = new TransportDetailStateUpdateModel(idTransportDetail, newIdState, idSubState, SessionManager.Instance.UserData.IdUser, date, time)
                {
                    IdTransportDetail = idTransportDetail,
                    Timestamp = (date.ToDate() is null) ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : date.ToDate().Value.Date.Add(time.FromStringToTime().TimeOfDay).ToUnixTimestamp(),
                    Latitude = position != null ? position?.Latitude.ToString() : "0",
                    Longitude = position != null ? position?.Longitude.ToString() : "0",
                    Offline = !IsConnected
                };

                // The data queue is sent before media in SendAll, so this state request can reach
                // the server before the uploads queued just above it.
                AddRequest(tsmodel, tsmodel.IdTransportDetail, false);
                AddToLog(idTransportDetail, "AddRequest.State:" + tsmodel.IdState.ToString());
                Send();
            }
            catch (Exception e)
            {
                // Requests queued before the failure stay queued and are still sent later.
                OnError(e);
            }

        }

        /// <summary>
        /// da chiamare quando si vuole lasciare lo stesso DataState, come remove state
        /// </summary>
        /// <param name="idTransportDetail"></param>
        public async void RemoveLastTransportDetailState(int idTransportDetail, ChangeStateInfoViewModel stateInfo, int newIdState, int? idSubState)
        {

            // gestione mission
            var mdate = DateTime.Today.ToDateString();
            // mdate and mtime are written to whichever copy is updated, and the remote part then
            // sends those StateDate and StateTime values.
            var mtime = DateTime.Now.ToTimeString();
            TransportViewModel transportVm = null;
            // Looks in Active first and updates that entry in place. Failing that, it moves the
            // entry from Archived back to the front of Active. Unlike ChangeTransportDetailState,
            // IDSubState is stored too.
            lock (lockMission)
            {


                TransportViewModel transportDetail = Mission?.Active?.Where(d => d.IDTransportDetail == idTransportDetail)?.FirstOrDefault();

                if (transportDetail != null)
                {
                    transportDetail.IDState = newIdState;
                    if (idSubState >= 0)
                    {
                        transportDetail.IDState = idSubState;
                    }
                    transportDetail.IDSubState = idSubState;
                    transportDetail.StateDate = mdate;
                    transportDetail.StateTime = mtime;

                    // Writes the same object back into its own slot, so Active changes only in the
                    // fields set above.
                    var i = Mission.Active.IndexOf(Mission.Active.First(t => t.IDTransportDetail == idTransportDetail));
                    Mission.Active[i] = transportDetail;
                    transportVm = transportDetail;
                }
                else
                {
                    // An archived detail is updated, cloned with the new state, removed from
                    // Archived, and the clone is inserted at index 0 of Active. It stays first
                    // until CheckMissionUpdate sorts Active again.
                    var transportDetailArchive = Mission?.Archived?.Where(t => t.IDTransportDetail == idTransportDetail)?.FirstOrDefault();
                    if (transportDetailArchive != null)
                    {
                        transportDetailArchive.IDState = newIdState;
                        if (idSubState >= 0)
                        {
                            transportDetailArchive.IDState = idSubState;
                        }
                        transportDetailArchive.IDSubState = idSubState;
                        transportDetailArchive.StateDate = mdate;
                        transportDetailArchive.StateTime = mtime;

                        var newTransportDetail = transportDetailArchive.Clone();
                        newTransportDetail.IDState = newIdState;
                        if (idSubState >= 0)
                        {
                            newTransportDetail.IDState = idSubState;
                        }
                        newTransportDetail.StateDate = mdate;
                        newTransportDetail.StateTime = mtime;

                        Mission.Archived.Remove(transportDetailArchive);
                        if (Mission.Active == null) { Mission.Active = new List<TransportViewModel>(); }
                        Mission.Active.Insert(0, newTransportDetail);

                        transportVm = newTransportDetail;
                    }
                }
                // Saved even when the id was in neither list, in which case nothing changed and
                // nothing is queued.
                SaveMissionBK();
            }
            if (transportVm != null)
            {
                await RemoveLastTransportDetailState_Remote(transportVm, newIdState).ConfigureAwait(false);
            }
        }

        private async Task RemoveLastTransportDetailState_Remote(TransportViewModel transportVM, int newIdState)
        {
            try
            {
                Position? position = null;
                // Takes the detail's own StateCode instead of looking up newIdState as the other
                // remote methods do, so the position rule follows the state the detail now holds.
                var stateCode = transportVM.StateCode;
                if (stateCode != null)
                {
                    switch (stateCode)
                    {
                        case EN_TRANSPORT_STATE.PRESSO:
                        case EN_TRANSPORT_STATE.CONS:
                        case EN_TRANSPORT_STATE.PARZ:
                            position = await GeoUtility.GetCurrentPosition(true);
                            break;
                        default:
                            break;
                    }
                }

                // The state sent is newIdState: IDState holds the sub-state when one was given, and
                // IDSubState is the one passed.
                TransportDetailStateRemoveModel tsmodel = new TransportDetailStateRemoveModel(transportVM.IDTransportDetail, newIdState, transportVM.IDSubState, SessionManager.Instance.UserData.IdUser, transportVM.StateDate, transportVM.StateTime)
                {
                    Timestamp = (transportVM.StateDate.ToDate() is null) ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : transportVM.StateDate.ToDate().Value.Date.Add(transportVM.StateTime.FromStringToTime().TimeOfDay).ToUnixTimestamp(),
                    Latitude = position != null ? position?.Latitude.ToString() : "0",
                    Longitude = position != null ? position?.Longitude.ToString() : "0",
                    Offline = !IsConnected
                };
                // Queued as REMOVELASTSTATE under the detail's id, then sent with the next Send.
                AddRequest(tsmodel, tsmodel.IdTransportDetail, false);
                AddToLog(transportVM.IDTransportDetail, "AddRequest.State:" + tsmodel.IdState.ToString());
                Send();
            }
            catch (Exception e)
            {
                OnError(e);
            }

        }

        /// <summary>
        /// tutte le attività in mission.Active passano ad uno stesso nuovo DataState
        /// </summary>
        /// <param name="newIdState"></param>
        public async void ChangeMissionActiveStates(int newIdState)
        {
            // Does nothing without an active detail. Every active detail gets newIdState and one
            // shared stamp without lockMission, and none moves to Archived. A single batch request
            // then lists all their ids.
            if (HasMissionActive)
            {
                var mdate = DateTime.Today.ToDateString();
                var mtime = DateTime.Now.ToTimeString();

                foreach (TransportViewModel t in Mission.Active)
                {
                    t.IDState = newIdState;
                    t.StateDate = mdate;
                    t.StateTime = mtime;
                }

                // The ids are captured before the await, so later mission changes do not alter the
                // batch.
                List<int> idTransportDetails = Mission.Active.Select(a => a.IDTransportDetail).ToList();
                SaveMissionBK();
                await ChangeMissionActiveStates_Remote(newIdState, idTransportDetails, mdate, mtime).ConfigureAwait(false);
            }
        }

        private async Task ChangeMissionActiveStates_Remote(int newIdState, List<int> idTransportDetails, string date, string time)
        {
            try
            {
                Position? position = null;
                var stateCode = SessionManager.Instance.GetState(newIdState);
                if (stateCode != null)
                {
                    switch (stateCode)
                    {
                        case EN_TRANSPORT_STATE.PRESSO:
                        case EN_TRANSPORT_STATE.CONS:
                        case EN_TRANSPORT_STATE.PARZ:
                            position = await GeoUtility.GetCurrentPosition(true);
                            break;
                        default:
                            break;
                    }
                }

                // Uses the employee id rather than the user id. DateStart and DateEnd are the
                // smallest and largest Date strings compared as strings, read from Mission.Active
                // as it stands after the position wait.
                TransportDetailStatesUpdateModel tssmodel = new TransportDetailStatesUpdateModel(newIdState, idTransportDetails, SessionManager.Instance.EmployeeData.IdEmployee, date, time)
                {
                    DateStart = Mission.Active.Min(t => t.Date),
                    DateEnd = Mission.Active.Max(t => t.Date),
                    Timestamp = (date.ToDate() is null) ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : date.ToDate().Value.Date.Add(time.FromStringToTime().TimeOfDay).ToUnixTimestamp(),
                    Latitude = position != null ? position?.Latitude.ToString() : "0",
                    Longitude = position != null ? position?.Longitude.ToString() : "0",
                    Offline = !IsConnected
                };
                // Id 0 because the batch covers many details. GetQueueData expands it to one row
                // per listed id.
                AddRequest(tssmodel, 0, false);
                Send();
            }
            catch (Exception e)
            {
                OnError(e);
            }

        }

        /// <summary>
        /// Builds the report model from the given checks, truck and note, then hands it to
        /// AddReport_Remote.
        /// </summary>
        public async void AddReport(List<int> idChecks, int idTruck, string note)
        {
            var request = new AddReportModelRequest(idChecks, idTruck, note);
            await AddReport_Remote(request).ConfigureAwait(false);
        }
        /// <summary>
        /// Contains no await, so it runs to completion synchronously. It queues the report with id
        /// 0 and calls Send.
        /// </summary>
        async Task AddReport_Remote(AddReportModelRequest request)
        {
            try
            {
                AddRequest<AddReportModelRequest>(request, 0, false);
                Send();

            }
            catch (Exception e)
            {
                OnError(e);
            }


        }

        /// <summary>
        /// Maps states only for an online or backup success that holds at least one state. On
        /// error, on an empty list or on an exception, any mapping already in SessionManager stays.
        /// </summary>
        public async void LoadStates()
        {
            try
            {
                var o = await DataServiceManager.Instance.GetStates();
                switch (o.Event)
                {
                    case OutcomeDataEvents.onlineSuccess:
                    case OutcomeDataEvents.backupSuccess:
                        {
                            if (o.Element?.States != null && o.Element.States.Count >= 1)
                            {
                                SessionManager.Instance.MapTransportDetailStates(o.Element);
                            }
                            break;
                        }
                    case OutcomeDataEvents.error:
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                App.TrackError(e);
            }
        }

        #endregion DataState CONTROL


        #region MISSION CONTROL
        /// <summary>
        /// Checks the mission owner, starts a send if state requests are pending, then refuses to
        /// refresh while offline or while unfinished state requests remain, so server data cannot
        /// overwrite local states not yet sent. Only then does it fetch and merge.
        /// </summary>
        public async Task<Outcome<bool, MissionException>> UpdateMission()
        {
            try
            {
                CheckUserMissionChanged();
                if (NDataToSend.HasValue)
                {
                    // Send returns before its pass finishes, so with pending requests the
                    // IsDataToSend check below usually still sees them and this refresh returns
                    // queuedRequests.
                    if (NDataToSend.Value > 0) { Send(); }
                }
                TransportDataService transportDataService = RemoteDataManager.Instance.TransportDataService;


                if (!IsConnected)
                {
                    return new Outcome<bool, MissionException>(new MissionException(MissionException.Types.noConnection));
                }

                if (IsDataToSend)
                {
                    return new Outcome<bool, MissionException>(new MissionException(MissionException.Types.queuedRequests));
                }

                // If today is the 10th, this asks for the 7th through the 17th, with each bound
                // converted by ToDateInt.
                Outcome<MissionModelContainer, MissionException> result = await transportDataService.GetMissionData(DateTime.Today.AddDays(-DAYSBACK).ToDateInt(), DateTime.Today.AddDays(DAYSBEFORE).ToDateInt(), false);

                switch (result.Event)
                {
                    case OutcomeEvents.success:
                        {
                            CheckMissionUpdate(result.Element.Missions);
                            return new Outcome<bool, MissionException>(true);
                        }
                    case OutcomeEvents.error:
                        {
                            var exType = result.Error.Type;
                            var mes = result.Element?.Missions?.Message;
                            // A message from the server takes priority and becomes a generic error
                            // carrying that text. Without one, the service's own error is passed
                            // on.
                            if (!string.IsNullOrEmpty(mes))
                            {
                                return new Outcome<bool, MissionException>(new MissionException(MissionException.Types.generic, mes));
                            }

                            return new Outcome<bool, MissionException>(result.Error);
                        }
                    default:
                        return new Outcome<bool, MissionException>(new MissionException(MissionException.Types.generic, "Impossibile aggiornare"));
                }

            }
            catch (TaskCanceledException) { return new Outcome<bool, MissionException>(new MissionException(MissionException.Types.canceled, "Richiesta annullata")); }
            catch (OperationCanceledException) { return new Outcome<bool, MissionException>(new MissionException(MissionException.Types.canceled, "Richiesta annullata")); }
            catch (Exception) { return new Outcome<bool, MissionException>(new MissionException(MissionException.Types.generic, "Impossibile aggiornare")); }
        }

        /// <summary>
        /// Runs wholly under lockMission. Without local details it takes the server mission as it
        /// is. Otherwise it walks the server list to add new details, skip those with queued
        /// requests and reconcile states, marks vanished active details, merges trucks, then sorts,
        /// stamps the user, notifies and saves in finally.
        /// </summary>
        private void CheckMissionUpdate(MissionData missionDataFromServer)
        {
            // Only nAdded, nDeleted and nChanged reach Notify and gate media deletion.
            // nOtherChanged and nTruckChanged are tallied only.
            int nChanged = 0;//mod state o modifica attività
            int nDeleted = 0;
            int nAdded = 0;
            int nOtherChanged = 0;
            int nTruckChanged = 0;

            lock (lockMission)
            {
                try
                {
                    //costruisco mission da missiondat (richiesta da server)
                    MissionViewModel missionFromMissionData = GetMissionViewModel(missionDataFromServer);
                    // Reset before comparing so that only this pass's Notify can set it again.
                    MissionChanged = false;

                    // First load leaves every counter at zero, so no change event fires and no
                    // media are deleted.
                    if (!HasMissionDetails) //NON ERA GENERATA SI GENERA
                    {
                        Mission = missionFromMissionData;

                    }
                    else // ERA GIA GENERATA SI CONTROLLA E AGGIORNA LOCALE
                    {

                        // An equal mission only refreshes MissionUpdated. The early return still
                        // passes through finally, which saves.
                        if (Mission.Equals(missionFromMissionData))
                        {
                            MissionUpdated = DateTime.Now;
                            return;
                        }

                        App.LogFlow(new Dictionary<string, string>()
                        {
                            {"Full server list count:" , missionFromMissionData?.FullList?.Count.ToString()}
                        });
                        if (missionFromMissionData.FullList != null)
                        {
                            foreach (var tdServer in missionFromMissionData.FullList)
                            {
                                var tdLocal = Mission.GetDetail(tdServer.IDTransportDetail);
                                if (tdLocal != null)
                                {
                                    App.LogFlow(new Dictionary<string, string>() 
                                    {
                                        {"TDLocal:"  , "id:" +tdLocal.IDTransportDetail+
                                                      ", cli:" +tdLocal.CustomerName+
                                                      ", loc:" +tdLocal.LocationName+
                                                      ",State: " +tdLocal.StateCode }
                                    });
                                    App.LogFlow(new Dictionary<string, string>()
                                    {
                                        {"TDServer:"  , "id:" +tdServer.IDTransportDetail+
                                                      ", cli:" +tdServer.CustomerName+
                                                      ", loc:" +tdServer.LocationName+
                                                      ",State: " +tdServer.StateCode }
                                    });
                                }
                                //ADD
                                if (tdLocal == null)// non  c'è in locale  si aggiunge
                                {
                                    // A new detail still to do enters Active with the PIAMOD state
                                    // id in place of the server's state. A done one enters
                                    // Archived unchanged. Both count as added.
                                    if (tdServer.IsToDo)
                                    {
                                        tdServer.IDState = SessionManager.Instance.GetIDState(EN_TRANSPORT_STATE.PIAMOD);
                                        if (Mission.Active == null) { Mission.Active = new List<TransportViewModel>(); }
                                        Mission.Active.Add(tdServer);
                                    }
                                    else
                                    {
                                        if (Mission.Archived == null) { Mission.Archived = new List<TransportViewModel>(); }
                                        Mission.Archived.Add(tdServer);

                                    }

                                    nAdded++;
                                    continue; //passa al successivo
                                }

                                //Se in coda di restituzione c'è un record relativo a quella attività aspetto che lo invio
                                if (DataQueue != null && DataQueue.Any(r => r.Action == EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATES || r.ID == tdServer.IDTransportDetail))
                                {
                                    nOtherChanged++;
                                    continue;
                                }

                                //verifico se server STATE è non null e differente o se local state e server state differisconos
                                if (tdServer.StateCode != null || tdLocal.StateCode != null)
                                {
                                    //verifico se differenti se no controllo altre modifiche
                                    if (tdServer.IDState == tdLocal.IDState)
                                    {
                                        Mission.SetDetail(tdServer);//converto transportDetailModel in TransportViewModel
                                    }
                                    else //State differenti
                                    {
                                        //se local state era attivo
                                        switch (tdLocal.StateCode)
                                        {
                                            // For these local states, a detail still to do is
                                            // archived when the server reports a close state, or
                                            // otherwise replaced by the server copy, and counted
                                            // as deleted either way. A detail no longer to do is
                                            // only counted as changed.
                                            case EN_TRANSPORT_STATE.PIAMOD:
                                            case EN_TRANSPORT_STATE.CARICO:
                                            case EN_TRANSPORT_STATE.INVIATO:

                                                //se presente ancora in active
                                                if (tdLocal.IsToDo)
                                                {

                                                    if (tdServer.IsCloseState)
                                                    {
                                                        if (Mission.Archived == null) { Mission.Archived = new List<TransportViewModel>(); }
                                                        Mission.Archived.Add(tdServer);
                                                        Mission.Active.Remove(tdLocal);
                                                    }
                                                    else
                                                    {
                                                        //se stato server diverso eprima ancora in active
                                                        Mission.SetDetail(tdServer);//converto transportDetailModel in TransportViewModel
                                                    }
                                                    nDeleted++;
                                                }
                                                else //active era già archive
                                                {
                                                    nChanged++;
                                                }


                                                break;
                                            // For any other local state, the difference is logged
                                            // and counted, and the local detail is kept, so the
                                            // local state wins.
                                            default:
                                                AddToLog(tdServer.IDTransportDetail, string.Format(" Local state (" + tdLocal.StateCode.ToString() + ")<> Server state (" + tdServer.StateCode.ToString() + ")"));
                                                nChanged++;
                                                break;

                                        }

                                    }
                                }
                                else // nessuno dei due state è not null
                                {
                                    Mission.SetDetail(tdServer);//converto transportDetailModel in TransportViewModel
                                }
                            }
                        }

                        //lista attività Active di Mission vuota
                        List<TransportViewModel> list = new List<TransportViewModel>();
                        //controllo se ci sono attività in Mission.Active che non sono più presenti in mission server lista full
                        if (Mission.HasActive)
                        {
                            foreach (var a in Mission.Active)
                            {
                                if (missionFromMissionData.FullList != null && missionFromMissionData.FullList.Any(td => td.IDTransportDetail == a.IDTransportDetail))
                                {
                                    list.Add(a);
                                    App.LogFlow(new Dictionary<string, string>()
                                    {
                                        {"Active TDLocal OK:" ,
                                         "id:"+ a.IDTransportDetail+
                                         ", cli:" +a.CustomerName+
                                         ", loc:" +a.LocationName+
                                         ", IDState:" +a.IDState+
                                         ", State: " +a.StateCode}
                                    });
                                }
                                else { a.IDState = SessionManager.Instance.GetIDState(EN_TRANSPORT_STATE.CAN); list.Add(a); App.LogFlow(new Dictionary<string, string>()
                                    {
                                        {"Active TDLocal DELETED:" ,
                                         "id:"+ a.IDTransportDetail+
                                         ", cli:" +a.CustomerName+
                                         ", loc:" +a.LocationName+
                                         ",IDState:" +a.IDState+
                                         ", State: " +a.StateCode}
                                    }); }

                            }
                            Mission.Active = list;
                        }


                        // aggiorno la lista dei mezzi
                        if (Mission.Trucks == null)
                        {
                            Mission.Trucks = missionFromMissionData.Trucks;
                        }
                        else
                        {
                            if (missionFromMissionData.Trucks != null)
                            {
                                Mission.Trucks = missionFromMissionData.Trucks.Union(Mission.Trucks, new CompareTruck()).ToList();
                            }
                        }
                    }
                    MissionUpdated = DateTime.Now;

                    if (Mission != null)
                    {
                        // Passes the ids of every detail now in the mission to DeleteMedias, and
                        // only when the merge added, deleted or changed something.
                        if (nAdded + nDeleted + nChanged > 0) { DeleteOldMedias(); }
                        if (Mission.HasActive)
                        {
                            // Ascending by the Date and FromTime strings. ActiveEnd and
                            // ActiveRemaining read the first and last entries of this order.
                            Mission.Active = Mission.Active.OrderBy(a => a.Date).ThenBy(a => a.FromTime).ToList();
                        }
                        if (Mission.HasArchived)
                        {
                            // Newest first: parsed date, then FromTime as an integer, reversed.
                            // For example, times 800 and 1400 on one date put 1400 first. A
                            // FromTime that is not a number throws into the catch below, and the
                            // mission is still saved.
                            Mission.Archived = Mission.Archived.OrderBy(t => t.Date.ToDate()).ThenBy(t => int.Parse(t.FromTime)).Reverse().ToList();
                        }
                        // Records the owner so CheckUserMissionChanged can drop this mission after
                        // a user switch.
                        Mission.IdUser = SessionManager.Instance.UserData.IdUser;
                    }

                    Notify(nAdded, nDeleted, nChanged);
                }
                catch (Exception e)
                {
                    // Errors are wrapped and reported. Notify may then not have run, and finally
                    // saves the mission in whatever state the merge reached.
                    OnError(new MissionException("ERROR CheckMissionUpdate()", e));
                }
                finally
                {
                    SaveMissionBK();
                }
            }
        }

        /// <summary>
        /// Drops the saved mission when it belongs to another user. It also drops it when no state
        /// requests are pending, the device is online and an active detail is dated before today.
        /// The next UpdateMission then rebuilds it from the server.
        /// </summary>
        void CheckUserMissionChanged()
        {
            if (Mission != null && SessionManager.Instance.UserData != null)
            {
                if (Mission.IdUser != (int)SessionManager.Instance.UserData?.IdUser)
                {
                    Mission = null;
                    SaveMissionBK();
                    return;
                }
            }
            // While state requests are still unsent, a past-dated mission is kept so those pending
            // changes still have their details.
            if ((NDataToSend == null || NDataToSend == 0) && Mission != null && Mission.HasActive)
            {
                // An unparsable Date gives null, and a null compared with < is false, so such
                // details never trigger the reset.
                if (Mission.Active.Any(t => t.Date.ToDate() < DateTime.Now.Date) && IsConnected)
                {
                    Mission = null;
                    SaveMissionBK();
                    return;
                }
            }
        }

        /// <summary>
        /// Removes active entries matching both the id and the state code, saves inside the lock
        /// even when nothing matched, and returns true if any were removed. No request is queued.
        /// </summary>
        public bool RemoveActiveTransportDetail(int idTransportDetail, EN_TRANSPORT_STATE state)
        {
            int nDeteled = 0;
            if (HasMissionActive)
            {
                lock (lockMission)
                {
                    nDeteled = Mission.Active.RemoveAll(a => a.IDTransportDetail == idTransportDetail && a.StateCode == state);
                    SaveMissionBK();
                }
            }
            return nDeteled > 0;
        }

        #endregion MISSION CONTROL
        #region QUEUES CONTROL

        public void Dispose()
        {
            // Only cancels and disposes the current token source. Queues and mission stay in
            // memory and in Preferences.
            cts?.Cancel();
            cts?.Dispose();
        }

        /// <summary>
        /// Routes by the exact runtime type into the matching queue and action, and saves that
        /// queue right away so the request survives a restart. Null models and unlisted types are
        /// ignored. Every caller shown passes false and calls Send itself.
        /// </summary>
        void AddRequest<T>(T modelRequest, int idTransportDetail, bool sendNow = true)
        {
            if (modelRequest is null) { return; }
            lock (lockQueues)
            {
                Type type = modelRequest.GetType();

                if (type == typeof(TransportDetailStateUpdateModel))
                {
                    DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE, modelRequest, idTransportDetail));
                    SaveDataQueueBK();
                }
                else if (type == typeof(TransportDetailMediaUploadModel))
                {
                    MediaQueue.Add(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.SENDMEDIA, modelRequest, idTransportDetail));
                    SaveMediaListBK();
                }
                else if (type == typeof(TransportDetailStatesUpdateModel))
                {
                    DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATES, modelRequest, idTransportDetail));
                    SaveDataQueueBK();
                }
                else if (type == typeof(TransportDetailStateRemoveModel))
                {
                    DataQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.REMOVELASTSTATE, modelRequest, idTransportDetail));
                    SaveDataQueueBK();
                }
                else if (type == typeof(AddReportModelRequest))
                {
                    ReportsQueue.Enqueue(new DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION.ADDREPORT, modelRequest, idTransportDetail));
                    SaveReportsBK();
                }
            }
            if (sendNow)
            {
                Send();
            }
        }

        async void Send()
        {
            try
            {
                // Tests raw Count, finished requests included. SendAll then checks for unfinished
                // ones.
                if (DataQueue.Count > 0 || MediaQueue.Count > 0 || ReportsQueue.Count > 0)
                {
                    cts = new CancellationTokenSource();
                    // The continuation runs once SendAll's task ends, faulted or not, so the retry
                    // timer is considered after every pass.
                    await Task.Run(() => SendAll(false, cts.Token)).ContinueWith(t => { CheckTimer(); });
                }
            }
            catch (Exception e)
            {
                App.TrackError(e);
            }
        }

        /// <summary>
        /// Returns at once when offline, when nothing is unfinished, or when a timer pass is
        /// running and this call did not come from the timer.
        /// </summary>
        async Task SendAll(bool IsTimerCalling, CancellationToken ct)
        {
            if (!IsConnected) { return; }
            if (!IsDataMediaToSend) { return; }
            if (!IsTimerCalling && IsTimerRunning) { return; }

            try
            {
                AddToLog(0, "SendAll IsTimerCalling:" + IsTimerCalling.ToString() + " IsTimerRunning:" + IsTimerRunning.ToString() + " IsDataMediaToSend:" + IsDataMediaToSend.ToString());
                // Data goes first, then media, then reports. Each one works on a copy, taken under
                // lockQueues, so requests added during the pass wait for the next one.
                if (IsDataToSend)
                {
                    Queue<DataQueueRequest> dataQueueToSend;
                    lock (lockQueues) { dataQueueToSend = new Queue<DataQueueRequest>(DataQueue); }
                    await SendData(dataQueueToSend, ct).ConfigureAwait(false);
                }
                if (IsMediaToSend)
                {
                    List<DataQueueRequest> mediaListToSend;
                    lock (lockQueues) { mediaListToSend = new List<DataQueueRequest>(MediaQueue); }
                    await SendMedia(mediaListToSend, ct).ConfigureAwait(false);
                }

                if (IsReportToSend)
                {
                    Queue<DataQueueRequest> reportQueueToSend;
                    lock (lockQueues) { reportQueueToSend = new Queue<DataQueueRequest>(ReportsQueue); }
                    await SendReport(reportQueueToSend, ct).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        /// <summary>
        /// Walks the copy, matching each entry to the live request in DataQueue by RequestID. Live
        /// requests go SENDING, then SENTOK on success with code 200, otherwise back to TOSEND with
        /// the error kept. An exception sets ERRSENT.
        /// </summary>
        async Task SendData(Queue<DataQueueRequest> dataQueueToSend, CancellationToken ct)
        {
            await semaphoreSlimData.WaitAsync();
            try
            {
                if (!IsConnected) { return; }
                if (dataQueueToSend.Count < 1) { return; }
                // The token is checked once, before the loop. A cancellation lands in the outer
                // catch, and the semaphore is still released.
                ct.ThrowIfCancellationRequested();
                TransportDataService dataManager = RemoteDataManager.Instance.TransportDataService;

                while (dataQueueToSend.Count > 0)
                {
                    var request = dataQueueToSend.Dequeue();

                    Outcome<TransportDetailStateUpdateResponse, TransportException> response;

                    // se stato su richiesta diverso da nella queue 
                    DataQueueRequest refRequest;
                    lock (lockQueues) { refRequest = DataQueue.Where(r => r.RequestID == request.RequestID)?.FirstOrDefault(); }
                    // Null means the request left the live queue after the copy was taken, for
                    // example through CleanAll, so it is skipped.
                    if (refRequest is null) { continue; }


                    if (refRequest != null && refRequest.State != EN_DATAQUEUE_REQUEST_STATE.TOSEND)
                    {
                        App.TrackError(new Exception("Stati non corrispondenti ID:" + refRequest?.ID + " ST:" + refRequest?.State + "<>" + EN_DATAQUEUE_REQUEST_STATE.TOSEND + " nToSend after:" + dataQueueToSend.Count + " OBJ:" + refRequest?.ToString()), "DataHandlerManager.SendData", "Time", DateTime.Now.ToString("dd/MM/yy HH:mm"));
                        // SENDING and ERRSENT requests are reported and then fall through to be
                        // sent again. Only SENTOK ones are skipped.
                        if (refRequest.State == EN_DATAQUEUE_REQUEST_STATE.SENTOK) { continue; }
                    }

                    try
                    {
                        switch (request.Action)
                        {
                            case EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATE:
                                {

                                    refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENDING;
                                    TransportDetailStateUpdateModel tsmodel = (TransportDetailStateUpdateModel)request.Data;
                                    response = await dataManager.UpdateTransportDetailState(tsmodel);
                                    // Success needs both the success event and code 200. A success
                                    // event carrying any other code goes back to TOSEND for the
                                    // next pass.
                                    if (response.Event == OutcomeEvents.success && response.Element.Code == 200)
                                    {
                                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENTOK;
                                    }
                                    else
                                    {
                                        refRequest.SetError(response.Error);
                                        App.TrackActivity("STATE NOT CHANGED", "ERR - idUser:" + tsmodel.IdUser + " IdTransportDetail:" + tsmodel.IdTransportDetail + " state:" + tsmodel.IdState + " TIME:" + DateTime.Now.ToString("dd/MM/yy HH:mm"), "SendData");

                                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.TOSEND; //provo a riinviare
                                    }
                                    break;
                                }

                            case EN_DATAQUEUE_REQUEST_ACTION.CHANGESTATES:
                                {

                                    refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENDING;
                                    TransportDetailStatesUpdateModel tsmodel = (TransportDetailStatesUpdateModel)request.Data;
                                    response = await dataManager.UpdateTransportDetailStates(tsmodel);
                                    if (response.Event == OutcomeEvents.success && response.Element.Code == 200)
                                    {
                                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENTOK;
                                    }
                                    else
                                    {
                                        refRequest.SetError(response.Error);
                                        App.TrackActivity("STATES NOT CHANGED", "ERR - IdEmployee:" + tsmodel.IdEmployee + " TIME:" + DateTime.Now.ToString("dd/MM/yy HH:mm"), "SendData");
                                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.TOSEND; //provo a riinviare
                                    }
                                    break;
                                }
                            case EN_DATAQUEUE_REQUEST_ACTION.REMOVELASTSTATE:
                                {

                                    refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENDING;
                                    TransportDetailStateRemoveModel tsmodel = (TransportDetailStateRemoveModel)request.Data;
                                    response = await dataManager.RemoveTransportDetailState(tsmodel);
                                    if (response.Event == OutcomeEvents.success && response.Element.Code == 200)
                                    {
                                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENTOK;
                                    }
                                    else
                                    {
                                        refRequest.SetError(response.Error);
                                        App.TrackActivity("STATE NOT CHANGED", "ERR - idUser:" + tsmodel.IdUser + " IdTransportDetail:" + tsmodel.IdTransportDetail + " state:" + tsmodel.IdState + " TIME:" + DateTime.Now.ToString("dd/MM/yy HH:mm"), "SendData");
                                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.TOSEND; //provo a riinviare
                                    }
                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.ERRSENT;
                        App.TrackActivity("STATE NOT CHANGED", "EXCEPTION ERR - action req::" + request.Action + " TIME:" + DateTime.Now.ToString("dd/MM/yy HH:mm"), "SendData");
                        OnError(new MissionException("ERROR SendData", ex), "SendData");
                    }

                    AddToLog(refRequest.ID, "SendData state:" + request.State.ToString());

                }
                // Runs only when the loop ends normally, dropping the finished requests at the
                // head and saving the queue.
                CleanDataQueue();
            }
            catch (Exception e)
            {
                App.TrackError(e);
            }
            finally
            {
                semaphoreSlimData.Release();
            }

        }

        /// <summary>
        /// Unlike SendData, the first entry that is missing from the live list or not TOSEND ends
        /// the whole pass. For example, A TOSEND, B SENDING and C TOSEND sends A and stops, so C
        /// waits. There is no outer catch, so errors before the loop reach SendAll's catch.
        /// </summary>
        async Task SendMedia(List<DataQueueRequest> mediaListToSend, CancellationToken ct)
        {
            await semaphoreSlimMedia.WaitAsync();
            try
            {
                if (!IsConnected) { return; }
                if (mediaListToSend.Count < 1) { return; }


                ct.ThrowIfCancellationRequested();

                TransportDataService dataManager = RemoteDataManager.Instance.TransportDataService;

                foreach (var request in mediaListToSend)
                {
                    // stoppo se stato su richiesta diverso da nella queue
                    DataQueueRequest refRequest;
                    lock (lockQueues) { refRequest = MediaQueue.Where(r => r.RequestID == request.RequestID)?.FirstOrDefault(); }
                    if (refRequest is null || refRequest.State != EN_DATAQUEUE_REQUEST_STATE.TOSEND) { break; }
                    try
                    {
                        switch (request.Action)
                        {
                            case EN_DATAQUEUE_REQUEST_ACTION.SENDMEDIA:
                                refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENDING;
                                TransportDetailMediaUploadModel tdmodel = (TransportDetailMediaUploadModel)request.Data;
                                // Only success and error outcomes are handled. Any other event
                                // leaves the request in SENDING, which stops later passes at it.
                                var response = await dataManager.SendTransportDetailMedia((TransportDetailMediaUploadModel)request.Data);
                                switch (response.Event)
                                {
                                    case OutcomeEvents.success:
                                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENTOK;
                                        App.TrackActivity("MEDIA SENT", "OK - IdTransportDetail:" + tdmodel.IdTransportDetail, "SendMedia");
                                        break;
                                    case OutcomeEvents.error:
                                        refRequest.SetError(response.Error);
                                        App.TrackActivity("MEDIA NOT SENT", "ERR - IdTransportDetail:" + tdmodel.IdTransportDetail, "SendMedia");
                                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.TOSEND; //provo a riinviare
                                        break;
                                }
                                break;

                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception records the error but leaves the state at SENDING.
                        refRequest.SetError(ex);
                        App.TrackError(ex);
                    }
                    AddToLog(request.ID, "SendMedia state:" + request.State.ToString() + " media:" + ((TransportDetailMediaUploadModel)request.Data).MediaPath?.Split('/').Last());
                }

                // Removes every Completed upload wherever it sits and saves the list.
                CleanMediaQueue();
            }
            finally
            {
                semaphoreSlimMedia.Release();
            }
        }

        /// <summary>
        /// invia al server le verifiche di un carico da eseguire
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        async Task SendReport(Queue<DataQueueRequest> reportQueueToSend, CancellationToken ct)
        {
            // Follows SendData's pattern. A success event whose Status is not 200 sets ERRSENT and
            // logs the server's message. On the next pass that request is reported as mismatched
            // and, not being SENTOK, sent again.
            await semaphoreSlimReport.WaitAsync();
            try
            {
                if (!IsConnected) { return; }
                if (reportQueueToSend.Count < 1) { return; }

                ct.ThrowIfCancellationRequested();

                UserDataService userDataManager = RemoteDataManager.Instance.UserDataService;

                while (reportQueueToSend.Count > 0)
                {
                    var request = reportQueueToSend.Dequeue();
                    // stoppo se stato su richiesta diverso da nella queue
                    DataQueueRequest refRequest;
                    lock (lockQueues) { refRequest = ReportsQueue.Where(r => r.RequestID == request.RequestID)?.FirstOrDefault(); }
                    if (refRequest is null) 
                    { 
                        App.TrackError(new Exception("Rif request non trovato ID:" + request?.ID + " ST:" + request?.State + " nToSend after:" + reportQueueToSend.Count + " OBJ:" + request?.ToString() + " OBJ.ACT:"+request?.Action), "DataHandlerManager.SendData", "Time", DateTime.Now.ToString("dd/MM/yy HH:mm"));
                        continue; }

                    if (refRequest != null && refRequest.State != EN_DATAQUEUE_REQUEST_STATE.TOSEND)
                    {
                        App.TrackError(new Exception("Stati non corrispondenti ID:" + refRequest?.ID + " ST:" + refRequest?.State + "<>" + EN_DATAQUEUE_REQUEST_STATE.TOSEND + " nToSend after:" + reportQueueToSend.Count + " OBJ:" + refRequest?.ToString()), "DataHandlerManager.SendData", "Time", DateTime.Now.ToString("dd/MM/yy HH:mm"));

                        if (refRequest.State == EN_DATAQUEUE_REQUEST_STATE.SENTOK) { continue; }
                    }

                    try
                    {

                        // Only ADDREPORT requests are sent. Any other action leaves its state
                        // unchanged.
                        if (request.Action == EN_DATAQUEUE_REQUEST_ACTION.ADDREPORT)
                        {
                            refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENDING;
                            var t = request.Data.GetType();
                            AddReportModelRequest addReportModelRequest = (AddReportModelRequest)request.Data;
                            Outcome<AddReportsModelResponse, DataException> response = await userDataManager.DoAddReport(addReportModelRequest);
                            if (response.Event == OutcomeEvents.success && response.Element.Status == 200)
                            {
                                refRequest.State = EN_DATAQUEUE_REQUEST_STATE.SENTOK;
                                App.TrackActivity("REPORT ADDED CHANGED", "OK - idUser:" + addReportModelRequest.IdUser + " IDTruck:" + addReportModelRequest.IDTruck + " TIME:" + DateTime.Now.ToString("dd/MM/yy HH:mm"), "SendReport");
                            } else if (response.Event == OutcomeEvents.success && response.Element.Status != 200) {
                                refRequest.State = EN_DATAQUEUE_REQUEST_STATE.ERRSENT;
                                App.TrackActivity("REPORT NOT ADDED", "ERR - srv status: "+response.Element.Status+" srv msg:"+response.Element.Message+" idUser:" + addReportModelRequest.IdUser + " IDTruck:" + addReportModelRequest.IDTruck + " TIME:" + DateTime.Now.ToString("dd/MM/yy HH:mm"), "SendReport");
                            }
                            else
                            {
                                refRequest.SetError(response.Error);
                                App.TrackActivity("REPORT NOT ADDED", "ERR - idUser:" + addReportModelRequest.IdUser + " IDTruck:" + addReportModelRequest.IDTruck + " TIME:" + DateTime.Now.ToString("dd/MM/yy HH:mm"), "SendReport");

                                refRequest.State = EN_DATAQUEUE_REQUEST_STATE.TOSEND; //provo a riinviare
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        refRequest.State = EN_DATAQUEUE_REQUEST_STATE.ERRSENT;
                        App.TrackActivity("REPORT NOT ADDED", "EXCEPTION ERR - action req::" + request.Action.ToString() + " TIME:" + DateTime.Now.ToString("dd/MM/yy HH:mm"), "SendReport");
                        OnError(new MissionException("ERROR SendReport", ex), "SendReport");
                    }

                    AddToLog(refRequest.ID, "SendReport state:" + request.State.ToString());
                }

                // Drops the finished reports at the head of the queue and saves it.
                CleanReportQueue();

            }
            catch (Exception e)
            {
                App.TrackError(e);
            }
            finally
            {
                semaphoreSlimReport.Release();
            }

        }

        /// <summary>
        /// Cancels the current token, empties and saves all three queues, then drops the saved
        /// mission. A pass already running keeps its copies, but its RequestID lookups then find
        /// nothing, so SendData and SendReport skip each entry and SendMedia stops.
        /// </summary>
        public void CleanAll()
        {
            cts?.Cancel();
            lock (lockQueues)
            {
                DataQueue.Clear();
                MediaQueue.Clear();
                ReportsQueue.Clear();
                SaveDataQueueBK();
                SaveMediaListBK();
                SaveReportsBK();
            }
            lock (lockMission)
            {
                Mission = null;
                SaveMissionBK();
            }
        }

        /// <summary>
        /// Keeps requests that are unfinished and whose Age is at most MAXDAYSBACKFORQUEUE, so Age
        /// 8 is dropped and 7 kept. It saves even when nothing was removed. The media and report
        /// versions below work the same way.
        /// </summary>
        void FullCleanDataQueue()
        {
            lock (lockQueues)
            {
                if (DataQueue != null)
                {
                    DataQueue = new Queue<DataQueueRequest>(
                            DataQueue.Where(d => !d.Completed && d.Age <= MAXDAYSBACKFORQUEUE));
                }
                SaveDataQueueBK();
            }
        }

        void FullCleanMediaQueue()
        {
            lock (lockQueues)
            {
                if (MediaQueue != null)
                {
                    MediaQueue = new List<DataQueueRequest>(
                        MediaQueue.Where(d => !d.Completed && d.Age <= MAXDAYSBACKFORQUEUE));
                }
                SaveMediaListBK();
            }
        }

        void FullCleanReportQueue()
        {
            lock (lockQueues)
            {
                if (ReportsQueue != null)
                {
                    ReportsQueue = new Queue<DataQueueRequest>(
                            ReportsQueue.Where(d => !d.Completed && d.Age <= MAXDAYSBACKFORQUEUE));
                }
                SaveReportsBK();
            }
        }
        /// <summary>
        /// Dequeues only from the head. For example, [done, pending, done] becomes [pending, done].
        /// </summary>
        void CleanDataQueue()
        {
            lock (lockQueues)
            {
                if (DataQueue != null)
                {
                    while (DataQueue.Count > 0 && DataQueue.Peek().Completed) { DataQueue.Dequeue(); }
                }
                SaveDataQueueBK();
            }
        }

        void CleanMediaQueue()
        {
            lock (lockQueues)
            {
                if (MediaQueue != null && MediaQueue.Count > 0)
                {
                    MediaQueue = MediaQueue.Where(r => !r.Completed)?.ToList();
                }
                SaveMediaListBK();
            }
        }
        void CleanReportQueue()
        {
            lock (lockQueues)
            {
                if (ReportsQueue != null)
                {
                    while (ReportsQueue.Count > 0 && ReportsQueue.Peek().Completed) { ReportsQueue.Dequeue(); }
                }
                SaveReportsBK();
            }
        }


        /// <summary>
        /// Starts a timer only when none is running and unfinished work exists. The callback
        /// returns IsDataMediaToSend, and the device timer repeats every 30 seconds while that is
        /// true.
        /// </summary>
        void CheckTimer()
        {
            if (IsTimerRunning || !IsDataMediaToSend) { return; }
            // The token read at each tick comes from whichever source is current then.
            if (cts == null) { cts = new CancellationTokenSource(); }
            Device.StartTimer(TimeSpan.FromSeconds(30), () =>
            {
                if (!IsTimerRunning)
                {
                    IsTimerRunning = true;
                    // The flag is set before the pass and cleared when it ends. Ticks that arrive
                    // during a pass skip starting another.
                    SendAll(true, cts.Token).ContinueWith(t => { IsTimerRunning = false; return IsDataMediaToSend; });
                }
                // Read right after the pass starts rather than when it ends, so the timer stops
                // only on a tick where nothing unfinished remains.
                return IsDataMediaToSend;
            });

        }

        void DeleteOldMedias()
        {

            if (Mission != null && Mission.FullList != null)
            {
                // Hands the ids of every detail in the mission to DeleteMedias. What that call
                // keeps or removes is decided there.
                MediaServiceManager.Instance.DeleteMedias(Mission.FullList.Select(t => t.IDTransportDetail));
            }
        }

        #endregion QUEUES CONTROL
        #region MAPPING
        public static MissionViewModel GetMissionViewModel(MissionData missionData)
        {
            // Trucks come from the Generic section, and active and archived details are mapped
            // separately. A null missionData or Generic throws.
            return new MissionViewModel()
            {
                Trucks = missionData.Generic.Trucks,
                Active = GetTransportViewModel(missionData.Active, missionData, true), //trasforma dalla sezione active della mission dell'utente
                Archived = GetTransportViewModel(missionData.Archived, missionData, false) //trasforma dalla sezione archive della mission dell'utente
            };
        }

        private static List<TransportViewModel> GetTransportViewModel(MissionModel missionModel, MissionData missionData, bool isActiveMission = true)
        {
            // Null, not an empty list, when the section or its details are missing.
            if (missionModel is null || missionModel.TransportDetails == null) { return null; }

            var missionTransportDetails = missionModel.TransportDetails;
            // Active keeps details dated today or later and returns null if none remain. Archived
            // is sorted newest first by date, then by FromTime as an integer.
            if (isActiveMission)
            {
                // An unparsable Date makes Value throw here, outside the per-detail try, so the
                // whole mapping call throws.
                missionTransportDetails = missionModel.TransportDetails.Where(td => td.Date.ToDate().Value.Date >= DateTime.Now.Date).ToList();
                if (missionTransportDetails == null || missionTransportDetails.Count == 0) { return null; }
            }
            else
            { missionTransportDetails = missionModel.TransportDetails.OrderBy(t => t.Date.ToDate()).ThenBy(t => int.Parse(t.FromTime)).Reverse().ToList(); }


            List<TransportViewModel> transportViewModels = new List<TransportViewModel>();

            foreach (var td in missionTransportDetails)
            {
                // A failure on one detail, such as a transport not found so that
                // transport.IdCustomer throws, is reported and only that detail is skipped.
                try
                {
                    TransportModel transport = missionData.Generic.Transports.FirstOrDefault(t => t.IdTransport == td.IdTransport);
                    CustomerModel customer = missionData.Generic.Customers.FirstOrDefault(c => c.IdCustomer == transport.IdCustomer);
                    LocationModel location = missionData.Generic.Locations.FirstOrDefault(l => l.IdLocation == td.IdLocation);
                    // The event is matched by comparing the string form of IdEvent with the
                    // transport's IdEvent.
                    EventModel eventdata = missionData.Generic.Events?.FirstOrDefault(e => e.IdEvent.ToString().Equals(transport.IdEvent));
                    // previousTd is the detail before this one in the filtered list, or the detail
                    // itself when it is first. Active dates D1, D1, D2 give headers false, false,
                    // true. Archived D2, D2, D1 give true, false, true, because the first archived
                    // entry always gets one.
                    int i = missionTransportDetails.IndexOf(td);
                    TransportDetailModel previousTd = i > 0 ? missionTransportDetails[i - 1] : td;

                    TransportViewModel t = new TransportViewModel()
                    {
                        IDTransportDetail = td.IdTransportDetail,
                        TransportDetailCode = td.Code,
                        IdTransportDetailGroup = td.IdTransportDetailGroup,
                        GroupOrder = td.GroupOrder,
                        IdEmployee = td.IdEmployee,
                        Type = td.TYPE,
                        Notice = td.Notice,
                        Note = td.Note,
                        ImperativeSignature = td.ImperativeSignature ?? 0,
                        IDState = td.IdState,
                        IDSubState = td.IdSubState,
                        Date = td.Date,
                        ImperativeFromTimeMin = td.ImperativeFromTimeMin,
                        ImperativeFromTimeMax = td.ImperativeFromTimeMax,
                        ImperativeToTimeMin = td.ImperativeToTimeMin,
                        ImperativeToTimeMax = td.ImperativeToTimeMax,
                        FromTime = td.FromTime?.PadLeft(6, '0'),
                        ToTime = td.ToTime,
                        DateHeaderIsVisible = (i == 0 && !isActiveMission) || !td.Date.Equals(previousTd.Date),
                        Duration = td.Duration,
                        Duration2 = td.Duration2,
                        InStock = td.InStock,
                        FromStock = td.FromStock,
                        StateDate = td.StateDate,
                        StateTime = td.StateTime,
                        IDDrivingTruck = td.IdTruck1,
                        TravelDistance = td.TravelDistance,
                        TravelTime = td.TravelTime,
                        DrivingTruckPlate = td.IdTruck1 == null ? "" : missionData.Generic.Trucks?.FirstOrDefault(t => t.IdTruck == td.IdTruck1)?.Plate,
                        Typology = td.Typology,
                        IDTrailerTruck = td.IdTruck2,
                        TrailerTruckPlate = td.IdTruck2 == null ? "" : missionData.Generic.Trucks?.FirstOrDefault(t => t.IdTruck == td.IdTruck2)?.Plate,
                        IdWarehouse = td.IdWarehouse,
                        RequireDdt = td.RequireDdt,
                        RequiredFeatures = td.RequiredFeatures,
                        CustomerName = customer?.Name,
                        CustomerCode = customer?.Code,
                        CustomerNick = customer?.Nick

                    };
                    if (eventdata != null)
                    {
                        t.EventId = eventdata.IdEvent;
                        t.EventCode = eventdata.Code;
                        t.EventDescription = eventdata.Description;
                        t.EventFromDate = eventdata.FromDate;
                        t.EventFromTime = eventdata.FromTime;
                        t.EventToDate = eventdata.ToDate;
                        t.EventToTime = eventdata.ToTime;
                    }
                    if (location != null)
                    {
                        t.LocationCode = location.Code;
                        t.LocationNick = location.Nick;
                        t.LocationName = location.Name;
                        t.LocationAdress = location.Address;
                        t.LocationCity = location.City;
                        t.LocationProvince = location.Province;
                        t.LocationLat = location.Latitude;
                        t.LocationLon = location.Longitude;
                        t.LocationFullAdress = location?.FullAddress;
                        // LocationDistance copies TravelDistance only when the location was found.
                        t.LocationDistance = t.TravelDistance;
                    }

                    // Searches the section's full TransportDetails, not the date-filtered list,
                    // and then the Connected section.
                    var loc = GetPairedLocation(td, missionModel.TransportDetails, missionData.Connected?.TransportDetails, missionData.Generic.Locations);
                    if (loc != null)
                    {
                        t.PairedLocationCode = loc.Code;
                        t.PairedLocationName = loc.Name;
                        t.PairedLocationNick = loc.Nick;
                        t.PairedLocationFullAdress = loc.FullAddress;
                    }
                    string locTitle = "";
                    // Rental "1" picks one pair of titles, anything else the other, chosen by
                    // whether the type is C. Each title overwrites the DescriptionTitle that
                    // GetPairedLocation set on every grouped entry.
                    if (!string.IsNullOrEmpty(transport.Rental) && transport.Rental.Equals("1"))
                    {
                        locTitle = t.Type == EN_TRANSPORT_TYPE.C ? "Fine" : "Inizio";
                    }
                    else
                    {
                        locTitle = t.Type == EN_TRANSPORT_TYPE.C ? "Destinazione" : "Origine del carico";
                    }
                    t.GroupedTransportDetails = GetGroupedDetails(td, missionData, isActiveMission);
                    t.GroupedTransportDetails?.ForEach(g => { g.PairedLocation.DescriptionTitle = locTitle; });

                    t.Rental = transport.Rental;
                    t.Packages = transport.Packages;
                    t.LinearM = transport.LinearM;
                    t.Complete = transport.Complete;
                    t.SquareM = transport.SquareM;
                    t.PackagesDetail = transport.PackagesDetail;
                    t.HidePackages = transport.HidePackages;
                    t.OrderRef = transport.OrderRef;
                    t.IDTransport = transport.IdTransport;
                    transportViewModels.Add(t);
                }
                catch (Exception e)
                {
                    App.TrackError(e);
                }

            }
            return transportViewModels;
        }

        /// <summary>
        /// Always returns an object, with empty fields when no pair is found. A type C detail pairs
        /// with the next later U detail of the same transport, and any other type pairs with the
        /// nearest earlier C. For example, [C1, X, U1] of one transport pairs C1 with U1 and U1
        /// with C1.
        /// </summary>
        static LocationViewModel GetPairedLocation(TransportDetailModel td, List<TransportDetailModel> tds, List<TransportDetailModel> ctds, List<LocationModel> locations)
        {

            LocationViewModel location = new LocationViewModel();
            TransportDetailModel connectedTd = null;
            var idT = td.IdTransport;
            var idTd = td.IdTransportDetail;

            //prendo la connessa nella stessa missione
            var tdPos = tds.IndexOf(tds.FirstOrDefault(t => t.IdTransportDetail == idTd));
            if (tdPos >= 0)
            {
                if (td.TYPE == EN_TRANSPORT_TYPE.C)
                {
                    connectedTd = tds.Skip(tdPos + 1).FirstOrDefault(t => t.IdTransport == idT && t.TYPE == EN_TRANSPORT_TYPE.U && td.IdTransportDetail != t.IdTransportDetail);
                }
                else
                {
                    connectedTd = tds.Take(tdPos)?.LastOrDefault(t => t.IdTransport == idT && t.TYPE == EN_TRANSPORT_TYPE.C && idTd != t.IdTransportDetail);
                }
            }
            // A pair found in the list but with no matching location returns empty fields, without
            // trying the Connected section.
            if (connectedTd != null)
            {
                LocationModel l = locations.FirstOrDefault(l => l.IdLocation == connectedTd.IdLocation);
                if (l != null)
                {
                    location.Code = l.Code;
                    location.Name = l.Name;
                    location.Nick = l.Nick;
                    location.FullAddress = l.FullAddress;
                    location.DescriptionTitle = "località";
                }
            }
            else if (ctds != null) //altrimenti la prendo nelle connesse
            {
                if (td.TYPE == EN_TRANSPORT_TYPE.C)
                {
                    connectedTd = ctds.FirstOrDefault(t => t.IdTransport == idT && t.TYPE == EN_TRANSPORT_TYPE.U && idTd != t.IdTransportDetail);
                }
                else
                {
                    connectedTd = ctds.FirstOrDefault(t => t.IdTransport == idT && t.TYPE == EN_TRANSPORT_TYPE.C && idTd != t.IdTransportDetail);
                }
                if (connectedTd != null)
                {
                    LocationModel l = locations.FirstOrDefault(l => l.IdLocation == connectedTd.IdLocation);
                    if (l != null)
                    {
                        location.Code = l.Code;
                        location.Name = l.Name;
                        location.Nick = l.Nick;
                        location.FullAddress = l.FullAddress;
                        location.DescriptionTitle = "località";
                    }
                }

            }

            return location;

        }

        /// <summary>
        /// Gives one entry per grouped row with td's group id: that row's customer, note, packages
        /// and paired location. Null when td has no group, when there are no grouped rows, or on
        /// any exception.
        /// </summary>
        static List<GroupDetailViewModel> GetGroupedDetails(TransportDetailModel td, MissionData missionData, bool isActive)
        {
            List<GroupDetailViewModel> groupDetails = new List<GroupDetailViewModel>();
            try
            {
                if (td is null) { return null; }
                if (missionData is null) { return null; }
                if (td.IdTransportDetailGroup is null) { return null; }
                var idGroup = (int)td.IdTransportDetailGroup;

                var groupedMission = missionData.Grouped;
                if (groupedMission is null || groupedMission.TransportDetails is null || groupedMission.TransportDetails.Count == 0)
                {
                    return null;
                }
                var groupedTds = groupedMission.TransportDetails.Where(t => t.IdTransportDetailGroup == idGroup);
                if (groupedTds is null || groupedTds.Count() == 0) { return null; }
                foreach (var gtd in groupedTds)
                {
                    var transport = missionData.Generic.Transports.FirstOrDefault(t => t.IdTransport == gtd.IdTransport);
                    CustomerModel customer = missionData.Generic.Customers.FirstOrDefault(c => c.IdCustomer == transport.IdCustomer);
                    // The pair is searched in the active or archived section, depending on
                    // isActive, and in Connected, not in the Grouped section. A group of three
                    // rows gives three entries, each with its own customer and transport packages.
                    LocationViewModel loc = GetPairedLocation(gtd, isActive ? missionData.Active?.TransportDetails : missionData.Archived?.TransportDetails, missionData.Connected?.TransportDetails, missionData.Generic.Locations);

                    groupDetails.Add(new GroupDetailViewModel()
                    {
                        Customer = new CustomerViewModel() { Code = customer?.Code, Name = customer?.Name, Nick = customer?.Nick },
                        Note = gtd.Note,
                        PairedLocation = loc,
                        PackagesDetail = transport.PackagesDetail,
                        Complete = transport.Complete,
                        HidePackages = transport.HidePackages
                    });
                }
                return groupDetails;
            }
            catch (Exception e)
            {

                App.TrackError(e);
            }
            return null;
        }

        #endregion MAPPING

    }
}
