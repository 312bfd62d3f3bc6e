namespace meltetix
{
    /// <summary>
    /// A row of the older transport list, as the older TransportDetailPage constructor takes it:
    /// the detail page model travels in it as JSON.
    /// </summary>
    public class TransportOrderListView
    {
        public string Json { get; set; }
    }
}
