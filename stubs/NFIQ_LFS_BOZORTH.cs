// Stand-ins for the quality and matching libraries GBNFIQ_NET_WRAPPER, LFS_NET_WRAPPER and
// BOZORTH_NET_WRAPPER, which are not to be had: NFIQ 1..5 and a minutiae list computed from the
// image, and a match score that counts the corresponding minutiae of two lists.
using System;
using System.Collections.Generic;
using System.Drawing;
using LFS_NET_WRAPPER;
using ScannerStandIns;

namespace LFS_NET_WRAPPER
{
    public class NW_LFS_MINUTIA
    {
        public int X, Y, Type;
    }

    internal static class Minutiae
    {
        /// <summary>
        /// Places where the ridge count along a short vertical line changes against the line 8
        /// pixels to its right: ridges that end (type 0) or split (type 1). The grid starts at
        /// the object's corner, so the same finger gives the same list wherever it lies.
        /// </summary>
        public static List<NW_LFS_MINUTIA> Extract(byte[] img, int w, int h)
        {
            List<NW_LFS_MINUTIA> list = new List<NW_LFS_MINUTIA>();
            ImageStats s = Imaging.Analyze(img, w, h);
            if (s.Empty) return list;
            for (int y = s.Top; y + 16 <= h; y += 8)
                for (int x = s.Left; x + 8 < w; x += 16)
                {
                    int a = Crossings(img, w, x, y), b = Crossings(img, w, x + 8, y);
                    if (a != b) list.Add(new NW_LFS_MINUTIA { X = x + 4, Y = y + 8, Type = b > a ? 1 : 0 });
                }
            return list;
        }

        private static int Crossings(byte[] img, int w, int x, int y)
        {
            int n = 0;
            for (int i = y + 1; i < y + 16; i++)
                if ((img[i * w + x] < Imaging.DarkLevel) != (img[(i - 1) * w + x] < Imaging.DarkLevel)) n++;
            return n;
        }
    }
}

namespace GBNFIQ_NET_WRAPPER
{
    public class NW_GBNFIQ_ImageQuality_Info_InputData
    {
        public byte[] Frame;
        public int Width;
        public int Height;
    }

    public class NW_GBNFIQ_ImageQuality_Info_OutputData
    {
        public List<NW_LFS_MINUTIA> MinInfo;
        public int NFIQ_Quality;
    }

    public class NW_GBNFIQ_ImageQuality_Info
    {
        private readonly NW_GBNFIQ_ImageQuality_Info_InputData Input;

        public NW_GBNFIQ_ImageQuality_Info(NW_GBNFIQ_ImageQuality_Info_InputData Input) { this.Input = Input; }

        /// <summary>NFIQ 1 (best) to 5 from the ridge quality of the image's object.</summary>
        public NW_GBNFIQ_ImageQuality_Info_OutputData NW_GBNFIQ_GetImageQuality()
        {
            int w = Input.Width, h = Input.Height;
            ImageStats s = Imaging.Analyze(Input.Frame, w, h);
            int quality = s.Empty ? 0 : Imaging.Quality(Input.Frame, w, h, Rectangle.FromLTRB(s.Left, s.Top, s.Right + 1, s.Bottom + 1));
            return new NW_GBNFIQ_ImageQuality_Info_OutputData
            {
                MinInfo = Minutiae.Extract(Input.Frame, w, h),
                NFIQ_Quality = quality >= 60 ? 1 : quality >= 45 ? 2 : quality >= 30 ? 3 : quality >= 15 ? 4 : 5
            };
        }
    }
}

namespace BOZORTH_NET_WRAPPER
{
    public class NW_BOZORTH_MatchScoreCalculator
    {
        private readonly List<NW_LFS_MINUTIA> Probe, Gallery;

        public NW_BOZORTH_MatchScoreCalculator(List<NW_LFS_MINUTIA> Probe, List<NW_LFS_MINUTIA> Gallery)
        {
            this.Probe = Probe;
            this.Gallery = Gallery;
        }

        /// <summary>
        /// Probe minutiae (at most MaxMinutiae) paired one to one with a gallery minutia of the
        /// same type within 2 pixels, both lists taken relative to their centroids; 0 when a list
        /// is missing.
        /// </summary>
        public int NW_boz_direct_call(int MaxMinutiae)
        {
            if (Probe == null || Gallery == null || Probe.Count == 0 || Gallery.Count == 0) return 0;
            double px = 0, py = 0, gx = 0, gy = 0;
            foreach (NW_LFS_MINUTIA m in Probe) { px += m.X; py += m.Y; }
            foreach (NW_LFS_MINUTIA m in Gallery) { gx += m.X; gy += m.Y; }
            px /= Probe.Count; py /= Probe.Count; gx /= Gallery.Count; gy /= Gallery.Count;
            int score = 0;
            List<NW_LFS_MINUTIA> unpaired = new List<NW_LFS_MINUTIA>(Gallery);
            for (int i = 0; i < Math.Min(MaxMinutiae, Probe.Count); i++)
            {
                NW_LFS_MINUTIA p = Probe[i];
                NW_LFS_MINUTIA g = unpaired.Find(m => m.Type == p.Type && Math.Abs((p.X - px) - (m.X - gx)) <= 2 && Math.Abs((p.Y - py) - (m.Y - gy)) <= 2);
                if (g != null) { unpaired.Remove(g); score++; }
            }
            return score;
        }
    }
}
