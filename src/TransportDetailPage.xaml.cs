/*
 * Shows the details of one transport on a Xamarin.Forms page, handing data and navigation to a
 * TransportDetailPageViewBinder that is also the page's binding context. The constructor installs
 * item templates for a carousel and a package list, then creates the binder. The page exposes
 * fixed button visibility flags, a state-dependent label and commands that call into the binder.
 * Each appearance refreshes the binder's data, and group taps or selections pass an index to
 * SetPosition.
 */
using System;
using System.Windows.Input;


using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransportDetailPage : ContentPage
    {
        private TransportDetailPageViewBinder _viewBinder;
        public TransportDetailPage(TransportViewModel transport, bool isLastState)
        {
            // Any exception during setup is discarded, so the page can still open with _viewBinder
            // null if the failure came before it was created.
            try
            {
                InitializeComponent();
                LeftCarousel.ItemTemplate = new DataTemplate(CreateDetailTemplateView);
                BindableLayout.SetItemTemplate(ColliList, new DataTemplate(CreatePackageDetailView));

                _viewBinder = new TransportDetailPageViewBinder(this, transport, isLastState);
                BindingContext = _viewBinder;

                PageExtensions.SetUseSafeArea(this, true);
            }
            catch (Exception)
            {
                
            }
        }

        #region Button

        public bool FirstButtonVisible => false;

        public bool SecondButtonVisible => true;
        public bool ThirdButtonVisible => false;
        public ICommand SecondCommand => new Command(() => _viewBinder.OpenChangeStatePage());

        /// <summary>
        /// The checks run in priority order: a closed state, then next states that close it, then a
        /// first next state of INC, which shows the type description. Example: when NextStates is
        /// null or empty, the Length test is not true, so the label falls through to CAMBIA STATO.
        /// </summary>
        public string SecondText
        {
            get
            {
                if (_viewBinder.TransportDetail.IsCloseState)
                {
                    return " COMPLETATO ";
                }

                if(_viewBinder.TransportDetail.IsNextCloseStates)
                {
                    return " COMPLETA ";
                }

                if (_viewBinder.TransportDetail.NextStates?.Length >0 && _viewBinder.TransportDetail.NextStates[0].CODE == EN_TRANSPORT_STATE.INC)
                {
                    return _viewBinder.TransportDetail.TypeDescription;
                }


                return "CAMBIA STATO";
            }
        }


        public bool LogoutButtonIsVisible => false;

        public bool HomeButtonIsVisible => false;

        public bool IsBackVisible => true;
        public bool StateCounterIsVisible => true;


        #endregion


        public ICommand BackCommand
        {
            get
            {
                return new Command(() =>
                {
                    _viewBinder.GoBack();
                });
            }
        }

        public ICommand ReloadCommand => new Command(() => {});



        #region Method

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The null-conditional call skips the refresh when construction failed before the
            // binder was assigned.
            _viewBinder?.RefreshData();
        }

        public void InitDataView()
        {
            // Each box is hidden when its text is null or empty.
            EventBox.IsVisible = !string.IsNullOrEmpty(_viewBinder.TransportDetail.EventDescription);
            NoteBox.IsVisible = !string.IsNullOrEmpty(_viewBinder.TransportDetail.Note);
        }

        #endregion

        public void InitMap(TransportViewModel transport)
        {
        }

        /// <summary>
        /// Nothing happens unless the binder reports that a map location is available.
        /// </summary>
        private void MapTD_Tapped(object sender, EventArgs e)
        {
            if (_viewBinder.MapLocationVisible)
                _viewBinder.OpenMap();
        }

        private void MapCon_Tapped(object sender, EventArgs e)
        {

        }

        private void GrpButton_Clicked(object sender, EventArgs e)
        {
            // The button's CommandParameter must hold a boxed int, otherwise this cast throws.
            var idx = (int)((Button)sender).CommandParameter;

            _viewBinder.SetPosition(idx);
        }


        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first selected item is used, and it must be a GrpIndexElemet.
            if (sender != null && e.CurrentSelection != null && e.CurrentSelection.Count > 0)
            {
                var grp = (GrpIndexElemet)e.CurrentSelection[0];
                _viewBinder.SetPosition(grp.Idx);
            }
        }
    }
}
