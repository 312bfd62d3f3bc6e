/*
 * Links the transport detail view, its router and its interactor. The constructor creates both of
 * them and passes itself in, so their callbacks come back to this object. TransportDetail and
 * ChangeStateInfo are public state that must be set before any action, because the methods use
 * them without null checks. Actions that change data set the view busy and call the interactor.
 * The success callbacks clear the busy flag, update the model and then either navigate or refresh.
 * The error callbacks clear it and show the message through the router, unless the exception is
 * undefined or wraps a lost connection.
 */
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;

namespace meltetix
{
    public class TransportDetailPresenter : ITransportDetailDataPresenter, ITransportDetailInputActionPresenter, ITransportDetailOutputActionPresenter
    {
        private ITransportDetailView _view;
        private ITransportDetailRouter _router;
        private ITransportDetailInteractor Interactor;

        bool _detailListIsEmpty;
        bool _detailListIsPopulated = true;

        public TransportDetailPresenter(ITransportDetailView view)
        {
            _view = view;
            _router = new TransportDetailRouter(_view, this);
            Interactor = new TransportDetailInteractor(this);
        }

        public void ActionShowError(string message)
        {
            _router.ShowErrorMessage(message);
        }

        public void GoBack()
        {
            _router.GoBack();
        }

        public void OpenMap() {
            _router.OpenMap(TransportDetail);
        }


        public void OpenChangeStatePage() {
            _router.OpenChangeStatePage(TransportDetail);
        }
        public void OpenNote() {
            _router.OpenNote(ChangeStateInfo.Note);
        }
        public void OpenSignature() {
            _router.OpenSignature(ChangeStateInfo.SignatureStrokes);
        }
        public void ActionOpenCamera(bool isDdt) {
            Interactor.OpenCamera(TransportDetail, isDdt);
        }

        /// <summary>
        /// Both are assigned from outside; every action and callback here dereferences them
        /// directly.
        /// </summary>
        public TransportViewModel TransportDetail { get; set; }
        public ChangeStateInfoViewModel ChangeStateInfo { get; set; }

        /// <summary>
        /// Reached from the note popup's callback in the router.
        /// </summary>
        public void ActionShowInfo(string note) {
            ChangeStateInfo.Note = note;
            _view.RefreshData();
        }

        /// <summary>
        /// Copies the signature stream from its current position into bytes. If either the stream
        /// or the strokes are null, both are cleared together so they stay consistent.
        /// </summary>
        public void ActionShowInfo(System.IO.Stream signatureStream, IEnumerable<IEnumerable<Xamarin.Forms.Point>> strokes) {
            if (signatureStream != null && strokes != null) {
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                signatureStream.CopyTo(memoryStream);

                ChangeStateInfo.SignaturePointsArr = memoryStream.ToArray();
                ChangeStateInfo.SignatureStrokes = strokes;
            }
            else {
                ChangeStateInfo.SignaturePointsArr = null;
                ChangeStateInfo.SignatureStrokes = null;
            }
            _view.RefreshData();

        }
        public void ActionShowInfo(MediaFile picture) {
            ChangeStateInfo.AddPicture(picture);
            _view.RefreshData();
        }

        /// <summary>
        /// Rental rule: when Rental is "1" and the current state is neither PIAINV nor PIAMOD, the
        /// requested state is replaced by COM and the sub-state is cleared. For example, a rental
        /// in PIAMOD keeps the requested state, while a rental in any other state goes to COM.
        /// </summary>
        public void ActionChangeState(int newIdState, int? idSubState) {
            _view.IsBusy = true;

            if (! string.IsNullOrEmpty(TransportDetail.Rental) && TransportDetail.Rental.Equals("1")) {
                if (TransportDetail.StateCode != EN_TRANSPORT_STATE.PIAINV
                    && TransportDetail.StateCode != EN_TRANSPORT_STATE.PIAMOD) {
                    newIdState = EN_TRANSPORT_STATE.COM.GetID();
                    idSubState = null;
                }
            }

            Interactor.ChangeTransportDetailState(TransportDetail, ChangeStateInfo, newIdState, idSubState);
        }

        /// <summary>
        /// IDState is updated before IsCloseState is read, so reaching a closing state leaves the
        /// page instead of refreshing it.
        /// </summary>
        public void ChangeTransportDetailStateSuccess(int newIdState) {
            _view.IsBusy = false;
            TransportDetail.IDState = newIdState;

            if (TransportDetail.IsCloseState) {
                _router.GoToTransportPage();
            }
            else {
                _view.RefreshData();
            }
        }

        /// <summary>
        /// No message is shown for an undefined type, or when the inner exception is exactly
        /// InternetConnectionException.
        /// </summary>
        public void ChangeTransportDetailStateError(TransportException e)
        {
            _view.IsBusy = false;
            if (e.Type != TransportException.Types.undefined)
            {
                if (e.InnerException?.GetType() != typeof(InternetConnectionException))
                {
                    _router.ShowErrorMessage(e.Message);
                }
            }

        }

        /// <summary>
        /// The busy flag is cleared by one of the RemoveLastTransportDetailState callbacks.
        /// </summary>
        public void ActionRemoveLastState(int newIdState, int? idSubState) {
            _view.IsBusy = true;
            Interactor.RemoveLastTransportDetailState(TransportDetail, ChangeStateInfo, newIdState, idSubState);
        }

        public void RemoveLastTransportDetailStateSuccess(int newIdState) {
            _view.IsBusy = false;
            TransportDetail.IDState = newIdState;

            if (TransportDetail.IsCloseState) {
                _router.GoToTransportPage();
            }
            else {
                _view.RefreshData();
            }
        }

        /// <summary>
        /// Applies the same suppression rule as ChangeTransportDetailStateError.
        /// </summary>
        public void RemoveLastTransportDetailStateError(TransportException e) {
            _view.IsBusy = false;
            if (e.Type != TransportException.Types.undefined) {
                if (e.InnerException?.GetType() != typeof(InternetConnectionException)) {
                    _router.ShowErrorMessage(e.Message);
                }
            }

        }


        /// <summary>
        /// Cleared in ActionRemoveDeletedSuccess or Error; an exception escaping the interactor
        /// leaves the view busy.
        /// </summary>
        public void ActionRemoveDeleted() {
            _view.IsBusy = true;
            Interactor.RemoveDeleted(TransportDetail);
        }

        public void ActionRemoveDeletedSuccess() {
            _view.IsBusy = false;
            _router.GoToTransportPage();

        }

        public void ActionRemoveDeletedError(TransportException e) {
            _view.IsBusy = false;
            if (e.Type != TransportException.Types.undefined) {
                if (e.InnerException?.GetType() != typeof(InternetConnectionException)) {
                    _router.ShowErrorMessage(e.Message);
                }
            }

        }
        public void ActionLoadLocalData() {
            Interactor.LoadLocalData(TransportDetail);
        }

        /// <summary>
        /// A null list gives null Pictures rather than an empty collection, which
        /// PicturesImagesSources and HasDdtMedia both treat as no pictures.
        /// </summary>
        public void LoadLocalDataSuccess(List<string> medias, byte[] signature, string note) {
            ChangeStateInfo.Pictures = medias != null ? new System.Collections.ObjectModel.ObservableCollection<string>(medias) : null;
            ChangeStateInfo.SignaturePointsArr = signature;
            ChangeStateInfo.Note = note;

            _view.RefreshData();
        }

        /// <summary>
        /// Has an empty body, so any error it receives is ignored.
        /// </summary>
        public void LoadLocalDataError(Exception e) {

        }


    }
}
