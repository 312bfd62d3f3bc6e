/*
 * Wraps each remote endpoint for missions, transports, transport details, their states and their
 * media in an async method that builds a POST request, sends it through the shared Client, and
 * turns the reply into an Outcome that holds either the deserialized model or a typed exception.
 * Every such method reads the access token, and some the employee id, from SessionManager.Instance
 * at call time, so a session has to be in place before they run. A request is first staged with
 * PrepareRequest (or PrepareMediaRequest) and then sent with an argument-less Send call, so the
 * two calls belong together on the same Client. A reply other than 200 is thrown as a
 * RemoteException inside the method and caught a few lines later, so that it and the network, null
 * and JSON failures all leave through one set of catch clauses that return an Outcome rather than
 * throw. GetRoute stands apart: it uses its own HttpClient, returns nothing and lets its
 * exceptions reach the caller.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace meltetix
{
    /// <summary>
    /// Remote implementation of ITransportDataService; every public data method except GetRoute
    /// reports failure as the error side of an Outcome instead of throwing.
    /// </summary>
    public class TransportRemote : ITransportDataService
    {
        static readonly string source = "TRANSPORT REMOTE";

        /// <summary>
        /// Base path of each resource, read once when the type is initialized; each method appends
        /// a suffix such as "/list" or "/insert" before passing it to Client.ParseUrl.
        /// </summary>
        static readonly string transportResource = ClientConstants.Transport.Resource.ResourcePath;
        static readonly string transportDetailResource = ClientConstants.TransportDetail.Resource.ResourcePath;
        static readonly string transportDetailStateResource = ClientConstants.TransportDetailState.Resource.ResourcePath;
        static readonly string transportDetailMediaResource = ClientConstants.TransportDetailMedia.Resource.ResourcePath;
        static readonly string missionResource = ClientConstants.Mission.Resource.ResourcePath;
        static readonly string stateResource = ClientConstants.State.Resource.ResourcePath;

        /// <summary>
        /// Name of the header that carries the access token, one per resource; each method uses the
        /// key of the resource whose path it calls, except GetAllMediaForTransportDetail.
        /// </summary>
        static readonly string transportAuthHeaderKey = ClientConstants.Transport.HeaderKey.Authorization;
        static readonly string transportDetailAuthHeaderKey = ClientConstants.TransportDetail.HeaderKey.Authorization;
        static readonly string transportDetailStateAuthHeaderKey = ClientConstants.TransportDetailState.HeaderKey.Authorization;
        static readonly string transportDetailMediaAuthHeaderKey = ClientConstants.TransportDetailMedia.HeaderKey.Authorization;
        static readonly string missionAuthHeaderKey = ClientConstants.Mission.HeaderKey.Authorization;
        static readonly string stateAuthHeaderKey = ClientConstants.State.HeaderKey.Authorization;

        /// <summary>
        /// Text put in front of the access token to form the header value, so the header value is
        /// prefix + token; an empty token leaves only the prefix.
        /// </summary>
        static readonly string transportAuthHeaderPrefix = ClientConstants.Transport.HeaderKey.AuthorizationPrefix;
        static readonly string transportDetailAuthHeaderPrefix = ClientConstants.TransportDetail.HeaderKey.AuthorizationPrefix;
        static readonly string transportDetailStateAuthHeaderPrefix = ClientConstants.TransportDetailState.HeaderKey.AuthorizationPrefix;
        static readonly string transportDetailMediaAuthHeaderPrefix = ClientConstants.TransportDetailMedia.HeaderKey.AuthorizationPrefix;
        static readonly string missionAuthHeaderPrefix = ClientConstants.Mission.HeaderKey.AuthorizationPrefix;
        static readonly string stateAuthHeaderPrefix = ClientConstants.State.HeaderKey.AuthorizationPrefix;

        /// <summary>
        /// Exact status code taken as success; the check also needs IsSuccessStatusCode, so another
        /// 2xx code such as 201 or 204 fails the equality and is turned into a RemoteException.
        /// </summary>
        static readonly int transportSuccessCode = 200;
        static readonly int transportDetailSuccessCode = 200;
        static readonly int transportDetailStateSuccessCode = 200;
        static readonly int transportDetailMediaSuccessCode = 200;
        static readonly int missionSuccessCode = 200;
        static readonly int stateSuccessCode = 200;

        /// <summary>
        /// Single Client shared by all data methods; each one stages its request on it and then
        /// sends, so the staged request lives in this object between the two calls.
        /// </summary>
        private Client _client;

        /// <summary>
        /// Stores the client as given; a null client makes the first PrepareRequest throw
        /// NullReferenceException, which every data method catches and reports as invalidData.
        /// </summary>
        public TransportRemote(Client client)
        {            
            _client = client;
        }

        /// <summary>
        /// Fetches current mission data. The body always carries idEmployee and carries the date
        /// range only when both bounds are positive; with the defaults of -1 no range is sent.
        /// Example: (100, 200, false) sends idEmployee = the session's id, dateRangeStart = 100,
        /// dateRangeEnd = 200; (0, 200, true) sends only idEmployee = 0.
        /// </summary>
        public async Task<Outcome<MissionModelContainer, MissionException>> GetMissionData(int startRange = -1, int endRange = -1, bool getAllEmployee = false)
        {
            try
            {
                var method = HttpMethod.Post;
                // Client.ParseUrl is static and turns the relative path into the address used by
                // PrepareRequest.
                var url = Client.ParseUrl(missionResource + "/current");
                // The token is read here on every call, so a token refreshed in the session is
                // picked up by the next request without rebuilding this object.
                var headers = new Dictionary<string, string> {
                    { missionAuthHeaderKey, missionAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };

                // The body is a Dictionary<string, int>, so only integer values can be added; the
                // keys become the field names the server receives once PrepareRequest serializes
                // it.
                var body = new Dictionary<string, int>
                {
                };

                // Exactly one idEmployee entry is added on both branches; adding the same key
                // twice would make Dictionary.Add throw ArgumentException, which would land in the
                // generic clause.
                if (!getAllEmployee)
                {
                    // Throws NullReferenceException if the session holds no EmployeeData, which is
                    // reported as invalidData rather than a connection error.
                    body.Add("idEmployee", SessionManager.Instance.EmployeeData.IdEmployee);
                }
                else
                {
                    // With getAllEmployee set, 0 is sent in place of the session's employee id.
                    body.Add("idEmployee", 0);

                }
                // Both bounds must be positive; if only one is, neither is sent, so a half-open
                // range is never requested.
                if (startRange > 0 && endRange > 0)
                {
                    body.Add("dateRangeStart", startRange);
                    body.Add("dateRangeEnd", endRange);
                }
                // Stages method, address, headers and body on the shared client; SendRequest on
                // the next step sends what was staged here.
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                // The enum is cast to its numeric code so it can be compared with the int success
                // code and handed to RemoteException.
                var statusCode = (int)response.StatusCode;
                // Only a status of exactly 200 reaches deserialization; every other reply,
                // including other 2xx codes, drops through to the throw below.
                if (response.IsSuccessStatusCode && statusCode == missionSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    // A body of JSON null yields a null container, which is still wrapped as a
                    // success Outcome, so callers have to allow for a null result.
                    MissionModelContainer result = JsonConvert.DeserializeObject<MissionModelContainer>(json);
                    json.Replace("\\\"", "\"");
                    return new Outcome<MissionModelContainer, MissionException>(result);
                }

                // The error body is read as text and kept with the status code so
                // FromRemoteException can build the message from what the server sent.
                var errorJson = await response.Content.ReadAsStringAsync();
                // Thrown inside the try on purpose: the RemoteException clause below catches it at
                // once, so server errors share the same Outcome path as the other failures.
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                // The HttpRequestException's own message is dropped; the user-facing text comes
                // only from the fixed connection error message, with the new
                // InternetConnectionException attached as the inner exception.
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                // The message is the connection title directly followed by the connection message,
                // with nothing placed between them.
                return new Outcome<MissionModelContainer, MissionException>(new MissionException(MissionException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                // The mapping from status code and error body to a MissionException type is done
                // by FromRemoteException, not here.
                return new Outcome<MissionModelContainer, MissionException>(MissionException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                // Covers a missing session, employee data or client, as well as nulls met while
                // reading the reply, and reports them all as invalidData.
                return new Outcome<MissionModelContainer, MissionException>(new MissionException(MissionException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                // Malformed or mismatched JSON in a 200 reply is reported as invalidData with the
                // serializer's message.
                return new Outcome<MissionModelContainer, MissionException>(new MissionException(MissionException.Types.invalidData, exception.Message));
            }
            catch (TaskCanceledException exception)
            {
                // Only this method and no other in the class has a separate cancellation clause; a
                // TaskCanceledException, which HttpClient also raises on timeout, becomes the
                // canceled type here but the generic type elsewhere.
                return new Outcome<MissionModelContainer, MissionException>(new MissionException(MissionException.Types.canceled, exception.Message));
            }
            catch (Exception exception)
            {
                // Catch-all for anything not matched above; it must stay last, as C# rejects a
                // specific catch placed after a catch of Exception.
                return new Outcome<MissionModelContainer, MissionException>(new MissionException(MissionException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Lists the transport details of the employee in the current session; the result is the
        /// raw list from the reply, and no cancellation clause exists, so a timeout ends in the
        /// generic clause.
        /// </summary>
        public async Task<Outcome<List<TransportDetailModel>, TransportException>> GetTransportDetails()
        {
            try
            {
                var method = HttpMethod.Post;
                // Same "/list" suffix as GetTransport, but on the transport detail resource, so
                // the two calls reach different addresses.
                var url = Client.ParseUrl(transportDetailResource + "/list");
                var headers = new Dictionary<string, string> {
                    { transportDetailAuthHeaderKey, transportDetailAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };

                // The employee id always comes from the session; there is no parameter to list
                // another employee's details.
                var body = new Dictionary<string, int>
               {
                   { "idEmployee", SessionManager.Instance.EmployeeData.IdEmployee }
               };
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode && statusCode == transportDetailSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    // The reply is read as a bare JSON array, not a container object; an object at
                    // the top level throws a JsonException and ends as invalidData.
                    List<TransportDetailModel> result = JsonConvert.DeserializeObject<List<TransportDetailModel>>(json);
                    return new Outcome<List<TransportDetailModel>, TransportException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<List<TransportDetailModel>, TransportException>(new TransportException(TransportException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<List<TransportDetailModel>, TransportException>(TransportException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<List<TransportDetailModel>, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<List<TransportDetailModel>, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<List<TransportDetailModel>, TransportException>(new TransportException(TransportException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// The idTransport parameter is sent in the body.
        /// </summary>
        public async Task<Outcome<TransportModelContainer, TransportException>> GetTransport(int idTransport)
        {
            // Fetches one transport by id from the transport resource's "/list" address, using the
            // transport header key and success code.
            try
            {
                var method = HttpMethod.Post;
                var url = Client.ParseUrl(transportResource + "/list");
                var headers = new Dictionary<string, string> {
                    { transportAuthHeaderKey, transportAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };

                // The id is sent as given; zero or a negative id is not checked here, and what it
                // returns is up to the server.
                var body = new Dictionary<string, int>
                { { "idTransport", idTransport } };
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode && statusCode == transportSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<TransportModelContainer>(json);
                    return new Outcome<TransportModelContainer, TransportException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<TransportModelContainer, TransportException>(new TransportException(TransportException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<TransportModelContainer, TransportException>(TransportException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<TransportModelContainer, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<TransportModelContainer, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<TransportModelContainer, TransportException>(new TransportException(TransportException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Fetches the states of one transport detail within a date window. Unlike GetMissionData,
        /// all three values are always sent, with no positivity check, so a range of (0, 0) reaches
        /// the server as it is.
        /// </summary>
        public async Task<Outcome<TransportDetailStateContainer, TransportException>> GetTransportDetailStates(int idTransportDetail, int dateStart, int dateEnd)
        {
            try
            {
                var method = HttpMethod.Post;
                // The "/states" suffix is added to the transport detail resource, not to the state
                // resource used by GetStates.
                var url = Client.ParseUrl(transportDetailResource + "/states");
                var headers = new Dictionary<string, string> {
                    { transportDetailAuthHeaderKey, transportDetailAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };
                var body = new Dictionary<string, int>
                {
                    { "idTransportDetail", idTransportDetail },
                    { "dateStart", dateStart },
                    { "dateEnd", dateEnd },
                };
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                // This reply is checked against the transport detail success code, although the
                // resource and reply type concern states.
                if (response.IsSuccessStatusCode && statusCode == transportDetailSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<TransportDetailStateContainer>(json);
                    return new Outcome<TransportDetailStateContainer, TransportException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<TransportDetailStateContainer, TransportException>(new TransportException(TransportException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<TransportDetailStateContainer, TransportException>(TransportException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<TransportDetailStateContainer, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<TransportDetailStateContainer, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<TransportDetailStateContainer, TransportException>(new TransportException(TransportException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Fetches the full state list; there are no parameters, and the body dictionary is left
        /// without entries.
        /// </summary>
        public async Task<Outcome<StateModelContainer, StateException>> GetStates()
        {
            try
            {
                var method = HttpMethod.Post;
                var url = Client.ParseUrl(stateResource + "/states");
                var headers = new Dictionary<string, string> {
                    { stateAuthHeaderKey, stateAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };
                // An empty Dictionary<string, int> is still passed as the body, so PrepareRequest
                // always receives an object, even when there is nothing to send.
                var body = new Dictionary<string, int>
               {
               };
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode && statusCode == stateSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<StateModelContainer>(json);
                    return new Outcome<StateModelContainer, StateException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<StateModelContainer, StateException>(new StateException(StateException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<StateModelContainer, StateException>(StateException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<StateModelContainer, StateException>(new StateException(StateException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<StateModelContainer, StateException>(new StateException(StateException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<StateModelContainer, StateException>(new StateException(StateException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Inserts one transport detail state. The model object itself is the body, so the field
        /// names sent are whatever PrepareRequest's serialization produces for
        /// TransportDetailStateUpdateModel.
        /// </summary>
        public async Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> UpdateTransportDetailState(TransportDetailStateUpdateModel model)
        {
            try
            {
                var method = HttpMethod.Post;
                var url = Client.ParseUrl(transportDetailStateResource + "/insert");
                var headers = new Dictionary<string, string> {
                    { transportDetailStateAuthHeaderKey, transportDetailStateAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };
                // PrepareRequest takes this model as well as the Dictionary bodies of the other
                // methods, so its body parameter is not tied to one type.
                var body = model;
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                // Uses the transport detail state success code, shared with the batch insert and
                // remove methods below.
                if (response.IsSuccessStatusCode && statusCode == transportDetailStateSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<TransportDetailStateUpdateResponse>(json);
                    return new Outcome<TransportDetailStateUpdateResponse, TransportException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(TransportException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Batch form of UpdateTransportDetailState: it posts a TransportDetailStatesUpdateModel to
        /// "/insert-all" and expects the same response type as the single insert.
        /// </summary>
        public async Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> UpdateTransportDetailStates(TransportDetailStatesUpdateModel model)
        {
            try
            {
                var method = HttpMethod.Post;
                var url = Client.ParseUrl(transportDetailStateResource + "/insert-all");
                var headers = new Dictionary<string, string> {
                    { transportDetailStateAuthHeaderKey, transportDetailStateAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };
                // The batch model goes out as one body in one request; nothing here splits it into
                // several calls.
                var body = model ;

                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode && statusCode == transportDetailStateSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<TransportDetailStateUpdateResponse>(json);
                    return new Outcome<TransportDetailStateUpdateResponse, TransportException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(TransportException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Removes a transport detail state by posting the model to "/remove"; the reply is parsed
        /// into the same response type as the insert calls.
        /// </summary>
        public async Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> RemoveTransportDetailState(TransportDetailStateRemoveModel model)
        {
            try
            {
                var method = HttpMethod.Post;
                var url = Client.ParseUrl(transportDetailStateResource + "/remove");
                var headers = new Dictionary<string, string> {
                    { transportDetailStateAuthHeaderKey, transportDetailStateAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };
                var body = model;
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode && statusCode == transportDetailStateSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<TransportDetailStateUpdateResponse>(json);
                    return new Outcome<TransportDetailStateUpdateResponse, TransportException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(TransportException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<TransportDetailStateUpdateResponse, TransportException>(new TransportException(TransportException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Uploads a media file or a text note for a transport detail. An existing file at
        /// MediaPath goes through the media request path, whatever the note holds; with no usable
        /// file, a non-empty Note is sent as an ordinary request; with neither, invalidData is
        /// returned and nothing is sent.
        /// </summary>
        public async Task<Outcome<TransportDetailMediaResponse, TransportException>> SendTransportDetailMedia(TransportDetailMediaUploadModel model)
        {
            try
            {
                var method = HttpMethod.Post;
                var url = Client.ParseUrl(transportDetailMediaResource + "/media");
                var headers = new Dictionary<string, string> {
                    { transportDetailMediaAuthHeaderKey, transportDetailMediaAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };
                var body = model;
                // Left unassigned here; every branch below either assigns it or returns, which
                // satisfies C#'s definite-assignment rule before it is read.
                HttpResponseMessage response;
                // File.Exists returns false for a path that is missing or malformed instead of
                // throwing, so an unusable path is treated the same as an empty one. A null model
                // throws NullReferenceException here, which is reported as invalidData.
                if (string.IsNullOrEmpty(model.MediaPath) || !System.IO.File.Exists(model.MediaPath))
                {
                    // Example: MediaPath "" with Note "done" sends the note alone; a MediaPath to
                    // a missing file with Note "" takes the else branch below.
                    if (!string.IsNullOrEmpty(model.Note))
                    {
                        _client.PrepareRequest(method, url, headers, body);
                        response = await _client.SendRequest();
                    }
                    else
                    {
                        // Returned before any network call, with a type but no message, so callers
                        // see only invalidData for a request that has neither a file nor a note.
                        return new Outcome<TransportDetailMediaResponse, TransportException>(new TransportException(TransportException.Types.invalidData));
                    }
                }
                else
                {
                    // Files are staged with PrepareMediaRequest and sent with
                    // SendLargeContentRequest rather than the ordinary pair; the two calls have to
                    // match, because each Send sends whatever its own Prepare staged.
                    _client.PrepareMediaRequest(method, url, headers, body);
                    response = await _client.SendLargeContentRequest();
                }

                // From here on, both upload paths share one status check and one parse into
                // TransportDetailMediaResponse.
                var statusCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode && statusCode == transportDetailMediaSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<TransportDetailMediaResponse>(json);
                    return new Outcome<TransportDetailMediaResponse, TransportException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<TransportDetailMediaResponse, TransportException>(new TransportException(TransportException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<TransportDetailMediaResponse, TransportException>(TransportException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<TransportDetailMediaResponse, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<TransportDetailMediaResponse, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<TransportDetailMediaResponse, TransportException>(new TransportException(TransportException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Lists all media of one transport detail. The path comes from the media resource, but the
        /// header key, prefix and success code come from the TransportDetail constants, so a change
        /// to the media constants does not reach this call.
        /// </summary>
        public async Task<Outcome<TransportDetailMediaModel, TransportException>> GetAllMediaForTransportDetail(int idTransportDetail)
        {
            try
            {
                var method = HttpMethod.Post;
                var url = Client.ParseUrl(transportDetailMediaResource + "/all-media");
                var headers = new Dictionary<string, string> {
                    { transportDetailAuthHeaderKey, transportDetailAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };
                // Only the detail id is sent; it is not checked here, so zero or a negative id
                // goes to the server as it is.
                var body = new Dictionary<string, int>
               {
                   { "idTransportDetail", idTransportDetail }
               };
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode && statusCode == transportDetailSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<TransportDetailMediaModel>(json);
                    return new Outcome<TransportDetailMediaModel, TransportException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<TransportDetailMediaModel, TransportException>(new TransportException(TransportException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<TransportDetailMediaModel, TransportException>(TransportException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<TransportDetailMediaModel, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<TransportDetailMediaModel, TransportException>(new TransportException(TransportException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<TransportDetailMediaModel, TransportException>(new TransportException(TransportException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Asks the server to reset mission data through the mission resource's "/reset" suffix,
        /// with an empty body; the outcome reports the reset reply or the failure, using the same
        /// mapping as GetMissionData but with no cancellation clause.
        /// </summary>
        public async Task<Outcome<ResetServerMissionDataResponse, MissionException>> ResetServerMissionData()
        {
            try
            {
                var method = HttpMethod.Post;
                var url = Client.ParseUrl(missionResource + "/reset");
                var headers = new Dictionary<string, string> {
                    { missionAuthHeaderKey, missionAuthHeaderPrefix + SessionManager.Instance.AccessToken }
                };
                var body = new Dictionary<string, int>
               {
               };
                _client.PrepareRequest(method, url, headers, body);

                var response = await _client.SendRequest();

                var statusCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode && statusCode == missionSuccessCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<ResetServerMissionDataResponse>(json);
                    return new Outcome<ResetServerMissionDataResponse, MissionException>(result);
                }

                var errorJson = await response.Content.ReadAsStringAsync();
                throw new RemoteException(statusCode, errorJson);
            }
            catch (HttpRequestException)
            {
                var exception = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<ResetServerMissionDataResponse, MissionException>(new MissionException(MissionException.Types.noConnection, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + exception.Message, exception: exception));
            }
            catch (RemoteException exception)
            {
                return new Outcome<ResetServerMissionDataResponse, MissionException>(MissionException.FromRemoteException(exception));
            }
            catch (NullReferenceException exception)
            {
                return new Outcome<ResetServerMissionDataResponse, MissionException>(new MissionException(MissionException.Types.invalidData, exception.Message));
            }
            catch (JsonException exception)
            {
                return new Outcome<ResetServerMissionDataResponse, MissionException>(new MissionException(MissionException.Types.invalidData, exception.Message));
            }
            catch (Exception exception)
            {
                return new Outcome<ResetServerMissionDataResponse, MissionException>(new MissionException(MissionException.Types.generic, exception.Message));
            }
        }

        /// <summary>
        /// Requests driving directions for a fixed list of coordinates from an outside routing
        /// service. It does not use _client, the session or Outcome, has no try, and so lets
        /// failures from SendAsync, such as HttpRequestException, reach the caller.
        /// </summary>
        public async Task GetRoute()
        {
            var url = new Uri("https://api.openrouteservice.org");
            // A new HttpClient is created on every call and disposed when the call ends.
            using var client = new HttpClient();
            // The full address is written into the request, so it does not rely on a base address
            // being set on the HttpClient.
            var request = new HttpRequestMessage(HttpMethod.Post, "https://api.openrouteservice.org/v2/directions/driving-car?");
            request.Headers.Add("Authorization", "YOUR_OPENROUTESERVICE_API_KEY");
            // A fixed JSON body holding eight coordinate pairs, sent as UTF-8 with the
            // application/json media type; no parameter changes it.
            var content = new StringContent("{\"coordinates\":[[8.681495,49.41461],[8.686507,49.41943],[8.687872,49.420318],[8.687872,49.421318],[8.687872,49.422318],[8.687872,49.422318],[8.687872,49.424318],[8.687872,49.425318]]}", Encoding.UTF8, "application/json");
            request.Content = content;
            // ResponseContentRead makes SendAsync finish only once the whole body is buffered. A
            // non-success status does not throw, since EnsureSuccessStatusCode is never called.
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var statusCode = response.StatusCode;
            // The status and body are kept only in locals, so a caller sees nothing but the
            // completed task or an exception.
            var json = await response.Content.ReadAsStringAsync();
        }


    }
}
