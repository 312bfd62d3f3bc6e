// Stands in for the company's server: the request bodies the app sends, the answers it reads, and the records of what the server received.
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ServerStub
{
    /// <summary>
    /// Body of employee/employee (UserRemote.DoGetEmployeeData).
    /// </summary>
    public class EmployeeRequest
    {
        [JsonPropertyName("idUser")]
        public int? IdUser { get; set; }
    }

    /// <summary>
    /// Body of mission/current (TransportRemote.GetMissionData): dates as yyyyMMdd numbers.
    /// </summary>
    public class MissionRequest
    {
        [JsonPropertyName("idEmployee")]
        public int? IdEmployee { get; set; }

        [JsonPropertyName("dateRangeStart")]
        public int? DateRangeStart { get; set; }

        [JsonPropertyName("dateRangeEnd")]
        public int? DateRangeEnd { get; set; }
    }

    /// <summary>
    /// Body of user/device-info (DeviceDataModel in the app).
    /// </summary>
    public class DeviceInfoRequest
    {
        [JsonPropertyName("info")]
        public string Info { get; set; }

        [JsonPropertyName("idDevice")]
        public string IdDevice { get; set; }

        [JsonPropertyName("idUser")]
        public int? IdUser { get; set; }
    }

    /// <summary>
    /// Body of transport-detail-state/insert and /remove (TransportDetailStateUpdateModel and
    /// TransportDetailStateRemoveModel in the app).
    /// </summary>
    public class StateChangeRequest
    {
        [JsonPropertyName("idTransportDetail")]
        public int? IdTransportDetail { get; set; }

        [JsonPropertyName("idState")]
        public int? IdState { get; set; }

        [JsonPropertyName("idSubState")]
        public int? IdSubState { get; set; }

        [JsonPropertyName("idUser")]
        public int? IdUser { get; set; }

        [JsonPropertyName("lat")]
        public string Latitude { get; set; }

        [JsonPropertyName("lon")]
        public string Longitude { get; set; }

        [JsonPropertyName("date")]
        public string Date { get; set; }

        [JsonPropertyName("time")]
        public string Time { get; set; }

        [JsonPropertyName("timestamp")]
        public long? Timestamp { get; set; }

        [JsonPropertyName("offline")]
        public bool Offline { get; set; }
    }

    /// <summary>
    /// Body of transport-detail-state/insert-all (TransportDetailStatesUpdateModel in the app).
    /// </summary>
    public class StatesChangeRequest
    {
        [JsonPropertyName("idState")]
        public int? IdState { get; set; }

        [JsonPropertyName("idSubState")]
        public int? IdSubState { get; set; }

        [JsonPropertyName("idEmployee")]
        public int? IdEmployee { get; set; }

        [JsonPropertyName("idTransportDetails")]
        public List<int> IdTransportDetails { get; set; }

        [JsonPropertyName("lat")]
        public string Latitude { get; set; }

        [JsonPropertyName("lon")]
        public string Longitude { get; set; }

        [JsonPropertyName("date")]
        public string Date { get; set; }

        [JsonPropertyName("time")]
        public string Time { get; set; }

        [JsonPropertyName("timestamp")]
        public long? Timestamp { get; set; }

        [JsonPropertyName("dateStart")]
        public string DateStart { get; set; }

        [JsonPropertyName("dateEnd")]
        public string DateEnd { get; set; }

        [JsonPropertyName("offline")]
        public bool Offline { get; set; }
    }

    /// <summary>
    /// Answer of the transport-detail-state calls (TransportDetailStateUpdateResponse in the app).
    /// </summary>
    public class StateChangeResponse
    {
        [JsonPropertyName("message")]
        public string Message { get; set; }

        [JsonPropertyName("code")]
        public int Code { get; set; }
    }

    /// <summary>
    /// Note-only body of transport-detail-media/media (TransportDetailMediaUploadModel in the app).
    /// </summary>
    public class MediaNoteRequest
    {
        [JsonPropertyName("idTransportDetail")]
        public int? IdTransportDetail { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }
    }

    /// <summary>
    /// Answer of transport-detail-media/media (TransportDetailMediaResponse in the app).
    /// </summary>
    public class MediaResponse
    {
        [JsonPropertyName("path")]
        public string Path { get; set; }
    }

    /// <summary>
    /// Body of check/add-report (AddReportModelRequest in the app).
    /// </summary>
    public class AddReportRequest
    {
        [JsonPropertyName("idUser")]
        public int? IdUser { get; set; }

        [JsonPropertyName("idCheck")]
        public List<int> IdChecks { get; set; }

        [JsonPropertyName("idTruck")]
        public int? IdTruck { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        [JsonPropertyName("date")]
        public int? Date { get; set; }

        [JsonPropertyName("time")]
        public int? Time { get; set; }
    }

    /// <summary>
    /// Body of employee-attendance/add-slept-out (SleptOutModelRequest in the app).
    /// </summary>
    public class SleptOutRequest
    {
        [JsonPropertyName("idUser")]
        public int? IdUser { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        [JsonPropertyName("date")]
        public int? Date { get; set; }
    }

    /// <summary>
    /// Answer with a message and a status, as user/device-info, check/add-report and add-slept-out
    /// give it (DeviceDataUpdateResponse, AddReportsModelResponse and SleptOutModelResponse in the app).
    /// </summary>
    public class MessageStatusResponse
    {
        [JsonPropertyName("message")]
        public string Message { get; set; }

        [JsonPropertyName("status")]
        public int Status { get; set; }
    }

    /// <summary>
    /// Answer of mission/reset (ResetServerMissionDataResponse in the app).
    /// </summary>
    public class ResetResponse
    {
        [JsonPropertyName("result1")]
        public string Result1 { get; set; }

        [JsonPropertyName("result2")]
        public string Result2 { get; set; }

        [JsonPropertyName("result3")]
        public string Result3 { get; set; }
    }

    /// <summary>
    /// Answer of state/states (StateModelContainer in the app).
    /// </summary>
    public class StatesResponse
    {
        [JsonPropertyName("states")]
        public List<StateRecord> States { get; set; }
    }

    /// <summary>
    /// Answer of mission/current (MissionModelContainer in the app).
    /// </summary>
    public class MissionResponse
    {
        [JsonPropertyName("mission")]
        public Mission Mission { get; set; }
    }

    /// <summary>
    /// One employee's mission over a date range (MissionData in the app).
    /// </summary>
    public class Mission
    {
        /// <summary>
        /// The details still open (state not closing).
        /// </summary>
        [JsonPropertyName("active")]
        public MissionDetails Active { get; set; }

        /// <summary>
        /// The details closed (state with info APPCLOSE).
        /// </summary>
        [JsonPropertyName("archived")]
        public MissionDetails Archived { get; set; }

        /// <summary>
        /// The other details of the same transports that are not in active or archived.
        /// </summary>
        [JsonPropertyName("connected")]
        public MissionDetails Connected { get; set; }

        /// <summary>
        /// Every detail of the groups that the details in active or archived belong to.
        /// </summary>
        [JsonPropertyName("grouped")]
        public MissionDetails Grouped { get; set; }

        [JsonPropertyName("generic")]
        public MissionGeneric Generic { get; set; }
    }

    /// <summary>
    /// A list of details (MissionModel in the app).
    /// </summary>
    public class MissionDetails
    {
        [JsonPropertyName("transportDetails")]
        public List<TransportDetailRecord> TransportDetails { get; set; } = new List<TransportDetailRecord>();
    }

    /// <summary>
    /// Every record that the mission's details refer to (GenericMissionModel in the app).
    /// </summary>
    public class MissionGeneric
    {
        [JsonPropertyName("customers")]
        public List<CustomerRecord> Customers { get; set; } = new List<CustomerRecord>();

        [JsonPropertyName("events")]
        public List<EventRecord> Events { get; set; } = new List<EventRecord>();

        [JsonPropertyName("locations")]
        public List<LocationRecord> Locations { get; set; } = new List<LocationRecord>();

        [JsonPropertyName("suppliers")]
        public List<SupplierRecord> Suppliers { get; set; } = new List<SupplierRecord>();

        [JsonPropertyName("transports")]
        public List<TransportRecord> Transports { get; set; } = new List<TransportRecord>();

        [JsonPropertyName("trucks")]
        public List<TruckRecord> Trucks { get; set; } = new List<TruckRecord>();
    }

    /// <summary>
    /// A state change the server received and applied (the history of a detail's states). Its JSON
    /// names follow TransportDetailStateModel in the app.
    /// </summary>
    public class StateChangeRecord
    {
        [JsonPropertyName("idTransportDetailState")]
        public int IdTransportDetailState { get; set; }

        /// <summary>
        /// "insert", "insert-all" or "remove": the call that made this record.
        /// </summary>
        [JsonPropertyName("action")]
        public string Action { get; set; }

        [JsonPropertyName("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonPropertyName("idState")]
        public int IdState { get; set; }

        [JsonPropertyName("idSubState")]
        public int? IdSubState { get; set; }

        [JsonPropertyName("lat")]
        public string Latitude { get; set; }

        [JsonPropertyName("lon")]
        public string Longitude { get; set; }

        [JsonPropertyName("date")]
        public string Date { get; set; }

        [JsonPropertyName("time")]
        public string Time { get; set; }

        [JsonPropertyName("timestamp")]
        public long? Timestamp { get; set; }

        [JsonPropertyName("offline")]
        public bool Offline { get; set; }

        [JsonPropertyName("user_id")]
        public int UserId { get; set; }

        [JsonPropertyName("user_username")]
        public string UserUsername { get; set; }

        /// <summary>
        /// For insert-all: the employee the request named.
        /// </summary>
        [JsonPropertyName("idEmployee")]
        public int? IdEmployee { get; set; }

        /// <summary>
        /// For an insert: true once a remove has taken it back.
        /// </summary>
        [JsonPropertyName("removed")]
        public bool Removed { get; set; }

        /// <summary>
        /// For a remove: the id of the insert it took back (null when there was none).
        /// </summary>
        [JsonPropertyName("undoes")]
        public int? Undoes { get; set; }

        /// <summary>
        /// The detail's state before this change.
        /// </summary>
        [JsonPropertyName("previousIdState")]
        public int? PreviousIdState { get; set; }

        [JsonPropertyName("createdAt")]
        public long CreatedAt { get; set; }
    }

    /// <summary>
    /// A photo or a note the app sent for a detail. MediaName is null for a note alone.
    /// </summary>
    public class MediaRecord
    {
        [JsonPropertyName("idTransportDetailMedia")]
        public int IdTransportDetailMedia { get; set; }

        [JsonPropertyName("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonPropertyName("media")]
        public string MediaName { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        /// <summary>
        /// Where the file was kept on this machine (null for a note alone).
        /// </summary>
        [JsonPropertyName("file")]
        public string FilePath { get; set; }

        [JsonPropertyName("size")]
        public long Size { get; set; }

        [JsonPropertyName("user_id")]
        public int UserId { get; set; }

        [JsonPropertyName("createdAt")]
        public long CreatedAt { get; set; }
    }

    /// <summary>
    /// A truck check report the app sent.
    /// </summary>
    public class ReportRecord
    {
        [JsonPropertyName("idReport")]
        public int IdReport { get; set; }

        [JsonPropertyName("idUser")]
        public int? IdUser { get; set; }

        [JsonPropertyName("user_id")]
        public int UserId { get; set; }

        [JsonPropertyName("idCheck")]
        public List<int> IdChecks { get; set; }

        [JsonPropertyName("idTruck")]
        public int IdTruck { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        [JsonPropertyName("date")]
        public int? Date { get; set; }

        [JsonPropertyName("time")]
        public int? Time { get; set; }
    }

    /// <summary>
    /// A night slept away from home that the app reported.
    /// </summary>
    public class SleptOutRecord
    {
        [JsonPropertyName("idUser")]
        public int? IdUser { get; set; }

        [JsonPropertyName("user_id")]
        public int UserId { get; set; }

        [JsonPropertyName("idEmployee")]
        public int? IdEmployee { get; set; }

        [JsonPropertyName("date")]
        public int Date { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }
    }

    /// <summary>
    /// The device information the app sent for a user (the last one is kept per device).
    /// </summary>
    public class DeviceInfoRecord
    {
        [JsonPropertyName("idUser")]
        public int? IdUser { get; set; }

        [JsonPropertyName("user_id")]
        public int UserId { get; set; }

        [JsonPropertyName("idDevice")]
        public string IdDevice { get; set; }

        [JsonPropertyName("info")]
        public string Info { get; set; }

        [JsonPropertyName("updatedAt")]
        public long UpdatedAt { get; set; }
    }

    /// <summary>
    /// One request the server answered: method, path, query, the user of the token, the status.
    /// </summary>
    public class ReceivedRequest
    {
        public string Method { get; set; }

        public string Path { get; set; }

        public string Query { get; set; }

        public int? UserId { get; set; }

        public int Status { get; set; }
    }
}
