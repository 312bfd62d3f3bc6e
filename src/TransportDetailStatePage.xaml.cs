/*
 * Code-behind for a page showing one transport's state: the constructor wraps the given transport
 * in a TransportDetailStatePageViewBinder that becomes the binding context, and each button
 * handler just forwards to a binder method.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace meltetix
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class TransportDetailStatePage : ContentPage
	{
		TransportDetailStatePageViewBinder _viewBinder;

		public TransportDetailStatePage (TransportViewModel transport)
		{
			InitializeComponent ();
			// The template is set after InitializeComponent, since PicturesList is assigned only
			// once the XAML has loaded.
			PicturesList.ItemTemplate = CreatePictureTemplate ();
			_viewBinder = new TransportDetailStatePageViewBinder (this, transport);
			BindingContext = _viewBinder;

			this.SetUseSafeArea (true);    //maintain screen free from overlaying of notch screen
		}

		public ICommand BackCommand { 
			// Each read builds a new Command that calls GoBack on the binder.
			get => new Command ( () => { _viewBinder.GoBack(); });
		}

		private void Note_Clicked(object sender, EventArgs e){
			_viewBinder.OpenNote ();
		}

		private void TakePicture_Clicked(object sender, EventArgs e){
			_viewBinder.OpenCamera(false);
		}

		private void Signature_Clicked(object sender, EventArgs e){
			_viewBinder.OpenSignature ();
		}

		private void DeleteNote_Clicked(object sender, EventArgs e){
			_viewBinder.DeleteNote ();
		}

		private void DeletePicture_Clicked(object sender, EventArgs e){
			_viewBinder.DeletePicture ();
		}

		private void DeleteSignature_Clicked(object sender, EventArgs e){
			_viewBinder.DeleteSignature ();
		}

		private void TakeDdtPicture_Clicked (object sender, EventArgs e)
		{
			// Same camera call as TakePicture_Clicked but with true, marking the Ddt case.
			_viewBinder.OpenCamera(true);
		}
	}
}
