/*
 * Binds the login page's controls to a login presenter: commands and bindable properties forward
 * user actions to the presenter, and the user name and password are stored on the presenter rather
 * than in this class. The constructor creates one LoginPresenter and keeps it under two
 * interfaces, one for field data and one for actions. It also starts loading the last saved user
 * and biometric availability without awaiting, so those properties fill in after construction and
 * raise change notifications when they do.
 */
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix
{
    public class LoginPageViewBinder : BaseViewModel, ILoginView
    {
        private LoginPage _currentPage;
        private ILoginDataPresenter _dataPresenter;
        private ILoginInputActionPresenter _presenter;
        private bool _LoginEnabled;
        private bool _fingerprintEnabled;
        private string _Version;

        public ICommand LoginCommand { get; private set; }
        public ICommand BackCommand { get; private set; }
        public ICommand SettingsCommand { get; private set; }

        public LoginPageViewBinder(LoginPage currentPage)
        {
            _currentPage = currentPage;
            // One instance serves as both _presenter and _dataPresenter, so text written through
            // LoginUser and LoginPassword is the same state the login actions work with.
            var presenter = new LoginPresenter(this);
            _presenter = presenter;
            _dataPresenter = presenter;
            LoginCommand = new Command(ExecuteLogin);
            BackCommand = new Command(GoBack);
            SettingsCommand = new Command(GoSettings);
            // Joins the version and build strings into one label; for example 1.2 and 45 give "1.2
            // (45)".
            Version = AppInfo.VersionString + " (" + AppInfo.BuildString + ")";
            ExecuteLoadLastLoginData();
        }
        public LoginPage CurrentPage { get { return _currentPage; } }

        public bool LoginEnabled
        {
            get
            {
                return _LoginEnabled;
            }
            set
            {
                _LoginEnabled = value;
                OnPropertyChanged(nameof(LoginEnabled));
            }
        }
        public bool FingerprintEnabled
        {
            get
            {
                return _fingerprintEnabled;
            }
            set
            {
                _fingerprintEnabled = value;
                OnPropertyChanged(nameof(FingerprintEnabled));
            }
        }
        public string LoginUser
        {
            get
            {
                return _dataPresenter.LoginUserText;
            }
            set
            {
                _dataPresenter.LoginUserText = value;
                OnPropertyChanged(nameof(LoginUser));
            }
        }
        public string LoginPassword
        {
            get
            {
                return _dataPresenter.LoginPasswordText;
            }
            set
            {
                _dataPresenter.LoginPasswordText = value;
                OnPropertyChanged(nameof(LoginPassword));
            }
        }
        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        public void ExecuteLogin()
        {
            // Disables the login control before handing off, so a second tap cannot start another
            // attempt; EnableLogin is this class's way to turn it back on. The flag tells the
            // presenter password login (false) from biometric login (true).
            LoginEnabled = false;
            _presenter.ActionLoginStarted(false);
        }
        public void ExecuteBiometricLogin()
        {
            LoginEnabled = false;
            _presenter.ActionLoginStarted(true);
        }
        public void EnableLogin()
        {
            LoginEnabled = true;
        }
        public void GoSettings() {
            _presenter.ActionGoSettings();
        }

        public void GoBack()
        {
            _presenter.ActionGoBack();

        }

        public void RegisterOnline()
        {
            _presenter.RegisterOnline();
        }

        /// <summary>
        /// Fingerprint login is offered only when a non-empty password was saved and the device
        /// reports biometrics available; for example, a saved user with no saved password leaves it
        /// off.
        /// </summary>
        public async void ExecuteLoadLastLoginData()
        {
            var lastUsr = await SecureStorage.GetAsync("usrn");
            var lastPwd = await SecureStorage.GetAsync("pswd");
            var biometryAvail = await Plugin.Fingerprint.CrossFingerprint.Current.IsAvailableAsync(false);
                
            FingerprintEnabled = (!string.IsNullOrEmpty(lastPwd) && biometryAvail);
            // Assigning through the property stores the name on the presenter and notifies the
            // page; the value is null if no user was saved.
            LoginUser = lastUsr;
        }
    }
}
