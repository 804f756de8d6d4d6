/*
 * Post-processes a captured fingerprint or palm frame, matches it against an earlier capture of
 * the same finger, and handles segment availability and the segment-editing menu for the
 * acquisition form. ProcessImage chooses an image type and segmentation flags from the scanned
 * object and acquisition options, then runs the GBFINIMG processor. It replaces FramePtr with the
 * processed frame, copies segment geometry into SegmData and turns quality, completeness, validity
 * and inclination results into PostProcessDiag bits. CheckSequence scores minutiae against the
 * SequenceCheckData entry found by FindSequenceCheckSameFinger. AreSegmentsAllFound and
 * AskUnavailabilityReason work on the same SegmData entries. ClearOutsideBoundingBox is called
 * from a menu item and from ProcessImage's rolled-finger path.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using GBMSAPI_NET;
using GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions;
using GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines;
using GBMSAPI_NET.GBMSAPI_NET_Events;

using GBNFIQ_NET_WRAPPER;
using AN2K_NET_WRAPPER;
using GBFINIMG_NET_WRAPPER;
using LFS_NET_WRAPPER;
using BOZORTH_NET_WRAPPER;
using MELVENIX.Properties;



namespace MELVENIX
{
    /// <summary>
    /// Summary description for AcquisitionForm.
    /// </summary>
    partial class AcquisitionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns true when processing produced at least one segment and no exception was thrown.
        /// It returns false after showing an error dialog. Along the way it updates FramePtr,
        /// bmpImage, SegmData, ScannedObject's quality fields, the ...Detected flags and
        /// PostProcessDiag.
        /// </summary>
        private bool ProcessImage()
        {
            try
            {
                NW_GBFINIMG_OutputData OutputStruct;
                uint ImageType = 0;
                // PostProcessDiag is reset here, so bits from a previous call do not carry over.
                // The ...Detected fields are not reset in this method.
                PostProcessDiag = 0;
                // The first matching branch wins. Explicit object IDs are tested before the
                // type-based checks, and IDs 106 and 107 map to the same writer-palm types as 30
                // and 31. If no branch matches, ImageType stays 0.
                if (ScannedObject.ScannedObjectID == 29)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_HALF_PALM;
                }
                else if (ScannedObject.ScannedObjectID == 28)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_HALF_PALM;
                }
                else if (ScannedObject.ScannedObjectID == 30)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_WRITER_PALM;
                }
                else if (ScannedObject.ScannedObjectID == 31)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_WRITER_PALM;
                }
                else if (ScannedObject.ScannedObjectID == 34)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_ROLLED_THENAR;
                }
                else if (ScannedObject.ScannedObjectID == 85)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_ROLLED_THENAR;
                }
                else if (GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) ==
                         (uint)OBJ_TYPE.OBJECT_TYPE_ROLLED_JOINT_FINGER_FV1)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_ROLLED_JOINT_FINGER_FV1;
                }
                else if (GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) ==
                         (uint)OBJ_TYPE.OBJECT_TYPE_FLAT_JOINT_FINGER_FV2)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_FLAT_JOINT_FINGER_FV2;
                }
                else if (GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) ==
                         (uint)OBJ_TYPE.OBJECT_TYPE_FLAT_JOINT_FINGER_FV3)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_FLAT_JOINT_FINGER_FV3;
                }
                else if (GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) ==
                         (uint)OBJ_TYPE.OBJECT_TYPE_FLAT_JOINT_FINGER_FV4)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_FLAT_JOINT_FINGER_FV4;
                }
                else if (GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) ==
                         (uint)OBJ_TYPE.OBJECT_TYPE_ROLLED_TIP)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_ROLLED_TIP;
                }
                else if (ScannedObject.ScannedObjectID == 106)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_WRITER_PALM;
                }
                else if (ScannedObject.ScannedObjectID == 107)
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_WRITER_PALM;
                }
                else if (BRATETIA.IsSingleFinger(ScannedObject.ScannedObjectID))
                {
                    ImageType = NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_SINGLE_FINGER;

                }

                // Segmentation flags are OR-ed together, so every option that applies adds its own
                // bit.
                uint SegmentOptions = 0;

                // Both halo/latent options depend on RemoveHaloLatent. Older scanners get the
                // contrast/background refinement, and the others get halo-latent elimination.
                if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RemoveHaloLatent))
                {
                    if (BRATETIA.IsOldScanner(MSGUIRef.DeviceID))
                    {
                        SegmentOptions |= NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_REFINE_FINGERPRINT_CONTRAST_AND_CLEAN_BACKGROUND;
                    }
                    else
                    {
                        SegmentOptions |= NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_HALO_LATENT_ELIMINATION;
                    }

                    // Finger-segment deletion is nested under RemoveHaloLatent. It therefore
                    // applies only when that option is also set, and only to palms that are not
                    // upper palms.
                    if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DeletePalmFingerSegments) &&
                        BRATETIA.IsPalm(ScannedObject.ScannedObjectID) &&
                        !BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
                    {
                        SegmentOptions |= NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_PALM_PRINT_IMAGE_DELETE_FINGER_SEGMENTS;
                    }
                }

                if( MSGUIRef.Resolution1000Dpi)
                {
                    SegmentOptions |= NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_1000DPI_PRINT_IMAGE_PROCESSING;
                }

                if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.PalmPrintQualityCalculation))
                {
                    SegmentOptions |= NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_PALM_PRINT_IMAGE_QUALITY_CALCULATION;
                }

                if ( BRATETIA.IsThumbJoint(ScannedObject.ScannedObjectID))
                {
                    SegmentOptions |= NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_JOINT_FINGER_IS_THUMB;
                }

                // The frame size is passed twice, once as input size and once in the later pair of
                // arguments. The null argument is passed as given.
                NW_GBFINIMG_InputData InputStruct = new NW_GBFINIMG_InputData(
                    FramePtr,
                    ImageSizeX,
                    ImageSizeY,
                    ImageType,
                    null,
                    SegmentOptions,
                    ImageSizeX,
                    ImageSizeY);


                NW_GBFINIMG_ProcessImage TED = new NW_GBFINIMG_ProcessImage(InputStruct);
                // The wait cursor covers building the processor and reading OutputAfterProcess.
                // The cursor is restored before the result is checked.
                this.Cursor = Cursors.WaitCursor;
                OutputStruct = TED.OutputAfterProcess;
                this.Cursor = Cursors.Default;
                // A null or empty segment list counts as failure. Every later read of
                // Segment_List[0] depends on this early return.
                if (OutputStruct.Segment_List == null ||
                   OutputStruct.Segment_List.Count <= 0)
                {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show(MSGUIRef.GetLocalizedString("Msg_Image_Processing_Failed"),
                                    MSGUIRef.GetLocalizedString("Dlg_Caption_Error"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // From here on, FramePtr points to the processed output frame. The bitmap and
                // later edits, such as ClearOutsideBoundingBox, work on that frame.
                FramePtr = OutputStruct.OutputFrame;
                BRATETIA.CopyRawImageIntoBitmap(FramePtr, ref bmpImage);
                pboxImage.Refresh();

                // Wrapper diagnostics are merged only when the wrapper reports that some
                // diagnostic is present.
                if (!OutputStruct.Diag.NW_GBFINIMG_NET_WRAPPER_NO_DIAG)
                {
                                        if (OutputStruct.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_LEFT_RIGHT_HAND_MIX)
                    {
                        PostProcessDiag |= PostProcessDiagnostic.Diag_LeftRightMixup;
                    }
                    // The same ambiguous-slap result maps to different bits. A single finger gets
                    // Diag_SegmAmbiguousSlap, and any other object gets ACTDIAG_TOO_MANY_DIGITS.
                    if (OutputStruct.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP)
                    {
                        if (BRATETIA.IsSingleFinger(ScannedObject.ScannedObjectID))
                            PostProcessDiag |= PostProcessDiagnostic.Diag_SegmAmbiguousSlap;
                        else
                            PostProcessDiag |= ActJointAnalysisDiagnosticDefines.ACTDIAG_TOO_MANY_DIGITS;
                    }
                }

                // For a non-joint single finger with an ambiguous-slap result, SegmData is rebuilt
                // as exactly one entry from the first segment. That gives the user a visible
                // bounding box to act on.
                if (BRATETIA.IsSingleFinger(ScannedObject.ScannedObjectID) && !BRATETIA.IsJoint(ScannedObject.ScannedObjectID) &&
                    OutputStruct.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP)
                {
                    SegmData.Clear();
                    SegmentData s = new SegmentData();
                    s.FingerID = BRATETIA.ScannedObjectIDToAN2KFingerID(ScannedObject.ScannedObjectID);
                    SegmData.Add(s);                                                  
                    SegmData[0].Found = true;
                    SegmData[0].FingerCenterX = (int)OutputStruct.Segment_List[0].FingerCenterX;
                    SegmData[0].FingerCenterY = (int)OutputStruct.Segment_List[0].FingerCenterY;
                    SegmData[0].BoundingBox.RealRect.X = OutputStruct.Segment_List[0].SegBoundingBoxL;
                    SegmData[0].BoundingBox.RealRect.Y = OutputStruct.Segment_List[0].SegBoundingBoxT;
                    // The rectangle is stored as origin plus size. For example, L=100 and R=350
                    // give Width 250, and T=40 and B=400 give Height 360.
                    SegmData[0].BoundingBox.RealRect.Width = OutputStruct.Segment_List[0].SegBoundingBoxR - OutputStruct.Segment_List[0].SegBoundingBoxL;
                    SegmData[0].BoundingBox.RealRect.Height = OutputStruct.Segment_List[0].SegBoundingBoxB - OutputStruct.Segment_List[0].SegBoundingBoxT;
                    // ViewRect is derived from RealRect, so the box is drawn in picture-box
                    // coordinates.
                    RealToViewRect(SegmData[0].BoundingBox.RealRect, ref SegmData[0].BoundingBox.ViewRect);                                                                                    
                    SegmData[0].BoundingBox.Visible = true;
                    pboxImage.Refresh();


                    // With AutoClearOutsideRoll on a rolled finger, the clear happens at once and
                    // the ambiguous-slap bit is removed. Otherwise the user is told to use the
                    // bounding-box menu.
                    if (BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.AutoClearOutsideRoll))
                    {
                        ClearOutsideBoundingBox();
                        PostProcessDiag &= ~PostProcessDiagnostic.Diag_SegmAmbiguousSlap;
                    }
                    else   
                    {
                        AddMessageToList(MSGUIRef.GetLocalizedString("Msg_Bounding_Box_Menu"), "Info.bmp");
                    } 
                }

                // For joints with segmentation on, the existing first SegmData entry is
                // overwritten rather than rebuilt. JointSegmentation is called only after the box
                // has been filled in.
                if (BRATETIA.IsJoint(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                {
                    SegmData[0].Found = true;
                    SegmData[0].FingerCenterX = (int)OutputStruct.Segment_List[0].FingerCenterX;
                    SegmData[0].FingerCenterY = (int)OutputStruct.Segment_List[0].FingerCenterY;
                    SegmData[0].BoundingBox.RealRect.X = OutputStruct.Segment_List[0].SegBoundingBoxL;
                    SegmData[0].BoundingBox.RealRect.Y = OutputStruct.Segment_List[0].SegBoundingBoxT;
                    SegmData[0].BoundingBox.RealRect.Width = OutputStruct.Segment_List[0].SegBoundingBoxR - OutputStruct.Segment_List[0].SegBoundingBoxL;
                    SegmData[0].BoundingBox.RealRect.Height = OutputStruct.Segment_List[0].SegBoundingBoxB - OutputStruct.Segment_List[0].SegBoundingBoxT;
                    RealToViewRect(SegmData[0].BoundingBox.RealRect, ref SegmData[0].BoundingBox.ViewRect);                                                 
                    SegmData[0].BoundingBox.Visible = true;
                    JointSegmentation();
                }

                // set quality
                ScannedObject.GBQuality = OutputStruct.Segment_List[0].SegmQuality.quality;
        
                // For palm, thenar and hypothenar objects, quality is kept only when
                // PalmPrintQualityCalculation is on, and then an NFIQ value is derived from it.
                // Otherwise GBQuality is set to -1.
                if (BRATETIA.IsPalm(ScannedObject.ScannedObjectID) ||
                    BRATETIA.IsRolledThenar(ScannedObject.ScannedObjectID) ||
                    BRATETIA.IsRolledHypothenar(ScannedObject.ScannedObjectID))
                {
                   if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.PalmPrintQualityCalculation))
                        ScannedObject.NFIQQuality = GBQualityToNFIQ(ScannedObject.GBQuality);
                   else
                       ScannedObject.GBQuality = -1;
                }

                // Lower palms with completeness support compare the PalmCompleteness field against
                // LowerPalmCompletenessThreshold2. All other objects compare the first segment's
                // PatternCompletness against PatternCompletenessThreshold.
                if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID) && PalmCompletenessSupported)
                {
                    if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectIncompletePattern) &&
                        PalmCompleteness < MSGUIRef.CfgData.LowerPalmCompletenessThreshold2)
                    {
                        IncompletePatternDetected = true;
                        PostProcessDiag |= ActJointAnalysisDiagnosticDefines.ACTDIAG_PATTERN_TOO_SMALL;
                    }
                }
                else
                {
                    if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectIncompletePattern) &&
                        OutputStruct.Segment_List[0].PatternCompletness < MSGUIRef.CfgData.PatternCompletenessThreshold)
                    {
                        IncompletePatternDetected = true;
                        PostProcessDiag |= ActJointAnalysisDiagnosticDefines.ACTDIAG_PATTERN_TOO_SMALL;

                        // Joints with segmentation also mark the segment itself, so the flag is
                        // tracked per segment as well as for the whole object.
                        if (BRATETIA.IsJoint(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                            SegmData[0].IncompletePatternDetected = true;
                    }

                    // A rolled hypothenar never keeps an incomplete-pattern result. Both the flag
                    // and its diagnostic bit are cleared.
                    if (BRATETIA.IsRolledHypothenar(ScannedObject.ScannedObjectID) && IncompletePatternDetected)
                    {
                        IncompletePatternDetected = false;
                        PostProcessDiag &= ~ActJointAnalysisDiagnosticDefines.ACTDIAG_PATTERN_TOO_SMALL;
                    }
                }

                // The validity check runs for objects other than palm, thenar and hypothenar. It
                // runs for those three only when palm quality calculation is enabled.
                if ((!BRATETIA.IsPalm(ScannedObject.ScannedObjectID) &&
                    !BRATETIA.IsRolledThenar(ScannedObject.ScannedObjectID) &&
                    !BRATETIA.IsRolledHypothenar(ScannedObject.ScannedObjectID)) ||
                    BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.PalmPrintQualityCalculation))
                {
                    // A writer's palm is skipped when segmentation reported a left/right mix or an
                    // ambiguous slap. Other objects are checked regardless.
                    if (!BRATETIA.IsWritersPalm(ScannedObject.ScannedObjectID) ||
                          (!OutputStruct.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_LEFT_RIGHT_HAND_MIX &&
                        !OutputStruct.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP))
                    {
                        // Validity below PatternValidityThreshold marks the pattern invalid.
                        // Example: validity 30 against threshold 40 sets InvalidPatternDetected
                        // and ACTDIAG_NO_PATTERN.
                        if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectInvalidPattern) &&
                            OutputStruct.Segment_List[0].PatternValidity < MSGUIRef.CfgData.PatternValidityThreshold)
                        {
                            InvalidPatternDetected = true;
                            PostProcessDiag |= ActJointAnalysisDiagnosticDefines.ACTDIAG_NO_PATTERN;

                            if (BRATETIA.IsJoint(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                                SegmData[0].InvalidPatternDetected = true;
                        }
                    }
                }


                // Palms and rolled hypothenar use the palm inclination threshold. All other
                // objects, rolled thenar included, use the general threshold.
                int InclinationThreshold;
                if (BRATETIA.IsPalm(ScannedObject.ScannedObjectID) ||
                    BRATETIA.IsRolledHypothenar(ScannedObject.ScannedObjectID))
                {
                    InclinationThreshold = MSGUIRef.CfgData.PalmInclinationThreshold;
                }
                else
                {
                    InclinationThreshold = MSGUIRef.CfgData.InclinationThreshold;
                }

                // The inclination is compared by absolute value, so tilts in either direction
                // count. Example: -20 against a threshold of 15 gives 20 > 15, which sets
                // InclinationDetected and ACTDIAG_INCLINATED.
                if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectInclination) &&
                    Math.Abs(OutputStruct.Segment_List[0].Inclination) > InclinationThreshold)
                {
                    InclinationDetected = true;
                    PostProcessDiag |= ActJointAnalysisDiagnosticDefines.ACTDIAG_INCLINATED;

                    if (BRATETIA.IsJoint(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                        SegmData[0].InclinationDetected = true;
                }
                
                // A rolled thenar never keeps an inclination result. The flag and its diagnostic
                // bit are cleared after the check.
                if (BRATETIA.IsRolledThenar(ScannedObject.ScannedObjectID) && InclinationDetected)
                {
                    InclinationDetected = false;
                    PostProcessDiag &= ~ActJointAnalysisDiagnosticDefines.ACTDIAG_INCLINATED;
                }

                // Interdigital area detection runs only for lower palms with segmentation on. The
                // picture is then redrawn to show it.
                if (BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
                {
                    FindInterdigitalArea();
                    pboxImage.Refresh();
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception restores the cursor, shows its message tagged with the method
                // name, and falls through to return false.
                this.Cursor = Cursors.Default;
                MessageBox.Show(e.Message + " in ProcessImage",
                                MSGUIRef.GetLocalizedString("Dlg_Caption_Error"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Returns the first SequenceCheckData index with the same FingerID but a different
        /// ObjectID, or -1. Example: with entries {A,5} and {A,7} and current object 5, the result
        /// is 1. Entries for the current object itself are ignored.
        /// </summary>
        private int FindSequenceCheckSameFinger(string FingerID)
        {
            for (int i = 0; i < MSGUIRef.SequenceCheckData.Count; i++)
            {
                if (MSGUIRef.SequenceCheckData[i].FingerID == FingerID &&
                   MSGUIRef.SequenceCheckData[i].ObjectID != ScannedObject.ScannedObjectID)
                {
                    return i;
                }

            }

            return -1;
        }

        /// <summary>
        /// Returns true when no earlier capture of this finger exists, or when the Bozorth score
        /// reaches the threshold. It returns false on a low score or on an exception.
        /// </summary>
        private bool CheckSequence(string FingerID, List<NW_LFS_MINUTIA> Minutiae)
        {
            try
            {
                int ScannedObjectIndex = FindSequenceCheckSameFinger(FingerID);

                // With no earlier capture to compare against, the check passes. A warning is
                // listed, and it is also shown on the LCD when one is present.
                if (ScannedObjectIndex == -1)
                {
                     listViewMessages.Items.Add(
                        MSGUIRef.GetLocalizedString("Msg_Sequence_Check_Order"), 
                        "Warning.bmp");
                    if (LCDPresent == true)
                    {
                        GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(
                            (byte)LCD_MESSAGE_NAMES.GBMSAPI_NET_LCD_MSG_SEQUENCE_CHECK_NOT_PASSED, 0);
                    }
                   // Returning true here lets acquisition continue even though no comparison was
                   // made.
                   return true;
                }

                List<NW_LFS_MINUTIA> Minutiae2 = MSGUIRef.SequenceCheckData[ScannedObjectIndex].Minutiae;
                const int NIST_BOZORTH_THRESHOLD = 24;

                NW_BOZORTH_MatchScoreCalculator Match = new NW_BOZORTH_MatchScoreCalculator(Minutiae, Minutiae2);
                // The score is computed between the new minutiae and the stored minutiae of the
                // matching earlier capture.
                int Score = Match.NW_boz_direct_call(200);



                int Threshold;
                // The interdigital areas use the configured threshold instead of the fixed one.
                if (FingerID == HandPart.LeftInterdigital || FingerID == HandPart.RightInterdigital)
                {
                    Threshold = MSGUIRef.CfgData.UpperLowerPalmIdentityCheckThreshold;
                }
                else
                {
                    Threshold = NIST_BOZORTH_THRESHOLD;
                }

                // The comparison is strict. Example: with the fixed threshold of 24, a score of 24
                // passes and a score of 23 fails.
                if (Score < Threshold)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // Errors are reported and treated as a failed check.
                MessageBox.Show(e.Message + " in CheckSequence",
                                MSGUIRef.GetLocalizedString("Dlg_Caption_Error"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
        }

        /// <summary>
        /// Returns false only when a segment is missing, the session requires all enabled images
        /// and no unavailability reason is recorded (-1). The interdigital and phalanges areas are
        /// never required.
        /// </summary>
        private bool AreSegmentsAllFound()
        {
            // An empty SegmData yields true. Interdigital and phalanges entries are skipped with
            // the same four-way test used in AskUnavailabilityReason.
            for (int i = 0; i < SegmData.Count; i++)
            {
                if (SegmData[i].FingerID == HandPart.LeftInterdigital || SegmData[i].FingerID == HandPart.RightInterdigital ||
                    SegmData[i].FingerID == HandPart.LeftFingerPhalanges || SegmData[i].FingerID == HandPart.RightFingerPhalanges)
                    continue;

                if (!SegmData[i].Found && BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.AskUnavailabilityReason) &&
                    (SegmData[i].UnavailabilityReason == -1))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false if the user cancels, leaving all reasons unchanged. Slaps and upper palms
        /// get one dialog row per missing segment. Any other object gets a single row for the whole
        /// scanned object. Each row is prefilled with the amputated-or-bandaged code.
        /// </summary>
        private bool AskUnavailabilityReason()
        {
            UnavailabilityReasonForm Dlg = new UnavailabilityReasonForm(this);

            // Interdigital and phalanges areas are never offered for a reason.
            if ( BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID) )
            {
                for(int i=0; i<SegmData.Count; i++)
                {
                    if (SegmData[i].FingerID == HandPart.LeftInterdigital || SegmData[i].FingerID == HandPart.RightInterdigital ||
                        SegmData[i].FingerID == HandPart.LeftFingerPhalanges || SegmData[i].FingerID == HandPart.RightFingerPhalanges)
                        continue;
                    
                    if (!SegmData[i].Found)
                    {
                        BRATETIA.UnavailabilityReasonListItem Item =
                            new BRATETIA.UnavailabilityReasonListItem(SegmData[i].FingerText, (int)GBMSAPI_NET_UNAVAILABILITY_REASON_CODE.GBMSAPI_NET_UnavailabilityReasonCode_AmputatedOrBandaged);
                        Dlg.UnavailabilityReasonList.Add(Item);
                    }
                }
            }
            else
            {
                BRATETIA.UnavailabilityReasonListItem Item =
                            new BRATETIA.UnavailabilityReasonListItem(GetScannedObjectName(), (int)GBMSAPI_NET_UNAVAILABILITY_REASON_CODE.GBMSAPI_NET_UnavailabilityReasonCode_AmputatedOrBandaged);
                Dlg.UnavailabilityReasonList.Add(Item);
            }

            // On Cancel the dialog is disposed and no reason is written back.
            if (Dlg.ShowDialog() == DialogResult.Cancel)
            {
                Dlg.Dispose();
                return false;
            }

            // Reasons are read back by position. This loop must skip exactly the same entries as
            // the fill loop, so that row Index matches the Index-th missing segment. Example: if
            // segments 1 and 3 are missing, row 0 goes to segment 1 and row 1 to segment 3.
            if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
            {
                int Index = 0;
                for (int i = 0; i < SegmData.Count; i++)
                {
                    if (SegmData[i].FingerID == HandPart.LeftInterdigital || SegmData[i].FingerID == HandPart.RightInterdigital ||
                        SegmData[i].FingerID == HandPart.LeftFingerPhalanges || SegmData[i].FingerID == HandPart.RightFingerPhalanges)
                        continue;

                    if (!SegmData[i].Found)
                    {
                        SegmData[i].UnavailabilityReason = Dlg.UnavailabilityReasonList[Index].Reason;
                        Index++;
                    }
                }
            }
            else
            {
                // For non-slap objects, the single row's reason is stored on the scanned object,
                // not on a segment.
                ScannedObject.UnavailabilityReason = Dlg.UnavailabilityReasonList[0].Reason;
            }

            Dlg.Dispose();
            return true;
        }
        
        /// <summary>
        /// Shows the scanning-info group exactly while the advanced-view box is checked.
        /// </summary>
        private void chkAdvancedView_CheckedChanged(object sender, EventArgs e)
        {
            if(chkAdvancedView.Checked)
            {
                grpScanningInfo.Visible = true;
            }
            else
            {
                grpScanningInfo.Visible = false;
            }
        }

        private void mnuClearOutside_Click(object sender, EventArgs e)
        {
            ClearOutsideBoundingBox();
        }

        /// <summary>
        /// Works on the first SegmData entry only, which the single-finger path in ProcessImage
        /// builds. FillImage gets the frame size, that box's real-image edges and the value 255.
        /// </summary>
        private void ClearOutsideBoundingBox()
        {
            FillImage(FramePtr, (int) ImageSizeX, (int) ImageSizeY, 
                SegmData[0].BoundingBox.RealRect.Left, SegmData[0].BoundingBox.RealRect.Top, SegmData[0].BoundingBox.RealRect.Right, SegmData[0].BoundingBox.RealRect.Bottom, 
                255);

            // The bitmap is refreshed from the modified frame so the picture box shows the change.
            BRATETIA.CopyRawImageIntoBitmap(FramePtr, ref bmpImage);
            pboxImage.Refresh();
            // Clearing counts as a successful processing result, and CheckResult is re-run with
            // that value.
            ProcessImageResult = true;
            CheckResult();
        }

        /// <summary>
        /// Shows the menu items that fit the object type. Slaps and upper palms can view and remove
        /// segments, joints can only remove, and single fingers can only clear outside the box. For
        /// other objects, visibility is left as it was.
        /// </summary>
        private void popEditSegmMenu_Popup(object sender, EventArgs e)
        {
            if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
            {
                mnuViewSegm.Visible = true;
                mnuRemoveSegm.Visible = true;
                mnuClearOutside.Visible = false;
            }
            else if (BRATETIA.IsJoint(ScannedObject.ScannedObjectID))
            {
                mnuViewSegm.Visible = false;
                mnuRemoveSegm.Visible = true;
                mnuClearOutside.Visible = false;
            }
            else if (BRATETIA.IsSingleFinger(ScannedObject.ScannedObjectID))
            {
                mnuViewSegm.Visible = false;
                mnuRemoveSegm.Visible = false;
                mnuClearOutside.Visible = true;
            }
        }
    }
}
