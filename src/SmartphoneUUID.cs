using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace meltetix
{
    /// <summary>
    /// Identifier of this installation: a Guid made on first use and kept in the preferences.
    /// </summary>
    public class SmartphoneUUID
    {
        private const string Key = "SmartphoneUUID";

        public static SmartphoneUUID Instance { get; } = new SmartphoneUUID();

        private SmartphoneUUID()
        {
        }

        /// <summary>
        /// The kept Guid, made and kept now when there is none; null when the preferences cannot
        /// be read or written.
        /// </summary>
        public Task<Guid?> GetId()
        {
            try
            {
                Guid id;
                if (!Guid.TryParse(Preferences.Get(Key, null), out id))
                {
                    id = Guid.NewGuid();
                    Preferences.Set(Key, id.ToString());
                }
                return Task.FromResult<Guid?>(id);
            }
            catch (Exception e)
            {
                App.TrackError(e);
                return Task.FromResult<Guid?>(null);
            }
        }
    }
}
