using System.Collections.ObjectModel;

namespace meltetix
{
    /// <summary>
    /// Callbacks from the trucks interactor; same pattern as the single truck screen, with fewer
    /// values.
    /// </summary>
    public interface ITrucksOutputActionPresenter
    {
        /**
         * Function to manage the load mission errors
         *
         * Params:
         * e -> MissionException throw
         */
        void LoadTrucksError(MissionException e);

        /**
         * Function to parse the truck Mission and send it to the view.
         *
         * Params:
         * activeTrucks -> trucks array
         * percentageDone -> Percentual done
         */
        void LoadTrucksSuccess(ObservableCollection<TruckExt> activeTrucks,
                                double percentageDone);

        /**
         * Function to open position success
         */
        void OpenVisirunPositionSuccess(double[] latlon);

        /**
         * Function to open position error
         */
        void OpenVisirunPositionError();
    }
}
