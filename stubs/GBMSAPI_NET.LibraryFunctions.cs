// Stand-in for the scanner SDK GBMSAPI_NET, which is not to be had: the routines the library
// calls, working on the stand-in scanner of GBMSAPI_NET.Device.cs.
using System;
using System.Threading;
using GBMSAPI_NET.GBMSAPI_NET_Defines;
using GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines;
using GBMSAPI_NET.GBMSAPI_NET_Events;
using ScannerStandIns;

namespace GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions
{
    public static class GBMSAPI_NET_DeviceSettingRoutines
    {
        public static int GBMSAPI_NET_GetCurrentDevice(out byte DeviceID, out string DeviceName)
        {
            DeviceID = 10;
            DeviceName = StandInDevice.DeviceName;
            return 0;
        }
    }

    public static class GBMSAPI_NET_DeviceCharacteristicsRoutines
    {
        public static int GBMSAPI_NET_GetOptionalExternalEquipment(out uint Mask)
        {
            Mask = StandInDevice.EquipmentMask;
            return 0;
        }

        /// <summary>Block autocapture, image rotation, dry finger enhancement, roll stripe, and 1000 dpi when set.</summary>
        public static int GBMSAPI_NET_GetDeviceFeatures(out uint Features)
        {
            Features = 0x2 | 0x8 | 0x200 | 0x400 | (StandInDevice.Resolution1000Dpi ? 0x4u : 0u);
            return 0;
        }

        public static int GBMSAPI_NET_GetSupportedScanOptions(out uint Options)
        {
            Options = 0x1 | 0x2 | 0x4 | 0x10 | 0x20 | 0x40 | 0x80;
            return 0;
        }

        public static int GBMSAPI_NET_GetSupportedScanAreas(out uint Areas)
        {
            Areas = 0x1 | 0x2 | 0x4 | 0x8 | 0x10;
            return 0;
        }

        public static int GBMSAPI_NET_GetImageSize2(uint ObjType, uint ScanArea, bool Flag, out uint MaxSizeX, out uint MaxSizeY)
        {
            StandInDevice.FrameSize(ObjType, out MaxSizeX, out MaxSizeY);
            return MaxSizeX == 0 ? GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OBJECT_TYPE_NOT_SUPPORTED : 0;
        }

        public static int GBMSAPI_NET_GetImageSize3(uint ObjType, uint ScanOptions, uint ScanArea, out uint SizeX, out uint SizeY,
                                                    out uint PreviewSizeX, out uint PreviewSizeY)
        {
            StandInDevice.FrameSize(ObjType, out SizeX, out SizeY);
            PreviewSizeX = SizeX / 2;
            PreviewSizeY = SizeY / 2;
            return SizeX == 0 ? GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OBJECT_TYPE_NOT_SUPPORTED : 0;
        }

        public static int GBMSAPI_NET_GetMaxImageSize(out uint SizeX, out uint SizeY)
        {
            StandInDevice.FrameSize(0x40, out SizeX, out SizeY);
            return 0;
        }

        /// <summary>Bit 0x4: lower-palm completeness is measured.</summary>
        public static int GBMSAPI_NET_GetAvailableImageInfo(uint ObjType, out uint Available)
        {
            Available = ObjType == 0x20 ? 0x4u : 0u;
            return 0;
        }
    }

    public static class GBMSAPI_NET_AuxiliaryRoutines
    {
        /// <summary>
        /// The code is always 0 here and the call always succeeds, whereas the library reports the
        /// error code of the last USB failure.
        /// </summary>
        public static int GBMSAPI_NET_GetUSBErrorCode(out uint Code)
        {
            Code = 0;
            return 0;
        }
    }

    public static class GBMSAPI_NET_ImageProcessingUtilities
    {
        /// <summary>Halves both sides, each output pixel the mean of a 2x2 block.</summary>
        public static int GBMSAPI_NET_ConvertImageFrom1000to500DPI(byte[] Src, out byte[] Dst, uint SizeX, uint SizeY)
        {
            int w = (int)SizeX / 2, h = (int)SizeY / 2;
            Dst = new byte[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = 2 * y * (int)SizeX + 2 * x;
                    Dst[y * w + x] = (byte)((Src[i] + Src[i + 1] + Src[i + SizeX] + Src[i + SizeX + 1]) / 4);
                }
            return 0;
        }
    }

