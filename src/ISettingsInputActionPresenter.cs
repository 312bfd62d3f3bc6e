using System.Threading.Tasks;

namespace meltetix
{
    /// <summary>
    /// Actions the settings page forwards to its presenter.
    /// </summary>
    public interface ISettingsInputActionPresenter
    {
        /**
         * Function to delete the local data after the user confirms
         * return:
         * true when the data was deleted
         */
        Task<bool> DeleteData();
        void ResetServerData();
        void GoBack();
    }
}
