/*
 * Mediates the settings screen: it builds the router over the view and an interactor that reports
 * back to this presenter. Both delete actions run only after the user confirms the router's alert.
 * Local deletion refreshes the view and returns whether it ran, while the server reset is handed
 * to the interactor without waiting for it.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace meltetix
{
    public class SettingsPresenter : ISettingsDataPresenter, ISettingsInputActionPresenter, ISettingsOutputActionPresenter
    {
        private ISettingsView _view;
        private ISettingsRouter _router;
        private ISettingsInteractor Interactor;


        public SettingsPresenter(ISettingsView view)
        {
            _view = view;
            _router = new SettingsRouter(_view);
            Interactor = new SettingsInteractor(this);
        }
        
        public async Task<bool> DeleteData()
        {
            bool proceed = await _router.RemoveDataAlert();
            if (proceed)
            {
                Interactor.DeleteData();
                _view.Refresh();
                return true;
            }
            return false;
        }

        public async void ResetServerData()
        {
            bool proceed = await _router.RemoveDataAlert();
            if (proceed)
            {
                Interactor.ResetServerData();
            }
        }

        public void GoBack()
        {
            _router.GoBack();
        }
    }
}
