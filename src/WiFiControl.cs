/*
 * Shows one word for the phone's current connection in a small bold centred label and keeps it up
 * to date. The constructor builds the label, binds its text colour to the TextColor bindable
 * property (white unless set), writes the first state, and then runs ShowState again on the main
 * thread whenever Xamarin.Essentials reports a connectivity change.
 */
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// Shows the connection the phone has now ("WiFi", "Dati", "Rete" or "Offline") and follows its
    /// changes.
    /// </summary>
    public class WiFiControl : ContentView
    {
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(WiFiControl), Color.White);

        private readonly Label _label;

        public WiFiControl()
        {
            _label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            _label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            Content = _label;

            // The state is written once before subscribing, so the label shows a value before any
            // change event arrives.
            ShowState();
            Connectivity.ConnectivityChanged += (sender, e) => Device.BeginInvokeOnMainThread(ShowState);
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private void ShowState()
        {
            // Any access short of full internet shows Offline, even on a connected WiFi; with
            // internet, WiFi wins when both WiFi and cellular are listed, and any other profile,
            // or a null list, gives Rete.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                _label.Text = "Offline";
                return;
            }

            var profiles = Connectivity.ConnectionProfiles;
            if (profiles != null && profiles.Contains(ConnectionProfile.WiFi))
                _label.Text = "WiFi";
            else if (profiles != null && profiles.Contains(ConnectionProfile.Cellular))
                _label.Text = "Dati";
            else
                _label.Text = "Rete";
        }
    }
}
