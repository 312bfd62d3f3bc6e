namespace meltetix
{
    /// <summary>
    /// State the data queue page reads from its presenter; the presenter fills the binder's list
    /// instead, so there is none yet.
    /// </summary>
    public interface IDataQueueDataPresenter
    {
    }
}
