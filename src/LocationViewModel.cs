namespace meltetix
{
    /// <summary>
    /// A location as the detail page shows it; DescriptionTitle is the heading above it (for the
    /// paired location: where the goods go to or come from).
    /// </summary>
    public class LocationViewModel
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Nick { get; set; }

        public string FullAddress { get; set; }

        public string DescriptionTitle { get; set; }
    }
}
