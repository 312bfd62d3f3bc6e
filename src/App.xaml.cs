/*
 * Sets up the Xamarin.Forms application. The constructor registers theme resources, starts version
 * tracking, restores the saved session and chooses the home or login page; a session left from an
 * earlier build is logged out instead. On start, AppCenter crash and analytics reporting begins.
 * Two seconds later, the server's version data is compared with the installed version and build,
 * which can show an alert or a store link and, for a mandatory update, force a logout. Push
 * payloads become a stored notification container and, when possible, a popup. The static
 * TrackError and TrackActivity helpers attach connection, user and device details from
 * SessionManager to each report they send.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using meltetix.Helpers;
using Rg.Plugins.Popup.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using System.Linq;
using Microsoft.AppCenter.Push;
using System.Runtime.CompilerServices;

namespace meltetix
{
    public partial class App : Application
    {
        const bool TRACK_ERROR = true;
        const bool TRACK_ACTIVITY = true;

        public static string RegisterOnlineUrl = "https://ims.example/register/nf/";
        /// <summary>
        /// Public constant in seconds (300 is five minutes); as a const it is copied into each
        /// caller at compile time, so callers must be rebuilt to see a change.
        /// </summary>
        public const int REFRESH_LIST_SEC = 300;

        public const NOTIFICATION NOTIFICATION_TYPE = NOTIFICATION.FCM;

        /// <summary>
        /// Shared screen dimensions; as static doubles they read 0 until assigned.
        /// </summary>
        public static double ScreenWidth;
        public static double ScreenHeight;

        /// <summary>
        /// Starts false and is copied from Settings.LogEnabled only at the end of the constructor,
        /// so anything reading it during construction sees false.
        /// </summary>
        public static bool LogFlowEnabled = false;

        /// <summary>
        /// Order matters here: styles are put in Resources before any page is built, and the last
        /// session is restored before IsUserLogged decides the first page.
        /// </summary>
        public App()
        {
            InitializeComponent();

            InitializeTheme();

            // LoadAppParameters is async void and not awaited, but VersionTracking.Track() runs
            // before its first await, so the VersionTracking checks below already see tracked
            // data; DeviceID may still be unset when the constructor returns.
            LoadAppParameters();

            RestoreLastSessionIfAvailable();

            DataHandlerManager.NewIstance();

            // manage the case of update with different session settings
            if (VersionTracking.IsFirstLaunchForCurrentBuild && SessionManager.Instance.IsUserLogged)
            {
                // Logout clears UserData, EmployeeData and the saved user settings before the
                // login page replaces MainPage, so the first run of each new build always starts
                // from login.
                Logout();
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                if (SessionManager.Instance.IsUserLogged)
                    MainPage = new NavigationPage(new HomePage());
                else
                    MainPage = new NavigationPage(new LoginPage());
            }
            LogFlowEnabled = Settings.LogEnabled;
        }

        protected override void OnStart()
        {
            // Only Crashes and Analytics are started; TrackError and TrackActivity report through
            // these two services.
            AppCenter.Start("ios={ios-app-secret};" +
                  "android={android-app-secret}",
                  typeof(Crashes), typeof(Analytics));

            PushNotificationManager.Instance.CleanOldNotifications();

            // The version check runs two seconds after start in a task continuation that OnStart
            // does not await, and its bool? result is discarded; UI work inside CheckVersion is
            // sent back with Device.BeginInvokeOnMainThread.
            Task.Delay(2000).ContinueWith(async t =>
            {
                await CheckIfAppIsUpdated();
            });
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Loads the persisted session into SessionManager.Instance; the constructor relies on this
        /// before reading IsUserLogged.
        /// </summary>
        public void RestoreLastSessionIfAvailable()
        {
            SessionManager.Instance.GetLastSession();
        }

        /// <summary>
        /// On success it returns CheckVersion's verdict: true when no update is needed, false for a
        /// mandatory update, null for an optional one. An error outcome or any other event gives
        /// null, while an exception is reported and gives true, so the app carries on as if
        /// current.
        /// </summary>
        public static async Task<bool?> CheckIfAppIsUpdated()
        {
            // extract version information; manage failure
            try
            {
                // The device ID is refreshed here as well, in case LoadAppParameters has not
                // finished or failed; a null Guid keeps the previous value.
                Guid? result = await SmartphoneUUID.Instance.GetId();
                if (result != null)
                {
                    SessionManager.DeviceID = ((Guid)result).ToString();
                }

                var outcome = await RemoteDataManager.Instance.VersionDataService.GetVersionData();
                switch (outcome.Event)
                {
                    case OutcomeEvents.success:
                        // Must be stored before CheckVersion runs, since CheckVersion and
                        // AppToUpdate read VersionInfo from SessionManager rather than from a
                        // parameter.
                        SessionManager.Instance.VersionInfo = outcome.Element;
                        return CheckVersion();
                    case OutcomeEvents.error:
                        return null;
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                TrackError(ex);
                return true;
            }
        }

        /// <summary>
        /// Three-way result: true when VersionInfo shows the installed app is current, false when
        /// an update is mandatory (a logged-in user is also logged out), and null for an optional
        /// update or when no VersionInfo is loaded.
        /// </summary>
        public static bool? CheckVersion()
        {
            _ = VersionTracking.IsFirstLaunchEver;
            _ = VersionTracking.IsFirstLaunchForCurrentVersion;
            _ = VersionTracking.IsFirstLaunchForCurrentBuild;
            _ = VersionTracking.CurrentVersion;
            // int.Parse throws FormatException if CurrentBuild is not a plain integer; when
            // reached from CheckIfAppIsUpdated, that exception lands in its catch and the result
            // becomes true.
            int build = int.Parse(VersionTracking.CurrentBuild);
            _ = VersionTracking.PreviousVersion;
            _ = VersionTracking.PreviousBuild;
            _ = VersionTracking.FirstInstalledVersion;
            _ = VersionTracking.FirstInstalledBuild;

            _ = VersionTracking.VersionHistory;
            _ = VersionTracking.BuildHistory;

            if (SessionManager.Instance.VersionInfo != null)
            {
                if (AppToUpdate())
                {
                    // The prompt is queued on the main thread and not awaited, so the mandatory
                    // branch below runs without waiting for the user to close the dialog.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // With a store URL the user gets an action sheet with a close button and a
                        // store button; without one, only a plain alert with the server message.
                        if (!String.IsNullOrWhiteSpace(SessionManager.Instance.VersionInfo.Url))
                        {
                            var storeButton = "Apri lo store";
                            var result = await Application.Current.MainPage.DisplayActionSheet(
                                SessionManager.Instance.VersionInfo.Message, "Chiudi", null, storeButton);
                            // Only the store label opens the store; any other result, including
                            // the close button or null, does nothing.
                            if (result != null && result.Equals(storeButton))
                            {
                                // The platform implementation of IUpdateAppDependency, resolved
                                // through DependencyService, opens the URL.
                                DependencyService.Get<IUpdateAppDependency>().OpenStore(
                                                         SessionManager.Instance.VersionInfo.Url);
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("",
                                SessionManager.Instance.VersionInfo.Message, "Chiudi");
                        }
                    });
                    // For a mandatory update the user is logged out even while the prompt is still
                    // showing; false marks this case to the caller.
                    if (SessionManager.Instance.VersionInfo.Mandatory)
                    {
                        if (SessionManager.Instance.IsUserLogged)
                        {
                            // Queued after the prompt, so the logout and the page replacement both
                            // run on the main thread in that order.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Logout();
                                Application.Current.MainPage = new NavigationPage(new LoginPage());
                            });
                        }

                        return false;
                    }
                    else
                        return null;
                }
                else
                    return true;
            }

            // No version data has been loaded, so no decision is made.
            return null;
        }

        /// <summary>
        /// Compares the installed version with the server's first, and the build only when the
        /// versions are equal. Example: installed 1.2.0 build 15 against server 1.2.0 build 17
        /// gives equal versions and 15 &lt; 17, so true; against server 1.1.9 build 99 the
        /// installed version is newer, so false whatever the builds. Without a current version,
        /// VersionInfo or a server version string it returns false, so no update is demanded
        /// without data.
        /// </summary>
        public static bool AppToUpdate()
        {
            if (String.IsNullOrWhiteSpace(VersionTracking.CurrentVersion) ||
                SessionManager.Instance.VersionInfo == null ||
                String.IsNullOrWhiteSpace(SessionManager.Instance.VersionInfo.Version))
                return false;

            // new Version throws on strings that are not two to four dot-separated numbers, such
            // as "1" or "1.2-beta". Missing parts compare as lower, so "1.2" sorts before "1.2.0"
            // and the two are not equal here.
            Version current_v = new Version(VersionTracking.CurrentVersion);
            Version server_v = new Version(SessionManager.Instance.VersionInfo.Version);

            int current_b = int.Parse(VersionTracking.CurrentBuild);
            int server_b = SessionManager.Instance.VersionInfo.Build;

            if (current_v.CompareTo(server_v) < 0)
                return true;
            else if (current_v.CompareTo(server_v) == 0)
            {
                if (current_b < server_b)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Registers colour values and styles in the application resource dictionary under fixed
        /// string keys; a key renamed here makes any lookup by the old name fail at runtime, not at
        /// compile time.
        /// </summary>
        protected void InitializeTheme()
        {
            Resources["primaryColor"] = ColorUtility.PrimaryColorHex;
            Resources["secondaryColor"] = ColorUtility.SecondaryColorHex;

            Resources["primaryTextColor"] = ColorUtility.PrimaryTextColorHex;
            Resources["secondaryTextColor"] = ColorUtility.SecondaryTextColorHex;

            Resources["backgroundColorHexString"] = ColorUtility.BackgroundColorHexString;

            // Each style is stored under a key, which makes it explicit: it applies only to
            // controls that name the key, not to every Button.
            var styleButton = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.BorderColorProperty, Value = ColorUtility.PrimaryColorHex },
                    new Setter { Property = View.BackgroundColorProperty, Value = Color.White },
                    new Setter { Property = View.WidthRequestProperty, Value = 120.0 },

                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Button.FontSizeProperty, Value = 12 },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 0 },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2.0},

                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand }
                }
            };
            Resources["buttonStyle"] = styleButton;

            var styleImageButton = new Style(typeof(ImageButton))
            {
                Setters =
                {
                    new Setter { Property = View.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = ImageButton.CornerRadiusProperty, Value = 0 },
                    new Setter { Property = ImageButton.BorderWidthProperty, Value = 0 },

                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand }
                }
            };
            Resources["imageButtonStyle"] = styleImageButton;

            // Same sizing and layout as buttonStyle, but with a transparent background, white
            // border and text, and a 2-unit top margin.
            var styleButtonOutlineWhite = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.BorderColorProperty, Value = Color.White },
                    new Setter { Property = View.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = View.WidthRequestProperty, Value = 120.0 },

                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = Button.FontSizeProperty, Value = 12 },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 2, 0, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 0 },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2.0},

                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand }
                }
            };
            Resources["buttonWhiteStyle"] = styleButtonOutlineWhite;

            // Differs from buttonWhiteStyle only in its red background.
            var styleButtonRed = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.BorderColorProperty, Value = Color.White },
                    new Setter { Property = View.BackgroundColorProperty, Value = Color.Red },
                    new Setter { Property = View.WidthRequestProperty, Value = 120.0 },

                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = Button.FontSizeProperty, Value = 12 },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 2, 0, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 0 },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2.0},

                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand }
                }
            };
            Resources["buttonRedStyle"] = styleButtonRed;

            // Rounded (radius 10), transparent, primary-coloured border, filling and expanding in
            // both directions.
            var styleFramePicture = new Style(typeof(Frame))
            {
                Setters =
                    {
                         new Setter { Property = Frame.BorderColorProperty, Value = ColorUtility.PrimaryColorHex },
                        new Setter { Property = Frame.CornerRadiusProperty, Value = 10},
                        new Setter { Property = View.BackgroundColorProperty, Value = Color.Transparent },

                        new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                        new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand }
                    }
            };
            Resources["framePictureStyle"] = styleFramePicture;

            // frameStyle, frameContainerStyle and frameButtonStyle all drop the shadow and use the
            // primary border; they differ in background (secondary, primary, white), corner radius
            // (20, 0, 0) and padding (10, 1, 1).
            var styleFrame = new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Frame.HasShadowProperty, Value = false },
                    new Setter { Property = Frame.BorderColorProperty, Value = ColorUtility.PrimaryColorHex },
                    new Setter { Property = View.BackgroundColorProperty, Value = ColorUtility.SecondaryColorHex },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 20},
                    new Setter { Property = Frame.PaddingProperty, Value = 10}
                }
            };
            Resources["frameStyle"] = styleFrame;

            var styleFrameContainer = new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Frame.HasShadowProperty, Value = false },
                    new Setter { Property = Frame.BorderColorProperty, Value = ColorUtility.PrimaryColorHex },
                    new Setter { Property = View.BackgroundColorProperty, Value = ColorUtility.PrimaryColorHex },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 0},
                    new Setter { Property = Frame.PaddingProperty, Value = 1}
                }
            };
            Resources["frameContainerStyle"] = styleFrameContainer;

            var styleFrameButton = new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Frame.HasShadowProperty, Value = false },
                    new Setter { Property = Frame.BorderColorProperty, Value = ColorUtility.PrimaryColorHex },
                    new Setter { Property = View.BackgroundColorProperty, Value = Color.White },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 0},
                    new Setter { Property = Frame.PaddingProperty, Value = 1}
                }
            };
            Resources["frameButtonStyle"] = styleFrameButton;
        }

        /// <summary>
        /// async void with an empty catch: a failure to read the device ID or device info is
        /// ignored and leaves the earlier SessionManager values, and the constructor cannot observe
        /// when this completes.
        /// </summary>
        async protected void LoadAppParameters()
        {
            try
            {
                // Track must run before VersionTracking properties are read in the constructor; it
                // comes before the first await, so it finishes synchronously.
                VersionTracking.Track();
                // The null-conditional ToString stores null when no Guid is returned, whereas
                // CheckIfAppIsUpdated keeps the previous value in that case.
                SessionManager.DeviceID = (await SmartphoneUUID.Instance.GetId())?.ToString();
                SessionManager.DeviceInfo = Helpers.DeviceInfo.DeviceInfoString;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Pushes without custom data are dropped here entirely: nothing is stored and no popup is
        /// shown.
        /// </summary>
        public static void CheckPushData(PushNotificationReceivedEventArgs pushArgs)
        {
            if (pushArgs.CustomData != null)
                CheckPushData(pushArgs.Title, pushArgs.Message, pushArgs.CustomData);
        }

        /// <summary>
        /// NULL is the fallback value passed to ToEnum when custom-data keys are mapped in
        /// CheckPushData.
        /// </summary>
        public enum EN_PUSH_KEYS { NULL, OPEN_TRANSPORT_PAGE, UPDATE_MISSION }

        /// <summary>
        /// Builds one container per push with a new Guid and the local time, adds one
        /// PushNotificationModel per custom-data entry, writes the container to file, then shows a
        /// popup. Example: keys OPEN_TRANSPORT_PAGE=42 and other=x give two entries, the first with
        /// the message "Message. ID viaggio: 42" and content 42, and one RELOAD broadcast. As async
        /// void it cannot be awaited; its exceptions are caught and reported here.
        /// </summary>
        public static async void CheckPushData(String Title, String Message, IDictionary<String, String> CustomData)
        {
            try
            {
                var notificationContainer = new PushNotificationContainer
                {
                    Guid = PushNotificationManager.Instance.GenerateGuid(),
                    Datetime = DateTime.Now
                };

                // A null dictionary still produces a container with no entries, and it is still
                // written to file.
                if (CustomData != null)
                {
                    foreach (var key in CustomData.Keys)
                    {
                        var value = CustomData[key];
                        
                        var type = key.ToEnum(EN_PUSH_KEYS.NULL);
                        var newTitle = "";
                        var newMessage = "";

                        switch (type)
                        {
                            case EN_PUSH_KEYS.OPEN_TRANSPORT_PAGE:
                                {
                                    newTitle = Title;
                                    newMessage = Message + ". ID viaggio: " + value;
                                    try
                                    {
                                        // Subscribers receive this through Subscribe<string> with
                                        // the message "RELOAD" and the sender "NOTIFICATION". An
                                        // exception from a subscriber is caught here, so the
                                        // remaining keys are still processed.
                                        MessagingCenter.Send<string>("NOTIFICATION", "RELOAD");
                                    }
                                    catch (Exception e)
                                    {
                                        TrackError(e);
                                    }
                                    break;
                                }
                            // Same as the default branch apart from the RELOAD broadcast; a push
                            // carrying both this key and OPEN_TRANSPORT_PAGE broadcasts RELOAD
                            // twice.
                            case EN_PUSH_KEYS.UPDATE_MISSION:
                                {
                                    newTitle = Title;
                                    newMessage = Message;
                                    try
                                    {
                                        MessagingCenter.Send<string>("NOTIFICATION", "RELOAD");
                                    }
                                    catch (Exception e)
                                    {
                                        TrackError(e);
                                    }
                                    break;
                                }
                            default:
                                {
                                    newTitle = Title;
                                    newMessage = Message;
                                    break;
                                }
                        }


                        // Key holds the title and Data the possibly extended message, while
                        // Content keeps the raw custom-data value.
                        var pushNotification = new PushNotificationModel
                        {
                            Key = newTitle,
                            Data = newMessage,
                            Content = value,
                        };

                        notificationContainer.Notifications.Add(pushNotification);
                    }
                }
                // Written before the popup, so the notification is saved even if showing the popup
                // fails.
                PushNotificationManager.Instance.WriteNotificationToFile(notificationContainer);

                // The popup is skipped when the title or message is empty or another popup is
                // already on the stack; in that case the push is only saved to file.
                if (!String.IsNullOrEmpty(Title) && !String.IsNullOrEmpty(Message) &&
                        (PopupNavigation.Instance.PopupStack.Count == 0))
                {
                    PopupNotification popup = new PopupNotification(Title, Message);
                    // PushPopupAsync from Rg.Plugins.Popup shows the popup above the current
                    // MainPage.
                    await Application.Current.MainPage.Navigation.PushPopupAsync(popup);
                }
            }
            catch (Exception e)
            {
                TrackError(e);
            }
        }

        /// <summary>
        /// Returns silently when no user is logged in or no device ID has been set yet by
        /// LoadAppParameters or CheckIfAppIsUpdated. The service result is not examined; only
        /// exceptions are reported.
        /// </summary>
        public static async void SendDeviceInfo()
        {
            // extract device info
            try
            {
                if (!SessionManager.Instance.IsUserLogged) return;
                if (String.IsNullOrEmpty(SessionManager.DeviceID)) return;
                var deviceInfo = new DeviceDataModel
                {
                    Info = SessionManager.DeviceInfo,
                    IdDevice = SessionManager.DeviceID,
                    IdUser = SessionManager.Instance.UserData.IdUser
                };
                var result = await RemoteDataManager.Instance.UserDataService.UpdateUserDeviceData(deviceInfo);
            }
            catch (Exception ex)
            {
                TrackError(ex);
            }
        }

        /// <summary>
        /// Replaces the whole navigation stack with a new NavigationPage, discarding every page
        /// pushed before.
        /// </summary>
        public static void GoHome()
        {
            if (SessionManager.Instance.IsUserLogged)
            {
                var navPage = new NavigationPage(new HomePage());
                Application.Current.MainPage = navPage;
            }
            else
            {
                var navPage = new NavigationPage(new LoginPage());
                Application.Current.MainPage = navPage;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when no user is logged in; otherwise it clears
        /// in-memory user and employee data and the stored user settings and returns true. It does
        /// not change pages, so callers replace MainPage themselves.
        /// </summary>
        public static bool Logout()
        {
            if (!SessionManager.Instance.IsUserLogged) return false;

            SessionManager.Instance.UserData = null;
            SessionManager.Instance.EmployeeData = null;

            Settings.ResetUserInfo();
            return true;
        }

        /// <summary>
        /// CallerMemberName fills callerMethod with the calling member's name unless one is passed.
        /// parName1 must not equal a built-in key such as "Username", or Dictionary.Add throws, and
        /// this overload has no catch around it.
        /// </summary>
        public static void TrackError(Exception e, [CallerMemberName] string callerMethod = null, string parName1 = null, string parValue1 = null)
        {
            if (e == null) return;
            // Active connection profiles joined by commas, for example "WiFi,Cellular".
            string values = string.Join(",", Connectivity.ConnectionProfiles.ToArray());
            var parameters = new Dictionary<string, string>
            {
                { "CallerMethod", callerMethod },
                { "Active Connections", values },
                { "User Id", SessionManager.Instance.UserData != null ?
                    SessionManager.Instance.UserData.IdUser.ToString() : "User not logged." },
                { "Username", SessionManager.Instance.UserData != null ? SessionManager.Instance.UserData.Username :
                    "User not logged."},
                { "User Guid", SessionManager.DeviceID }
            };

            if (parName1 != null)
                parameters.Add(parName1, parValue1);

            Crashes.TrackError(e, parameters);
        }

        /// <summary>
        /// Also records the caller's file path and line through compiler attributes. Extra values
        /// are added one by one; a key that repeats a built-in one throws inside the try, and the
        /// whole report is dropped silently.
        /// </summary>
        public static void TrackError(Exception e, Dictionary<string, string> parvalues,
            [CallerMemberName] string callerMethod = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int line = -1)
        {
            if (e == null) return;
            try
            {
                string values = String.Join(",", Connectivity.ConnectionProfiles.ToArray());
                var parameters = new Dictionary<string, string>
                {
                    { "CallerMethod", callerMethod },
                    { "CallerFilePath", filePath },
                    { "CallerLineNumber", line.ToString() },
                    { "Active Connections", values },
                    { "User Id", SessionManager.Instance.UserData != null ? SessionManager.Instance.UserData.IdUser.ToString():
                    "User not logged." },
                    { "Username", SessionManager.Instance.UserData != null ? SessionManager.Instance.UserData.Username : "User not logged."},
                    { "User Guid", SessionManager.DeviceID },
                };
                if (parvalues != null && parvalues.Count > 0)
                {
                    foreach (var item in parvalues)
                    {
                        parameters.Add(item.Key, item.Value);
                    }
                }
                Crashes.TrackError(e, parameters);
            }
            catch (Exception) { };
        }

        /// <summary>
        /// Sends an Analytics event carrying the message and the same user and connection context
        /// as TrackError; any exception is swallowed, so the caller is never interrupted.
        /// </summary>
        public static void TrackActivity(string eventName, string message, [CallerMemberName] string callerMethod = null)
        {
            try
            {
                string values = string.Join(",", Connectivity.ConnectionProfiles.ToArray());
                var parameters = new Dictionary<string, string>
                {
                    { "CallerMethod", callerMethod },
                    { "Message", message },
                    { "Active Connections", values },
                    { "User Id", SessionManager.Instance.UserData != null ? SessionManager.Instance.UserData.IdUser.ToString() :
                    "User not logged." },
                    { "Username", SessionManager.Instance.UserData != null ?
                        SessionManager.Instance.UserData.Username : "User not logged."},
                    { "User Guid", SessionManager.DeviceID }
                 };
                Analytics.TrackEvent(eventName, parameters);
            }
            catch (Exception) { };
        }

        public static void LogFlow(Dictionary<string, string> info)
        {
        }

        /// <summary>
        /// Pushes a new NotificationsPage onto MainPage's navigation through PushSingleAsync.
        /// </summary>
        async void Notifications_Clicked(System.Object sender, System.EventArgs e)
        {
            NotificationsPage page = new NotificationsPage();
            await MainPage.Navigation.PushSingleAsync(page);
        }

        void MenuButton_Clicked(System.Object sender, System.EventArgs e)
        {

        }

        void HomeButton_Clicked(System.Object sender, System.EventArgs e)
        {

        }

    }
}
