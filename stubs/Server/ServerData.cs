// Stands in for the company's server: its data, held in memory, seeded from data.json, changed by what the app sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace ServerStub
{
    /// <summary>
    /// The server's data: the seed (users, employees, trucks, locations, customers, suppliers,
    /// events, transports and their details, states, checks, version records) and everything the
    /// app sent (state history, media, reports, nights slept out, device info, requests). Every
    /// read or change of the lists should hold SyncRoot; the server's own handlers do.
    /// </summary>
    public class ServerData
    {
        /// <summary>
        /// Dates as the app sends and reads them (DateTime.ToDateInt).
        /// </summary>
        public const string DateFormat = "yyyyMMdd";

        /// <summary>
        /// Times as the app sends and reads them (six digits, HHmmss).
        /// </summary>
        public const string TimeFormat = "HHmmss";

        /// <summary>
        /// Options for data.json and for the request bodies: comments and trailing commas allowed.
        /// </summary>
        public static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions
        {
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        /// <summary>
        /// Options for the answers: null fields are left out.
        /// </summary>
        public static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly string _seedText;
        private int _nextStateChangeId;
        private int _nextMediaId;
        private int _nextReportId;

        /// <summary>
        /// Loads the seed from seedFile; media files the app sends are kept under mediaFolder.
        /// </summary>
        public ServerData(string seedFile, string mediaFolder)
        {
            SeedFile = Path.GetFullPath(seedFile);
            _seedText = File.ReadAllText(SeedFile);
            MediaFolder = Path.GetFullPath(mediaFolder);
            Directory.CreateDirectory(MediaFolder);
            LoadSeed();
        }

        /// <summary>
        /// Lock held by the server while it reads or changes the data.
        /// </summary>
        public object SyncRoot { get; } = new object();

        public string SeedFile { get; }

        public string MediaFolder { get; }

        /// <summary>
        /// The day the seed's offsets were counted from (the last load or reset).
        /// </summary>
        public DateTime SeedDay { get; private set; }

        public List<UserRecord> Users { get; private set; }
        public List<EmployeeRecord> Employees { get; private set; }
        public List<TruckRecord> Trucks { get; private set; }
        public List<LocationRecord> Locations { get; private set; }
        public List<CustomerRecord> Customers { get; private set; }
        public List<SupplierRecord> Suppliers { get; private set; }
        public List<EventRecord> Events { get; private set; }
        public List<TransportRecord> Transports { get; private set; }
        public List<TransportDetailRecord> TransportDetails { get; private set; }
        public List<StateRecord> States { get; private set; }
        public List<CheckRecord> Checks { get; private set; }
        public string VersionToken { get; private set; }
        public List<VersionRecord> Versions { get; private set; }

        /// <summary>
        /// Access tokens given at login, with the id of their user. A reset keeps them.
        /// </summary>
        public Dictionary<string, int> Tokens { get; } = new Dictionary<string, int>();

        /// <summary>
        /// Every state change received, in order (the detail's state history).
        /// </summary>
        public List<StateChangeRecord> StateHistory { get; } = new List<StateChangeRecord>();

        public List<MediaRecord> Media { get; } = new List<MediaRecord>();

        public List<ReportRecord> Reports { get; } = new List<ReportRecord>();

        public List<SleptOutRecord> SleptOuts { get; } = new List<SleptOutRecord>();

        public List<DeviceInfoRecord> DeviceInfos { get; } = new List<DeviceInfoRecord>();

        /// <summary>
        /// Every request answered, in order. A reset keeps them.
        /// </summary>
        public List<ReceivedRequest> Requests { get; } = new List<ReceivedRequest>();

        #region Dates

        public static int ToDateInt(DateTime day)
        {
            return int.Parse(day.ToString(DateFormat, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public static string ToDateString(DateTime day)
        {
            return day.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A yyyyMMdd date as a number, null when it is not one.
        /// </summary>
        public static int? DateToInt(string date)
        {
            DateTime d;
            if (date != null && DateTime.TryParseExact(date, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            {
                return ToDateInt(d);
            }
            return null;
        }

        static int UnixSeconds(DateTime local)
        {
            return (int)new DateTimeOffset(local).ToUnixTimeSeconds();
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        #endregion

        #region Seed

        /// <summary>
        /// Reads the seed text again and counts its day offsets from today.
        /// </summary>
        void LoadSeed()
        {
            var seed = JsonSerializer.Deserialize<SeedData>(_seedText, ReadOptions);
            var today = DateTime.Today;
            SeedDay = today;

            foreach (var u in seed.Users)
            {
                u.Pin = u.Pin ?? "";
            }
            foreach (var t in seed.Trucks)
            {
                if (t.PositionDay != null)
                {
                    t.Date = ToDateInt(today.AddDays(t.PositionDay.Value));
                    t.PositionDay = null;
                }
            }
            foreach (var e in seed.Events)
            {
                if (e.FromDay != null)
                {
                    e.FromDate = ToDateString(today.AddDays(e.FromDay.Value));
                    e.FromDay = null;
                }
                if (e.ToDay != null)
                {
                    e.ToDate = ToDateString(today.AddDays(e.ToDay.Value));
                    e.ToDay = null;
                }
            }
            foreach (var d in seed.TransportDetails)
            {
                if (d.Day != null)
                {
                    d.Date = ToDateString(today.AddDays(d.Day.Value));
                    d.Day = null;
                }
                if (d.StateDay != null)
                {
                    d.StateDate = ToDateString(today.AddDays(d.StateDay.Value));
                    d.StateDay = null;
                }
            }
            foreach (var v in seed.Versions)
            {
                if (v.Day != null)
                {
                    v.Date = today.AddDays(v.Day.Value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    v.Day = null;
                }
            }

            Users = seed.Users;
            Employees = seed.Employees;
            Trucks = seed.Trucks;
            Locations = seed.Locations;
            Customers = seed.Customers;
            Suppliers = seed.Suppliers;
            Events = seed.Events;
            Transports = seed.Transports;
            TransportDetails = seed.TransportDetails;
            States = seed.States;
            Checks = seed.Checks;
            VersionToken = seed.VersionToken;
            Versions = seed.Versions;
        }

        /// <summary>
        /// Puts the data back to the seed (offsets counted from today): the state history, media,
        /// reports, nights slept out and device info go; the tokens and the request log stay.
        /// Returns what was dropped, as the three lines of the reset answer.
        /// </summary>
        public ResetResponse Reset()
        {
            lock (SyncRoot)
            {
                var result = new ResetResponse
                {
                    Result1 = "Dettagli ripristinati: " + TransportDetails.Count,
                    Result2 = "Cambi di stato annullati: " + StateHistory.Count,
                    Result3 = "Media, report e pernottamenti rimossi: " + Media.Count + ", " + Reports.Count + ", " + SleptOuts.Count
                };
                StateHistory.Clear();
                Media.Clear();
                Reports.Clear();
                SleptOuts.Clear();
                DeviceInfos.Clear();
                LoadSeed();
                return result;
            }
        }

        #endregion

        #region Users

        /// <summary>
        /// The user with this user name (any case) and exactly this PIN, or null.
        /// </summary>
        public UserRecord FindUser(string username, string pin)
        {
            lock (SyncRoot)
            {
                return Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase) && u.Pin == pin);
            }
        }

        /// <summary>
        /// Gives the user a new access token and returns the login answer.
        /// </summary>
        public LoginResponse Login(UserRecord user)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            lock (SyncRoot)
            {
                Tokens[token] = user.Id;
            }
            return new LoginResponse
            {
                Id = user.Id,
                Username = user.Username,
                PasswordExpiryDays = user.PasswordExpiryDays,
                Email = user.Email,
                Status = user.Status,
                CreatedAt = UnixSeconds(SeedDay.AddDays(user.CreatedDay)),
                UpdatedAt = UnixSeconds(SeedDay.AddDays(user.UpdatedDay)),
                PasswordUpdatedAt = UnixSeconds(SeedDay.AddDays(user.PasswordUpdatedDay)),
                AccessToken = token
            };
        }

        /// <summary>
        /// The user an access token was given to, or null for an unknown token.
        /// </summary>
        public UserRecord UserOfToken(string token)
        {
            lock (SyncRoot)
            {
                int id;
                if (string.IsNullOrEmpty(token) || !Tokens.TryGetValue(token, out id))
                {
                    return null;
                }
                return Users.FirstOrDefault(u => u.Id == id);
            }
        }

        /// <summary>
        /// Forgets every token (the app's sessions end: its next call gets 401).
        /// </summary>
        public void RevokeTokens()
        {
            lock (SyncRoot)
            {
                Tokens.Clear();
            }
        }

        public EmployeeRecord EmployeeOfUser(int idUser)
        {
            lock (SyncRoot)
            {
                var user = Users.FirstOrDefault(u => u.Id == idUser);
                if (user == null || user.IdEmployee == null)
                {
                    return null;
                }
                return Employees.FirstOrDefault(e => e.IdEmployee == user.IdEmployee.Value);
            }
        }

        #endregion

        #region States

        /// <summary>
        /// True when the state closes a detail: its info is APPCLOSE, or it is a reason of such a
        /// state.
        /// </summary>
        public bool IsClosingState(int? idState)
        {
            var state = States.FirstOrDefault(s => s.IdState == idState);
            if (state == null)
            {
                return false;
            }
            if (state.Info == "APPCLOSE")
            {
                return true;
            }
            return state.IdSubState != null && IsClosingState(state.IdSubState);
        }

        public StateRecord FindState(int? idState)
        {
            return States.FirstOrDefault(s => s.IdState == idState);
        }

        /// <summary>
        /// Applies transport-detail-state/insert: the detail takes the state, the reason, the date
        /// and time sent; the change goes into the history. Returns null when the detail is unknown.
        /// </summary>
        public StateChangeRecord InsertState(StateChangeRequest request, UserRecord user)
        {
            lock (SyncRoot)
            {
                var detail = TransportDetails.FirstOrDefault(d => d.IdTransportDetail == request.IdTransportDetail);
                if (detail == null)
                {
                    return null;
                }
                var record = NewRecord("insert", detail, request.IdState.Value, request.IdSubState, request.Latitude, request.Longitude,
                                       request.Date, request.Time, request.Timestamp, request.Offline, user, null);
                Apply(detail, record);
                return record;
            }
        }

        /// <summary>
        /// Applies transport-detail-state/insert-all: every listed detail takes the same state.
        /// Returns the ids that are not details (nothing is changed then).
        /// </summary>
        public List<int> InsertStates(StatesChangeRequest request, UserRecord user, List<StateChangeRecord> records)
        {
            lock (SyncRoot)
            {
                var unknown = request.IdTransportDetails.Where(id => !TransportDetails.Any(d => d.IdTransportDetail == id)).ToList();
                if (unknown.Count > 0)
                {
                    return unknown;
                }
                foreach (var id in request.IdTransportDetails)
                {
                    var detail = TransportDetails.First(d => d.IdTransportDetail == id);
                    var record = NewRecord("insert-all", detail, request.IdState.Value, request.IdSubState, request.Latitude, request.Longitude,
                                           request.Date, request.Time, request.Timestamp, request.Offline, user, request.IdEmployee);
                    Apply(detail, record);
                    records.Add(record);
                }
                return unknown;
            }
        }

        /// <summary>
        /// Applies transport-detail-state/remove: the detail's last state change still in force is
        /// taken back and the detail takes the state the app went back to (the one sent). Returns
        /// null when the detail is unknown.
        /// </summary>
        public StateChangeRecord RemoveState(StateChangeRequest request, UserRecord user)
        {
            lock (SyncRoot)
            {
                var detail = TransportDetails.FirstOrDefault(d => d.IdTransportDetail == request.IdTransportDetail);
                if (detail == null)
                {
                    return null;
                }
                var last = StateHistory.LastOrDefault(h => h.IdTransportDetail == detail.IdTransportDetail && h.Action != "remove" && !h.Removed);
                if (last != null)
                {
                    last.Removed = true;
                }
                var record = NewRecord("remove", detail, request.IdState.Value, request.IdSubState, request.Latitude, request.Longitude,
                                       request.Date, request.Time, request.Timestamp, request.Offline, user, null);
                record.Undoes = last?.IdTransportDetailState;
                Apply(detail, record);
                return record;
            }
        }

        StateChangeRecord NewRecord(string action, TransportDetailRecord detail, int idState, int? idSubState, string lat, string lon,
                                    string date, string time, long? timestamp, bool offline, UserRecord user, int? idEmployee)
        {
            return new StateChangeRecord
            {
                IdTransportDetailState = ++_nextStateChangeId,
                Action = action,
                IdTransportDetail = detail.IdTransportDetail,
                IdState = idState,
                IdSubState = idSubState,
                Latitude = lat,
                Longitude = lon,
                Date = date,
                Time = time,
                Timestamp = timestamp,
                Offline = offline,
                UserId = user.Id,
                UserUsername = user.Username,
                IdEmployee = idEmployee,
                PreviousIdState = detail.IdState,
                CreatedAt = Now()
            };
        }

        void Apply(TransportDetailRecord detail, StateChangeRecord record)
        {
            detail.IdState = record.IdState;
            detail.IdSubState = record.IdSubState;
            detail.StateDate = record.Date;
            detail.StateTime = record.Time;
            StateHistory.Add(record);
        }

        #endregion

        #region Mission

        /// <summary>
        /// The mission of an employee (0: every employee) over a date range (yyyyMMdd numbers;
        /// null: no bound): active = its open details, archived = its closed ones, both by date and
        /// time; connected = the other details of the same transports; grouped = every detail of
        /// the groups its details belong to; generic = every transport, customer, event, location,
        /// supplier and truck these details refer to. Null when the employee is unknown.
        /// </summary>
        public Mission GetMission(int idEmployee, int? dateStart, int? dateEnd)
        {
            lock (SyncRoot)
            {
                if (idEmployee != 0 && !Employees.Any(e => e.IdEmployee == idEmployee))
                {
                    return null;
                }

                var mine = TransportDetails
                    .Where(d => idEmployee == 0 || d.IdEmployee == idEmployee)
                    .Where(d => InRange(d, dateStart, dateEnd))
                    .OrderBy(d => d.Date, StringComparer.Ordinal)
                    .ThenBy(d => (d.FromTime ?? "").PadLeft(6, '0'), StringComparer.Ordinal)
                    .ToList();
                var mineIds = new HashSet<int>(mine.Select(d => d.IdTransportDetail));
                var transportIds = new HashSet<int>(mine.Select(d => d.IdTransport));
                var groupIds = new HashSet<int>(mine.Where(d => d.IdTransportDetailGroup != null).Select(d => d.IdTransportDetailGroup.Value));

                var connected = TransportDetails
                    .Where(d => transportIds.Contains(d.IdTransport) && !mineIds.Contains(d.IdTransportDetail))
                    .OrderBy(d => d.Date, StringComparer.Ordinal)
                    .ThenBy(d => (d.FromTime ?? "").PadLeft(6, '0'), StringComparer.Ordinal)
                    .ToList();
                var grouped = TransportDetails
                    .Where(d => d.IdTransportDetailGroup != null && groupIds.Contains(d.IdTransportDetailGroup.Value))
                    .OrderBy(d => d.IdTransportDetailGroup)
                    .ThenBy(d => d.GroupOrder)
                    .ToList();

                var all = mine.Concat(connected).Concat(grouped).ToList();
                var transports = Transports.Where(t => all.Any(d => d.IdTransport == t.IdTransport)).ToList();

                var truckIds = new HashSet<int>();
                foreach (var d in all)
                {
                    foreach (var id in new[] { d.IdTruck0, d.IdTruck1, d.IdTruck2 })
                    {
                        if (id != null)
                        {
                            truckIds.Add(id.Value);
                        }
                    }
                }
                foreach (var t in transports.Where(t => t.IdTruck != null))
                {
                    truckIds.Add(t.IdTruck.Value);
                }

                return new Mission
                {
                    Active = new MissionDetails { TransportDetails = mine.Where(d => !IsClosingState(d.IdState)).ToList() },
                    Archived = new MissionDetails { TransportDetails = mine.Where(d => IsClosingState(d.IdState)).ToList() },
                    Connected = new MissionDetails { TransportDetails = connected },
                    Grouped = new MissionDetails { TransportDetails = grouped },
                    Generic = new MissionGeneric
                    {
                        Transports = transports,
                        Customers = Customers.Where(c => transports.Any(t => t.IdCustomer == c.IdCustomer)).ToList(),
                        Events = Events.Where(e => transports.Any(t => t.IdEvent == e.IdEvent.ToString(CultureInfo.InvariantCulture))).ToList(),
                        Suppliers = Suppliers.Where(s => transports.Any(t => t.IdSupplier == s.IdSupplier) || all.Any(d => d.IdSupplier == s.IdSupplier)).ToList(),
                        Locations = Locations.Where(l => all.Any(d => d.IdLocation == l.IdLocation)).ToList(),
                        Trucks = Trucks.Where(t => truckIds.Contains(t.IdTruck)).ToList()
                    }
                };
            }
        }

        static bool InRange(TransportDetailRecord detail, int? dateStart, int? dateEnd)
        {
            var date = DateToInt(detail.Date);
            if (date == null)
            {
                return dateStart == null && dateEnd == null;
            }
            return (dateStart == null || date >= dateStart) && (dateEnd == null || date <= dateEnd);
        }

        #endregion

        #region Media, reports, slept out, device info

        /// <summary>
        /// Keeps a file the app sent for a detail under MediaFolder/idTransportDetail (a name
        /// already used gets a number) and records it with the note. Returns the record.
        /// </summary>
        public MediaRecord SaveMedia(int idTransportDetail, string fileName, Stream content, string note, UserRecord user)
        {
            var folder = Path.Combine(MediaFolder, idTransportDetail.ToString(CultureInfo.InvariantCulture));
            Directory.CreateDirectory(folder);
            var name = Path.GetFileName(fileName ?? "");
            if (string.IsNullOrWhiteSpace(name))
            {
                name = "media";
            }
            lock (SyncRoot)
            {
                var path = Path.Combine(folder, name);
                var n = 1;
                while (File.Exists(path))
                {
                    path = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + "_" + n++ + Path.GetExtension(name));
                }
                long size;
                using (var file = File.Create(path))
                {
                    content.CopyTo(file);
                    size = file.Length;
                }
                var record = new MediaRecord
                {
                    IdTransportDetailMedia = ++_nextMediaId,
                    IdTransportDetail = idTransportDetail,
                    MediaName = Path.GetFileName(path),
                    Note = note,
                    FilePath = path,
                    Size = size,
                    UserId = user.Id,
                    CreatedAt = Now()
                };
                Media.Add(record);
                return record;
            }
        }

        /// <summary>
        /// Records a note sent without a file.
        /// </summary>
        public MediaRecord SaveNote(int idTransportDetail, string note, UserRecord user)
        {
            lock (SyncRoot)
            {
                var record = new MediaRecord
                {
                    IdTransportDetailMedia = ++_nextMediaId,
                    IdTransportDetail = idTransportDetail,
                    Note = note,
                    UserId = user.Id,
                    CreatedAt = Now()
                };
                Media.Add(record);
                return record;
            }
        }

        public ReportRecord AddReport(AddReportRequest request, UserRecord user)
        {
            lock (SyncRoot)
            {
                var record = new ReportRecord
                {
                    IdReport = ++_nextReportId,
                    IdUser = request.IdUser,
                    UserId = user.Id,
                    IdChecks = request.IdChecks ?? new List<int>(),
                    IdTruck = request.IdTruck.Value,
                    Note = request.Note,
                    Date = request.Date,
                    Time = request.Time
                };
                Reports.Add(record);
                return record;
            }
        }

        public SleptOutRecord AddSleptOut(SleptOutRequest request, UserRecord user)
        {
            lock (SyncRoot)
            {
                var record = new SleptOutRecord
                {
                    IdUser = request.IdUser,
                    UserId = user.Id,
                    IdEmployee = user.IdEmployee,
                    Date = request.Date.Value,
                    Note = request.Note
                };
                SleptOuts.Add(record);
                return record;
            }
        }

        /// <summary>
        /// Keeps the device info, replacing what the same device sent for the same user before.
        /// </summary>
        public DeviceInfoRecord SaveDeviceInfo(DeviceInfoRequest request, UserRecord user)
        {
            lock (SyncRoot)
            {
                DeviceInfos.RemoveAll(d => d.UserId == user.Id && d.IdDevice == request.IdDevice);
                var record = new DeviceInfoRecord
                {
                    IdUser = request.IdUser,
                    UserId = user.Id,
                    IdDevice = request.IdDevice,
                    Info = request.Info,
                    UpdatedAt = Now()
                };
                DeviceInfos.Add(record);
                return record;
            }
        }

        #endregion
    }
}
