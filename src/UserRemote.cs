/*
 * Implements IUserDataService over HTTP for the user, employee, check and employee-attendance
 * server areas. Each method builds a path from an area's ClientConstants resource plus a segment.
 * It adds an authorization header made of that area's prefix and
 * SessionManager.Instance.AccessToken, hands a parameter dictionary or a body model to
 * Client.PrepareRequest, then awaits Client.SendRequest. Only a successful status equal to 200 is
 * deserialized with Newtonsoft.Json. Any other status throws a RemoteException carrying the
 * response body, which the method's own catch blocks turn into the error side of the Outcome. The
 * first four methods map failures through separate typed catches, and the last three hand every
 * exception to ReturnDataException.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace meltetix
{
    public class UserRemote : IUserDataService
    {
        #region Constants
        private readonly static string source = "USER REMOTE";

        /// <summary>
        /// Base paths per server area. Each method appends its own segment, for example the user
        /// area plus "/user" or "/device-info".
        /// </summary>
        private readonly static string userResource = ClientConstants.User.Resource.ResourcePath;
        private readonly static string employeeResource = ClientConstants.Employee.Resource.ResourcePath;
        private readonly static string checkResource = ClientConstants.Check.Resource.ResourcePath;
        private readonly static string employeeAttendanceResource = ClientConstants.EmployeeAttendance.Resource.ResourcePath;

        /// <summary>
        /// Header names and value prefixes per area. The value sent is the prefix followed directly
        /// by the access token, with no separator added in this class.
        /// </summary>
        private readonly static string userAuthHeaderKey = ClientConstants.User.HeaderKey.Authorization;
        private readonly static string userAuthHeaderPrefix = ClientConstants.User.HeaderKey.AuthorizationPrefix;

        private readonly static string employeeAuthHeaderKey = ClientConstants.Employee.HeaderKey.Authorization;
        private readonly static string employeeAuthHeaderPrefix = ClientConstants.Employee.HeaderKey.AuthorizationPrefix;

        private readonly static string checkAuthHeaderKey = ClientConstants.Check.HeaderKey.Authorization;
        private readonly static string checkAuthHeaderPrefix = ClientConstants.Check.HeaderKey.AuthorizationPrefix;

        private readonly static string employeeAttendanceAuthHeaderKey = ClientConstants.EmployeeAttendance.HeaderKey.Authorization;
        private readonly static string employeeAttendanceAuthHeaderPrefix = ClientConstants.EmployeeAttendance.HeaderKey.AuthorizationPrefix;

        /// <summary>
        /// Each success check demands exactly this status, so another 2xx code such as 201 or 204
        /// goes down the error branch.
        /// </summary>
        private readonly static int userSuccessCode = 200;
        private readonly static int employeeSuccessCode = 200;
        private readonly static int checkSuccessCode = 200;
        private readonly static int employeeAttendanceSuccessCode = 200;
        #endregion


        /*Variables*/
        private Client _client;

        /// <summary>
        /// Keeps the given Client. Every method prepares and sends on this one instance.
        /// </summary>
        public UserRemote(Client client)
        {
            _client = client;
        }


        /// <summary>
        /// Fetches a user's data by id as a LoginModelResponse. userId goes in the integer
        /// parameter dictionary, and failures are reported as LoginException values.
        /// </summary>
        public async Task<Outcome<LoginModelResponse, LoginException>> DoGetUserData(int userId)
        {
            try
            {
                // Every call in this class uses POST, including the ones that only read data.
                var getUserHttpMethod = HttpMethod.Post;
                var getUserResourcePath = Client.ParseUrl(userResource + "/user");

                var getUserHttpHeaders = new Dictionary<String, String>();
                // The token is read at call time, so the header carries whatever SessionManager
                // holds at that moment.
                getUserHttpHeaders.Add(userAuthHeaderKey, userAuthHeaderPrefix + SessionManager.Instance.AccessToken);

                var getUserHttpQueryParams = new Dictionary<String, Int32>();
                getUserHttpQueryParams.Add("userId", userId);
                // SendRequest takes no arguments and sends what PrepareRequest set on the client,
                // so the two calls must stay paired and in this order.
                _client.PrepareRequest(getUserHttpMethod, getUserResourcePath, getUserHttpHeaders, getUserHttpQueryParams);

                var httpResponseMessage = await _client.SendRequest();
                // Casting the status enum gives the numeric code used both in the 200 check and in
                // the RemoteException.
                var statusCode = (int)httpResponseMessage.StatusCode;

                // Example: 204 No Content passes IsSuccessStatusCode but fails the 200 test, so it
                // lands in the else branch and becomes an error.
                if (httpResponseMessage.IsSuccessStatusCode && statusCode == userSuccessCode)
                {
                    var userContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    var userResponse = JsonConvert.DeserializeObject<LoginModelResponse>(userContent);
                    return new Outcome<LoginModelResponse, LoginException>(userResponse);
                }
                else
                {
                    var errorMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    // Thrown inside the try, so the RemoteException catch below converts it. The
                    // body read just above becomes its message.
                    throw new RemoteException(statusCode, errorMessage);
                }
            }
            catch (HttpRequestException)
            {
                // HttpRequestException means the request did not complete, for example with no
                // network. The caught exception is discarded, and the error text is the title
                // joined to the message of a new InternetConnectionException, which is kept as the
                // inner exception.
                InternetConnectionException internetException = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<LoginModelResponse, LoginException>(new LoginException(LoginException.Types.nointernet,
                                                                               GenericExceptionErrors.DeviceInternetConnectionErrorTitle + internetException.Message, internetException));
            }
            catch (RemoteException ex)
            {
                // Status failures, including the non-200 case thrown above, are mapped by
                // LoginException.FromRemoteException.
                return new Outcome<LoginModelResponse, LoginException>(LoginException.FromRemoteException(ex));
            }
            catch (NullReferenceException ex)
            {
                // A null reference anywhere in the try, such as a missing session instance, is
                // reported as invalidData with the runtime's message.
                return new Outcome<LoginModelResponse, LoginException>(new LoginException(LoginException.Types.invalidData, ex.Message));
            }
            catch (JsonException ex)
            {
                // Malformed JSON, or JSON that does not fit LoginModelResponse, is also reported
                // as invalidData.
                return new Outcome<LoginModelResponse, LoginException>(new LoginException(LoginException.Types.invalidData, ex.Message));
            }
            catch (Exception ex)
            {
                // Anything else becomes a generic error that keeps only the message.
                return new Outcome<LoginModelResponse, LoginException>(new LoginException(LoginException.Types.generic, ex.Message));
            }
        }

        /// <summary>
        /// Fetches the logged-in employee from the employee area as an EmployeeModel. Failures are
        /// mapped to EmployeeException with the same order of catches as DoGetUserData.
        /// </summary>
        public async Task<Outcome<EmployeeModel, EmployeeException>> DoGetEmployeeData()
        {
            try
            {
                var getUserHttpMethod = HttpMethod.Post;
                var getUserResourcePath = Client.ParseUrl(employeeResource + "/employee");

                var getUserHttpHeaders = new Dictionary<String, String>();
                // The employee area has its own header key and prefix, separate from the user
                // area's.
                getUserHttpHeaders.Add(employeeAuthHeaderKey, employeeAuthHeaderPrefix + SessionManager.Instance.AccessToken);

                var getUserHttpQueryParams = new Dictionary<String, Int32>();
                // Needs a logged-in session: if UserData is null, this line throws
                // NullReferenceException, which the catch below reports as invalidData.
                getUserHttpQueryParams.Add("idUser", SessionManager.Instance.UserData.IdUser);
                _client.PrepareRequest(getUserHttpMethod, getUserResourcePath, getUserHttpHeaders, getUserHttpQueryParams);

                var httpResponseMessage = await _client.SendRequest();
                var statusCode = (int)httpResponseMessage.StatusCode;

                // Same exact-200 rule as the other methods, using the employee area's code.
                if (httpResponseMessage.IsSuccessStatusCode && statusCode == employeeSuccessCode)
                {
                    var userContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    var userResponse = JsonConvert.DeserializeObject<EmployeeModel>(userContent);
                    return new Outcome<EmployeeModel, EmployeeException>(userResponse);
                }
                else
                {
                    var errorMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    // The body text becomes the message, and the RemoteException catch below
                    // converts it to EmployeeException.
                    throw new RemoteException(statusCode, errorMessage);
                }
            }
            catch (HttpRequestException)
            {
                // No-network failures become an EmployeeException of type nointernet built from
                // the generic title and message.
                InternetConnectionException internetException = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<EmployeeModel, EmployeeException>(new EmployeeException(EmployeeException.Types.nointernet,
                                                                               GenericExceptionErrors.DeviceInternetConnectionErrorTitle + internetException.Message, internetException));
            }
            catch (RemoteException ex)
            {
                // EmployeeException.FromRemoteException maps the status code and body carried by
                // the RemoteException.
                return new Outcome<EmployeeModel, EmployeeException>(EmployeeException.FromRemoteException(ex));
            }
            catch (NullReferenceException ex)
            {
                return new Outcome<EmployeeModel, EmployeeException>(new EmployeeException(EmployeeException.Types.invalidData, ex.Message));
            }
            catch (JsonException ex)
            {
                return new Outcome<EmployeeModel, EmployeeException>(new EmployeeException(EmployeeException.Types.invalidData, ex.Message));
            }
            catch (Exception ex)
            {
                return new Outcome<EmployeeModel, EmployeeException>(new EmployeeException(EmployeeException.Types.generic, ex.Message));
            }
        }

        /// <summary>
        /// Lists every employee from the employee area's "/all" segment as a
        /// List&lt;EmployeeModel&gt;.
        /// </summary>
        public async Task<Outcome<List<EmployeeModel>, EmployeeException>> DoGetAllEmployeeData()
        {
            try
            {
                var getUserHttpMethod = HttpMethod.Post;
                var getUserResourcePath = Client.ParseUrl(employeeResource + "/all");

                var getUserHttpHeaders = new Dictionary<String, String>();
                getUserHttpHeaders.Add(employeeAuthHeaderKey, employeeAuthHeaderPrefix + SessionManager.Instance.AccessToken);

                var getUserHttpQueryParams = new Dictionary<String, Int32>();
                // An empty dictionary is passed rather than null, so this call has the same shape
                // as the calls that carry an id.
                _client.PrepareRequest(getUserHttpMethod, getUserResourcePath, getUserHttpHeaders, getUserHttpQueryParams);

                var httpResponseMessage = await _client.SendRequest();
                var statusCode = (int)httpResponseMessage.StatusCode;

                if (httpResponseMessage.IsSuccessStatusCode && statusCode == employeeSuccessCode)
                {
                    var userContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    // A JSON array gives a list, and an empty array gives an empty list. A body of
                    // JSON null gives a null list inside a successful Outcome.
                    var userResponse = JsonConvert.DeserializeObject<List<EmployeeModel>>(userContent);
                    return new Outcome<List<EmployeeModel>, EmployeeException>(userResponse);
                }
                else
                {
                    var errorMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    throw new RemoteException(statusCode, errorMessage);
                }
            }
            catch (HttpRequestException)
            {
                InternetConnectionException internetException = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                // Failures here follow the same mapping as DoGetEmployeeData, wrapped for the list
                // result type.
                return new Outcome<List<EmployeeModel>, EmployeeException>(new EmployeeException(EmployeeException.Types.nointernet,
                                                                               GenericExceptionErrors.DeviceInternetConnectionErrorTitle + internetException.Message, internetException));
            }
            catch (RemoteException ex)
            {
                return new Outcome<List<EmployeeModel>, EmployeeException>(EmployeeException.FromRemoteException(ex));
            }
            catch (NullReferenceException ex)
            {
                return new Outcome<List<EmployeeModel>, EmployeeException>(new EmployeeException(EmployeeException.Types.invalidData, ex.Message));
            }
            catch (JsonException ex)
            {
                return new Outcome<List<EmployeeModel>, EmployeeException>(new EmployeeException(EmployeeException.Types.invalidData, ex.Message));
            }
            catch (Exception ex)
            {
                return new Outcome<List<EmployeeModel>, EmployeeException>(new EmployeeException(EmployeeException.Types.generic, ex.Message));
            }
        }

        /// <summary>
        /// Posts the device data to the user area's "/device-info" segment and returns the server's
        /// DeviceDataUpdateResponse. Errors are typed as EmployeeException even though the path
        /// belongs to the user area.
        /// </summary>
        public async Task<Outcome<DeviceDataUpdateResponse, EmployeeException>> UpdateUserDeviceData(DeviceDataModel model)
        {
            try
            {
                var getUserHttpMethod = HttpMethod.Post;
                var getUserResourcePath = Client.ParseUrl(userResource + "/device-info");

                var getUserHttpHeaders = new Dictionary<String, String>();
                // Uses the user area's header key and prefix, matching the user resource path
                // above.
                getUserHttpHeaders.Add(userAuthHeaderKey, userAuthHeaderPrefix + SessionManager.Instance.AccessToken);
                var requestModel = model;

                // The model itself goes where the other calls pass a parameter dictionary, and
                // Client.PrepareRequest decides how it is sent.
                _client.PrepareRequest(getUserHttpMethod, getUserResourcePath, getUserHttpHeaders, requestModel);

                var httpResponseMessage = await _client.SendRequest();
                var statusCode = (int)httpResponseMessage.StatusCode;

                if (httpResponseMessage.IsSuccessStatusCode && statusCode == userSuccessCode)
                {
                    var userContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    var userResponse = JsonConvert.DeserializeObject<DeviceDataUpdateResponse>(userContent);
                    return new Outcome<DeviceDataUpdateResponse, EmployeeException>(userResponse);
                }
                else
                {
                    var errorMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    // Non-200 replies are routed through RemoteException to
                    // EmployeeException.FromRemoteException, as in the employee reads.
                    throw new RemoteException(statusCode, errorMessage);
                }
            }
            catch (HttpRequestException)
            {
                InternetConnectionException internetException = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<DeviceDataUpdateResponse, EmployeeException>(new EmployeeException(EmployeeException.Types.nointernet,
                                                                               GenericExceptionErrors.DeviceInternetConnectionErrorTitle + internetException.Message, internetException));
            }
            catch (RemoteException ex)
            {
                return new Outcome<DeviceDataUpdateResponse, EmployeeException>(EmployeeException.FromRemoteException(ex));
            }
            catch (NullReferenceException ex)
            {
                return new Outcome<DeviceDataUpdateResponse, EmployeeException>(new EmployeeException(EmployeeException.Types.invalidData, ex.Message));
            }
            catch (JsonException ex)
            {
                return new Outcome<DeviceDataUpdateResponse, EmployeeException>(new EmployeeException(EmployeeException.Types.invalidData, ex.Message));
            }
            catch (Exception ex)
            {
                return new Outcome<DeviceDataUpdateResponse, EmployeeException>(new EmployeeException(EmployeeException.Types.generic, ex.Message));
            }
        }

        /// <summary>
        /// Loads the list of CheckModel items from the check area's "/get-list" segment, sending an
        /// empty parameter dictionary.
        /// </summary>
        public async Task<Outcome<List<CheckModel>, DataException>> DoGetCheckList()
        {
            try
            {
                var getUserHttpMethod = HttpMethod.Post;
                var getUserResourcePath = Client.ParseUrl(checkResource + "/get-list");

                var getUserHttpHeaders = new Dictionary<String, String>();
                // The check area's own header key and prefix are used here and in DoAddReport.
                getUserHttpHeaders.Add(checkAuthHeaderKey, checkAuthHeaderPrefix + SessionManager.Instance.AccessToken);

                var getUserHttpQueryParams = new Dictionary<String, Int32>();
                _client.PrepareRequest(getUserHttpMethod, getUserResourcePath, getUserHttpHeaders, getUserHttpQueryParams);

                var httpResponseMessage = await _client.SendRequest();
                var statusCode = (int)httpResponseMessage.StatusCode;

                if (httpResponseMessage.IsSuccessStatusCode && statusCode == employeeSuccessCode)
                {
                    var userContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    // The body must be a JSON array of checks. An empty array yields an empty
                    // list.
                    var userResponse = JsonConvert.DeserializeObject<List<CheckModel>>(userContent);
                    return new Outcome<List<CheckModel>, DataException>(userResponse);
                }
                else
                {
                    var errorMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    // The reply body becomes the message of the RemoteException caught just below.
                    throw new RemoteException(statusCode, errorMessage);
                }
            }
            catch (Exception ex)
            {
                // A single catch covers every case, including the RemoteException thrown above.
                // ReturnDataException<T> turns the exception into this method's Outcome with a
                // DataException.
                return ex.ReturnDataException<List<CheckModel>>();
            }
        }

        /// <summary>
        /// Posts an AddReportModelRequest to the check area's "/add-report" segment and returns the
        /// server's AddReportsModelResponse.
        /// </summary>
        public async Task<Outcome<AddReportsModelResponse, DataException>> DoAddReport(AddReportModelRequest report)
        {
            try
            {
                var getUserHttpMethod = HttpMethod.Post;
                var getUserResourcePath = Client.ParseUrl(checkResource + "/add-report");

                var getUserHttpHeaders = new Dictionary<String, String>();
                getUserHttpHeaders.Add(checkAuthHeaderKey, checkAuthHeaderPrefix + SessionManager.Instance.AccessToken);
                var requestModel = report;
                // The report object is handed to PrepareRequest as the request model, just as the
                // device data is in UpdateUserDeviceData.
                _client.PrepareRequest(getUserHttpMethod, getUserResourcePath, getUserHttpHeaders, requestModel);

                var httpResponseMessage = await _client.SendRequest();
                var statusCode = (int)httpResponseMessage.StatusCode;

                if (httpResponseMessage.IsSuccessStatusCode && statusCode == employeeSuccessCode)
                {
                    var userContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    var userResponse = JsonConvert.DeserializeObject<AddReportsModelResponse>(userContent);
                    return new Outcome<AddReportsModelResponse, DataException>(userResponse);
                }
                else
                {
                    var errorMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    throw new RemoteException(statusCode, errorMessage);
                }
            }
            catch (Exception ex)
            {
                // As in DoGetCheckList, every exception goes through ReturnDataException, so
                // callers see a DataException whatever failed.
                return ex.ReturnDataException<AddReportsModelResponse>();
            }
        }

        /// <summary>
        /// Records a slept-out entry by posting to the employee-attendance area's "/add-slept-out"
        /// segment.
        /// </summary>
        public async Task<Outcome<SleptOutModelResponse, DataException>> DoAddSleptOut(int dateSleptOut)
        {
            try
            {
                var getUserHttpMethod = HttpMethod.Post;
                var getUserResourcePath = Client.ParseUrl(employeeAttendanceResource + "/add-slept-out");

                var getUserHttpHeaders = new Dictionary<String, String>();
                // The employee-attendance area has its own header key and prefix.
                getUserHttpHeaders.Add(employeeAttendanceAuthHeaderKey, employeeAttendanceAuthHeaderPrefix + SessionManager.Instance.AccessToken);
                // The int is wrapped in a request model so it can be sent as the request body
                // instead of as a parameter.
                var requestModel = new SleptOutModelRequest(dateSleptOut);
                _client.PrepareRequest(getUserHttpMethod, getUserResourcePath, getUserHttpHeaders, requestModel);

                var httpResponseMessage = await _client.SendRequest();
                var statusCode = (int)httpResponseMessage.StatusCode;

                // This check uses the employee-attendance success code, which is likewise exactly
                // 200.
                if (httpResponseMessage.IsSuccessStatusCode && statusCode == employeeAttendanceSuccessCode)
                {
                    var userContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    var userResponse = JsonConvert.DeserializeObject<SleptOutModelResponse>(userContent);
                    return new Outcome<SleptOutModelResponse, DataException>(userResponse);
                }
                else
                {
                    var errorMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    throw new RemoteException(statusCode, errorMessage);
                }
            }
            catch (Exception ex)
            {
                // Network, status, null and JSON failures all end up in the same DataException
                // conversion.
                return ex.ReturnDataException<SleptOutModelResponse>();
            }
        }
    }
}
