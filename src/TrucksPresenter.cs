/*
 * Connects a trucks view to its router, view model and interactor. User actions come in and are
 * sent to the interactor or the router, and the interactor's results come back as output actions.
 * Loaded trucks and the completion percentage are kept in a TrucksViewModel and exposed through
 * the data properties, after which the view is told to refresh. Each result callback clears the
 * view's busy flag, and only session errors leave the page.
 */
using System.Collections.ObjectModel;

namespace meltetix {
    public class TrucksPresenter : ITrucksDataPresenter
                                    , ITrucksInputActionPresenter
                                    , ITrucksOutputActionPresenter {

        /// <summary>
        /// Truck view.
        /// </summary>
        ITrucksView _view;
        /// <summary>
        /// Truck model navigation.
        /// </summary>
        private ITrucksRouter _router;
        /// <summary>
        /// Truck model.
        /// </summary>
        private TrucksViewModel _viewModel;
        /// <summary>
        /// Truck interactor.
        /// </summary>
        public ITrucksInteractor Interactor;

        // --------------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="TrucksPresenter"/> class.
        /// </summary>
        /// <param name="view">View.</param>
        public TrucksPresenter(ITrucksView view) {
            _view = view;
            _router = new TrucksRouter(_view);
            _viewModel = new TrucksViewModel();
            // Created last and given this object, so the interactor's callbacks arrive at the
            // output actions below.
            Interactor = new TrucksInteractor(this);
        }

        // --------- Input Actions
        public void ActionLoadMission() {
            // Sets busy on the page directly rather than through the view's IsBusy.
            _view.CurrentPage.IsBusy = true;
            Interactor?.LoadTrucks();
        }

        // --------- Output Actions
        public void LoadTrucksSuccess(ObservableCollection<TruckExt> activeTrucks
                                                , double percentageDone) {
            _view.IsBusy = false;
            // Data is stored before RefreshData so the view rereads the new values.
            ActiveTrucks = activeTrucks;
            PercentageDone = percentageDone;
            _view.RefreshData();
        }

        public void LoadTrucksError(MissionException e) {
            _view.IsBusy = false;
            // Only an expired or invalid session shows an alert and replaces the main page with
            // login. Other errors just clear the busy flag.
            if (e.Type == MissionException.Types.authFailed || e.Type == MissionException.Types.invalidUser) {
                _router.ShowErrorMessage("Sessione scaduta!");
                _router.GoToLoginPage();
            }
        }

        public void ActionGoBack() {
            _router.GoBack();
        }

        public void ActionOpenVisirunPosition(TruckModel truck) {
            // The binder passes DrivingTruck without checking it; a row without one has no plate.
            if (truck == null) {
                OpenVisirunPositionError();
                return;
            }
            // The busy flag stays on until the interactor calls back with success or error.
            _view.IsBusy = true;
            Interactor.GetVisirunPosition(truck.Plate);
        }

        public void OpenVisirunPositionSuccess(double[] latlon) {
            _view.IsBusy = false;
            // The array is read as latitude then longitude and must hold at least two values.
            _router.OpenMap(latlon[0], latlon[1], "VISIRUN");
        }

        public void OpenVisirunPositionError() {
            _view.IsBusy = false;
            _router.ShowErrorMessage("Posizione visirun non trovata!");
        }
		/// <summary>
		/// Opens the map at the truck position.
		/// </summary>
		public void OpenMap(TruckModel truck){
			// A missing truck or either missing coordinate shows an alert instead of opening the
			// map.
			if (truck == null || truck.Latitude == null || truck.Longitude == null)
            {
				_router.ShowErrorMessage("Impossibile determinare la posizione");
				return;
			}
            // No title is passed, so the router's default of null is used.
            _router.OpenMap(truck.Latitude, truck.Longitude);
		}

        // --------- Data properties
        public ObservableCollection<TruckExt> ActiveTrucks
        {
            get
            {
                return _viewModel.ActiveTrucks;
            }
            set
            {
                _viewModel.ActiveTrucks = value;
            }
        }

        public double PercentageDone
        {
            get
            {
                return _viewModel.PercentageDone;
            }
            set
            {
                _viewModel.PercentageDone = value;
            }
        }

    }
}
