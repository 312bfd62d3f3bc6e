using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace meltetix
{
    /// <summary>
    /// One transport detail (a loading or unloading stop) as every list, page and queue shows it:
    /// the data DataHandlerManager copies from the mission, and what the pages compute from it.
    /// The mission is kept in Preferences as JSON, so only the data properties are serialized;
    /// the computed ones are [JsonIgnore]. State codes, descriptions, colours and the next and
    /// previous states are read from SessionManager's state table by IDState.
    /// </summary>
    public class TransportViewModel
    {
        #region Data

        public int IDTransportDetail { get; set; }

        public string TransportDetailCode { get; set; }

        /// <summary>
        /// Grouped details share this id; GroupedTransportDetails holds the details of the group.
        /// </summary>
        public int? IdTransportDetailGroup { get; set; }

        public int? GroupOrder { get; set; }

        public int? IdEmployee { get; set; }

        public EN_TRANSPORT_TYPE Type { get; set; }

        public int? Notice { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// 1 when the detail can't change state without a signature.
        /// </summary>
        public int ImperativeSignature { get; set; }

        /// <summary>
        /// The server's id of the current state, or of the reason (sub-state) chosen with it.
        /// </summary>
        public int? IDState { get; set; }

        public int? IDSubState { get; set; }

        /// <summary>
        /// Operation date as the server sends it (yyyyMMdd).
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// 1 when the lower bound of the start time is binding; the same for the other three.
        /// </summary>
        public int? ImperativeFromTimeMin { get; set; }

        public int? ImperativeFromTimeMax { get; set; }

        public int? ImperativeToTimeMin { get; set; }

        public int? ImperativeToTimeMax { get; set; }

        /// <summary>
        /// Start of the time window (HHmmss, left-padded to six digits).
        /// </summary>
        public string FromTime { get; set; }

        /// <summary>
        /// End of the time window (HHmmss).
        /// </summary>
        public string ToTime { get; set; }

        /// <summary>
        /// True on the first row of a date in a list, which shows the date above it.
        /// </summary>
        public bool DateHeaderIsVisible { get; set; }

        public int? Duration { get; set; }

        public int? Duration2 { get; set; }

        public int? InStock { get; set; }

        public int? FromStock { get; set; }

        /// <summary>
        /// Date and time of the current state, in the forms of Date and FromTime.
        /// </summary>
        public string StateDate { get; set; }

        public string StateTime { get; set; }

        public int? IDDrivingTruck { get; set; }

        public double? TravelDistance { get; set; }

        public double? TravelTime { get; set; }

        public string DrivingTruckPlate { get; set; }

        public string Typology { get; set; }

        public int? IDTrailerTruck { get; set; }

        public string TrailerTruckPlate { get; set; }

        public int? IdWarehouse { get; set; }

        /// <summary>
        /// True when a photo of the DDT is needed to complete the detail.
        /// </summary>
        public bool RequireDdt { get; set; }

        public List<string> RequiredFeatures { get; set; }

        public string CustomerName { get; set; }

        public string CustomerCode { get; set; }

        public string CustomerNick { get; set; }

        public int? EventId { get; set; }

        public string EventCode { get; set; }

        public string EventDescription { get; set; }

        public string EventFromDate { get; set; }

        public string EventFromTime { get; set; }

        public string EventToDate { get; set; }

        public string EventToTime { get; set; }

        public string LocationCode { get; set; }

        public string LocationNick { get; set; }

        public string LocationName { get; set; }

        public string LocationAdress { get; set; }

        public string LocationCity { get; set; }

        public string LocationProvince { get; set; }

        public double? LocationLat { get; set; }

        public double? LocationLon { get; set; }

        public string LocationFullAdress { get; set; }

        /// <summary>
        /// Distance in km shown on the row: the server's travel distance, or the distance from the
        /// device once CalculateDistance has run.
        /// </summary>
        public double? LocationDistance { get; set; }

        public string PairedLocationCode { get; set; }

        public string PairedLocationName { get; set; }

        public string PairedLocationNick { get; set; }

        public string PairedLocationFullAdress { get; set; }

        public List<GroupDetailViewModel> GroupedTransportDetails { get; set; }

        /// <summary>
        /// "1" for a rental (the vehicle is put at the customer's disposal).
        /// </summary>
        public string Rental { get; set; }

        public int? Packages { get; set; }

        public double? LinearM { get; set; }

        public string Complete { get; set; }

        public double? SquareM { get; set; }

        public List<PackageDetail> PackagesDetail { get; set; }

        public int? HidePackages { get; set; }

        public string OrderRef { get; set; }

        public int IDTransport { get; set; }

        /// <summary>
        /// True when the row shows the plates of its truck and trailer.
        /// </summary>
        public bool ShowTruckPlate { get; set; }

        #endregion Data

        #region State

        /// <summary>
        /// Id of the state the row is in: IDState, or, when IDState is a reason (a sub-state of
        /// the table), the state the reason belongs to.
        /// </summary>
        [JsonIgnore]
        int? MainIDState => SessionManager.TransportDetailStates?.States?.FirstOrDefault(s => s.IdState == IDState)?.IdSubState ?? IDState;

        /// <summary>
        /// Code of the current state (of its main state for a reason); null while the state table
        /// is not loaded or doesn't know IDState.
        /// </summary>
        [JsonIgnore]
        public EN_TRANSPORT_STATE? StateCode => SessionManager.GetStateCode(MainIDState);

        /// <summary>
        /// Description of the current state, followed after " - " by the reason's when the row
        /// carries one (in IDState or in IDSubState).
        /// </summary>
        [JsonIgnore]
        public string StateDescription
        {
            get
            {
                var description = SessionManager.GetStateDescription(MainIDState);
                var idReason = MainIDState != IDState ? IDState : IDSubState;
                if (idReason.HasValue && idReason != MainIDState)
                {
                    var reason = SessionManager.GetStateDescription(idReason);
                    if (!string.IsNullOrEmpty(reason))
                    {
                        return string.IsNullOrEmpty(description) ? reason : description + " - " + reason;
                    }
                }
                return description;
            }
        }

        /// <summary>
        /// Colour of the current state from the state table (a reason without its own colour takes
        /// its main state's), as a string for stringToColorConverter.
        /// </summary>
        [JsonIgnore]
        public string StateColor => SessionManager.GetStateColor(IDState) ?? SessionManager.GetStateColor(MainIDState);

        /// <summary>
        /// When the current state was set; null without a state date.
        /// </summary>
        [JsonIgnore]
        public DateTime? StateDateTime => string.IsNullOrEmpty(StateDate) ? null : StateDate.FormatDateTime(StateTime);

        /// <summary>
        /// Time of the current state, "HH:mm"; empty without one.
        /// </summary>
        [JsonIgnore]
        public string StateTimeOut => StateDateTime.HasValue ? StateDateTime.Value.ToString("HH:mm") : "";

        /// <summary>
        /// True when the current state closes the detail: a state marked APPCLOSE, a state that
        /// has reasons (sub-states), or a reason of such a state.
        /// </summary>
        [JsonIgnore]
        public bool IsCloseState => MainIDState.HasValue && IsClosing(MainIDState.Value);

        /// <summary>
        /// States that can follow the current one (all those of the next step); null when there are
        /// none or the state is unknown.
        /// </summary>
        [JsonIgnore]
        public StateModel[] NextStates => StateCode.HasValue ? SessionManager.Instance.GetNextStates(StateCode.Value) : null;

        /// <summary>
        /// States of the step before the current one, to go back to; null when there are none.
        /// </summary>
        [JsonIgnore]
        public StateModel[] PrevStates => StateCode.HasValue ? SessionManager.Instance.GetPrevStates(StateCode.Value) : null;

        /// <summary>
        /// True when the next step closes the detail (from INC: COM, COMMOD, NONCOM).
        /// </summary>
        [JsonIgnore]
        public bool IsNextCloseStates => NextStates != null && NextStates.Any(s => IsClosing(s.IdState));

        /// <summary>
        /// True while the detail can be moved on to a next state.
        /// </summary>
        [JsonIgnore]
        public bool ChangeStateIsEnabled => !IsCloseState && !IsDeletedState && NextStates != null && NextStates.Length > 0;

        /// <summary>
        /// True while the detail is still to be done: neither closed nor cancelled.
        /// </summary>
        [JsonIgnore]
        public bool IsToDo => !IsCloseState && !IsDeletedState;

        [JsonIgnore]
        public bool IsDeletedState => StateCode == EN_TRANSPORT_STATE.CAN;

        /// <summary>
        /// New detail, not yet read by the driver.
        /// </summary>
        [JsonIgnore]
        public bool IsPiainv => StateCode == EN_TRANSPORT_STATE.PIAINV;

        /// <summary>
        /// Detail changed by the office, not yet confirmed by the driver.
        /// </summary>
        [JsonIgnore]
        public bool IsPiamod => StateCode == EN_TRANSPORT_STATE.PIAMOD;

        /// <summary>
        /// True while the detail waits for the driver's reading (new or changed).
        /// </summary>
        [JsonIgnore]
        public bool Modified => IsPiainv || IsPiamod;

        string _queuedStatusText;

        /// <summary>
        /// Text of the state bar in the data queue page: the text the page's presenter gives the
        /// row, else the row's state, which waits to be sent.
        /// </summary>
        [JsonIgnore]
        public string QueuedStatusText
        {
            get { return _queuedStatusText ?? "IN CODA: " + StateDescription; }
            set { _queuedStatusText = value; }
        }

        #endregion State

        #region View

        /// <summary>
        /// "CARICO" for a loading stop, "SCARICO" for an unloading stop.
        /// </summary>
        [JsonIgnore]
        public string TypeDescription
        {
            get
            {
                switch (Type)
                {
                    case EN_TRANSPORT_TYPE.C: return "CARICO";
                    case EN_TRANSPORT_TYPE.U: return "SCARICO";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Warehouse stop: the detail has a warehouse.
        /// </summary>
        [JsonIgnore]
        public bool IsWarehouse => IdWarehouse.HasValue && IdWarehouse.Value > 0;

        /// <summary>
        /// The goods are to be taken from the warehouse.
        /// </summary>
        [JsonIgnore]
        public bool IsInStock => InStock == 1;

        /// <summary>
        /// The goods are to be brought to the warehouse.
        /// </summary>
        [JsonIgnore]
        public bool IsFromStock => FromStock == 1;

        /// <summary>
        /// Number of media files kept on the device for this detail.
        /// </summary>
        [JsonIgnore]
        public int NMedias => MediaServiceManager.Instance.GetNumberOfMedias(IDTransportDetail);

        [JsonIgnore]
        public int NGrouped => GroupedTransportDetails == null ? 0 : GroupedTransportDetails.Count;

        [JsonIgnore]
        public bool IsGrouped => NGrouped > 0;

        /// <summary>
        /// Name shown for the location: its nick, else its name, else the customer's name.
        /// </summary>
        [JsonIgnore]
        public string LocationViewName
        {
            get
            {
                if (!string.IsNullOrEmpty(LocationNick))
                    return LocationNick;
                if (!string.IsNullOrEmpty(LocationName))
                    return LocationName;
                return CustomerName;
            }
        }

        /// <summary>
        /// Date header of the row, e.g. "LUNEDÌ 3 MARZO 2025" (current culture).
        /// </summary>
        [JsonIgnore]
        public string OperationDate
        {
            get
            {
                DateTime? date = string.IsNullOrEmpty(Date) ? null : Date.ToDate();
                return date.HasValue ? date.Value.ToString("dddd d MMMM yyyy").ToUpper() : Date;
            }
        }

        /// <summary>
        /// Time window, "08:00 - 10:00"; only the known end when one is missing.
        /// </summary>
        [JsonIgnore]
        public string OperationTime
        {
            get
            {
                var from = string.IsNullOrEmpty(FromTime) ? null : FromTime.FromStringToTime().ToString("HH:mm");
                var to = string.IsNullOrEmpty(ToTime) ? null : ToTime.FromStringToTime().ToString("HH:mm");
                if (from != null && to != null)
                    return from + " - " + to;
                return from ?? to ?? "";
            }
        }

        /// <summary>
        /// Red when a bound of the time window is binding, the default text colour otherwise.
        /// </summary>
        [JsonIgnore]
        public Color OperationTimeColor => (ImperativeFromTimeMin == 1 || ImperativeFromTimeMax == 1 || ImperativeToTimeMin == 1 || ImperativeToTimeMax == 1) ? Color.Red : Color.Default;

        /// <summary>
        /// The top band of the row (distance, cancelled badge, plates) shows when it has something
        /// to show.
        /// </summary>
        [JsonIgnore]
        public bool PlatesVisibility => ShowTruckPlate || IsDeletedState || LocationDistance.HasValue;

        #endregion View

        #region Methods

        /// <summary>
        /// A copy with the same data, sharing nothing with this row.
        /// </summary>
        public TransportViewModel Clone()
        {
            return JsonConvert.DeserializeObject<TransportViewModel>(JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Sets LocationDistance to the distance in km from the given position to the location;
        /// nothing changes without a position or the location's coordinates.
        /// </summary>
        public void CalculateDistance(Position? position)
        {
            if (position == null || !LocationLat.HasValue || !LocationLon.HasValue)
                return;
            LocationDistance = GeoUtility.CalculateDistance(position.Value.Latitude, position.Value.Longitude, LocationLat.Value, LocationLon.Value);
        }

        /// <summary>
        /// True for a state marked APPCLOSE and for a state that has reasons (sub-states), the two
        /// cases in which DataHandlerManager archives a detail.
        /// </summary>
        static bool IsClosing(int idState)
        {
            return SessionManager.IsCloseState(idState)
                || (SessionManager.TransportDetailStates?.States?.Any(s => s.IdSubState == idState) ?? false);
        }

        #endregion Methods
    }
}
