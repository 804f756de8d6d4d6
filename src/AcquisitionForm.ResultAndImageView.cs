/*
 * Judges a finished capture and drives the image view and the buttons that follow a scan.
 * CheckResult folds device diagnostics, quality scores, segmentation flags, box checks and
 * sequence checks into one pass or fail. That result sets the message, the finger LEDs, the LCD
 * stop screen and which button gets focus. AdjustProportion sizes the image panel and sets
 * ViewScaleFactor, and the resize handler then rebuilds each visible overlay's ViewRect from its
 * RealRect. The mouse handlers share mMouseDown, CurrRect, CurrSegmIndex and StartPoint: MouseMove
 * picks a box while no button is down and edits it while dragging, and MouseUp runs CheckResult
 * again. The Paint handler draws the current bitmap with the clipping, stripe, segment and marker
 * overlays on top.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using GBMSAPI_NET;
using GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions;
using GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines;
using LFS_NET_WRAPPER;
using System.Drawing.Imaging;
using GBFINIMG_NET_WRAPPER;
using AN2K_NET_WRAPPER;
using GBNFIQ_NET_WRAPPER;
using BOZORTH_NET_WRAPPER;

namespace MELVENIX
{
    partial class AcquisitionForm : Form
    {
        /// <summary>
        /// Returns true only if every check below passes. A failing check clears RetVal but does
        /// not stop the later checks, so the LEDs and LCD still show every finding. The one early
        /// exit is a failed segmentation on a slap or upper palm. In both final outcomes it enables
        /// btnAccept, shows a message and enables the LCD OK button.
        /// </summary>
        private bool CheckResult()
        {
            bool RetVal = true;
            // Clearing the message first means the empty-text test near the end shows the generic
            // message only when no check below has posted its own.
            DisplayMessage("", false);
            // A nonzero diagnostic from scanning or post-processing fails the result, but the
            // object-specific checks still run so their indicators get updated.
            if (LastDiagnostic != 0)
            {
                RetVal = false;
            }
            if (PostProcessDiag != 0)
            {
                RetVal = false;
            }
            // Stays null unless the object is a single finger. It is read again at the rolled
            // sequence check, which only runs for single fingers, so there it holds the minutiae
            // from the NFIQ call below.
            List<LFS_NET_WRAPPER.NW_LFS_MINUTIA> MinutiaArray = null;
            if (BRATETIA.IsSingleFinger(ScannedObject.ScannedObjectID))
            {
                // Scores the whole raw frame at full image size. The same call also returns the
                // minutiae that feed the sequence check.
                ScannedObject.NFIQQuality = GetNFIQQuality(FramePtr, (int)ImageSizeX, (int)ImageSizeY, out MinutiaArray);
                // Only flat single fingers are stored as sequence-check items here. Rolled single
                // fingers are compared against those items further down through CheckSequence.
                if ((BRATETIA.IsRolled(ScannedObject.ScannedObjectID) == false) && (BRATETIA.IsJoint(ScannedObject.ScannedObjectID) == false))
                {
                    MSGUIRef.AddSequenceCheckItem(BRATETIA.ScannedObjectIDToAN2KFingerID(ScannedObject.ScannedObjectID), ScannedObject.ScannedObjectID, MinutiaArray);
                }
            }
            // Slaps and upper palms are judged per segment, and only with the Segmentation option.
            // Without it, this branch checks nothing beyond the diagnostics above.
            if ((BRATETIA.IsSlap(ScannedObject.ScannedObjectID)) || (BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID)))
            {
                if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                {
                    if (SegmentationResult)
                    {
                        // One slot per SegmData position, so slot i always describes SegmData[i].
                        // Every slot starts at 2, so a segment that is not found and has no
                        // unavailability reason counts as failed.
                        byte[] SegmResult = { 2, 2, 2, 2 };
                        uint FailedFingers = 0;
                        uint PassedFingers = 0;
                        for (int i = 0; i < SegmData.Count; i++)
                        {

                            // Interdigital and phalanges segments are left out of the per-finger
                            // results and LED masks. Upper palms check those two segments on their
                            // own further down.
                            if ((SegmData[i].FingerID != HandPart.LeftInterdigital) && (SegmData[i].FingerID != HandPart.RightInterdigital) && (SegmData[i].FingerID != HandPart.LeftFingerPhalanges) && (SegmData[i].FingerID != HandPart.RightFingerPhalanges))
                            {
                                // A found segment starts as passed. Any one of the four checks
                                // below turns it to failed and fails the whole result. Example:
                                // good IAFIS quality but inclination detected gives SegmResult[i]
                                // = 2, RetVal false, and the finger's bit goes into FailedFingers.
                                if (SegmData[i].Found == true)
                                {
                                    SegmResult[i] = 1;
                                    if (EvalSegmentIAFISQuality(i) == false)
                                    {
                                        RetVal = false;
                                        SegmResult[i] = 2;
                                    }
                                    if (SegmData[i].InvalidPatternDetected == true)
                                    {
                                        RetVal = false;
                                        SegmResult[i] = 2;
                                    }
                                    if (SegmData[i].IncompletePatternDetected == true)
                                    {
                                        RetVal = false;
                                        SegmResult[i] = 2;
                                    }
                                    if (SegmData[i].InclinationDetected == true)
                                    {
                                        RetVal = false;
                                        SegmResult[i] = 2;
                                    }
                                }
                                else
                                {
                                    // A missing segment with a recorded reason (anything other
                                    // than -1) is marked unavailable. Without a reason it keeps
                                    // the initial 2 and is treated as failed.
                                    if (SegmData[i].UnavailabilityReason != -1)
                                    {
                                        SegmResult[i] = 3;
                                    }
                                }
                                if (SegmResult[i] == 1)
                                {
                                    // A slot still at 1 after all checks adds this finger's bit to
                                    // PassedFingers, which is sent with state 1. A slot at 2 adds
                                    // its bit to FailedFingers, which is sent with state 2. A
                                    // slot at 3 adds no bit at all.
                                    PassedFingers = PassedFingers | GetIndicatorMask(BRATETIA.AN2KFingerIDToScannedObjectID(SegmData[i].FingerID));
                                }
                                else if (SegmResult[i] == 2)
                                {
                                    FailedFingers = FailedFingers | GetIndicatorMask(BRATETIA.AN2KFingerIDToScannedObjectID(SegmData[i].FingerID));
                                }
                            }
                        }
                        // Passed fingers turn green and failed fingers orange in two calls.
                        // Fingers marked unavailable are in neither mask, so these calls do not
                        // touch them.
                        if (LedPresent == true)
                        {
                            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(PassedFingers, BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_GREEN_ON, false);
                            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(FailedFingers, BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_ORANGE_ON, false);
                        }
                        if (LCDPresent == true)
                        {
                            // For object types 4 and 64 all four slots go to the LCD in order. Any
                            // other type sends slots 0 and 1 in the middle two places, with zeros
                            // in the outer two.
                            if ((GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) == 4) || (GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) == 64))
                            {                             
                                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetSegmentationOnStopScreen(SegmResult[0], SegmResult[1], SegmResult[2], SegmResult[3]);
                            }
                            else
                            {
                                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetSegmentationOnStopScreen(0, SegmResult[0], SegmResult[1], 0);
                            }
                        }
                        // The box position and overlap checks run after the LEDs and LCD have been
                        // set. They can fail the overall result but do not change any per-finger
                        // indicator.
                        if (CheckSegmentBoundingBoxPositions() == false)
                        {
                            RetVal = false;
                        }
                        if (CheckSegmentBoundingBoxOverlap() == false)
                        {
                            RetVal = false;
                        }
                        // SequenceCheckResult is only read here; this method does not compute it.
                        // A failure posts its own message, so the generic failure text is not
                        // shown later.
                        if ((BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.SequenceCheck)) && (SequenceCheckResult == false))
                        {
                            DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Sequence_Check_Score"), true);
                            if (LCDPresent == true)
                            {
                                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen((byte)LCD_MESSAGE_NAMES.GBMSAPI_NET_LCD_MSG_SEQUENCE_CHECK_NOT_PASSED, 0);
                            }
                            RetVal = false;
                        }
                        if (BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
                        {
                            string UpperPalmFingerID;
                            // ScannedObjectID 26 picks the left interdigital and phalanges and any
                            // other upper palm picks the right ones. These are the same IDs that are
                            // skipped in the per-finger loop above.
                            if (ScannedObject.ScannedObjectID == 26)
                            {
                                UpperPalmFingerID = HandPart.LeftInterdigital;
                            }
                            else
                            {
                                UpperPalmFingerID = HandPart.RightInterdigital;
                            }
                            // Both upper-palm segments go through the same IAFIS quality check as
                            // fingers. The index comes straight from IndexOfFingerSegm with no
                            // check of its own.
                            int i = IndexOfFingerSegm(UpperPalmFingerID);
                            if (EvalSegmentIAFISQuality(i) == false)
                            {
                                RetVal = false;
                            }
                            if (ScannedObject.ScannedObjectID == 26)
                            {
                                UpperPalmFingerID = HandPart.LeftFingerPhalanges;
                            }
                            else
                            {
                                UpperPalmFingerID = HandPart.RightFingerPhalanges;
                            }
                            i = IndexOfFingerSegm(UpperPalmFingerID);
                            if (EvalSegmentIAFISQuality(i) == false)
                            {
                                RetVal = false;
                            }
                        }
                    }
                    else
                    {
                        // When segmentation fails, the method shows the failure, adds the manual
                        // segmentation hint and blanks the LCD segment display. It then returns at
                        // once, skipping the final block, so btnAccept and the LCD OK button are
                        // not enabled on this path.
                        DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Segmentation_Failed"), true);
                        AddMessageToList(MSGUIRef.GetLocalizedString("Msg_Manual_Segm_Info"), "Info.bmp");
                        if (LCDPresent == true)
                        {
                            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(29, 0);
                            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetSegmentationOnStopScreen(0, 0, 0, 0);
                        }
                        btnRepeat.Focus();
                        return false;
                    }
                }
            }
            else
            {
                // Palms and rolled thenar or hypothenar areas get the whole-image quality check
                // only with the PalmPrintQualityCalculation option. Single fingers always get
                // it.
                if ((BRATETIA.IsSingleFinger(ScannedObject.ScannedObjectID)) || (((BRATETIA.IsPalm(ScannedObject.ScannedObjectID) || (BRATETIA.IsRolledThenar(ScannedObject.ScannedObjectID) || (BRATETIA.IsRolledHypothenar(ScannedObject.ScannedObjectID)))) && (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.PalmPrintQualityCalculation)))))
                {
                    // Whole-image IAFIS quality check for objects that have no segments.
                    if (EvalIAFISQuality() == false)
                    {
                        RetVal = false;
                    }
                }
                // Every rolled object also has its artefact size checked, whatever its kind.
                if ((BRATETIA.IsRolled(ScannedObject.ScannedObjectID)) && (EvalRolledArtefactsSize() == false))
                {
                    RetVal = false;
                }
                // Rolled single fingers, except rolled tips, are compared with the flat captures
                // already stored. MinutiaArray here holds the minutiae computed at the top of this
                // method.
                if ((BRATETIA.IsRolled(ScannedObject.ScannedObjectID)) && (BRATETIA.IsSingleFinger(ScannedObject.ScannedObjectID)) && (BRATETIA.IsRolledTip(ScannedObject.ScannedObjectID) == false))
                {
                    if ((BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.SequenceCheck)) && (CheckSequence(BRATETIA.ScannedObjectIDToAN2KFingerID(ScannedObject.ScannedObjectID), MinutiaArray) == false))
                    {
                        DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Sequence_Check_Score"), true);
                        if (LCDPresent == true)
                        {
                            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen((byte)LCD_MESSAGE_NAMES.GBMSAPI_NET_LCD_MSG_SEQUENCE_CHECK_NOT_PASSED, 0);
                        }
                        RetVal = false;
                    }
                }
                if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID))
                {
                    // Lower palms use the sequence result computed elsewhere, the same way slaps
                    // and upper palms do.
                    if ((BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.SequenceCheck)) && (SequenceCheckResult == false))
                    {
                        DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Sequence_Check_Score"), true);
                        if (LCDPresent == true)
                        {
                            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen((byte)LCD_MESSAGE_NAMES.GBMSAPI_NET_LCD_MSG_SEQUENCE_CHECK_NOT_PASSED, 0);
                        }
                        RetVal = false;
                    }
                }
                // Lower palms check the single segment chosen by ID: 28 gives LeftInterdigital and any other
                // lower palm gives RightInterdigital.
                if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID))
                {
                    string LowerPalmFingerID;
                    if (ScannedObject.ScannedObjectID == 28)
                    {
                        LowerPalmFingerID = HandPart.LeftInterdigital;
                    }
                    else
                    {
                        LowerPalmFingerID = HandPart.RightInterdigital;
                    }
                    int i = IndexOfFingerSegm(LowerPalmFingerID);
                    if (EvalSegmentIAFISQuality(i) == false)
                    {
                        RetVal = false;
                    }
                }
                // If image processing failed, the result fails outright and the pattern flags are
                // not consulted. If it worked, the three pattern flags below decide.
                if (ProcessImageResult == true)
                {
                    // For lower palms the completeness value is only shown on the LCD and never
                    // fails the result. Every other object fails when an incomplete pattern is
                    // detected.
                    if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID))
                    {
                        if ((PalmCompletenessSupported == true) && LCDPresent)
                        {
                            // Threshold2 is sent as the completeness limit. Threshold1 is sent as
                            // the intermediate limit only when the LCD supports it. The measured
                            // PalmCompleteness is sent last.
                            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetCompletenessLimitOnStopScreen((byte)MSGUIRef.CfgData.LowerPalmCompletenessThreshold2);
                            if (LCDMidLimitSupported == true)
                            {
                                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetCompletenessIntermediateLimitOnStopScreen((byte)MSGUIRef.CfgData.LowerPalmCompletenessThreshold1);
                            }
                            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetCompletenessValueOnStopScreen(PalmCompleteness);
                        }
                    }
                    else
                    {
                        if (IncompletePatternDetected == true)
                        {
                            RetVal = false;
                        }
                    }

                    if (InvalidPatternDetected == true)
                    {
                        RetVal = false;
                    }
                    if (InclinationDetected == true)
                    {
                        RetVal = false;
                    }
                }
                else
                {
                    RetVal = false;
                }
                // Non-segmented objects light one indicator mask for the whole object. Because
                // RetVal also includes the diagnostic checks at the top, a nonzero LastDiagnostic
                // alone turns it orange.
                if (LedPresent == true)
                {
                    int ledState;
                    if (RetVal == true)
                    {
                        ledState = BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_GREEN_ON;
                    }
                    else
                    {
                        ledState = BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_ORANGE_ON;
                    }
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(GetIndicatorMask(ScannedObject.ScannedObjectID), ledState, false);
                }
            }
            // On success, Accept is enabled and focused, and the LCD shows its success message and
            // enables its OK button.
            if (RetVal == true)
            {
                btnAccept.Enabled = true;
                btnAccept.Focus();
                DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Success"), false);
                if (LCDPresent == true)
                {
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(19, 0);
                }
                if (LCDPresent == true)
                {
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_EnableOKButtonOnStopScreen();
                }
            }
            else
            {
                // A failed capture can still be accepted, because btnAccept is enabled here too.
                // Focus goes to Repeat, so pressing Enter rescans instead.
                btnAccept.Enabled = true;
                btnRepeat.Focus();
                // The generic failure message, and its LCD counterpart, appear only when no
                // earlier check posted a specific message.
                if (lblMessage.Text == "")
                {
                    DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Check_Result"), false);
                    if (LCDPresent == true)
                    {
                        GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(68, 0);
                    }
                }
                if (LCDPresent == true)
                {
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_EnableOKButtonOnStopScreen();
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Fits the image into panImageSpace, minus a 2-pixel margin, keeping the aspect ratio and
        /// rounding half up. Example: a 1600x1000 image in an 802x402 space gives max 800x400 and
        /// ratio 1.6. The width-first height is 500, which exceeds 400, so the height becomes 400
        /// and the width 640. ViewScaleFactor is then 2.5 and Left is 401 - 320 - 1 = 80.
        /// </summary>
        private void AdjustProportion()
        {
            int ViewWidth, ViewHeight;
            int MaxWidth = panImageSpace.Width - 2;
            int MaxHeight = panImageSpace.Height - 2;
            double AspectRatio = (double)ImageSizeX / ImageSizeY;
            // Wide images start from the full width and narrow or square ones from the full
            // height. Each falls back to the other side only if the first fit overflows.
            if (AspectRatio > 1)
            {
                ViewWidth = MaxWidth;
                ViewHeight = Convert.ToInt32(Math.Floor(ViewWidth / AspectRatio + 0.5));
                if (ViewHeight > MaxHeight)
                {
                    ViewHeight = MaxHeight;
                    ViewWidth = Convert.ToInt32(Math.Floor(ViewHeight * AspectRatio + 0.5));
                }
            }
            else
            {
                ViewHeight = MaxHeight;
                ViewWidth = Convert.ToInt32(Math.Floor(ViewHeight * AspectRatio + 0.5));
                if (ViewWidth > MaxWidth)
                {
                    ViewWidth = MaxWidth;
                    ViewHeight = Convert.ToInt32(Math.Floor(ViewWidth / AspectRatio + 0.5));
                }
            }
            panImage.Width = ViewWidth;
            panImage.Height = ViewHeight;
            // Real image pixels per view pixel, taken from the width only. After rounding, the
            // height ratio can differ slightly.
            ViewScaleFactor = (double)ImageSizeX / ViewWidth;
            panImage.Left = (panImageSpace.Width / 2) - (panImage.Width / 2) - 1;
            panImage.Top = (panImageSpace.Height / 2) - (panImage.Height / 2) - 1;
        }

        /// <summary>
        /// Real rectangles are in image coordinates and do not change on resize. Only their view
        /// rectangles are rebuilt, and only for overlays that are visible, after the new scale is
        /// known.
        /// </summary>
        private void panImageSpace_Resize(object sender, EventArgs e)
        {
            AdjustProportion();
            if (ClippingRect.Visible == true)
            {
                RealToViewRect(ClippingRect.RealRect, ref ClippingRect.ViewRect);
            }
            if (StripeRect.Visible == true)
            {
                RealToViewRect(StripeRect.RealRect, ref StripeRect.ViewRect);
            }
            for (int i = 0; i < SegmData.Count; i++)
            {
                if (SegmData[i].BoundingBox.Visible == true)
                {
                    RealToViewRect(SegmData[i].BoundingBox.RealRect, ref SegmData[i].BoundingBox.ViewRect);
                }
            }
            pboxImage.Refresh();
        }

        /// <summary>
        /// If StopAcquisition fails, the error is recorded, ScanResult is set to failure and LED
        /// colour control is left as it was. On success, LED colour setting during acquisition is
        /// turned off when LEDs are present.
        /// </summary>
        private void StopScanning()
        {
            int res;
            res = GBMSAPI_NET_ScanningRoutines.GBMSAPI_NET_StopAcquisition();
            if (res != 0)
            {
                MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_StopAcquisition", res), res);
                ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                return;
            }
            if (LedPresent == true)
            {
                GBMSAPI_NET_ScanSettingsRoutines.GBMSAPI_NET_EnableLEDColorSettingDuringAcquisition(false);
            }
        }

        /// <summary>
        /// The button is disabled at once. Only the preview-only path below turns it back on, and
        /// every other path leaves it disabled.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            btnStop.Enabled = false;
            // With RollPreviewManualStop set, Stop during a rolled preview only ends the preview.
            // On success the button comes back and scanning goes on. Return code 31 falls through
            // to a full stop, and any other code is reported as an error.
            if ((BRATETIA.IsRolled(ScannedObject.ScannedObjectID)) && (PreviewPhase == true) && (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RollPreviewManualStop)))
            {
                int res;
                res = GBMSAPI_NET_ScanningRoutines.GBMSAPI_NET_ROLL_StopPreview();
                if (res == 0)
                {
                    btnStop.Enabled = true;
                    return;
                }
                if (res != 31)
                {
                    MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_ROLL_StopPreview", res), res);
                    ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                    return;
                }
            }
            StopScanning();
        }

        /// <summary>
        /// Order matters here: missing-segment reasons are asked for first and can cancel. Boxes
        /// are then cut, and only after that does the clipping crop replace bmpImage. ScanResult is
        /// set to success only at the very end.
        /// </summary>
        private void btnAccept_Click(object sender, EventArgs e)
        {
            btnAccept.Enabled = false;
            if ((BRATETIA.IsSlap(ScannedObject.ScannedObjectID)) || (BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID)))
            {
                // When the session option requires it and some segments are missing, the operator
                // must give reasons. Cancelling enables btnAccept again and leaves the image unsaved.
                if ((BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation)) && (BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.AskUnavailabilityReason)) && (AreSegmentsAllFound() == false) && (AskUnavailabilityReason() == false))
                {
                    btnAccept.Enabled = true;
                    return;
                }
            }
            // Joints have their boxes cut here too, even though the unavailability reasons above
            // are asked only for slaps and upper palms.
            if ((BRATETIA.IsSlap(ScannedObject.ScannedObjectID)) || (BRATETIA.IsJoint(ScannedObject.ScannedObjectID)) || (BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID)))
            {
                if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                {
                    CutBoundingBoxPositions();
                }
            }
            if (ClippingRect.Visible == true)
            {
                // The clone keeps the 8-bit indexed format. The previous bitmap is disposed.
                Bitmap bmpFullImage = bmpImage;
                bmpImage = bmpImage.Clone(ClippingRect.RealRect, PixelFormat.Format8bppIndexed);
                bmpFullImage.Dispose();
            }
            if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Sound))
            {
                DSBeep(800, 300);
            }
            DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Saving_Image"), false);
            if (LCDPresent == true)
            {
                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(70, 0);
            }
            // Reached only after any crop has replaced bmpImage, so the success result refers to
            // the final bitmap.
            ScanResult = BRATETIA.ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Disables Repeat and shows the repeating message. DoEvents lets that message paint before
        /// the rescan starts. The handler then beeps if sound is on, forces a garbage collection
        /// and calls StartScanning.
        /// </summary>
        private void btnRepeat_Click(object sender, EventArgs e)
        {
            btnRepeat.Enabled = false;
            DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Repeating"), false);
            Application.DoEvents();
            if (LCDPresent == true)
            {
                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(69, 0);
            }
            if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Sound))
            {
                DSBeep(650, 200);
            }
            GC.Collect();
            StartScanning();
        }

        /// <summary>
        /// Ignored while acquiring. A right click opens the edit menu for the finger box under the
        /// pointer, or else the find-segment menu for segmented objects. A left click starts a
        /// drag.
        /// </summary>
        private void pboxImage_MouseDown(object sender, MouseEventArgs e)
        {
            if (Acquiring == true)
            {
                return;
            }
            Control SenderControl = (Control)sender;
            if (e.Button == MouseButtons.Right)
            {
                // Boxes are tested in SegmData order, so where boxes overlap the first match gets
                // the menu. CurrSegmIndex records which segment the menu acts on.
                for (int i = 0; i < SegmData.Count; i++)
                {
                    if ((SegmData[i].FingerID != HandPart.LeftInterdigital) && (SegmData[i].FingerID != HandPart.RightInterdigital) && (SegmData[i].FingerID != HandPart.LeftFingerPhalanges) && (SegmData[i].FingerID != HandPart.RightFingerPhalanges) && (SegmData[i].BoundingBox.Visible == true) && (CheckMousePosition(SenderControl, e.X, e.Y, SegmData[i].BoundingBox.ViewRect, 0)))
                    {
                        CurrSegmIndex = i;
                        popEditSegmMenu.Show(SenderControl, e.Location);
                        return;
                    }
                }
                if ((BRATETIA.IsSlap(ScannedObject.ScannedObjectID)) || (BRATETIA.IsJoint(ScannedObject.ScannedObjectID)) || (BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID)))
                {
                    if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                    {
                        // The click point is saved because the menu that BuildSegmMenu builds is
                        // shown there and its handlers may need it later.
                        SegmMenuPoint = e.Location;
                        BuildSegmMenu();
                        popFindSegmMenu.Show(SenderControl, SegmMenuPoint);
                        return;
                    }
                }
            }
            if (e.Button == MouseButtons.Left)
            {
                mMouseDown = true;
                // StartPoint is kept in screen coordinates. Clipping the cursor to the picture box
                // keeps the drag inside it until MouseUp clears the clip.
                StartPoint = SenderControl.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                Cursor.Clip = SenderControl.RectangleToScreen(SenderControl.ClientRectangle);
            }
        }

        /// <summary>
        /// While no button is down, this picks which rectangle a later drag will edit. While
        /// dragging, it reshapes that rectangle in view coordinates and copies the result back to
        /// image coordinates.
        /// </summary>
        private void pboxImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (Acquiring == true)
            {
                return;
            }
            Control SenderControl = (Control)sender;
            if (mMouseDown == false)
            {
                SizeOptions Options = 0;
                // Cleared on every move, so hovering over no box leaves CurrRect null and a later
                // MouseUp will not re-run the checks.
                CurrRect = null;
                for (int i = 0; i < SegmData.Count; i++)
                {
                    if ((SegmData[i].FingerID != HandPart.LeftInterdigital) && (SegmData[i].FingerID != HandPart.RightInterdigital) && (SegmData[i].FingerID != HandPart.LeftFingerPhalanges) && (SegmData[i].FingerID != HandPart.RightFingerPhalanges))
                    {
                        // Finger boxes can be resized and moved, while the clipping rectangle
                        // further down can only be moved. Finger boxes are tested first and win
                        // over the clipping rectangle.
                        Options = SizeOptions.AllowResize | SizeOptions.AllowMove;
                        if ((SegmData[i].BoundingBox.Visible == true) && (CheckMousePosition(SenderControl, e.X, e.Y, SegmData[i].BoundingBox.ViewRect, Options)))
                        {
                            CurrRect = SegmData[i].BoundingBox;
                            return;
                        }
                    }
                }
                if (ClippingRect.Visible == true)
                {
                    Options = SizeOptions.AllowMove;
                    if (CheckMousePosition(SenderControl, e.X, e.Y, ClippingRect.ViewRect, Options))
                    {
                        CurrRect = ClippingRect;
                        return;
                    }
                }
            }
            else
            {
                // Nothing is edited unless a size operation is active for the current drag.
                if (mSizeOperation == SizeOperations.None)
                {
                    return;
                }
                DoSizeOperation(SenderControl, e.X, e.Y, ref CurrRect.ViewRect);
                Rectangle RealRect = new Rectangle();
                ViewToRealRect(CurrRect.ViewRect, ref RealRect);
                // The clipping rectangle only moves, so only X and Y are copied back and its real
                // width and height stay as they were.
                if (CurrRect == ClippingRect)
                {
                    CurrRect.RealRect.X = RealRect.X;
                    CurrRect.RealRect.Y = RealRect.Y;
                    // Clearing bit 0 rounds each coordinate down to an even value. Example: X =
                    // 101 becomes 100 and X = 100 stays 100.
                    CurrRect.RealRect.X &= ~1;
                    CurrRect.RealRect.Y &= ~1;
                    return;
                }
                // Finger boxes take over all four converted values, so a resize changes their real
                // size too.
                CurrRect.RealRect.X = RealRect.X;
                CurrRect.RealRect.Y = RealRect.Y;
                CurrRect.RealRect.Width = RealRect.Width;
                CurrRect.RealRect.Height = RealRect.Height;
            }
        }

        private void pboxImage_MouseUp(object sender, MouseEventArgs e)
        {
            // The drag flag and cursor clip are cleared on every release, even if no drag was
            // started.
            mMouseDown = false;
            Cursor.Clip = Rectangle.Empty;
            // CurrRect is non-null when the pointer was over a box at the last move without a
            // button down. That is enough to trigger the re-check, even if nothing moved.
            if (CurrRect != null)
            {
                // Releasing a box re-runs CheckResult so that the position and overlap checks
                // reflect the edit. Only segmented objects do this, and only with the Segmentation option.
                if ((BRATETIA.IsSlap(ScannedObject.ScannedObjectID)) || (BRATETIA.IsJoint(ScannedObject.ScannedObjectID)) || (BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID)))
                {
                    if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                    {
                        CheckResult();
                    }
                }
            }
        }

        /// <summary>
        /// Stretches the current bitmap over the whole client area, then draws the overlays in this
        /// order: clipping, stripe, found segments and the rolled marker frame. Any exception
        /// records an error, marks the scan as failed and sets Acquiring to false.
        /// </summary>
        private void pboxImage_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                g.CompositingQuality = CompositingQuality.HighSpeed;
                g.SmoothingMode = SmoothingMode.HighSpeed;
                // Nearest-neighbour scaling keeps fingerprint pixels sharp when the image is
                // stretched and keeps repaints cheap.
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                if (FramePtr != null)
                {
                    // FullResImage chooses between the full bitmap and the preview bitmap. Both
                    // are only drawn when FramePtr is set.
                    if (FullResImage == true)
                    {
                        g.DrawImage(bmpImage, pboxImage.ClientRectangle);
                    }
                    else
                    {
                        g.DrawImage(bmpPreviewImage, pboxImage.ClientRectangle);
                    }
                }
                else
                {
                    // Without a frame the area is cleared and the method returns before drawing
                    // any overlay.
                    g.Clear(SystemColors.Control);
                    return;
                }
                if (ClippingRect.Visible == true)
                {
                    Pen ClipPen = new Pen(Color.Blue, 2);
                    g.DrawRectangle(ClipPen, ClippingRect.ViewRect);
                    ClipPen.Dispose();
                }
                if (StripeRect.Visible == true)
                {
                    Pen StripePen = new Pen(Color.Black, 1);
                    g.DrawRectangle(StripePen, StripeRect.ViewRect);
                    StripePen.Dispose();
                }
                Pen SegmPen = new Pen(Color.Fuchsia, 2);
                SegmPen.DashStyle = DashStyle.Dash;
                for (int i = 0; i < SegmData.Count; i++)
                {
                    // Segment boxes are drawn when Found is set, whatever their
                    // BoundingBox.Visible flag says.
                    if (SegmData[i].Found == true)
                    {
                        g.DrawRectangle(SegmPen, SegmData[i].BoundingBox.ViewRect);
                        DrawShadowedText(g, SegmData[i].FingerText, SegmData[i].BoundingBox.ViewRect);
                        // The configured algorithm chooses which stored score is drawn. A score of
                        // 0 is not drawn at all.
                        if (MSGUIRef.CfgData.QualityAlgorithm == BRATETIA.QualityAlgorithms.NFIQAlgorithm)
                        {
                            if (SegmData[i].NFIQQuality != 0)
                            {
                                DrawSegmentQuality(g, SegmData[i].NFIQQuality, SegmData[i].QualityColor, SegmData[i].BoundingBox.ViewRect);
                            }
                        }
                        else
                        {
                            if (SegmData[i].GBQuality != 0)
                            {
                                DrawSegmentQuality(g, SegmData[i].GBQuality, SegmData[i].QualityColor, SegmData[i].BoundingBox.ViewRect);
                            }
                        }
                        // A pattern problem takes the only icon slot, so the inclination icon
                        // appears only when neither pattern flag is set.
                        if ((SegmData[i].InvalidPatternDetected == true) || (SegmData[i].IncompletePatternDetected == true))
                        {
                            DrawSegmentDiagnostic(g, imgLstSegmentIcons.Images["Pattern.ico"], SegmData[i].BoundingBox.ViewRect);
                        }
                        else if (SegmData[i].InclinationDetected == true)
                        {
                            DrawSegmentDiagnostic(g, imgLstSegmentIcons.Images["Inclination.ico"], SegmData[i].BoundingBox.ViewRect);
                        }
                    }
                }
                SegmPen.Dispose();
                // The marker frame is drawn for rolled objects unless NoArtefactsDisplay is
                // set.
                if ((BRATETIA.IsRolled(ScannedObject.ScannedObjectID)) && (MarkerFrame != null) && (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.NoArtefactsDisplay) == false))
                {
                    DrawMarkerFrame(g);
                }
            }
            catch (Exception ex)
            {
                MSGUIRef.SetError(ex.Message + " in pboxImage_Paint", 0);
                ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                Acquiring = false;
            }
        }
    }
}
