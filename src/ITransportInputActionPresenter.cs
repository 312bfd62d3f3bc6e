namespace meltetix
{
    /// <summary>
    /// Actions the transport list page forwards to its presenter.
    /// </summary>
    public interface ITransportInputActionPresenter
    {
        /**
         * Function to start to load detail mission screen.
         * This function checks if employee is in state
         */
        void ActionLoadMission();

        /**
         * Function to go to detail page
         *
         * Params:
         * transport -> It's a model filled with data necessaries
         */
        void ActionGoToTransportDetail(TransportViewModel transport);

        /**
         * Function to start to confirm that the driver has read the transport
         */
        void ActionConfirmMissionRead();

        /**
         * Function to go to previous page
         */
        void GoBack();


    }
}
