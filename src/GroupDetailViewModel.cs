using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// One transport detail of a group, as a page of the detail's carousel shows it: customer,
    /// note, paired location and packages.
    /// </summary>
    public class GroupDetailViewModel
    {
        public CustomerViewModel Customer { get; set; }

        public string Note { get; set; }

        public LocationViewModel PairedLocation { get; set; }

        public List<PackageDetail> PackagesDetail { get; set; }

        public string Complete { get; set; }

        public int? HidePackages { get; set; }

        /// <summary>
        /// Number of packages; 0 when there is no package list.
        /// </summary>
        [JsonIgnore]
        public int NColli => PackagesDetail == null ? 0 : PackagesDetail.Count;

        /// <summary>
        /// The packages section shows when there are packages and the transport does not hide them
        /// (HidePackages 1).
        /// </summary>
        [JsonIgnore]
        public bool IsColliSectionVisible => NColli > 0 && HidePackages != 1;
    }
}
