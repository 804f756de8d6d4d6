/*
 * Runs fingerprint segmentation on the current scanner frame (FramePtr, ImageSizeX, ImageSizeY)
 * through the GBFINIMG wrapper and records each located region in the shared SegmData array.
 * LiveSegmentation handles slaps, thumbs and single fingers: it builds the options and a
 * missing-finger mask, runs the segmentator, copies each segment's bounding box and quality into
 * SegmData, and updates the finger indicators. JointSegmentation, FindInterdigitalArea and
 * FindFingerPhalangesArea each read one region's bounding box from the library and fill the
 * matching SegmData slot in the same way. Problems are collected as bit flags in PostProcessDiag
 * rather than raised as errors. Each real rectangle must be written before RealToViewRect is
 * called, and pboxImage.Refresh then redraws the boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

//wrapper API
using GBMSAPI_NET;

namespace MELVENIX
{
    internal partial class AcquisitionForm : Form
    {
        #region private_methods
        // adapted from BRATETIALib.cpp/BRATETIA::LiveSegmentation 1.14.0
        private bool LiveSegmentation()
        {
            // Stays true only if every matched segment passes both the quality check and the
            // optional completeness check. Segments are cleared first so that boxes from an
            // earlier frame are never shown with this frame's result.
            bool AllSegmentsSufficient = true;
            ResetSegments();
        
            try
            {
                bool FatalFail = false;
                int i;
                int MaxSegmWidth;
                int MaxSegmHeight;
                bool SingleFingerCaptureMode = false;
                PostProcessDiag = 0;
                // The two maxima are passed to the segmentator as unsigned sizes in the input data
                // below.
                GetMaxSegmentsSize(out MaxSegmWidth, out MaxSegmHeight);

                GBFINIMG_NET_WRAPPER.NW_GBFINIMG_OutputData NewSegmData;
                ///////// Image Type
                uint ImageType = 0;
                // Any scanned object ID not listed here leaves ImageTemplate at 0 and falls into
                // the non-four-finger branch further down.
                uint ImageTemplate = 0;
	            if(ScannedObject.ScannedObjectID == 22)
                {		    
		            ImageTemplate = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_4;
                }
	            else if(ScannedObject.ScannedObjectID == 23)
	            {
		            ImageTemplate = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_4;
	            }
                else if (ScannedObject.ScannedObjectID == 21
                    || ScannedObject.ScannedObjectID == 33)
	            {
		            ImageTemplate = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_THUMBS_2;
	            }
	            else if(ScannedObject.ScannedObjectID == 24)
                {
		            ImageTemplate = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_2;
                }
	            else if(ScannedObject.ScannedObjectID == 25)
	            {
		            ImageTemplate = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_2;
	            }

                // ImageType may later be switched to the single-finger type, while ImageTemplate
                // keeps the slap kind that was chosen from the scanned object.
                ImageType = ImageTemplate;      
	            ///////// Options
	            uint Options = 0;
	            // The 1000 dpi flag is added only when the GUI is set to that resolution; the
	            // three flags below are always added.
	            if(MSGUIRef.Resolution1000Dpi)
	            {
		            Options |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_1000DPI_PRINT_IMAGE_PROCESSING;
	            }

	            ///////// Perform segmentation
	            Options |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_FAST_PROCESSING_PRELIMINARY_SEGMENT_DATA
                    | GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_ALLOW_INCOMPLETE_SLAP_SEGMENTS_DATA_GENERATION
		            | GBFINIMG_NET_WRAPPER.NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_DISABLE_LEFT_RIGHT_HAND_MIXUP_CHECK;
	            	
                // Only four-finger slaps get a missing-finger mask; the other image types are
                // handled in the else branch.
                if(ImageTemplate == GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_4 ||
	                ImageTemplate == GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_4)
	            {
                    if (CheckUnavailableFingers())
                    {
			            // An UnavailabilityReason of -1 means the finger is available, and any
			            // other value sets that finger's bit. For a right slap, configuration
			            // slots 0 to 3 map to index, middle, ring and little.
			            byte MissingFingersMask = 0;
			            if(ImageTemplate == GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_4)
			            {	
				            if(MSGUIRef.SegmCfgData[0].UnavailabilityReason != -1) 
				            {
					            MissingFingersMask |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_INDEX;
				            }
				            if(MSGUIRef.SegmCfgData[1].UnavailabilityReason != -1) 
				            {
					            MissingFingersMask |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_MIDDLE;
				            }
				            if(MSGUIRef.SegmCfgData[2].UnavailabilityReason != -1) 
				            {
					            MissingFingersMask |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_RING;
				            }
				            if(MSGUIRef.SegmCfgData[3].UnavailabilityReason != -1) 
				            {
					            MissingFingersMask |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_LITTLE;
				            }
			            }
			            else
			            {
				            // The left slap uses the slots in reverse order. For example, if slot
				            // 3 is unavailable on a left hand, the INDEX bit is set.
				            if(MSGUIRef.SegmCfgData[3].UnavailabilityReason != -1) 
				            {
					            MissingFingersMask |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_INDEX;
				            }
				            if(MSGUIRef.SegmCfgData[2].UnavailabilityReason != -1) 
				            {
					            MissingFingersMask |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_MIDDLE;
				            }
				            if(MSGUIRef.SegmCfgData[1].UnavailabilityReason != -1) 
				            {
					            MissingFingersMask |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_RING;
				            }
				            if(MSGUIRef.SegmCfgData[0].UnavailabilityReason != -1) 
				            {
					            MissingFingersMask |= GBFINIMG_NET_WRAPPER.NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_LITTLE;
				            }
			            }
			            // The mask is passed to the segmentator before the input is set, so this
			            // capture's processing already takes the missing fingers into account.
			            Segmentator.NW_GBFINIMG_Slap4_MissingFingers(MissingFingersMask);
                    }
                }
	            else
                {
		            // If both configured fingers are unavailable, nothing can be segmented:
		            // segments are cleared and redrawn and the method fails. If only one is
		            // unavailable, the image is processed as a single finger.
		            if(CheckUnavailableFingers())
		            {
			            if(MSGUIRef.SegmCfgData[0].UnavailabilityReason != -1 
				            && MSGUIRef.SegmCfgData[1].UnavailabilityReason != -1)
			            {	
                            ResetSegments();                            
                            pboxImage.Refresh();
				            return false;
			            }
			            else
			            {
				            ImageType = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_SINGLE_FINGER;
				            SingleFingerCaptureMode = true;
                }
			}
		}

		            
                GBFINIMG_NET_WRAPPER.NW_GBFINIMG_InputData newSegmInputData =
                    new GBFINIMG_NET_WRAPPER.NW_GBFINIMG_InputData(FramePtr, ImageSizeX, ImageSizeY, ImageType,
                    null, Options,
                    (uint)MaxSegmWidth, (uint)MaxSegmHeight);
                // Assigning InputToSet and then reading OutputAfterProcess gives the segmentation
                // for this frame, so the assignment must come first.
                this.Segmentator.InputToSet = newSegmInputData;
                NewSegmData = Segmentator.OutputAfterProcess;

                // No segments at all counts as a fatal failure, and the diagnostics below use this
                // to choose between their definite and possible variants.
                if (NewSegmData.Segment_List == null || NewSegmData.Segment_List.Count == 0)
                {
                    FatalFail = true;
                }
                // The definite or possible choice here depends only on the empty-list case,
                // because the unknown-finger test that can also set FatalFail runs after these
                // flags are set.
                if (!NewSegmData.Diag.NW_GBFINIMG_NET_WRAPPER_NO_DIAG)
                {
                    if (NewSegmData.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP)
                    {
                        PostProcessDiag |= PostProcessDiagnostic.Diag_SegmAmbiguousSlap;
		                ///////// Warning: this diagnostic could indicate also that a finger is missing
                    }

                    if (NewSegmData.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_INCOMPLETE_SLAP)
                    {
                        if (FatalFail)
                        {
                            PostProcessDiag |= PostProcessDiagnostic.Diag_SegmIncompleteSlap;
                        }
                        else
                        {
                            PostProcessDiag |= PostProcessDiagnostic.Diag_SegmPossibleIncompleteSlap;
                        }
                    }

                    if (NewSegmData.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_LEFT_RIGHT_HAND_MIX)
                    {
                        if (FatalFail)
                        {
                            PostProcessDiag |= PostProcessDiagnostic.Diag_LeftRightMixup;
                        }
                        else
                        {
                            PostProcessDiag |= PostProcessDiagnostic.Diag_PossibleLeftRightMixup;
                        }
                    }
                }

	            ///////// First of all check if one moving slap finger in in segment list as UNKNOWN
	            if(!FatalFail)
	            {
		            if(!SingleFingerCaptureMode)
		            {
			            // In slap mode, any segment reported with the unknown finger position
			            // makes the whole capture fatal.
			            for (i = 0; i < NewSegmData.Segment_List.Count; i++)
			            {
				            if(NewSegmData.Segment_List[i].FingerID == AN2K_NET_WRAPPER.NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN)
				            {
					            FatalFail = true;
				            }
			            }
		            }
	            }

	            uint FailedFingers = 0;
	            uint PassedFingers = 0;
	            // UnmatchedFingers starts as a fixed indicator mask. The bits of every passed or
	            // failed finger are cleared from it below, so the fingers left in it are switched
	            // off.
	            uint UnmatchedFingers = 0xF3FF;
	            bool segmQualitySufficient = true; 

	            if(!FatalFail)
	            {
		            int foundPosition = -1;
		            for (i = 0; i < NewSegmData.Segment_List.Count; i++)
		            {
			            // This flag is reset for each segment, so the indicator sets below
			            // classify each finger on its own result. AllSegmentsSufficient stays false once
			            // any segment fails.
			            segmQualitySufficient = true;

                        // In single-finger mode the slot comes from the configuration and not from
                        // the segment, so every segment writes to the same slot and the last one
                        // wins. Slot 0 is used when it is available, otherwise slot 1.
                        if (SingleFingerCaptureMode)
			            {
                            if (MSGUIRef.SegmCfgData[0].UnavailabilityReason == -1)
                            {
				                foundPosition = 0;
                            }
                            else
                            {
                                if (MSGUIRef.SegmCfgData[1].UnavailabilityReason != -1)
                                {
				                    continue;
                                }
                                foundPosition = 1;
			                }
		                }
		                else
		                {
                            // Segments whose finger ID has no SegmData slot are skipped, so their
                            // slots keep the reset state.
                            foundPosition = IndexOfFingerSegm(NewSegmData.Segment_List[i].FingerID);
                            if (foundPosition == -1)
                            {
                                continue;
                            }
		                }

		            ///////// Found segment in segment list
		            SegmData[foundPosition].Found = true;
		            SegmData[foundPosition].FingerCenterX= (int)NewSegmData.Segment_List[i].FingerCenterX; 
                    SegmData[foundPosition].FingerCenterY = (int)NewSegmData.Segment_List[i].FingerCenterY; 
		            SegmData[foundPosition].BoundingBox.RealRect.X = NewSegmData.Segment_List[i].SegBoundingBoxL;
		            SegmData[foundPosition].BoundingBox.RealRect.Y = NewSegmData.Segment_List[i].SegBoundingBoxT;       
		            // The library returns left, top, right and bottom edges. For example, L=100
		            // and R=260 give a width of 160.
		            SegmData[foundPosition].BoundingBox.RealRect.Width = NewSegmData.Segment_List[i].SegBoundingBoxR - NewSegmData.Segment_List[i].SegBoundingBoxL;
		            SegmData[foundPosition].BoundingBox.RealRect.Height = NewSegmData.Segment_List[i].SegBoundingBoxB - NewSegmData.Segment_List[i].SegBoundingBoxT;
		            // The view rectangle is derived from the real one, so it must be computed
		            // after all four real fields are set.
		            RealToViewRect(SegmData[foundPosition].BoundingBox.RealRect, ref SegmData[foundPosition].BoundingBox.ViewRect);
		            SegmData[foundPosition].BoundingBox.Visible = true;
		            ///////// Retrieve segment quality data
		            SegmData[foundPosition].GBQuality = NewSegmData.Segment_List[i].SegmQuality.quality;
		            SegmData[foundPosition].NFIQQuality = GBQualityToNFIQ(SegmData[foundPosition].GBQuality);
                    // A failed quality evaluation marks this segment and the whole capture as
                    // insufficient, but the loop still goes on to fill the remaining segments.
                    if (!EvalSegmentIAFISQuality(foundPosition))
		            {
			            AllSegmentsSufficient = false;
			            segmQualitySufficient = false;
		            }

		            // The DetectIncompletePattern option turns on the pattern completeness check.
		            // Without it, only the quality check can fail a segment.
		            if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectIncompletePattern))
		            {
			            // The completeness value is compared as a signed 64-bit number against the
			            // configured threshold; a value below the threshold flags the segment and
			            // adds the incomplete-pattern diagnostic.
			            if((Int64)(UInt64)NewSegmData.Segment_List[i].PatternCompletness < MSGUIRef.CfgData.PatternCompletenessThreshold)
			            {
				            SegmData[foundPosition].IncompletePatternDetected = true;
				            PostProcessDiag |= PostProcessDiagnostic.Diag_IncompletePattern;
				            AllSegmentsSufficient = false;
				            segmQualitySufficient = false;
			            }
		            }
		            ///////// Set empty LEDs
		            if(!segmQualitySufficient)
		            {
			            // The indicator bit comes from the slot's FingerID, not from the segment's
			            // reported ID, so in single-finger mode it follows the configured finger.
			            FailedFingers |= GetIndicatorMask(BRATETIA.AN2KFingerIDToScannedObjectID(SegmData[foundPosition].FingerID));
		            }
		            else
		            {
			            PassedFingers |= GetIndicatorMask(BRATETIA.AN2KFingerIDToScannedObjectID(SegmData[foundPosition].FingerID)); 
		            }
		            }

		            if(LedPresent)
		            {
			            // Clearing the passed and failed bits leaves in UnmatchedFingers only the
			            // fingers that got no segment this frame.
			            UnmatchedFingers &= ~PassedFingers;
			            UnmatchedFingers &= ~FailedFingers;
                        // The calls run in order: off for the unmatched fingers, then green for
                        // the passed ones, then orange for the failed ones.
                        GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(UnmatchedFingers, BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_OFF, false); // FALSE
                        GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(PassedFingers, BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_GREEN_ON, false);
                        GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(FailedFingers, BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_ORANGE_ON, false);
		            }
	            }

	            // A fatal result clears the boxes and redraws so that nothing stale stays on
	            // screen.
	            if(FatalFail)
	            {
                    ResetSegments();                            
                    pboxImage.Refresh();
		            return false;
	            }
	            else
	            {
		            // Insufficient quality returns false without resetting or redrawing, so the
		            // filled SegmData stays as it is.
		            if(!AllSegmentsSufficient)
		            {
			            return false;
		            }
		            else
		            {				
                        pboxImage.Refresh();
			            return true;
		            }
                }
            }
            catch (Exception ex)
            {
                // Any exception restores the cursor, shows the message in an error box and reports
                // failure, so callers see it as an ordinary false result.
                Cursor = Cursors.Default;
                MessageBox.Show(ex.Message + " in DoSegmentation", MSGUIRef.GetLocalizedString("Dlg_Caption_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private void OnIncompleteSlap_Click(object sender, EventArgs e)
        {
            // The result is stored in SegmentationResult before CheckResult runs, so CheckResult
            // sees this new segmentation.
            SegmentationResult = DoSegmentation(false, true); // TRUE
            CheckResult();
        }

        private void chkDryFingerImageEnhancement_CheckedChanged(object sender, EventArgs e)
        {
            SetDryFingerImageEnhancementOption(chkDryFingerImageEnhancement.Checked);
        }

        /// <summary>
        /// Passes the option to the scanner API. A nonzero return code is reported through
        /// MSGUIRef.SetError and sets ScanResult to failure before the method returns false.
        /// </summary>
        private bool SetDryFingerImageEnhancementOption(bool Option)
        {
            int retCode;
            retCode = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ScanSettingsRoutines.GBMSAPI_NET_EnableDrySkinImgEnhance(Option);
            if (retCode != 0)
            {
                MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_EnableDrySkinImgEnhance", retCode), retCode);
                ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the joint regions of a finger image and fills SegmData starting at slot 1; slot 0
        /// is not touched here.
        /// </summary>
        private bool JointSegmentation()
        {
            int Ret;
            int leftX = 0;
            int leftY = 0;
            int rightX = 0;
            int rightY = 0;
            int leftR;
            int leftB;
            int rightR;
            int rightB;
            int leftCompletness;
            int rightCompletness;

            bool MissingPart = false;
            // The outputs come in X, R, Y, B, completeness order for the left part and then for
            // the right part; an X of -1 means that part was not found.
            Ret = GBFINIMG_NET_WRAPPER.NW_GBFINIMG_ProcessImage.GBFINIMG_GetFullFingerMedialProximalJointBoundingBox(0, out leftX, out leftR,
                    out leftY, out leftB, out leftCompletness,
                    out rightX, out rightR, out rightY, out rightB, out rightCompletness);

            if (Ret != GBFINIMG_NET_WRAPPER.NW_GBFINIMG_ErrorCodes.NW_GBFINIMG_NO_ERROR)
            {
                // A library error shows the code in an error box and returns false, leaving
                // SegmData unchanged.
                MessageBox.Show("GBFINIMG_GetFullFingerMedialProximalJointBoundingBox error " + Ret.ToString(), MSGUIRef.GetLocalizedString("Dlg_Caption_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else
            {
                // The slot index starts at 1 and moves to 2 only when the left part is handled.
                // Thumb joints therefore put the right part in slot 1, and other fingers put it in
                // slot 2.
                int it = 1;
                if (!BRATETIA.IsThumbJoint(ScannedObject.ScannedObjectID))
                {
                    if (leftX != -1)
                    {
                        SegmData[it].Found = true;
                        SegmData[it].BoundingBox.RealRect.X = leftX;
                        SegmData[it].BoundingBox.RealRect.Y = leftY;
                        SegmData[it].BoundingBox.RealRect.Width = leftR - leftX;
                        SegmData[it].BoundingBox.RealRect.Height = leftB - leftY;
                        RealToViewRect(SegmData[it].BoundingBox.RealRect, ref SegmData[it].BoundingBox.ViewRect);
                        SegmData[it].BoundingBox.Visible = true;
                        if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectIncompletePattern))
                        {
                            // Low completeness only flags the slot and adds the diagnostic; it
                            // does not make JointSegmentation return false.
                            if (leftCompletness < MSGUIRef.CfgData.PatternCompletenessThreshold)
                            {
                                SegmData[it].IncompletePatternDetected = true;
                                PostProcessDiag |= PostProcessDiagnostic.Diag_IncompletePattern;

                            }
                        }
                    }
                    else
                    {
                        MissingPart = true;
                    }
                    it++;
                }

                // Same steps as the left part, written to whichever slot the index has reached.
                if (rightX != -1)
                {
                    SegmData[it].Found = true;
                    SegmData[it].BoundingBox.RealRect.X = rightX;
                    SegmData[it].BoundingBox.RealRect.Y = rightY;
                    SegmData[it].BoundingBox.RealRect.Width = rightR - rightX;
                    SegmData[it].BoundingBox.RealRect.Height = rightB - rightY;
                    RealToViewRect(SegmData[it].BoundingBox.RealRect, ref SegmData[it].BoundingBox.ViewRect);
                    SegmData[it].BoundingBox.Visible = true;
                    if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectIncompletePattern))
                    {
                        if (rightCompletness < MSGUIRef.CfgData.PatternCompletenessThreshold)
                        {
                            SegmData[it].IncompletePatternDetected = true;
                            PostProcessDiag |= PostProcessDiagnostic.Diag_IncompletePattern;
                        }
                    }
                }
                else
                {
                    MissingPart = true;
                }
                // Redraws once, after both parts have been written.
                pboxImage.Refresh();

                // A missing part adds the missing-phalange diagnostic and an info line to the
                // message list, yet the method still returns true.
                if (MissingPart)
                {
                    PostProcessDiag |= PostProcessDiagnostic.Diag_MissingPhalange;
                    listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Manual_Segm_Info"), "Info.bmp");
                }

                return true;
            }
        }


        /// <summary>
        /// Locates the palm's interdigital area, stores its box and quality in the slot for the
        /// matching hand, and registers or checks its minutiae for sequence checking.
        /// </summary>
        void FindInterdigitalArea()
        {
            int InterdigL;
            int InterdigR;
            int InterdigT;
            int InterdigB;
            int InterdigCompletness = 0;
            int QualityMap = 0;

            // An InterdigL of -1 means the area was not found. QualityMap is an integer value
            // stored directly as the slot's GBQuality.
            GBFINIMG_NET_WRAPPER.NW_GBFINIMG_ProcessImage.GBFINIMG_GetPalmPrintInterdigitalAreaBoundingBox(out InterdigL, out InterdigR, out InterdigT, out InterdigB, out InterdigCompletness, out QualityMap);

            string FingerId;
            // Scanned objects 26 and 28 use LeftInterdigital. Every other object uses RightInterdigital.
            if (ScannedObject.ScannedObjectID == 26 ||
                ScannedObject.ScannedObjectID == 28)
            {
                FingerId = HandPart.LeftInterdigital;
            }
            else
            {
                FingerId = HandPart.RightInterdigital; //Right
            }

            // The slot index is looked up from the hand-specific interdigital ID chosen above.
            int Index = IndexOfFingerSegm(FingerId);

            // When the area is not found, the form-level IncompletePatternDetected flag is set
            // along with the missing-interdigital diagnostic, and no box is drawn.
            if (InterdigL == -1)
            {
                SegmData[Index].Found = false;
                IncompletePatternDetected = true;
                PostProcessDiag |= PostProcessDiagnostic.Diag_MissingInterdigital;
                return;
            }

            SegmData[Index].Found = true;
            SegmData[Index].BoundingBox.RealRect.X = InterdigL;
            SegmData[Index].BoundingBox.RealRect.Y = InterdigT;
            SegmData[Index].BoundingBox.RealRect.Width = InterdigR - InterdigL;
            SegmData[Index].BoundingBox.RealRect.Height = InterdigB - InterdigT;
            RealToViewRect(SegmData[Index].BoundingBox.RealRect, ref SegmData[Index].BoundingBox.ViewRect);
            SegmData[Index].BoundingBox.Visible = true;

            int width = SegmData[Index].BoundingBox.RealRect.Width;
            int height = SegmData[Index].BoundingBox.RealRect.Height;
            byte[] scannerLFSBuff = null;
            try
            {
                // The buffer holds one byte per pixel of the region. For example, a box of 400 by
                // 200 needs 80000 bytes; if allocation throws, the error is recorded and
                // ScanResult is set to failure.
                scannerLFSBuff = new byte[width * height];
            }
            catch (Exception ex)
            {
                MSGUIRef.SetError(ex.Message + " in FindInterdigitalArea", 0);
                ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                return;
            }
            // Copies the box from the full frame into the buffer at offset 0,0, with the
            // destination the same size as the region.
            BRATETIA.CopyRawImageRegionIntoRawImage(FramePtr, (int)ImageSizeX, (int)ImageSizeY,
                InterdigL, InterdigT, width, height, ref scannerLFSBuff, width, height, 0, 0);

            List<LFS_NET_WRAPPER.NW_LFS_MINUTIA> segmentMinutiae = null;

            SegmData[Index].GBQuality = QualityMap;
            // GetNFIQQuality is called here for its minutiae output; the slot's NFIQQuality is
            // then derived from QualityMap.
            GetNFIQQuality(scannerLFSBuff, width, height, out segmentMinutiae);
            SegmData[Index].NFIQQuality = GBQualityToNFIQ(QualityMap);

            // The first capture of this area registers its minutiae, and each later capture of the
            // same area is compared against them. A mismatch clears SequenceCheckResult, which
            // this method never sets back to true.
            int SeqCheckIndex = FindSequenceCheckSameFinger(FingerId);
            if (SeqCheckIndex == -1)
            {
                MSGUIRef.AddSequenceCheckItem(FingerId, ScannedObject.ScannedObjectID, segmentMinutiae);
            }
            else
            {
                if (!CheckSequence(FingerId, segmentMinutiae))
                {
                    SequenceCheckResult = false;
                }
            }

            // The interdigital area uses its own completeness threshold, separate from the
            // fingerprint one.
            if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectIncompletePattern))
            {
                if (InterdigCompletness < MSGUIRef.CfgData.InterdigitalCompletenessThreshold)
                {
                    SegmData[Index].IncompletePatternDetected = true;
                    PostProcessDiag |= PostProcessDiagnostic.Diag_IncompletePattern;
                }
            }
        }

        /// <summary>
        /// Locates the finger-phalanges area of the upper palm and fills the slot for the matching
        /// hand with its box, quality and completeness state.
        /// </summary>
        void FindFingerPhalangesArea()
        {
            int LeftB;
            int RightB;
            int TopB;
            int BottomB;
            int Completness = 0;
            int QualityMap = 0;

            // A LeftB of -1 means the area was not found; the other outputs are read the same way
            // as for the interdigital area.
            GBFINIMG_NET_WRAPPER.NW_GBFINIMG_ProcessImage.GBFINIMG_GetUpperPalmFingerPhalangesBoundingBox(out LeftB, out RightB, out TopB, out BottomB, out Completness, out QualityMap);
            string FingerId;
            int index;

            // Scanned object 26 uses LeftFingerPhalanges. Every other object uses RightFingerPhalanges.
            if (ScannedObject.ScannedObjectID == 26)
            {
                FingerId = HandPart.LeftFingerPhalanges;
            }
            else
            {
                FingerId = HandPart.RightFingerPhalanges;
            }

            index = IndexOfFingerSegm(FingerId);

            // Unlike the interdigital case, a missing phalanges area adds the incomplete-pattern
            // diagnostic rather than a separate missing-area flag.
            if (LeftB == -1)
            {
                SegmData[index].Found = false;
                IncompletePatternDetected = true;
                PostProcessDiag |= PostProcessDiagnostic.Diag_IncompletePattern;
                return;
            }

            SegmData[index].Found = true;
            SegmData[index].BoundingBox.RealRect.X = LeftB;
            SegmData[index].BoundingBox.RealRect.Y = TopB;
            SegmData[index].BoundingBox.RealRect.Width = RightB - LeftB;
            SegmData[index].BoundingBox.RealRect.Height = BottomB - TopB;
            RealToViewRect(SegmData[index].BoundingBox.RealRect, ref SegmData[index].BoundingBox.ViewRect);
            SegmData[index].BoundingBox.Visible = true;

            int width = SegmData[index].BoundingBox.RealRect.Width;
            int height = SegmData[index].BoundingBox.RealRect.Height;

            byte[] scannerLFSBuff = null;
            try
            {
                // Same per-pixel buffer size as for the interdigital area; if allocation fails,
                // the error is recorded and ScanResult is set to failure before returning.
                scannerLFSBuff = new byte[width * height];
            }
            catch (Exception ex)
            {
                MSGUIRef.SetError(ex.Message + " in FindFingerPhalangesArea", 0);
                ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
                return;
            }
            BRATETIA.CopyRawImageRegionIntoRawImage(FramePtr, (int)ImageSizeX, (int)ImageSizeY,
                LeftB, TopB, width, height, ref scannerLFSBuff, width, height, 0, 0);

            // Both quality values come from the library's QualityMap.
            SegmData[index].GBQuality = QualityMap;
            SegmData[index].NFIQQuality = GBQualityToNFIQ(QualityMap);

            // The phalanges completeness is compared against its own configured threshold.
            if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.DetectIncompletePattern))
            {
                if (Completness < MSGUIRef.CfgData.FingerPhalangesCompletenessThreshold)
                {
                    SegmData[index].IncompletePatternDetected = true;
                    PostProcessDiag |= PostProcessDiagnostic.Diag_IncompletePattern;
                }
            }
        }
        #endregion private_methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only when disposing; the base class always
            // gets the call.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
