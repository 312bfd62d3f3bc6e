/*
 * Holds the trucks list screen's bound data: the extended truck entries and the completion
 * percentage.
 */
using System.Collections.ObjectModel;

namespace meltetix
{
    public interface ITrucksDataPresenter
    {
        ObservableCollection<TruckExt> ActiveTrucks { get; set; }
        double PercentageDone { get; set; }
    }
}
