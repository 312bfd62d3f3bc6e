/*
 * Records one state change of a transport detail, holding its id, its state, and the date and time
 * as strings, for Newtonsoft.Json to write under the keys shown. The constructor sets all four
 * properties at once.
 */
using Newtonsoft.Json;

namespace meltetix
{
	public class TransportDetailStateQueueModel
	{
        public TransportDetailStateQueueModel(int id, EN_TRANSPORT_STATE state, string date, string time)
		{
            IdTransportDetail = id;
            TransportDetailStateType = state;
            Date = date;
            Time = time;
		}

        [JsonProperty("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonProperty("TransportDetailStateType")]
        public EN_TRANSPORT_STATE TransportDetailStateType { get; set; }


        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }


    }
}
