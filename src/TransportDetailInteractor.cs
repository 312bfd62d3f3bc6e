/*
 * Does the work for the transport detail screen and reports every outcome back to
 * TransportDetailPresenter, which is held as both its data and output presenter. The two state
 * methods follow one pattern: first check that a user is logged in, then that the session resolves
 * an ID for the LET state, then delegate to DataHandlerManager and report success. A failed check
 * or any exception turns into a TransportException passed to the matching error callback. The
 * other methods capture a photo, load stored media, signature and note for a detail, remove a
 * cancelled detail, and save a signature file.
 */
using System;
using System.IO;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace meltetix
{
    public class TransportDetailInteractor : ITransportDetailInteractor
    {
        private ITransportDetailDataPresenter _dataPresenter;
        private ITransportDetailOutputActionPresenter _presenter;

        /// <summary>
        /// The concrete presenter is required because it is stored under two of its interfaces.
        /// </summary>
        public TransportDetailInteractor(TransportDetailPresenter presenter)
        {
            _dataPresenter = presenter;
            _presenter = presenter;
        }

        /// <summary>
        /// Checks run in order: not logged in gives invalidUser, and a missing LET state ID gives
        /// invalidData. The try also wraps the success callback, so an exception thrown there is
        /// reported as a generic error instead.
        /// </summary>
        public void ChangeTransportDetailState(TransportViewModel TransportDetail, ChangeStateInfoViewModel stateInfo, int newIdState, int? idSubState)
        {
            try
            {
                if (!SessionManager.Instance.IsUserLogged)
                {
                    _presenter.ChangeTransportDetailStateError(new TransportException(TransportException.Types.invalidUser));
                    return;
                }

                if (!SessionManager.Instance.GetIDState(EN_TRANSPORT_STATE.LET).HasValue)
                {
                    _presenter.ChangeTransportDetailStateError(new TransportException(TransportException.Types.invalidData));
                    return;
                }

                DataHandlerManager.Instance.ChangeTransportDetailState(TransportDetail.IDTransportDetail, stateInfo, newIdState, idSubState);
                _presenter.ChangeTransportDetailStateSuccess(newIdState);
            }
            catch (Exception)
            {
                _presenter.ChangeTransportDetailStateError(new TransportException(TransportException.Types.generic, "Errore aggiornamento stato"));
            }

        }

        /// <summary>
        /// Mirrors ChangeTransportDetailState, with the same guards and error types, but removes
        /// the last recorded state.
        /// </summary>
        public void RemoveLastTransportDetailState(TransportViewModel TransportDetail, ChangeStateInfoViewModel stateInfo, int newIdState, int? idSubState) {
            try {
                if (!SessionManager.Instance.IsUserLogged) {
                    _presenter.RemoveLastTransportDetailStateError(new TransportException(TransportException.Types.invalidUser));
                    return;
                }

                if (!SessionManager.Instance.GetIDState(EN_TRANSPORT_STATE.LET).HasValue) {
                    _presenter.RemoveLastTransportDetailStateError(new TransportException(TransportException.Types.invalidData));
                    return;
                }

                DataHandlerManager.Instance.RemoveLastTransportDetailState(TransportDetail.IDTransportDetail, stateInfo, newIdState, idSubState);
                _presenter.RemoveLastTransportDetailStateSuccess(newIdState);
            }
            catch (Exception) {
                _presenter.RemoveLastTransportDetailStateError(new TransportException(TransportException.Types.generic, "Errore rimozione ultimo stato"));
            }

        }
        /// <summary>
        /// Has no try/catch, so exceptions from DataHandlerManager reach the caller. Only a false
        /// result is reported, through the presenter's error path.
        /// </summary>
        public void RemoveDeleted(TransportViewModel transportDetail) {
            if (DataHandlerManager.Instance.RemoveActiveTransportDetail(transportDetail.IDTransportDetail, EN_TRANSPORT_STATE.CAN)) {
                _presenter.ActionRemoveDeletedSuccess();
            }
            else {
                _presenter.ActionRemoveDeletedError(new TransportException(TransportException.Types.generic, "Impossibile eliminare"));
            }
        }

        /// <summary>
        /// This is async void. Failures go to App.TrackError with a context label, not to the
        /// presenter, so the view is not told about them.
        /// </summary>
        public async void OpenCamera(TransportViewModel TransportDetail, bool isDdt = false)
        {
            try
            {
                await Permissions.CheckStatusAsync<Permissions.Camera>();

                var _media = CrossMedia.Current;
                var _options = new StoreCameraMediaOptions() {
                    AllowCropping = false,
                    RotateImage = true,
                    SaveToAlbum = false,
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 92,
                    Name = isDdt ? MediaServiceManager.Instance.GetNewTDDdtFileName(TransportDetail.IDTransportDetail)
                                        : MediaServiceManager.Instance.GetNewTDMediaFileName(TransportDetail.IDTransportDetail)
                };

                var picture = await _media.TakePhotoAsync(_options);

                // A cancelled capture gives a null result or an empty path, and nothing is
                // reported in that case.
                if (picture != null && !string.IsNullOrEmpty(picture.Path)) {
                    _presenter.ActionShowInfo(picture);
                }
            }
            catch (Exception ex)
            {
                App.TrackError(ex,"OpenCamera");
            }
        }

        /// <summary>
        /// Reads media, signature and note synchronously and hands them over in one success call.
        /// No error callback is used here.
        /// </summary>
        public void LoadLocalData(TransportViewModel transportDetail) {
            var medias = MediaServiceManager.Instance.GetMedias(transportDetail.IDTransportDetail);
            var signature = MediaServiceManager.Instance.GetSignature(transportDetail.IDTransportDetail);
            var note = MediaServiceManager.Instance.GetNote(transportDetail.IDTransportDetail);

            _presenter.LoadLocalDataSuccess(medias, signature, note);
        }

        /// <summary>
        /// Fire-and-forget: the caller gets no completion signal and no exception from the save.
        /// </summary>
        public async void SaveSignature(Stream stream, string filename) {
            await (MediaServiceManager.Instance.SaveMedia(stream, filename, EN_APP_FOLDER.DOCUMENTS, MediaServiceManager.LOCAL_MEDIA_SUBFOLDER));
        }
    }
}
