/*
 * Plain holder for the loaded active trucks and the completion percentage. ActiveTrucks stays null
 * until it is set.
 */
using System.Collections.ObjectModel;

namespace meltetix {
    public class TrucksViewModel {

        /// <summary>
        /// ActiveTracks list
        /// </summary>
        public ObservableCollection<TruckExt> ActiveTrucks { get; set; }

        public double PercentageDone { get; set; }

        public TrucksViewModel() {
        }
    }
}
