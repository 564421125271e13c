// Stand-in for the maker's common library (Unicon.Common), not in the tree: conversions for the display
// file of SYREDOR.Framework (BinFileGraphics). Texts go to the device in code page 1251, one byte a character
// (the file's offsets count one byte per character). Colours and pictures go to the display as 16-bit
// RGB565 ("GE2") colours; a GE2 picture is its width and height (two little-endian words) followed by
// its pixels, row by row, one little-endian RGB565 word each.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;

namespace Unicon.Common.Connection
{
    public static class Converter
    {
        /// <summary>The device's bytes of a menu text.</summary>
        public static byte[] DecodeString(string text)
        {
            return Encoding.GetEncoding(1251).GetBytes(text);
        }

        /// <summary>RGB565 colour of an ARGB colour value.</summary>
        public static ushort ColorToGE2Color(int argb)
        {
            Color color = Color.FromArgb(argb);
            return (ushort)(((color.R >> 3) << 11) | ((color.G >> 2) << 5) | (color.B >> 3));
        }

        /// <summary>GE2 picture of an image scaled to the given size.</summary>
        public static byte[] PngToGe2(Image image, Size size)
        {
            using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    graphics.DrawImage(image, new Rectangle(Point.Empty, size));
                }
                return BitmapToGe2(bitmap);
            }
        }

        /// <summary>
        /// GE2 picture of a button image brought to the given size: the corners (a quarter of the image's
        /// smaller side, at most half the size) keep their size, the edges and the middle are stretched.
        /// </summary>
        public static byte[] ButtonToGe2(Image image, Size size)
        {
            using (Bitmap source = new Bitmap(image))
            using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
            {
                int corner = Math.Min(Math.Min(source.Width, source.Height) / 4, Math.Min(size.Width, size.Height) / 2);
                for (int y = 0; y < size.Height; y++)
                {
                    for (int x = 0; x < size.Width; x++)
                    {
                        bitmap.SetPixel(x, y, source.GetPixel(SliceSource(x, size.Width, source.Width, corner), SliceSource(y, size.Height, source.Height, corner)));
                    }
                }
                return BitmapToGe2(bitmap);
            }
        }

        /// <summary>Source pixel of a target pixel: corners one to one, the middle stretched between them.</summary>
        private static int SliceSource(int target, int targetLength, int sourceLength, int corner)
        {
            if (target < corner)
            {
                return target;
            }
            if (target >= targetLength - corner)
            {
                return sourceLength - (targetLength - target);
            }
            return corner + (target - corner) * (sourceLength - 2 * corner) / (targetLength - 2 * corner);
        }

        private static byte[] BitmapToGe2(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write((ushort)bitmap.Width);
                    writer.Write((ushort)bitmap.Height);
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        for (int x = 0; x < bitmap.Width; x++)
                        {
                            writer.Write(ColorToGE2Color(bitmap.GetPixel(x, y).ToArgb()));
                        }
                    }
                }
                return stream.ToArray();
            }
        }
    }
}
