/*
 * Fetches the application parameters from the remote service and hands them back inside an
 * Outcome. GetParameters builds the endpoint URL, prepares and sends the request through the
 * Client held in _client, then either deserializes a 200 response into a ParameterModelContainer
 * or turns the failure into a ParameterException carried by the Outcome.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace meltetix
{
    public class ParameterRemote : IParameterDataService
    {
        private static readonly string source = "PARAMETER REMOTE";
        /// <summary>
        /// Parameters endpoint path.
        /// </summary>
        private static readonly string parameterResource = ClientConstants.Parameter.Resource.ResourcePath;

        private static readonly int parameterSuccessCode = 200;

        /// <summary>
        /// Define the client to be used by the instance.
        /// </summary>
        private Client _client;

        public ParameterRemote(Client client)
        {
            _client = client;
        }

		/// <summary>
        /// Retrieves the parameters from the remote service.
        /// </summary>
		/// <returns>The outcome.</returns>
        public async Task<Outcome<ParameterModelContainer, ParameterException>> GetParameters()
        {
            try
            {
                var requestMethod = HttpMethod.Post;
                // The path is "/api/web" + "/v1" + "/parameters" + "/get-parameters", giving
                // "/api/web/v1/parameters/get-parameters" before ParseUrl receives it.
                var requestUrl = Client.ParseUrl(parameterResource + "/get-parameters");

                // No header dictionary is passed; the cast gives the null argument a type, so the
                // call binds to the overload that takes headers.
                _client.PrepareRequest(requestMethod, requestUrl, (Dictionary<string, string>)null);

                var response = await _client.SendRequest();
                // Both checks below must pass, so only 200 counts: a 204 is a success status but
                // skips the branch and is thrown as a RemoteException carrying the reason phrase.
                var statusCode = (int)response.StatusCode;

                //the call is succeded
                if (response.IsSuccessStatusCode && statusCode == parameterSuccessCode)
                {
                    return new Outcome<ParameterModelContainer, ParameterException>
                    (
                        JsonConvert.DeserializeObject<ParameterModelContainer>(await response.Content.ReadAsStringAsync())
                    );
                }

                //all things gone wrong
                throw new RemoteException(statusCode, response.ReasonPhrase);
            }
            catch (HttpRequestException) //internet exception
            {
                // Connection failures get the fixed no-internet message, prefixed by the "Ops! "
                // title.
                var internetException = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);

                return new Outcome<ParameterModelContainer, ParameterException>
                (
                    new ParameterException(GenericExceptionErrors.DeviceInternetConnectionErrorTitle + internetException.Message, internetException)
                );
            }
            catch (RemoteException exception) //remote error management
            {
                // Receives the RemoteException thrown above for non-200 responses; this clause
                // must stay before the general Exception clause, which would otherwise absorb it.
                return new Outcome<ParameterModelContainer, ParameterException>
                (
                    ParameterException.FromRemoteException(exception)
                );
            }
            catch (NullReferenceException Nexception) // null data retrieving error management
            {
                return new Outcome<ParameterModelContainer, ParameterException>
                (
                    new ParameterException(ParameterException.Types.invalidData, Nexception.Message)
                );
            }
            catch (JsonException Jexception) // JSON parsing error management
            {
                // Malformed response bodies are reported as invalid data, like null-reference
                // failures.
                return new Outcome<ParameterModelContainer, ParameterException>
                (
                    new ParameterException(ParameterException.Types.invalidData, Jexception.Message)
                );
            }
            catch (Exception exception) //generic error managemnet when other exception are not catched
            {
                return new Outcome<ParameterModelContainer, ParameterException>
                (
                    new ParameterException(ParameterException.Types.generic, exception.Message)
                );
            }
        }
    }
}
