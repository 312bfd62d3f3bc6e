namespace meltetix
{
    /// <summary>
    /// State the home page reads from its presenter; the page reads its counts from the mission
    /// itself, so there is none yet.
    /// </summary>
    public interface IHomeDataPresenter
    {
    }
}
