using System.Collections.Generic;

namespace meltetix
{
    /// <summary>
    /// Navigation, dialogs and popups for the transport detail pages.
    /// </summary>
    public interface ITransportDetailRouter
    {
        void GoBack();
        void GoToTransportPage();
        void ShowErrorMessage(string message = null);
        void OpenMap(TransportViewModel transport);
        void OpenChangeStatePage(TransportViewModel transport);
        void OpenNote(string note);
        void OpenSignature(IEnumerable<IEnumerable<Xamarin.Forms.Point>> savedStrokes);
    }
}
