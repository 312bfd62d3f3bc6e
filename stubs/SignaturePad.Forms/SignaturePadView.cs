// Stand-in for SignaturePad.Forms' SignaturePadView: keeps the strokes drawn on the pad and draws them into a PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// A signature pad. The host draws on it with AddStroke (a finger going down, moving and
    /// lifting); the app reads or restores Strokes and asks for the picture with
    /// GetImageStreamAsync.
    /// </summary>
    public class SignaturePadView : View
    {
        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty CaptionTextProperty =
            BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), default(string));

        public static readonly BindableProperty ClearTextProperty =
            BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), default(string));

        readonly object sync = new object();
        readonly List<Point[]> strokes = new List<Point[]>();

        public float StrokeWidth
        {
            get { return (float)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        /// <summary>
        /// The caption under the signing line.
        /// </summary>
        public string CaptionText
        {
            get { return (string)GetValue(CaptionTextProperty); }
            set { SetValue(CaptionTextProperty, value); }
        }

        /// <summary>
        /// The text of the pad's clear button.
        /// </summary>
        public string ClearText
        {
            get { return (string)GetValue(ClearTextProperty); }
            set { SetValue(ClearTextProperty, value); }
        }

        /// <summary>
        /// Raised after the host added a stroke.
        /// </summary>
        public event EventHandler StrokeCompleted;

        /// <summary>
        /// Raised after the pad was cleared.
        /// </summary>
        public event EventHandler Cleared;

        /// <summary>
        /// The strokes, each the points one finger went through. Setting replaces them all.
        /// </summary>
        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get
            {
                lock (sync)
                {
                    return strokes.Select(s => (IEnumerable<Point>)s.ToArray()).ToArray();
                }
            }
            set
            {
                lock (sync)
                {
                    strokes.Clear();
                    if (value != null)
                    {
                        foreach (var stroke in value)
                        {
                            var points = stroke?.ToArray();
                            if (points != null && points.Length > 0)
                                strokes.Add(points);
                        }
                    }
                }
                OnPropertyChanged(nameof(Strokes));
                OnPropertyChanged(nameof(IsBlank));
            }
        }

        public bool IsBlank
        {
            get
            {
                lock (sync)
                {
                    return strokes.Count == 0;
                }
            }
        }

        /// <summary>
        /// For the host: one stroke drawn on the pad. A stroke without points is ignored.
        /// </summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            var stroke = points?.ToArray();
            if (stroke == null || stroke.Length == 0)
                return;
            lock (sync)
            {
                strokes.Add(stroke);
            }
            OnPropertyChanged(nameof(Strokes));
            OnPropertyChanged(nameof(IsBlank));
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes every stroke (the pad's clear button).
        /// </summary>
        public void Clear()
        {
            lock (sync)
            {
                strokes.Clear();
            }
            OnPropertyChanged(nameof(Strokes));
            OnPropertyChanged(nameof(IsBlank));
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The strokes drawn StrokeWidth wide in strokeColor on fillColor, cropped to the signature
        /// with a small margin, as a PNG; null when the pad is blank.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor)
        {
            Point[][] copy;
            lock (sync)
            {
                copy = strokes.Select(s => s.ToArray()).ToArray();
            }
            if (copy.Length == 0)
                return Task.FromResult<Stream>(null);

            var width = StrokeWidth;
            return Task.Run(() =>
            {
                var image = SignatureRasterizer.Draw(copy, width, strokeColor, fillColor, out int w, out int h);
                return (Stream)new MemoryStream(PngEncoder.Encode(image, w, h), false);
            });
        }
    }

    /// <summary>
    /// The picture formats GetImageStreamAsync is asked for.
    /// </summary>
    public enum SignatureImageFormat
    {
        Png
    }
}
