namespace meltetix
{
    /// <summary>
    /// Actions the home page forwards to its presenter.
    /// </summary>
    public interface IHomeInputActionPresenter
    {
        void ActionGetMissionData();
        void ActionGoToTransportDetailList();
        void ActionGoTruck();
        void ActionGoTrucks();
        void ActionGoToDataQueue();
        void ActionGoSettings();
        void ActionShowCheckList();
        void ActionSetSpleptOut();
        void Logout();
    }
}
