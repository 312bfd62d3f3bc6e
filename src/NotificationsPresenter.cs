/*
 * Mediates between the notifications view, its router and its interactor: view actions go to the
 * interactor, whose success callbacks come back here and end in a view update, while navigation
 * goes to the router. The constructor builds both collaborators and gives the interactor this
 * instance as its output, which closes the loop.
 */
namespace meltetix
{
    public class NotificationsPresenter : INotificationsInputActionPresenter, INotificationsOutputActionPresenter
    {
        private INotificationsView _view;
        private INotificationsRouter _router;
        private INotificationsInteractor _interactor;

        public NotificationsPresenter(INotificationsView view)
        {
            _view = view;
            _router = new NotificationsRouter(view);
            _interactor = new NotificationsInteractor(this);
        }

        public void RemoveAllNotificationsSuccess()
        {
            _view.UpdateView();
        }

        public void GetNotificationsActionSuccess(PushNotificationList notifications, MissionViewModel data)
        {
            _view.UpdateView(notifications, data);
        }

        public void RemoveNotificationSuccess(PushNotificationList notifications)
        {
            // After a single removal no mission data is passed, only the remaining list.
            _view.UpdateView(notifications, null);
        }

        public void GoBack()
        {
            _router.GoBack();
        }

        public void ActionGetNotifications()
        {
            _interactor.GetNotifications();
        }

        public void ActionRemoveNotification(string guid)
        {
            _interactor.RemoveNotification(guid);
        }

        public void ActionRemoveAllNotifications()
        {
            _interactor.RemoveAllNotifications();
        }

        public void ActionGoToTransportDetail(TransportViewModel td)
        {
            // Opening a detail from a notification always passes false as the last-state flag.
            _router.GoToTransportDetail(td, false);
        }
    }
}