    public static class GBMSAPI_NET_ScanSettingsRoutines
    {
        public static int GBMSAPI_NET_SetImageRotation(int Rotation) { return 0; }
        public static int GBMSAPI_NET_SetLowerHalfPalmCompletenessThreshold(byte Threshold) { return 0; }
        public static int GBMSAPI_NET_EnableLEDColorSettingDuringAcquisition(bool Enable) { return 0; }
        public static int GBMSAPI_NET_ROLL_EnableRollStripeAcquisition(uint ScanArea, bool ShowFeedback) { return 0; }
        public static int GBMSAPI_NET_EnableDrySkinImgEnhance(bool Enable) { return 0; }
    }

    public static class GBMSAPI_NET_ScanningRoutines
    {
        public static int GBMSAPI_NET_StartAcquisition2(uint ObjID, uint ScanOptions, uint ScanArea, GBMSAPI_NET_AcquisitionEventsManagerCallback Callback,
                                                        IntPtr UserParam, uint FeedbackMask, byte ContrastLimit, byte CompletenessLimit)
        {
            Scan running = StandInDevice.Current;
            if (running != null && running.Running)
                return GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_ACQ_ALREADY_STARTED;
            uint type = GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ObjID);
            uint x, y;
            StandInDevice.FrameSize(type, out x, out y);
            if (x == 0 || Callback == null)
                return GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_WRONG_PARAMETERS;
            Scan scan = new Scan
            {
                ObjType = type, ScanOptions = ScanOptions, ScanArea = ScanArea, Callback = Callback, UserParam = UserParam,
                ContrastLimit = ContrastLimit, CompletenessLimit = CompletenessLimit,
                FullX = (int)x, FullY = (int)y, PreviewX = (int)x / 2, PreviewY = (int)y / 2, ClipX = x, ClipY = y, Running = true
            };
            scan.Load();
            StandInDevice.Current = scan;
            new Thread(scan.Run) { IsBackground = true, Name = "Scanner stand-in" }.Start();
            return 0;
        }

        /// <summary>Asks the device thread to end the scan; it does not wait for it.</summary>
        public static int GBMSAPI_NET_StopAcquisition()
        {
            Scan scan = StandInDevice.Current;
            if (scan != null) scan.Stop = true;
            return 0;
        }

