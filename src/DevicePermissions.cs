using System.Threading.Tasks;
using Xamarin.Essentials;

namespace meltetix
{
    /// <summary>
    /// Asks the user for the permissions the app works with: camera, position and storage.
    /// </summary>
    public static class DevicePermissions
    {
        /// <summary>
        /// Each permission not granted yet is requested, one after the other.
        /// </summary>
        public static async Task Check()
        {
            if (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted)
                await Permissions.RequestAsync<Permissions.Camera>();
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            if (await Permissions.CheckStatusAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
                await Permissions.RequestAsync<Permissions.StorageRead>();
            if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                await Permissions.RequestAsync<Permissions.StorageWrite>();
        }
    }
}
