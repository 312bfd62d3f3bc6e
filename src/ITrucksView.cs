/*
 * Gives the trucks presenter its page, a write-only busy flag and a refresh call.
 */
namespace meltetix
{
    public interface ITrucksView
    {
        TrucksPage CurrentPage { get; }
        bool IsBusy { set; }

        /**
         * Function to refresh view
         */
        void RefreshData();
    }
}
