/*
 * Segments an acquired fingerprint or palm frame into per-finger parts and records the results in
 * the form's SegmData list. SetSegments must run first: it fills SegmData with one entry per
 * expected part in a fixed order, and DoSegmentation, BuildSegmMenu and the per-index
 * MSGUIRef.SegmCfgData lookups all rely on that order. DoSegmentation builds options from the
 * acquisition settings and hands the frame to Segmentator. It then copies centres, boxes, cropped
 * bitmaps, qualities and pattern flags into the matching entries and gathers PostProcessDiag bits.
 * On failure it calls ResetSegments, which returns entries to the not-found state; BuildSegmMenu
 * then offers the unfound parts and, after slap diagnostics, an incomplete-slap item.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MELVENIX
{
    /// <summary>
    /// Encapsulates segmenting functionality
    /// </summary>
    internal partial class AcquisitionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Performs segmentation of the acquired template
        /// </summary>
        /// <param name="ManualMode">Selects weather to use manually entered segmentation coordinates</param>
        /// <param name="IncompleteSlap">True to segment incomplete slaps</param>
        /// <returns>True if okay, false if segmentation has failed</returns>
        private bool DoSegmentation(bool ManualMode, bool IncompleteSlap)
        {
            // Any exception from the steps below is caught at the end, shown in a message box and
            // turned into a false result; SegmData is not reset on that path.
            try
            {
                // BadSegmData gathers every reason to reject the result; once it is true, no
                // segment data is copied and the call ends by resetting the segments.
                bool BadSegmData = false;
                int row, MaxWidth, MaxHeight;
                bool SingleFingerMode = false;
                // PostProcessDiag is cleared at the start of every call, including the automatic
                // retry, so its bits describe only the latest segmentation attempt.
                PostProcessDiag = 0;

                // MaxWidth and MaxHeight size every segment image the wrapper returns; they are
                // passed to Segmentator and reused to read and crop each segment bitmap.
                GetMaxSegmentsSize(out MaxWidth, out MaxHeight);

                // Fill manual segm data if nessesery
                System.Collections.Generic.List<GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENT_IMAGE_EXTERNAL_INFO> ExtSegmData = null;
                if (ManualMode)
                {
                    ExtSegmData = new System.Collections.Generic.List<GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENT_IMAGE_EXTERNAL_INFO>();

                    // Only entries whose FingerCenterX is not -1 carry a manual centre;
                    // ResetSegments sets -1, so unset or reset entries are skipped.
                    for (row = 0; row < SegmData.Count; row++)
                        if (SegmData[row].FingerCenterX != -1)
                        {
                            GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENT_IMAGE_EXTERNAL_INFO Info =
                                new GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENT_IMAGE_EXTERNAL_INFO();

                            // For ID 33, SegmData holds left and right index entries (see
                            // SetSegments), but the segmentator is given the matching thumb IDs;
                            // IndexOfFingerSegm maps returned thumbs back to these index slots.
                            if (ScannedObject.ScannedObjectID == 33u)
                            {
                                if (SegmData[row].FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX)
                                    Info.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB;

                                if (SegmData[row].FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX)
                                    Info.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB;
                            }
                            else
                                Info.FingerID = SegmData[row].FingerID;

                            // The cast to uint is reached only for centres other than -1, so the
                            // sentinel is never converted here.
                            Info.FingerCenterX = (uint)SegmData[row].FingerCenterX;
                            Info.FingerCenterY = (uint)SegmData[row].FingerCenterY;

                            ExtSegmData.Add(Info);
                        }

                    // Manual mode with no placed centre fails at once, clearing the segments and
                    // redrawing the picture box before any segmentation call.
                    if (ExtSegmData.Count == 0)
                    {
                        ResetSegments();
                        pboxImage.Refresh();
                        return(false);
                    }

                }
                else
                    ExtSegmData = null;

                // Set image type
                uint ImageType = 0;

                // IDs not listed here leave ImageType at 0; such captures still reach the non-slap
                // branch further down.
                if (ScannedObject.ScannedObjectID == 22u)
                    ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_4;
                else if (ScannedObject.ScannedObjectID == 23u)
                    ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_4;
                else if (ScannedObject.ScannedObjectID == 21u || ScannedObject.ScannedObjectID == 33u)
                    ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_THUMBS_2;
                else if (ScannedObject.ScannedObjectID == 24u)
                    ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_2;
                else if (ScannedObject.ScannedObjectID == 25u)
                    ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_2;
                else if (ScannedObject.ScannedObjectID == 27u)
                    ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_HALF_PALM_UPPER;
                else if (ScannedObject.ScannedObjectID == 26u)
                    ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_HALF_PALM_UPPER;

                // Set standard segmentation options
                uint Options = 0;
                // RemoveHaloLatent enables enhancement, and the filter chosen depends on whether the
                // scanner is an old model.
                if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RemoveHaloLatent))
                {
                    // Select appropriate enhancement filter
                    if (BRATETIA.IsOldScanner(MSGUIRef.DeviceID))
                        Options |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_REFINE_FINGERPRINT_CONTRAST_AND_CLEAN_BACKGROUND;
                    else
                        Options |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_HALO_LATENT_ELIMINATION;
                }

                if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RotateFinger))
                    Options |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_SEGMENT_VERTICAL_ROTATION;

                if (MSGUIRef.Resolution1000Dpi)
                    Options |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_1000DPI_PRINT_IMAGE_PROCESSING;

                if (IncompleteSlap)
                    Options |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_ALLOW_INCOMPLETE_SLAP_SEGMENTS_DATA_GENERATION |
                        GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_DISABLE_LEFT_RIGHT_HAND_MIXUP_CHECK;

                // Check missing fingers for slaps
                if (ImageType == GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_4
                    || ImageType == GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_4)
                    {
                    // Missing-finger bits are built only when CheckUnavailableFingers reports
                    // true; an entry counts as missing when its UnavailabilityReason is anything
                    // other than -1.
                    if (CheckUnavailableFingers())
                    {
                        byte MissingFingers = 0;
                        // SegmCfgData follows the SegmData order from SetSegments: index, middle,
                        // ring, little for the right hand and little, ring, middle, index for the
                        // left, so the left branch reads the entries in reverse. For example, a
                        // left slap with only entry 0 unavailable sets just the LITTLE bit.
                        if (ImageType == GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_4)
                        {
                            if (MSGUIRef.SegmCfgData[0].UnavailabilityReason != -1)
                                MissingFingers |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.
                                    NW_GBFINIMG_MISSING_FINGER_SLAP4_INDEX;
                            if (MSGUIRef.SegmCfgData[1].UnavailabilityReason != -1)
                                MissingFingers |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.
                                    NW_GBFINIMG_MISSING_FINGER_SLAP4_MIDDLE;
                            if (MSGUIRef.SegmCfgData[2].UnavailabilityReason != -1)
                                MissingFingers |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.
                                    NW_GBFINIMG_MISSING_FINGER_SLAP4_RING;
                            if (MSGUIRef.SegmCfgData[3].UnavailabilityReason != -1)
                                MissingFingers |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.
                                    NW_GBFINIMG_MISSING_FINGER_SLAP4_LITTLE;
                        }
                        else
                        {
                            if (MSGUIRef.SegmCfgData[3].UnavailabilityReason != -1)
                                MissingFingers |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.
                                    NW_GBFINIMG_MISSING_FINGER_SLAP4_INDEX;
                            if (MSGUIRef.SegmCfgData[2].UnavailabilityReason != -1)
                                MissingFingers |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.
                                    NW_GBFINIMG_MISSING_FINGER_SLAP4_MIDDLE;
                            if (MSGUIRef.SegmCfgData[1].UnavailabilityReason != -1)
                                MissingFingers |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.
                                    NW_GBFINIMG_MISSING_FINGER_SLAP4_RING;
                            if (MSGUIRef.SegmCfgData[0].UnavailabilityReason != -1)
                                MissingFingers |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.
                                    NW_GBFINIMG_MISSING_FINGER_SLAP4_LITTLE;
                        }
                        // This call is skipped entirely when CheckUnavailableFingers is false, so
                        // no mask is passed in that case.
                        Segmentator.NW_GBFINIMG_Slap4_MissingFingers(MissingFingers);
                    }
                }
                else
                {
                    // check missing thumbs for 2 finger thumbs segmentation, so it can be segmented as single finger
                    if (CheckUnavailableFingers())
                    {
                        // This branch runs for every image type other than the two four-finger
                        // slaps. If entries 0 and 1 are both unavailable there is nothing left to
                        // segment and the call fails; otherwise the image is processed as a single
                        // finger.
                        if (MSGUIRef.SegmCfgData[0].UnavailabilityReason != -1 &&
                            MSGUIRef.SegmCfgData[1].UnavailabilityReason != -1)
                        {
                            ResetSegments();
                            pboxImage.Refresh();
                            return(false);
                        }
                        // Single-finger mode later skips the unknown-finger check and assigns
                        // results to entry 0 or 1 instead of matching finger IDs.
                        ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_SINGLE_FINGER;
                        SingleFingerMode = true;
                    }
                }

                // Segment images
                GBFINIMG_NET_WRAPPER.NW_GBFINIMG_InputData InputData = new GBFINIMG_NET_WRAPPER.NW_GBFINIMG_InputData(
                        FramePtr, ImageSizeX, ImageSizeY, ImageType, ExtSegmData, Options,
                        (uint)MaxWidth, (uint)MaxHeight);
                // The output is read right after the input is assigned; the manual centres,
                // options and maximum segment size all travel in this one input object.
                Segmentator.InputToSet = InputData;

                GBFINIMG_NET_WRAPPER.NW_GBFINIMG_OutputData OutputData = Segmentator.OutputAfterProcess;

                // FramePtr is replaced by the processed frame and the display is updated before
                // the results are checked, so the shown image is the processed one even when this
                // call later returns false.
                FramePtr = OutputData.OutputFrame;
                BRATETIA.CopyRawImageIntoBitmap(FramePtr, ref bmpImage);
                pboxImage.Refresh();


                // Check segmentation results
                if (OutputData.Segment_List == null || OutputData.Segment_List.Count == 0) 
                    BadSegmData = true;

                // Any diagnostic flag marks the result bad, except in incomplete-slap mode. There
                // the flags are still recorded in PostProcessDiag, but the segments are kept if
                // the list is not empty.
                if (!OutputData.Diag.NW_GBFINIMG_NET_WRAPPER_NO_DIAG)
                {
                    // When AutoIncompleteSlapSegm is set, an ambiguous or incomplete slap is retried once
                    // in incomplete-slap mode without the manual centres. The retry passes
                    // IncompleteSlap as true, so it cannot recurse again.
                    if (OutputData.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP ||
                        OutputData.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_INCOMPLETE_SLAP)
                        if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.AutoIncompleteSlapSegm) &&
                           !IncompleteSlap)
                            return(DoSegmentation(false, true));

                    if (OutputData.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP)
                        PostProcessDiag |= PostProcessDiagnostic.Diag_SegmAmbiguousSlap;
                    // At this point BadSegmData is true only when no segments came back. An empty
                    // list therefore gives the definite incomplete-slap or mix-up bit, and a
                    // non-empty list gives the 'possible' variant.
                    if (OutputData.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_INCOMPLETE_SLAP)
                        if (BadSegmData)
                            PostProcessDiag |= PostProcessDiagnostic.Diag_SegmIncompleteSlap;
                        else
                            PostProcessDiag |= PostProcessDiagnostic.Diag_SegmPossibleIncompleteSlap;
                    if (OutputData.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_LEFT_RIGHT_HAND_MIX)
                        if (BadSegmData)
                            PostProcessDiag |= PostProcessDiagnostic.Diag_LeftRightMixup;
                        else
                            PostProcessDiag |= PostProcessDiagnostic.Diag_PossibleLeftRightMixup;

                    if (!IncompleteSlap)
                        BadSegmData = true;
                }

                // Outside single-finger mode, one segment with an unknown finger position rejects
                // the whole result.
                if (!BadSegmData && !SingleFingerMode)
                    for (row = 0; row < OutputData.Segment_List.Count; row++)
                        if (OutputData.Segment_List[row].FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN)
                            BadSegmData = true;

                // Process segmentation results
                bool SequenceCheckDisabled = false;
                // SeqCheckCount counts segments whose finger already has a sequence-check item,
                // and SeqCheckMatch counts those among them that CheckSequence accepted.
                int SeqCheckMatch = 0, SeqCheckCount = 0;
                // SumInc and CntInc collect segment inclinations for upper-palm captures only;
                // their rounded average is tested against PalmInclinationThreshold after the loop.
                int SumInc = 0, CntInc = 0;
                int AverageInclination;
                if (BadSegmData == false)
                {
                    for (row = 0; row < OutputData.Segment_List.Count; row++)
                    {
                        // Match position in the list
                        int Index;
                        // In single-finger mode every returned segment goes to entry 0 when it is
                        // available, otherwise to entry 1; a segment is skipped when both are
                        // unavailable.
                        if (SingleFingerMode)
                        {
                            if (MSGUIRef.SegmCfgData[0].UnavailabilityReason == -1)
                                Index = 0;
                            else
                            {
                                if (MSGUIRef.SegmCfgData[1].UnavailabilityReason != -1)
                                    continue;
                                Index = 1;
                            }
                        }
                        else
                        {
                            // Segments whose finger ID has no SegmData entry are ignored rather
                            // than failing the run.
                            Index = IndexOfFingerSegm(OutputData.Segment_List[row].FingerID);
                            if (Index == -1)
                                continue;
                        }

                        // Process segm data
                        SegmData[Index].Found = true;
                        SegmData[Index].FingerCenterX = (int)OutputData.Segment_List[row].FingerCenterX;
                        SegmData[Index].FingerCenterY = (int)OutputData.Segment_List[row].FingerCenterY;

                        // The wrapper reports left, top, right and bottom edges, and width and
                        // height are their differences; for example, L=100 and R=350 give a width
                        // of 250. RealToViewRect then converts the image rectangle to view
                        // coordinates for drawing.
                        SegmData[Index].BoundingBox.RealRect.X = OutputData.Segment_List[row].SegBoundingBoxL;
                        SegmData[Index].BoundingBox.RealRect.Y = OutputData.Segment_List[row].SegBoundingBoxT;
                        SegmData[Index].BoundingBox.RealRect.Width =
                            OutputData.Segment_List[row].SegBoundingBoxR - OutputData.Segment_List[row].SegBoundingBoxL;
                        SegmData[Index].BoundingBox.RealRect.Height =
                            OutputData.Segment_List[row].SegBoundingBoxB - OutputData.Segment_List[row].SegBoundingBoxT;

                        RealToViewRect(SegmData[Index].BoundingBox.RealRect, ref SegmData[Index].BoundingBox.ViewRect);
                        SegmData[Index].BoundingBox.Visible = true;

                        // Each segment bitmap is first built at the full MaxWidth x MaxHeight
                        // size, before any per-entry crop.
                        SegmData[Index].bmpImage = BRATETIA.RawImageToBitmap(OutputData.Segment_List[row].SegmentImagePtr,
                            MaxWidth, MaxHeight);
                        // When the configured size for this entry is smaller than the maximum in
                        // either dimension, the bitmap is cropped to ImageSizeX x ImageSizeY,
                        // centred horizontally and anchored at the top. For example, MaxWidth 400
                        // and ImageSizeX 300 give CropRect.X = 200 - 150 = 50.
                        if (MSGUIRef.SegmCfgData[Index].ImageSizeX < MaxWidth || MSGUIRef.SegmCfgData[Index].ImageSizeY < MaxHeight)
                        {
                            Rectangle CropRect = new Rectangle();
                            CropRect.Y = 0;
                            CropRect.X = MaxWidth / 2 - MSGUIRef.SegmCfgData[Index].ImageSizeX / 2;
                            CropRect.Width = MSGUIRef.SegmCfgData[Index].ImageSizeX;
                            CropRect.Height = MSGUIRef.SegmCfgData[Index].ImageSizeY;

                            // The uncropped bitmap is held so it can be disposed once the cropped
                            // clone has replaced it in SegmData.
                            Bitmap bmpFullSegment = SegmData[Index].bmpImage;
                            SegmData[Index].bmpImage = SegmData[Index].bmpImage.Clone(CropRect, PixelFormat.Format8bppIndexed);
                            bmpFullSegment.Dispose();
                        }

                        System.Collections.Generic.List<LFS_NET_WRAPPER.NW_LFS_MINUTIA> MinutiaList;

                        // NFIQ quality and minutiae come from the raw segment at full maximum
                        // size, not from the cropped bitmap; the minutiae list is reused by the
                        // sequence check below.
                        int NFIQQuality = GetNFIQQuality(OutputData.Segment_List[row].SegmentImagePtr, MaxWidth,
                            MaxHeight, out MinutiaList);

                        // Qualities are stored unless Segmentation, LiveSegmentsEval and
                        // FullResPreview are all set.
                        if (!BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation) ||
                            !BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.LiveSegmentsEval) ||
                            !BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview))
                        {
                            SegmData[Index].GBQuality = OutputData.Segment_List[row].SegmQuality.quality;
                            SegmData[Index].NFIQQuality = NFIQQuality;
                        }

                        // Sequence checks
                        int SequenceMatchIndex = FindSequenceCheckSameFinger(OutputData.Segment_List[row].FingerID);
                        // A -1 result means this finger has no earlier sequence-check item, so one
                        // is registered with its minutiae. Otherwise the new minutiae are compared
                        // through CheckSequence and the outcome is counted.
                        if (SequenceMatchIndex == -1)
                        {
                            string FingerID = OutputData.Segment_List[row].FingerID;

                            // for joint capture swap right and left fingerID to be able to do sequence check later
                            if (ScannedObject.ScannedObjectID == 33u)
                            {
                                if (FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB)
                                    FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX;
                                if (FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB)
                                    FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX;
                            }

                            MSGUIRef.AddSequenceCheckItem(FingerID, ScannedObject.ScannedObjectID,
                                MinutiaList);
                        }
                        else
                        {
                            // SequenceCheckDisabled becomes true as soon as any segment is
                            // compared; only then is SequenceCheckResult evaluated at the end.
                            SequenceCheckDisabled = true;
                            SeqCheckCount++;
                            bool MatchPassed = CheckSequence(OutputData.Segment_List[row].FingerID, MinutiaList);
                            if (MatchPassed)
                                SeqCheckMatch++;
                        }

                        // Check the quality of processed segments
                        if (!BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation) ||
                            !BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.LiveSegmentsEval) ||
                            !BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview))
                        {
                            // The pattern-completeness check (DetectIncompletePattern) is skipped under the
                            // same three-option condition as the quality values above.
                            if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectIncompletePattern))
                                if (OutputData.Segment_List[row].PatternCompletness < MSGUIRef.CfgData.PatternCompletenessThreshold)
                                {
                                    // A segment is flagged only when PatternCompletness is
                                    // strictly below the threshold; a value equal to the threshold
                                    // passes.
                                    SegmData[Index].IncompletePatternDetected = true;
                                    PostProcessDiag |= PostProcessDiagnostic.Diag_IncompletePattern;
                                }
                        }
                        // Unlike the completeness check, the validity check is not gated by the
                        // three quality options. It runs whenever DetectInvalidPattern is set, and
                        // a value equal to the threshold passes.
                        if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectInvalidPattern))
                            if (OutputData.Segment_List[row].PatternValidity < MSGUIRef.CfgData.PatternValidityThreshold)
                            {
                                SegmData[Index].InvalidPatternDetected = true;
                                PostProcessDiag |= PostProcessDiagnostic.Diag_InvalidPattern;
                            }

                        if (BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
                        {
                            SumInc += OutputData.Segment_List[row].Inclination;
                            CntInc++;
                        }

                        // With DetectInclination, each segment is flagged separately when its absolute
                        // tilt exceeds InclinationThreshold.
                        if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectInclination))
                        {
                            // The comparison is strict on the absolute value: with a threshold of
                            // 10, tilts of -10 and 10 pass, while 11 or -11 flag the segment.
                            if (Math.Abs(OutputData.Segment_List[row].Inclination) > MSGUIRef.CfgData.InclinationThreshold)
                            {
                                SegmData[Index].InclinationDetected = true;
                                PostProcessDiag |= PostProcessDiagnostic.Diag_Inclination;
                            }
                        }       
                    }

                    // Interdigital and phalanges areas are located only after every finger segment
                    // has been stored in SegmData.
                    if (BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
                    {
                        FindInterdigitalArea();
                        FindFingerPhalangesArea();
                        // The average is rounded half up: SumInc 7 over 2 segments gives floor(3.5
                        // + 0.5) = 4, while -7 over 2 gives floor(-3.5 + 0.5) = -3.
                        AverageInclination = Convert.ToInt32(Math.Floor(Convert.ToDouble(SumInc) / Convert.ToDouble(CntInc) + 0.5));

                        if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectInclination))
                        {
                            if (Math.Abs(AverageInclination) > MSGUIRef.CfgData.PalmInclinationThreshold)
                            {
                                // This form-level flag records a whole-palm tilt, separate from
                                // the per-segment InclinationDetected flags set inside the loop.
                                InclinationDetected = true;
                                PostProcessDiag |= PostProcessDiagnostic.Diag_Inclination;
                            }
                        }
                    }
                }

                // Failure clears the segment state through ResetSegments, while PostProcessDiag
                // keeps its diagnostic bits, which BuildSegmMenu reads to decide on the
                // incomplete-slap item.
                if (BadSegmData)
                {
                    ResetSegments();
                    pboxImage.Refresh();
                    return (false);
                }

                pboxImage.Refresh();

                // At most one failed comparison is tolerated: with 4 compared segments, 3 matches
                // pass, but 2 matches (2 < 3) set SequenceCheckResult to false. This method only
                // ever clears that result and never sets it to true.
                if (SequenceCheckDisabled && SeqCheckMatch < SeqCheckCount - 1)
                    SequenceCheckResult = false;

                return (true);
            }
            catch	(Exception exc)
            {
                // On any exception the cursor is set back to the default and the message, tagged
                // with the method name, is shown under a localized caption; the method then
                // returns false.
                this.Cursor = Cursors.Default;
                System.Windows.Forms.MessageBox.Show(exc.Message + " in DoSegmentation",
                    MSGUIRef.GetLocalizedString("Dlg_Caption_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (false);
            }
        }

        /// <summary>
        /// Finds segment in the list
        /// </summary>
        private int IndexOfFingerSegm(string FingerID)
        {
            // Returns the first SegmData index whose finger matches. For ID 33 only thumb IDs
            // match, each to its same-side index entry, so an index ID returns -1 in that mode;
            // for other IDs the IDs are compared directly.
            for (int i = 0; i < SegmData.Count; i++)
            {
                if (ScannedObject.ScannedObjectID == 33u)
                {
                    if (FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB &&
                        SegmData[i].FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX)
                        return (i);

                    if (FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB &&
                        SegmData[i].FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX)
                        return (i);
                }
                else
                    if (SegmData[i].FingerID == FingerID)
                    return (i);
            }

            // -1 tells DoSegmentation to skip the segment.
            return (-1);
        }

        /// <summary>
        /// Builds a menu for segmentation manipulations 
        /// </summary>
        private void BuildSegmMenu()
        {
            // The menu is rebuilt from scratch each time, reusing the MenuItem objects that
            // SetSegments created; the interdigital and phalanges entries have no such item and
            // are excluded.
            popFindSegmMenu.MenuItems.Clear();
            // An entry is offered only when it was not found and its configured
            // UnavailabilityReason is -1, meaning the part is expected but missing.
            for (int i = 0; i < SegmData.Count; i++)
                if (!(SegmData[i].FingerID == HandPart.LeftInterdigital) &&
                    !(SegmData[i].FingerID == HandPart.RightInterdigital) &&
                    !(SegmData[i].FingerID == HandPart.LeftFingerPhalanges) &&
                    !(SegmData[i].FingerID == HandPart.RightFingerPhalanges) &&
                    !SegmData[i].Found &&
                    MSGUIRef.SegmCfgData[i].UnavailabilityReason == -1)
                    popFindSegmMenu.MenuItems.Add(SegmData[i].FindSegmMenuItem);

            // The incomplete-slap item, placed after a separator, appears only for slap or
            // upper-palm captures whose last segmentation left one of the three slap diagnostics
            // in PostProcessDiag.
            if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
            {
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmIncompleteSlap) ||
                    BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmPossibleIncompleteSlap) ||
                    BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmAmbiguousSlap))
                {
                    popFindSegmMenu.MenuItems.Add("-");
                    popFindSegmMenu.MenuItems.Add(MSGUIRef.GetLocalizedString("Str_Incomplete_Slap_Segm"), new EventHandler(OnIncompleteSlap_Click));
                }
            }
        }

        /// <summary>
        /// Set structure SegmData for different scanned image types
        /// </summary>
        private void SetSegments()
        {
            // SegmData is cleared and rebuilt for the current ScannedObjectID; an ID that matches
            // no branch leaves it empty, so segmentation and the menu then have no entries to work
            // with.
            SegmData.Clear();

            if (ScannedObject.ScannedObjectID == 21u)
            {
                SegmentData Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Left");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Right");
                SegmData.Add(Segment);
            }
            else if (ScannedObject.ScannedObjectID == 22u || ScannedObject.ScannedObjectID == 26u)
            {
                // Left-hand entries are listed little to index and right-hand entries index to
                // little; the missing-finger mask in DoSegmentation and the SegmCfgData lookups
                // depend on this order.
                SegmentData Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Little");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Ring");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Middle");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Index");
                SegmData.Add(Segment);
                // ID 26 adds interdigital and phalanges entries after the four fingers, at indexes
                // 4 and 5; ID 27 does the same for the right hand.
                if (ScannedObject.ScannedObjectID == 26u)
                {
                    Segment = new SegmentData();
                    Segment.FingerID = HandPart.LeftInterdigital;
                    Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Interdigital");
                    SegmData.Add(Segment);
                    Segment = new SegmentData();
                    Segment.FingerID = HandPart.LeftFingerPhalanges;
                    Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_FingerPhalanges");
                    SegmData.Add(Segment);
                }
            }
            else if (ScannedObject.ScannedObjectID == 23u ||ScannedObject.ScannedObjectID == 27u)
            {
                SegmentData Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Index");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Middle");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Ring");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Little");
                SegmData.Add(Segment);
                if (ScannedObject.ScannedObjectID == 27u)
                {
                    Segment = new SegmentData();
                    Segment.FingerID = HandPart.RightInterdigital;
                    Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Interdigital");
                    SegmData.Add(Segment);
                    Segment = new SegmentData();
                    Segment.FingerID = HandPart.RightFingerPhalanges;
                    Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_FingerPhalanges");
                    SegmData.Add(Segment);
                }
            }
            else if (ScannedObject.ScannedObjectID == 24u)
            {
                SegmentData Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Middle");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Index");
                SegmData.Add(Segment);
            }
            else if (ScannedObject.ScannedObjectID == 25u)
            {
                SegmentData Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Index");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Middle");
                SegmData.Add(Segment);
            }
            else if (ScannedObject.ScannedObjectID == 33u)
            {
                // ID 33 uses left and right index positions as its slots; DoSegmentation and
                // IndexOfFingerSegm translate between them and the thumb IDs used for
                // segmentation.
                SegmentData Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Left");
                SegmData.Add(Segment);
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Right");
                SegmData.Add(Segment);
            }
            else if (BRATETIA.IsJoint(ScannedObject.ScannedObjectID))
            {
                // Joint captures get distal and proximal entries, plus a middle entry between them
                // unless the ID is a thumb joint, giving two or three entries.
                SegmentData Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_POSITION_CODES.NW_AN2K_PC_FGP_JOINT_DISTAL;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Distal");
                SegmData.Add(Segment);
                if (!BRATETIA.IsThumbJoint(ScannedObject.ScannedObjectID))
                {
                    Segment = new SegmentData();
                    Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_POSITION_CODES.NW_AN2K_PC_FGP_JOINT_MIDDLE;
                    Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Medial");
                    SegmData.Add(Segment);
                }
                Segment = new SegmentData();
                Segment.FingerID = AN2K_NET_WRAPPER.NW_AN2K_POSITION_CODES.NW_AN2K_PC_FGP_JOINT_PROXIMAL;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Proximal");
                SegmData.Add(Segment);
            }
            else if (ScannedObject.ScannedObjectID == 28u)
            {
                SegmentData Segment = new SegmentData();
                Segment.FingerID = HandPart.LeftInterdigital;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Interdigital");
                SegmData.Add(Segment);
            }
            else if (ScannedObject.ScannedObjectID == 29u)
            {
                SegmentData Segment = new SegmentData();
                Segment.FingerID = HandPart.RightInterdigital;
                Segment.FingerText = MSGUIRef.GetLocalizedString("Segm_Interdigital");
                SegmData.Add(Segment);
            }
            // Each finger entry gets a menu item whose Tag holds its SegmData index; area entries
            // get none, which matches the exclusions in BuildSegmMenu.
            for (int i = 0; i < SegmData.Count; i++)
                if (!(SegmData[i].FingerID == HandPart.LeftInterdigital) &&
                    !(SegmData[i].FingerID == HandPart.RightInterdigital) &&
                    !(SegmData[i].FingerID == HandPart.LeftFingerPhalanges) &&
                    !(SegmData[i].FingerID == HandPart.RightFingerPhalanges))
                {
                    SegmData[i].FindSegmMenuItem = new MenuItem(SegmData[i].FingerText);
                    SegmData[i].FindSegmMenuItem.Tag = i;
                    SegmData[i].FindSegmMenuItem.Click += new EventHandler(FindSegmMenuItem_Click);
                }
        }

        /// <summary>
        /// Resets segments to "not found" state 
        /// </summary>
        private void ResetSegments()
        {
            // This is a full reset: the quality values, the quality colour and the
            // incomplete-pattern flag are cleared as well.
            ResetSegments(false);
        }

        /// <summary>
        /// Resets segments to "not found" state 
        /// </summary>
        private void ResetSegments(bool PreserveQuality)
        {
            // Every entry returns to the not-found state with -1 centres, which manual mode in
            // DoSegmentation treats as no centre placed, and its UnavailabilityReason goes back to
            // -1.
            for (int i = 0; i < SegmData.Count; i++)
            {
                SegmData[i].Found = false;
                SegmData[i].FingerCenterX = -1;
                SegmData[i].FingerCenterY = -1;
                SegmData[i].BoundingBox.Visible = false;

                SegmData[i].InvalidPatternDetected = false;
                SegmData[i].InclinationDetected = false;
                SegmData[i].UnavailabilityReason = -1;

                // With PreserveQuality, the quality colour, both quality values and the
                // incomplete-pattern flag survive, while the invalid-pattern and inclination flags
                // are always cleared.
                if (!PreserveQuality)
                {
                    SegmData[i].QualityColor = System.Drawing.SystemColors.Window;

                    SegmData[i].GBQuality = 0;
                    SegmData[i].NFIQQuality = 0;

                    SegmData[i].IncompletePatternDetected = false;
                }

                // The segment bitmap is disposed here; DoSegmentation assigns a new bitmap when
                // the entry is found again.
                if (SegmData[i].bmpImage != null)
                    SegmData[i].bmpImage.Dispose();
            }
        }

    }
}
