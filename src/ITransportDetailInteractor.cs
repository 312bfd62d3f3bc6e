namespace meltetix
{
    /// <summary>
    /// Data work of the transport detail pages; results come back through the output presenter.
    /// </summary>
    public interface ITransportDetailInteractor
    {
        void ChangeTransportDetailState(TransportViewModel TransportDetail, ChangeStateInfoViewModel stateInfo, int newIdState, int? idSubState);
        void RemoveLastTransportDetailState(TransportViewModel TransportDetail, ChangeStateInfoViewModel stateInfo, int newIdState, int? idSubState);
        void RemoveDeleted(TransportViewModel transportDetail);
        void OpenCamera(TransportViewModel TransportDetail, bool isDdt = false);
        void LoadLocalData(TransportViewModel transportDetail);
    }
}
