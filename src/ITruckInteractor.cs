namespace meltetix
{
    /**
     * Function of interaction with the returns
     */
    public interface ITruckInteractor
    {
        /**
         * This function ask the call to the data service,
         * if it was correct call a function if not, another,
         * if error not generable show error message
         */
        void LoadMission();

        /**
         * Function to query to Telespazio the position of the vehicle
         * if error not generable show error message
         * 
         * Params:
         * truckPlate -> Plate to query
         */
        void GetVisirunPosition(string truckPlate);
    }
}
