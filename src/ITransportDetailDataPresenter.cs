namespace meltetix
{
    /// <summary>
    /// State the transport detail pages bind to.
    /// </summary>
    public interface ITransportDetailDataPresenter
    {
        TransportViewModel TransportDetail { get; set; }

        /// <summary>
        /// What the user attached to the next state change: note, pictures, signature.
        /// </summary>
        ChangeStateInfoViewModel ChangeStateInfo { get; set; }
    }
}
