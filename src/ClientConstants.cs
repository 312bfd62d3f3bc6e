using System;

using meltetix.Helpers;

namespace meltetix
{
    /// <summary>
    /// Baisc class representing a set of constants.
    /// </summary>
    public class ClientConstants

    {
        /// <summary>
        /// Container of the base request paths.
        /// </summary>
        public struct BaseEndpoint
        {
            /// <summary>
            /// Base api request path.
            /// </summary>

            public static string BaseApi { get => Settings.CustomServerSelected && !string.IsNullOrWhiteSpace(Settings.CustomServerUrl) ? (Settings.CustomServerUrl.StartsWith("http") ? Settings.CustomServerUrl : "http://" + Settings.CustomServerUrl) : (Settings.Ims2ServerSelected ? BaseApiIms2 : BaseApiSystems); }
            /// <summary>
            /// Used as the base address whenever no usable custom server is set and the Ims2 server
            /// is selected. BaseApi reads this value on every access, so a change to the selection
            /// takes effect on the next request.
            /// </summary>
            public static readonly string BaseApiIms2 = "https://ims2.backend.example/ims/_app";
            /// <summary>
            /// Used as the base address when no usable custom server is set and the Ims2 server is
            /// not selected. Unlike the Ims2 address this field is writable, and BaseApi reads it
            /// on every access, so code that assigns it changes the target of later requests.
            /// BaseMediaPath is built from BaseApi on every access too, so it follows the same
            /// changes.
            /// </summary>
            public static string BaseApiSystems = "https://app.backend.example";

            /// <summary>
            /// Constant specifing that request will be sent by using the POST method.
            /// </summary>
            public static readonly string BaseRequestApiPost = "/api/web";

            /// <summary>
            /// Base media items path.
            /// </summary>
            public static string BaseMediaPath => (BaseApi + BaseRequestApiPost);

            /// <summary>
            /// Constant indicating that version 1.0.
            /// </summary>
            public static readonly string v1 = "/v1";

            /// <summary>
            /// Version check api path.
            /// </summary>
            public static string BaseVersionApi => Settings.VersionApiUrl;
        }

        /// <summary>
        /// Container of the configuration of the application. 
        /// </summary>
        public struct Configuration
        {
            /// <summary>
            /// Default zip buffer size
            /// </summary>
            public static readonly long DefaultBufferSize = 40960000;
        }

        /// <summary>
        /// Container of parameter constants.
        /// </summary>
        public struct Parameter
        {
            /// <summary>
            /// Container of the resources used by the Parameter endpoint.
            /// </summary>
            public struct Resource
            { 
                /// <summary>
                /// Parameters endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/parameters";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// Only exact equality with this value counts as success for the parameters
                    /// call, so another 2xx status is treated as an error.
                    /// </summary>
                    public const int Ok = 200;
                    /// <summary>
                    /// Kept for callers that tell a malformed request apart from other failures.
                    /// ParameterRemote does not read these constants and compares against its own
                    /// field.
                    /// </summary>
                    public const int Malformed = 400;
                }
            }
        }

