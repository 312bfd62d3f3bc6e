/*
 * Code-behind for a Xamarin.Forms page that lists transport items. It creates a
 * TransportPageViewBinder, makes it the binding context, and passes appearing, list, search and
 * button events to it. Transport details are reloaded each time the page appears, on the reload
 * command, on the refresh button, and on a "RELOAD" string message. That message is only
 * subscribed while the page is shown.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransportPage : ContentPage
    {
        TransportPageViewBinder _viewBinder;

        public TransportPage()
        {
            InitializeComponent();

            // The binder is given the page itself. It must be created here, before any handler
            // below runs, because every handler dereferences it.
            _viewBinder = new TransportPageViewBinder(this);
            BindingContext = _viewBinder;
            DetailViewList.ItemTemplate = DetailViewTemplate;

            PageExtensions.SetUseSafeArea(this, true);

        }
        /*	This parameter controls the visibility of the Logout button in the top toolbar	*/
        public bool LogoutButtonIsVisible
        {
            get
            {
                return false;
            }
        }
        /*	This parameter controls the visibility of the Home button in the top toolbar	*/
        public bool HomeButtonIsVisible
        {
            get
            {
                return false;
            }
        }
        /*	This parameter controls the visibility of the Back button in the page content	*/
        public bool BackButtonIsVisible
        {
            get
            {
                return true;
            }
        }

        public bool StateCounterIsVisible
        {
            get
            {
                return true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewBinder.LoadTransportDetails();
            // This is paired with the Unsubscribe in OnDisappearing. Without it, a page that is
            // off screen would still reload on each "RELOAD" message.
            MessagingCenter.Subscribe<string>(this, "RELOAD", (sender) =>
            {
                Reload();
            });
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<string>(this, "RELOAD");
        }

        /// <summary>
        /// Each read of these properties builds a new Command object.
        /// </summary>
        public ICommand BackCommand => new Command(() => { _viewBinder.GoBack(); });
        public ICommand ReloadCommand => new Command(() => { _viewBinder.LoadTransportDetails(); });

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (TransportViewModel)((Xamarin.Forms.ListView)sender).SelectedItem;
            // Selection is cleared after navigating so the same row can be tapped again. Clearing
            // it raises ItemSelected with a null item, which this check turns into a no-op.
            if (item == null)
                return;
            _viewBinder.GoTransportDetail(item);
            ((Xamarin.Forms.ListView)sender).SelectedItem = null;
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewBinder.Search(e.NewTextValue);
        }

        void DetailViewList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var item = e.Item as TransportViewModel;
            // The flag is set when the last item of MissionDetails appears. For example, with 10
            // items it is set when index 9 appears. Items are compared by reference, and the count
            // check avoids indexing an empty list.
            if (_viewBinder.MissionDetails != null &&
                _viewBinder.MissionDetails.Count > 0 &&
                item == _viewBinder.MissionDetails[_viewBinder.MissionDetails.Count - 1])
            {
                _viewBinder.IsListScrolledToEnd = true;
            }
        }

        void Handle_ToDoButton_Clicked(object sender, System.EventArgs e)
        {
            _viewBinder.ShowActiveMissionDetails = true;
        }

        void Handle_DoneButton_Clicked(object sender, System.EventArgs e)
        {
            _viewBinder.ShowActiveMissionDetails = false;
        }

        void Handle_RefreshButton_Clicked(object sender, System.EventArgs e)
        {
            _viewBinder.LoadTransportDetails();
        }

        void Handle_EventClicked(object sender, System.EventArgs e)
        {
        }

        public void Reload()
        {
            _viewBinder.LoadTransportDetails();
        }
    }
}
