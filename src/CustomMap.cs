using Xamarin.Forms.Maps;

namespace meltetix
{
    /// <summary>
    /// A map that takes its pins one by one and centres on them in the order they were added.
    /// </summary>
    public class CustomMap : Map
    {
        private int _nextPin = 0;

        /// <summary>
        /// Adds a pin at the given place; without both coordinates nothing is added.
        /// </summary>
        public void AddPin(double? lat, double? lon, string address, string label)
        {
            if (!lat.HasValue || !lon.HasValue)
                return;

            Pins.Add(new Pin
            {
                Position = new Position(lat.Value, lon.Value),
                Address = address,
                Label = label ?? string.Empty
            });
        }

        /// <summary>
        /// Shows the next pin in the middle of the map, with radius in km around it; after the last
        /// pin it starts again from the first. Without pins the map stays where it is.
        /// </summary>
        public void CenterOnNextPin(double radius)
        {
            if (Pins.Count == 0)
                return;

            if (_nextPin >= Pins.Count)
                _nextPin = 0;

            var pin = Pins[_nextPin];
            _nextPin++;
            MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, Distance.FromKilometers(radius)));
        }
    }
}
