/*
 * Builds a view binder around the page, binds to it, routes the back command to it, and clears
 * list selection after each tap.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TruckPage : ContentPage
    {
        TruckPageViewBinder _viewBinder;      
        public TruckPage()
        {
            InitializeComponent();


            _viewBinder = new TruckPageViewBinder(this);
            BindingContext = _viewBinder;

            Title = "VEICOLI";

            this.SetUseSafeArea(true);
        }

        public ICommand BackCommand => new Command(() => _viewBinder.GoBack());


        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises this handler again with null, so this check ends that
            // second call.
            if (e.SelectedItem == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
        }
    }
}
