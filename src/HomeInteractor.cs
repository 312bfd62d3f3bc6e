/*
 * Does the home screen's two remote tasks: refreshing mission data and recording a slept-out date.
 * Results come back only through callbacks on the presenter, never as return values. Both methods
 * are async void, so callers cannot await them. Each method checks the login state before it does
 * any remote work.
 */
using System;

namespace meltetix
{
    public class HomeInteractor : IHomeInteractor
    {
        private IHomeOutputActionPresenter _presenter;
        public HomeInteractor(IHomeOutputActionPresenter presenter)
        {
            _presenter = presenter;
        }

        public async void GetMissionData()
        {
            // The device info is sent before the login check, so it is sent even when no user is
            // logged in.
            App.SendDeviceInfo();
            if (!SessionManager.Instance.IsUserLogged)
            {
                // An invalid user is reported through the mission-data error callback. In
                // HomePresenter that callback shows an error and opens the login page.
                _presenter.ActionGetMissionDataError(new MissionException(MissionException.Types.invalidUser));
                return;
            }
            Outcome<bool,MissionException> result = await DataHandlerManager.Instance.UpdateMission();
            // Only auth and invalid-user errors stop here. Any other error goes on to the
            // cached-details check, so a failed update still reports success if mission details
            // were already loaded.
            if (result.Event == OutcomeEvents.error && (result.Error.Type == MissionException.Types.authFailed || result.Error.Type == MissionException.Types.invalidUser))
            {
                _presenter.ActionGetMissionDataError(result.Error);
                return;
            }
            if (DataHandlerManager.Instance.HasMissionDetails)
            {
                // The counts are nullable, so a missing list gives null rather than zero.
                _presenter.ActionGetMissionDataSuccess(DataHandlerManager.Instance.Mission.Active?.Count, DataHandlerManager.Instance.Mission.Archived?.Count, DataHandlerManager.Instance.Mission.ActiveTrucks?.Count);
            }
            else
            {
                _presenter.ActionGetMissionDataError(new MissionException(MissionException.Types.invalidData));
            }
        }

        public async void SetSpleptOut(int data)
        {
            if (!SessionManager.Instance.IsUserLogged)
            {
                _presenter.ActionGetMissionDataError(new MissionException(MissionException.Types.invalidUser));
                return;
            }
            else if (!ConnectivityStatus.Instance.IsConnected)
            {
                // Only this method checks the network before its call.
                _presenter.ActionSetSpleptOutEndedWithError(new Exception("Connessione assente"));
                return;
            }
            Outcome<SleptOutModelResponse, DataException> result = await RemoteDataManager.Instance.UserDataService.DoAddSleptOut(data);
            if (result.Event == OutcomeEvents.error)
            {
                _presenter.ActionSetSpleptOutEndedWithError(result.Error);
            }
            else if (result.Element != null)
            {
                // On success the requested date is passed back, not data from the response.
                _presenter.ActionSetSpleptOutEndedWithSuccess(data);
            }
            else
            {
                // A result that is not an error but has no element still counts as a failure, sent
                // with a blank exception.
                _presenter.ActionSetSpleptOutEndedWithError(new Exception());
            }
        } 
    }
}
