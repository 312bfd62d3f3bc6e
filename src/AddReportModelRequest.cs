/*
 * Builds the body for adding a report that ties one or more check ids to a truck, with an optional
 * note, on top of what BaseActionModelRequest carries. Both filled constructors stamp the current
 * user id from SessionManager and today's date and the current time, so the values reflect when
 * the object is built, not when it is sent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AddReportModelRequest : BaseActionModelRequest
    {
        [JsonProperty("idUser")]
        public int? IdUser { get; set; }

        [JsonProperty("idCheck")]
        public List<int> IDCheckList { get; set; }

        [JsonProperty("idTruck")]
        public int IDTruck { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("date")]
        public int Date { get; set; }

        [JsonProperty("time")]
        public int Time { get; set; }

        public AddReportModelRequest()
        {
        }

        /// <summary>
        /// Keeps the caller's list as given; a null list stays null.
        /// </summary>
        public AddReportModelRequest(List<int> idChecks, int idTruck, string note = null)
        {
            IDCheckList = idChecks;
            IDTruck = idTruck;
            Note = note;
            // Null when no user data is loaded, because the ?. stops at UserData.
            IdUser = SessionManager.Instance.UserData?.IdUser;
            Date = DateTimeExtensions.ToDateInt(DateTime.Today);
            Time = DateTimeExtensions.ToTimeInt(DateTime.Now);
        }

        public AddReportModelRequest(int idCheck, int idTruck, string note = null)
        {
            // Wraps the single id in a one-element list, so both constructors give idCheck the
            // same array shape.
            IDCheckList = new List<int> {idCheck};
            IDTruck = idTruck;
            Note = note;
            IdUser = SessionManager.Instance.UserData?.IdUser;
            Date = DateTimeExtensions.ToDateInt(DateTime.Today);
            Time = DateTimeExtensions.ToTimeInt(DateTime.Now);
        }
    }
}
