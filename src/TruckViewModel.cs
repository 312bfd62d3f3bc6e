/*
 * Holds the truck page data. TruckPresenter reads and writes all of its properties, and since none
 * of them raise change notifications, the view must be told to re-read them.
 */
using System.Collections.ObjectModel;

namespace meltetix
{
    public class TruckViewModel
    {
        public TruckModel DrivingTruck { get; set; }
        public TruckModel TrailerTruck { get; set; }
        public ObservableCollection<Truck> ActiveTrucks { get; set; }
        public int? EstimatedTimeForDetailsToDo { get; set; }
        public int? TimeForDetailsDone { get; set; }
        public int? EstimatedTimeForDetailsDone { get; set; }
        public double PercentageDone { get; set; }

        public TruckViewModel()
        {
        }
    }
}
