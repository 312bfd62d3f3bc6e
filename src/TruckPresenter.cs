/*
 * Connects the truck view, the interactor and the router. It keeps the page data in a
 * TruckViewModel and exposes each of its values through pass-through properties. A load sets the
 * page busy, the interactor answers through LoadMissionSuccess or LoadMissionError, and a success
 * stores the values and then asks the view to refresh. Every callback clears the busy state first,
 * so the indicator ends on either path.
 */
using System;
using System.Collections.ObjectModel;

namespace meltetix
{
    public class TruckPresenter : ITruckDataPresenter, ITruckInputActionPresenter, ITruckOutputActionPresenter
    {
        private ITruckView _view;
        private ITruckRouter _router;
        private TruckViewModel _viewModel;
        public ITruckInteractor Interactor;
        public TruckPresenter(ITruckView view)
        {
            _view = view;
            _router = new TruckRouter(_view);
            _viewModel = new TruckViewModel();
            Interactor = new TruckInteractor(this);
        }
        public void ActionLoadMission()
        {
            // Sets busy on the page itself, while the callbacks clear it through the view's
            // IsBusy.
            _view.CurrentPage.IsBusy = true;
            Interactor?.LoadMission();
        }
        public void LoadMissionSuccess(ObservableCollection<Truck> activeTrucks, TruckModel drivingTruck, TruckModel trailerTruck, int? estimatedTimeForDetailsToDo, int? timeForDetailsDone, int? estimatedTimeForDetailsDone, double percentageDone)
        {
            _view.IsBusy = false;
            // The values are stored before RefreshData so that the view reads the new ones.
            DrivingTruck = drivingTruck;
            TrailerTruck = trailerTruck;
            ActiveTrucks = activeTrucks;
            EstimatedTimeForDetailsDone = estimatedTimeForDetailsDone;
            EstimatedTimeForDetailsToDo = estimatedTimeForDetailsToDo;
            TimeForDetailsDone = timeForDetailsDone;
            PercentageDone = percentageDone;
            _view.RefreshData();
        }
        public void LoadMissionError(MissionException e)
        {
            _view.IsBusy = false;
            // Only authentication errors show a message and go to login. Other types, such as
            // "Nessuna missione in corso", just clear the busy state.
            if (e.Type == MissionException.Types.authFailed || e.Type == MissionException.Types.invalidUser)
            {
                _router.ShowErrorMessage("Sessione scaduta!");
                _router.GoToLoginPage();
            }
        }        
        public void LoadStatesSuccess()
        {
            _view.IsBusy = false;
            _router.GoToTransportPage();
        }

        public void LoadStatesError(StateException e)
        {
            _view.IsBusy = false;
            // No alert is shown for noConnection or for an inner InternetConnectionException.
            // Authentication errors show the message and then also go to login.
            if (e.Type != StateException.Types.noConnection)
            {
                if (e.InnerException?.GetType() != typeof(InternetConnectionException))
                    _router.ShowErrorMessage(e.Message);
            }
            if (e.Type == StateException.Types.authFailed || e.Type == StateException.Types.invalidUser)
                _router.GoToLoginPage();
        }

        public void ActionGoBack()
        {
            _router.GoBack();
        }

        public void ActionOpenVisirunPosition(TruckModel truck)
        {
            // The binder passes DrivingTruck without checking it; a row without one has no plate.
            if (truck == null)
            {
                OpenVisirunPositionError();
                return;
            }
            _view.IsBusy = true;
            // Busy stays set until the interactor calls back with success or error.
            Interactor.GetVisirunPosition(truck.Plate);
        }

        public void OpenVisirunPositionSuccess(double[] latlon)
        {
            _view.IsBusy = false;
            // Index 0 is used as latitude and index 1 as longitude, so the array needs at least
            // two entries.
            _router.OpenMap(latlon[0], latlon[1], "VISIRUN");
        }

        public void OpenVisirunPositionError()
        {
            _view.IsBusy = false;
            _router.ShowErrorMessage("Posizione visirun non trovata!");
        }               

        public void OpenMap(TruckModel truck)
        {
            // Both coordinates are required; otherwise an alert is shown and no map opens.
            if (truck == null || !truck.Latitude.HasValue || !truck.Longitude.HasValue)
            {
                _router.ShowErrorMessage("Impossibile determinare la posizione");
                return;
            }
            _router.OpenMap(truck.Latitude, truck.Longitude);
        }

        public TruckModel DrivingTruck { get => _viewModel.DrivingTruck; set => _viewModel.DrivingTruck = value; }
        public TruckModel TrailerTruck { get => _viewModel.TrailerTruck; set => _viewModel.TrailerTruck = value; }
        public ObservableCollection<Truck> ActiveTrucks { get => _viewModel.ActiveTrucks; set => _viewModel.ActiveTrucks = value; }
        public int? EstimatedTimeForDetailsToDo { get => _viewModel.EstimatedTimeForDetailsToDo; set => _viewModel.EstimatedTimeForDetailsToDo = value; }
        public int? TimeForDetailsDone { get => _viewModel.TimeForDetailsDone; set => _viewModel.TimeForDetailsDone = value; }
        public int? EstimatedTimeForDetailsDone { get => _viewModel.EstimatedTimeForDetailsDone; set => _viewModel.EstimatedTimeForDetailsDone = value; }
        public double PercentageDone { get => _viewModel.PercentageDone; set => _viewModel.PercentageDone = value; }
    }
}
