/*
 * Runs the login and employee-data requests for LoginPresenter and reports each outcome back
 * through the output presenter interface. DoLogin checks the entered credentials, calls the remote
 * login service, stores the session, the user and the credentials, and registers the device. After
 * a successful login the presenter calls DoGetEmployeeData, whose result leads either to the home
 * page or to an error message. Both methods are async void, so callers cannot await them and learn
 * results only through the presenter callbacks.
 */
using System;
using Xamarin.Essentials;

namespace meltetix
{
    public class LoginInteractor : ILoginInteractor
    {
        private ILoginOutputActionPresenter _presenter;

        public LoginInteractor(ILoginOutputActionPresenter presenter)
        {
            _presenter = presenter;
        }

        public async void DoLogin(LoginViewModel loginVM)
        {
            try
            {

                // An empty or whitespace user name or password stops here with an invalidUser
                // error, and no network call is made.
                if (loginVM == null || String.IsNullOrWhiteSpace(loginVM.Username) || String.IsNullOrWhiteSpace(loginVM.Password))
                {
                    _presenter.ActionLoginEndedWithError(new LoginException(LoginException.Types.invalidUser, "Inserire nome utente e pin validi!"), EN_RESPONSE_LOGIN.NULL);
                    return;
                }

                Outcome<LoginModelResponse, LoginException> outcomeLogin = await RemoteDataManager.Instance.LoginDataService.DoLogin(loginVM);

                switch (outcomeLogin.Event)
                {
                    case OutcomeEvents.success:
                        // A success that carries no response element is treated as an invalid user
                        // with an empty message.
                        if (outcomeLogin.Element == null)
                        {
                            _presenter.ActionLoginEndedWithError(new LoginException(LoginException.Types.invalidUser, ""), EN_RESPONSE_LOGIN.NULL);
                        }
                        else
                        {
                            SessionManager.Instance.SaveSession(outcomeLogin.Element);

                            SessionManager.Instance.UserData = new UserModel(outcomeLogin.Element);

                            // Saved under the keys that LoginPresenter reads back for biometric
                            // login.
                            await SecureStorage.SetAsync("pswd", loginVM.Password);
                            await SecureStorage.SetAsync("usrn", loginVM.Username);

                            DeviceDataModel ddm = new DeviceDataModel
                            {
                                Info = SessionManager.DeviceInfo,
                                IdDevice = SessionManager.DeviceID,
                                IdUser = SessionManager.Instance.UserData.IdUser
                            };
                            // The presenter is told of success whatever this device update
                            // returns.
                            Outcome<DeviceDataUpdateResponse, EmployeeException> outcome = await RemoteDataManager.Instance.UserDataService.UpdateUserDeviceData(ddm);

                            _presenter.ActionLoginEndedWithSuccess();
                        }
                        break;

                    case OutcomeEvents.error:
                        // Authentication failures are shown without being tracked; other errors
                        // are sent to App.TrackError before they are shown.
                        if (outcomeLogin.Error.Type == LoginException.Types.authFailed)
                        {
                            _presenter.ActionLoginEndedWithError(outcomeLogin.Error, EN_RESPONSE_LOGIN.NULL);
                        }
                        else
                        {
                            App.TrackError(outcomeLogin.Error, "DoLogin");
                            
                            _presenter.ActionLoginEndedWithError(outcomeLogin.Error, EN_RESPONSE_LOGIN.NULL);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends as a generic login error, including one thrown by storage or
                // the device update after the server accepted the login.
                _presenter.ActionLoginEndedWithError(new LoginException(LoginException.Types.generic, "Errore login"), EN_RESPONSE_LOGIN.NULL);

                App.TrackError(ex, "DoLogin");
            }

        }

        public async void DoGetEmployeeData()
        {
      
            Outcome<EmployeeModel, EmployeeException> outcomeEmployee = await RemoteDataManager.Instance.UserDataService.DoGetEmployeeData();

            switch (outcomeEmployee.Event)
            {
                case OutcomeEvents.success:
                    // Employee data is stored before the presenter is told, because the next step
                    // opens the home page, which reads it from SessionManager.
                    SessionManager.Instance.SaveSession(outcomeEmployee.Element);
                    SessionManager.Instance.EmployeeData = outcomeEmployee.Element;

                    _presenter.ActionGetEmployeeEndedWithSuccess();

                    break;
                case OutcomeEvents.error:
                    App.TrackError(outcomeEmployee.Error, "DoGetEmployeeData");
                    _presenter.ActionGetEmployeeEndedWithError(outcomeEmployee.Error);
                    break;
            }
        }
    }
}
