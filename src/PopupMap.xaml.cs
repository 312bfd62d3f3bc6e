/*
 * Shows one location as a pin on an embedded map in a modal page bound to itself, and can open the
 * device's map app at that spot. The constructor stores the coordinates, pins and zooms before
 * binding; Refresh recomputes Distance asynchronously.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using Map = Xamarin.Essentials.Map;
using MapLaunchOptions = Xamarin.Essentials.MapLaunchOptions;
using Xamarin.Forms.Maps;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupMap : ContentPage
    {

        /// <summary>
        /// Notifies bindings so the shown distance updates when Refresh assigns it later.
        /// </summary>
        public double? Distance { get => _Distance;
            set
            {
                _Distance = value;
                OnPropertyChanged(nameof(Distance));
            }
        }

        double? Lat;
        double? Lon;
        string Label;

        double? _Distance = 0;
        public string Title { get; set; }

        public PopupMap(double? lat, double? lon, string address, string label,double? distance, string title = null)
        {
            InitializeComponent();
            Lat = lat;
            Lon = lon;
            Label = label;
            Distance = distance;
            Title = title;
            MapView.AddPin(lat, lon, address, label);
            
            // Zoom radius scales distance by 1.2, e.g. 10 gives 12; a null distance falls back to
            // 5.
            double radius = distance.HasValue ? distance.Value*1.2 : 5; 
            
            MapView.CenterOnNextPin(radius);
            
            BindingContext = this;
        }

        void CloseButton_Clicked(object sender, EventArgs e)
        {
            // Removes this page from the modal navigation stack.
            Navigation.PopModalAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public async void Refresh()
        {
            // With either coordinate missing, Distance keeps its constructor value.
            if (Lat.HasValue && Lon.HasValue)
            {
                Distance = await GeoUtility.CalculateDistanceFromMe(new Position(Lat.Value, Lon.Value));
            }
        }

        async void ButtonRoute_Clicked(object sender, EventArgs e)
        {
            if (Lat.HasValue && Lon.HasValue)
            {
                // Label becomes the place name shown in the external map app.
                await Map.OpenAsync(Lat.Value, Lon.Value, new MapLaunchOptions { Name = Label });
            }
        }
    }
}
