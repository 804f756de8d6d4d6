// Part of the stand-ins for the scanner SDK and its image libraries (not to be had): the pixel
// measures that the stand-in device, segmenter and quality tools compute from 8-bit gray images.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ScannerStandIns
{
    /// <summary>What an 8-bit gray image holds: dark pixels (below 128) are the object.</summary>
    internal class ImageStats
    {
        public int DarkCount, Left = -1, Top = -1, Right = -1, Bottom = -1;
        public double DarkMean, LightMean;

        public bool Empty { get { return DarkCount < 20; } }

        /// <summary>Difference between the ground and the ridges, 0 when nothing is there.</summary>
        public byte Contrast { get { return Empty ? (byte)0 : (byte)Math.Max(1, Math.Min(255, LightMean - DarkMean)); } }
    }

    internal static class Imaging
    {
        public const int DarkLevel = 128;

        /// <summary>Reads a PNG or BMP as 8-bit gray, or null when there is no such file.</summary>
        public static byte[] Load(string path, out int width, out int height)
        {
            width = height = 0;
            if (String.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) return null;
            using (Bitmap bmp = new Bitmap(path))
            {
                width = bmp.Width;
                height = bmp.Height;
                byte[] gray = new byte[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        Color c = bmp.GetPixel(x, y);
                        gray[y * width + x] = (byte)((c.R * 299 + c.G * 587 + c.B * 114) / 1000);
                    }
                return gray;
            }
        }

        /// <summary>The source stretched to the given size (white when there is no source).</summary>
        public static byte[] Fit(byte[] src, int sw, int sh, int dw, int dh)
        {
            byte[] dst = new byte[dw * dh];
            for (int y = 0; y < dh; y++)
                for (int x = 0; x < dw; x++)
                    dst[y * dw + x] = src == null ? (byte)255 : src[(int)((long)y * sh / dh) * sw + (int)((long)x * sw / dw)];
            return dst;
        }

        public static ImageStats Analyze(byte[] img, int w, int h, Rectangle area)
        {
            ImageStats s = new ImageStats();
            long dark = 0, light = 0;
            int lightCount = 0;
            for (int y = Math.Max(0, area.Top); y < Math.Min(h, area.Bottom); y++)
                for (int x = Math.Max(0, area.Left); x < Math.Min(w, area.Right); x++)
                {
                    byte v = img[y * w + x];
                    if (v < DarkLevel)
                    {
                        dark += v;
                        if (s.DarkCount++ == 0) { s.Left = s.Right = x; s.Top = s.Bottom = y; }
                        s.Left = Math.Min(s.Left, x); s.Right = Math.Max(s.Right, x);
                        s.Top = Math.Min(s.Top, y); s.Bottom = Math.Max(s.Bottom, y);
                    }
                    else { light += v; lightCount++; }
                }
            s.DarkMean = s.DarkCount == 0 ? 255 : (double)dark / s.DarkCount;
            s.LightMean = lightCount == 0 ? 0 : (double)light / lightCount;
            return s;
        }

        public static ImageStats Analyze(byte[] img, int w, int h)
        {
            return Analyze(img, w, h, new Rectangle(0, 0, w, h));
        }

        /// <summary>
        /// Runs of columns of the area that hold dark pixels, split where a gap of at least
        /// MinGap empty columns lies between them: the separate objects side by side.
        /// </summary>
        public static List<Rectangle> ColumnRuns(byte[] img, int w, int h, Rectangle area, int MinGap)
        {
            List<Rectangle> runs = new List<Rectangle>();
            int start = -1, lastDark = -1;
            for (int x = area.Left; x <= area.Right; x++)
            {
                bool any = false;
                if (x < area.Right)
                    for (int y = area.Top; y < area.Bottom && !any; y += 2)
                        any = img[y * w + x] < DarkLevel;
                if (any)
                {
                    if (start == -1) start = x;
                    lastDark = x;
                }
                else if (start != -1 && (x - lastDark >= MinGap || x == area.Right))
                {
                    Rectangle col = new Rectangle(start, area.Top, lastDark - start + 1, area.Height);
                    ImageStats s = Analyze(img, w, h, col);
                    if (!s.Empty)
                        runs.Add(Rectangle.FromLTRB(s.Left, s.Top, s.Right + 1, s.Bottom + 1));
                    start = -1;
                }
            }
            return runs;
        }

        /// <summary>Tilt of the dark pixels' main axis from the vertical, in degrees.</summary>
        public static int Inclination(byte[] img, int w, int h, Rectangle box)
        {
            double n = 0, sx = 0, sy = 0, sxx = 0, syy = 0, sxy = 0;
            for (int y = box.Top; y < box.Bottom; y++)
                for (int x = box.Left; x < box.Right; x++)
                    if (img[y * w + x] < DarkLevel)
                    {
                        n++; sx += x; sy += y; sxx += (double)x * x; syy += (double)y * y; sxy += (double)x * y;
                    }
            if (n < 2) return 0;
            double mx = sx / n, my = sy / n;
            double cxx = sxx / n - mx * mx, cyy = syy / n - my * my, cxy = sxy / n - mx * my;
            // Angle of the main axis from the x axis, then from the vertical.
            double angle = 0.5 * Math.Atan2(2 * cxy, cxx - cyy) * 180 / Math.PI;
            double fromVertical = angle > 0 ? angle - 90 : angle + 90;
            return (int)Math.Round(-fromVertical);
        }

        /// <summary>
        /// 0..100 from how evenly ridges and valleys share the box, lowered when the ridge
        /// contrast is under half the gray range.
        /// </summary>
        public static int Quality(byte[] img, int w, int h, Rectangle box)
        {
            ImageStats s = Analyze(img, w, h, box);
            if (s.Empty || box.Width <= 0 || box.Height <= 0) return 0;
            return Validity(s, box) * Math.Min(128, (int)s.Contrast) / 128;
        }

        /// <summary>100 when half the object's box is ridge; a solid blob or a trace gives less.</summary>
        public static int Validity(byte[] img, int w, int h, Rectangle box)
        {
            return Validity(Analyze(img, w, h, box), box);
        }

        private static int Validity(ImageStats s, Rectangle box)
        {
            if (s.Empty) return 0;
            double share = (double)s.DarkCount / Math.Max(1, box.Width * box.Height);
            return (int)Math.Max(0, 100 - Math.Abs(share - 0.5) * 200);
        }

        /// <summary>Share of the box's sides that stay clear of the image border, in percent.</summary>
        public static int Completeness(Rectangle box, int w, int h)
        {
            int c = 100;
            if (box.Left <= 0) c -= 25;
            if (box.Top <= 0) c -= 25;
            if (box.Right >= w) c -= 25;
            if (box.Bottom >= h) c -= 25;
            return c;
        }

        /// <summary>A Width x Height crop centred on (cx, cy), white outside the image.</summary>
        public static byte[] Crop(byte[] img, int w, int h, int cx, int cy, int Width, int Height)
        {
            byte[] dst = new byte[Width * Height];
            int x0 = cx - Width / 2, y0 = cy - Height / 2;
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    int sx = x0 + x, sy = y0 + y;
                    dst[y * Width + x] = (sx < 0 || sy < 0 || sx >= w || sy >= h) ? (byte)255 : img[sy * w + sx];
                }
            return dst;
        }
    }
}
