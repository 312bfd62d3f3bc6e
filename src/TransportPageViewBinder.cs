/*
 * Binds the transport list page to one TransportPresenter, which it holds under two interfaces:
 * one for actions such as loading, navigating and confirming a read, and one for data such as the
 * active and archived lists, the position and the message. RefreshData picks the list for the
 * selected tab and assigns it to MissionDetails. The MissionDetails setter splits that list into
 * NextTransport and FilteredMissionDetails, then raises change notifications for every property
 * derived from the lists. Switching tabs swaps the two buttons' colours and reloads. A position
 * update recomputes the first row's distance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace meltetix
{
    public class TransportPageViewBinder : BaseViewModel, ITransportView
    {
        /// <summary>
        /// Kept as the concrete page so that CurrentPage and IsBusy can read and set its busy flag
        /// directly.
        /// </summary>
        private TransportPage _currentPage;
        /// <summary>
        /// Both presenter fields point to the same TransportPresenter instance, created in the
        /// constructor with this binder as its view.
        /// </summary>
        private ITransportDataPresenter _dataPresenter;
        private ITransportInputActionPresenter _presenter;
        public ICommand RefreshCommand { get; private set; }
        public ICommand NextTappedCommand { get; private set; }
        public ICommand ReadCommand { get; private set; }

        // ui bindings
        private bool _ShowActiveMissionDetails = true;
        private string _ToDoButtonTextColor = "#FFFFFF";
        private string _ToDoButtonBackground = ColorUtility.PrimaryColorHex;
        private string _DoneButtonTextColor = ColorUtility.PrimaryColorHex;
        private string _DoneButtonBackground = "#FFFFFF";
        private TransportViewModel _nextTransport = null;
        private string _headerText = "PROSSIMO";

        private bool _ProjectIsRefreshing = false;
        private bool _IsListScrolledToEnd = false;
        private ObservableCollection<TransportViewModel> _FilteredMissionDetails = null;

        public TransportPageViewBinder(TransportPage currentPage)
        {
            _currentPage = currentPage;
            // The presenter must exist before any binding is read, since most getters dereference
            // _dataPresenter without a null check.
            var transportPresenter = new TransportPresenter(this);
            _presenter = transportPresenter;
            _dataPresenter = transportPresenter;

            RefreshCommand = new Command(LoadTransportDetails);
            // The command parameter is cast to TransportViewModel, so a parameter of another type
            // throws InvalidCastException, while null is passed through.
            NextTappedCommand = new Command(transport => { GoTransportDetail((TransportViewModel)transport); });
            ReadCommand = new Command(ConfirmMissionRead);
        }


        public Page CurrentPage { get => _currentPage; }
        public bool IsBackVisible { get => true; }
        public string UserHeader { get => SessionManager.Instance.EmployeeData.FullName; }
        public string NotificationImageSource => "refresh.png";

        /// <summary>
        /// The busy state lives on the page. Clearing it also clears ProjectIsRefreshing so the
        /// refresh indicator stops, but setting it to true leaves that flag as it is.
        /// </summary>
        public bool IsBusy
        {
            get => CurrentPage.IsBusy;
            set
            {
                CurrentPage.IsBusy = value; if (!value) ProjectIsRefreshing = value;
            }
        }


        /// <summary>
        /// Unlike UserHeader, this uses a null-conditional, so a missing EmployeeData gives null
        /// instead of throwing.
        /// </summary>
        public string Username => SessionManager.Instance.EmployeeData?.FullName;

        /// <summary>
        /// True selects the pending tab and false the completed one. Assigning the current value
        /// returns early with no colour swap and no reload. Otherwise the two buttons trade text
        /// and background colours and RefreshData loads the other list.
        /// </summary>
        public bool ShowActiveMissionDetails
        {
            get => _ShowActiveMissionDetails;
            set
            {
                if (_ShowActiveMissionDetails == value) return;
                _ShowActiveMissionDetails = value;

                if (value)
                {
                    ToDoButtonTextColor = "#FFFFFF";
                    ToDoButtonBackground = ColorUtility.PrimaryColorHex;
                    DoneButtonTextColor = ColorUtility.PrimaryColorHex;
                    DoneButtonBackground = "#FFFFFF";
                }
                else
                {
                    ToDoButtonTextColor = ColorUtility.PrimaryColorHex;
                    ToDoButtonBackground = "#FFFFFF";
                    DoneButtonTextColor = "#FFFFFF";
                    DoneButtonBackground = ColorUtility.PrimaryColorHex;
                }
                OnPropertyChanged("ShowActiveMissionDetails");
                RefreshData();
            }
        }

        /// <summary>
        /// False on the completed tab, and also when the active list is null or empty.
        /// </summary>
        public bool NextDetailVisible { get => ShowActiveMissionDetails && _dataPresenter.ActiveMissionDetails != null && _dataPresenter.ActiveMissionDetails.Count>0; }

        /// <summary>
        /// Counts the active entries whose state is not CAN. For example, 5 entries with 2 of them
        /// CAN give "DA COMPLETARE (3)". With no list, only the label and a trailing space remain.
        /// </summary>
        public string ButtonToDoText => "DA COMPLETARE " + (_dataPresenter != null && _dataPresenter.ActiveMissionDetails != null ? "(" + (_dataPresenter.ActiveMissionDetails.Where(a => !a.StateCode.Equals(EN_TRANSPORT_STATE.CAN))?.Count()) + ")" : "");

        /// <summary>
        /// Unlike the pending count, every archived entry is counted, with no state filter.
        /// </summary>
        public string ButtonDoneText => "COMPLETATE " + (_dataPresenter != null && _dataPresenter.ArchiviedMissionDetails != null ? "(" + _dataPresenter.ArchiviedMissionDetails.Count + ")" : "");

        public string ToDoButtonTextColor
        {
            get => _ToDoButtonTextColor;
            set
            {
                _ToDoButtonTextColor = value;
                OnPropertyChanged("ToDoButtonTextColor");
            }
        }

        public string ToDoButtonBackground
        {
            get => _ToDoButtonBackground;
            set
            {
                _ToDoButtonBackground = value;
                OnPropertyChanged("ToDoButtonBackground");
            }
        }

        public string DoneButtonTextColor
        {
            get => _DoneButtonTextColor;
            set
            {
                _DoneButtonTextColor = value;
                OnPropertyChanged("DoneButtonTextColor");
            }
        }

        public string DoneButtonBackground
        {
            get => _DoneButtonBackground;
            set
            {
                _DoneButtonBackground = value;
                OnPropertyChanged("DoneButtonBackground");
            }
        }

        public string CurrentTruckDrivingPlate => DataHandlerManager.Instance.Mission?.CurrentDrivingTruck?.Plate;

        public string CurrentTruckTrailerPlate => DataHandlerManager.Instance.Mission?.CurrentTrailerTruck?.Plate;

        /// <summary>
        /// The trailer plate shows only when it is present and differs from the driving plate, so
        /// the same plate on both gives false.
        /// </summary>
        public bool CurrentTruckTrailerPlateVisible => !string.IsNullOrEmpty(CurrentTruckTrailerPlate) && (CurrentTruckTrailerPlate != CurrentTruckDrivingPlate);

        public TransportViewModel NextTransport
        {
            get => _nextTransport;
            set
            {
                _nextTransport = value; OnPropertyChanged("NextTransport");
            }
        }

        public bool ProjectIsRefreshing
        {
            get => _ProjectIsRefreshing;
            set
            {
                _ProjectIsRefreshing = value;
                OnPropertyChanged("ProjectIsRefreshing");
            }
        }

        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                OnPropertyChanged("HeaderText");
            }
        }

        /// <summary>
        /// The getter reads from the presenter on each access, so it always follows the selected
        /// tab. The setter never stores the value it receives.
        /// </summary>
        public ObservableCollection<TransportViewModel> MissionDetails
        {
            get
            {
                if (!ShowActiveMissionDetails)
                    return _dataPresenter.ArchiviedMissionDetails;
                return _dataPresenter.ActiveMissionDetails;
            }
            set
            {
                // On the pending tab the first entry becomes the next stop and the rest fill the
                // list below the header.
                if (value != null && value.Count > 0 && ShowActiveMissionDetails)
                {
                    // The enclosing condition guarantees a non-empty value, so First() cannot fail
                    // here.
                    NextTransport = value != null ? value.First() : null;
                    // A first entry in state INC switches the header to "IN CORSO"; any other
                    // state gives "PROSSIMO".
                    if (NextTransport.StateCode.Equals(EN_TRANSPORT_STATE.INC))
                        HeaderText = "IN CORSO";
                    else HeaderText = "PROSSIMO";

                    // The remaining rows are taken from the presenter's active list. For example,
                    // 4 active entries leave 3 rows below the header, while a single entry leaves
                    // the list null.
                    if (_dataPresenter.ActiveMissionDetails.Count > 1)
                        FilteredMissionDetails = new ObservableCollection<TransportViewModel>(_dataPresenter.ActiveMissionDetails.Skip(1));
                    else FilteredMissionDetails = null;
                }
                else
                {
                    // On the finished tab, or with a null or empty value, the whole list is shown
                    // and there is no next stop.
                    FilteredMissionDetails = value;
                    NextTransport = null;
                }
                // Reset on every assignment. RefreshData computes the flag again right after
                // assigning MissionDetails.
                IsListScrolledToEnd = false;
                // These properties have no backing fields, so each one has to be announced here
                // whenever the lists change.
                OnPropertyChanged("MissionDetails");
                OnPropertyChanged("ListIsPopulated");
                OnPropertyChanged("ListIsEmpty");
                OnPropertyChanged("MissionMessage");
                OnPropertyChanged("IsMissionToRead");
                OnPropertyChanged("NextDetailVisible");
                OnPropertyChanged("ButtonToDoText");
                OnPropertyChanged("ButtonDoneText");
            }
        }

        /// <summary>
        /// The position is stored on the presenter. When a next stop exists, the first row's
        /// distance is recomputed and copied onto NextTransport, then announced so the header shows
        /// it.
        /// </summary>
        public Position? CurrentPosition
        {
            get => _dataPresenter.CurrentPosition;
            set
            {
                _dataPresenter.CurrentPosition = value;
                OnPropertyChanged("CurrentPosition");
                if (MissionDetails != null && MissionDetails.Count > 0 && NextTransport != null)
                {
                    MissionDetails[0].CalculateDistance(value);
                    NextTransport.LocationDistance = MissionDetails[0].LocationDistance;
                    OnPropertyChanged("NextTransport");
                }
            }
        }

        /// <summary>
        /// True when every active entry is in state PIAINV, PIAMOD or CAN. All() on an empty list
        /// returns true, so an empty active list counts as to-read, while a null list gives false.
        /// </summary>
        public bool IsMissionToRead
        {
            get
            {
                if (_dataPresenter.ActiveMissionDetails == null) return false;
                return _dataPresenter.ActiveMissionDetails.All(t => EN_TRANSPORT_STATE.PIAINV == t.StateCode) ||
                       _dataPresenter.ActiveMissionDetails.All(t => EN_TRANSPORT_STATE.PIAMOD == t.StateCode) ||
                       _dataPresenter.ActiveMissionDetails.All(t => EN_TRANSPORT_STATE.PIAINV == t.StateCode || EN_TRANSPORT_STATE.PIAMOD == t.StateCode || EN_TRANSPORT_STATE.CAN == t.StateCode);
            }
        }
        /// <summary>
        /// True when at least one active entry is PIAMOD. An empty or null list gives false.
        /// </summary>
        public bool IsDetailToRead
        {
            get
            {
                if (_dataPresenter.ActiveMissionDetails == null) return false;
                return _dataPresenter.ActiveMissionDetails.Any(t => EN_TRANSPORT_STATE.PIAMOD == t.StateCode);
            }
        }

        public bool IsListScrolledToEnd { get => _IsListScrolledToEnd; set { _IsListScrolledToEnd = value; OnPropertyChanged("IsListScrolledToEnd"); } }

        /// <summary>
        /// The message is stored on the presenter; the binder only relays it and raises the
        /// notification.
        /// </summary>
        public string MissionMessage { get => _dataPresenter.Message; set { _dataPresenter.Message = value; OnPropertyChanged("MissionMessage"); } }

        public ObservableCollection<TransportViewModel> FilteredMissionDetails
        {
            get => _FilteredMissionDetails;
            set
            {
                _FilteredMissionDetails = value;
                OnPropertyChanged("FilteredMissionDetails");
            }
        }

        /// <summary>
        /// Follows the selected tab's list, so it can be true on one tab and false on the other.
        /// </summary>
        public bool ListIsPopulated => MissionDetails != null && MissionDetails.Count > 0;
        public bool ListIsEmpty => !ListIsPopulated;

        /// <summary>
        /// These members forward to the action presenter; the results come back through this view's
        /// members.
        /// </summary>
        public void LoadTransportDetails() => _presenter.ActionLoadMission();
        public void GoBack() => _presenter.GoBack();
        public void GoTransportDetail(TransportViewModel transport) => _presenter.ActionGoToTransportDetail(transport);

        // ui methods
        public void RefreshData()
        {
            // Assigning MissionDetails runs its setter, which fills NextTransport and
            // FilteredMissionDetails before the plate notifications below.
            if (ShowActiveMissionDetails)
                MissionDetails = _dataPresenter.ActiveMissionDetails;
            else MissionDetails = _dataPresenter.ArchiviedMissionDetails;

            OnPropertyChanged("CurrentTruckDrivingPlate");
            OnPropertyChanged("CurrentTruckTrailerPlate");
            OnPropertyChanged("CurrentTruckTrailerPlateVisible");
            // True when there is no list. Otherwise true only if the mission is to-read and has at
            // most one row. For example, a single PIAINV entry gives true, while three entries
            // give false.
            IsListScrolledToEnd = MissionDetails != null ? (IsMissionToRead && MissionDetails.Count <= 1) : true;
            ProjectIsRefreshing = false;
        }

        /// <summary>
        /// An empty query restores the full list. Matching on Note ignores case; a row without a
        /// note doesn't match.
        /// </summary>
        public void Search(string text)
        {
            // On the pending tab this copies the full list, first entry included, unlike the
            // setter, which leaves that entry out. MissionDetails must be non-null here.
            if (string.IsNullOrEmpty(text))
            {
                FilteredMissionDetails = new ObservableCollection<TransportViewModel>(MissionDetails);
                return;
            }

            // Matching ignores case through string.Contains with OrdinalIgnoreCase. For example,
            // "ritiro" matches a note containing "RITIRO". A null MissionDetails makes Where
            // throw.
            var list = MissionDetails.Where(o => o.Note != null && o.Note.Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
            FilteredMissionDetails = new ObservableCollection<TransportViewModel>(list);
        }

        public void ConfirmMissionRead() => _presenter.ActionConfirmMissionRead();

        /// <summary>
        /// Reassigns the presenter's own position through the setter so that the distance recompute
        /// and the notifications run.
        /// </summary>
        public void PositionUpdated()
        {
            CurrentPosition = _dataPresenter.CurrentPosition;
        }
    }
}
