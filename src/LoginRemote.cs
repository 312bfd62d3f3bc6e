using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// Basic remote login service adapter adapter.
    /// </summary>
    public class LoginRemote : ILoginDataService
    {
        /// <summary>
        /// This tag is not read anywhere in this class.
        /// </summary>
        private static readonly string source = "LOGIN REMOTE";
        /// <summary>
        /// Login endpoint path.
        /// </summary>
        private static readonly string loginResource = ClientConstants.Login.Resource.ResourcePath;
        /// <summary>
        /// Login endpoint auth Header key param.
        /// </summary>
        private static readonly string loginAuthHeaderKey = ClientConstants.Login.HeaderKey.Authorization;
        /// <summary>
        /// Login endpoint auth Header prefix.
        /// </summary>
        private static readonly string loginAuthHeaderPrefix = ClientConstants.Login.HeaderKey.AuthorizationPrefix;

        /// <summary>
        /// Success needs both IsSuccessStatusCode and exact equality with 200, so a 201 or 204
        /// reply is thrown as a RemoteException.
        /// </summary>
        private static readonly int loginSuccessCode = 200;
        /// <summary>
        /// Only this status becomes an invalid user error. Every other failure code goes through
        /// FromRemoteException.
        /// </summary>
        private static readonly int loginUnauthorized = 401;

        /// <summary>
        /// Define the client to be used by the instance.
        /// </summary>
        private Client _client;

        public LoginRemote(Client client)
        {
            _client = client;
        }

        /// <summary>
        /// Implementation of the login service.
        /// </summary>
        /// <returns>The outcome.</returns>
        /// <param name="loginVm">Login data.</param>
        public async Task<Outcome<LoginModelResponse, LoginException>> DoLogin(LoginViewModel loginVm)
        {
            try
            {
                var requestMethod = HttpMethod.Post;
                // The action "/login" is appended to the resource path, so the request goes to
                // "/api/web/v1/login/login" under the server chosen by ParseUrl.
                var requestUrl = Client.ParseUrl(loginResource + "/login");

                // The header value is Base64 of "username:password". For example, "a" and "b" give
                // "YTpi". The text is encoded as UTF-8, so accented letters reach the server as
                // typed. A null loginVm throws a NullReferenceException here, which is
                // reported as invalid data.
                string apiUserEncoding = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(loginVm.Username + ":" + loginVm.Password));
                var headers = new Dictionary<string, string>()
                {
                    { loginAuthHeaderKey, loginAuthHeaderPrefix + apiUserEncoding }
                };

                // Because loginVm was already dereferenced above, the null check here never
                // changes the result.
                var loginRequest = loginVm?.GenerateLoginRequest();

                // The client keeps the prepared request as state, so PrepareRequest and
                // SendRequest must run in this order and must not overlap with another call on the
                // same client.
                _client.PrepareRequest(requestMethod, requestUrl, headers, loginRequest);

                var response = await _client.SendRequest();
                var statusCode = (int)response.StatusCode;

                //the call is succeded
                if (response.IsSuccessStatusCode && statusCode == loginSuccessCode)
                {
                    return new Outcome<LoginModelResponse, LoginException>
                    (
                        JsonConvert.DeserializeObject<LoginModelResponse>(await response.Content.ReadAsStringAsync())
                    );
                }

                //all things gone wrong
                var content = await response.Content.ReadAsStringAsync();
                // The response body becomes the error message, so the server's own text reaches
                // the invalid user error.
                throw new RemoteException(statusCode, content);
            }
            catch (HttpRequestException) //internet exception
            {
                // Any HttpRequestException, including DNS or TLS failure, is reported as no
                // internet.
                var internetException = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);

                return new Outcome<LoginModelResponse, LoginException>
                (
                    new LoginException(LoginException.Types.nointernet, GenericExceptionErrors.DeviceInternetConnectionErrorTitle + internetException.Message, internetException)
                );
            }
            catch (RemoteException Rexception) //remote error management
            {
                LoginException loginException;
                // The RemoteException thrown above is caught here, within the same method, and
                // turned into an outcome rather than propagated.
                if(Rexception.StatusCode == loginUnauthorized)
                {
                    loginException = new LoginException(LoginException.Types.invalidUser, Rexception.Message);

                }
                else
                {
                    // Every non-401 remote status is converted with FromRemoteException.
                    loginException = LoginException.FromRemoteException(Rexception);
                }

                return new Outcome<LoginModelResponse, LoginException>
                (
                    loginException
                );
            }
            catch (NullReferenceException Nexception) // null data retrieving error management
            {
                // A null reference anywhere in the try, including a null body, is reported as
                // invalid data.
                return new Outcome<LoginModelResponse, LoginException>
                (
                    new LoginException(LoginException.Types.invalidData, Nexception.Message)
                );
            }
            catch (JsonException Jexception) // JSON parsing error management
            {
                // A JSON body that does not fit LoginModelResponse ends up here. A body that is
                // empty or the literal null yields a null model without throwing.
                return new Outcome<LoginModelResponse, LoginException>
                (
                    new LoginException(LoginException.Types.invalidData, Jexception.Message)
                );
            }
            catch (Exception exception) //generic error managemnet when other exception are not catched
            {
                // Anything else, including a cancelled task, becomes a generic error, so this
                // method only throws if building the outcome itself fails.
                return new Outcome<LoginModelResponse, LoginException>
                (
                    new LoginException(LoginException.Types.generic, exception.Message)
                );
            }
        }
    }
}
