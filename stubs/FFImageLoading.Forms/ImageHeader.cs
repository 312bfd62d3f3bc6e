// Stand-in helper for FFImageLoading: reads an image's width and height from its header bytes.
namespace FFImageLoading
{
    /// <summary>
    /// Width and height from the first bytes of a PNG, JPEG, GIF or BMP file; (0, 0) otherwise.
    /// </summary>
    static class ImageHeader
    {
        public static (int width, int height) ReadSize(byte[] b)
        {
            if (b == null)
                return (0, 0);

            // PNG: signature, then the IHDR chunk with width and height big-endian.
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
                return (BigEndian32(b, 16), BigEndian32(b, 20));

            // GIF: logical screen size little-endian.
            if (b.Length >= 10 && b[0] == (byte)'G' && b[1] == (byte)'I' && b[2] == (byte)'F')
                return (b[6] | b[7] << 8, b[8] | b[9] << 8);

            // BMP: BITMAPINFOHEADER width and height (height negative for top-down images).
            if (b.Length >= 26 && b[0] == (byte)'B' && b[1] == (byte)'M')
            {
                int w = b[18] | b[19] << 8 | b[20] << 16 | b[21] << 24;
                int h = b[22] | b[23] << 8 | b[24] << 16 | b[25] << 24;
                return (w, h < 0 ? -h : h);
            }

            // JPEG: walk the segments to the first start-of-frame marker.
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 3 < b.Length)
                {
                    if (b[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    byte marker = b[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD9))
                    {
                        i += 2;
                        continue;
                    }
                    int length = b[i + 2] << 8 | b[i + 3];
                    bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (startOfFrame && i + 8 < b.Length)
                        return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                    i += 2 + length;
                }
            }

            return (0, 0);
        }

        static int BigEndian32(byte[] b, int offset) =>
            b[offset] << 24 | b[offset + 1] << 16 | b[offset + 2] << 8 | b[offset + 3];
    }
}
