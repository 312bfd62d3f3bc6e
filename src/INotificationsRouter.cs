namespace meltetix
{
    /// <summary>
    /// Navigation for the notifications page.
    /// </summary>
    public interface INotificationsRouter
    {
        void GoBack();
        void GoToTransportDetail(TransportViewModel transport, bool isLastState);
    }
}
