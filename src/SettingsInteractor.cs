/*
 * Carries out the settings data actions. DeleteData clears stored transport states, all handled
 * data and all saved media. ResetServerData asks the server to reset mission data, logs the
 * request with username and device id, and clears local data only on success.
 */
using System;

namespace meltetix
{
    public class SettingsInteractor : ISettingsInteractor
    {
        private ISettingsOutputActionPresenter _presenter;

        public SettingsInteractor(ISettingsOutputActionPresenter presenter)
        {
            _presenter = presenter;
        }

        public void DeleteData()
        {
            SessionManager.TransportDetailStates = null;
            DataHandlerManager.Instance.CleanAll();
            MediaServiceManager.Instance.DeleteAllMedias();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and return before the reset ends; an
        /// error outcome leaves local data untouched.
        /// </summary>
        public async void ResetServerData()
        {
            Outcome<ResetServerMissionDataResponse, MissionException> response = await RemoteDataManager.Instance.TransportDataService.ResetServerMissionData();
            App.TrackActivity("RESET REQUEST", "USER: " + SessionManager.Instance.UserData?.Username + " DEVICEID: "+ SessionManager.DeviceID, "ResetServerData");
            switch (response.Event)
            {
                case OutcomeEvents.success:
                    DeleteData();
                    break;
                case OutcomeEvents.error:
                    break;
            }
        }
    }
}
