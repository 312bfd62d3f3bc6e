// Stand-in for FFImageLoading.Transformations' TintTransformation: colours an image's pixels with one colour.
using System;
using System.Globalization;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Tints with HexColor ("#RRGGBB" or "#AARRGGBB"). With EnableSolidColor every pixel takes the
    /// colour and keeps its own alpha (a silhouette); otherwise the colour is mixed in by its alpha.
    /// </summary>
    public class TintTransformation : ITransformation
    {
        string hexColor = "#00000000";

        public TintTransformation()
        {
        }

        public TintTransformation(string hexColor)
        {
            HexColor = hexColor;
        }

        public string HexColor
        {
            get => hexColor;
            set
            {
                var (a, r, g, b) = Parse(value);
                hexColor = value;
                A = a;
                R = r;
                G = g;
                B = b;
            }
        }

        public bool EnableSolidColor { get; set; }

        public int A { get; private set; }

        public int R { get; private set; }

        public int G { get; private set; }

        public int B { get; private set; }

        public string Key => $"TintTransformation,R={R},G={G},B={B},A={A},HexColor={HexColor},EnableSolidColor={EnableSolidColor}";

        /// <summary>
        /// This stub changes a raw RGBA byte array in place; FFImageLoading's transformations take
        /// a decoded platform bitmap and return the transformed bitmap.
        /// </summary>
        public void Transform(byte[] rgba, int width, int height)
        {
            if (rgba == null)
                throw new ArgumentNullException(nameof(rgba));
            int count = Math.Min(rgba.Length / 4, width * height);
            for (int i = 0; i < count; i++)
            {
                int p = i * 4;
                if (EnableSolidColor)
                {
                    rgba[p] = (byte)R;
                    rgba[p + 1] = (byte)G;
                    rgba[p + 2] = (byte)B;
                }
                else
                {
                    rgba[p] = (byte)((rgba[p] * (255 - A) + R * A) / 255);
                    rgba[p + 1] = (byte)((rgba[p + 1] * (255 - A) + G * A) / 255);
                    rgba[p + 2] = (byte)((rgba[p + 2] * (255 - A) + B * A) / 255);
                }
            }
        }

        static (int a, int r, int g, int b) Parse(string hex)
        {
            var s = (hex ?? "").Trim().TrimStart('#');
            if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                throw new ArgumentException("Expected a colour as #RRGGBB or #AARRGGBB", nameof(hex));
            if (s.Length == 6)
                v |= 0xFF000000;
            return ((int)(v >> 24), (int)(v >> 16) & 0xFF, (int)(v >> 8) & 0xFF, (int)v & 0xFF);
        }
    }
}
