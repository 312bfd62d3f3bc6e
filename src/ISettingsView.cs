namespace meltetix
{
    /// <summary>
    /// What the settings presenter and router use of the settings page's binder.
    /// </summary>
    public interface ISettingsView
    {
        SettingsPage CurrentPage { get; }

        /**
         * Function to refresh view
         */
        void Refresh();
    }
}
