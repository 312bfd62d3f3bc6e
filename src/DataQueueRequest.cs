using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// classe request dati
    /// </summary>
    public class DataQueueRequest
    {
        /// <summary>
        /// data della richiesta
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public object Data { get; private set; }

        /// <summary>
        /// id della richiesta
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// azione della richiesta
        /// </summary>
        public EN_DATAQUEUE_REQUEST_ACTION Action { get; private set; }

        /// <summary>
        /// ID DelLAa richiesta nel backoffice
        /// </summary>
        public string RequestID { get; private set; }

        /// <summary>
        /// stato della richiesta
        /// </summary>
        public EN_DATAQUEUE_REQUEST_STATE State { get; set; }

        /// <summary>
        /// se true la linea è completa
        /// </summary>
        public bool Completed => State == EN_DATAQUEUE_REQUEST_STATE.SENTOK || State == EN_DATAQUEUE_REQUEST_STATE.ERRSENT;

        /// <summary>
        /// data della richiesta
        /// </summary>
        public int? Date { get; private set; }

        /// <summary>
        /// expcetion of the request
        /// </summary>
        public Exception SendException { get; private set; }

        /// <summary>
        /// costructor
        /// </summary>
        /// <param name="action"></param>
        /// <param name="data"></param>
        /// <param name="id"></param>
        /// <param name="date"></param>
        public DataQueueRequest(EN_DATAQUEUE_REQUEST_ACTION action, object data, int id, int? date = null)
        {
            Data = data;
            Action = action;
            // RequestID is a fresh Guid on every construction, so two requests built from the same
            // data and ID still carry distinct backoffice IDs.
            RequestID = Guid.NewGuid().ToString();
            ID = id;
            // Date defaults to today in the integer date form; an explicit date, including one
            // restored from storage, is kept as given.
            Date = date == null ? DateTime.Now.ToDateInt() : date;
        }

        /// <summary>
        /// age of the request
        /// </summary>
        [JsonIgnore]
        public int Age
        {
            get
            {
                try
                {
                    // Age is whole days between today and Date; a Date that cannot be turned back
                    // into a date yields 0 instead of throwing.
                    return Date == null ? 0 : (DateTime.Today - Date.ToDate().Value).Days;
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// set error on request
        /// </summary>
        /// <param name="e"></param>
        public void SetError(Exception e)
        {
            // The exception is stored before the state changes, so once Completed is true through
            // ERRSENT the cause is already readable.
            SendException = e;
            State = EN_DATAQUEUE_REQUEST_STATE.ERRSENT;
        }


    }
}
