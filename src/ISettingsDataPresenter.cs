namespace meltetix
{
    /// <summary>
    /// State the settings page reads from its presenter; the page reads the settings itself, so
    /// there is none yet.
    /// </summary>
    public interface ISettingsDataPresenter
    {
    }
}
