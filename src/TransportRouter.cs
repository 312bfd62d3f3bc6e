using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// Handles navigation and alerts for the transport list through the page returned by the view.
    /// </summary>
    public class TransportRouter : ITransportRouter
    {
        private ITransportView _view;
        public TransportRouter(ITransportView view)
        {
            _view = view;
        }

        /// <summary>
        /// Because this is async void, failures in PopAsync are not seen by callers.
        /// </summary>
        public async void GoBack()
        {
            await _view.CurrentPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Replaces the root page, so the back stack is discarded instead of pushed onto.
        /// </summary>
        public void GoToLoginPage()
        {
            var nav = new NavigationPage(new LoginPage());
            Application.Current.MainPage = nav;
        }

        /// <summary>
        /// A null transport is ignored, so no page is pushed.
        /// </summary>
        public async void GoToTransportDetail(TransportViewModel transport, bool isLastState)
        {
            if (transport == null)
            {
                return;
            }
            var page = new TransportDetailPage(transport, isLastState);
            await _view.CurrentPage.Navigation.PushSingleAsync(page, true);
        }

        public void ShowErrorMessage(string message = null)
        {
            // A null message falls back to a generic retry text.
            _view.CurrentPage.DisplayAlert("Errore", message == null ? "Errore. Riprovare." : message, "Ok");
        }
    }
}
