/*
 * Refreshes the driver's mission list on a repeating timer and reports results to a
 * TransportPresenter, which the constructor stores as both the data presenter and the output
 * presenter. Each tick reads the current position and passes it to LoadMission. LoadMission loads
 * the state table on first use, asks DataHandlerManager to update the mission, and removes
 * cancelled transports from the front of the active list. It then marks where the truck or trailer
 * changes, adds the distance to the first transport, and sends either the lists or a
 * MissionException to the presenter. ConfirmMissionRead moves the active missions to the LET state
 * id, and LoadStates fills the session's state table from the data service.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace meltetix
{
    public class TransportInteractor : ITransportInteractor
    {
        private ITransportDataPresenter _dataPresenter;
        private ITransportOutputActionPresenter _presenter;

        public TransportInteractor(TransportPresenter presenter)
        {
            _dataPresenter = presenter;
            _presenter = presenter;
            // The timer callback always returns true, so it repeats for the whole app lifetime.
            // LoadMission is async void and is not awaited, so ticks can overlap if a load takes
            // longer than the interval.
            Device.StartTimer(TimeSpan.FromSeconds(App.REFRESH_LIST_SEC), () =>
            {
                GetCurrentPosition().ContinueWith(t =>
                {
                    // t.Result rethrows if the position task failed, so that tick skips the
                    // mission load. The continuation's return value is not used.
                    LoadMission(t.Result);
                    return true;
                });
                
                return true; // True = Repeat again, False = Stop the timer
            });
        }

        public async void LoadMission(Position? currentPosition)
        {
            try
            {
                // The state table is loaded only when the session has none. If loading fails, a
                // generic error is reported and no mission update is attempted.
                if (SessionManager.TransportDetailStates == null)
                {
                    if (!await LoadStates())
                    {
                        _presenter.LoadMissionError(new MissionException(MissionException.Types.generic, "Problema con il caricamento dei dati"));
                        return;
                    }
                }
                var result = await DataHandlerManager.Instance.UpdateMission();

                if (result.Event == OutcomeEvents.error)
                {
                    // Only authentication and invalid-user errors stop the load here. Other error
                    // outcomes fall through and use whatever Mission the manager already holds.
                    if (result.Error.Type == MissionException.Types.authFailed
                      || result.Error.Type == MissionException.Types.invalidUser)
                    {
                        _presenter.LoadMissionError(result.Error);
                        return;
                    }
                }

                if (DataHandlerManager.Instance.Mission != null)
                {
                    if (DataHandlerManager.Instance.Mission.Active != null
                      || DataHandlerManager.Instance.Mission.Archived != null)
                    {
                        
                        if (DataHandlerManager.Instance.HasMissionActive)
                        {
                            // elimino il primo viaggio finchè non si trova uno diverso da annullato
                            while (DataHandlerManager.Instance.Mission.Active.Count > 0
                              && DataHandlerManager.Instance.Mission.Active.First().StateCode == EN_TRANSPORT_STATE.CAN) { 
                                // This removes items from the manager's own Active list, so later
                                // reads of the mission see the pruned list too.
                                DataHandlerManager.Instance.Mission.Active.RemoveAt(0);
                            }
                        }

                        // The lists are copied into new ObservableCollections only when the
                        // manager's flags report content. Otherwise null is passed to the
                        // presenter.
                        var active = DataHandlerManager.Instance.HasMissionActive ? new ObservableCollection<TransportViewModel>(DataHandlerManager.Instance.Mission.Active) : null;

                        var archived = DataHandlerManager.Instance.Mission.Archived;

                        var archivedObs = DataHandlerManager.Instance.HasMissionArchived ? new ObservableCollection<TransportViewModel>(archived) : null;


                        if(active != null)
                        {
                            for (int i = 0; i < active.Count; i++)
                            {
                                // The plate is shown on the first row and wherever the truck or
                                // trailer id changes from the row before. For example, trucks A,
                                // A, B give true, false, true. The i == 0 test short-circuits, so
                                // index -1 is never read.
                                active[i].ShowTruckPlate = (i == 0 || active[i].IDDrivingTruck != active[i-1].IDDrivingTruck
                                                      || active[i].IDTrailerTruck != active[i-1].IDTrailerTruck);
                            }

                            if (currentPosition != null)
                            {
                                // Aggiungo la distanza dal primo trasporto
                                if(DataHandlerManager.Instance.HasMissionActive)
                                {
                                    // A distance is set only on the first active transport, only
                                    // when a position was obtained and it has a latitude.
                                    if(active[0].LocationLat != null)
                                    {
                                        active[0].TravelDistance = GeoUtility.CalculateDistance((Position)currentPosition, new Position((double)active[0].LocationLat, (double)active[0].LocationLon));
                                    }
                                }
                            }
                        }

                        _presenter.LoadMissionSuccess(active, archivedObs);
                    }
                    else
                    {
                        _presenter.LoadMissionError(new MissionException(MissionException.Types.generic, "Nessuna missione presente"));
                    }
                }
                else
                {
                    _presenter.LoadMissionError(new MissionException(MissionException.Types.generic, "Nessuna missione presente"));
                }
            }
            catch (Exception ex)
            {

                // Every exception is turned into the same generic error, and the exception details
                // are not passed on.
                _presenter.LoadMissionError(new MissionException(MissionException.Types.generic, "Errore caricamento missione"));
            }
        }

        public async Task<Position?> GetCurrentPosition()
        {
            return await GeoUtility.GetCurrentPosition(false);
        }

        public void ConfirmMissionRead()
        {
            try
            {
                // A logged-out user gets invalidUser, and a missing id for the LET state gets
                // invalidData. In both cases nothing is changed.
                if (!SessionManager.Instance.IsUserLogged)
                {
                    _presenter.ConfirmMissionReadError(new TransportException(TransportException.Types.invalidUser));
                    return;
                }
                var stateId = SessionManager.Instance.GetIDState(EN_TRANSPORT_STATE.LET);
                if (stateId == null)
                {
                    _presenter.ConfirmMissionReadError(new TransportException(TransportException.Types.invalidData));
                    return;
                }

                DataHandlerManager.Instance.ChangeMissionActiveStates(stateId.Value);
                _presenter.ConfirmMissionReadSuccess();
            }
            catch (Exception ex)
            {
                _presenter.ConfirmMissionReadError(new TransportException(TransportException.Types.generic, "Errore aggiornamento stato"));
            }
        }


        /// <summary>
        /// An online or backup success with at least one state is mapped into SessionManager and
        /// returns true. Any other event, or an empty or missing list, returns false and leaves the
        /// session unchanged.
        /// </summary>
        public async Task<bool> LoadStates()
        {
            var result = await DataServiceManager.Instance.GetStates();

            switch (result.Event)
            {
                case OutcomeDataEvents.onlineSuccess:
                case OutcomeDataEvents.backupSuccess:
                    if (result.Element?.States == null || result.Element.States.Count < 1)
                    {
                        return false;
                    }
                    SessionManager.Instance.MapTransportDetailStates(result.Element);
                    break;
                default:
                    return false;
            }
            return true;
        }

    }
}
