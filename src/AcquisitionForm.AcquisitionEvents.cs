/*
 * Drives one fingerprint or palm capture on this form by reacting to the scanner library's
 * acquisition callbacks. ShowScanningOptions first lists which requested options the scanner
 * supports. OnScannerStarted then arms the UI and the clipping region, OnPreviewPhaseEnd marks the
 * switch to full capture, and OnValidFrameAcquired renders each frame along with its feedback.
 * OnAcquisitionEnd finalizes, segments or processes the image and offers accept or repeat. The
 * handlers share form state such as Acquiring, PreviewPhase, Contrast, LastDiagnostic, FramePtr
 * and ScanResult. Once OnAcquisitionError sets a failure ScanResult, the frame and end handlers
 * return 0 without doing any work.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MELVENIX
{
	partial class AcquisitionForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Compares the options requested in MSGUIRef.AcquisitionOptions and SessionOptions with
		/// the scanner's SupportedOptions mask and adds one line per topic to listViewMessages. A
		/// requested option the scanner lacks gets a Warning icon, and a plain status gets an Info
		/// icon.
		/// </summary>
		private void ShowScanningOptions(uint SupportedOptions)
		{
			// Full-resolution preview produces a message only when it is requested and
			// unsupported; when it is supported, nothing is listed.
			if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview))
			{
				// GBMS_SCAN_OPTION_NO_FULL_RES_PREVIEW
				if(!BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_NO_FULL_RES_PREVIEW))
				{
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_Full_Res_Preview"), "Warning.bmp");
				}
					
			}

			// Autocapture options
			if(!BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
			{
				// Autocapture-Scan
				if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Autocapture))
				{
					// GBMS_SCAN_OPTION_AUTOCAPTURE
					if(BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_AUTOCAPTURE))
					{
						// The autocapture messages apply only to non-rolled objects, because
						// rolled objects are handled in the roll preview section below.
						listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Autocapture"), "Info.bmp");
					}
					else
					{
						listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_Autocapture"), "Warning.bmp");
					}
				}
				else
				{
					// Manual scan
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_Autocapture"), "Info.bmp");
				}
			}

			// Roll preview options
			if(BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
			{
				// When NoRollPreview is set and the scanner also supports scanning acceleration, the roll has no
				// preview, and the other roll preview messages are skipped.
				if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.NoRollPreview) && BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_PERFORM_SCANNING_ACCELERATION))
				{	
					// This branch takes precedence over the manual-stop and preview-type branches,
					// so a roll gets exactly one preview message.
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_Roll_Preview"), "Info.bmp");
				}
				else if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RollPreviewManualStop))
				{
					// GBMS_SCAN_OPTION_ROLL_SIDE_DETECTION_ENABLED
					if(BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_ROLL_SIDE_DETECTION_ENABLED))
					{
						// Manual stop of the roll preview depends on the scanner supporting roll
						// side detection; without that support, a warning is shown instead.
						listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Roll_Preview_Manual_Stop"), "Info.bmp");
					}
					else
					{
						listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_Roll_Preview_Manual_Stop"), "Warning.bmp");
					}
				}
				else
				{
					// Preview on
					if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RollPreviewType))
					{
						// When the RollPreviewType bit is set, the center preview message is
						// shown; when it is clear, the side preview message is shown.
						listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Roll_Preview_Center"), "Info.bmp");
					}
					else
					{
						listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Roll_Preview_Side"), "Info.bmp");
					}
				}
			}

			// High-speed preview
			if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.HighSpeedPreview))
			{
				// GBMS_SCAN_OPTION_FAST_EVAL
				if(!BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_FAST_EVAL))
				{
					// High-speed preview, like full-resolution preview, warns only when the fast
					// evaluation scan option is missing.
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_High_Speed_Preview"), "Warning.bmp");
				}
					
			}

			// Block autocapture
			if(!BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
			{
				// Block autocapture support is read from MSGUIRef.BlockAutocaptureSupported rather
				// than from SupportedOptions, and rolled objects are excluded.
				if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.BlockAutocapture))
				{
					if(!MSGUIRef.BlockAutocaptureSupported)
					{
						listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_BlockAutocpature"), "Warning.bmp");
					}
				}
					
			}

			// Segmentation options
			if(BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsJoint(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
			{
				// Segmentation status is reported only for slaps, joints and upper palms, and it
				// is reported whether segmentation is on or off.
				if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
				{
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Segmentation_On"), "Info.bmp");
				}
				else
				{
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Segmentation_Off"), "Info.bmp");
				}
					
			}

			// Sequence check
			if(BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.SequenceCheck))
			{
				// The sequence check is a session option, so exactly one of its two messages is
				// listed for every scanned object.
				listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Sequence_Check_ON"), "Info.bmp");
			}
			else
			{
				listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Sequence_Check_OFF"), "Info.bmp");
			}

			if(BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.AutoClearOutsideRoll))
			{
				listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Auto_Clear_Outside_Roll_Active"), "Info.bmp");
			}

			// This warns only when dry finger enhancement is requested in the session and MSGUIRef
			// reports it as unsupported.
			if(!MSGUIRef.DryFingerImageEnhancementSupported && BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.DryFingerImageEnhancement))
			{
				listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_Dry_Finger_Image_Enhancement"), "Warning.bmp");
			}

			// Roll area adaptation is checked only for rolled objects with the option requested.
			// The forced direction messages below are also nested here, so they appear only in
			// that case.
			if(BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.AdaptRollAreaPosition))
			{
				if(BRATETIA.CheckMask(SupportedOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_ADAPT_ROLL_AREA_POSITION))
				{
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Adapt_Roll_Area_Position_Active"), "Info.bmp");
				}
				else
				{
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_No_Adapt_Roll_Area_Position"), "Warning.bmp");
				}


				// Only ToLeft and ToRight add a message; any other AdaptiveRollDir value lists
				// nothing.
				if(MSGUIRef.AdaptiveRollDir == BRATETIA.AdaptiveRollDirection.ToLeft)
				{
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Roll_Direction_Forced_To_LEFT"), "Info.bmp");
				}
				else if(MSGUIRef.AdaptiveRollDir == BRATETIA.AdaptiveRollDirection.ToRight)
				{
					listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Roll_Direction_Forced_To_RIGHT"), "Info.bmp");
				}
			}
		}

		/// <summary>
		/// Clears Acquiring and records the library error code through MSGUIRef.SetError. It then
		/// sets ScanResult to failure, which makes OnValidFrameAcquired and OnAcquisitionEnd return
		/// 0 without acting on later events.
		/// </summary>
		private int OnAcquisitionError(int GetFrameErrorCode)
		{
			Acquiring = false;
			MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("Acquisition error", GetFrameErrorCode), GetFrameErrorCode);
			ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
			return 0;
		}

		/// <summary>
		/// Runs when the scanner starts and puts the form into the acquiring, preview state. It
		/// returns 1 on success and 0 after it has recorded an error and cleared Acquiring.
		/// </summary>
		private int OnScannerStarted()
		{
			Acquiring = true;
			PreviewPhase = true;
			btnSkip.Enabled = true;
			// Back is enabled only when more than one acquisition is in progress; Skip, Break and
			// Stop are always enabled here.
			if(!SingleAcquisition) btnBack.Enabled = true;
			btnBreak.Enabled = true;
			btnStop.Enabled = true;
			btnStop.Focus();

			// The clipping rectangle starts at the scanned object's full image size.
			// AdjustProportion runs before the size is sent to the library, so the on-screen
			// proportions are ready before the first frame.
			ClippingRect.RealRect.Width = (int)ScannedObject.ImageSizeX;
			ClippingRect.RealRect.Height = (int)ScannedObject.ImageSizeY;
			AdjustProportion();
			// A nonzero result is treated as failure: the error is recorded with that code,
			// ScanResult is set to failure, and acquisition is marked stopped.
			int Res = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ScannerStartedRoutines.GBMSAPI_NET_SetClippingRegionSize((uint)ClippingRect.RealRect.Width, (uint)ClippingRect.RealRect.Height);
			if(Res != 0)
			{
				
				MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_SetClippingRegionSize", Res), Res);
				ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
				Acquiring = false;
				return 0;
			}

			// Optional callback
			if(MSGUIRef.AfterStartCallbackRef != null && !MSGUIRef.AfterStartCallbackRef(MSGUIRef.AfterStartCallbackParam))
			{
				// The after-start callback is optional; a null reference skips it. When the
				// callback returns false, startup is aborted with the form's own error code
				// instead of a library code.
				MSGUIRef.SetError(MSGUIRef.GetLocalizedString("Msg_AfterStartCallback_Failed"), BRATETIA.ErrorCodes.BRATETIA_ERR_AfterStartCallback_Failed);
				ScanResult = BRATETIA.ReturnCodes.Ret_Failure;
				Acquiring = false;
				return 0;
			}

			return 1;
		}

		/// <summary>
		/// For non-rolled objects, the acquiring message is shown and Application.DoEvents lets it
		/// paint before full capture begins.
		/// </summary>
		private int OnPreviewPhaseEnd()
		{
			if(!BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
			{
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Acquiring_Image"), false);
				Application.DoEvents();
			}

			// The roll preview end sound needs three things: a rolled object, a sound option that
			// requests it, and a scan run without the scanning acceleration option. It uses the
			// scanner's sound device when one is present and falls back to DSBeep otherwise.
			if(BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && !BRATETIA.CheckMask(ScanOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_PERFORM_SCANNING_ACCELERATION) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.SoundOnRollPreviewEnd))
			{
				if(SoundPresent)
				{
					GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_Sound(12, 1, 1); // SD_IDLE
				}
				else
				{
					DSBeep(700, 200);
				}
			}

			return 1;
		}

		/// <summary>
		/// Called for every valid frame; it returns 0 if an earlier event already set a failure
		/// ScanResult and 1 otherwise. The frame goes into the preview or the full bitmap, and then
		/// the UI feedback, block-autocapture state, contrast, clipping, stripe and live
		/// segmentation displays are updated from the frame and the diagnostics.
		/// </summary>
		private int OnValidFrameAcquired
			(uint EventInfo, byte[] FramePtr, int FrameSizeX, int FrameSizeY, double CurrentFrameRate, double NominalFrameRate, uint GB_Diagnostic, bool AcquisitionEnd)
		{
			// Frames that arrive after an error or abort are ignored, so a failure result is never
			// overwritten by later drawing.
			if(ScanResult != BRATETIA.GBMS_GUI_SCAN_ONGOING_OK) return 0;

			FrameCounter++;
			bool ImageSizeChanged = false;
			// The stored image size follows the frame size. A change triggers AdjustProportion and
			// a repaint further down, once the new pixels are in the bitmap.
			if(ImageSizeX != FrameSizeX || ImageSizeY != FrameSizeY)
			{
				ImageSizeX = (uint)FrameSizeX;
				ImageSizeY = (uint)FrameSizeY;
				ImageSizeChanged = true;
			}
			// The first valid scanning frame ends the preview phase, and every later frame is
			// treated as full resolution.
			if(BRATETIA.CheckMask(EventInfo, BRATETIA.EventInformationMask.GBMS_EVENT_FIRST_VALID_SCANNING_FRAME))
			{
				PreviewPhase = false;
			}


			// --------- Copy the frame into the image box ----------

			if(PreviewPhase)
			{
				// This modality mixes Full and Preview, so each preview frame says which it is.
				FullResImage = BRATETIA.CheckMask(EventInfo, BRATETIA.EventInformationMask.GBMS_EVENT_FULL_RES_PREVIEW_INFO);
			}
			else
			{
				// After the preview phase every frame goes to bmpImage.
				FullResImage = true;
			}

			// The last frame buffer is kept on the form, so that OnAcquisitionEnd can finalize it
			// in place and copy it into bmpImage.
			this.FramePtr = FramePtr;
			if(!FullResImage)
			{
				BRATETIA.CopyRawImageIntoBitmap(FramePtr, ref bmpPreviewImage);
			}
			else
			{
				BRATETIA.CopyRawImageIntoBitmap(FramePtr, ref bmpImage);
			}
			
			// For example, a frame of 800x750 after frames of 1600x1500 sets ImageSizeChanged, and
			// the proportions are recomputed only on that frame.
			if(ImageSizeChanged)
			{
				AdjustProportion();
				pboxImage.Refresh();
			}


			// --------- UI customizations ----------

			// scanned object
			if(lblScannedObject.Text == "")
			{
				// This block runs while the label is empty, so the object name, pictogram and
				// preview message are set up on the first frame that reaches here.
				lblScannedObject.Text = GetScannedObjectName();
				ShowScannedObjectPictogram();

				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Preview"), false);
				Application.DoEvents();
			}

			// Frame rate
			if(NominalFrameRate != 0.0) ShowFrameRate(CurrentFrameRate, NominalFrameRate);
				
			// diagnostics
			LastDiagnostic = GB_Diagnostic;
			// Diagnostic masking 
			LastDiagnostic &= ~MSGUIRef.CfgData.IgnoreDiagnosticMask;

			// The diagnostic shown is the frame diagnostic with the ignored bits cleared; for
			// example, 0x6 with an ignore mask of 0x4 leaves 0x2. Only the first matching roll
			// warning is shown, in the order left, right, start, end.
			if(BRATETIA.CheckMask(LastDiagnostic, BRATETIA.RollInfoMask.GB_WARNING_RO_POSSIBLE_ROLL_LEFT_CHANGE))
			{
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Roll_Left"), false);
			}
			else if(BRATETIA.CheckMask(LastDiagnostic, BRATETIA.RollInfoMask.GB_WARNING_RO_POSSIBLE_ROLL_RIGHT_CHANGE))
			{
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Roll_Right"), false);
			}
			else if(BRATETIA.CheckMask(LastDiagnostic, BRATETIA.RollInfoMask.GB_WARNING_RO_POSSIBLE_ROLL_START_CHANGE))
			{
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Roll_Down"), false);
			}
			else if(BRATETIA.CheckMask(LastDiagnostic, BRATETIA.RollInfoMask.GB_WARNING_RO_POSSIBLE_ROLL_END_CHANGE))
			{
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Roll_Up"), false);
			}


			// Block Autocapture

			// GBMS_OPT_AUTOCAPTURE does no longer refer to auto-capture but to autoscan, so it can be used also for manual scan
			if(!BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(ScanOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_AUTOCAPTURE) &&
						BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.BlockAutocapture) && MSGUIRef.BlockAutocaptureSupported && !AcquisitionEnd)
			{
				// This test uses the unmasked GB_Diagnostic. It also uses the Contrast value read
				// on an earlier frame, because the current frame's contrast is fetched only
				// further below. Autocapture stays blocked while any BlockAutoCaptureMask bit is
				// set, or while the contrast is under ContrastThreshold2 when the contrast
				// criterion is enabled.
				if(BRATETIA.CheckMask(GB_Diagnostic, MSGUIRef.CfgData.BlockAutoCaptureMask) ||
					(MSGUIRef.CfgData.BlockAutoCaptureContrast && Contrast < ScannedObject.ContrastThreshold2))
				{

					BlockAutoCapture();
				}
				else
				{
					UnblockAutoCapture();
				}
			}
				
			// Contrast progress bar
			if(!BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
			{
				// Contrast is always > 0 for rolls
				GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_GetFingerprintContrast(out Contrast);
				// For rolled objects the contrast is not read, so Contrast keeps whatever value it
				// last held.
				thresholdProgressBarContrast.SetValue(Contrast);
			}

			// Lower palm completeness
			if(BRATETIA.IsLowerPalm(ScannedObject.ScannedObjectID) && PalmCompletenessSupported)
			{
				// Completeness is read only for lower palms on scanners that report palm
				// completeness support.
				GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_GetLowerHalfPalmCompleteness(out PalmCompleteness);
				thresholdProgressBarCompleteness.SetValue(PalmCompleteness);
			}

			if(!BRATETIA.IsRolled(ScannedObject.ScannedObjectID) || AcquisitionEnd)
			{
				int RectCoordX, RectCoordY;
				uint RectWidth, RectHeight;
				// For non-rolled objects the clipping rectangle follows the library every frame.
				// For rolls it is fetched only on the final frame.
				GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_GetClippingRegionPosition(
					out RectCoordX, out RectCoordY, out RectWidth, out RectHeight);
				ShowClipRectangle(RectCoordX, RectCoordY, RectWidth, RectHeight);
			}
			
			// Stripe location for roll
			if(BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && MSGUIRef.RollStripeSupported &&
					BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.EnableRollStripeFeedback) && ScanArea != BRATETIA.ScanAreaValues.GBMS_SCAN_AREA_CORNER && !PreviewPhase)
			{
				int RectCoordX, CurrStripeCoord;
				GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_ROLL_GetCurrentStripeCoord(out RectCoordX, out CurrStripeCoord);
				// The stripe spans from the clip's left edge to the current stripe coordinate,
				// over the full image height; for example, 100 and 340 give a stripe 240 pixels
				// wide.
				ShowStripeRectangle(RectCoordX, 0, (uint)(CurrStripeCoord - RectCoordX), ImageSizeY);
			}
		
			// Live segmentation
			if(BRATETIA.IsSlap(ScannedObject.ScannedObjectID) && !AcquisitionEnd && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation) 
				&& BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.LiveSegmentsEval) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview))
			{
				// Zero contrast means no object is present. Segments, the post-process diagnostic
				// (saved first into PrevPostProcessDiag), the finger LEDs and the live
				// segmentation stopwatch are all cleared, so timing restarts when a finger is
				// placed again.
				if(Contrast == 0)
				{
					ResetSegments();
					PrevPostProcessDiag = PostProcessDiag;
					PostProcessDiag = 0;
					if(LedPresent)
					{
						GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(GetIndicatorMask(ScannedObject.ScannedObjectID), BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_OFF, false);
					}
					if(LiveSegmStartTime.IsRunning)
					{
						LiveSegmStartTime.Reset();
					}
				}
				else
				{
					if(!LiveSegmStartTime.IsRunning)
					{
						LiveSegmStartTime.Start();
					}

						// Live segmentation runs on every frame with nonzero contrast. Its result
						// controls blocking only when autocapture, block autocapture and scanner
						// support are all present.
						bool SegmResult = LiveSegmentation();

						if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Autocapture) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.BlockAutocapture) && MSGUIRef.BlockAutocaptureSupported)
						{
							if(!SegmResult)
							{
								// LiveSegmQualityEvalTimeout is in seconds and 0 disables it; for
								// example, a value of 3 unblocks autocapture once segmentation has
								// failed for more than 3000 ms since contact began. Until then,
								// autocapture stays blocked.
								if(MSGUIRef.CfgData.LiveSegmQualityEvalTimeout != 0 && LiveSegmStartTime.ElapsedMilliseconds > MSGUIRef.CfgData.LiveSegmQualityEvalTimeout * 1000)
								{
									LiveSegmStartTime.Stop();
									UnblockAutoCapture();
									AddMessageToList(MSGUIRef.GetLocalizedString("Msg_Live_Segm_Eval_Timeout"), "Warning.bmp");
								}
								else 
								{
									BlockAutoCapture();
								}
							}
							else
							{
								// Center and size ok
								UnblockAutoCapture();
							}
						}
				}
			}

			
			// The diagnostic display and the image box are refreshed last, after all overlays for
			// this frame have been updated.
			DisplayDiagnostic();
			pboxImage.Refresh();

			return 1;
		}

		/// <summary>
		/// Tells the library to hold autocapture and lists the blocked warning. With LEDs present,
		/// it shows orange indicators when LED color feedback is configured and starts LED blinking
		/// otherwise.
		/// </summary>
		private void BlockAutoCapture()
		{
			GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_SetAutoCaptureBlocking(true);
			if(LedPresent)
			{
				// LED feedback is skipped when a slap is live-segmented with segmentation, live
				// segment evaluation and full resolution preview all enabled, because in that mode
				// the live segmentation path handles the indicators.
				if(!(BRATETIA.IsSlap(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation) 
								&& BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.LiveSegmentsEval) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview)))
				{
					if(MSGUIRef.CfgData.BlockAutocaptureLedColorFeedback)
					{
						GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(GetIndicatorMask(ScannedObject.ScannedObjectID),
							BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_ORANGE_ON, true);
					}
					else
					{
						GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_VUI_LED_BlinkDuringAcquisition(BRATETIA.LedSignal.GBVUI_LED_SIGNAL_ACTIVE);
					}
				}
			}

			AddMessageToList(MSGUIRef.GetLocalizedString("Msg_Autocapture_Blocked"), "Warning.bmp");
		}

		/// <summary>
		/// Reverses BlockAutoCapture: it releases the library hold, restores the LEDs and removes
		/// the blocked warning from the list.
		/// </summary>
		private void UnblockAutoCapture()
		{
			GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_SetAutoCaptureBlocking(false);
			if(LedPresent)
			{
				if(!(BRATETIA.IsSlap(ScannedObject.ScannedObjectID) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation) 
								&& BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.LiveSegmentsEval) && BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.FullResPreview)))
				{
					if(MSGUIRef.CfgData.BlockAutocaptureLedColorFeedback)
					{
						int DefaultPhaseDuration;
						GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_GetAutoCapturePhase(out DefaultPhaseDuration);
						// The LEDs are switched off when the autocapture phase value is 1 and set
						// to green for any other value.
						if(DefaultPhaseDuration == 1)
						{
							// Clarify color
							GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(GetIndicatorMask(ScannedObject.ScannedObjectID),
								BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_OFF, false);
						}
						else
						{
							// Set green
							GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(GetIndicatorMask(ScannedObject.ScannedObjectID),
								BRATETIA.FingerIndicatorValues.SET_GBMS_GUI_FINGER_INDICATOR_GREEN_ON, true);
						}
					}
					else
					{
						GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ValidFrameAcquiredRoutines.GBMSAPI_NET_VUI_LED_BlinkDuringAcquisition(BRATETIA.LedSignal.GBVUI_LED_SIGNAL_INACTIVE);
					}
				}
			}
			RemoveMessageFromList(MSGUIRef.GetLocalizedString("Msg_Autocapture_Blocked"));
		}

		private int OnAcquisitionEnd(bool AutomaticStop, bool Timeout)
		{
			Acquiring = false;
			ToDoFinalization = false;

			// Correct scan result set by specific event has to be passed
			if(ScanResult != BRATETIA.GBMS_GUI_SCAN_ONGOING_OK) return 0;


			// UI Manipulations
			btnStop.Enabled = false;
			// Rotation becomes available once the scan stops, and the roll stripe overlay is
			// hidden.
			panRotate180.Enabled = true;
			if(StripeRect.Visible) StripeRect.Visible = false;

			DisplayMessage("", false);
			if(LCDPresent)
			{
				GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(21, 0);
			}


			// Error checking
			if(Timeout)
			{
				// Timeout takes precedence over every other check and skips finalization entirely;
				// only repeat is offered.
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Acquisition_Timeout"), true);
				if(LCDPresent) GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(74, 0); // Acquisition timeout

				btnRepeat.Enabled = true; btnRepeat.Focus();
				if(PedalPresent) StartListenPedal(PedalTestConditions.PedalPressing); // Enable repeat only
				if(LCDPresent) ListenerTimer.Enabled = true;

				return 1;
			}

			// Stopping a scan before autocapture fired only adds a warning, and processing still
			// continues.
			if(BRATETIA.CheckMask(ScanOptions, BRATETIA.ScanOptionsList.GBMS_SCAN_OPTION_AUTOCAPTURE) && !AutomaticStop)
			{
				// Stop hit before autocapture
				listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Stop_Before_Autocapture"), "Warning.bmp");
			}

			// A rolled object that was stopped by hand is incomplete, so repeat is the only option
			// offered.
			if(BRATETIA.IsRolled(ScannedObject.ScannedObjectID) && !AutomaticStop)
			{
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Rotation_Not_Completed"), true);
				if(LCDPresent) GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(28, 0); // Manual Stop: repeat acquisition

				btnRepeat.Enabled = true; btnRepeat.Focus();
				if(PedalPresent) StartListenPedal(PedalTestConditions.PedalPressing); // Enable repeat only
				if(LCDPresent) ListenerTimer.Enabled = true;

				return 1;
			}

			// Zero contrast on a non-rolled object means nothing was detected. Segments are reset
			// and only repeat is offered.
			if(Contrast == 0 && !BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
			{
				ResetSegments();
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_No_Object_Detected"), true);
				if(LCDPresent) GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(26, 0); // No object detected

				btnRepeat.Enabled = true; btnRepeat.Focus();
				if(PedalPresent) StartListenPedal(PedalTestConditions.PedalPressing); // Enable repeat only
				if(LCDPresent) ListenerTimer.Enabled = true;

				return 1;
			}


			// Finalization
			if(!BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
			{
				// The completion sound plays for non-rolled objects when the Sound option is set,
				// using the device sound if present and DSBeep otherwise.
				if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Sound))
				{
					if(SoundPresent)
					{
						GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_Sound(50, 2, 1); // SD_WORKING
					}
					else
					{
						DSBeep(700, 100);
					}
				}

				// GB_GUI_ImageFinalization
				if(!BRATETIA.CheckMask(LastDiagnostic, BRATETIA.VerificationDiagnosticMask.GB_DIAG_TOO_DRY) && !BRATETIA.CheckMask(LastDiagnostic, BRATETIA.VerificationDiagnosticMask.GB_DIAG_TOO_LIGHT))
				{
					ToDoFinalization = true;
					GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_EndAcquisitionRoutines.GBMSAPI_NET_ImageFinalization(FramePtr);
					BRATETIA.CopyRawImageIntoBitmap(FramePtr, ref bmpImage);
					pboxImage.Refresh();
				}
			}


			// UI Customizations

			// Palm: contrast level
			if(BRATETIA.IsPalm(ScannedObject.ScannedObjectID) && LCDPresent && !BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.CaptureOpt.GBMS_OPT_HIDE_THRESHOLDS_BAR))
			{
				// The palm contrast limit and value go to the LCD stop screen unless dry finger
				// enhancement is supported and the contact evaluation mode is DryWetWarning. The
				// intermediate limit is sent only when the LCD supports it.
				if(!MSGUIRef.DryFingerImageEnhancementSupported || MSGUIRef.FingerContactEvalMode != BRATETIA.FingerContactEvaluationMode.DryWetWarning)
				{
				
					GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetContrastLimitOnStopScreen((byte)ScannedObject.ContrastThreshold2);
					if(LCDMidLimitSupported)
					{
						GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetContrastIntermediateLimitOnStopScreen((byte)ScannedObject.ContrastThreshold1);
					}
					GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetContrastValueOnStopScreen(Contrast);
				}
			}

			// Roll: display info
			if(BRATETIA.IsRolled(ScannedObject.ScannedObjectID))
			{
				GetRolledInfo();
			}

			// Slaps, upper palm
			if(BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
			{
				if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Segmentation))
				{
					// With segmentation on, missing fingers are warned about first, then segments
					// are cleared and recomputed; the clip is centered on the boxes only when
					// segmentation succeeded and the clip is visible.
					if(CheckUnavailableFingers())
					{
						listViewMessages.Items.Add(MSGUIRef.GetLocalizedString("Msg_Unavailable_Fingers"), "Warning.bmp");
					}

					DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Processing"), false);
					Application.DoEvents();
					if(LCDPresent) GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(65, 0); // Processing
					ResetSegments(true);
					SegmentationResult = DoSegmentation(false, false);
					if(ClippingRect.Visible && SegmentationResult)
					{
						CenterClipWithBoxes();
					}
				}
			}
			else if(MSGUIRef.CfgData.QualityAlgorithm == BRATETIA.QualityAlgorithms.GBAlgorithm || BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.RemoveHaloLatent) ||
				BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.CaptureOpt.GBMS_OPT_PERFORM_PERSP_DISTORTION_CORR) || BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.CaptureOpt.GBMS_OPT_PROCESS_IMAGE) || 
				BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.CaptureOpt.GBMS_OPT_PROCESS_UPPER_IMAGE) || BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.AutoClearOutsideRoll))
			{
				// Image processing runs for objects that are not slaps or upper palms when the GB
				// quality algorithm or any of the listed processing options is selected; when none
				// is set, ProcessImageResult is simply true.
				DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Processing"), false);
				Application.DoEvents();
				if(LCDPresent) GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(65, 0); // Processing

				ProcessImageResult = ProcessImage();
			}
			else
			{
				ProcessImageResult = true;
			}


			// UI Customizations
			DisplayMessage("", false);
			// The processing message is cleared on the screen and the LCD after segmentation or
			// processing, and the finished sound plays when enabled.
			if(LCDPresent) GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(21, 0);
			Application.DoEvents();
			if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Sound))
			{
				if(SoundPresent)
				{
					GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_Sound(50, 2, 1); // SD_WORKING
				}
				else
				{
					DSBeep(500, 100);
				}
			}
			DisplayDiagnostic();


			// Display accept/reject
			btnRepeat.Enabled = true;
			// Repeat is enabled before CheckResult decides acceptance, so repeat stays available
			// whatever the outcome.
			bool Accepted = CheckResult();
			if(BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Autoaccept))
			{
				if(Accepted)
				{
					// With Autoaccept on, an accepted result is handled through the same handler
					// as a real Accept click, passing null event arguments.
					btnAccept_Click(this, null); // Give a simulated click (will call ScanForm.Hide())
				}
				else
				{
					// A rejected result under Autoaccept leaves the form open with a message, and
					// the pedal and LCD listeners are started as on the manual path.
					DisplayMessage(MSGUIRef.GetLocalizedString("Msg_No_Autoaccept"), true);
					Application.DoEvents();
					if(LCDPresent) GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(20, 0); // Autoaccept failed, continue manually

					if(PedalPresent) StartListenPedal(PedalTestConditions.PedalPressing); // Enable repeat only
					if(LCDPresent) ListenerTimer.Enabled = true;
				}
			}
			else
			{
				// Without Autoaccept, the user decides; the pedal and LCD listeners are enabled to
				// take that input.
				if(PedalPresent) StartListenPedal(PedalTestConditions.PedalPressing); // Enable repeat only
				if(LCDPresent) ListenerTimer.Enabled = true;
			}

			return 1;
		}

	}
}
