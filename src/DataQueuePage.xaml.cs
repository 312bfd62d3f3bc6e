/*
 * Page whose XAML bindings resolve against a DataQueueViewBinder built with a reference to this
 * page, and whose back command calls that binder's GoBack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataQueuePage : ContentPage
    {
        DataQueueViewBinder _viewBinder;

        public DataQueuePage()
        {
            InitializeComponent();
            _viewBinder = new DataQueueViewBinder(this);
            BindingContext = _viewBinder;
            this.SetUseSafeArea(true);
        }

        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public System.Windows.Input.ICommand BackCommand => new Command(() =>
        {
            _viewBinder.GoBack();
        });
    }
}
