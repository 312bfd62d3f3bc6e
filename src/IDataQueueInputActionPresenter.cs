namespace meltetix
{
    /// <summary>
    /// Actions the data queue page forwards to its presenter.
    /// </summary>
    public interface IDataQueueInputActionPresenter
    {
        void GoBack();
    }
}
