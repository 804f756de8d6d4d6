// Stand-in for the scanner SDK GBMSAPI_NET, which is not to be had: one connected scanner.
// It "scans" the image file named by GBMSAPI_STANDIN_IMAGE (PNG or BMP, read as 8-bit gray at
// each StartAcquisition2; no file means an empty platen) and delivers the frames on its own
// thread through the acquisition callback. Contrast, clipping position, completeness, roll
// stripe, composite and diagnostics are computed from the pixels.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines;
using GBMSAPI_NET.GBMSAPI_NET_Events;
using ScannerStandIns;

namespace GBMSAPI_NET
{
    /// <summary>The stand-in scanner, and what a test may change on it.</summary>
    public static class StandInDevice
    {
        public const string ImageVariable = "GBMSAPI_STANDIN_IMAGE";

        // Event information and diagnostic bits this device reports.
        public const uint EventFirstValidScanningFrame = 0x1, EventFullResPreview = 0x4, EventAutomaticStop = 0x2;
        public const uint DiagRollLeft = 0x200, DiagRollRight = 0x400, DiagRollStart = 0x800, DiagRollEnd = 0x1000;
        public const uint DiagDry = 0x01000000, DiagWet = 0x02000000, DiagTooLight = 0x04000000;

        /// <summary>Optional equipment: 0x1 pedal, 0x2 sound, 0x4 LEDs, 0x8 LCD. None by default.</summary>
        public static uint EquipmentMask;
        public static string DeviceName;
        public static bool PedalPressed;
        /// <summary>External equipment calls (LCD, LEDs, sound) in order, as "name arguments".</summary>
        public static readonly List<string> EquipmentLog = new List<string>();

        internal static bool Resolution1000Dpi;
        internal static byte PressedButton;

        static StandInDevice() { Reset(); }

        public static void Reset()
        {
            EquipmentMask = 0;
            DeviceName = "SCANNER STAND-IN";
            PedalPressed = false;
            Resolution1000Dpi = false;
            PressedButton = 0;
            lock (EquipmentLog) EquipmentLog.Clear();
        }

        public static void SetResolution1000Dpi(bool On) { Resolution1000Dpi = On; }

        /// <summary>An LCD button press, read once by GBMSAPI_NET_VUI_LCD_GetPressedButton.</summary>
        public static void PressLcdButton(byte Code) { PressedButton = Code; }

        internal static int Log(string Call)
        {
            lock (EquipmentLog) EquipmentLog.Add(Call);
            return 0;
        }

        /// <summary>Full frame size for a type flag; 0 for an unknown type.</summary>
        internal static void FrameSize(uint Type, out uint SizeX, out uint SizeY)
        {
            switch (Type)
            {
                case 0x4: case 0x8: case 0x10: case 0x100: SizeX = 1600; SizeY = 1500; break;
                case 0x20: case 0x40: SizeX = 2500; SizeY = 2500; break;
                case 0x80: SizeX = 900; SizeY = 2500; break;
                case 0x200: case 0x20000: SizeX = 1500; SizeY = 2250; break;
                case 0x400: case 0x800: case 0x1000: case 0x2000: SizeX = 800; SizeY = 2500; break;
                case 0x1: case 0x2: case 0x4000: case 0x8000: case 0x10000: SizeX = 800; SizeY = 1000; break;
                default: SizeX = 0; SizeY = 0; return;
            }
            if (Resolution1000Dpi) { SizeX *= 2; SizeY *= 2; }
        }

        internal static bool IsRolledType(uint Type)
        {
            return (Type & (0x1 | 0x200 | 0x400 | 0x2000 | 0x4000 | 0x8000 | 0x10000 | 0x20000)) != 0;
        }

        internal static Scan Current;
    }

    /// <summary>One acquisition, run on its own thread.</summary>
    internal class Scan
    {
        public uint ObjType, ScanOptions, ScanArea;
        public GBMSAPI_NET_AcquisitionEventsManagerCallback Callback;
        public IntPtr UserParam;
        public byte ContrastLimit, CompletenessLimit;
        public int FullX, FullY, PreviewX, PreviewY;
        public byte[] Full, Preview, Composite;
        public ImageStats Stats;
        public uint ClipX, ClipY;
        public int StripeX;
        public volatile bool Running, Stop, StopPreview, InPreview, Blocked;
        private DateTime LastFrame = DateTime.Now;

        public bool Rolled { get { return StandInDevice.IsRolledType(ObjType); } }

        public void Load()
        {
            int w, h;
            byte[] source = Imaging.Load(Environment.GetEnvironmentVariable(StandInDevice.ImageVariable), out w, out h);
            Full = Imaging.Fit(source, w, h, FullX, FullY);
            Preview = Imaging.Fit(Full, FullX, FullY, PreviewX, PreviewY);
            Stats = Imaging.Analyze(Full, FullX, FullY);
        }

