namespace meltetix
{
    /// <summary>
    /// The page model of the older TransportDetailPage constructor: one entry of the group bar for
    /// each part of the order.
    /// </summary>
    public class TransportDetailPageModel
    {
        public GrpIndexElemet[] MpOrder { get; set; }
    }
}
