/*
 * Handles settings navigation and confirmation: going back returns to the home page, and the alert
 * on the view's page yields true only when the user picks the delete button.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace meltetix
{
    public class SettingsRouter : ISettingsRouter
    {
        private ISettingsView _view;
        public SettingsRouter(ISettingsView view)
        {
            _view = view;
        }

        public void GoBack()
        {
            App.GoHome();
        }

        public async Task<bool> RemoveDataAlert()
        {
            return await _view.CurrentPage.DisplayAlert("Attenzione", "Verranno cancellati tutti i dati, se non è presente una connessione ad internet non sarà possibile recuperarli nuovamente. Procedere?", "Cancella", "Indietro");
        }
    }
}
