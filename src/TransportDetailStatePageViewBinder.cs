/*
 * Connects the transport detail state page to a TransportDetailPresenter, which the constructor
 * creates and uses both as the data holder and as the action handler. TransportDetail and
 * ChangeStateInfo are not stored here: they are read and written through the presenter, and this
 * class only raises change notifications for them. The constructor stores the page, creates the
 * presenter, pushes in the transport, starts a fresh ChangeStateInfo, lays out the bottom bar from
 * the transport's NextStates, asks the presenter to load local data, and starts a one-minute timer
 * for ElapsedTime. User actions show a confirmation or choice dialog on the page before handing
 * off to the presenter. RefreshData, also called by the delete actions, re-raises the derived
 * properties and rebuilds the bottom bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace meltetix
{
    public class TransportDetailStatePageViewBinder : BaseViewModel, ITransportDetailView
    {
        private TransportDetailStatePage _currentPage = null;
        private ITransportDetailDataPresenter _dataPresenter;
        private ITransportDetailInputActionPresenter _presenter;

        /// <summary>
        /// Each get builds a new Command that casts its parameter to int and passes it to
        /// ChangeState. The bound parameter must therefore be a boxed int, or the cast throws.
        /// SecondCommand and ThirdCommand behave the same way; only the parameter tells them apart.
        /// </summary>
        public ICommand FirstCommand
        {
            get
            {
                return new Command((object idState) =>
                {
                    ChangeState((int)idState);
                });
            }
        }
        public ICommand SecondCommand
        {
            get
            {
                return new Command((object idState) =>
                {
                    ChangeState((int)idState);
                });
            }
        }
        public ICommand ThirdCommand
        {
            get
            {
                return new Command((object idState) =>
                {
                    ChangeState((int)idState);
                });
            }
        }


        /// <summary>
        /// This property raises no change notification, so assigning it after the view has bound
        /// does not update the view.
        /// </summary>
        public string StateChangeText { get; set; } = " CONFERMA ";

        #region Constructor
        /// <summary>
        /// The order matters. The presenter must exist before the TransportDetail setter runs,
        /// because that setter writes through _dataPresenter. SetBottomBar reads
        /// TransportDetail.NextStates, so it must come after the transport is assigned.
        /// </summary>
        public TransportDetailStatePageViewBinder(TransportDetailStatePage currentPage, TransportViewModel transport)
        {
            _currentPage = currentPage;

            // One object fills both roles, so data written through _dataPresenter is held by the
            // same instance that handles the actions.
            var presenter = new TransportDetailPresenter(this);
            _presenter = presenter;
            _dataPresenter = presenter;

            this.TransportDetail = transport;

            this.ChangeStateInfo = new ChangeStateInfoViewModel();

            SetBottomBar();

            LoadLocalData();

            // Fires every minute while the page is in the navigation stack, so the elapsed time
            // label stays current; once the page is closed the timer ends.
            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
            {
                OnPropertyChanged(nameof(ElapsedTime));
                // The notification is raised before this check, so one last refresh happens on the
                // first tick after the page has been removed. Returning false then stops the
                // timer.
                return _currentPage.Parent != null;
            });
        }
        #endregion

        /// <summary>
        /// This is write-only and simply forwards to the page's own IsBusy.
        /// </summary>
        public bool IsBusy { set { this.CurrentPage.IsBusy = value; } }

        /// <summary>
        /// The setter notifies only this property. Values derived from the transport, such as
        /// ElapsedTime or DdtBkButton, refresh only when RefreshData raises them.
        /// </summary>
        public TransportViewModel TransportDetail
        {
            get
            {
                return _dataPresenter.TransportDetail;
            }
            set
            {
                _dataPresenter.TransportDetail = value;
                OnPropertyChanged(nameof(TransportDetail));
            }
        }
        public ChangeStateInfoViewModel ChangeStateInfo
        {
            get
            {
                return _dataPresenter.ChangeStateInfo;
            }
            set
            {
                _dataPresenter.ChangeStateInfo = value;
                OnPropertyChanged(nameof(ChangeStateInfo));
            }
        }

        public string TransportDetailInformations
        {
            get
            {
                return "";
            }
        }
        public string ChangeCompletedStateDate
        {
            get
            {
                return "";
            }
        }
        /// <summary>
        /// U (unloading) shows the unloading label; any other type shows the loading label.
        /// </summary>
        public string ChangeStateDate
        {
            // The time is DateTime.Now at each read, not the stored state time, formatted as the
            // culture's short time. Type U gets the unloading prefix and every other type gets the
            // loading prefix.
            get
            {
                if (TransportDetail.Type == EN_TRANSPORT_TYPE.U)
                {
                    return "Orario di inizio scarico: " + DateTime.Now.ToShortTimeString();
                }

                return "Orario di inizio carico: " + DateTime.Now.ToShortTimeString();
            }
        }
        public GridLength PicturesHeight
        {
            get
            {
                // A null list and an empty list both give a zero-height row, which collapses the
                // picture strip. One or more pictures give a fixed height of 120.
                if (ChangeStateInfo.Pictures == null || ChangeStateInfo.Pictures.Count <= 0)
                    return new GridLength(0);
                return new GridLength(120);
            }
        }

        #region BottomBar
        /// <summary>
        /// Backing fields for the bottom bar. Until SetBottomBar runs, every button is hidden and
        /// every column has zero width.
        /// </summary>
        private string _FirstText = null;
        private string _SecondText = null;
        private string _ThirdText = null;
        private bool _FirstButtonVisible = false;
        private bool _SecondButtonVisible = false;
        private bool _ThirdButtonVisible = false;
        private bool _FirstButtonImgVisible = false;
        private bool _SecondButtonImgVisible = false;
        private bool _ThirdButtonImgVisible = false;
        private int _FirstCommandParameter = 0;
        private int _SecondCommandParameter = 0;
        private int _ThirdCommandParameter = 0;
        private GridLength _FirstColumnWidth = new GridLength(0);
        private GridLength _SecondColumnWidth = new GridLength(0);
        private GridLength _ThirdColumnWidth = new GridLength(0);

        public string FirstText
        {
            get { return _FirstText; }
            set
            {
                _FirstText = value;
                OnPropertyChanged(nameof(FirstText));
            }
        }
        public string SecondText
        {
            get { return _SecondText; }
            set
            {
                _SecondText = value;
                OnPropertyChanged(nameof(SecondText));
            }
        }
        public string ThirdText
        {
            get { return _ThirdText; }
            set
            {
                _ThirdText = value;
                OnPropertyChanged(nameof(ThirdText));
            }
        }
        public bool FirstButtonVisible
        {
            get { return _FirstButtonVisible; }
            set
            {
                _FirstButtonVisible = value;
                OnPropertyChanged(nameof(FirstButtonVisible));
            }
        }
        public bool SecondButtonVisible
        {
            get { return _SecondButtonVisible; }
            set
            {
                _SecondButtonVisible = value;
                OnPropertyChanged(nameof(SecondButtonVisible));
            }
        }
        public bool ThirdButtonVisible
        {
            get { return _ThirdButtonVisible; }
            set
            {
                _ThirdButtonVisible = value;
                OnPropertyChanged(nameof(ThirdButtonVisible));
            }
        }
        /// <summary>
        /// The Ok, Mod and Ann image flags are stored in the First, Second and Third image fields.
        /// SetBottomBar turns them on for the COM, COMMOD and NONCOM states respectively.
        /// </summary>
        public bool OkButtonImgVisible
        {
            get { return _FirstButtonImgVisible; }
            set
            {
                _FirstButtonImgVisible = value;
                OnPropertyChanged(nameof(OkButtonImgVisible));
            }
        }
        public bool ModButtonImgVisible
        {
            get { return _SecondButtonImgVisible; }
            set
            {
                _SecondButtonImgVisible = value;
                OnPropertyChanged(nameof(ModButtonImgVisible));
            }
        }
        public bool AnnButtonImgVisible
        {
            get { return _ThirdButtonImgVisible; }
            set
            {
                _ThirdButtonImgVisible = value;
                OnPropertyChanged(nameof(AnnButtonImgVisible));
            }
        }

        /// <summary>
        /// White is returned when there is no transport or the transport does not require a DDT.
        /// Otherwise one colour is returned when DDT media is present and another when it is
        /// missing. The value is re-read only when RefreshData raises it.
        /// </summary>
        public Color DdtBkButton
        {
            get
            {
                if(TransportDetail == null || !TransportDetail.RequireDdt)
                {
                    return Color.White;
                }
                else
                {
                    if(this.ChangeStateInfo.HasDdtMedia)
                    {
                        return Color.FromHex("#9BFFB4");
                    }
                    else
                    {
                        return Color.FromHex("#FFB09B");
                    }
                }
            }
        }

        /// <summary>
        /// SetBottomBar sets this to the IdState of the next state assigned to the first slot. The
        /// other two parameters work the same way for the second and third slots.
        /// </summary>
        public int FirstCommandParameter
        {
            get { return _FirstCommandParameter; }
            set
            {
                _FirstCommandParameter = value;
                OnPropertyChanged("FirstCommandParameter");
            }
        }
        public int SecondCommandParameter
        {
            get { return _SecondCommandParameter; }
            set
            {
                _SecondCommandParameter = value;
                OnPropertyChanged("SecondCommandParameter");
            }
        }
        public int ThirdCommandParameter
        {
            get { return _ThirdCommandParameter; }
            set
            {
                _ThirdCommandParameter = value;
                OnPropertyChanged("ThirdCommandParameter");
            }
        }

        /// <summary>
        /// Star shares the bar's width equally among the visible columns, and a width of 0 hides a
        /// column.
        /// </summary>
        public GridLength FirstColumnWidth
        {
            get { return _FirstColumnWidth; }
            set
            {
                _FirstColumnWidth = value;
                OnPropertyChanged(nameof(FirstColumnWidth));
            }
        }
        public GridLength SecondColumnWidth
        {
            get { return _SecondColumnWidth; }
            set
            {
                _SecondColumnWidth = value;
                OnPropertyChanged(nameof(SecondColumnWidth));
            }
        }
        public GridLength ThirdColumnWidth
        {
            get { return _ThirdColumnWidth; }
            set
            {
                _ThirdColumnWidth = value;
                OnPropertyChanged(nameof(ThirdColumnWidth));
            }
        }
        #endregion BottomBar

        public bool MapLocationVisible
        {
            get
            {
                // True when both coordinates are present and strictly positive, or when both city
                // and address are non-blank. For example, Lat 45.4 and Lon 9.1 give true; a
                // negative latitude with a blank address gives false.
                if(TransportDetail != null)
                {
                    if( (TransportDetail.LocationLat != null && TransportDetail.LocationLon != null && 
                        TransportDetail.LocationLat > 0 && TransportDetail.LocationLon > 0) ||
                        (!String.IsNullOrWhiteSpace(TransportDetail.LocationCity) && !String.IsNullOrWhiteSpace(TransportDetail.LocationAdress))
                        )
                        return true;
                }
                return false;
            }
        }

        public string ElapsedTime
        {
            get
            {
                // With no StateDateTime the result is an empty string. An open state shows the
                // time elapsed since StateDateTime, and a close state shows the clock time of
                // StateDateTime.
                if(TransportDetail.StateDateTime != null)
                {
                    if (!TransportDetail.IsCloseState)
                    {
                        // Hours and Minutes are TimeSpan components, so whole days are not shown.
                        // For example, 2h 15m elapsed gives "(2h  15min)", while 26h 5m gives "(2h
                        // 5min)".
                        var elapsed = DateTime.Now - TransportDetail.StateDateTime.Value;
                        var s = "(";
                        if (elapsed.Hours > 0)
                            s += elapsed.Hours + "h  ";
                        // The minutes part is added even when it is zero, so an elapsed time under
                        // one minute shows "(0min)".
                        if (elapsed.Minutes >= 0)
                            s += elapsed.Minutes + "min";
                        return s + ")";
                    }
                    else
                    {
                        return "Alle " + TransportDetail.StateDateTime.Value.ToString("HH:mm");
                    }
                }
                return "";
            }
        }

        #region Private Methods
        /// <summary>
        /// Rebuilds the bottom bar from TransportDetail.NextStates, and does nothing further when
        /// the transport or its list is null.
        /// </summary>
        private void SetBottomBar()
        {
            StateModel[] actionStates = TransportDetail?.NextStates;

            // Every button and image flag is reset first, so a shorter NextStates list after a
            // refresh does not leave old buttons visible. Texts and command parameters are not
            // reset.
            this.FirstButtonVisible = false;
            this.SecondButtonVisible = false;
            this.ThirdButtonVisible = false;
            this.OkButtonImgVisible = false;
            this.ModButtonImgVisible = false;
            this.AnnButtonImgVisible = false;

            if (actionStates != null && actionStates.Length > 0)
            {
                int nButtons = actionStates.Length;

                // One, two or three states give that many equal star columns. Any other count
                // leaves the column widths as they were.
                switch (nButtons)
                {
                    case 1:
                        this.FirstColumnWidth = GridLength.Star;
                        this.SecondColumnWidth = new GridLength(0);
                        this.ThirdColumnWidth = new GridLength(0);
                        break;
                    case 2:
                        this.FirstColumnWidth = GridLength.Star;
                        this.SecondColumnWidth = GridLength.Star;
                        this.ThirdColumnWidth = new GridLength(0);
                        break;
                    case 3:
                        this.FirstColumnWidth = GridLength.Star;
                        this.SecondColumnWidth = GridLength.Star;
                        this.ThirdColumnWidth = GridLength.Star;
                        break;
                }

                // States coded COM, COMMOD or NONCOM do not get a text button. They set the
                // matching image flag and command parameter and skip the rest of the loop. Any
                // other state fills the slot matching its index, and indexes of 3 or more are
                // ignored. For example, [COM id 7, COMMOD id 8, NONCOM id 9] gives three star
                // columns, all three image flags, and parameters 7, 8 and 9. Coded and positional
                // entries share the same parameter properties, so the entry processed later wins.
                for (int i = 0; i < actionStates.Length; i++)
                {
                    //qui chiaramente si farebbe uno switch sullo stato
                    if (actionStates[i].CODE != null)
                    {
                        // Codes other than these three fall through to the positional handling
                        // below, as do states with a null CODE.
                        switch (actionStates[i].CODE.Value)
                        {
                            case EN_TRANSPORT_STATE.COM:
                                FirstCommandParameter = actionStates[i].IdState;
                                this.OkButtonImgVisible = true;
                                continue;
                            case EN_TRANSPORT_STATE.COMMOD:
                                SecondCommandParameter = actionStates[i].IdState;
                                this.ModButtonImgVisible = true;
                                continue;
                            case EN_TRANSPORT_STATE.NONCOM:
                                ThirdCommandParameter = actionStates[i].IdState;
                                this.AnnButtonImgVisible = true;
                                continue;
                        }
                    }

                    if (i == 0)
                    {
                        this.FirstButtonVisible = true;
                        this.FirstText = GetButtonText(actionStates[i]);
                        this.FirstCommandParameter = actionStates[i].IdState;
                    }
                    if (i == 1)
                    {
                        this.SecondButtonVisible = true;
                        this.SecondText = GetButtonText(actionStates[i]);
                        this.SecondCommandParameter = actionStates[i].IdState;
                    }
                    if (i == 2)
                    {
                        this.ThirdButtonVisible = true;
                        this.ThirdText = GetButtonText(actionStates[i]);
                        this.ThirdCommandParameter = actionStates[i].IdState;
                    }
                }
            }
        }
        /// <summary>
        /// An INC state gets a start-of-loading label, or a start-of-unloading label when the
        /// transport type is U. Every other state uses its own Description.
        /// </summary>
        private string GetButtonText(StateModel state)
        {
            if (state.CODE != null && state.CODE.Value == EN_TRANSPORT_STATE.INC)
            {
                if (TransportDetail.Type != EN_TRANSPORT_TYPE.U)
                {
                    return " INIZIO CARICO ";
                }
                return " INIZIO SCARICO ";
            }
            return state.Description;
        }
        #endregion
        #region ITransportDetailView methods
        public Page CurrentPage
        {
            get
            {
                return _currentPage;
            }
        }

        public async void GoBack()
        {
            // A confirmation is asked for only when ChangeStateInfo.IsFull() is true and the
            // transport is not in a close state. Declining returns without navigating. In every
            // other case the presenter's GoBack runs directly.
            if(ChangeStateInfo != null && ChangeStateInfo.IsFull() && !TransportDetail.IsCloseState)
            {
                var confirmed = await _currentPage.DisplayAlert("Attenzione", "Tornando indietro, i dettagli dell'esito verrano persi. Continuare?", "Sì", "Annulla");
                
                if (!confirmed)
                {
                    return;
                }
            }
            _presenter.GoBack();
        }
        private void LoadLocalData()
        {
            _presenter.ActionLoadLocalData();
        }
        /// <summary>
        /// Resolves the requested state, enforces the signature and DDT rules, asks the user to
        /// confirm or to pick a sub-state, and only then calls the presenter. Any exception is
        /// caught and sent to App.TrackError together with the values reached so far. error_step
        /// counts the steps completed, so the logged number shows where the failure happened.
        /// </summary>
        public async void ChangeState(int nextIdState)
        {
            int error_step = 0;

            // These start with defaults so the catch block can report them even when the first
            // lookup throws.
            EN_TRANSPORT_STATE? nextCode = EN_TRANSPORT_STATE.NULL;
            var stateId = 0;
            int? substate = null;
            try
            {
                nextCode = SessionManager.GetStateCode(nextIdState);
                error_step++;

                // First throws when no state has this code, and .Value throws on a null CODE that
                // is checked before the match. Both cases land in the catch block with error_step
                // 1.
                stateId = SessionManager.TransportDetailStates.States.First(s => s.CODE.Value == nextCode.Value).IdState;
                error_step++;

                // This is a deferred query, so every later Count(), ToArray() and First() runs it
                // again over the session's states.
                var states = SessionManager.TransportDetailStates.States.Where(s => s.IdSubState != null && s.IdSubState.Value == stateId);
                error_step++;

                // The array has one extra slot for the generic choice. With two sub-states it has
                // length 3, and the last slot stays null unless a COMMOD or NONCOM branch fills
                // it.
                var arr = new string[states.Count() + 1];
                error_step++;

                string cancel = "Annulla";

                // This check applies to every target state: a transport with ImperativeSignature 1
                // cannot change state until a signature image exists.
                if (TransportDetail.ImperativeSignature == 1 && ChangeStateInfo.SignatureImageSource == null)
                {
                    await CurrentPage.DisplayAlert("Attenzione", "Firma il documento prima di continuare.", cancel);
                    return;
                }

                // The DDT photo is required only when moving to COM.
                if(TransportDetail.RequireDdt && !ChangeStateInfo.HasDdtMedia && nextCode == EN_TRANSPORT_STATE.COM)
                {
                    await CurrentPage.DisplayAlert("Attenzione", "Fotografare il DDT prima di continuare.", cancel);
                    return;
                }

                error_step++;
                // Copies the sub-state descriptions into the first Count() slots, in query order.
                for (int i = 0; i < states.Count(); i++)
                {
                    arr[i] = states.ToArray()[i].Description;
                }
                error_step++;

                bool result;
                switch (nextCode.Value)
                {
                    case EN_TRANSPORT_STATE.COM:
                        result = await CurrentPage.DisplayAlert("", "Confermi di aver COMPLETATO l'operazione?", "Si", "No");
                        break;
                    case EN_TRANSPORT_STATE.COMMOD:
                        {
                            string generic = "PROBLEMA GENERICO";
                            arr[arr.Length - 1] = generic;
                            // The action sheet returns the text of the button the user pressed, so
                            // the choice is matched back by comparing strings.
                            var action = await CurrentPage.DisplayActionSheet("Seleziona il problema riscontrato:", cancel, null, arr);
                            error_step++;

                            result = true;
                            // The generic choice keeps result true with a null substate, and
                            // cancel sets result false. Any other choice takes the IdState of the
                            // first sub-state with that Description, so with duplicate
                            // descriptions the first one wins.
                            if (!action.Equals(generic))
                                if (action.Equals(cancel))
                                    result = false;
                                else
                                    substate = states.First(s => s.Description.Equals(action)).IdState;
                            error_step++;
                        }
                        break;
                    case EN_TRANSPORT_STATE.NONCOM:
                        {
                            string generic = "PROBLEMA GENERICO";
                            arr[arr.Length - 1] = generic;
                            // Here error_step is incremented before the sheet is shown, while the
                            // COMMOD branch increments it after. The same step number therefore
                            // marks different points in the two branches.
                            error_step++;

                            var action = await CurrentPage.DisplayActionSheet("Seleziona il problema riscontrato:", cancel, null, arr);
                            result = true;
                            if (!action.Equals(generic))
                                if (action.Equals(cancel))
                                    result = false;
                                else
                                    substate = states.First(s => s.Description.Equals(action)).IdState;
                            error_step++;
                        }
                        break;

                    default:
                        result = await CurrentPage.DisplayAlert("", "Confermi di aver completato l'operazione?", "Si", "No");
                        break;
                }

                // Only a confirmed result reaches the presenter. substate is null for COM, for the
                // generic choice, and for the default branch.
                if (result)
                {
                    _presenter.ActionChangeState(nextIdState, substate);
                }
            }
            catch(Exception e)
            {
                // nextCode and substate may be logged as null values. No message is shown to the
                // user on failure.
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "nextIdState", nextIdState.ToString() },
                    { "nextCode", nextCode?.ToString() },
                    { "stateId", stateId.ToString() },
                    { "substate", substate?.ToString() },
                    { "error_step", error_step.ToString() },
                };
                App.TrackError(e, properties);
            }
        }

        public void RefreshData()
        {
            // Each property is assigned its own current value from the presenter, which only
            // raises its change notification.
            this.TransportDetail = _dataPresenter.TransportDetail;
            this.ChangeStateInfo = _dataPresenter.ChangeStateInfo;
            // MapLocationVisible and ChangeStateDate are not raised here, so the view keeps their
            // earlier values until it reads them again.
            OnPropertyChanged(nameof(PicturesHeight));
            OnPropertyChanged(nameof(ElapsedTime));
            OnPropertyChanged(nameof(DdtBkButton));
            SetBottomBar();
        }

        public void OpenNote()
        {
            _presenter.OpenNote();
        }

        public void OpenSignature()
        {
            _presenter.OpenSignature();
        }

        public async void OpenCamera(bool isDdt = false)
        {
            // The presenter is called only when the media plugin reports both an available camera
            // and photo-picking support. Otherwise an error alert is shown. isDdt is passed on
            // unchanged.
            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
            {
                await _currentPage.DisplayAlert("Errore", "Nessuna fotocamera disponibile.", "Ok");
            }
            else
            {
                _presenter.ActionOpenCamera(isDdt);
            }
        }

        public async void DeleteNote()
        {
            var result = await _currentPage.DisplayAlert("Attenzione", "Sei sicuro di voler cancellare le note inserite?", "Sì", "Annulla");
            if (result)
            {
                // The note is cleared only after the user confirms, and RefreshData then re-raises
                // the bindings and rebuilds the bar.
                ChangeStateInfo.Note = null;
                this.RefreshData();
            }
        }
        public async void DeletePicture()
        {
            var result = await _currentPage.DisplayAlert("Attenzione", "Sei sicuro di voler cancellare le immagini inserite?", "Sì", "Annulla");
            if (result)
            {
                // Both the single picture and the list are cleared, so after the refresh
                // PicturesHeight collapses to 0.
                this.ChangeStateInfo.Picture = null;
                this.ChangeStateInfo.Pictures = null;
                this.RefreshData();
            }
        }

        public async void DeleteSignature()
        {
            var result = await _currentPage.DisplayAlert("Attenzione", "Sei sicuro di voler cancellare la firma inserita?", "Sì", "Annulla");
            if (result)
            {
                // Only the signature points are cleared here, and the refresh updates the view.
                this.ChangeStateInfo.SignaturePointsArr = null;
                this.RefreshData();
            }
        }
        #endregion

    }
}
