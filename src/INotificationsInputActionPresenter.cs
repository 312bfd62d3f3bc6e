namespace meltetix
{
    /// <summary>
    /// Actions the notifications page forwards to its presenter.
    /// </summary>
    public interface INotificationsInputActionPresenter
    {
        void ActionGetNotifications();
        void ActionRemoveNotification(string guid);
        void ActionRemoveAllNotifications();
        void ActionGoToTransportDetail(TransportViewModel td);
        void GoBack();
    }
}
