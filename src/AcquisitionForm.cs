/*
 * Runs one finger or palm scan from a Windows Forms window on top of the GBMSAPI_NET device
 * library. The constructor reads which optional peripherals are attached and, at 1000 dpi, sizes a
 * rotation buffer. Acquire then sets up the segments, scan area, ScanOptions, image buffers and
 * legends for the current ScannedObject, and StartScanning clears the per-scan state and starts
 * the library acquisition. The library calls AcquisitionEventsManagerCallback, which moves each
 * event onto the UI thread so OnAcquisitionEvent can send it to the handler for its event code.
 * ScanResult, FramePtr, ScanOptions, ScanArea and the detection flags are fields shared by these
 * steps, and MSGUIRef supplies configuration, localized strings and error reporting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using GBMSAPI_NET;
using GBMSAPI_NET.GBMSAPI_NET_Defines;
using GBFINIMG_NET_WRAPPER;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

namespace MELVENIX
{
    internal partial class AcquisitionForm : Form
    {

        /// <summary>
        /// Dereferenced without a null check from the constructor onward. It provides the session
        /// and acquisition option masks, the CfgData thresholds, the device capability flags, and
        /// the SetError and GetMSAPIErrorMessage reporting used on every library failure.
        /// </summary>
        public BRATETIA MSGUIRef = null;
        /// <summary>
        /// Starts as scan-ongoing OK. It becomes Ret_Failure when any checked library call fails in
        /// the constructor, Acquire, StartScanning or the LED colour setup, and Ret_SkipImage when
        /// a slap has no available fingers.
        /// </summary>
        public int ScanResult = BRATETIA.GBMS_GUI_SCAN_ONGOING_OK;

        public bool Acquiring = false;

        public string PersonID;
        public bool SingleAcquisition = false;
        public bool ForceClose = false;

        // Main image
        public Bitmap bmpImage;
        /// <summary>
        /// Must be assigned before Acquire, which reads ScannedObjectID and the contrast and
        /// quality thresholds with no null check. ResetScannedObject clears its result fields at
        /// every scan start.
        /// </summary>
        public BRATETIA.ScannedObject ScannedObject = null;
        /// <summary>
        /// Holds the buffer from the most recent library event and is overwritten on every event,
        /// even with null. StartScanning also clears it so that no frame from a previous attempt
        /// survives a restart.
        /// </summary>
        public byte[] FramePtr = null;

        /// <summary>
        /// Set to 800 in the constructor as a placeholder until Acquire replaces both sizes with
        /// the values from GetImageSize3 for the chosen object, options and area.
        /// </summary>
        private uint ImageSizeX;
        private uint ImageSizeY;

        // Preview image
        private uint PreviewImageSizeX;
        private uint PreviewImageSizeY;

        // Scanning control
        private uint ScanOptions;
        /// <summary>
        /// Allocated in Acquire at the preview size with a gray palette, and disposed in
        /// AcquireEnd.
        /// </summary>
        private Bitmap bmpPreviewImage;
        private byte[] MarkerFrame = null;
        private byte Contrast = 0;
        private byte PalmCompleteness = 0;
        /// <summary>
        /// Ratio of full to preview width, computed in double so fractions are kept. For example,
        /// 1600 and 400 give 4.0, and 1600 and 480 give about 3.33.
        /// </summary>
        private double PreviewScale = 0.0;
        private double ViewScaleFactor;
        private bool FullResImage;
        private int FrameCounter = 0;
        private bool PreviewPhase = false;
        private bool ToDoFinalization;

        /// <summary>
        /// Returned by SetScanArea in Acquire. The same value is then passed to GetImageSize3, to
        /// the roll stripe enabling and to StartAcquisition2, so all three see one area.
        /// </summary>
        private uint ScanArea;
        AcquisitionForm.ClipRect CurrRect = null;
        int CurrSegmIndex = 0;

        ClipRect ClippingRect = new ClipRect();
        ClipRect StripeRect = new ClipRect();

        private bool mMouseDown = false;
        private SizeOperations mSizeOperation = SizeOperations.None;
        private Point StartPoint = new Point();

        List<SegmentData> SegmData = new List<SegmentData>();
        Point SegmMenuPoint = new Point();

        private bool LCDPresent = false;
        private bool LedPresent = false;
        private bool SoundPresent = false;
        private bool PedalPresent = false;

        private bool PalmCompletenessSupported = false;
        private bool LCDMidLimitSupported = false;

        private bool IncompletePatternDetected = false;
        private bool InvalidPatternDetected = false;
        private bool InclinationDetected = false;

        /// <summary>
        /// Both diagnostic pairs are zeroed at every StartScanning, so comparisons of current
        /// against previous values restart with each attempt.
        /// </summary>
        private uint LastDiagnostic;
        private uint PrevDiagnostic;

        private bool SegmentationResult = false;
        private bool ProcessImageResult = false;
        private uint PostProcessDiag;
        private uint PrevPostProcessDiag;
        private Stopwatch LiveSegmStartTime;

        PedalInformation PedalInfo = new PedalInformation();

        private bool SequenceCheckResult = true;

        NW_GBFINIMG_ProcessImage Segmentator = new NW_GBFINIMG_ProcessImage();

        /// <summary>
        /// If GetOptionalExternalEquipment fails, the constructor returns early with ScanResult at
        /// Ret_Failure and every peripheral flag still false. The same happens when the 1000 dpi
        /// rotation buffer cannot be set, even though the equipment mask was already read.
        /// </summary>
        public AcquisitionForm(BRATETIA MSGUIRef)
        {
            this.MSGUIRef = MSGUIRef;
            // The delegate is built before anything else because AcquisitionEventsManagerCallback
            // invokes it for every library event once StartAcquisition2 is called.
            AcqEventDelegate = new AcquisitionEvent(OnAcquisitionEvent);

            InitializeComponent();

            SetGUIStrings();

            // Placeholder sizes only. Acquire overwrites them before any buffer is created.
            ImageSizeX = 800u;
            ImageSizeY = 800u;

            // Checking peripherals presence
            uint Mask;
            int ErrorCode;

            // Mask is a bit set of attached equipment, decoded below into the pedal, LCD, LED and
            // sound flags.
            ErrorCode = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetOptionalExternalEquipment(out Mask);
            if (ErrorCode != 0)
            {
                MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_GetOptionalExternalEquipment", ErrorCode), ErrorCode);
                ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                return;
            }

            // The rotation buffer is needed only at 1000 dpi. Its size is the largest possible
            // image area times the library rotation factor.
            if (MSGUIRef.Resolution1000Dpi)
            {
                uint SizeX, SizeY;
                ErrorCode = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetMaxImageSize(out SizeX, out SizeY);
                // For example, a 1600 by 1500 maximum gives 2,400,000 pixels, which are multiplied
                // by NW_GBFINIMG_ROTATION_BUFFER_FACTOR and then cast to uint.
                uint BufferSize = (uint)(SizeX * SizeY * NW_GBFINIMG_ROTATION_FACTOR.NW_GBFINIMG_ROTATION_BUFFER_FACTOR);
                ErrorCode = Segmentator.NW_GBFINIMG_SetRotationBuffer1000DPI(BufferSize);
                if (ErrorCode != NW_GBFINIMG_ErrorCodes.NW_GBFINIMG_NO_ERROR)
                {
                    MSGUIRef.SetError("NW_GBFINIMG_SetRotationBuffer1000DPI", ErrorCode);
                    ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                    return;
                }
            }

            // Each CheckMask test reads one bit of the equipment mask: 1 for the pedal, 8 for the
            // LCD, 4 for the LEDs and 2 for sound. Flags whose bit is clear stay false.
            if (BRATETIA.CheckMask(Mask, 1u))
            {
                PedalPresent = true;
            }
            if (BRATETIA.CheckMask(Mask, 8u))
            {
                LCDPresent = true;
                uint LcdFeatures;
                // Only reached when an LCD is present. Bit 1 of the LCD features allows the
                // intermediate limits for contrast and completeness to be written later.
                GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_GetLcdFeatures(out LcdFeatures);
                if (BRATETIA.CheckMask(LcdFeatures, 1u))
                {
                    LCDMidLimitSupported = true;
                }
            }
            if (BRATETIA.CheckMask(Mask, 4u))
            {
                LedPresent = true;
            }
            if (BRATETIA.CheckMask(Mask, 2u))
            {
                SoundPresent = true;
            }   
        }


        // External beep
        [DllImportAttribute("DSBeep.dll", SetLastError = false)]
        private static extern bool DSBeep(
               System.Int32 Frequency,
               System.Int32 Duration);



        #region Form Handlers
        /// <summary>
        /// All action buttons start disabled. In single acquisition mode the break button's tooltip
        /// shows the cancel text instead.
        /// </summary>
        private void AcquisitionForm_Load(object sender, EventArgs e)
        {
            btnStop.Enabled = false;
            btnAccept.Enabled = false;
            btnRepeat.Enabled = false;
            btnSkip.Enabled = false;
            btnBreak.Enabled = false;
            btnBack.Enabled = false;

            if (SingleAcquisition)
            {
                toolTipButtons.SetToolTip(btnBreak, MSGUIRef.GetLocalizedString("btnCancel"));
            }

            pboxScannedObject.Image = imgLstHands.Images["Hands_empty.bmp"];

            lblPersonID.Text = PersonID;

            // The NoAdvancedView session option hides the advanced view check box.
            if(BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.NoAdvancedView))
            {
                chkAdvancedView.Visible = false;
            }
            else
            {
                chkAdvancedView.Visible = true;
            }

            // The dry finger check box can be used only when the device supports the enhancement.
            // Otherwise it is forced off so that SetScanningOptions never sees it checked.
            if (MSGUIRef.DryFingerImageEnhancementSupported)
            {
                // The initial dry finger setting comes from the DryFingerImageEnhancement session
                // option, and only when the device supports the enhancement.
                chkDryFingerImageEnhancement.Checked = BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.DryFingerImageEnhancement);
                chkDryFingerImageEnhancement.Enabled = true;
            }
            else
            {
                chkDryFingerImageEnhancement.Checked = false;
                chkDryFingerImageEnhancement.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// The setup order matters. The segments and scan area come first, then ScanOptions, then
        /// GetImageSize3 (which needs both), then the buffers and legends, and only then
        /// StartScanning. Any library failure sets Ret_Failure and returns before scanning starts.
        /// </summary>
        public void Acquire()
        {
            int ErrorCode;

            // Slaps, joints, upper palms and lower palms get a segment array, built before the
            // slap check below.
            if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsJoint(ScannedObject.ScannedObjectID) ||
               BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID) || BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID))
            {
                // Create the array of segment data
                SetSegments();
            }

            if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID))
            { 
                // A slap whose fingers are all unavailable is skipped with Ret_SkipImage before
                // any device setup or buffer allocation.
                if(CheckAllUnavailableFingers())
                {
                    ScanResult = BRATETIA.ReturnCodes.Ret_SkipImage;
                    return;
                }
            }
 
            ScanArea = MSGUIRef.SetScanArea(ScannedObject.ScannedObjectID);
            // Must run after ScanArea is set and before GetImageSize3, because the ScanOptions it
            // builds changes the reported image and preview sizes.
            SetScanningOptions(MSGUIRef.SupportedScanOptions);

            ErrorCode = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetImageSize3(GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID),
                                                                                                        ScanOptions, ScanArea, out ImageSizeX, out ImageSizeY, out PreviewImageSizeX,
                                                                                                        out PreviewImageSizeY);
            if (ErrorCode != 0)
            {
                MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_GetImageSize3", ErrorCode), ErrorCode);
                ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                return;
            }

            // Creating buffers for main image and preview image
            bmpImage = new Bitmap((int)ImageSizeX, (int)ImageSizeY, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            BRATETIA.SetGrayPalette(ref bmpImage);
            // Preview and main images use 8-bit indexed bitmaps with a gray palette, so each frame
            // byte maps directly to one gray level.
            PreviewScale = (double)ImageSizeX / PreviewImageSizeX;

            bmpPreviewImage = new Bitmap((int)PreviewImageSizeX, (int)PreviewImageSizeY, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            BRATETIA.SetGrayPalette(ref bmpPreviewImage);

            // Setting and showing thresholds on contrast progress bar
            thresholdProgressBarContrast.MaxValue = 255;
            thresholdProgressBarContrast.SetThresholds(ScannedObject.ContrastThreshold1, ScannedObject.ContrastThreshold2);
            // Setting and showing thresholds on IAFIS quality legend
            if (BRATETIA.IsSingleFinger(ScannedObject.ScannedObjectID) || BRATETIA.IsPalm(ScannedObject.ScannedObjectID) ||
                BRATETIA.IsRolledThenar(ScannedObject.ScannedObjectID) || BRATETIA.IsRolledHypothenar(ScannedObject.ScannedObjectID))
            {
                panIAFISQuality.Visible = true;
                // The third legend argument is 0 for the NFIQ algorithm and 1 for any other
                // quality algorithm.
                if (MSGUIRef.CfgData.QualityAlgorithm == BRATETIA.QualityAlgorithms.NFIQAlgorithm)
                {
                    thresholdsLegendQuality.SetThresholds(ScannedObject.QualityThreshold1, ScannedObject.QualityThreshold2, 0);
                }
                else
                {
                    thresholdsLegendQuality.SetThresholds(ScannedObject.QualityThreshold1, ScannedObject.QualityThreshold2, 1);
                }
            }
            else
            {
                panIAFISQuality.Visible = false;
            }

            // Setting and showing thresholds on artefacts legend
            if (BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
            {
                panArtefacts.Visible = true;
                thresholdsLegendArtefacts.SetThresholds(MSGUIRef.CfgData.ArtefactsThreshold1, MSGUIRef.CfgData.ArtefactsThreshold2,
                                                        0);
            }
            else
            {
                panArtefacts.Visible = false;
            }

            // PalmCompletenessSupported is refreshed only for lower palms. For other objects it
            // keeps its old value, which is harmless because the next test also requires a lower
            // palm.
            if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID))
            {
                uint AvailableImages;

                // Checking if current scan configuration
                // allows the palm completeness to be acquired
                GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetAvailableImageInfo(GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID),
                                                                            out AvailableImages);
                // Bit 4 of the available image info decides whether a completeness value can be
                // acquired with this configuration.
                if (BRATETIA.CheckMask(AvailableImages, 4u))
                {
                    PalmCompletenessSupported = true;
                }
                else
                {
                    PalmCompletenessSupported = false;
                }
            }
            // When shown, the completeness threshold 2 goes to the scanner and threshold 1 goes to
            // the LCD as its intermediate limit, but only if the LCD supports mid limits.
            if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID) && PalmCompletenessSupported)
            {
                panScanningCompleteness.Visible = true;
                thresholdProgressBarCompleteness.MaxValue = 100;
                thresholdProgressBarCompleteness.SetThresholds(MSGUIRef.CfgData.LowerPalmCompletenessThreshold1,
                                                              MSGUIRef.CfgData.LowerPalmCompletenessThreshold2);
                // The quality panel sits under the completeness panel when that panel is visible,
                // and takes its place at the same top when it is hidden.
                panIAFISQuality.Top = panScanningCompleteness.Bottom;
                // Setting and showing threshold on Lower Palm Completeness LCD
                GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ScanSettingsRoutines.GBMSAPI_NET_SetLowerHalfPalmCompletenessThreshold((byte)MSGUIRef.CfgData.LowerPalmCompletenessThreshold2);
                if (LCDPresent && LCDMidLimitSupported)
                {
                    GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetCompletenessIntermediateLimit((byte)MSGUIRef.CfgData.LowerPalmCompletenessThreshold1);
                }
            }
            else
            {
                // Hiding palm completeness legend
                panScanningCompleteness.Visible = false;
                // Moving labels and IQS legend.
                panIAFISQuality.Top = panScanningCompleteness.Top;
            }

            // Checking if 180° rotation is available
            if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID) && MSGUIRef.ImageRotationSupported)
            {
                // Rotation can be chosen only for lower palms on devices that support image
                // rotation. Everywhere else the box is also unchecked, so StartScanning skips the
                // rotation call.
                chkRotate180.Enabled = true;
            }
            else
            {
                chkRotate180.Checked = false;
                chkRotate180.Enabled = false;
            }

            // Checking if dry/wet mode is supported
            if (MSGUIRef.DryFingerImageEnhancementSupported && MSGUIRef.FingerContactEvalMode == BRATETIA.FingerContactEvaluationMode.DryWetWarning)
            {
                // Hiding contrast panel
                panDryWet.Visible = true;
                // In dry/wet warning mode the dry/wet panel replaces the contrast panel.
                // StartScanning uses the same condition to drop the upper contrast bound.
                panContrast.Visible = false;
            }
            else
            {
                // Hiding dry/wet panel
                panDryWet.Visible = false;
                panContrast.Visible = true;
            }


            // Reached only when every earlier step succeeded. StartScanning is also where each new
            // attempt resets its state.
            StartScanning();

        }

        /// <summary>
        /// Releases the preview bitmap, switches off LEDs when present, and stops ListenerTimer so
        /// no timer work runs after the scan.
        /// </summary>
        public void AcquireEnd()
        {
            if (bmpPreviewImage != null)
            {
                bmpPreviewImage.Dispose();
            }
            if (LedPresent)
            {
                TurnOffLeds();
            }
            ListenerTimer.Enabled = false;
        }

        /// <summary>
        /// Clears the acquired flag and the completeness, quality and artefact values, so a
        /// repeated scan does not report the previous attempt's results.
        /// </summary>
        private void ResetScannedObject()
        {
            ScannedObject.Acquired = false;
            ScannedObject.Completeness = 0;
            ScannedObject.GBQuality = 0;
            ScannedObject.NFIQQuality = 0;
            ScannedObject.RolledArtefactSize = 0u;
        }

        /// <summary>
        /// Each call wipes frame, diagnostic, segmentation and detection state, resets the UI,
        /// waits for any pedal release, applies LED, rotation and roll stripe settings, and finally
        /// starts the library acquisition. A failure in the LED or stripe setup sets Ret_Failure
        /// and returns without starting.
        /// </summary>
        private void StartScanning()
        {
            int ErrorCode;
            uint FeedBackMask = 0;

            ResetScannedObject();

            FullResImage = false;
            FrameCounter = 0;
            FramePtr = null;
            pboxImage.Refresh();

            Contrast = 0;

            LastDiagnostic = 0;
            PrevDiagnostic = 0;
            PostProcessDiag = 0;
            PrevPostProcessDiag = 0;
            
            SegmentationResult = false;
            ProcessImageResult = false;
            IncompletePatternDetected = false;
            InvalidPatternDetected = false;
            InclinationDetected = false;
            SequenceCheckResult = true;

            ClippingRect.Visible = false;
            ResetSegments();

            DisplayMessage("", false);

            lblCurrentNominalFrameRate.Text = "";
            lblCurrentNominalFrameRate.BackColor = SystemColors.ButtonFace;

            thresholdProgressBarContrast.SetValue(Contrast);

            lblIAFISQualityValue.Text = "";
            lblIAFISQualityValue.BackColor = SystemColors.ButtonFace;

            lstDiag.Items.Clear();
            lstDiag.BackColor = SystemColors.Window;
            btnHelpDiag.Enabled = false;

            listViewMessages.Items.Clear();

            panRotate180.Enabled = false;
            lblDryWet.Visible = false;

            StripeRect.Visible = false;

            btnAccept.Enabled = false;
            btnRepeat.Enabled = false;
            btnSkip.Enabled= false;
            btnBack.Enabled= false;
            btnBreak.Enabled= false;

            lblScannedObject.Text = "";
            pboxScannedObject.Image = imgLstHands.Images["Hands_empty.bmp"];

            // The rotation is set on every start, even when unchecked (value 0), so a rotation
            // chosen in an earlier attempt does not carry over.
            if (chkRotate180.Enabled)
            {
                if (chkRotate180.Checked)
                {
                    GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ScanSettingsRoutines.GBMSAPI_NET_SetImageRotation(3);
                }
                else
                {
                    GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ScanSettingsRoutines.GBMSAPI_NET_SetImageRotation(0);
                }
            }

            // Resetting artefacts value
            if (BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
            {
                lblArtefacsSize.Text = "";
                lblArtefacsSize.BackColor = SystemColors.ButtonFace;
                MarkerFrame = null;
            }

            // The completeness bar is zeroed only when it applies to this object.
            if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID) && PalmCompletenessSupported)
            {
                panScanningCompleteness.Visible = true;
                // Resetting Lower Palm Completeness bar
                thresholdProgressBarCompleteness.SetValue(0);
            }

            if (PedalPresent)
            {
                // Ignore the eventual last acquisition cycle of the Pedal before starting the next one
                StartListenPedal(PedalTestConditions.ReleasePedal);
                // The wait pumps UI messages with DoEvents and sleeps 1 ms per loop, so the window
                // stays responsive while PedalInfo.PedalPressed is polled. ListenerTimer is
                // stopped once the pedal is up.
                while (PedalInfo.PedalPressed)
                {
                    Application.DoEvents();
                    Thread.Sleep(1);
                }
                ListenerTimer.Enabled = false;
            }

            // LED colour setting during acquisition is switched on when blocking is configured, or
            // when Segmentation, LiveSegmentsEval and FullResPreview are all set, the same
            // combination that enables live segmentation on slaps.
            if (MSGUIRef.CfgData.BlockAutocaptureLedColorFeedback ||
               (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation) &&
                BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.LiveSegmentsEval) &&
                BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview)))
            {
                // The LED colour call is made only when LEDs exist. Its failure aborts the start
                // with Ret_Failure.
                if (LedPresent)
                {
                    ErrorCode = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ScanSettingsRoutines.GBMSAPI_NET_EnableLEDColorSettingDuringAcquisition(true);
                    if (ErrorCode != 0)
                    {
                        MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_EnableLEDColorSettingDuringAcquisition", ErrorCode), ErrorCode);
                        ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                        return;
                    }
                }
            }

            // A new stopwatch is created for each attempt but is not started here.
            LiveSegmStartTime = new Stopwatch();

            // Showing preview header
            DisplayMessage(MSGUIRef.GetLocalizedString("lblStartMessage"), false);

            ShowScanningOptions(MSGUIRef.SupportedScanOptions);

            // Defining the feedback mask
            FeedBackMask |= 4u;

            // Setting the threshold for both Contrast LCD (mid limit) and digital contrast bar
            if (LCDPresent && LCDMidLimitSupported)
            {
                GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetContrastIntermediateLimit((byte)ScannedObject.ContrastThreshold1);
            }
            // Enable Dry Wet mode if supported
            int ContrastThreshold2 = 0;
            if (MSGUIRef.DryFingerImageEnhancementSupported && MSGUIRef.FingerContactEvalMode == BRATETIA.FingerContactEvaluationMode.DryWetWarning)
            {
                // The upper bound of acquisition is not used.
                ContrastThreshold2 = 0;
            }
            else
            {
                // If Dry/Wet is not supported, ContrastThreshold2 is used as the upper bound for acquisition as usual.
                ContrastThreshold2 = ScannedObject.ContrastThreshold2;
            }

            // Enabling Roll Stripe Acquisition
            if(BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && MSGUIRef.RollStripeSupported && ScanArea != BRATETIA.ScanAreaValues.GBMS_SCAN_AREA_CORNER)
            {             
                // Called for every rolled scan on a stripe-capable device outside the corner area.
                // It passes the option bit as the enable flag, so a cleared option actively
                // disables stripe mode.
                ErrorCode = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ScanSettingsRoutines.GBMSAPI_NET_ROLL_EnableRollStripeAcquisition(ScanArea,
                                                                                                                       BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, 
                                                                                                                       BRATETIA.AcquisitionOption.EnableRollStripeAcquisition));
                if (ErrorCode != 0)
                {
                    MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_ROLL_EnableRollStripeAcquisition", ErrorCode), ErrorCode);
                    ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                    return;
                }
                if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.EnableRollStripeAcquisition))
                {
                    listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Roll_Stripe_Acquisition_Active"), "Info.bmp");
                }     
            }

            // Live Segmentation evaluation (only during autocapture on standard slaps)
            if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID) &&
                BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation) &&
                BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.LiveSegmentsEval) &&
                BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview))
            {
                listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Live_Segm_Eval_Active"), "Info.bmp");
            }

            // Removing the timeout message
            RemoveMessageFromList(MSGUIRef.GetLocalizedString("Msg_Live_Segm_Eval_Timeout"));
            
            // Lets the cleared controls and the new messages repaint before the library call takes
            // over.
            Application.DoEvents();

            // Starting the image acquisition
            ErrorCode = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ScanningRoutines.GBMSAPI_NET_StartAcquisition2(ScannedObject.ScannedObjectID, ScanOptions, ScanArea, AcquisitionEventsManagerCallback, IntPtr.Zero,
                                                                                               FeedBackMask, (byte)ContrastThreshold2, (byte)MSGUIRef.CfgData.LowerPalmCompletenessThreshold2);
            if (ErrorCode != 0)
            {
                MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_StartAcquisition2", ErrorCode), ErrorCode);
                ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
            }
        }

        // Acquisition process' events
        public delegate Int32 AcquisitionEvent(UInt32 EventCode, Int32 GetFrameErrorCode, UInt32 EventInfo, byte[] FramePtr, Int32 FrameSizeX, Int32 FrameSizeY, double CurrentFrameRate,
                                               double NominalFrameRate, uint GB_Diagnostic, IntPtr UserDefinedParameters);
        /// <summary>
        /// Created in the constructor. It points at OnAcquisitionEvent and is the target that the
        /// callback invokes.
        /// </summary>
        public AcquisitionForm.AcquisitionEvent AcqEventDelegate;

        /// <summary>
        /// The library calls this method, possibly from a thread that is not the UI thread.
        /// Control.Invoke runs OnAcquisitionEvent synchronously on the UI thread and returns its
        /// boxed result, which is cast back to int and passed to the library.
        /// </summary>
        public int AcquisitionEventsManagerCallback(UInt32 EventCode, Int32 GetFrameErrorCode, UInt32 EventInfo, byte[] FramePtr, Int32 FrameSizeX, Int32 FrameSizeY, double CurrentFrameRate,
                                                   double NominalFrameRate, uint GB_Diagnostic, IntPtr UserDefinedParameters)
        {
            return (int)Invoke(AcqEventDelegate, EventCode, GetFrameErrorCode, EventInfo, FramePtr, FrameSizeX,
                               FrameSizeY, CurrentFrameRate, NominalFrameRate, GB_Diagnostic, UserDefinedParameters);
        }

        /// <summary>
        /// Dispatches on EventCode. Codes 1, 4, 2, 8 and 16 go to their handlers, and any other
        /// code returns 0. The event's frame buffer is stored before dispatch, so every handler
        /// sees FramePtr as current.
        /// </summary>
        public int OnAcquisitionEvent(UInt32 EventCode, Int32 GetFrameErrorCode, UInt32 EventInfo, byte[] FramePtr, Int32 FrameSizeX, Int32 FrameSizeY, double CurrentFrameRate,
                                      double NominalFrameRate, uint GB_Diagnostic, IntPtr UserDefinedParameters)
        {
            this.FramePtr = FramePtr;
            int RetVal;

            switch (EventCode)
            {
                case 1: // scanner started
                    RetVal = OnScannerStarted();
                    break;
                case 4: // preview phase end
                    RetVal = OnPreviewPhaseEnd();
                    break;
                case 2: // frame acquired
                    RetVal = OnValidFrameAcquired(EventInfo, FramePtr, FrameSizeX, FrameSizeY, CurrentFrameRate, NominalFrameRate, GB_Diagnostic, false);
                    break;
                case 8: // acquisition end
                    bool CancelOperationByDevice = false;
                    bool CancelOperationByUser = false;

                    // In the end event info, bit 2 marks a cancel by the device and bit 8 a cancel
                    // by the user. Both can be set at once.
                    if (BRATETIA.CheckMask(EventInfo, 2u))
                    {
                        CancelOperationByDevice = true;
                    }

                    if (BRATETIA.CheckMask(EventInfo, 8u))
                    {
                        CancelOperationByUser = true;
                    }

                    // The final frame is processed only when the user did not cancel and the
                    // library delivered a buffer. A device cancel still processes the last frame.
                    if (CancelOperationByUser == false && FramePtr != null)
                    {
                        OnValidFrameAcquired(EventInfo, FramePtr, FrameSizeX, FrameSizeY, CurrentFrameRate, NominalFrameRate, GB_Diagnostic, true);
                    }
                    // The result of the final-frame call is not used, so the value returned to
                    // the library for event 8 is always the one from OnAcquisitionEnd.
                    RetVal = OnAcquisitionEnd(CancelOperationByDevice, CancelOperationByUser);
                    break;
                case 16: // acquisition error
                    RetVal = OnAcquisitionError(GetFrameErrorCode);
                    break;
                default:
                    RetVal = 0;
                    break;
            }

            return RetVal;
        }

        /// <summary>
        /// ScanOptions is rebuilt from zero on each call. Each flag needs both the session
        /// acquisition option and device support, except option 8 for roll preview type, which is
        /// added without a support check.
        /// </summary>
        private void SetScanningOptions(uint SupportedOptions)
        {
            ScanOptions = 0u;

            // Checking Image auto-acquisition mode
            if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview) && BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_NO_FULL_RES_PREVIEW))
            {
                ScanOptions |= BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_NO_FULL_RES_PREVIEW;
            }

            // Checking Sequence check mode (not for rolls)
            if (!BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Autocapture) && BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_AUTOCAPTURE))
            {
                // Autocapture is never set for rolled objects, even when configured and supported.
                ScanOptions |= BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_AUTOCAPTURE;
            }

            // Checking Movement speed feedback mode (only for rolls)
            if (BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
            {
                // For rolls, NoRollPreview (scanning acceleration) takes priority; otherwise
                // RollPreviewManualStop asks for roll side detection if supported, and only when it
                // is absent does RollPreviewType set scan option 8, without a support check.
                if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.NoRollPreview) && BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_PERFORM_SCANNING_ACCELERATION))
                {
                    ScanOptions |= BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_PERFORM_SCANNING_ACCELERATION;
                }
                else
                {
                    // For example, a rolled scan with NoRollPreview configured on a device without
                    // acceleration lands here. With RollPreviewManualStop set it gets roll side
                    // detection only if supported, and otherwise option 8 only if RollPreviewType
                    // is set.
                    if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RollPreviewManualStop))
                    {
                        if (BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_ROLL_SIDE_DETECTION_ENABLED))
                        {
                            ScanOptions |= BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_ROLL_SIDE_DETECTION_ENABLED;
                        }
                    }
                    else
                    {
                        if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RollPreviewType))
                        {
                            ScanOptions |= 8u;
                        }
                    }

                }
            }

            // Checking Display full quality image mode
            if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.HighSpeedPreview) && BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_FAST_EVAL))
            {
                ScanOptions |= BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_FAST_EVAL;
            }

            // Checking Dry/Wet finger mode
            if (MSGUIRef.DryFingerImageEnhancementSupported)
            {
                // If applying the dry finger setting fails, the method returns at once, so the
                // adaptive roll area options below are not added to ScanOptions.
                if (!SetDryFingerImageEnhancementOption(chkDryFingerImageEnhancement.Checked))
                { return; }
            }

            // Checking Enhanced IQS (only for rolls)
            if (BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.AdaptRollAreaPosition) && BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_ADAPT_ROLL_AREA_POSITION))
            {
                ScanOptions |= BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_ADAPT_ROLL_AREA_POSITION;
                // With the roll area adaptation, ToLeft also adds 256 and ToRight adds 512. Any
                // other direction adds neither.
                if (MSGUIRef.AdaptiveRollDir == BRATETIA.AdaptiveRollDirection.ToLeft)
                {
                    ScanOptions |= 256u;
                }
                else if (MSGUIRef.AdaptiveRollDir == BRATETIA.AdaptiveRollDirection.ToRight)
                {
                    ScanOptions |= 512u;
                }
            }
        }
    }
}
