using System;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// An image that a pinch zooms (from 1 to 4 times) and a pan moves while it is zoomed.
    /// </summary>
    public class ZoomImage : Image
    {
        private const double MaxScale = 4;
        private double _startScale = 1;
        private double _startX;
        private double _startY;

        public ZoomImage()
        {
            Aspect = Aspect.AspectFit;

            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    _startScale = Scale;
                    break;
                case GestureStatus.Running:
                    Scale = Math.Min(MaxScale, Math.Max(1, Scale * e.Scale));
                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    // Back at full size the image returns to its place.
                    if (Scale <= 1)
                    {
                        TranslationX = 0;
                        TranslationY = 0;
                    }
                    break;
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Moving only makes sense while the image is larger than its frame.
            if (Scale <= 1)
                return;

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _startX = TranslationX;
                    _startY = TranslationY;
                    break;
                case GestureStatus.Running:
                    TranslationX = _startX + e.TotalX;
                    TranslationY = _startY + e.TotalY;
                    break;
            }
        }
    }
}
