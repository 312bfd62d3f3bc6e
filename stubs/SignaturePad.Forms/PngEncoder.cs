// Stand-in helper for SignaturePad.Forms: writes RGBA pixels as a PNG file (zlib from System.IO.Compression, own CRC-32).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SignaturePad.Forms
{
    /// <summary>
    /// A PNG writer for 8-bit RGBA images: IHDR, one IDAT (rows with the Sub filter, zlib
    /// compressed), IEND.
    /// </summary>
    static class PngEncoder
    {
        static readonly byte[] Signature = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };
        static readonly uint[] CrcTable = BuildCrcTable();

        public static byte[] Encode(byte[] rgba, int width, int height)
        {
            if (rgba == null || rgba.Length != width * height * 4)
                throw new ArgumentException("Expected width * height * 4 bytes", nameof(rgba));

            using (var png = new MemoryStream())
            {
                png.Write(Signature, 0, Signature.Length);

                var header = new byte[13];
                WriteBigEndian(header, 0, (uint)width);
                WriteBigEndian(header, 4, (uint)height);
                header[8] = 8;  // bits per channel
                header[9] = 6;  // colour type: RGBA
                header[10] = 0; // deflate
                header[11] = 0; // adaptive filtering
                header[12] = 0; // no interlace
                WriteChunk(png, "IHDR", header);

                WriteChunk(png, "IDAT", Compress(rgba, width, height));
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static byte[] Compress(byte[] rgba, int width, int height)
        {
            int stride = width * 4;
            var row = new byte[stride + 1];
            using (var output = new MemoryStream())
            {
                using (var zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
                {
                    for (int y = 0; y < height; y++)
                    {
                        int start = y * stride;
                        row[0] = 1; // Sub: each byte minus the same channel of the pixel to its left
                        for (int i = 0; i < stride; i++)
                        {
                            byte left = i >= 4 ? rgba[start + i - 4] : (byte)0;
                            row[i + 1] = (byte)(rgba[start + i] - left);
                        }
                        zlib.Write(row, 0, row.Length);
                    }
                }
                return output.ToArray();
            }
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            png.Write(head, 0, 8);
            png.Write(data, 0, data.Length);

            uint crc = 0xFFFFFFFF;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length);
            var tail = new byte[4];
            WriteBigEndian(tail, 0, crc ^ 0xFFFFFFFF);
            png.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
                crc = CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
