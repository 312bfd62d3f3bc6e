/*
 * Acts as the bindable view model behind the settings page. It exposes read-only values from the
 * session, the data handler, AppInfo and DeviceInfo, and two-way switches backed by
 * Helpers.Settings. The constructor builds one SettingsPresenter, passing this binder in as its
 * view, and keeps that presenter under two interfaces; the commands simply forward to it. The two
 * server switches never write their setting directly. Their setters go through a confirm, delete,
 * store, renew and logout flow, and a static flag blocks a second switch from starting while one
 * is still pending.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
namespace meltetix
{
    public class SettingsPageViewBinder : BaseViewModel, ISettingsView
    {
        private SettingsPage _currentPage;
        private ISettingsDataPresenter _dataPresenter;
        private ISettingsInputActionPresenter _presenter;
        /// <summary>
        /// Static, so every instance shares it. It stays true while a server-switch dialog is
        /// awaited, so a rebinding toggle or the other switch returns early instead of opening a
        /// second dialog.
        /// </summary>
        private static bool changing = false;
        private Boolean _Ims2Checked = Helpers.Settings.Ims2ServerSelected;

        /// <summary>
        /// A single SettingsPresenter serves as both the data and the input-action presenter, and
        /// it receives this binder as its view.
        /// </summary>
        public SettingsPageViewBinder(SettingsPage currentPage) {
            _currentPage = currentPage;
            var p = new SettingsPresenter(this);
            _presenter = p;
            _dataPresenter = p;
        }

        public SettingsPage CurrentPage {
            get {
                return _currentPage;
            }
        }

        public string UserHeader {
            get {
                return SessionManager.Instance.EmployeeData.FullName;
            }
        }

        public string UserDetail {
            get {
                return "Some other user info";
            }
        }

        public string DeviceId {
            get {
                return SessionManager.DeviceID;
            }
        }



        public string AppVer {
            get {
                return AppInfo.VersionString;
            }
        }

        public string AppBuild {
            get {
                return AppInfo.BuildString;
            }
        }

        public string Model {
            get {
                return DeviceInfo.Model;
            }
        }

        public string Manufacturer {
            get {
                return DeviceInfo.Manufacturer;
            }
        }

        public string SysVersion {
            get {
                return DeviceInfo.VersionString;
            }
        }

        /// <summary>
        /// The getter reads the stored setting, so the binding always shows what is saved. The
        /// setter saves nothing itself; UpdateServerUrl stores the value only after the user
        /// confirms and the data is deleted.
        /// </summary>
        public Boolean Ims2Checked {
            get {
                return Helpers.Settings.Ims2ServerSelected;
            }
            set {
                UpdateServerUrl(value);
            }
        }

        /// <summary>
        /// Unlike the server switches, this is stored at once with no confirmation.
        /// </summary>
        public bool LogEnabled {
            get {
                return Helpers.Settings.LogEnabled;
            }
            set {
                Helpers.Settings.LogEnabled = value;
                this.OnPropertyChanged(nameof(LogEnabled));
            }
        }

        public Boolean CustomSrvChecked {
            get {
                return Helpers.Settings.CustomServerSelected;
            }
            set {
                UpdateCustomServerUrl(value);
            }
        }
        public string CustomSrvUrl {
            get {
                return Helpers.Settings.CustomServerUrl;
                                             
            }
            // RemoteDataManager is renewed only while the custom server is selected. Any exception
            // is written to the console and swallowed, and the change notification is then
            // skipped.
            set {
                try {
                    Helpers.Settings.CustomServerUrl = value;
                    if (CustomSrvChecked) {
                        RemoteDataManager.RenewInstance();
                    }
                    this.OnPropertyChanged(nameof(CustomSrvUrl));
                }catch(Exception ex) {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public string DataUpdateInfo {
            get {
                // Formats as day/month/two-digit year and 24-hour time. When there is no update
                // time, a fixed placeholder text is returned instead.
                return DataHandlerManager.Instance.MissionUpdated.HasValue
                    ? ((DateTime)DataHandlerManager.Instance.MissionUpdated).ToString("dd/MM/yy HH:mm")
                    : " no data " ;
            }
        }

        public Boolean ResetServerVisible {
            get {
                return SessionManager.Instance.IsAdmin ;
            }
        }

        public int? NOpeToSend {
            get {
                return DataHandlerManager.Instance.NDataToSend;
            }
        }

        

        public void GoBack() {
            _presenter.GoBack();
        }

        public void DeleteData() {
            _presenter.DeleteData();
        }

        public void ResetServerData() {
            _presenter.ResetServerData();
        }

        /// <summary>
        /// These two values come from DataHandlerManager and no setter raises their change, so
        /// callers must trigger a refresh by hand.
        /// </summary>
        public void Refresh() {
            OnPropertyChanged("DataUpdateInfo");
            OnPropertyChanged("NOpeToSend");
        }


        /// <summary>
        /// This is async void, so callers can't await it or observe its exceptions. It returns
        /// early when a switch is already running, or when the value equals the stored one; the
        /// second case also covers the rebind caused by its own notification.
        /// </summary>
        public async void UpdateServerUrl(Boolean useServerIms2) {

            if (changing) {
                return;
            }

            if (Helpers.Settings.Ims2ServerSelected == useServerIms2) {
                return;
            }

            try {
                changing = true;
                if (await CurrentPage.DisplayAlert("", "Cambiare server? I dati verranno persi", "Si", "No")) {
                    // The setting changes only when the presenter reports a successful deletion.
                    // After that, the remote manager is renewed and the user is logged out.
                    if (await _presenter.DeleteData()) {
                        Helpers.Settings.Ims2ServerSelected = useServerIms2;
                        RemoteDataManager.RenewInstance();
                        App.Logout();
                    }
                }
                // Raised even on "No", so this toggle rebinds to the stored value.
                OnPropertyChanged("Ims2Checked");


            }
            finally {
                // The flag is cleared even when the dialog or the deletion throws. Without this,
                // every later toggle would be ignored.
                changing = false;              
            }
        }

        /// <summary>
        /// Runs the same flow for the custom-server switch. It shares the static flag with
        /// UpdateServerUrl, so the two switches can't run at the same time.
        /// </summary>
        public async void UpdateCustomServerUrl(Boolean useCustomSrv) {

            if (changing) {
                return;
            }

            if (Helpers.Settings.CustomServerSelected == useCustomSrv) {
                return;
            }

            try {
                changing = true;
                if (await CurrentPage.DisplayAlert("", "Cambiare server? I dati verranno persi", "Si", "No")) {
                    if (await _presenter.DeleteData()) {
                        Helpers.Settings.CustomServerSelected = useCustomSrv;
                        RemoteDataManager.RenewInstance();
                        App.Logout();
                    }
                }
                // Raised whatever the outcome, so a refused or failed switch snaps back to the
                // stored value.
                OnPropertyChanged("CustomSrvChecked");
            }
            finally {
                changing = false;
            }
        }

 

    }
}
