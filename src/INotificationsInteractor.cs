namespace meltetix
{
    /// <summary>
    /// Reads and removes the stored notifications; results come back through the output presenter.
    /// </summary>
    public interface INotificationsInteractor
    {
        void GetNotifications();
        void RemoveNotification(string guid);
        void RemoveAllNotifications();
    }
}
