using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// IsBusy has a getter here, unlike the other views, so the presenter can read whether a load
    /// is already running.
    /// </summary>
    public interface ITransportView
    {
        Page CurrentPage { get; }
        bool IsBusy { get; set; }

        /**
         * Function to check if there is a mission to read
         */
        bool IsMissionToRead { get; }

        /**
         * Function to refresh view
         */
        void RefreshData();

        /**
         * Function to update position in custom map
         */
        void PositionUpdated();
    }
}
