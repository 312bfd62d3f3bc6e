/*
 * Gives the truck presenter its page, a write-only busy flag and a refresh call.
 */
namespace meltetix
{
    public interface ITruckView
    {
        TruckPage CurrentPage { get; }
        bool IsBusy { set; }

        /**
         * Function to refresh view
         */
        void RefreshData();
    }
}
