/*
 * Defines a Xamarin.Forms page whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;

namespace meltetix
{
	public partial class MainPage : ContentPage
	{
		public MainPage()
		{
			InitializeComponent();
		}
	}
}