        /// <summary>
        /// Container of the version constants.
        /// </summary>
        public struct Version
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Basic ";
            }

            /// <summary>
            /// Container of the resources used by the version.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Version endpoint path.
                /// </summary>
                public static string ResourcePath => ClientConstants.BaseEndpoint.BaseVersionApi;

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// The version check resource is an absolute address that does not come from
                    /// BaseApi. Selecting a custom or Ims2 server does not change where the version
                    /// check is sent.
                    /// </summary>
                    public const int Ok = 200;
                    /// <summary>
                    /// Meant for separating a malformed request from other failures of the version
                    /// check.
                    /// </summary>
                    public const int Malformed = 400;
                }
            }
        }
        /// <summary>
        /// Container of the login constants.
        /// </summary>
        public struct Login
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Basic ";
            }

            /// <summary>
            /// Container of the resources used by the login endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Login endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/login";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// LoginRemote keeps its own copies of these codes, so changing them here does
                    /// not change how login responses are handled.
                    /// </summary>
                    public const int Ok = 200;
                    /// <summary>
                    /// A malformed login request is not mapped to a dedicated type. It falls
                    /// through to LoginException.FromRemoteException.
                    /// </summary>
                    public const int Malformed = 400;
                    /// <summary>
                    /// This is the status that LoginRemote maps to an invalid user error. Every
                    /// other failure code takes the generic remote path.
                    /// </summary>
                    public const int Unauthorized = 401;
                }
            }
        }

        /// <summary>
        /// Container of the user constants.
        /// </summary>
        public struct User
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the user endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// User endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/user";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// All endpoints below share the "/api/web" + "/v1" prefix. The User path, for
                    /// example, becomes "/api/web/v1/user" before the base address is added.
                    /// </summary>
                    public const int Ok = 200;
                    /// <summary>
                    /// A malformed user request should be told apart from authentication failures
                    /// by callers, which this struct does not list.
                    /// </summary>
                    public const int Malformed = 400;
                }
            }
        }
             /// <summary>
        /// Container of the employee constants.
        /// </summary>
        public struct Employee
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the employee endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Employee endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/employee";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// Same prefix rule: the path resolves to "/api/web/v1/employee".
                    /// </summary>
                    public const int Ok = 200;
                    /// <summary>
                    /// This code signals a rejected employee request body or query.
                    /// </summary>
                    public const int Malformed = 400;
                }
            }
        }
        /// <summary>
        /// Container of the mission constants.
        /// </summary>
        public struct Mission
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the mission endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Mission endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/mission";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// The mission path resolves to "/api/web/v1/mission".
                    /// </summary>
                    public const int Ok = 200;
                    /// <summary>
                    /// This code signals a rejected mission request.
                    /// </summary>
                    public const int Malformed = 400;
                }
            }
        }

        /// <summary>
        /// Container of the transports constants.
        /// </summary>
        public struct Transport
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the transport endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Transport endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/transport";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// Transport endpoints also define 401, so callers can recognise an expired or
                    /// missing bearer token as separate from a malformed request.
                    /// </summary>
                    public const int Ok = 200;
                    /// <summary>
                    /// This code signals a rejected transport request.
                    /// </summary>
                    public const int Malformed = 400;
                    /// <summary>
                    /// A 401 here comes from a bearer token, unlike the 401 for login, which comes
                    /// from basic credentials.
                    /// </summary>
                    public const int Unauthorized = 401;
                }
            }
        }

        /// <summary>
        /// Container of the transports details constants.
        /// </summary>
        public struct TransportDetail
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the transport detail endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Transport detail endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/transport-detail";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// The path resolves to "/api/web/v1/transport-detail". The hyphen is part of
                    /// the server route.
                    /// </summary>
                    public const int Ok = 200;
                    public const int Malformed = 400;
                    /// <summary>
                    /// A missing or expired bearer token on transport detail calls is reported with
                    /// this code.
                    /// </summary>
                    public const int Unauthorized = 401;
                }
            }
        }

        /// <summary>
        /// Container of the transports details states constants.
        /// </summary>
        public struct TransportDetailState
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the transport detail state endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Transport detail state endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/transport-detail-state";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// The path resolves to "/api/web/v1/transport-detail-state".
                    /// </summary>
                    public const int Ok = 200;
                    public const int Malformed = 400;
                    /// <summary>
                    /// A missing or expired bearer token on state updates is reported with this
                    /// code.
                    /// </summary>
                    public const int Unauthorized = 401;
                }
            }
        }
        /// <summary>
        /// Container of the transports details media files constants.
        /// </summary>
        public struct TransportDetailMedia
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the transport detail media endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Transport detail media endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/transport-detail-media";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// The path resolves to "/api/web/v1/transport-detail-media". It is unrelated
                    /// to BaseMediaPath, which carries no "/v1" segment.
                    /// </summary>
                    public const int Ok = 200;
                    public const int Malformed = 400;
                    /// <summary>
                    /// A missing or expired bearer token on media calls is reported with this code.
                    /// </summary>
                    public const int Unauthorized = 401;
                }
            }
        }
        /// <summary>
        /// Container of the states constants.
        /// </summary>
        public struct State
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the state endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// State endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/state";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// The path resolves to "/api/web/v1/state".
                    /// </summary>
                    public const int Ok = 200;
                    public const int Malformed = 400;
                    /// <summary>
                    /// A missing or expired bearer token on state calls is reported with this code.
                    /// </summary>
                    public const int Unauthorized = 401;
                }
            }
        }
        /// <summary>
        /// Container of the chacks constants.
        /// </summary>
        public struct Check
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }

            /// <summary>
            /// Container of the resources used by the check endpoint.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Check endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/check";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// The path resolves to "/api/web/v1/check".
                    /// </summary>
                    public const int Ok = 200;
                    public const int Malformed = 400;
                    /// <summary>
                    /// A missing or expired bearer token on check calls is reported with this code.
                    /// </summary>
                    public const int Unauthorized = 401;
                }
            }
        }

        /// <summary>
        /// Container of the employee attendance constants.
        /// </summary>
        public struct EmployeeAttendance
        {
            /// <summary>
            /// Container of the header informations.
            /// </summary>
            public struct HeaderKey
            {
                /// <summary>
                /// Authorization key common part.
                /// </summary>
                public static readonly string Authorization = "Authorization";

                /// <summary>
                /// Authorization prefix.
                /// </summary>
                public static readonly string AuthorizationPrefix = "Bearer ";
            }
            /// <summary>
            /// Container of the resources used by the employee attendance endpoint, which uses the
            /// same bearer header as the other authenticated resources.
            /// </summary>
            public struct Resource
            {
                /// <summary>
                /// Employee attendance endpoint path.
                /// </summary>
                public static readonly string ResourcePath = ClientConstants.BaseEndpoint.BaseRequestApiPost + ClientConstants.BaseEndpoint.v1 + "/employee-attendance";

                /// <summary>
                /// Container used for inticating the status code returne by the API.
                /// </summary>
                public struct StatusCode
                {
                    /// <summary>
                    /// The path resolves to "/api/web/v1/employee-attendance".
                    /// </summary>
                    public const int Ok = 200;
                    public const int Malformed = 400;
                    /// <summary>
                    /// A missing or expired bearer token on attendance calls is reported with this
                    /// code.
                    /// </summary>
                    public const int Unauthorized = 401;
                }
            }
        }
    }
}
