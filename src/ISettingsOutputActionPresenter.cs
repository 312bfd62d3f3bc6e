namespace meltetix
{
    /// <summary>
    /// Callbacks from the settings interactor; it reports nothing back yet.
    /// </summary>
    public interface ISettingsOutputActionPresenter
    {
    }
}
