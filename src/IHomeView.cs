namespace meltetix
{
    /// <summary>
    /// What the home presenter and router use of the home page's binder.
    /// </summary>
    public interface IHomeView
    {
        HomePage CurrentPage { get; }

        /**
         * Function to show the mission counts
         */
        void Refresh(int? detailsToDo, int? detailsDone, int? nTrucks);

        /**
         * Function to refresh view
         */
        void Refresh();
    }
}