        /// <summary>Ends a roll preview; 31 when there is none, which the caller takes as a full stop.</summary>
        public static int GBMSAPI_NET_ROLL_StopPreview()
        {
            Scan scan = StandInDevice.Current;
            if (scan == null || !scan.Running || !scan.Rolled || !scan.InPreview) return 31;
            scan.StopPreview = true;
            return 0;
        }
    }

    public static class GBMSAPI_NET_ScannerStartedRoutines
    {
        public static int GBMSAPI_NET_SetClippingRegionSize(uint SizeX, uint SizeY)
        {
            Scan scan = StandInDevice.Current;
            scan.ClipX = Math.Min(SizeX, (uint)scan.FullX);
            scan.ClipY = Math.Min(SizeY, (uint)scan.FullY);
            return 0;
        }
    }

    public static class GBMSAPI_NET_ValidFrameAcquiredRoutines
    {
        public static int GBMSAPI_NET_GetFingerprintContrast(out byte Contrast)
        {
            Contrast = StandInDevice.Current.Stats.Contrast;
            return 0;
        }

        /// <summary>Share of the platen half that the palm covers, in percent.</summary>
        public static int GBMSAPI_NET_GetLowerHalfPalmCompleteness(out byte Completeness)
        {
            Scan s = StandInDevice.Current;
            long area = s.Stats.Empty ? 0 : (long)(s.Stats.Right - s.Stats.Left + 1) * (s.Stats.Bottom - s.Stats.Top + 1);
            Completeness = (byte)Math.Min(100, area * 200 / ((long)s.FullX * s.FullY));
            return 0;
        }

        /// <summary>The clipping window, centred on the object and kept inside the frame.</summary>
        public static int GBMSAPI_NET_GetClippingRegionPosition(out int X, out int Y, out uint SizeX, out uint SizeY)
        {
            Scan s = StandInDevice.Current;
            int cx = s.Stats.Empty ? s.FullX / 2 : (s.Stats.Left + s.Stats.Right) / 2;
            int cy = s.Stats.Empty ? s.FullY / 2 : (s.Stats.Top + s.Stats.Bottom) / 2;
            SizeX = s.ClipX;
            SizeY = s.ClipY;
            X = Math.Max(0, Math.Min(s.FullX - (int)SizeX, cx - (int)SizeX / 2));
            Y = Math.Max(0, Math.Min(s.FullY - (int)SizeY, cy - (int)SizeY / 2));
            return 0;
        }

        public static int GBMSAPI_NET_ROLL_GetCurrentStripeCoord(out int StartX, out int CurrentX)
        {
            Scan s = StandInDevice.Current;
            StartX = s.Stats.Empty ? 0 : s.Stats.Left;
            CurrentX = Math.Max(StartX, s.StripeX);
            return 0;
        }

        public static int GBMSAPI_NET_SetAutoCaptureBlocking(bool Block)
        {
            StandInDevice.Current.Blocked = Block;
            return 0;
        }

        /// <summary>1 while the contrast has not reached the limit yet, 2 once it has.</summary>
        public static int GBMSAPI_NET_GetAutoCapturePhase(out int Phase)
        {
            Scan s = StandInDevice.Current;
            Phase = s.Stats.Contrast > 0 && s.Stats.Contrast >= s.ContrastLimit ? 2 : 1;
            return 0;
        }

        public static int GBMSAPI_NET_VUI_LED_BlinkDuringAcquisition(int Signal)
        {
            return StandInDevice.Log("LED_BlinkDuringAcquisition " + Signal);
        }
    }

    public static class GBMSAPI_NET_EndAcquisitionRoutines
    {
        /// <summary>Stretches the frame's gray levels to the full range, in place.</summary>
        public static int GBMSAPI_NET_ImageFinalization(byte[] Frame)
        {
            if (Frame == null) return GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_WRONG_PARAMETERS;
            byte min = 255, max = 0;
            foreach (byte b in Frame) { if (b < min) min = b; if (b > max) max = b; }
            if (max > min)
                for (int i = 0; i < Frame.Length; i++) Frame[i] = (byte)((Frame[i] - min) * 255 / (max - min));
            return 0;
        }

        /// <summary>
        /// The roll's composite. Artefacts are the object's columns whose mean jumps against the
        /// column before; the marker frame flags their dark pixels with 0x20.
        /// </summary>
        public static int GBMSAPI_NET_ROLL_GetCompositeImageInfo2(out uint ArtefactSize, out byte[] MarkerFrame, out byte[] CompositeImage,
            out uint ActualRolledMarginSide, out byte CompositeContrast, out uint CompositeHistogram, out uint RotatedErrors, out uint RotatedWarnings)
        {
            Scan s = StandInDevice.Current;
            CompositeImage = s.Composite ?? s.Full;
            MarkerFrame = new byte[s.FullX * s.FullY];
            ArtefactSize = 0;
            ImageStats st = Imaging.Analyze(CompositeImage, s.FullX, s.FullY);
            CompositeContrast = st.Contrast;
            ActualRolledMarginSide = CompositeHistogram = RotatedErrors = RotatedWarnings = 0;
            if (st.Empty) return 0;
            double previous = -1;
            for (int x = st.Left; x <= st.Right; x++)
            {
                long sum = 0;
                for (int y = st.Top; y <= st.Bottom; y++) sum += CompositeImage[y * s.FullX + x];
                double mean = (double)sum / (st.Bottom - st.Top + 1);
                if (previous >= 0 && Math.Abs(mean - previous) > 80)
                {
                    ArtefactSize++;
                    for (int y = st.Top; y <= st.Bottom; y++)
                        if (CompositeImage[y * s.FullX + x] < Imaging.DarkLevel) MarkerFrame[y * s.FullX + x] = 0x20;
                }
                previous = mean;
            }
            return 0;
        }
    }

    /// <summary>Pedal, LCD, LEDs and sound. Without them, calls are only logged.</summary>
    public static class GBMSAPI_NET_ExternalDevicesControlRoutines
    {
        public static int GBMSAPI_NET_CheckPedalState(out bool Pressed)
        {
            Pressed = StandInDevice.PedalPressed;
            return 0;
        }

        public static int GBMSAPI_NET_VUI_LCD_GetPressedButton(out byte Code)
        {
            Code = StandInDevice.PressedButton;
            StandInDevice.PressedButton = 0;
            return 0;
        }

        /// <summary>0x1 intermediate limits, 0x2 language.</summary>
        public static int GBMSAPI_NET_VUI_LCD_GetLcdFeatures(out uint Features)
        {
            Features = 0x1 | 0x2;
            return 0;
        }

        public static int GBMSAPI_NET_SetFingerIndicatorVUIState(uint FingerMask, int State, bool Flag) { return StandInDevice.Log("SetFingerIndicatorVUIState " + FingerMask + " " + State); }
        public static int GBMSAPI_NET_Sound(int Sound, int Repeat, int Duration) { return StandInDevice.Log("Sound " + Sound + " " + Repeat + " " + Duration); }
        public static int GBMSAPI_NET_VUI_LCD_SetLanguage(string Language) { return StandInDevice.Log("LCD_SetLanguage " + Language); }
        public static int GBMSAPI_NET_VUI_LCD_SetLogoScreen() { return StandInDevice.Log("LCD_SetLogoScreen"); }
        public static int GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(byte Message, byte Param) { return StandInDevice.Log("LCD_SetPreloadedMessageOnStopScreen " + Message + " " + Param); }
        public static int GBMSAPI_NET_VUI_LCD_EnableOKButtonOnStopScreen() { return StandInDevice.Log("LCD_EnableOKButtonOnStopScreen"); }
        public static int GBMSAPI_NET_VUI_LCD_SetContrastIntermediateLimit(byte Limit) { return StandInDevice.Log("LCD_SetContrastIntermediateLimit " + Limit); }
        public static int GBMSAPI_NET_VUI_LCD_SetCompletenessIntermediateLimit(byte Limit) { return StandInDevice.Log("LCD_SetCompletenessIntermediateLimit " + Limit); }
        public static int GBMSAPI_NET_VUI_LCD_SetContrastLimitOnStopScreen(byte Limit) { return StandInDevice.Log("LCD_SetContrastLimitOnStopScreen " + Limit); }
        public static int GBMSAPI_NET_VUI_LCD_SetContrastIntermediateLimitOnStopScreen(byte Limit) { return StandInDevice.Log("LCD_SetContrastIntermediateLimitOnStopScreen " + Limit); }
        public static int GBMSAPI_NET_VUI_LCD_SetContrastValueOnStopScreen(byte Value) { return StandInDevice.Log("LCD_SetContrastValueOnStopScreen " + Value); }
        public static int GBMSAPI_NET_VUI_LCD_SetCompletenessLimitOnStopScreen(byte Limit) { return StandInDevice.Log("LCD_SetCompletenessLimitOnStopScreen " + Limit); }
        public static int GBMSAPI_NET_VUI_LCD_SetCompletenessIntermediateLimitOnStopScreen(byte Limit) { return StandInDevice.Log("LCD_SetCompletenessIntermediateLimitOnStopScreen " + Limit); }
        public static int GBMSAPI_NET_VUI_LCD_SetCompletenessValueOnStopScreen(byte Value) { return StandInDevice.Log("LCD_SetCompletenessValueOnStopScreen " + Value); }
        public static int GBMSAPI_NET_VUI_LCD_SetQualityLimitOnStopScreen(byte Limit, byte Mode) { return StandInDevice.Log("LCD_SetQualityLimitOnStopScreen " + Limit + " " + Mode); }
        public static int GBMSAPI_NET_VUI_LCD_SetQualityIntermediateLimitOnStopScreen(byte Limit) { return StandInDevice.Log("LCD_SetQualityIntermediateLimitOnStopScreen " + Limit); }
        public static int GBMSAPI_NET_VUI_LCD_SetQualityOnStopScreen(byte Quality) { return StandInDevice.Log("LCD_SetQualityOnStopScreen " + Quality); }
        public static int GBMSAPI_NET_VUI_LCD_SetArtefactLimitOnStopScreen(int Limit, byte Mode) { return StandInDevice.Log("LCD_SetArtefactLimitOnStopScreen " + Limit + " " + Mode); }
        public static int GBMSAPI_NET_VUI_LCD_SetArtefactIntermediateLimitOnStopScreen(int Limit) { return StandInDevice.Log("LCD_SetArtefactIntermediateLimitOnStopScreen " + Limit); }
        public static int GBMSAPI_NET_VUI_LCD_SetArtefactOnStopScreen(int Value) { return StandInDevice.Log("LCD_SetArtefactOnStopScreen " + Value); }
        public static int GBMSAPI_NET_VUI_LCD_SetSegmentationOnStopScreen(byte S1, byte S2, byte S3, byte S4) { return StandInDevice.Log("LCD_SetSegmentationOnStopScreen " + S1 + " " + S2 + " " + S3 + " " + S4); }
        public static int GBMSAPI_NET_VUI_LCD_SetWetDryFingerDiagnosticIconOnStopScreen(byte Icon) { return StandInDevice.Log("LCD_SetWetDryFingerDiagnosticIconOnStopScreen " + Icon); }
    }
}
