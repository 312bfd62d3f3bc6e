// Stand-in for Xamarin.Forms.Maps' Map: a map view holding its pins and the region it shows.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A map view. There is no renderer: MoveToRegion sets VisibleRegion at once, and the host
    /// reads Pins and VisibleRegion to describe the map.
    /// </summary>
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();
        MapSpan visibleRegion;

        public Map()
        {
            pins.CollectionChanged += PinsChanged;
        }

        public Map(MapSpan region) : this()
        {
            MoveToRegion(region);
        }

        public MapType MapType
        {
            get { return (MapType)GetValue(MapTypeProperty); }
            set { SetValue(MapTypeProperty, value); }
        }

        /// <summary>
        /// Whether the phone's own position is drawn on the map.
        /// </summary>
        public bool IsShowingUser
        {
            get { return (bool)GetValue(IsShowingUserProperty); }
            set { SetValue(IsShowingUserProperty, value); }
        }

        public IList<Pin> Pins => pins;

        /// <summary>
        /// The region last moved to; null before the first move.
        /// </summary>
        public MapSpan VisibleRegion
        {
            get => visibleRegion;
            private set
            {
                OnPropertyChanging();
                visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            if (mapSpan == null)
                throw new ArgumentNullException(nameof(mapSpan));
            VisibleRegion = mapSpan;
        }

        void PinsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Pin pin in e.NewItems)
                    pin.Parent = this;
            }
            if (e.OldItems != null)
            {
                foreach (Pin pin in e.OldItems)
                    pin.Parent = null;
            }
        }
    }

    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }
}
