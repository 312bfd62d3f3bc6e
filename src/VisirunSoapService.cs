/*
 * Locates a vehicle by asking a SOAP tracking service for the current position of the whole fleet
 * and picking the entry whose plate matches. GetLocation awaits CallWebServiceAsync, which builds
 * a fixed envelope, creates a POST for the getFleetCurrentPosition action, writes the envelope
 * into the request body and only then reads the response. The reply carries the position document
 * as escaped text, so it is HTML-decoded and cut down to the embedded XML before loading.
 * CallWebService does the same work while blocking the calling thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml;

namespace meltetix
{
    public static class VisirunSoapService
    {
        /// <summary>
        /// METODO STATICO PER IL RECUPERO DELLA LOCALIZZAZIONE DI UN AUTOMEZZO
        /// </summary>
        /// <param name="vehiclePlate"></param>
        /// <returns>Array latitudine e longitudine di un veicolo registrato all ivisirun</returns>
        public static async Task<double[]> GetLocation(string vehiclePlate)
        {
            // Stays null until a matching plate is found, and null is what callers receive when no
            // position is available.
            double[] latlon = null;
            try
            {
                XmlDocument soapResult = await CallWebServiceAsync();
                // An empty document skips the search and returns null.
                if (soapResult != null && soapResult.HasChildNodes)
                {
                    // This is an absolute path, so only elements directly under a
                    // CurrentPositionResponse root are read.
                    XmlNodeList elemList = soapResult.SelectNodes("/CurrentPositionResponse/CurrentPositionResponseElement");
                    foreach (XmlNode node in elemList)
                    {
                        // The plate comparison is exact and case-sensitive. The first match wins
                        // and the loop stops.
                        if (node["vehiclePlate"].InnerText == vehiclePlate)
                        {
                            latlon = new double[2];
                            // The service writes a decimal point, read with the invariant culture
                            // whatever the device culture. If parsing fails, the value becomes 0
                            // and is not flagged.
                            double.TryParse(node["lat"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out latlon[0]);
                            double.TryParse(node["lon"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out latlon[1]);
                            break;
                        }
                    }
                }
                return latlon;
            }
            catch(Exception)
            {
                // Any failure (network, envelope parsing, or a node without a vehiclePlate, lat or
                // lon child) returns whatever latlon holds: null before a match, or the array with
                // zeros after one.
                return latlon;
            }
        }

        public static async Task<XmlDocument> CallWebServiceAsync()
        {
            // The URL comes from app settings, and the action name goes into the SOAPAction
            // header.
            string url = Helpers.Settings.VisirunServerUrl;
            string action = "getFleetCurrentPosition";

            XmlDocument soapEnvelopeXml = CreateSoapEnvelope();
            HttpWebRequest webRequest = CreateWebRequest(url, action);
            // The body has to be written before GetResponseAsync, because HttpWebRequest sends it
            // as part of that request.
            InsertSoapEnvelopeIntoWebRequest(soapEnvelopeXml, webRequest);
            XmlDocument xmlDoc = new XmlDocument();
            // With a null resolver, loading the document does not fetch external entities or DTDs
            // it refers to.
            xmlDoc.XmlResolver = null;

            string content;

            using (var webResponse = await webRequest.GetResponseAsync())
            {
                using (var rd = new StreamReader(webResponse.GetResponseStream()))
                {
                    content = rd.ReadToEnd();
                }
                // The raw reply is written to the console before any parsing.
                Console.Write(content);

                // Example: a reply containing <return>&lt;?xml
                // version="1.0"?&gt;&lt;CurrentPositionResponse&gt;...&lt;/CurrentPositionResponse&gt;</return>
                // decodes to real tags and is trimmed to <?xml
                // version="1.0"?><CurrentPositionResponse>...</CurrentPositionResponse>.
                string reString = System.Web.HttpUtility.HtmlDecode(content).Replace("\r", "").Replace("\n", "");
                // LastIndexOf keeps the last XML declaration and skips any earlier one. If none is
                // found, the index is -1 and Substring throws ArgumentOutOfRangeException, which
                // reaches the caller.
                reString = reString.Substring(reString.LastIndexOf(@"<?xml version=""1.0""?>"));
                // Cuts at the first closing return tag, dropping it and the rest of the envelope.
                // If the tag is missing, Substring throws.
                reString = reString.Substring(0, reString.IndexOf(@"</return>"));
                xmlDoc.LoadXml(reString);
            }
            return xmlDoc;
        }

        /// <summary>
        /// Blocking twin of CallWebServiceAsync: WaitOne holds the calling thread until the
        /// response is ready, and the reply is then decoded and trimmed the same way.
        /// </summary>
        public static XmlDocument CallWebService()
        {
            var url = Helpers.Settings.VisirunServerUrl;
            var action = "getFleetCurrentPosition";

            XmlDocument soapEnvelopeXml = CreateSoapEnvelope();
            HttpWebRequest webRequest = CreateWebRequest(url, action);
            InsertSoapEnvelopeIntoWebRequest(soapEnvelopeXml, webRequest);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            IAsyncResult asyncResult = webRequest.BeginGetResponse(null, null);
            asyncResult.AsyncWaitHandle.WaitOne();
            string content;

            using (WebResponse webResponse = webRequest.EndGetResponse(asyncResult))
            {
                using (StreamReader rd = new StreamReader(webResponse.GetResponseStream()))
                {
                    content = rd.ReadToEnd();
                }
                Console.Write(content);

                string reString = System.Web.HttpUtility.HtmlDecode(content).Replace("\r", "").Replace("\n", "");
                reString = reString.Substring(reString.LastIndexOf(@"<?xml version=""1.0""?>"));
                reString = reString.Substring(0, reString.IndexOf(@"</return>"));
                xmlDoc.LoadXml(reString);
            }
            return xmlDoc;
        }

        private static HttpWebRequest CreateWebRequest(string url, string action)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            // The SOAPAction header names the operation in the SOAP 1.1 style, and the request
            // body is posted as UTF-8 text/xml.
            webRequest.Headers.Add("SOAPAction", action);
            webRequest.ContentType = "text/xml;charset=\"utf-8\"";
            webRequest.Accept = "text/xml";
            webRequest.Method = "POST";
            return webRequest;
        }
        private static XmlDocument CreateSoapEnvelope()
        {
            XmlDocument soapEnvelopeDocument = new XmlDocument();
            // The envelope text is fixed: the operation and its key element are written into it,
            // and it takes no parameters.
            soapEnvelopeDocument.LoadXml(@"<SOAP-ENV:Envelope xmlns:SOAP-ENV=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/1999/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/1999/XMLSchema"" xmlns:hs=""http://www.visirun.com/public/Server.php""><SOAP-ENV:Body>
<hs:getFleetCurrentPosition xmlns=""urn:Tracking"">
<hs:key>YOUR_VISIRUN_API_KEY</hs:key>
</hs:getFleetCurrentPosition>
</SOAP-ENV:Body></SOAP-ENV:Envelope>");
            return soapEnvelopeDocument;
        }
        private static void InsertSoapEnvelopeIntoWebRequest(XmlDocument soapEnvelopeXml, HttpWebRequest webRequest)
        {
            // Disposing the request stream completes the body. Method and ContentType must already
            // be set, which CreateWebRequest does before this runs.
            using (Stream stream = webRequest.GetRequestStream())
            {
                soapEnvelopeXml.Save(stream);
            }
        }
    }
}
