/*
 * Handles the acquisition form's user actions and status display: segment context-menu edits,
 * confirmation dialogs for skip, break and back, localised captions, frame-rate and message
 * feedback, the clip and stripe overlays, the diagnostic list, and per-segment quality and results
 * for the caller. The skip, break and back buttons, any API failure and the pedal and LCD handlers
 * all report their outcome by writing ScanResult. Segment edits change SegmData and then either
 * rerun DoSegmentation or only redraw pboxImage. Pedal and LCD polling depends on StartListenPedal
 * running first: it seeds PedalInfo with the current pedal state, a start tick and the test
 * condition, and then ListenerTimer_Tick polls each device until a handler ends listening.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GBMSAPI_NET;
using GBFINIMG_NET_WRAPPER;
using GBNFIQ_NET_WRAPPER;
using LFS_NET_WRAPPER;
using System.Collections.Generic;

namespace MELVENIX
{
    internal partial class AcquisitionForm : Form
	{
		/// <summary>
		/// UI code execution
		/// </summary>
		#region FormManagement

		private void FindSegmMenuItem_Click(object sender, EventArgs e)
		{
			// The menu item's Tag holds the index of the segment to place, and SegmMenuPoint is
			// the view point where the menu was opened.
			int segm = (int)((MenuItem)sender).Tag;
			Rectangle r = new Rectangle(SegmMenuPoint, new Size(0, 0));
			// A zero-size rectangle is converted so that r.X and r.Y become that click point in
			// real image coordinates.
			ViewToRealRect(r, ref r);
			if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
			{
				// For slaps and upper palms only the finger centre is set, and the following
				// segmentation pass rebuilds the bounding boxes around it.
				SegmData[segm].FingerCenterX = r.X;
				SegmData[segm].FingerCenterY = r.Y;
				SegmentationResult = DoSegmentation(true, false);
				CheckResult();
			}
			else if (BRATETIA.IsJoint(ScannedObject.ScannedObjectID))
			{
				// Joints get no segmentation pass, so a fixed 300x300 box is centred on the click.
				// For example, a click at real (400, 500) gives a box from (250, 350) to (550,
				// 650).
				SegmData[segm].Found = true;
				SegmData[segm].BoundingBox.Visible = true;
				SegmData[segm].FingerCenterX = r.X;
				SegmData[segm].FingerCenterY = r.Y;
				SegmData[segm].BoundingBox.RealRect.X = SegmData[segm].FingerCenterX - 150;
				SegmData[segm].BoundingBox.RealRect.Y = SegmData[segm].FingerCenterY - 150;
				SegmData[segm].BoundingBox.RealRect.Width = 300;
				SegmData[segm].BoundingBox.RealRect.Height = 300;
				// The view rectangle must be recomputed from the real one, or the refresh would
				// draw the box in its old place.
				RealToViewRect(SegmData[segm].BoundingBox.RealRect, ref SegmData[segm].BoundingBox.ViewRect);
				pboxImage.Refresh();
			}
		}

		private void btnSkip_Click(object sender, EventArgs e)
		{
			// The button stays disabled while the dialog is open, and it is enabled again only on
			// a path that does not set ScanResult.
			btnSkip.Enabled = false;
			// 2: automatic skip session option
			if (BRATETIA.CheckMask(MSGUIRef.SessionOptions, BRATETIA.SessionOption.AskUnavailabilityReason))
			{
				if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsJoint(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
				{
					// Segment overlays are cleared before the reason dialog opens, so the image
					// under the dialog shows no segments.
					ResetSegments();
					pboxImage.Refresh();
				}
				// On the automatic-skip path a refused unavailability reason enables the button
				// again.
				if (!AskUnavailabilityReason())
				{
					btnSkip.Enabled = true;
					return;
				}
			}
			else
			{
				// When unavailability reasons are not requested, a plain OK/Cancel confirmation is
				// used instead.
				if (MessageBox.Show(MSGUIRef.GetLocalizedString("Msg_Confirm_Skip"),
					MSGUIRef.GetLocalizedString("Dlg_Caption_Confirm"),
					MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
					!= DialogResult.OK)
				{	
					btnSkip.Enabled = true;
					return;
				}
			}
			// ScanResult is set only after the user has confirmed or given a reason.
			ScanResult = BRATETIA.ReturnCodes.Ret_SkipImage;  // skip
		}

		private void btnBreak_Click(object sender, EventArgs e)
		{
			btnBreak.Enabled = false;
			string message;
			// A single acquisition is described to the user as a cancel, and a sequence as a
			// break, but both set the same return code.
			if (SingleAcquisition)
			{
				message = MSGUIRef.GetLocalizedString("Msg_Confirm_Cancel");
			}
			else
			{
				message = MSGUIRef.GetLocalizedString("Msg_Confirm_Break");
			}
			if (MessageBox.Show(message,
					MSGUIRef.GetLocalizedString("Dlg_Caption_Confirm"),
					MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
				!= DialogResult.OK)
			{	
				btnBreak.Enabled = true;
				return;
			}
			ScanResult = BRATETIA.ReturnCodes.Ret_BreakSequence;  // user break
		}

		/// <summary>
		/// Follows the same pattern as skip and break: disable, confirm, then re-enable on cancel
		/// or record Ret_GoBack.
		/// </summary>
		private void btnBack_Click(Object sender, EventArgs e)
		{
			btnBack.Enabled = false;
            if (MessageBox.Show(MSGUIRef.GetLocalizedString("Msg_Confirm_Back"),
                MSGUIRef.GetLocalizedString("Dlg_Caption_Confirm"),
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
                != DialogResult.OK)
            {
                btnBack.Enabled = true;
                return;
            }
			ScanResult = BRATETIA.ReturnCodes.Ret_GoBack;  // back
		}

		private void AcquisitionForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Unless ForceClose is set, closing the window is turned into a break request that
			// goes through the usual confirmation.
			if (!ForceClose)
			{
                e.Cancel = true;  // Non chiudo la form finche' non lo decido
				btnBreak_Click(sender, e);
            }
            // The 1000 dpi rotation buffer is released on every closing attempt, whether or not
            // the close is cancelled above.
            if (MSGUIRef.Resolution1000Dpi)
            {
                Segmentator.NW_GBFINIMG_ReleaseRotationBuffer1000DPI();
            }
		}

		private void mnuRemoveSegm_Click(object sender, EventArgs e)
		{
			// A centre of -1 marks the segment as unplaced, so segmentation for slaps and palms
			// runs without it.
			SegmData[CurrSegmIndex].Found = false;
			SegmData[CurrSegmIndex].FingerCenterX = -1;
			SegmData[CurrSegmIndex].FingerCenterY = -1;
			SegmData[CurrSegmIndex].BoundingBox.Visible = false;
			if (BRATETIA.IsSlap(ScannedObject.ScannedObjectID) || BRATETIA.IsUpperPalm(ScannedObject.ScannedObjectID))
			{
				SegmentationResult = DoSegmentation(true, false);
				CheckResult();
			}
			else
			{
				pboxImage.Refresh();
			}
		}

		private void mnuViewSegm_Click(object sender, EventArgs e)
		{
			// The form is disposed right after its modal dialog returns.
			ViewSegmForm frm = new ViewSegmForm();
			frm.bmpImage = SegmData[CurrSegmIndex].bmpImage;
			frm.Text = SegmData[CurrSegmIndex].FingerText;
			frm.ShowDialog();
			frm.Dispose();
		}

		/// <summary>
		/// All captions are looked up by key through MSGUIRef.GetLocalizedString, so changing a key
		/// here needs a matching localised entry.
		/// </summary>
		private void SetGUIStrings()
		{
			this.Text = MSGUIRef.GetLocalizedString("Acquisition");
			// Buttons tooltip
			toolTipButtons.SetToolTip(btnStop, MSGUIRef.GetLocalizedString("btnStop"));
			toolTipButtons.SetToolTip(btnAccept, MSGUIRef.GetLocalizedString("btnAccept"));
			toolTipButtons.SetToolTip(btnRepeat, MSGUIRef.GetLocalizedString("btnRepeat"));
			toolTipButtons.SetToolTip(btnSkip, MSGUIRef.GetLocalizedString("btnSkip"));
			toolTipButtons.SetToolTip(btnBreak, MSGUIRef.GetLocalizedString("btnBreak"));
			toolTipButtons.SetToolTip(btnBack, MSGUIRef.GetLocalizedString("btnBack"));
			// Group boxes
			grpPersonID.Text = MSGUIRef.GetLocalizedString("Person_ID");
			grpScannedObject.Text = MSGUIRef.GetLocalizedString("Scanned_Object");
			grpScanningInfo.Text = MSGUIRef.GetLocalizedString("Scanning_Info");
			// Scanning Info
			lblFrameRate.Text = MSGUIRef.GetLocalizedString("Frame_Rate");
			lblContrast.Text = MSGUIRef.GetLocalizedString("Contrast");
			grpEvaluation.Text = MSGUIRef.GetLocalizedString("Image_Evaluation");
			lblIAFISQuality.Text = MSGUIRef.GetLocalizedString("IAFIS_Quality");
			lblArtefacs.Text = MSGUIRef.GetLocalizedString("Artefacts");
			lblScanningCompleteness.Text = MSGUIRef.GetLocalizedString("Completeness");
			// List view
			listViewMessages.Columns[0].Text = MSGUIRef.GetLocalizedString("Message");
			// Segmentation Options
			grpDiagnostic.Text = MSGUIRef.GetLocalizedString("Diagnostic");
			mnuRemoveSegm.Text = MSGUIRef.GetLocalizedString("Mnu_Remove_Segm");
			mnuViewSegm.Text = MSGUIRef.GetLocalizedString("Mnu_View_Segm");
            mnuClearOutside.Text = MSGUIRef.GetLocalizedString("Mnu_Clear_Outside");
			// Check
			chkAdvancedView.Text = MSGUIRef.GetLocalizedString("chkAdvancedView");
			grpScanningOptions.Text = MSGUIRef.GetLocalizedString("Scanning_Options");
			chkRotate180.Text = MSGUIRef.GetLocalizedString("Rotate_180");
			chkDryFingerImageEnhancement.Text = MSGUIRef.GetLocalizedString("Dry_Finger_Image_Enhancement");
		}

		private void DisplayMessage(string Message, bool IsError)
		{
			lblMessage.Text = Message;
			if (IsError)
			{
				lblMessage.BackColor = Color.Red;
                // DoEvents lets the red label repaint before the optional sound call runs.
                Application.DoEvents();
				// 4: alarm as beep acquisition option
				if (BRATETIA.CheckMask(MSGUIRef.AcquisitionOptions, BRATETIA.AcquisitionOption.Sound))
				{
					// The device sound routine is used when the scanner reports sound support, and
					// DSBeep is the fallback.
					if (SoundPresent)
					{
						GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_Sound(12, 1, 4);
					}
					else
					{
						DSBeep(250, 1000);
					}
				}
			}
			else
			{
				lblMessage.BackColor = SystemColors.Window;
			}
		}

		private void ShowFrameRate(double CurrentFrameRate, double NominalFrameRate)
		{
			// The label turns red when the current rate is below 80 percent of nominal. For
			// example, with a nominal 10 fps, 7.9 is red and 8.0 is not.
			int THRESHOLD = 80;
			lblCurrentNominalFrameRate.Text = CurrentFrameRate.ToString("#0.##") + "/" + NominalFrameRate.ToString("#0.##");
			if (CurrentFrameRate < (NominalFrameRate * THRESHOLD / 100))
			{
				lblCurrentNominalFrameRate.BackColor = Color.Red;
			}
			else
			{
				lblCurrentNominalFrameRate.BackColor = SystemColors.ButtonFace;
			}
			Application.DoEvents();
		}

		private void ShowClipRectangle(int ClipX, int ClipY, uint ClipSizeX, uint ClipSizeY)
		{
			// The overlay is left unchanged for negative origins, for a clip the size of the full
			// image, and for a 0x0 clip.
			if (ClipX < 0 || ClipY < 0)
			{
				// Not supported
				return;
			}
			if (ClipSizeX == ImageSizeX && ClipSizeY == ImageSizeY)
			{
				// No clip
				return;
			}
			if (ClipSizeX == 0 && ClipSizeY == 0)
			{
				// No clip
				return;
			}
			ClippingRect.RealRect.X = ClipX;
			ClippingRect.RealRect.Y = ClipY;
			// The unsigned sizes are cast to int because Rectangle stores signed values.
			ClippingRect.RealRect.Width = (int)ClipSizeX;
			ClippingRect.RealRect.Height = (int)ClipSizeY;
			RealToViewRect(ClippingRect.RealRect, ref ClippingRect.ViewRect);
			ClippingRect.Visible = true;
		}

		/// <summary>
		/// Unlike the clip overlay, the stripe is always shown, with no checks on its values.
		/// </summary>
		private void ShowStripeRectangle(int StripeX, int StripeY, uint StripeSizeX, uint StripeSizeY)
		{
			StripeRect.RealRect.X = StripeX;
			StripeRect.RealRect.Y = StripeY;
			StripeRect.RealRect.Width = (int)StripeSizeX;
			StripeRect.RealRect.Height = (int)StripeSizeY;
			RealToViewRect(StripeRect.RealRect, ref StripeRect.ViewRect);
			StripeRect.Visible = true;
		}
		#endregion

		private void lstDiag_Click(object sender, EventArgs e)
		{
			// The help button is enabled once a diagnostic is selected, and nothing in this code
			// disables it again.
			if (lstDiag.SelectedIndex != -1)
			{
				btnHelpDiag.Enabled = true;
			}
		}

		private void lstDiag_DoubleClick(object sender, EventArgs e)
		{
			if (lstDiag.SelectedIndex == -1)
			{
				return;
			}
			// The list items are DiagnosticItem objects, and a double-click shows their long text.
			DiagnosticItem item = (DiagnosticItem)lstDiag.Items[lstDiag.SelectedIndex];
			MessageBox.Show(item.LongMessage, MSGUIRef.GetLocalizedString("Dlg_Caption_Information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void btnHelpDiag_Click(object sender, EventArgs e)
		{
			// The help button reuses the double-click handler, so both show the same message.
			lstDiag_DoubleClick(sender, e);
		}

		private void GetRolledInfo()
		{
			int GBResult;
			byte[] GBCompositeImageData;
			uint GBActualRolledMargoSide;
			byte GBCompositeContrast;
			uint GBCompositeHistogram;
			uint GBRotatedCompositeImageErrors;
			uint GBRotatedCompositeImageWarnings;
			// The roll call fills ScannedObject.RolledArtefactSize and MarkerFrame directly
			// through out parameters. Of the remaining outputs, only the contrast is used below.
			GBResult = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_EndAcquisitionRoutines.GBMSAPI_NET_ROLL_GetCompositeImageInfo2(out ScannedObject.RolledArtefactSize, out MarkerFrame, out GBCompositeImageData, out GBActualRolledMargoSide, out GBCompositeContrast, out GBCompositeHistogram, out GBRotatedCompositeImageErrors, out GBRotatedCompositeImageWarnings);
			if (GBResult != 0)
			{
				// On failure the error is recorded and ScanResult becomes Ret_Failure, with no
				// change to the contrast display.
				MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_ROLL_GetCompositeImageInfo", GBResult), GBResult);
				ScanResult = BRATETIA.ReturnCodes.Ret_Failure;  // error
				return;
			}
			Contrast = GBCompositeContrast;
			thresholdProgressBarContrast.SetValue(Contrast);
			pboxImage.Refresh();
		}

		/// <summary>
		/// Returns the NFIQ value together with the minutiae list. Every failure path returns 255
		/// with Minutiae set to null, so callers can tell an error from a real score.
		/// </summary>
		private int GetNFIQQuality(byte[] Frame, int SizeX, int SizeY, out List<NW_LFS_MINUTIA> Minutiae)
		{
			try
			{
				NW_GBNFIQ_ImageQuality_Info_InputData InputData = new NW_GBNFIQ_ImageQuality_Info_InputData();
				Minutiae = null;
				if (MSGUIRef.Resolution1000Dpi)
				{
					// At 1000 dpi the frame is first reduced to 500 dpi, which halves each
					// dimension. For example, 1600x1500 becomes 800x750.
					int GBResult = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ImageProcessingUtilities.GBMSAPI_NET_ConvertImageFrom1000to500DPI(Frame, out InputData.Frame, (uint)SizeX, (uint)SizeY);
					if (GBResult != 0)
					{
						MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_ConvertImageFrom1000to500DPI", GBResult), GBResult);
						ScanResult = BRATETIA.ReturnCodes.Ret_Failure;  // error
						// A conversion failure also sets ScanResult to Ret_Failure, while an
						// exception only returns 255.
						return 255;
					}
					InputData.Width = SizeX / 2;
					InputData.Height = SizeY / 2;
				}
				else
				{
					InputData.Frame = Frame;
					InputData.Width = SizeX;
					InputData.Height = SizeY;
				}
				NW_GBNFIQ_ImageQuality_Info NFIQ = new NW_GBNFIQ_ImageQuality_Info(InputData);
				NW_GBNFIQ_ImageQuality_Info_OutputData OutputData = NFIQ.NW_GBNFIQ_GetImageQuality();
				Minutiae = OutputData.MinInfo;
				return OutputData.NFIQ_Quality;
			}
			catch (Exception)
			{
				Minutiae = null;
				return 255;
			}
		}

		/// <summary>
		/// Returns 0 on success and 1 after showing an error box. All outputs are preset to -1
		/// first, so an exception leaves every output defined.
		/// </summary>
		public int GetSegmentationResult(int Index, int QualityAlgorithmID,
			out bool SegmentAvailable, out int Left, out int Top, out int Right, out int Bottom, out int UnavailabilityReason, out int FingerprintQuality,
			byte[] ImagePtr, out int ImageSizeX, out int ImageSizeY)
		{
			SegmentAvailable = false;
			Left = -1;
			Top = -1;
			Right = -1;
			Bottom = -1;
			FingerprintQuality = -1;
			UnavailabilityReason = -1;
			ImageSizeX = -1;
			ImageSizeY = -1;
			try
			{
				int NumSegm;
				int RealIndex;
				// 4: hand type, 64: sole foot type
				if ((GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) == 4u)
                    || (GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObject.ScannedObjectID) == 64u))
				{
					// Hand and sole-foot objects have four segments, and every other object has
					// two.
					NumSegm = 4;
				}
				else
				{
					NumSegm = 2;
				}
				// 22: left lower palm, 24: right lower palm, 26: foot lower sole
                if ((ScannedObject.ScannedObjectID == 22u) ||
                    (ScannedObject.ScannedObjectID == 24u) ||
                    (ScannedObject.ScannedObjectID == 26u))
				{
					// Palms segments in inverted order (little, ring, middle, index)
					RealIndex = NumSegm - 1 - Index;
				}
				else
				{
					// The index is reversed for lower palms and soles. For example, with four
					// segments, Index 0 maps to RealIndex 3.
					RealIndex = Index;
				}
				ImageSizeX = -1;
				ImageSizeY = -1;
                
				if (RealIndex<0 || RealIndex>= SegmData.Count)
				{
                    MessageBox.Show("SegmentIndex out of bounds", "DEBUG", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }


				// For a found segment the box is returned as Left, Top, Right and Bottom in real
				// coordinates, where Right and Bottom are exclusive edges of the Rectangle.
				if (SegmData[RealIndex].Found)
				{
					SegmentAvailable = true;
					Left = SegmData[RealIndex].BoundingBox.RealRect.Left;
					Top = SegmData[RealIndex].BoundingBox.RealRect.Top;
					Right = SegmData[RealIndex].BoundingBox.RealRect.Right;
					Bottom = SegmData[RealIndex].BoundingBox.RealRect.Bottom;
					// If QualityAlgorithmID matches neither known algorithm, FingerprintQuality
					// stays at -1.
					if (QualityAlgorithmID == BRATETIA.QualityAlgorithms.NFIQAlgorithm)
					{
						// NFIQ
						FingerprintQuality = SegmData[RealIndex].NFIQQuality;
					}
					else if (QualityAlgorithmID == BRATETIA.QualityAlgorithms.GBAlgorithm)
					{
						FingerprintQuality = SegmData[RealIndex].GBQuality;
					}
					UnavailabilityReason = -1;
					// A null ImagePtr means the caller wants no pixels, and the sizes are then
					// returned as -1. Otherwise the bitmap is written into ImagePtr, which must be
					// large enough for Width times Height.
					if (ImagePtr != null)
					{
						ImageSizeX = SegmData[RealIndex].bmpImage.Width;
						ImageSizeY = SegmData[RealIndex].bmpImage.Height;
						BRATETIA.BitmapToRawImage(SegmData[RealIndex].bmpImage, ImagePtr);
					}
					else
					{
						ImageSizeX = -1;
						ImageSizeY = -1;
					}
				}
				else
				{
					SegmentAvailable = false;
					Left = -1;
					Top = -1;
					Right = -1;
					Bottom = -1;
					FingerprintQuality = -1;
					// A missing segment returns the reason stored for it in place of coordinates.
					UnavailabilityReason = SegmData[RealIndex].UnavailabilityReason;
					ImageSizeX = -1;
					ImageSizeY = -1;
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message + " in GetSegmentationResult", MSGUIRef.GetLocalizedString("Dlg_Caption_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 1;
			}
			return 0;
		}

		private void StartListenPedal(int Condition)
		{
			// The current pedal state is read first so that the first timer tick has a baseline to
			// compare against.
			PedalInfo.PressedTime = 0;
			PedalInfo.ReleasedTime = 0;
			GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_CheckPedalState(out PedalInfo.PedalPressed);
			PedalInfo.tStart = Environment.TickCount;
			PedalInfo.Condition = Condition;
			ListenerTimer.Enabled = true;
		}

		private void ListenerTimer_Tick(object sender, EventArgs e)
		{
			bool ContinueListen = true;
			// The timer stays off while checks run, because handlers may pump messages through
			// DoEvents. It is re-enabled only if every present device asks to keep listening.
			ListenerTimer.Enabled = false;
			if (PedalPresent)
			{
				ContinueListen = CheckPedal();
			}
			if (ContinueListen)
			{
				if (LCDPresent)
				{
					ContinueListen = CheckLCDButtons();
				}
			}
			if (ContinueListen)
			{
				ListenerTimer.Enabled = true;
			}
		}

		/// <summary>
		/// Returns false to stop listening. Each call compares the new pedal state with the
		/// previous one, and a change restarts the timing from the current tick.
		/// </summary>
		private bool CheckPedal()
		{
			int tThis;
			bool LastPedalPressed = PedalInfo.PedalPressed;
			int GBResult = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_CheckPedalState(out PedalInfo.PedalPressed);
			if (GBResult != 0)
			{
				MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_CheckPedalState", GBResult), GBResult);
				ScanResult = BRATETIA.ReturnCodes.Ret_Failure;  // error
				return false;
			}
			// Under ReleasePedal, any release ends listening. A press held for 2000 ms or more
			// shows the release warning again on every later tick until the pedal is let go.
			if (PedalInfo.Condition == PedalTestConditions.ReleasePedal)
			{
				// Slaps
				if (!PedalInfo.PedalPressed)
				{
					OnPedalReleased();
					return false;
				}
				else
				{
					if (LastPedalPressed == PedalInfo.PedalPressed)
					{
						// check time
						tThis = Environment.TickCount;
						PedalInfo.PressedTime = tThis - PedalInfo.tStart;
						if (PedalInfo.PressedTime >= 2000)
						{
							OnReleasePedal();
						}
					}
					else
					{
						PedalInfo.tStart = Environment.TickCount;
						PedalInfo.PressedTime = 0;
						PedalInfo.ReleasedTime = 0;
					}
				}
			}
			else if (PedalInfo.Condition == PedalTestConditions.PedalPressing)
			{
				// Palmaresti
				if (LastPedalPressed == PedalInfo.PedalPressed)
				{
					tThis = Environment.TickCount;
					if (PedalInfo.PedalPressed)
					{
						PedalInfo.PressedTime = tThis - PedalInfo.tStart;
					}
					else
					{
						PedalInfo.ReleasedTime = tThis - PedalInfo.tStart;
					}
					// Under PedalPressing, a hold of 2000 ms triggers repeat and stops listening.
					if (PedalInfo.PedalPressed)
					{
						if (PedalInfo.PressedTime >= 2000)
						{
							if (OnLongPedalPressing())
							{
								return false;
							}
						}
					}
				}
				else
				{
					if (!PedalInfo.PedalPressed)
					{
						// The release tick does not update PressedTime, so it holds the last value
						// measured while pressed. For example, a press first seen at tick t and
						// still seen at t+150 counts as a short press when it is released.
						if (PedalInfo.PressedTime >= 100)
						{
							if (OnShortPedalPressing())
							{
								return false;
							}
						}
					}
					// Timing restarts on every state change, including a short press that was not
					// accepted because btnAccept was disabled.
					PedalInfo.tStart = Environment.TickCount;
					PedalInfo.PressedTime = 0;
					PedalInfo.ReleasedTime = 0;
				}
			}
			return true;
		}

		private bool CheckLCDButtons()
		{
			byte Code;
			int GBResult = GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_GetPressedButton(out Code);
			if (GBResult != 0)
			{
				MSGUIRef.SetError(MSGUIRef.GetMSAPIErrorMessage("GBMSAPI_NET_VUI_LCD_GetPressedButton", GBResult), GBResult);
				ScanResult = BRATETIA.ReturnCodes.Ret_Failure;  // error
				return false;
			}
			// 24: accept button pressed
			if (Code == 24)
			{
				btnAccept_Click(this, null);
				return false;
			}
			// 32: repeat button pressed
			if (Code == 32)
			{
				btnRepeat_Click(this, null);
				return false;
			}
			return true;
		}

		private void OnPedalReleased()
		{
			DisplayMessage("", false);
		}

		private bool OnShortPedalPressing()
		{
			// The press is consumed only when Accept is enabled, and otherwise listening
			// continues.
			if (btnAccept.Enabled)
			{
				btnAccept_Click(this, null);
				return true;
			}
			return false;
		}

		private bool OnLongPedalPressing()
		{
			btnRepeat_Click(this, null);
			return true;
		}

		private void OnReleasePedal()
		{
			// The warning goes through DisplayMessage with the error flag, so it turns the label
			// red and may beep.
			DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Release_Pedal"), true);
			if (LCDPresent)
			{
				// Ignoro l'errore
				GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions.GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(27, 0);
			}
		}
	}
}
