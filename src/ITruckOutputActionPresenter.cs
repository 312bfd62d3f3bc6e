using System.Collections.ObjectModel;

namespace meltetix
{
    /// <summary>
    /// Callbacks from the truck interactor; each request gets a success and an error method.
    /// </summary>
    public interface ITruckOutputActionPresenter
    {
        /**
         * Function to manage the load mission errors
         *
         * Params:
         * e -> MissionException throw
         */
        void LoadMissionError(MissionException e);

        /**
         * Function to parse the truck Mission and send it to the view.
         *
         * Params:
         * activeTrucks -> trucks array
         * drivingTruck -> driving vehicle
         * trailerTruck -> trailer vehicle
         * EstimatedTimeForDetailsToDo -> Time to do in hours
         * TimeForDetailsDone -> Time done
         * EstimatedTimeForDetailsDone -> Time estimated ( - TimeForDetailsDone)
         * percentageDone -> Percentual done
         */
        void LoadMissionSuccess(ObservableCollection<Truck> activeTrucks,
                                TruckModel drivingTruck,
                                TruckModel trailerTruck,
                                int? EstimatedTimeForDetailsToDo,
                                int? TimeForDetailsDone,
                                int? EstimatedTimeForDetailsDone,
                                double percentageDone);

        /// <summary>
        /// State load results are reported through their own callbacks, apart from the mission
        /// load.
        /// </summary>
        void LoadStatesError(StateException e);
        void LoadStatesSuccess();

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
