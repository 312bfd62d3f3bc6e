/*
 * Handles navigation and dialogs for the transport detail screen, working on the view's current
 * page. Popups for the note and the signature report back through their CallbackEvent to the
 * output presenter's ActionShowInfo overloads. The file also holds ChangeStateInfoViewModel, which
 * collects a note, picture paths and a signature, and turns them into image sources for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace meltetix
{
    public class TransportDetailRouter : ITransportDetailRouter
    {
        private ITransportDetailView _view;
        private ITransportDetailOutputActionPresenter _presenter;

        public TransportDetailRouter(ITransportDetailView view, ITransportDetailOutputActionPresenter presenter)
        {
            _view = view;
            _presenter = presenter;
        }

        public async void GoBack()
        {
            await _view.CurrentPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Removes the page just below the top of the main navigation stack, then pops the current
        /// page, so the user lands two levels up. This needs at least two pages on the stack; any
        /// failure sends the user home and tracks the error.
        /// </summary>
        public async void GoToTransportPage()
        {
            try
            {
                Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2]);
                await _view.CurrentPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                App.GoHome();
                App.TrackError(ex,"GoToTransportPage");
            }
        }

        /// <summary>
        /// A null message falls back to a generic retry text. The alert is not awaited.
        /// </summary>
        public void ShowErrorMessage(string message = null)
        {
            _view.CurrentPage.DisplayAlert("Errore", ((message == null) ? "Errore. Riprovare." : message), "Ok");
        }

        public async void OpenMap(TransportViewModel transport) {
            var popupMap = new PopupMap(transport.LocationLat, transport.LocationLon, transport.LocationFullAdress, transport.CustomerName, transport.LocationDistance, null);
            await _view.CurrentPage.Navigation.PushModalSingleAsync(popupMap);

        }

        public async void OpenChangeStatePage(TransportViewModel transport) {
            TransportDetailStatePage page = new TransportDetailStatePage(transport);
            await this._view.CurrentPage.Navigation.PushAsync(page);
        }

        /// <summary>
        /// The callback casts the sender back to the popup and passes its edited note to the
        /// presenter.
        /// </summary>
        public async void OpenNote(string note) {
            var popup = new PopupDetailState(note);
            popup.CallbackEvent += (s, args) =>
            {
                _presenter.ActionShowInfo(((PopupDetailState)s).Note);
            };

            await this._view.CurrentPage.Navigation.PushPopupAsync(popup);
        }

        /// <summary>
        /// The stream and the strokes are passed on together; the presenter clears both if either
        /// one is null.
        /// </summary>
        public async void OpenSignature(IEnumerable<IEnumerable<Xamarin.Forms.Point>> savedStrokes) {
            var popup = new PopupDetailState(savedStrokes);
            popup.CallbackEvent += (s, args) =>
            {
                var signatureStream = ((PopupDetailState)s).SignatureStream;
                var strokes = ((PopupDetailState)s).Strokes;
                _presenter.ActionShowInfo(signatureStream, strokes);
            };

            await this._view.CurrentPage.Navigation.PushPopupAsync(popup);

        }

    }

    public class ChangeStateInfoViewModel {
        public string Note { get; set; }
        public MediaFile Picture { get; set; }

        private System.IO.Stream _SignaturePoints;
        public byte[] SignaturePointsArr { get; set; }
        public IEnumerable<IEnumerable<Xamarin.Forms.Point>> SignatureStrokes { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.ObjectModel.ObservableCollection<string> Pictures { get; set; }

        /// <summary>
        /// A new collection is built on every read, with one file-based ImageSource for each stored
        /// path.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ImageSource> PicturesImagesSources {
            get {
                return Pictures != null 
                    ? new System.Collections.ObjectModel.ObservableCollection<ImageSource>(Pictures.Select(m => ImageSource.FromFile(m)).ToList())
                    : null;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public ImageSource SignatureImageSource {
            get {
                // The factory creates a fresh MemoryStream each time, so the image can be loaded
                // more than once.
                return SignaturePointsArr != null ? ImageSource.FromStream(() => new System.IO.MemoryStream(SignaturePointsArr)) : null;
            }
        }

        /// <summary>
        /// True when the note is non-empty, the single Picture is set, or signature bytes are
        /// present. The Pictures collection is not checked.
        /// </summary>
        public bool IsFull() {
            if (string.IsNullOrEmpty(Note) && Picture == null && SignaturePointsArr == null) {
                return false;
            }

            return true;
        }

        public bool HasDdtMedia {
            get {
                // This is a case-sensitive substring match anywhere in each path; null Pictures
                // gives false.
                return Pictures != null ? Pictures.Any(p => p.Contains("_ddt")) : false;
            }
        }

        /// <summary>
        /// Creates the collection on first use and stores only the media path.
        /// </summary>
        public void AddPicture(MediaFile media) {
            if (Pictures == null) {
                Pictures = new System.Collections.ObjectModel.ObservableCollection<string>();
            }

            Pictures.Add(media.Path);
        }
    }
}
