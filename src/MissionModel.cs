/*
 * Maps the mission payload. It holds four buckets of transport details, a generic block with the
 * related customers, events, locations, suppliers, transports and trucks, and a message. The Has*
 * properties are computed and ignored by JSON. They let callers test for content without writing
 * their own null checks.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MissionData
    {
        [JsonProperty("active")] 
        public MissionModel Active { get; set; }
        
        [JsonProperty("archived")] 
        public MissionModel Archived { get; set; }

        [JsonProperty("connected")] 
        public MissionModel Connected { get; set; }

        [JsonProperty("grouped")]
        public MissionModel Grouped { get; set; }

        [JsonProperty("generic")] 
        public GenericMissionModel Generic { get; set; }

        [JsonProperty("message")] 
        public string Message { get; set; }

        /// <summary>
        /// True only when Active exists, its list exists and the list holds at least one detail; a
        /// missing object, a null list and an empty list all give false.
        /// </summary>
        [JsonIgnore]
        public bool HasActive
        {
            get { return Active != null && Active.TransportDetails != null && Active.TransportDetails.Count > 0; }
        }

        /// <summary>
        /// Same three-step check as HasActive, applied to Archived.
        /// </summary>
        [JsonIgnore]
        public bool HasArchived
        {
            get { return Archived != null && Archived.TransportDetails != null && Archived.TransportDetails.Count > 0; }
        }

        /// <summary>
        /// Same three-step check, applied to Connected; Grouped has no such property.
        /// </summary>
        [JsonIgnore]
        public bool HasConnected
        {
            get { return Connected != null && Connected.TransportDetails != null && Connected.TransportDetails.Count > 0; }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MissionModel
    {
        [JsonProperty("transportDetails")]
        public List<TransportDetailModel> TransportDetails { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class GenericMissionModel
    {
        [JsonProperty("customers")] 
        public List<CustomerModel> Customers { get; set; }
        
        [JsonProperty("events")] 
        public List<EventModel> Events { get; set; }
        
        [JsonProperty("locations")] 
        public List<LocationModel> Locations { get; set; }
        
        [JsonProperty("suppliers")] 
        public List<SupplierModel> Suppliers { get; set; }
        
        [JsonProperty("transports")] 
        public List<TransportModel> Transports { get; set; }
        
        [JsonProperty("trucks")] 
        public List<TruckModel> Trucks { get; set; }
        
        /// <summary>
        /// True only when Transports is non-null and non-empty; the other generic lists have no
        /// such check.
        /// </summary>
        [JsonIgnore]
        public bool HasTransports
        {
            get { return Transports != null && Transports.Count > 0; }
        }
    }
}
