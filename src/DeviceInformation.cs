using System;
using System.Threading.Tasks;

namespace meltetix
{
    /// <summary>
    /// Device identifier as the pages read it.
    /// </summary>
    public static class DeviceInformation
    {
        /// <summary>
        /// The installation's Guid (see SmartphoneUUID).
        /// </summary>
        public static Task<Guid?> Get()
        {
            return SmartphoneUUID.Instance.GetId();
        }
    }
}
