// Stand-in for Xamarin.Essentials.Permissions: the permission answers of the "phone" (Granted unless the host sets another).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Each permission has a status, Granted until the host sets another with SetStatus.
    /// Requesting a permission that is still Unknown grants it (the user says yes).
    /// </summary>
    public static class Permissions
    {
        static readonly object sync = new object();
        static readonly Dictionary<Type, PermissionStatus> statuses = new Dictionary<Type, PermissionStatus>();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        /// <summary>
        /// For the host: what the phone answers for this permission from now on.
        /// </summary>
        public static void SetStatus<TPermission>(PermissionStatus status)
            where TPermission : BasePermission
        {
            lock (sync)
            {
                statuses[typeof(TPermission)] = status;
            }
        }

        static PermissionStatus StatusOf(Type permission)
        {
            lock (sync)
            {
                return statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;
            }
        }

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(StatusOf(GetType()));

            public virtual Task<PermissionStatus> RequestAsync()
            {
                lock (sync)
                {
                    var status = StatusOf(GetType());
                    if (status == PermissionStatus.Unknown)
                    {
                        status = PermissionStatus.Granted;
                        statuses[GetType()] = status;
                    }
                    return Task.FromResult(status);
                }
            }
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }
}
