using Xamarin.Essentials;

namespace meltetix.Helpers
{
    /// <summary>
    /// App settings kept in the device preferences; each value survives a restart of the app.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// True when requests go to CustomServerUrl instead of the built-in servers.
        /// </summary>
        public static bool CustomServerSelected
        {
            get => Preferences.Get(nameof(CustomServerSelected), false);
            set => Preferences.Set(nameof(CustomServerSelected), value);
        }

        /// <summary>
        /// Address of the custom server; "http://" is added when it has no scheme.
        /// </summary>
        public static string CustomServerUrl
        {
            get => Preferences.Get(nameof(CustomServerUrl), string.Empty);
            set => Preferences.Set(nameof(CustomServerUrl), value);
        }

        /// <summary>
        /// True when the Ims2 server is used while no custom server is set.
        /// </summary>
        public static bool Ims2ServerSelected
        {
            get => Preferences.Get(nameof(Ims2ServerSelected), false);
            set => Preferences.Set(nameof(Ims2ServerSelected), value);
        }

        public static bool LogEnabled
        {
            get => Preferences.Get(nameof(LogEnabled), false);
            set => Preferences.Set(nameof(LogEnabled), value);
        }

        /// <summary>
        /// Last slept-out date as "IDUSER.DATE", for example "12.20240115"; null when none.
        /// </summary>
        public static string UserLastSlept
        {
            get => Preferences.Get(nameof(UserLastSlept), null);
            set => Preferences.Set(nameof(UserLastSlept), value);
        }

        /// <summary>
        /// Login response of the last session, as JSON.
        /// </summary>
        public static string UserLastSession
        {
            get => Preferences.Get(nameof(UserLastSession), null);
            set => Preferences.Set(nameof(UserLastSession), value);
        }

        /// <summary>
        /// Employee of the last session, as JSON.
        /// </summary>
        public static string EmployeeLastSession
        {
            get => Preferences.Get(nameof(EmployeeLastSession), null);
            set => Preferences.Set(nameof(EmployeeLastSession), value);
        }

        /// <summary>
        /// State table of the last session, as JSON.
        /// </summary>
        public static string TransportDetailsStatesLastSession
        {
            get => Preferences.Get(nameof(TransportDetailsStatesLastSession), null);
            set => Preferences.Set(nameof(TransportDetailsStatesLastSession), value);
        }

        /// <summary>
        /// Address of the version check service.
        /// </summary>
        public static string VersionApiUrl
        {
            get => Preferences.Get(nameof(VersionApiUrl), "https://ims.backend.example/api/app.php");
            set => Preferences.Set(nameof(VersionApiUrl), value);
        }

        /// <summary>
        /// Address of the Visirun fleet position service.
        /// </summary>
        public static string VisirunServerUrl
        {
            get => Preferences.Get(nameof(VisirunServerUrl), "https://www.visirun.com/public/Server.php");
            set => Preferences.Set(nameof(VisirunServerUrl), value);
        }

        /// <summary>
        /// Forgets the logged user's session, so the next start asks for the login again.
        /// </summary>
        public static void ResetUserInfo()
        {
            Preferences.Remove(nameof(UserLastSession));
            Preferences.Remove(nameof(EmployeeLastSession));
        }
    }
}
