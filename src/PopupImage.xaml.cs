/*
 * Displays a single image, given either as an ImageSource or as raw bytes. On Android it lets the
 * screen rotate freely while the page is open. When the page disappears it sets the orientation
 * back to portrait, and the close button pops it off the modal stack.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupImage : ContentPage
    {
        public PopupImage(ImageSource img)
        {
            InitializeComponent();
            Image.Source = img;
            if (Device.RuntimePlatform == "Android")
                DependencyService.Get<IDeviceOrientation>().SetAuto();
        }
        public PopupImage(byte[] byteArray)
        {
            InitializeComponent();
            // Each time the image asks for data, the lambda wraps the same array in a new
            // MemoryStream.
            Image.Source= ImageSource.FromStream(() => new MemoryStream(byteArray));
            if (Device.RuntimePlatform == "Android")
                DependencyService.Get<IDeviceOrientation>().SetAuto();
        }
        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unlike the constructors, this call is not limited to Android.
            DependencyService.Get<IDeviceOrientation>().SetPortrait();
        }
    }
}
