// Stands in for the company's server: the records the server stand-in keeps, under the JSON names the app's model classes use.
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ServerStub
{
    /// <summary>
    /// The whole seed as data.json holds it. Fields named ...Day are day offsets from today,
    /// turned into dates when the seed is loaded.
    /// </summary>
    public class SeedData
    {
        [JsonPropertyName("users")]
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();

        [JsonPropertyName("employees")]
        public List<EmployeeRecord> Employees { get; set; } = new List<EmployeeRecord>();

        [JsonPropertyName("trucks")]
        public List<TruckRecord> Trucks { get; set; } = new List<TruckRecord>();

        [JsonPropertyName("locations")]
        public List<LocationRecord> Locations { get; set; } = new List<LocationRecord>();

        [JsonPropertyName("customers")]
        public List<CustomerRecord> Customers { get; set; } = new List<CustomerRecord>();

        [JsonPropertyName("suppliers")]
        public List<SupplierRecord> Suppliers { get; set; } = new List<SupplierRecord>();

        [JsonPropertyName("events")]
        public List<EventRecord> Events { get; set; } = new List<EventRecord>();

        [JsonPropertyName("transports")]
        public List<TransportRecord> Transports { get; set; } = new List<TransportRecord>();

        [JsonPropertyName("transportDetails")]
        public List<TransportDetailRecord> TransportDetails { get; set; } = new List<TransportDetailRecord>();

        [JsonPropertyName("states")]
        public List<StateRecord> States { get; set; } = new List<StateRecord>();

        [JsonPropertyName("checks")]
        public List<CheckRecord> Checks { get; set; } = new List<CheckRecord>();

        /// <summary>
        /// The token the version service expects in the form body.
        /// </summary>
        [JsonPropertyName("versionToken")]
        public string VersionToken { get; set; }

        /// <summary>
        /// One version record per app id (the form's app_id).
        /// </summary>
        [JsonPropertyName("versions")]
        public List<VersionRecord> Versions { get; set; } = new List<VersionRecord>();
    }

    /// <summary>
    /// A user of the server: the login (user name and PIN) and the employee it is.
    /// </summary>
    public class UserRecord
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("username")]
        public string Username { get; set; }

        [JsonPropertyName("pin")]
        public string Pin { get; set; }

        [JsonPropertyName("email")]
        public string Email { get; set; }

        [JsonPropertyName("status")]
        public int Status { get; set; }

        [JsonPropertyName("password_expiry_days")]
        public int PasswordExpiryDays { get; set; }

        [JsonPropertyName("idEmployee")]
        public int? IdEmployee { get; set; }

        [JsonPropertyName("createdDay")]
        public int CreatedDay { get; set; }

        [JsonPropertyName("updatedDay")]
        public int UpdatedDay { get; set; }

        [JsonPropertyName("passwordUpdatedDay")]
        public int PasswordUpdatedDay { get; set; }

        /// <summary>
        /// True for the user the app treats as the administrator (user name "admin").
        /// </summary>
        [JsonIgnore]
        public bool IsAdmin => Username != null && Username.ToUpperInvariant() == "ADMIN";
    }

    /// <summary>
    /// The login answer (LoginModelResponse in the app).
    /// </summary>
    public class LoginResponse
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("username")]
        public string Username { get; set; }

        [JsonPropertyName("password_expiry_days")]
        public int PasswordExpiryDays { get; set; }

        [JsonPropertyName("email")]
        public string Email { get; set; }

        [JsonPropertyName("status")]
        public int Status { get; set; }

        [JsonPropertyName("created_at")]
        public int CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public int UpdatedAt { get; set; }

        [JsonPropertyName("password_updated_at")]
        public int PasswordUpdatedAt { get; set; }

        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// An employee (EmployeeModel in the app).
    /// </summary>
    public class EmployeeRecord
    {
        [JsonPropertyName("idEmployee")]
        public int IdEmployee { get; set; }

        [JsonPropertyName("fullName")]
        public string FullName { get; set; }
    }

    /// <summary>
    /// A truck or trailer with its last known position (TruckModel in the app).
    /// </summary>
    public class TruckRecord
    {
        [JsonPropertyName("idTruck")]
        public int IdTruck { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("plate")]
        public string Plate { get; set; }

        [JsonPropertyName("color")]
        public string Color { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        [JsonPropertyName("lat")]
        public double? Latitude { get; set; }

        [JsonPropertyName("lon")]
        public double? Longitude { get; set; }

        [JsonPropertyName("time")]
        public int? Time { get; set; }

        [JsonPropertyName("date")]
        public int? Date { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonPropertyName("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonPropertyName("updatedAt")]
        public int? UpdatedAt { get; set; }

        [JsonPropertyName("free1")]
        public int? Free1 { get; set; }

        [JsonPropertyName("free2")]
        public string Free2 { get; set; }

        [JsonPropertyName("free3")]
        public string Free3 { get; set; }

        /// <summary>
        /// Seed only: the day of the position, as an offset from today (gives date).
        /// </summary>
        [JsonPropertyName("positionDay")]
        public int? PositionDay { get; set; }
    }

    /// <summary>
    /// A place where goods are loaded or unloaded (LocationModel in the app).
    /// </summary>
    public class LocationRecord
    {
        [JsonPropertyName("idLocation")]
        public int IdLocation { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("nick")]
        public string Nick { get; set; }

        [JsonPropertyName("address")]
        public string Address { get; set; }

        [JsonPropertyName("zip")]
        public string Zip { get; set; }

        [JsonPropertyName("city")]
        public string City { get; set; }

        [JsonPropertyName("province")]
        public string Province { get; set; }

        [JsonPropertyName("country")]
        public string Country { get; set; }

        [JsonPropertyName("phone1")]
        public string Phone1 { get; set; }

        [JsonPropertyName("phone2")]
        public string Phone2 { get; set; }

        [JsonPropertyName("phone3")]
        public string Phone3 { get; set; }

        [JsonPropertyName("email1")]
        public string Email1 { get; set; }

        [JsonPropertyName("email2")]
        public string Email2 { get; set; }

        [JsonPropertyName("email3")]
        public string Email3 { get; set; }

        [JsonPropertyName("media")]
        public string Media { get; set; }

        [JsonPropertyName("lat")]
        public double? Latitude { get; set; }

        [JsonPropertyName("lon")]
        public double? Longitude { get; set; }

        [JsonPropertyName("color")]
        public string Color { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonPropertyName("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonPropertyName("updatedAt")]
        public int? UpdatedAt { get; set; }

        [JsonPropertyName("free1")]
        public int? Free1 { get; set; }

        [JsonPropertyName("free2")]
        public string Free2 { get; set; }

        [JsonPropertyName("free3")]
        public string Free3 { get; set; }
    }

    /// <summary>
    /// A customer (CustomerModel in the app).
    /// </summary>
    public class CustomerRecord
    {
        [JsonPropertyName("idCustomer")]
        public int IdCustomer { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("nick")]
        public string Nick { get; set; }
    }

    /// <summary>
    /// A supplier (SupplierModel in the app).
    /// </summary>
    public class SupplierRecord
    {
        [JsonPropertyName("idSupplier")]
        public int IdSupplier { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("address")]
        public string Address { get; set; }

        [JsonPropertyName("zip")]
        public string Zip { get; set; }

        [JsonPropertyName("city")]
        public string City { get; set; }

        [JsonPropertyName("province")]
        public string Province { get; set; }

        [JsonPropertyName("country")]
        public string Country { get; set; }

        [JsonPropertyName("phone1")]
        public string Phone1 { get; set; }

        [JsonPropertyName("phone2")]
        public string Phone2 { get; set; }

        [JsonPropertyName("phone3")]
        public string Phone3 { get; set; }

        [JsonPropertyName("email1")]
        public string Email1 { get; set; }

        [JsonPropertyName("email2")]
        public string Email2 { get; set; }

        [JsonPropertyName("email3")]
        public string Email3 { get; set; }

        [JsonPropertyName("media")]
        public string Media { get; set; }

        [JsonPropertyName("color")]
        public string Color { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonPropertyName("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonPropertyName("updatedAt")]
        public int? UpdatedAt { get; set; }

        [JsonPropertyName("free1")]
        public int? Free1 { get; set; }

        [JsonPropertyName("free2")]
        public string Free2 { get; set; }

        [JsonPropertyName("free3")]
        public string Free3 { get; set; }
    }

    /// <summary>
    /// An event (a fair, a congress ...) that transports serve (EventModel in the app).
    /// </summary>
    public class EventRecord
    {
        [JsonPropertyName("idEvent")]
        public int IdEvent { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("fromDate")]
        public string FromDate { get; set; }

        [JsonPropertyName("fromTime")]
        public string FromTime { get; set; }

        [JsonPropertyName("toDate")]
        public string ToDate { get; set; }

        [JsonPropertyName("toTime")]
        public string ToTime { get; set; }

        /// <summary>
        /// Seed only: the first day, as an offset from today (gives fromDate).
        /// </summary>
        [JsonPropertyName("fromDay")]
        public int? FromDay { get; set; }

        /// <summary>
        /// Seed only: the last day, as an offset from today (gives toDate).
        /// </summary>
        [JsonPropertyName("toDay")]
        public int? ToDay { get; set; }
    }

    /// <summary>
    /// A transport: one order with its customer, goods and flags (TransportModel in the app).
    /// </summary>
    public class TransportRecord
    {
        [JsonPropertyName("idTransport")]
        public int IdTransport { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("idCustomer")]
        public int IdCustomer { get; set; }

        [JsonPropertyName("idEvent")]
        public string IdEvent { get; set; }

        [JsonPropertyName("idSupplier")]
        public int? IdSupplier { get; set; }

        [JsonPropertyName("idTruckTypology")]
        public string IdTruckTypology { get; set; }

        [JsonPropertyName("complete")]
        public string Complete { get; set; }

        [JsonPropertyName("backtrip")]
        public string Backtrip { get; set; }

        [JsonPropertyName("holiday")]
        public string Holiday { get; set; }

        [JsonPropertyName("notice")]
        public string Notice { get; set; }

        [JsonPropertyName("rental")]
        public string Rental { get; set; }

        [JsonPropertyName("wait")]
        public string Wait { get; set; }

        [JsonPropertyName("taillift")]
        public string Taillift { get; set; }

        [JsonPropertyName("night")]
        public string Night { get; set; }

        [JsonPropertyName("packages")]
        public int? Packages { get; set; }

        /// <summary>
        /// The package sizes as JSON text (a list of {w, l, h, p}), as the app expects it.
        /// </summary>
        [JsonPropertyName("packagesDetail")]
        public string PackagesDetail { get; set; }

        [JsonPropertyName("hidePackages")]
        public int? HidePackages { get; set; }

        [JsonPropertyName("linearm")]
        public double? LinearM { get; set; }

        [JsonPropertyName("squarem")]
        public double? SquareM { get; set; }

        [JsonPropertyName("weight")]
        public double? Weight { get; set; }

        [JsonPropertyName("amount1")]
        public string Amount1 { get; set; }

        [JsonPropertyName("amount2")]
        public string Amount2 { get; set; }

        [JsonPropertyName("amount3")]
        public string Amount3 { get; set; }

        [JsonPropertyName("amount4")]
        public string Amount4 { get; set; }

        [JsonPropertyName("rebate1")]
        public string Rebate1 { get; set; }

        [JsonPropertyName("orderRef")]
        public string OrderRef { get; set; }

        [JsonPropertyName("quoteRef")]
        public string QuoteRef { get; set; }

        [JsonPropertyName("idList")]
        public int? IdList { get; set; }

        [JsonPropertyName("idList2")]
        public int? IdList2 { get; set; }

        [JsonPropertyName("confirmed")]
        public int? Confirmed { get; set; }

        [JsonPropertyName("origin")]
        public string Origin { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        [JsonPropertyName("note2")]
        public string Note2 { get; set; }

        [JsonPropertyName("tag")]
        public string Tag { get; set; }

        [JsonPropertyName("idState")]
        public int? IdState { get; set; }

        [JsonPropertyName("idSubState")]
        public int? IdSubState { get; set; }

        [JsonPropertyName("stateDate")]
        public int? StateDate { get; set; }

        [JsonPropertyName("stateTime")]
        public int? StateTime { get; set; }

        [JsonPropertyName("idTransportRelated")]
        public int? IdTransportRelated { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonPropertyName("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonPropertyName("updatedAt")]
        public int? UpdatedAt { get; set; }

        [JsonPropertyName("updatedBy")]
        public int? UpdatedBy { get; set; }

        [JsonPropertyName("free1")]
        public int? Free1 { get; set; }

        [JsonPropertyName("free2")]
        public string Free2 { get; set; }

        [JsonPropertyName("free3")]
        public string Free3 { get; set; }

        [JsonPropertyName("idTruck")]
        public int? IdTruck { get; set; }
    }

    /// <summary>
    /// One stop of a transport: a load (type L) or an unload (type U) at a location on a day, with
    /// its current state (TransportDetailModel in the app). Date is yyyyMMdd, times HHmmss.
    /// </summary>
    public class TransportDetailRecord
    {
        [JsonPropertyName("duration")]
        public int? Duration { get; set; }

        [JsonPropertyName("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonPropertyName("idTransportDetailGroup")]
        public int? IdTransportDetailGroup { get; set; }

        [JsonPropertyName("groupOrder")]
        public int? GroupOrder { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("idTransport")]
        public int IdTransport { get; set; }

        [JsonPropertyName("idLocation")]
        public int IdLocation { get; set; }

        [JsonPropertyName("idTruck0")]
        public int? IdTruck0 { get; set; }

        [JsonPropertyName("idTruck1")]
        public int? IdTruck1 { get; set; }

        [JsonPropertyName("idTruck2")]
        public int? IdTruck2 { get; set; }

        [JsonPropertyName("idEmployee")]
        public int? IdEmployee { get; set; }

        [JsonPropertyName("idSupplier")]
        public int? IdSupplier { get; set; }

        [JsonPropertyName("typology")]
        public string Typology { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("notice")]
        public int? Notice { get; set; }

        [JsonPropertyName("imperativeSignature")]
        public int? ImperativeSignature { get; set; }

        [JsonPropertyName("imperativeDateMin")]
        public int? ImperativeDateMin { get; set; }

        [JsonPropertyName("imperativeDateMax")]
        public int? ImperativeDateMax { get; set; }

        [JsonPropertyName("imperativeFromTimeMin")]
        public int? ImperativeFromTimeMin { get; set; }

        [JsonPropertyName("imperativeFromTimeMax")]
        public int? ImperativeFromTimeMax { get; set; }

        [JsonPropertyName("imperativeToTimeMin")]
        public int? ImperativeToTimeMin { get; set; }

        [JsonPropertyName("imperativeToTimeMax")]
        public int? ImperativeToTimeMax { get; set; }

        [JsonPropertyName("date")]
        public string Date { get; set; }

        [JsonPropertyName("fromTime")]
        public string FromTime { get; set; }

        [JsonPropertyName("toTime")]
        public string ToTime { get; set; }

        [JsonPropertyName("duration2")]
        public int? Duration2 { get; set; }

        [JsonPropertyName("note")]
        public string Note { get; set; }

        [JsonPropertyName("tag")]
        public string Tag { get; set; }

        [JsonPropertyName("idState")]
        public int? IdState { get; set; }

        [JsonPropertyName("idSubState")]
        public int? IdSubState { get; set; }

        [JsonPropertyName("stateDate")]
        public string StateDate { get; set; }

        [JsonPropertyName("stateTime")]
        public string StateTime { get; set; }

        [JsonPropertyName("inStock")]
        public int? InStock { get; set; }

        [JsonPropertyName("fromStock")]
        public int? FromStock { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonPropertyName("travelDistance")]
        public double? TravelDistance { get; set; }

        [JsonPropertyName("travelTime")]
        public double? TravelTime { get; set; }

        [JsonPropertyName("idWarehouse")]
        public int? IdWarehouse { get; set; }

        [JsonPropertyName("requireDdt")]
        public bool RequireDdt { get; set; }

        [JsonPropertyName("requiredFeatures")]
        public List<string> RequiredFeatures { get; set; }

        /// <summary>
        /// Seed only: the day of the stop, as an offset from today (gives date).
        /// </summary>
        [JsonPropertyName("day")]
        public int? Day { get; set; }

        /// <summary>
        /// Seed only: the day the current state was set, as an offset from today (gives stateDate).
        /// </summary>
        [JsonPropertyName("stateDay")]
        public int? StateDay { get; set; }
    }

    /// <summary>
    /// A row of the state table (StateModel in the app). A reason has IdSubState = the id of the
    /// state it is a reason of.
    /// </summary>
    public class StateRecord
    {
        [JsonPropertyName("idState")]
        public int IdState { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("color")]
        public string Color { get; set; }

        [JsonPropertyName("info")]
        public string Info { get; set; }

        [JsonPropertyName("idSubState")]
        public int? IdSubState { get; set; }
    }

    /// <summary>
    /// One item of the truck check list (CheckModel in the app).
    /// </summary>
    public class CheckRecord
    {
        [JsonPropertyName("idCheck")]
        public int IdCheck { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// The version service's record for one app id (VersionModel in the app).
    /// </summary>
    public class VersionRecord
    {
        [JsonPropertyName("app_id")]
        public string AppId { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("build")]
        public int Build { get; set; }

        [JsonPropertyName("os")]
        public string Os { get; set; }

        [JsonPropertyName("date")]
        public string Date { get; set; }

        [JsonPropertyName("mandatory_upd")]
        public string MandatoryUpd { get; set; }

        [JsonPropertyName("message_upd")]
        public string MessageUpd { get; set; }

        [JsonPropertyName("url_upd")]
        public string UrlUpd { get; set; }

        /// <summary>
        /// Seed only: the release day, as an offset from today (gives date, yyyy-MM-dd).
        /// </summary>
        [JsonPropertyName("day")]
        public int? Day { get; set; }
    }
}
