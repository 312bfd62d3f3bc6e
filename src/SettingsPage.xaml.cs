/*
 * Settings screen that hands its button taps and back command to a SettingsPageViewBinder built
 * around the page, which is also its binding source. Only the update check runs here.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {

        /// <summary>
        /// Created once in the constructor and used by every handler and the back command.
        /// </summary>
        SettingsPageViewBinder _viewBinder;

        public SettingsPage()
        {
            InitializeComponent();
            this._viewBinder = new SettingsPageViewBinder(this);
            // XAML bindings resolve against the view binder, not the page.
            this.BindingContext = this._viewBinder;
            this.Title = "Impostazioni";
            this.SetUseSafeArea(true);
        }

        public System.Windows.Input.ICommand BackCommand
        {

            get
            {
                // Each read of the property builds a new Command.
                return new Command(() => { this._viewBinder.GoBack(); });
            }

        }

        void DeleteDataButton_Clicked(object sender, EventArgs e)
        {
            this._viewBinder.DeleteData();
        }

        void ResetServerDataButton_Clicked(object sender, EventArgs e)
        {
            this._viewBinder.ResetServerData();
        }

        async void SearchUpdateButton_Clicked(object sender, EventArgs e)
        {
            var updated = await App.CheckIfAppIsUpdated();
            // A null or false result shows nothing, and only true shows the alert.
            if (updated != null && updated == true)
            {
                await this.DisplayAlert("La tua app è aggiornata!", "Non ci sono aggiornamenti al momento.", "Chiudi");
            }
        }

        void Ims2Cheched_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }
    }
}
