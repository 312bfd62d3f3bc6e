/*
 * Shows a dismissible popup with a title and a message given at construction, and uses the page
 * itself as the binding source. The close handler removes the topmost page from the popup
 * navigation stack, and a tap on the background also dismisses the popup. The lifecycle,
 * animation, back-button and background-click overrides only forward to the base popup page.
 */
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupNotification : PopupPage
	{
		public PopupNotification (string title, string message)
		{
			InitializeComponent ();
            this.CloseWhenBackgroundIsClicked = true;

            // Bindings in the markup resolve against this page's own properties, so the page is
            // its own binding context.
            BindingContext = this;

            NotificationTitle = title;
            NotificationMessage = message;
            // Both properties are plain auto-properties that raise no change notification when
            // set, so these calls push the new values to any bindings. Without them, bindings
            // would keep the values read when the binding context was assigned, which is before
            // the title and message are stored.
            OnPropertyChanged("NotificationTitle");
            OnPropertyChanged("NotificationMessage");

        }


        public string NotificationTitle
        {
            get;
            set;
        }
        public string NotificationMessage
        {
            get;
            set;
        }


        /// <summary>
        /// Uses the event-handler signature, hence async void, and pops the topmost page from the
        /// popup stack.
        /// </summary>
        async void Handle_CloseClicked(object s, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
	}
}
