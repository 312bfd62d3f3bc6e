namespace meltetix
{
    /// <summary>
    /// Navigation and dialogs for the home page.
    /// </summary>
    public interface IHomeRouter
    {
        void ShowErrorMessage(string message = null);
        void GoToLoginPage();
        void GoToTransportDetailList();
        void ActionGoToTruckPage();
        void ActionGoToTrucksPage();
        void ActionGoToDataQueuePage();
        void ActionGoToSettingsPage();
        void ShowCheckList();
    }
}
