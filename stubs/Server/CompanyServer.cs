// Stands in for the company's REST server, its version service (/api/app.php) and the Visirun fleet service (/public/Server.php): builds the web app and answers every call the app makes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ServerStub
{
    /// <summary>
    /// The company server stand-in. Create builds the web app: it listens on 127.0.0.1 only, keeps
    /// its data in a ServerData (a singleton service: app.Services.GetRequiredService&lt;ServerData&gt;())
    /// and answers POST calls under /api/web/v1/&lt;resource&gt;/&lt;action&gt; as the app's remotes
    /// build them, plus the version check and the Visirun SOAP call.
    /// Options (arguments or configuration): --urls http://127.0.0.1:PORT (default
    /// http://127.0.0.1:5080; port 0 takes a free one), --data FILE (default server-data.json next to
    /// the program, a copy of stubs/Server/data.json), --media DIR (where uploaded files are kept;
    /// default a new folder under the temporary folder).
    /// </summary>
    public static class CompanyServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Path of the REST calls, before the resource and the action.
        /// </summary>
        public const string ApiPrefix = "/api/web/v1/";

        /// <summary>
        /// Path of the version check (the app's BaseVersionApi, pointed here).
        /// </summary>
        public const string VersionPath = "/api/app.php";

        /// <summary>
        /// Path of the Visirun SOAP service (VisirunSoapService's address, pointed here).
        /// </summary>
        public const string VisirunPath = "/public/Server.php";

        /// <summary>
        /// Builds the server (not started: call Run, or StartAsync and read app.Urls for the port).
        /// dataFile, when given, is the seed to load instead of the --data option.
        /// </summary>
        public static WebApplication Create(string[] args, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? new string[0],
                ContentRootPath = AppContext.BaseDirectory
            });

            // Only http on the loopback address: every address becomes http://127.0.0.1:PORT.
            var urls = (builder.Configuration["urls"] ?? DefaultUrl).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            builder.Configuration["urls"] = string.Join(";", urls.Select(u => "http://127.0.0.1:" + LoopbackPort(u).ToString(CultureInfo.InvariantCulture)));

            // Unless the configuration sets the log levels (--Logging:LogLevel:Default=Warning
            // silences the server), the framework logs only warnings, the server a line a request.
            if (!builder.Configuration.GetSection("Logging:LogLevel").Exists())
            {
                builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
                builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            }

            var seedFile = dataFile ?? builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "server-data.json");
            var mediaFolder = builder.Configuration["media"] ?? Path.Combine(Path.GetTempPath(), "server-stub-media", Guid.NewGuid().ToString("N").Substring(0, 12));
            var data = new ServerData(seedFile, mediaFolder);
            builder.Services.AddSingleton(data);

            var app = builder.Build();
            var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("CompanyServer");
            app.Lifetime.ApplicationStarted.Register(() =>
                log.LogInformation("Company server stand-in: seed {Seed} (day {Day:yyyy-MM-dd}), media kept in {Media}", data.SeedFile, data.SeedDay, data.MediaFolder));

            // Every answered request goes into the log and into data.Requests.
            app.Use(async (context, next) =>
            {
                await next();
                var user = context.Items["user"] as UserRecord;
                lock (data.SyncRoot)
                {
                    data.Requests.Add(new ReceivedRequest
                    {
                        Method = context.Request.Method,
                        Path = context.Request.Path.Value,
                        Query = context.Request.QueryString.Value,
                        UserId = user?.Id,
                        Status = context.Response.StatusCode
                    });
                }
                log.LogInformation("{Method} {Path}{Query} user:{User} -> {Status}", context.Request.Method, context.Request.Path.Value,
                                   context.Request.QueryString.Value, user?.Username ?? "-", context.Response.StatusCode);
            });

            MapApi(app);
            app.MapPost(VersionPath, (HttpContext context, ServerData d) => Version(context, d));
            app.MapPost(VisirunPath, (HttpContext context, ServerData d) => Visirun(context, d));
            return app;
        }

        /// <summary>
        /// The port of an http address on 127.0.0.1 or localhost; any other address is refused.
        /// </summary>
        static int LoopbackPort(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Scheme != "http" ||
                !(uri.Host == "127.0.0.1" || uri.Host == "localhost"))
            {
                throw new ArgumentException("The server stand-in listens on http://127.0.0.1:PORT only, not on " + url);
            }
            return uri.Port;
        }

        #region REST calls

        delegate Task<IResult> Handler(HttpContext context, ServerData data, UserRecord user);

        /// <summary>
        /// Maps a REST call. With bearer true the call needs "Authorization: Bearer TOKEN" with a
        /// token given at login (401 otherwise).
        /// </summary>
        static void Map(WebApplication app, string resourceAction, bool bearer, Handler handler)
        {
            app.MapPost(ApiPrefix + resourceAction, async (HttpContext context, ServerData data) =>
            {
                UserRecord user = null;
                if (bearer)
                {
                    var header = context.Request.Headers.Authorization.ToString();
                    var token = header.StartsWith("Bearer ", StringComparison.Ordinal) ? header.Substring("Bearer ".Length).Trim() : null;
                    user = data.UserOfToken(token);
                    if (user == null)
                    {
                        return Error(401, "Your request was made with invalid credentials.");
                    }
                    context.Items["user"] = user;
                }
                return await handler(context, data, user);
            });
        }

        static void MapApi(WebApplication app)
        {
            Map(app, "login/login", false, Login);
            Map(app, "user/device-info", true, DeviceInfo);
            Map(app, "employee/employee", true, Employee);
            Map(app, "employee/all", true, AllEmployees);
            Map(app, "state/states", false, States);
            Map(app, "mission/current", true, CurrentMission);
            Map(app, "mission/reset", true, ResetMission);
            Map(app, "transport-detail-state/insert", true, InsertState);
            Map(app, "transport-detail-state/insert-all", true, InsertStates);
            Map(app, "transport-detail-state/remove", true, RemoveState);
            Map(app, "transport-detail-media/media", true, SendMedia);
            Map(app, "check/get-list", true, CheckList);
            Map(app, "check/add-report", true, AddReport);
            Map(app, "employee-attendance/add-slept-out", true, AddSleptOut);
        }

        /// <summary>
        /// login/login: "Authorization: Basic base64(user:PIN)" checked against the users; the
        /// answer carries a new access token. The body (LoginModelRequest) must be JSON.
        /// </summary>
        static async Task<IResult> Login(HttpContext context, ServerData data, UserRecord none)
        {
            var header = context.Request.Headers.Authorization.ToString();
            string username = null, pin = null;
            if (header.StartsWith("Basic ", StringComparison.Ordinal))
            {
                try
                {
                    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring("Basic ".Length).Trim()));
                    var colon = pair.IndexOf(':');
                    if (colon >= 0)
                    {
                        username = pair.Substring(0, colon);
                        pin = pair.Substring(colon + 1);
                    }
                }
                catch (FormatException)
                {
                }
            }
            var user = username == null ? null : data.FindUser(username, pin);
            if (user == null)
            {
                return Error(401, "Nome utente o PIN errati.");
            }
            context.Items["user"] = user;

            var body = await ReadJson<Dictionary<string, JsonElement>>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            return Json(data.Login(user));
        }

        /// <summary>
        /// user/device-info: keeps the device information (DeviceDataModel) of the user.
        /// </summary>
        static async Task<IResult> DeviceInfo(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<DeviceInfoRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            data.SaveDeviceInfo(body.Value, user);
            return Json(new MessageStatusResponse { Message = "Dati del dispositivo salvati", Status = 200 });
        }

        /// <summary>
        /// employee/employee {idUser}: the employee that user is.
        /// </summary>
        static async Task<IResult> Employee(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<EmployeeRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            if (body.Value.IdUser == null)
            {
                return Error(400, "idUser mancante.");
            }
            lock (data.SyncRoot)
            {
                var employee = data.EmployeeOfUser(body.Value.IdUser.Value);
                if (employee == null)
                {
                    return Error(404, "Nessun dipendente per l'utente " + body.Value.IdUser.Value + ".");
                }
                return Json(employee);
            }
        }

        /// <summary>
        /// employee/all: every employee, as a list.
        /// </summary>
        static async Task<IResult> AllEmployees(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<Dictionary<string, JsonElement>>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            lock (data.SyncRoot)
            {
                return Json(data.Employees);
            }
        }

        /// <summary>
        /// state/states: the state table, {"states": [...]}, the same for every user: the app asks
        /// for it at launch, before anyone has logged in, so it needs no session.
        /// </summary>
        static async Task<IResult> States(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<Dictionary<string, JsonElement>>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            lock (data.SyncRoot)
            {
                return Json(new StatesResponse { States = data.States });
            }
        }

        /// <summary>
        /// mission/current {idEmployee, dateRangeStart, dateRangeEnd}: the mission computed from
        /// the data (ServerData.GetMission), {"mission": {...}}.
        /// </summary>
        static async Task<IResult> CurrentMission(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<MissionRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            var request = body.Value;
            if (request.IdEmployee == null)
            {
                return Error(400, "idEmployee mancante.");
            }
            lock (data.SyncRoot)
            {
                var mission = data.GetMission(request.IdEmployee.Value, request.DateRangeStart, request.DateRangeEnd);
                if (mission == null)
                {
                    return Error(404, "Dipendente " + request.IdEmployee.Value + " non trovato.");
                }
                return Json(new MissionResponse { Mission = mission });
            }
        }

        /// <summary>
        /// mission/reset: the administrator only (403 for anyone else); the data goes back to the
        /// seed.
        /// </summary>
        static async Task<IResult> ResetMission(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<Dictionary<string, JsonElement>>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            if (!user.IsAdmin)
            {
                return Error(403, "Operazione riservata all'amministratore.");
            }
            return Json(data.Reset());
        }

        /// <summary>
        /// transport-detail-state/insert: one detail takes a new state (and reason).
        /// </summary>
        static async Task<IResult> InsertState(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<StateChangeRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            var check = CheckStateChange(data, body.Value);
            if (check != null)
            {
                return check;
            }
            var record = data.InsertState(body.Value, user);
            if (record == null)
            {
                return Error(404, "Dettaglio " + body.Value.IdTransportDetail + " non trovato.");
            }
            return Json(new StateChangeResponse { Message = "Stato del dettaglio " + record.IdTransportDetail + " aggiornato", Code = 200 });
        }

        /// <summary>
        /// transport-detail-state/insert-all: every listed detail takes the same state.
        /// </summary>
        static async Task<IResult> InsertStates(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<StatesChangeRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            var request = body.Value;
            if (request.IdState == null || request.IdTransportDetails == null || request.IdTransportDetails.Count == 0)
            {
                return Error(400, "idState e idTransportDetails sono obbligatori.");
            }
            lock (data.SyncRoot)
            {
                if (data.FindState(request.IdState) == null || (request.IdSubState != null && data.FindState(request.IdSubState) == null))
                {
                    return Error(404, "Stato non trovato.");
                }
            }
            var records = new List<StateChangeRecord>();
            var unknown = data.InsertStates(request, user, records);
            if (unknown.Count > 0)
            {
                return Error(404, "Dettagli non trovati: " + string.Join(", ", unknown) + ".");
            }
            return Json(new StateChangeResponse { Message = "Stato aggiornato per " + records.Count + " dettagli", Code = 200 });
        }

        /// <summary>
        /// transport-detail-state/remove: the detail's last change is taken back; the detail takes
        /// the state sent.
        /// </summary>
        static async Task<IResult> RemoveState(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<StateChangeRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            var check = CheckStateChange(data, body.Value);
            if (check != null)
            {
                return check;
            }
            var record = data.RemoveState(body.Value, user);
            if (record == null)
            {
                return Error(404, "Dettaglio " + body.Value.IdTransportDetail + " non trovato.");
            }
            return Json(new StateChangeResponse { Message = "Ultimo stato del dettaglio " + record.IdTransportDetail + " annullato", Code = 200 });
        }

        static IResult CheckStateChange(ServerData data, StateChangeRequest request)
        {
            if (request.IdTransportDetail == null || request.IdState == null)
            {
                return Error(400, "idTransportDetail e idState sono obbligatori.");
            }
            lock (data.SyncRoot)
            {
                if (data.FindState(request.IdState) == null || (request.IdSubState != null && data.FindState(request.IdSubState) == null))
                {
                    return Error(404, "Stato non trovato.");
                }
            }
            return null;
        }

        /// <summary>
        /// transport-detail-media/media: multipart (idTransportDetail, note, media_upload[] files:
        /// kept in the media folder) or JSON with a note alone; answers the path of the file kept
        /// (relative to the media folder; empty for a note alone).
        /// </summary>
        static async Task<IResult> SendMedia(HttpContext context, ServerData data, UserRecord user)
        {
            if ((context.Request.ContentType ?? "").StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                IFormCollection form;
                try
                {
                    form = await context.Request.ReadFormAsync();
                }
                catch (Exception e) when (e is InvalidDataException || e is IOException)
                {
                    return Error(400, "Richiesta multipart non leggibile.");
                }
                int id;
                if (!int.TryParse(form["idTransportDetail"].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    return Error(400, "idTransportDetail mancante.");
                }
                if (!DetailExists(data, id))
                {
                    return Error(404, "Dettaglio " + id + " non trovato.");
                }
                var note = form["note"].ToString();
                note = string.IsNullOrEmpty(note) ? null : note;
                var files = form.Files.GetFiles("media_upload[]");
                if (files.Count == 0)
                {
                    if (note == null)
                    {
                        return Error(400, "Nessun file e nessuna nota.");
                    }
                    data.SaveNote(id, note, user);
                    return Json(new MediaResponse { Path = "" });
                }
                MediaRecord saved = null;
                foreach (var file in files)
                {
                    using (var stream = file.OpenReadStream())
                    {
                        saved = data.SaveMedia(id, file.FileName, stream, saved == null ? note : null, user);
                    }
                }
                return Json(new MediaResponse { Path = Path.GetRelativePath(data.MediaFolder, saved.FilePath).Replace('\\', '/') });
            }

            var body = await ReadJson<MediaNoteRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            if (body.Value.IdTransportDetail == null || string.IsNullOrEmpty(body.Value.Note))
            {
                return Error(400, "idTransportDetail e note sono obbligatori.");
            }
            if (!DetailExists(data, body.Value.IdTransportDetail.Value))
            {
                return Error(404, "Dettaglio " + body.Value.IdTransportDetail.Value + " non trovato.");
            }
            data.SaveNote(body.Value.IdTransportDetail.Value, body.Value.Note, user);
            return Json(new MediaResponse { Path = "" });
        }

        static bool DetailExists(ServerData data, int idTransportDetail)
        {
            lock (data.SyncRoot)
            {
                return data.TransportDetails.Any(d => d.IdTransportDetail == idTransportDetail);
            }
        }

        /// <summary>
        /// check/get-list: the truck checks, as a list.
        /// </summary>
        static async Task<IResult> CheckList(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<Dictionary<string, JsonElement>>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            lock (data.SyncRoot)
            {
                return Json(data.Checks);
            }
        }

        /// <summary>
        /// check/add-report: keeps the report (checks ticked on a truck, note, date and time).
        /// </summary>
        static async Task<IResult> AddReport(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<AddReportRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            var request = body.Value;
            if (request.IdTruck == null)
            {
                return Error(400, "idTruck mancante.");
            }
            lock (data.SyncRoot)
            {
                if (!data.Trucks.Any(t => t.IdTruck == request.IdTruck.Value))
                {
                    return Error(404, "Mezzo " + request.IdTruck.Value + " non trovato.");
                }
                var unknown = (request.IdChecks ?? new List<int>()).Where(id => !data.Checks.Any(c => c.IdCheck == id)).ToList();
                if (unknown.Count > 0)
                {
                    return Error(404, "Controlli non trovati: " + string.Join(", ", unknown) + ".");
                }
            }
            var report = data.AddReport(request, user);
            return Json(new MessageStatusResponse { Message = "Report " + report.IdReport + " salvato", Status = 200 });
        }

        /// <summary>
        /// employee-attendance/add-slept-out {idUser, note, date}: keeps the night slept out.
        /// </summary>
        static async Task<IResult> AddSleptOut(HttpContext context, ServerData data, UserRecord user)
        {
            var body = await ReadJson<SleptOutRequest>(context);
            if (body.Error != null)
            {
                return body.Error;
            }
            if (body.Value.Date == null || ServerData.DateToInt(body.Value.Date.Value.ToString(CultureInfo.InvariantCulture)) == null)
            {
                return Error(400, "Data del pernottamento mancante o non valida.");
            }
            var record = data.AddSleptOut(body.Value, user);
            return Json(new MessageStatusResponse { Message = "Pernottamento del " + record.Date + " salvato", Status = 200 });
        }

        #endregion

        #region Version and Visirun

        /// <summary>
        /// The version check: a form with token and app_id; answers the version record of that app
        /// id (401 for a wrong token, 404 for an unknown app id).
        /// </summary>
        static async Task<IResult> Version(HttpContext context, ServerData data)
        {
            if (!context.Request.HasFormContentType)
            {
                return Error(400, "Attesi token e app_id in un form.");
            }
            IFormCollection form;
            try
            {
                form = await context.Request.ReadFormAsync();
            }
            catch (Exception e) when (e is InvalidDataException || e is IOException)
            {
                return Error(400, "Form non leggibile.");
            }
            lock (data.SyncRoot)
            {
                if (form["token"].ToString() != data.VersionToken)
                {
                    return Error(401, "Token non valido.");
                }
                var appId = form["app_id"].ToString();
                var version = data.Versions.FirstOrDefault(v => v.AppId == appId);
                if (version == null)
                {
                    return Error(404, "App " + appId + " sconosciuta.");
                }
                return Json(version);
            }
        }

        /// <summary>
        /// The Visirun SOAP service, getFleetCurrentPosition: the plates and positions of the trucks
        /// that have one, as an XML document sent HTML-encoded inside the SOAP return element (the
        /// form VisirunSoapService decodes and reads).
        /// </summary>
        static async Task<IResult> Visirun(HttpContext context, ServerData data)
        {
            string text;
            using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
            {
                text = await reader.ReadToEndAsync();
            }
            var request = new XmlDocument { XmlResolver = null };
            try
            {
                using (var xml = XmlReader.Create(new StringReader(text), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    request.Load(xml);
                }
            }
            catch (XmlException)
            {
                return Results.Text(SoapFault("SOAP-ENV:Client", "Richiesta SOAP non leggibile"), "text/xml; charset=utf-8", Encoding.UTF8, 400);
            }
            if (request.SelectSingleNode("//*[local-name()='getFleetCurrentPosition']") == null)
            {
                return Results.Text(SoapFault("SOAP-ENV:Client", "Operazione sconosciuta"), "text/xml; charset=utf-8", Encoding.UTF8, 500);
            }

            var positions = new StringBuilder();
            using (var writer = XmlWriter.Create(positions, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("CurrentPositionResponse");
                lock (data.SyncRoot)
                {
                    foreach (var truck in data.Trucks.Where(t => t.Latitude != null && t.Longitude != null))
                    {
                        writer.WriteStartElement("CurrentPositionResponseElement");
                        writer.WriteElementString("vehiclePlate", truck.Plate);
                        writer.WriteElementString("lat", truck.Latitude.Value.ToString("0.######", CultureInfo.InvariantCulture));
                        writer.WriteElementString("lon", truck.Longitude.Value.ToString("0.######", CultureInfo.InvariantCulture));
                        writer.WriteElementString("date", truck.Date?.ToString(CultureInfo.InvariantCulture) ?? "");
                        writer.WriteElementString("time", truck.Time?.ToString("000000", CultureInfo.InvariantCulture) ?? "");
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            var document = "<?xml version=\"1.0\"?>\n" + positions;

            var envelope = new StringBuilder();
            envelope.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            using (var writer = XmlWriter.Create(envelope, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("SOAP-ENV", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteAttributeString("xmlns", "ns1", null, "urn:Tracking");
                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteStartElement("SOAP-ENV", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement("ns1", "getFleetCurrentPositionResponse", "urn:Tracking");
                writer.WriteStartElement("return");
                writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "xsd:string");
                // The document goes in as text, so its markup is sent encoded (&lt; ...).
                writer.WriteString(document);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return Results.Text(envelope.ToString(), "text/xml; charset=utf-8", Encoding.UTF8, 200);
        }

        static string SoapFault(string code, string message)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                   "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body><SOAP-ENV:Fault>" +
                   "<faultcode>" + code + "</faultcode><faultstring>" + System.Security.SecurityElement.Escape(message) + "</faultstring>" +
                   "</SOAP-ENV:Fault></SOAP-ENV:Body></SOAP-ENV:Envelope>";
        }

        #endregion

        #region Bodies and answers

        /// <summary>
        /// A body read as JSON: Value, or Error (400) when it is not JSON of that shape. An empty
        /// body reads as an empty object; the literal null is refused.
        /// </summary>
        struct Body<T>
        {
            public T Value;
            public IResult Error;
        }

        static async Task<Body<T>> ReadJson<T>(HttpContext context) where T : new()
        {
            string text;
            using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
            {
                text = await reader.ReadToEndAsync();
            }
            if (string.IsNullOrWhiteSpace(text))
            {
                return new Body<T> { Value = new T() };
            }
            try
            {
                var value = JsonSerializer.Deserialize<T>(text, ServerData.ReadOptions);
                if (value == null)
                {
                    return new Body<T> { Error = Error(400, "Corpo della richiesta vuoto.") };
                }
                return new Body<T> { Value = value };
            }
            catch (JsonException e)
            {
                return new Body<T> { Error = Error(400, "Corpo della richiesta non valido: " + e.Message) };
            }
        }

        /// <summary>
        /// The value as JSON, serialized at once (so under the caller's lock).
        /// </summary>
        static IResult Json(object value, int status = 200)
        {
            var text = JsonSerializer.Serialize(value, value.GetType(), ServerData.WriteOptions);
            return Results.Text(text, "application/json; charset=UTF-8", Encoding.UTF8, status);
        }

        /// <summary>
        /// An error answer: {"name", "message", "code", "status"}.
        /// </summary>
        static IResult Error(int status, string message)
        {
            var names = new Dictionary<int, string>
            {
                { 400, "Bad Request" },
                { 401, "Unauthorized" },
                { 403, "Forbidden" },
                { 404, "Not Found" }
            };
            return Json(new Dictionary<string, object>
            {
                { "name", names.TryGetValue(status, out var name) ? name : "Error" },
                { "message", message },
                { "code", 0 },
                { "status", status }
            }, status);
        }

        #endregion
    }
}
