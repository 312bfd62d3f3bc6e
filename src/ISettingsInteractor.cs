namespace meltetix
{
    /// <summary>
    /// Data work of the settings page.
    /// </summary>
    public interface ISettingsInteractor
    {
        void DeleteData();
        void ResetServerData();
    }
}
