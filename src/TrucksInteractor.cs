/*
 * Loads the trucks of the current mission for the coming week and looks up a vehicle's live
 * position. Each result goes to an output presenter instead of being returned. LoadTrucks checks
 * network access and login before any remote call and fills the session's employee list on first
 * use. It then turns the mission's active trucks into TruckExt rows together with the completion
 * percentage. Both methods are async void, so callers cannot await them and learn the outcome only
 * through the presenter callbacks.
 */
using System;
using System.Collections.ObjectModel;

using System.Linq;
using Xamarin.Essentials;

namespace meltetix {
    /// <summary>
    /// Truck interactor.
    /// </summary>
    public class TrucksInteractor : ITrucksInteractor {

        private ITrucksOutputActionPresenter _presenter;

        public TrucksInteractor(ITrucksOutputActionPresenter presenter) {
            _presenter = presenter;
        }

        public async void LoadTrucks() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet) {
                    _presenter.LoadTrucksError(new MissionException(MissionException.Types.noConnection));
                    return;
                }
                if (!SessionManager.Instance.IsUserLogged) {
                    _presenter.LoadTrucksError(new MissionException(MissionException.Types.invalidUser));
                    return;
                }

                // The employee list is fetched only while the session has none. A failed fetch is
                // not reported and leaves the list null, and that null list is what each TruckExt
                // then receives.
                if (SessionManager.Instance.Employees == null) {
                    var employee_outcome = await RemoteDataManager.Instance.UserDataService.DoGetAllEmployeeData();
                    if (employee_outcome.Event == OutcomeEvents.success) {
                        SessionManager.Instance.Employees = employee_outcome.Element;
                    }
                }

                // The query covers today through seven days ahead, and both ends are passed as
                // integer dates.
                DateTime initialDate = System.DateTime.Today.AddDays(0);
                DateTime endDate = System.DateTime.Today.AddDays(7);
                int initialDateInt = initialDate.ToDateInt();
                int endDateInt = endDate.ToDateInt();
                var outcome = await RemoteDataManager.Instance.TransportDataService.GetMissionData(initialDateInt, endDateInt, true);
                switch (outcome.Event) {
                    case OutcomeEvents.success:
                        // Success with no active missions, or with no active trucks, is reported as
                        // a generic error, which clears the busy indicator without an alert.
                        if (outcome.Element != null
                                && outcome.Element.Missions != null
                                && outcome.Element.Missions.HasActive) {
                            // Both the mission view model and its ActiveTrucks must be present.
                            // Otherwise control falls through to the error below.
                            var missionExt = DataHandlerManager.GetMissionViewModel(outcome.Element.Missions);
                            if (missionExt != null
                                    && missionExt.ActiveTrucks != null) {
                                // Each active truck is wrapped together with the session's
                                // employee list.
                                var activeTrucks = missionExt.ActiveTrucks.Select(t => new TruckExt(t, SessionManager.Instance.Employees));
                                _presenter.LoadTrucksSuccess(new ObservableCollection<TruckExt>(activeTrucks)
                                                            , missionExt.PercentageDone);
                                break;
                            }

                        }
                        _presenter.LoadTrucksError(new MissionException(MissionException.Types.generic, "Nessuna missione in corso"));
                        break;
                    case OutcomeEvents.error:
                        _presenter.LoadTrucksError(outcome.Error);
                        break;
                }
            }
            catch (Exception) {
                // Any exception from the checks, the awaited calls or the mapping ends here as a
                // generic error, so the presenter still hears back.
                _presenter.LoadTrucksError(new MissionException(MissionException.Types.generic
                                                                , $"Errore caricamento missione"));
            }
        }

        public async void GetVisirunPosition(string vehiclePlate) {
            var location = await VisirunSoapService.GetLocation(vehiclePlate);
            // A null location is reported through OpenVisirunPositionError. Any other result is
            // handed on as it is.
            if (location != null) {
                _presenter.OpenVisirunPositionSuccess(location);
            } else {
                _presenter.OpenVisirunPositionError();
            }
        }
    }
}
