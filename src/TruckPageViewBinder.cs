/*
 * Binds a truck page to a presenter that it creates and uses through two interfaces, one for data
 * and one for user actions. Properties read through to the presenter's data, and setters write
 * back and raise change notices for the properties that depend on them. Commands forward taps to
 * the presenter after null checks. Construction starts a mission load at once and sets the page
 * busy. RefreshData then re-assigns and re-announces the displayed values so bindings reread them.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix {
    /// <summary>
    /// Truck page view binder.
    /// </summary>
    public class TruckPageViewBinder : BaseViewModel, ITruckView {

        // Private members
        private TruckPage _currentPage;
        private ITruckDataPresenter _dataPresenter;
        private ITruckInputActionPresenter _presenter;

        // Commands
        public ICommand TruckCommand { get; private set; }
        public ICommand BackCommand { get; private set; }
        public ICommand VisirunLocationCommand { get; private set; }
        public ICommand OpenTruckMapCommand { get; private set; }

        // --------------------------------------------------------------------
        public TruckPageViewBinder(TruckPage currentPage) {
            _currentPage = currentPage;
            // One presenter instance fills both the data and the action field, so values stored
            // while actions are handled are the ones the getters below read. Passing this lets it
            // call back into the view.
            TruckPresenter presenter = new TruckPresenter(this);
            _presenter = presenter;
            _dataPresenter = presenter;

            // Inizialize Commands
            BackCommand = new Command(GoBack);
            // The command parameter is cast to Truck, so a parameter of another type throws here.
            // A null parameter passes the cast and is then ignored by OpenVisirunPosition.
            VisirunLocationCommand = new Command((truck) => OpenVisirunPosition((Truck)truck));
            OpenTruckMapCommand = new Command((truck) => OpenMap((Truck)truck));

            // Runs last, after the presenter and the commands exist, because loading goes through
            // the presenter and may call back into this object.
            ExecuteLoadMission();
        }

        /// <summary>
        /// Write-only: it drives the page's own busy indicator, which ExecuteLoadMission turns on.
        /// </summary>
        public bool IsBusy { set { CurrentPage.IsBusy = value; } }
        /// <summary>
        /// Gets the current page.
        /// </summary>
        /// <value>The current page.</value>
        public TruckPage CurrentPage { get { return _currentPage; } }

        /// <summary>
        /// Driving truck
        /// </summary>
        public TruckModel DrivingTruck {
            get {
                return _dataPresenter.DrivingTruck;
            }
            set {
                // Both plate visibility properties are raised because TrailerTruckPlateVisible
                // also reads the driving truck's plate.
                _dataPresenter.DrivingTruck = value;
                OnPropertyChanged("DrivingTruck");
                OnPropertyChanged("DrivingTruckPlateVisible");
                OnPropertyChanged("TrailerTruckPlateVisible");
            }
        }

        /// <summary>
        /// Trailer truck
        /// </summary>
        public TruckModel TrailerTruck {
            get {
                return _dataPresenter.TrailerTruck;
            }
            set {
                // Both visibility flags are raised here too, since a change to either plate can
                // flip the trailer comparison.
                _dataPresenter.TrailerTruck = value;
                OnPropertyChanged("TrailerTruck");
                OnPropertyChanged("TrailerTruckPlateVisible");
                OnPropertyChanged("DrivingTruckPlateVisible");
            }
        }

        /// <summary>
        /// Active Trucks list
        /// </summary>
        public ObservableCollection<Truck> ActiveTrucks {
            get {
                return _dataPresenter.ActiveTrucks;
            }
            set {
                _dataPresenter.ActiveTrucks = value;
            }
        }

        /// <summary>
        /// Number of details to do
        /// </summary>
        public int? NDetailsToDo {
            get {
                // Returns 0 rather than null when no mission is active, so this getter never
                // yields null.
                return DataHandlerManager.Instance.HasMissionActive ? DataHandlerManager.Instance.Mission.Active.Count : 0;
            }
        }

        /// <summary>
        /// Number of requisition total
        /// </summary>
        public int? NDetails {
            get {
                // Same rule as above: without mission details the count is 0.
                return DataHandlerManager.Instance.HasMissionDetails ? DataHandlerManager.Instance.Mission.FullList.Count : 0;
            }
        }

        /// <summary>
        /// Number of details done
        /// </summary>
        public int? NDetailsDone {
            get {
                return DataHandlerManager.Instance.HasMissionArchived ? DataHandlerManager.Instance.Mission.Archived.Count : 0;
            }
        }

        /// <summary>
        /// Estimated time for details done
        /// </summary>
        public string EstimatedTimeForDetailsDone {
            get {
                // Minutes are shown as whole hours and minutes: 1500 minutes (25 h) shows as
                // "25h 0m ".
                if (_dataPresenter.EstimatedTimeForDetailsDone != null) {
                    return string.Format("{0}h {1}m ", (int)_dataPresenter.EstimatedTimeForDetailsDone / 60, (int)_dataPresenter.EstimatedTimeForDetailsDone % 60);
                }
                return "";
            }
        }

        /// <summary>
        /// Estimated time for details to do
        /// </summary>
        public string EstimatedTimeForDetailsToDo {
            get {
                // Uses the same hours-and-minutes layout as above, so 95 minutes gives "1h 35m ".
                // With no value it gives an empty string.
                if (_dataPresenter.EstimatedTimeForDetailsToDo != null) {
                    return string.Format("{0}h {1}m ", (int)_dataPresenter.EstimatedTimeForDetailsToDo / 60, (int)_dataPresenter.EstimatedTimeForDetailsToDo % 60);
                }
                return "";
            }
        }

        /// <summary>
        /// Time for details done
        /// </summary>
        public string TimeForDetailsDone {
            get {
                if (_dataPresenter.TimeForDetailsDone != null) {
                    return string.Format("{0}h {1}m ", (int)_dataPresenter.TimeForDetailsDone / 60, (int)_dataPresenter.TimeForDetailsDone % 60);
                }
                return "";
            }
        }

        /// <summary>
        /// Percentage done
        /// </summary>
        public double PercentageDone {
            get {
                return _dataPresenter.PercentageDone;
            }
            set {
                _dataPresenter.PercentageDone = value;
                OnPropertyChanged("PercentageDone");
            }
        }

        public bool DrivingTruckPlateVisible {
            // The driving plate shows only when there is a driving truck and its plate is not
            // empty.
            get => DrivingTruck != null && !string.IsNullOrEmpty(DrivingTruck.Plate);
        }
        public bool TrailerTruckPlateVisible {
            // The trailer plate shows only when it differs from a visible driving plate. With
            // driving "AB123" and trailer "AB123" the result is false, so the same plate is never
            // shown twice.
            get => TrailerTruck != null && !string.IsNullOrEmpty(TrailerTruck.Plate)
                && DrivingTruckPlateVisible && (TrailerTruck.Plate != DrivingTruck.Plate);
        }

        /// <summary>
        /// Loads the mission.
        /// </summary>
        public void ExecuteLoadMission() {
            // Busy is set before the request so the indicator shows while the presenter loads.
            IsBusy = true;
            _presenter.ActionLoadMission();
        }

        public void GoBack() {
            _presenter.ActionGoBack();
        }

        /// <summary>
        /// Refreshs the data.
        /// </summary>
        public void RefreshData() {
            // Reassigning the presenter's own values runs the setters, which raise the notices for
            // the trucks and both plate visibility flags. The values themselves do not change.
            DrivingTruck = _dataPresenter.DrivingTruck;
            TrailerTruck = _dataPresenter.TrailerTruck;
            // These properties only read through or format, so a change notice is enough for the
            // bindings to reread them.
            OnPropertyChanged("ActiveTrucks");
            OnPropertyChanged("NDetailsToDo");
            OnPropertyChanged("TimeForDetailsDone");
            OnPropertyChanged("EstimatedTimeForDetailsDone");
            OnPropertyChanged("EstimatedTimeForDetailsToDo");
            PercentageDone = _dataPresenter.PercentageDone;
        }

        private void OpenVisirunPosition(Truck truck) {
            if (truck != null) {
                // Passes the row's DrivingTruck, which may itself be null.
                _presenter.ActionOpenVisirunPosition(truck.DrivingTruck);
            }
        }

        public void OpenMap(Truck truck) {
            if (truck != null) {
                // Hands on the row's DrivingTruck. The presenter checks it for null and for
                // missing coordinates.
                _presenter.OpenMap(truck.DrivingTruck);
            }
        }
    }
}
