using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// What the notifications presenter and router use of the notifications page's binder.
    /// </summary>
    public interface INotificationsView
    {
        Page CurrentPage { get; }

        /**
         * Function to show the notifications; a null mission keeps what is shown
         */
        void UpdateView(PushNotificationList notificationList, MissionViewModel data = null);

        /**
         * Function to refresh view
         */
        void UpdateView();
    }
}
