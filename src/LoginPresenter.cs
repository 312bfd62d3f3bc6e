/*
 * Connects the login view, router and interactor. It holds the typed credentials in a
 * LoginViewModel, starts the login, and turns interactor results into busy-state changes, alerts
 * and navigation. A successful login triggers the employee-data request, and only that request's
 * success leads to the home page.
 */
using System;
using Xamarin.Essentials;

namespace meltetix
{
    public class LoginPresenter : ILoginDataPresenter, ILoginInputActionPresenter, ILoginOutputActionPresenter
    {
        ILoginView _view;
        ILoginRouter _router;
        LoginViewModel _viewModel;

        public ILoginInteractor Interactor;

        public LoginPresenter(ILoginView view)
        {
            _view = view;
            _router = new LoginRouter(_view);
            _viewModel = new LoginViewModel();
            // Created last and given this presenter, so interactor callbacks arrive at the output
            // methods below.
            Interactor = new LoginInteractor(this);
        }

        public string LoginUserText
        {
            get
            {
                return _viewModel.Username;
            }
            set
            {
                _viewModel.Username = value;
            }
        }

        public string LoginPasswordText
        {
            get
            {
                return _viewModel.Password;
            }
            set
            {
                _viewModel.Password = value;
            }
        }

        public async void ActionLoginStarted(bool biometric)
        {
            // A null result lets the login go ahead; only an explicit false blocks it, using the
            // name "updatemandatory" that LoginRouter matches to show this message.
            bool? updated = await App.CheckIfAppIsUpdated();

            if (updated != null && !updated.Value)
            {
                ActionLoginEndedWithError(new LoginException(LoginException.Types.generic, "L'app deve essere aggiornata per continuare", "updatemandatory"),
                    EN_RESPONSE_LOGIN.NULL);
                return;
            }

            if (biometric)
            {
                // Reads the credentials saved by the last successful login; if none were stored,
                // the values are null and DoLogin's check reports an invalid user.
                _viewModel.Password = await SecureStorage.GetAsync("pswd");
                _viewModel.Username = await SecureStorage.GetAsync("usrn");
            }
            
            // Busy stays on through the employee-data request and is cleared by whichever end
            // method runs.
            _view.CurrentPage.IsBusy = true;
            Interactor?.DoLogin(_viewModel);
        }

        public void ActionLoginEndedWithSuccess()
        {
            //prima di andare alla home page,
            //devo recuperare i dati dell'operatore
            Interactor.DoGetEmployeeData();
            //in caso di successo, andrà alla home page
        }

        public void ActionLoginEndedWithError(LoginException exception, EN_RESPONSE_LOGIN loginCode)
        {
            _view.CurrentPage.IsBusy = false;
            // The alert task is not awaited, so the login controls are enabled again while the
            // alert may still be showing.
            _router.LoginErrorMessage(exception);
            _view.EnableLogin();
        }

        public void ActionGetEmployeeEndedWithSuccess()
        {
            _view.CurrentPage.IsBusy = false;
            _router.GoToHomePage();
        }

        public void ActionGetEmployeeEndedWithError(EmployeeException ex)
        {
            _view.CurrentPage.IsBusy = false;
            _router.GetEmployeeErrorMessage(ex);
            _view.EnableLogin();
        }

        public void ActionGoBack()
        {
            _router.GoBack();
        }

        public void ActionGoSettings()
        {
            _router.GoToSettingsPage();
        }

        public void RegisterOnline()
        {
            _router.RegisterOnline();
        }
    }
}
