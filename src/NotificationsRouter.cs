/*
 * Performs page navigation for the notifications screen on the navigation stack of the view's
 * current page.
 */
using System;
using Xamarin.Forms;

namespace meltetix
{
    public class NotificationsRouter : INotificationsRouter
    {
        private INotificationsView _view;
        public NotificationsRouter(INotificationsView view)
        {
            _view = view;
        }

        public async void GoBack()
        {
            await _view.CurrentPage.Navigation.PopAsync();
        }
        /// <summary>
        /// Returns without navigating when no transport is given; both methods are async void, so
        /// callers cannot await the navigation.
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
    }
}
