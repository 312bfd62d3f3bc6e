/*
 * Binds a TrucksPage to one TrucksPresenter, which it creates with itself as the view and then
 * uses both for user actions and as the store of truck data. The commands forward taps to the
 * presenter, handing over each truck's DrivingTruck rather than the truck itself. The data
 * properties read and write through the presenter, and RefreshData raises their change
 * notifications so bindings re-read them. Loading starts during construction and marks the page
 * busy.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Plugin.Fingerprint;
using Xamarin.Forms;

namespace meltetix
{
    public class TrucksPageViewBinder : BaseViewModel, ITrucksView
    {

        private TrucksPage _currentPage = null;
        private ITrucksDataPresenter _dataPresenter;

        ITrucksInputActionPresenter _presenter;
        public ICommand TruckCommand { get; private set; }
        public ICommand BackCommand { get; private set; }

        public ICommand VisirunLocationCommand { get; private set; }

        public ICommand OpenTruckMapCommand { get; private set; }

        public TrucksPageViewBinder(TrucksPage currentPage)
        {
            _currentPage = currentPage;
            // One instance serves both interfaces, so whatever the presenter loads through its
            // actions is what ActiveTrucks and PercentageDone read.
            TrucksPresenter lPresenter = new TrucksPresenter(this);
            _presenter = lPresenter;
            _dataPresenter = lPresenter;
            BackCommand = new Command(GoBack);

            // The parameter is cast to Truck: null passes the cast and is then ignored, while any
            // other type throws.
            VisirunLocationCommand = new Command((truck) => {
                OpenVisirunPosition((Truck)truck);
            });


            OpenTruckMapCommand = new Command((truck) => {
                OpenMap((Truck)truck);
            });
            ExecuteLoadMission();
        }

        public bool IsBusy
        {
            set
            {
                // Turning busy off also clears IsRefreshing, so a finished load ends the refresh
                // state; turning it on leaves IsRefreshing unchanged.
                CurrentPage.IsBusy = value;
                if (!value)
                {
                    IsRefreshing = value;
                }
            }
        }

        public TrucksPage CurrentPage
        {
            get
            {
                return _currentPage;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {

                // A new Command is built on every read of this property.
                return new Command(() =>
                {
                    IsRefreshing = true;
                    ExecuteLoadMission();
                    IsRefreshing = false;
                });

            }
        }
        bool _isRefreshing;
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }

            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        // PUBLIC PROPERTIES
        public ObservableCollection<TruckExt> ActiveTrucks
        {
            get { return _dataPresenter.ActiveTrucks; }
            // No change notification is raised here; bindings see a new collection only after
            // RefreshData.
            set { _dataPresenter.ActiveTrucks = value; }
        }
        public double PercentageDone
        {
            get { return _dataPresenter.PercentageDone; }
            set
            {
                _dataPresenter.PercentageDone = value;
                OnPropertyChanged("PercentageDone");
            }
        }
        // PUBLIC METHODS
        public void ExecuteLoadMission()
        {
            this.IsBusy = true;

            _presenter.ActionLoadMission();
        }

        public void GoBack()
        {
            _presenter.ActionGoBack();
        }
        
        public void RefreshData()
        {
            OnPropertyChanged("ActiveTrucks");
            OnPropertyChanged("PercentageDone");
        }

        private void OpenVisirunPosition(Truck truck)
        { 
            if (truck != null)
            {
                _presenter.ActionOpenVisirunPosition(truck.DrivingTruck);
            }
        }

        public void OpenMap(Truck truck)
        {
            if (truck != null)
            {
                // A null truck is skipped without calling the presenter.
                _presenter.OpenMap(truck.DrivingTruck);
            }
        }
    }
}
