/*
 * Every callback here reports success; no error method is declared for the notification requests.
 */
namespace meltetix
{
    /// <summary>
    /// Callbacks from the notifications interactor.
    /// </summary>
    public interface INotificationsOutputActionPresenter
    {
        /// <summary>
        /// Hands the mission data over together with the notifications.
        /// </summary>
        void GetNotificationsActionSuccess(PushNotificationList notifications, MissionViewModel data);
        void RemoveNotificationSuccess(PushNotificationList notifications);
        void RemoveAllNotificationsSuccess();
    }
}
