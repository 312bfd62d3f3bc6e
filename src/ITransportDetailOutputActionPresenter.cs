using System.Collections.Generic;
using Plugin.Media.Abstractions;

namespace meltetix
{
    /// <summary>
    /// Callbacks from the transport detail interactor and router; each request gets a success and
    /// an error method.
    /// </summary>
    public interface ITransportDetailOutputActionPresenter
    {
        /**
         * Functions to keep what the user attached: a note, a signature, a picture
         */
        void ActionShowInfo(string note);
        void ActionShowInfo(System.IO.Stream signatureStream, IEnumerable<IEnumerable<Xamarin.Forms.Point>> strokes);
        void ActionShowInfo(MediaFile picture);

        void ChangeTransportDetailStateSuccess(int newIdState);
        void ChangeTransportDetailStateError(TransportException e);

        void RemoveLastTransportDetailStateSuccess(int newIdState);
        void RemoveLastTransportDetailStateError(TransportException e);

        void ActionRemoveDeletedSuccess();
        void ActionRemoveDeletedError(TransportException e);

        void LoadLocalDataSuccess(List<string> medias, byte[] signature, string note);
    }
}