        /// <summary>Diagnostic bits of the frame: object out of the region, dry, wet, too light.</summary>
        public uint Diagnostic()
        {
            if (Stats.Empty) return 0;
            uint d = 0;
            uint[] edges = Rolled ? new uint[] { 0x100000, 0x200000, 0x400000, 0x800000 } : new uint[] { 0x20, 0x40, 0x80, 0x100 };
            if (Stats.Left <= 0) d |= edges[0];
            if (Stats.Right >= FullX - 1) d |= edges[1];
            if (Stats.Top <= 0) d |= edges[2];
            if (Stats.Bottom >= FullY - 1) d |= edges[3];
            if (Stats.DarkMean > 90) d |= StandInDevice.DiagDry;
            if (Stats.Contrast < 60) d |= StandInDevice.DiagTooLight;
            double share = (double)Stats.DarkCount / ((Stats.Right - Stats.Left + 1) * (Stats.Bottom - Stats.Top + 1));
            if (share > 0.75) d |= StandInDevice.DiagWet;
            if (Rolled && !InPreview)
            {
                int cx = (Stats.Left + Stats.Right) / 2, cy = (Stats.Top + Stats.Bottom) / 2;
                if (cx < FullX / 3) d |= StandInDevice.DiagRollRight;
                else if (cx > FullX * 2 / 3) d |= StandInDevice.DiagRollLeft;
                else if (cy < FullY / 4) d |= StandInDevice.DiagRollStart;
                else if (cy > FullY * 3 / 4) d |= StandInDevice.DiagRollEnd;
            }
            return d;
        }

        private int Send(uint EventCode, uint EventInfo, byte[] Frame, int SizeX, int SizeY)
        {
            DateTime now = DateTime.Now;
            double rate = 1000.0 / Math.Max(1.0, (now - LastFrame).TotalMilliseconds);
            LastFrame = now;
            return Callback(EventCode, 0, EventInfo, Frame, SizeX, SizeY, Frame == null ? 0 : rate, Frame == null ? 0 : 25.0,
                            Frame == null ? 0 : Diagnostic(), UserParam);
        }

        private void End(uint EventInfo, byte[] Frame)
        {
            Running = false;
            Send(8, EventInfo, Frame, FullX, FullY);
        }

        public void Run()
        {
            try
            {
                if (Send(1, 0, null, 0, 0) == 0) { End(0, null); return; }

                bool autocapture = !Rolled && (ScanOptions & 0x1) != 0;
                bool fullResPreview = (ScanOptions & 0x10) != 0;
                int holds = 0;
                InPreview = !(Rolled && (ScanOptions & 0x2) != 0);
                while (InPreview)
                {
                    if (Stop || (Rolled && StopPreview)) break;
                    int r = fullResPreview ? Send(2, StandInDevice.EventFullResPreview, Full, FullX, FullY)
                                           : Send(2, 0, Preview, PreviewX, PreviewY);
                    if (r == 0) { End(0, null); return; }
                    // The contrast holds when it reaches the limit (any contrast when no limit is set).
                    bool holding = Stats.Contrast > 0 && Stats.Contrast >= ContrastLimit;
                    holds = holding && (!autocapture || !Blocked) ? holds + 1 : 0;
                    if (holds >= 3 && (autocapture || (Rolled && (ScanOptions & 0x4) == 0))) break;
                    Thread.Sleep(40);
                }
                InPreview = false;
                if (Rolled && Stop) { End(0, null); return; }
                if (Send(4, 0, null, 0, 0) == 0) { End(0, null); return; }

                if (!Rolled)
                {
                    if (Send(2, StandInDevice.EventFirstValidScanningFrame, Full, FullX, FullY) == 0) { End(0, null); return; }
                    End(Stop ? 0 : StandInDevice.EventAutomaticStop, Full);
                    return;
                }

                // Roll: the stripe crosses the object, and the composite grows with it.
                Composite = Imaging.Fit(null, 0, 0, FullX, FullY);
                int from = Stats.Empty ? 0 : Stats.Left, to = Stats.Empty ? FullX - 1 : Stats.Right;
                uint info = StandInDevice.EventFirstValidScanningFrame;
                for (int step = 1; step <= 8; step++)
                {
                    StripeX = from + (to - from) * step / 8;
                    for (int y = 0; y < FullY; y++)
                        Array.Copy(Full, y * FullX + from, Composite, y * FullX + from, StripeX - from + 1);
                    if (Stop || Send(2, info, Composite, FullX, FullY) == 0) { End(0, Stop ? Composite : null); return; }
                    info = 0;
                    Thread.Sleep(40);
                }
                End(Stats.Empty ? 0 : StandInDevice.EventAutomaticStop, Composite);
            }
            finally
            {
                Running = false;
            }
        }
    }
}
