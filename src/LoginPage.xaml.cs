/*
 * Login page code-behind that connects its entries, fingerprint authentication and an update
 * prompt to a LoginPageViewBinder, which is also the binding context. Completing the password
 * entry, or appearing with fingerprint enabled, first checks App.AppToUpdate. If an update is
 * needed, it shows a store action sheet instead of starting a login. Successful biometric
 * authentication calls ExecuteBiometricLogin, and the register button delegates to RegisterOnline.
 */
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and used by every handler below, so the constructor must
        /// run before any of them.
        /// </summary>
        private LoginPageViewBinder _viewBinder;

        public LoginPage()
        {
            InitializeComponent();

            //restore binding contex for link to ViewModel
            this._viewBinder = new LoginPageViewBinder(this);
            this.BindingContext = this._viewBinder;

            // Pressing return in the user field moves focus to the password field.
            this.LoginUserEntry.Completed += delegate
            {
                this.LoginPasswordEntry.SetFocus();
            };

            // Submitting the password runs the credential login only when no update is required;
            // otherwise the update sheet is shown and no login starts.
            this.LoginPasswordEntry.Completed += delegate
            {
                if (this.UpdateNecessary())
                {
                    this.DisplayUpdateActionSheet();
                }
                else
                {
                    this._viewBinder.ExecuteLogin();
                }
            };

            this.Title = "Login";
            this.SetUseSafeArea(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The fingerprint prompt opens by itself on each appearance when enabled, but the
            // update check comes first.
            if (this._viewBinder.FingerprintEnabled)
            {
                if (this.UpdateNecessary())
                {
                    this.DisplayUpdateActionSheet();
                }
                else
                {
                    FingerprintAuth();
                }
            }            
        }
        private void Handle_FingerprintClicked(object sender, EventArgs e)
        {
            FingerprintAuth();
        }

       
        private async void FingerprintAuth()
        {
            var request = new AuthenticationRequestConfiguration("Autenticazione", "Autenticazione per il login");
            var result = await CrossFingerprint.Current.AuthenticateAsync(
                request);

            // A failed or cancelled scan leaves the page as it is; only an authenticated result
            // triggers the biometric login.
            if (result.Authenticated)
            {
                this._viewBinder.ExecuteBiometricLogin();                
            }
        }

        //check update
        public bool UpdateNecessary()
        {
            return App.AppToUpdate();
        }

        //show action sheet to confirm!!!
        private async void DisplayUpdateActionSheet()
        {
            const string storeButton = "Apri lo store";

            //mostro il messagio
            string strResult = await this.DisplayActionSheet(SessionManager.Instance.VersionInfo.Message, "Chiudi", null, new string[] { storeButton });
            // The store opens only when the store button was chosen and the version info holds a
            // non-blank URL.
            if (strResult != null && strResult.Equals(storeButton) && !String.IsNullOrWhiteSpace(SessionManager.Instance.VersionInfo.Url))
            {
                DependencyService.Get<IUpdateAppDependency>().OpenStore(SessionManager.Instance.VersionInfo.Url);
            }
        }

        private void RegisterButton_Clicked(object sender, EventArgs e)
        {
            this._viewBinder.RegisterOnline();
        }
    }
}
