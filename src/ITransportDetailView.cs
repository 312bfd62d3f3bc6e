using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// Contract the transport detail page implements so its presenter can refresh it and toggle the
    /// busy state.
    /// </summary>
    public interface ITransportDetailView
    {
        Page CurrentPage { get; }
        bool IsBusy { set; }

        /**
         * Function to refresh info
         */
        void RefreshData();

        /**
         * This function check if the destination has geographic coordinates ("map_location" column in db is true or false)
         */
        bool MapLocationVisible { get; }
    }
}
