/*
 * Binds a transport detail page to a presenter and exposes the transport's data as bindable
 * properties. The constructor creates one TransportDetailPresenter that serves as both the data
 * presenter and the action presenter, and hands it this binder as its view. It then builds one
 * selectable index element per grouped detail, stores the transport through the presenter and asks
 * the page to set up its map. User commands pass through confirmation dialogs to presenter
 * actions. RefreshData re-reads the transport, decides which bottom-bar controls show and how tall
 * the bar is, raises change notifications and asks the page to rebuild its data view.
 */
using FFImageLoading.Forms;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    #region TransportDetailPage
    /// <summary>
    /// The derived text properties read TransportDetail directly, so a transport must be set before
    /// bindings evaluate them.
    /// </summary>
    public class TransportDetailPageViewBinder : BaseViewModel, ITransportDetailView
    {
        #region private fields

        TransportDetailPage _currentPage;
        ITransportDetailDataPresenter _dataPresenter;
        ITransportDetailInputActionPresenter _presenter;

        List<GrpIndexElemet> _GrpElementList;
        GrpIndexElemet _GrpElement;
        int _GrpIdx;
        bool _DataIsRefreshing;
        bool _StateVisible;
        bool _StateCommandVisible;
        bool _ViewedCommandVisible;

        /// <summary>
        /// Auto until RefreshData sets it to 70, or to 0 when the bottom bar has nothing to show.
        /// </summary>
        GridLength _BottomBarHeight = GridLength.Auto;
        #endregion

        #region constructors

        public TransportDetailPageViewBinder(TransportDetailPage currentPage, TransportViewModel transport, bool isLastState)
        {
            this._currentPage = currentPage;

            // The same instance fills both presenter fields, so actions and data share the
            // presenter's state.
            var presenter = new TransportDetailPresenter(this);
            this._presenter = presenter;
            this._dataPresenter = presenter;

            this.IsLastState = isLastState;

            var elementList = new List<GrpIndexElemet>();
            // Builds one element per grouped detail, and only index 0 starts selected. For
            // example, 3 groups give elements 0, 1 and 2 with element 0 selected. An exception
            // while counting leaves whatever was added so far.
            try
            {
                if (transport != null && transport.GroupedTransportDetails != null)
                {
                    for (int i = 0, n = transport.GroupedTransportDetails.Count(); i < n; i++)
                    {
                        elementList.Add(new GrpIndexElemet(i, i == 0));
                    }
                }
            }
            catch (Exception)
            {
            }

            this.GrpElementList = elementList;

            // The transport is stored in the presenter, not in this class, so every later read
            // goes through the presenter.
            TransportDetail = transport;

            // Runs after the transport is stored, so the page gets the same object the bindings
            // see.
            _currentPage.InitMap(transport);
        }
        #endregion

        public Page CurrentPage { get { return _currentPage; } }
        /// <summary>
        /// Write-only. Clearing busy also stops the refresh indicator, while setting busy leaves
        /// DataIsRefreshing unchanged.
        /// </summary>
        public bool IsBusy
        {
            set
            {
                this.CurrentPage.IsBusy = value;
                if (!value)
                {
                    DataIsRefreshing = value;
                }
            }
        }

        public TransportViewModel TransportDetail
        {
            // There is no backing field. The presenter's current value is returned, but a
            // notification is raised only through this setter.
            get { return _dataPresenter.TransportDetail; }
            set
            {
                _dataPresenter.TransportDetail = value;
                OnPropertyChanged(nameof(TransportDetail));
            }
        }

        public List<GrpIndexElemet> GrpElementList { get => _GrpElementList; set { this._GrpElementList = value; OnPropertyChanged(nameof(GrpElementList)); } }
        public GrpIndexElemet GrpElement
        {
            get => _GrpElement;
            // Keeps every element's Selected flag in step with the chosen element. A null value
            // deselects them all.
            set
            {
                this._GrpElement = value; OnPropertyChanged(nameof(GrpElement));
                if (GrpElementList != null)
                {
                    foreach (var el in GrpElementList)
                    {
                        el.Selected = (value != null && el.Idx == value.Idx) ? true : false;
                    }
                }
            }
        }
        public int GrpIdx
        {
            // Falls back to 0 when no element is selected.
            get => GrpElement != null ? GrpElement.Idx : 0;
            set
            {

                SetPosition(value);
                OnPropertyChanged(nameof(GrpIdx));
            }
        }

        //seleziona la posizione sulla barra
        public void SetPosition(int idx)
        {
            // The index must lie within GrpElementList, or the indexer throws. The GrpElement
            // setter already updates the flags, and the loop repeats that by index.
            this.GrpElement = GrpElementList[idx];

            foreach (var el in GrpElementList)
            {
                el.Selected = (el.Idx == idx) ? true : false;
            }
            OnPropertyChanged(nameof(GrpIdx));
        }

        /// <summary>
        /// Any type other than loading gets the unloading title.
        /// </summary>
        public string GrpTitle { get => TransportDetail.Type == EN_TRANSPORT_TYPE.loading ? "Multi carico" : "Multi scarico"; }


        /// <summary>
        /// Visible when both coordinates are positive, or when both city and address are non-blank.
        /// For example, lat 45.4 and lon 9.2 give true, while lat -1 with a blank address gives
        /// false.
        /// </summary>
        public bool MapLocationVisible =>
            TransportDetail != null &&
            ((TransportDetail.LocationLat > 0 && TransportDetail.LocationLon > 0)
            || (!String.IsNullOrWhiteSpace(TransportDetail.LocationCity) && !String.IsNullOrWhiteSpace(TransportDetail.LocationAdress)));

        /// <summary>
        /// A null package list counts as 0.
        /// </summary>
        public int NColli => TransportDetail.PackagesDetail == null ? 0 : TransportDetail.PackagesDetail.Count();

        public string LocationDescriptionTitle
        {
            get
            {
                // Rental "1" switches to start/end wording. Otherwise the title follows loading
                // versus unloading.
                if(!string.IsNullOrEmpty(TransportDetail.Rental) && TransportDetail.Rental.Equals("1"))
                {
                    if(TransportDetail.Type == EN_TRANSPORT_TYPE.loading)
                    {
                        return "Luogo di inizio";
                    }

                    return "Luogo di fine";
                }

                return TransportDetail.Type == EN_TRANSPORT_TYPE.loading ? "Luogo di Carico" : "Luogo di Scarico";
            }
        }

        public string PairedLocationDescriptionTitle
        {
            get
            {
                // Counterpart of LocationDescriptionTitle, naming the other end of the same
                // pairing.
                if (!string.IsNullOrEmpty(TransportDetail.Rental) && TransportDetail.Rental.Equals("1"))
                {
                    if (TransportDetail.Type == EN_TRANSPORT_TYPE.loading)
                    {
                        return "Fine";
                    }

                    return "Inizio";
                }

                return TransportDetail.Type == EN_TRANSPORT_TYPE.loading ? "Destinazione" : "Origine del carico";
            }
        }


        public bool DataIsRefreshing { get => _DataIsRefreshing; set { _DataIsRefreshing = value; OnPropertyChanged(nameof(DataIsRefreshing)); } }
        public bool StateVisible { get => _StateVisible; set { _StateVisible = value; OnPropertyChanged(nameof(StateVisible)); } }
        public bool StateCommandVisible { get => _StateCommandVisible; set { _StateCommandVisible = value; OnPropertyChanged(nameof(StateCommandVisible)); } }
        public bool ViewedCommandVisible { get => _ViewedCommandVisible; set { _ViewedCommandVisible = value; OnPropertyChanged(nameof(ViewedCommandVisible)); } }
        public GridLength BottomBarHeight { get => _BottomBarHeight; set { _BottomBarHeight = value; OnPropertyChanged(nameof(BottomBarHeight)); } }

        public string StateCommandText
        {
            get
            {
                // The checks run in order and the first match wins. A closed state shows its
                // description, the time and the media count, for example a time of 14:05 with 2
                // media gives "...\r\nALLE 14:05 [2 Media]".
                if (TransportDetail.IsCloseState)
                {
                    var txt = $"{TransportDetail.StateDescription}\r\n" + (TransportDetail.StateDateTime.HasValue ? $"ALLE {TransportDetail.StateDateTime.Value.ToString("HH:mm")}" : "");
                    var n = TransportDetail.NMedias;
                    return txt + (n > 0 ? $" [" + n.ToString() + " Media]" : "");
                }
                else if (TransportDetail.IsNextCloseStates)
                {
                    return " COMPLETA ".ToUpper();
                }
                else if (TransportDetail.NextStates != null && TransportDetail.NextStates.Length > 0 && TransportDetail.NextStates[0].CODE == EN_TRANSPORT_STATE.INC)
                {
                    return TransportDetail.TypeDescription;
                }

                return "Cambia stato".ToUpper();
            }
        }

        /// <summary>
        /// A plain auto-property, so callers raise its notification themselves after changing it.
        /// </summary>
        public bool IsLastState { get; set; }

        public ICommand RefreshCommand { get; private set; }
        /// <summary>
        /// Each read builds a new Command instance.
        /// </summary>
        public ICommand StateCommand => new Xamarin.Forms.Command(() => { this.OpenChangeStatePage(); });
        public ICommand ViewedCommand => new Xamarin.Forms.Command(() => { this.ChangeStatePageToViewed(); });
        public ICommand RemoveLastStateCommand => new Xamarin.Forms.Command(() => { this.RemoveLastState(); });

        #region Actions
        public void GoBack()
        {
            _presenter.GoBack();
        }

        public void OpenMap()
        {
            _presenter.OpenMap();
        }

        public async void OpenChangeStatePage()
        {
            // A LET transport needs confirmation before it moves to INC. PIAINV goes straight to
            // LET, and every other state opens the change-state page.
            if (TransportDetail.StateCode == EN_TRANSPORT_STATE.LET)
            {
                string message = "";
                if (!string.IsNullOrEmpty(TransportDetail.Rental) && TransportDetail.Rental.Equals("1"))
                {
                    message = string.Format("Confermi l'operazione di " + TransportDetail.TypeDescription.ToLower() + " disposizione?");
                }
                else //Inizio conferma della missione
                {
                    message = string.Format("Confermi di iniziare l'operazione di " + TransportDetail.TypeDescription.ToLower() + "?");
                }

                var conferma = await this.CurrentPage.DisplayAlert(String.Empty, message, "Si", "No");
                if (!conferma)
                    return;

                // Set before the state change so the undo-last-state control becomes available.
                IsLastState = true;
                OnPropertyChanged(nameof(IsLastState));
                // The INC code is resolved through SessionManager, and .Value expects that lookup
                // to return a value.
                var state = SessionManager.GetStateCode(EN_TRANSPORT_STATE.INC.GetID());
                _presenter.ActionChangeState(state.Value.GetID(), null);
            }
            else if (TransportDetail.StateCode == EN_TRANSPORT_STATE.PIAINV)
            {
                _presenter.ActionChangeState(EN_TRANSPORT_STATE.LET.GetID(), null);
            }
            else
            {
                _presenter.OpenChangeStatePage();
            }
        }

        public void ChangeStatePageToViewed()
        {
            // A cancelled transport is removed; any other state is marked LET.
            if (TransportDetail.StateCode.HasValue && TransportDetail.StateCode == EN_TRANSPORT_STATE.CAN)
            {
                _presenter.ActionRemoveDeleted();
            }
            else
            {
                _presenter.ActionChangeState(EN_TRANSPORT_STATE.LET.GetID(), null);
            }
        }

        public async void RemoveLastState()
        {
            try
            {
                // Returns without asking anything when there is no previous state to return to.
                if (TransportDetail == null || TransportDetail.PrevStates == null || TransportDetail.PrevStates.Length == 0)
                    return;

                var states = TransportDetail.PrevStates;

                var conferma = await this.CurrentPage.DisplayAlert("Attenzione", "Confermi voler tornare allo stato precedente ed annullare l'ultima operazione?", "Si", "No");
                if (!conferma)
                    return;

                // The first entry of PrevStates is taken as the state to go back to.
                EN_TRANSPORT_STATE? changeState = states[0].CODE;

                var state = SessionManager.GetStateCode(changeState.Value.GetID());

                // For rental transports, going back to INC is redirected to LET.
                if (!string.IsNullOrEmpty(TransportDetail.Rental) && TransportDetail.Rental == "1")
                {
                    if(changeState == EN_TRANSPORT_STATE.INC)
                    {
                        state = SessionManager.GetStateCode(EN_TRANSPORT_STATE.LET.GetID());
                    }
                }

                _presenter.ActionRemoveLastState(state.Value.GetID(), null);
            }
            catch(Exception err)
            {
                App.TrackError(err, nameof(RemoveLastState));
            }
        }


        #endregion

        /// <summary>
        /// Re-reads the transport from the presenter and notifies bindings, then resets the bar to
        /// 70 before the branches decide whether it shows.
        /// </summary>
        public void RefreshData()
        {
            this.TransportDetail = this._dataPresenter.TransportDetail;
            this.BottomBarHeight = 70;

            // Warehouse transports outside PIAINV, PIAMOD and CAN hide the whole bar, refresh the
            // view and return early.
            if (TransportDetail.IsWarehouse
                && !(TransportDetail.StateCode == EN_TRANSPORT_STATE.PIAINV || TransportDetail.StateCode == EN_TRANSPORT_STATE.PIAMOD || TransportDetail.StateCode == EN_TRANSPORT_STATE.CAN))
            {
                ViewedCommandVisible = false;
                StateVisible = false;
                StateCommandVisible = false;
                this.BottomBarHeight = 0;

                OnPropertyChanged(nameof(IsLastState));
                OnPropertyChanged(nameof(StateCommandText));

                ((TransportDetailPage)CurrentPage).InitDataView();

                this.DataIsRefreshing = false;
                return;
            }

            // PIAMOD, CAN and PIAINV show only the viewed command. Otherwise a closed state shows
            // the state label, an enabled change shows the state command, and anything else hides
            // the bar.
            if (TransportDetail.StateCode == EN_TRANSPORT_STATE.PIAMOD || TransportDetail.StateCode == EN_TRANSPORT_STATE.CAN || TransportDetail.StateCode == EN_TRANSPORT_STATE.PIAINV)
            {
                ViewedCommandVisible = true;
                StateVisible = false;
                StateCommandVisible = false;
            }
            else
            {
                if (TransportDetail.IsCloseState)
                {
                    ViewedCommandVisible = false;
                    StateVisible = true;
                    StateCommandVisible = false;
                }
                else if (TransportDetail.ChangeStateIsEnabled)
                {
                    ViewedCommandVisible = false;
                    StateVisible = false;
                    StateCommandVisible = true;
                }
                else
                {
                    ViewedCommandVisible = false;
                    StateVisible = false;
                    StateCommandVisible = false;
                    this.BottomBarHeight = 0;
                }
            }


            // Once the state is LET the flag is cleared, and nothing here sets it back. For
            // example, true with LET gives false.
            IsLastState = IsLastState && TransportDetail.StateCode != EN_TRANSPORT_STATE.LET;

            OnPropertyChanged(nameof(IsLastState));
            OnPropertyChanged(nameof(StateCommandText));

            ((TransportDetailPage)CurrentPage).InitDataView();

            // Stops the refresh indicator only after the page has rebuilt its view.
            this.DataIsRefreshing = false;
        }
    }
    #endregion

    #region GrpIndexElemet
    /// <summary>
    /// One entry of the group index bar: its position in the group list, plus a Selected flag that
    /// raises change notifications for binding.
    /// </summary>
    public class GrpIndexElemet : BaseViewModel
    {
        #region private fields
        bool _Selected;
        #endregion

        public int Idx { get; set; }
        public bool Selected { get => _Selected; set { this._Selected = value; OnPropertyChanged(nameof(Selected)); } }

        public GrpIndexElemet(int idx, bool selected = false)
        {
            Idx = idx;
            Selected = selected;
        }
    }
    #endregion
}
