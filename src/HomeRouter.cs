/*
 * Performs navigation and alerts for the home screen, using the current page of the view. Each
 * navigation method creates a new page and pushes it with PushSingleAsync on that page's
 * Navigation. The popup checklist goes through PopupNavigation instead. The login route does not
 * push a page; it replaces the application's MainPage.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace meltetix
{
    public class HomeRouter : IHomeRouter
    {
        private IHomeView _view;

        public HomeRouter(IHomeView view)
        {
            _view = view;
        }

        public void ShowErrorMessage(string message = null)
        {
            // A null message is shown as a generic retry text. The alert is not awaited, so the
            // method returns before the user closes it.
            _view.CurrentPage.DisplayAlert("Errore", message == null ? "Errore. Riprovare." : message, "Ok");

        }

        public async void GoToTransportDetailList()
        {
            var page = new TransportPage();
            await _view.CurrentPage.Navigation.PushSingleAsync(page, true);
        }

        #region Logged In

        public void GoToLoginPage()
        {
            // The login page is wrapped in a NavigationPage so it has its own navigation stack.
            var page = new NavigationPage(new LoginPage());
            // Setting MainPage drops the whole current page stack, so the user cannot go back to
            // the home screens.
            Application.Current.MainPage = page;
        }
        #endregion

        public async void ActionGoToTruckPage()
        {
            var page = new TruckPage();
            await _view.CurrentPage.Navigation.PushSingleAsync(page, true);
        }

        public async void ActionGoToTrucksPage()
        {
            var page = new TrucksPage();
            await _view.CurrentPage.Navigation.PushSingleAsync(page, true);
        }
        public async void ActionGoToSettingsPage()
        {
            var page = new SettingsPage();
            await _view.CurrentPage.Navigation.PushSingleAsync(page, true);
        }

        public async void ActionGoToDataQueuePage()
        {
            var page = new DataQueuePage();
            await _view.CurrentPage.Navigation.PushSingleAsync(page, true);
        }
        public async void ShowCheckList()
        {
            var page = new PopupCheckList();
            // The checklist opens as a popup above the current page, not as a pushed page.
            await PopupNavigation.Instance.PushAsync(page, true);
        }
    }
}
