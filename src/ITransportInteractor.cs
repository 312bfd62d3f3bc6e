using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace meltetix
{
    /// <summary>
    /// Does the data work for the transport screen and reports back through the output presenter
    /// instead of returning values.
    /// </summary>
    public interface ITransportInteractor
    {
        /**
         * This function ask the call to the data service,
         * if it was correct call a function if not, another,
         * if error not generable show error message
         *
         * Params:
         * currentPosition -> Current Position gps on phone
         */
        void LoadMission(Position? currentPosition);

        /**
         * Function to make a confirm in the precompliance table that the driver has read the states
         * if error not generable show error message
         */
        void ConfirmMissionRead();

        /**
         * Function to get current position in gps
         *
         * return:
         * Task<Position?> -> Position of device
         */
        Task<Position?> GetCurrentPosition();
    }
}
