/*
 * Loads the current mission through DataHandlerManager and reports the outcome to the presenter's
 * success or error callback. It also looks up a vehicle's live position by plate. Both methods are
 * async void, so callers get no task and learn the result only through those callbacks.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.ObjectModel;

namespace meltetix
{
    public class TruckInteractor : ITruckInteractor
    {
        private ITruckOutputActionPresenter _presenter;

        public TruckInteractor(ITruckOutputActionPresenter presenter)
        {
            _presenter = presenter;
        }
        public async void LoadMission()
        {
            try
            {
                // A logged-out user is reported as invalidUser before any update is attempted.
                if (!SessionManager.Instance.IsUserLogged)
                {
                    _presenter.LoadMissionError(new MissionException(MissionException.Types.invalidUser));
                    return;
                }

                var outcome = await DataHandlerManager.Instance.UpdateMission();
                // Only authentication errors stop here. Any other error outcome falls through and
                // uses whatever mission data DataHandlerManager already holds.
                if (outcome.Event == OutcomeEvents.error &&
                    (outcome.Error.Type == MissionException.Types.authFailed || outcome.Error.Type == MissionException.Types.invalidUser))
                {
                    _presenter.LoadMissionError(outcome.Error);
                    return;
                }

                if (DataHandlerManager.Instance.Mission != null && DataHandlerManager.Instance.HasMissionDetails)
                {
                    // Trucks
                    var trucks = DataHandlerManager.Instance.Mission.ActiveTrucks != null ? new ObservableCollection<Truck>(DataHandlerManager.Instance.Mission.ActiveTrucks) : null;
                    _presenter.LoadMissionSuccess(trucks, DataHandlerManager.Instance.Mission.CurrentDrivingTruck, DataHandlerManager.Instance.Mission.CurrentTrailerTruck,
                                                    DataHandlerManager.Instance.EstimatedTimeForDetailsToDo, DataHandlerManager.Instance.TimeForDetailsDone, DataHandlerManager.Instance.EstimatedTimeForDetailsDone, DataHandlerManager.Instance.PercentageDone);
                }
                else
                    _presenter.LoadMissionError(new MissionException(MissionException.Types.generic, "Nessuna missione in corso"));
            }
            catch (Exception)
            {
                // Any exception becomes a generic error. The presenter shows nothing for generic
                // errors and only clears the busy state.
                _presenter.LoadMissionError(new MissionException(MissionException.Types.generic, "Errore caricamento missione"));
            }                      
        }        
        public async void GetVisirunPosition(string vehiclePlate)
        {
            var result =  await VisirunSoapService.GetLocation(vehiclePlate);
            // A null location goes to the error callback, which shows an alert.
            if (result != null)
                _presenter.OpenVisirunPositionSuccess(result);
            else _presenter.OpenVisirunPositionError();
        }
    }
}
