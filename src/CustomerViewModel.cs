namespace meltetix
{
    /// <summary>
    /// The customer of a grouped transport detail, as the detail page shows it.
    /// </summary>
    public class CustomerViewModel
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Nick { get; set; }
    }
}
