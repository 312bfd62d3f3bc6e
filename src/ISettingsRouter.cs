using System.Threading.Tasks;

namespace meltetix
{
    /// <summary>
    /// Navigation and dialogs for the settings page.
    /// </summary>
    public interface ISettingsRouter
    {
        void GoBack();

        /**
         * Function to ask the user to confirm the data removal
         */
        Task<bool> RemoveDataAlert();
    }
}
