using System;

namespace meltetix
{
    /// <summary>
    /// Navigation and dialogs for the transport screens.
    /// </summary>
    public interface ITransportRouter
    {
        void GoBack();
        void GoToLoginPage();

        /**
         * Function to sent to page detail
         * Params:
         * transport -> Transport model to destination page
         * isLastState -> If it's true it's last state else not
         */
        void GoToTransportDetail(TransportViewModel transport, Boolean isLastState);

        /**
         * Function to show a message for errors
         * Params:
         * message -> String - Error message show
         */
        void ShowErrorMessage(string message = null);
    }
}
