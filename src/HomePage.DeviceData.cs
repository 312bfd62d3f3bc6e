/*
 * Refreshes device identity and the notification bell each time the home page appears, then checks
 * permissions; any failure is logged under the OnAppearing tag instead of being thrown.
 */
using System;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Runs from OnAppearing on every appearance; device data and the bell state are refreshed
        /// before permissions are checked.
        /// </summary>
        private async System.Threading.Tasks.Task RefreshDeviceData()
        {
            try
            {
                
                // A null result leaves the DeviceID already stored in SessionManager unchanged.
                Guid? deviceId = await DeviceInformation.Get();
                if (deviceId.HasValue)
                {
                    SessionManager.DeviceID = deviceId?.ToString();
                }
                SessionManager.DeviceInfo = Helpers.DeviceInfo.DeviceInfoString;
                
                // Passes "True" or "False"; the binder's setter stores that read flag again and
                // raises a change so the bell icon is read afresh.
                _viewBinder.NotificationImageSource =
                    PushNotificationManager.Instance.ReadList().Read.ToString();
                DependencyService.Get<INotificationService>().ClearNotifications();
        
                await DevicePermissions.Check();

            }
            catch (Exception ex)
            {
                App.TrackError(ex, "OnAppearing");
            }
        }
    }
}
