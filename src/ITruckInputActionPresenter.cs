namespace meltetix
{
    /// <summary>
    /// Actions the truck page forwards to its presenter.
    /// </summary>
    public interface ITruckInputActionPresenter
    {
        /**
         * Function to start to load truck screen.
         * This function checks if employee is in state
         */
        void ActionLoadMission();

        /**
         * Function to go to previous page
         */
        void ActionGoBack();

        /**
         * Function to start to check position with Telespazio
         */
        void ActionOpenVisirunPosition(TruckModel truck);

        /**
         * Function to open google maps for navigation
         */
        void OpenMap(TruckModel truck);
    }
}
