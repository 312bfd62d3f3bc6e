/*
 * Holds the truck screen's bound data: the driving and trailer vehicles, the active truck list,
 * three nullable detail times and the completion percentage.
 */
using System.Collections.ObjectModel;

namespace meltetix
{
    public interface ITruckDataPresenter
    {
        TruckModel DrivingTruck { get; set; }
        TruckModel TrailerTruck { get; set; }

        ObservableCollection<Truck> ActiveTrucks { get; set; }

        int? EstimatedTimeForDetailsToDo { get; set; }
        int? TimeForDetailsDone { get; set; }
        int? EstimatedTimeForDetailsDone { get; set; }

        double PercentageDone { get; set; }
    }
}
