/*
 * Stores push notifications as a list of containers, each with an id string, a timestamp and its
 * own notifications. The whole list also carries an updated time and a read flag. The
 * parameterless constructors create empty lists. A new object, or one read from JSON that lacks
 * those keys, therefore has an empty list instead of null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PushNotificationList
    {
        [JsonProperty("notificationList")]
        public List<PushNotificationContainer> NotificationList { get; set; }

        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("read")]
        public bool Read { get; set; }

        public PushNotificationList()
        {
            NotificationList = new List<PushNotificationContainer>();
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class PushNotificationContainer
    {
        [JsonProperty("guid")]
        public string Guid { get; set; }

        [JsonProperty("datetime")]
        public DateTime Datetime { get; set; }

        [JsonProperty("notifications")]
        public List<PushNotificationModel> Notifications { get; set; }

        [JsonIgnore]
        public string Date
        {
            get
            {
                // Joins the short date and short time of Datetime with " - ", each in the current
                // culture's format; it is for display only and is not serialized.
                return string.Format(Datetime.ToShortDateString() + " - "
                                     + Datetime.ToShortTimeString(), Array.Empty<object>());
            }
        }

        public PushNotificationContainer()
        {
            Notifications = new List<PushNotificationModel>();
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class PushNotificationModel
    {
        [JsonProperty("key")] 
        public string Key { get; set; }
        
        [JsonProperty("data")]  
        public string Data { get; set; }
        
        [JsonProperty("content")]  
        public string Content { get; set; }
    }
}
