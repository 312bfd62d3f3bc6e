using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrucksPage : ContentPage {
        TrucksPageViewBinder _viewBinder;

        public TrucksPage() {
            InitializeComponent();
            _viewBinder = new TrucksPageViewBinder(this);
            // The XAML bindings, including the per-row commands reached through the page's
            // BindingContext, resolve against this binder.
            BindingContext = _viewBinder;
            // Overrides the Title set in the XAML, so the page shows this text.
            Title = "VEICOLI";
            this.SetUseSafeArea(true);
        }

        /// <summary>
        /// Each read builds a new Command that hands back navigation to the view binder.
        /// </summary>
        public ICommand BackCommand {
            get {
                return new Command(() => {
                    _viewBinder.GoBack();
                });
            }
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            if (e.SelectedItem == null) {
                return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
            }
            ((ListView)sender).SelectedItem = null; //de-select the row after it is tapped
        }
    }
}
