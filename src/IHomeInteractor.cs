namespace meltetix
{
    /// <summary>
    /// Data work of the home page; results come back through the output presenter.
    /// </summary>
    public interface IHomeInteractor
    {
        void GetMissionData();

        /**
         * Function to send the night spent away
         * Params:
         * data -> date int of the night
         */
        void SetSpleptOut(int data);
    }
}
