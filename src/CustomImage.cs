/*
 * Cached image control that opens a modal popup showing its picture when tapped, if zoom is
 * enabled. Three attached bindable properties back the public properties of the same names.
 * Changing EnableZoom runs AddZoom, which removes the stored tap recognizer and, only if zoom is
 * on, adds a new one wired to Tap_Tapped. The tap handler builds the popup from the byte array
 * when it has content and from Source otherwise. It then pushes the popup modally on the current
 * main page.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;
namespace meltetix
{
    public class CustomImage : CachedImage
    {

        #region BindableProperty

        /// <summary>
        /// Any change of this value, to true or false, runs AddZoom, which keeps one tap
        /// recognizer while zoom is on and none while it is off.
        /// </summary>
        public static BindableProperty EnableZoomProperty =
            BindableProperty.CreateAttached(nameof(EnableZoom), typeof(bool), typeof(BindableObject), default(bool), BindingMode.OneWay, null, (bindable, oldvalue, newvalue) => ((CustomImage)bindable).AddZoom());

        public static BindableProperty ByteArrayProperty =
            BindableProperty.CreateAttached(nameof(ByteArray), typeof(byte[]), typeof(BindableObject), default(byte[]), BindingMode.TwoWay, propertyChanged: (bindable, oldvalue, newvalue) => ((CustomImage)bindable).ByteArray = (byte[])newvalue);

        public static BindableProperty EnableAutoFrameProperty =
            BindableProperty.CreateAttached(nameof(EnableAutoFrame), typeof(bool), typeof(BindableObject), default(bool), BindingMode.OneWay);

        #endregion


        #region Property

        public byte[] ByteArray
        {
            get { return (byte[])GetValue(ByteArrayProperty); }
            set { SetValue(ByteArrayProperty, value); }
        }

        public bool EnableZoom
        {
            get { return (bool)GetValue(EnableZoomProperty); }
            set { SetValue(EnableZoomProperty, value); }
        }
        public bool EnableAutoFrame
        {
            get { return (bool)GetValue(EnableAutoFrameProperty); }
            set { SetValue(EnableAutoFrameProperty, value); }
        }

        #endregion

        public CustomImage()
        {
            if (EnableZoom)
            {
                AddZoom();
            }
        }

        /// <summary>
        /// Stored so the next AddZoom call can remove it; until then it is null.
        /// </summary>
        TapGestureRecognizer zoomTap;

        public void AddZoom()
        {
            // Removing before adding keeps repeated calls from stacking recognizers, and turning
            // zoom off ends with none attached.
            this.GestureRecognizers.Remove(zoomTap);
            if (!EnableZoom)
                return;
            var tap = new TapGestureRecognizer();
            tap.Tapped += Tap_Tapped;
            this.GestureRecognizers.Add(tap);
            zoomTap = tap;
        }
        async void Tap_Tapped(object sender, EventArgs e)
        {
            PopupImage page;
            // A null or zero-length array falls back to Source, so a byte[0] opens the popup from
            // Source.
            if (ByteArray != null && ByteArray.Length > 0)
            {
                page = new PopupImage(ByteArray);
            }
            else
            {
                page = new PopupImage(Source);
            }

            // Needs Application.Current.MainPage to be set when the tap happens.
            await Application.Current.MainPage.Navigation.PushModalAsync(page);
        }
    }
}
