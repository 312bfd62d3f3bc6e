using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// Page settings that only some platforms read.
    /// </summary>
    public static class PageExtensions
    {
        /// <summary>
        /// Keeps the page's content inside the screen's safe area. Only iOS reads this setting;
        /// elsewhere it changes nothing.
        /// </summary>
        public static void SetUseSafeArea(this Page page, bool value)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(page, value);
        }
    }
}
