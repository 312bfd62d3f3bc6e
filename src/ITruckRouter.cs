using System;
using System.Threading.Tasks;

namespace meltetix
{
    /// <summary>
    /// Navigation, dialogs and map opening for the truck page.
    /// </summary>
    public interface ITruckRouter
    {
        /**
         * Function to show a message for errors
         * Params:
         * message -> String - Error message show
         */
        void ShowErrorMessage(string message = null);

        /**
        * Function back in truck list
        */
        Task TruckErrorMessage(TransportException error);

        void GoToHomePage();

        void GoToLoginPage();

        void GoBack();
        void GoToTransportPage();

        /**
         * Function to open Google Maps
         */
        void OpenMap(double? lat, double? lon, string title = null);
    }
}
