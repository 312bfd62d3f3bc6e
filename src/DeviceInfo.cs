namespace meltetix.Helpers
{
    /// <summary>
    /// Description of the device sent with the device information.
    /// </summary>
    public static class DeviceInfo
    {
        /// <summary>
        /// Manufacturer, model, platform and system version, for example
        /// "samsung SM-A515F Android 11".
        /// </summary>
        public static string DeviceInfoString
        {
            get
            {
                return Xamarin.Essentials.DeviceInfo.Manufacturer + " " + Xamarin.Essentials.DeviceInfo.Model + " "
                       + Xamarin.Essentials.DeviceInfo.Platform + " " + Xamarin.Essentials.DeviceInfo.VersionString;
            }
        }
    }
}
