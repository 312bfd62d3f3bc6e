using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Maps;

namespace meltetix
{
    /// <summary>
    /// A single object serves as the data source, the input handler and the output callback target
    /// for the transport list. It holds the active and archived rows, the position and the message.
    /// </summary>
    public class TransportPresenter : ITransportDataPresenter, ITransportInputActionPresenter, ITransportOutputActionPresenter
    {
        private ITransportView _view;
        private ITransportRouter _router;
        public ITransportInteractor Interactor;

        public TransportPresenter(ITransportView view)
        {
            _view = view;
            _router = new TransportRouter(_view);
            Interactor = new TransportInteractor(this);
        }

        public ObservableCollection<TransportViewModel> ActiveMissionDetails { get; set; }
        public ObservableCollection<TransportViewModel> ArchiviedMissionDetails { get; set; }
        public Position? CurrentPosition { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// A load already running is not started again. The position is read first, so the
        /// interactor can give the distance to the next stop.
        /// </summary>
        public async void ActionLoadMission()
        {
            if (_view.IsBusy)
                return;
            _view.IsBusy = true;

            try
            {
                CurrentPosition = await Interactor.GetCurrentPosition();
                _view.PositionUpdated();
            }
            catch (Exception e)
            {
                // Without a position the list still loads, only without distance.
                App.TrackError(e, "ActionLoadMission");
            }

            Interactor.LoadMission(CurrentPosition);
        }

        /// <summary>
        /// The detail opens with the undo of its last state offered when its state is the latest
        /// one the driver set among the rows held here.
        /// </summary>
        public void ActionGoToTransportDetail(TransportViewModel transport)
        {
            if (transport == null)
                return;
            _router.GoToTransportDetail(transport, IsLastState(transport));
        }

        public void ActionConfirmMissionRead()
        {
            _view.IsBusy = true;
            Interactor.ConfirmMissionRead();
        }

        public void GoBack()
        {
            _router.GoBack();
        }

        public void LoadMissionSuccess(ObservableCollection<TransportViewModel> activeMissionDetails, ObservableCollection<TransportViewModel> archiviedMissionDetails)
        {
            _view.IsBusy = false;
            ActiveMissionDetails = activeMissionDetails;
            ArchiviedMissionDetails = archiviedMissionDetails;
            Message = null;
            _view.RefreshData();
        }

        /// <summary>
        /// Session errors lead to the login page; any other error keeps the rows already held and
        /// leaves its text in Message.
        /// </summary>
        public void LoadMissionError(MissionException e)
        {
            _view.IsBusy = false;
            Message = e.Message;
            if (e.Type == MissionException.Types.authFailed || e.Type == MissionException.Types.invalidUser)
            {
                _router.ShowErrorMessage("Sessione scaduta!");
                _router.GoToLoginPage();
                return;
            }
            _view.RefreshData();
        }

        /// <summary>
        /// The rows changed state, so the list is loaded again.
        /// </summary>
        public void ConfirmMissionReadSuccess()
        {
            _view.IsBusy = false;
            ActionLoadMission();
        }

        public void ConfirmMissionReadError(TransportException e)
        {
            _view.IsBusy = false;
            if (e.Type == TransportException.Types.authFailed || e.Type == TransportException.Types.invalidUser)
            {
                _router.ShowErrorMessage("Sessione scaduta!");
                _router.GoToLoginPage();
                return;
            }
            _router.ShowErrorMessage(e.Message);
        }

        /// <summary>
        /// True when the row has a state the driver set and no other row held here has a state
        /// the driver set later: the undo takes back the driver's last operation.
        /// </summary>
        private bool IsLastState(TransportViewModel transport)
        {
            if (!IsSetByDriver(transport))
                return false;

            var rows = (ActiveMissionDetails ?? Enumerable.Empty<TransportViewModel>())
                .Concat(ArchiviedMissionDetails ?? Enumerable.Empty<TransportViewModel>());
            return !rows.Any(t => IsSetByDriver(t) && t.StateDateTime.Value > transport.StateDateTime.Value);
        }

        /// <summary>
        /// A state with a time that the office doesn't set: not planned (PIAINV, PIAMOD) or
        /// cancelled.
        /// </summary>
        private static bool IsSetByDriver(TransportViewModel transport)
        {
            return transport.StateDateTime.HasValue
                && transport.StateCode != EN_TRANSPORT_STATE.PIAINV
                && transport.StateCode != EN_TRANSPORT_STATE.PIAMOD
                && transport.StateCode != EN_TRANSPORT_STATE.CAN;
        }
    }
}
