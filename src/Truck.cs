/*
 * Summarises one truck pairing, a driving truck with an optional trailer, by counting the pending
 * and completed transports assigned to it and collecting the employee ids on them. TruckExt turns
 * those ids into employee records for display and copies the counts from an existing Truck. The
 * two-list constructor computes the counts. The two-truck constructor only sets the trucks,
 * leaving the counts at zero and IDEmplyees null.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace meltetix
{
    public class Truck
    {
        public TruckModel DrivingTruck { get; }
        public TruckModel TrailerTruck { get; }
        public string DrivingPlateOut { get => DrivingTruck?.PlateOut; }
        public string TrailerPlateOut { get => TrailerTruck?.PlateOut; }
        public int? IDDrivingTruck { get => DrivingTruck?.IdTruck; }
        public int? IDTrailerTruck { get => TrailerTruck?.IdTruck; }
        public int NJobsToDo { get; internal set; }
        public int NJobsDone { get; internal set; }
        public int NJobs { get => NJobsDone + NJobsToDo; }
        /// <summary>
        /// Gives 0 when there are no jobs and 1 when nothing is left to do; otherwise it is done
        /// divided by total. For example, 3 done and 1 to do give 0.75.
        /// </summary>
        public double PercentageDone => NJobs == 0 ? 0 : (NJobsToDo == 0 ? 1 : (NJobsDone == 0 ? 0 : (NJobsDone / (double)NJobs)));
        public List<int> IDEmplyees { get; }

        public Truck(TruckModel drivingTruck, TruckModel trailerTruck)
        {
            DrivingTruck = drivingTruck;
            TrailerTruck = trailerTruck;
        }

        public Truck(TruckModel drivingTruck, TruckModel trailerTruck, List<TransportViewModel> active, List<TransportViewModel> archived)
        {
            DrivingTruck = drivingTruck; TrailerTruck = trailerTruck;
            IDEmplyees = new List<int>();

            if (active != null)
            {
                // A transport counts when its driving id matches, or when this truck has a trailer
                // and the trailer ids match. Because nullable equality treats two nulls as equal,
                // a null driving id matches transports with no driving truck.
                NJobsToDo = active.Count(a => a.IDDrivingTruck == IDDrivingTruck || (IDTrailerTruck.HasValue && a.IDTrailerTruck == IDTrailerTruck));
                // Employees come only from driving-truck matches, not from trailer-only matches.
                var activeEmployeeIds = active
                    .Where(a => a.IDDrivingTruck == IDDrivingTruck && a.IdEmployee!=null)
                    .Select(t => t.IdEmployee.Value)
                    .ToList();
                if (activeEmployeeIds != null) IDEmplyees.AddRange(activeEmployeeIds);
            }
            if (archived != null)
            {
                NJobsDone = archived.Count(a => a.IDDrivingTruck == IDDrivingTruck || (IDTrailerTruck.HasValue && a.IDTrailerTruck == IDTrailerTruck));
                var archivedEmployeeIds = archived
                    .Where(a => a.IDDrivingTruck == IDDrivingTruck && a.IdEmployee != null)
                    .Select(t => t.IdEmployee.Value)
                    .ToList();
                if (archivedEmployeeIds != null) IDEmplyees.AddRange(archivedEmployeeIds);
            }

            // Removes ids that appear on several transports or in both lists.
            IDEmplyees = IDEmplyees?.Distinct().ToList();            
        }
        /// <summary>
        /// Both ids must match, and two nulls compare equal.
        /// </summary>
        public bool Equals(int? idDrivingTruck, int? idTrailerTruck)
        {
            if (IDDrivingTruck != idDrivingTruck || IDTrailerTruck != idTrailerTruck)
                return false;
            return true;
        }
    }
    public class TruckExt : Truck
    {
        public List<EmployeeModel> Emplyees { get; }
        /// <summary>
        /// Names are joined with ";", and a null or empty list gives an empty string.
        /// </summary>
        public string EmplyeesOut => Emplyees != null && Emplyees.Count > 0 ? string.Join(";", Emplyees.Select(e => e.FullName)) : "";
        public TruckExt(Truck truck, List<EmployeeModel> employees) : base(truck.DrivingTruck, truck.TrailerTruck)
        {
            NJobsToDo = truck.NJobsToDo; NJobsDone = truck.NJobsDone;
            // If either the employee list or the truck's id list is null, Emplyees stays null.
            if (employees != null && truck.IDEmplyees != null)
                Emplyees = employees.Where(e => truck.IDEmplyees.Contains(e.IdEmployee)).ToList();
        }
    }
}
