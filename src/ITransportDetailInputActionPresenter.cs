namespace meltetix
{
    /// <summary>
    /// Actions the transport detail pages forward to their presenter.
    /// </summary>
    public interface ITransportDetailInputActionPresenter
    {
        void GoBack();
        void OpenMap();
        void OpenChangeStatePage();
        void OpenNote();
        void OpenSignature();

        /**
         * Function to take a picture
         * Params:
         * isDdt -> true for the DDT picture
         */
        void ActionOpenCamera(bool isDdt);

        void ActionChangeState(int newIdState, int? idSubState);
        void ActionRemoveLastState(int newIdState, int? idSubState);
        void ActionRemoveDeleted();
        void ActionLoadLocalData();
    }
}
