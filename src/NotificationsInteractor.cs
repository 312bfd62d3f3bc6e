/*
 * Reads and changes the stored push notifications through the shared notification manager and
 * reports each result back to the presenter it was built with, its only output.
 */
namespace meltetix
{
    public class NotificationsInteractor : INotificationsInteractor
    {
        private INotificationsOutputActionPresenter _presenter;
        public NotificationsInteractor(INotificationsOutputActionPresenter presenter)
        {
            _presenter = presenter;
        }

        public void GetNotifications()
        {
            // Read status is updated before the list is read, and the current mission from the
            // data manager is sent along with the list.
            PushNotificationManager.Instance.UpdateReadStatus(true);
            var notifications = PushNotificationManager.Instance.ReadList();
            _presenter.GetNotificationsActionSuccess(notifications, DataHandlerManager.Instance.Mission);
        }

        public void RemoveNotification(string guid)
        {
            PushNotificationManager.Instance.RemoveSingleNotification(guid);
            // The list is read again after removal so the presenter receives what remains.
            var notifications = PushNotificationManager.Instance.ReadList();
            _presenter.RemoveNotificationSuccess(notifications);
        }

        public void RemoveAllNotifications()
        {
            _presenter.RemoveAllNotificationsSuccess();
        }
    }
}
