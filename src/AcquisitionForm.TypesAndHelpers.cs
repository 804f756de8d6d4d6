/*
 * Supporting types and helper routines for the fingerprint acquisition form. Quality and
 * rolled-artefact values are graded into green, yellow or red on form labels and also sent to the
 * device LCD. Scan-object IDs are mapped to finger-indicator LED masks. Per-segment bounding boxes
 * in SegmData are checked against the clipping area or the image and against each other, and the
 * clip can be re-centred on them. These routines share ScannedObject, MSGUIRef configuration,
 * SegmData, ClippingRect and ImageSizeX/ImageSizeY. The position and overlap checks work in image
 * coordinates, so they are only meaningful before CutBoundingBoxPositions rewrites the boxes
 * relative to the clip.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using GBMSAPI_NET;
using GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions;

using LFS_NET_WRAPPER;
using GBFINIMG_NET_WRAPPER;
using AN2K_NET_WRAPPER;
using GBNFIQ_NET_WRAPPER;
using BOZORTH_NET_WRAPPER;
namespace MELVENIX
{
    partial class AcquisitionForm : Form
    {
        /// <summary>
        /// A rectangle held twice: RealRect in image pixel coordinates and ViewRect in picture-box
        /// coordinates, with ViewRect recomputed from RealRect by RealToViewRect. Visible decides
        /// whether the bounding-box checks and the cut use the clip or the whole image as their
        /// limit.
        /// </summary>
        private class ClipRect
        {
            public bool Visible;
            public Rectangle RealRect = new Rectangle();
            public Rectangle ViewRect = new Rectangle();
        }

        /// <summary>
        /// Per-segment result for one finger or hand part. Found gates every bounding-box routine
        /// below, and segments that were not found are skipped by all of them.
        /// </summary>
        private class SegmentData
        {
            public String FingerID;
            public int FingerCenterX, FingerCenterY;
            public String FingerText;
            public MenuItem FindSegmMenuItem;
            public Bitmap bmpImage;
            public int NFIQQuality, GBQuality;
            public Color QualityColor;
            public bool IncompletePatternDetected, InvalidPatternDetected, InclinationDetected;
            public ClipRect BoundingBox = new ClipRect();
            public bool Found = false;
            /// <summary>
            /// -1 means no unavailability reason. CheckUnavailableFingers and
            /// CheckAllUnavailableFingers overwrite it with the configured reason when the
            /// configuration entry is not -1.
            /// </summary>
            public int UnavailabilityReason = -1;
        }

        private class PedalInformation
        {
            public int PressedTime, ReleasedTime;
            public bool PedalPressed;
            public int tStart;
            public int Condition;

        }
        /// <summary>
        /// Each constant occupies its own bit, so several diagnostics can be OR-ed into one uint
        /// and tested separately; for example Diag_Inclination | Diag_InvalidPattern gives 1 | 4 =
        /// 5.
        /// </summary>
        private class PostProcessDiagnostic
        {
            public const uint Diag_Inclination = (1 << 0);
            public const uint Diag_IncompletePattern = (1 << 1);
            public const uint Diag_InvalidPattern = (1 << 2);
            public const uint Diag_SegmAmbiguousSlap = (1 << 3);
            public const uint Diag_SegmIncompleteSlap = (1 << 4);
            public const uint Diag_SegmPossibleIncompleteSlap = (1 << 5);
            public const uint Diag_LeftRightMixup = (1 << 6);
            public const uint Diag_PossibleLeftRightMixup = (1 << 7);
            public const uint Diag_MissingPhalange = (1 << 8);
            public const uint Diag_MissingInterdigital = (1 << 9);
        }

        private static class PedalTestConditions
        {
            public const int ReleasePedal = 1;
            public const int PedalPressing = 2;

        }

        /// <summary>
        /// Segment FingerID values that CheckSegmentBoundingBoxOverlap leaves out, so only segments
        /// with other IDs are compared for overlap.
        /// </summary>
        private class HandPart
        {
            public const string RightInterdigital = "31";
            public const string LeftInterdigital = "34";
            public const string RightFingerPhalanges = "98";
            public const string LeftFingerPhalanges = "99";
        }

        private enum SizeOptions
        {
            AllowResize = 1,
            AllowMove = 2
        };

        /// <summary>
        /// Pairs a diagnostic bit value with a short and a long text. Equality and hashing use
        /// Value alone, so list lookups such as Contains or Remove match items by their bit even
        /// when the texts differ.
        /// </summary>
        private class DiagnosticItem
        {
            public uint Value;
            public string ShortMessage;
            public string LongMessage;

            public DiagnosticItem(uint Value, string ShortMessage, string LongMessage)
            {
                this.Value = Value;
                this.ShortMessage = ShortMessage;
                this.LongMessage = LongMessage;
            }

            /// <summary>
            /// WinForms list controls display ToString when no display member is set, so such a
            /// control shows the short text.
            /// </summary>
            public override string ToString()
            {
                return ShortMessage;
            }

            /// <summary>
            /// Returns false for null and for objects that are not DiagnosticItem. Otherwise the
            /// two items are equal exactly when their Value fields match.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null) { return false; }

                DiagnosticItem Di = obj as DiagnosticItem;
                if (Di == null) { return false; }

                if (Di.Value == Value) { return true; }

                return false;
            }

            /// <summary>
            /// Kept consistent with Equals by hashing Value only. In the default unchecked context,
            /// values above int.MaxValue wrap to negative hashes.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)Value;
            }
        }

        /// <summary>
        /// Walks MarkerFrame as one entry per image pixel in row-major order and paints a small red
        /// marker in view coordinates for each entry that is non-zero and passes BRATETIA.CheckMask
        /// with 32. Any exception is reported in a message box and is not rethrown.
        /// </summary>
        private void DrawMarkerFrame(Graphics g)
        {
            try
            {
                int i, x, y;
                Rectangle OrigRect = new Rectangle(), NewRect = new Rectangle();
                Pen ShadowMarkerPen = new Pen(Color.FromArgb(0xff, 0x00, 0x00), 1);


                for (i = 0; i < ImageSizeX * ImageSizeY; i++)
                {
                    if (MarkerFrame[i] != 0 && BRATETIA.CheckMask(MarkerFrame[i], 32u))
                    {
                        // Splits the flat index into row and column. With ImageSizeX = 800, i =
                        // 1605 gives y = 2 and x = 5.
                        y = i / (int)ImageSizeX;
                        x = i % (int)ImageSizeX;
                        OrigRect.X = x;
                        OrigRect.Y = y;
                        // OrigRect carries only a position, so after RealToViewRect the size is
                        // forced to 1 and the marker stays a single dot whatever the view scale.
                        RealToViewRect(OrigRect, ref NewRect);
                        NewRect.Width = 1;
                        NewRect.Height = 1;
                        g.DrawRectangle(ShadowMarkerPen, NewRect);
                    }

                }
                ShadowMarkerPen.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " in DrawMarkerFrame");
            }

        }

        /// <summary>
        /// Shows the quality value on lblIAFISQualityValue and grades it by colour. For NFIQ, lower
        /// is better and values up to QualityThreshold1 are green. For the GB quality, higher is
        /// better and values from QualityThreshold2 up are green. The method returns true only for
        /// a green result or when either threshold is zero, in which case the label gets the
        /// neutral button colour.
        /// </summary>
        private bool EvalIAFISQuality()
        {
            bool RetValue = false;
            if (MSGUIRef.CfgData.QualityAlgorithm == BRATETIA.QualityAlgorithms.NFIQAlgorithm)
            {
                // 255 is treated as "no NFIQ value": the label shows "--" in red and the method
                // returns false before the LCD is touched.
                if (ScannedObject.NFIQQuality == 255)
                {
                    lblIAFISQualityValue.Text = "--";
                    lblIAFISQualityValue.BackColor = Color.FromArgb(0xff, 0x00, 0x00);
                    return false;
                }


                lblIAFISQualityValue.Text = ScannedObject.NFIQQuality.ToString();

                // Either threshold at zero turns grading off. With thresholds 2 and 3, NFIQ 2 is
                // green, 3 is yellow and 4 is red, and only the green case returns true.
                if ((ScannedObject.QualityThreshold1 == 0) || (ScannedObject.QualityThreshold2 == 0))
                {
                    lblIAFISQualityValue.BackColor = SystemColors.ButtonFace;
                    RetValue = true;
                }
                else if (ScannedObject.NFIQQuality <= ScannedObject.QualityThreshold1)
                {
                    lblIAFISQualityValue.BackColor = Color.FromArgb(0x00, 0xff, 0x00);
                    RetValue = true;
                }
                else if (ScannedObject.NFIQQuality > ScannedObject.QualityThreshold1 &&
                        ScannedObject.NFIQQuality <= ScannedObject.QualityThreshold2)
                {
                    lblIAFISQualityValue.BackColor = Color.FromArgb(0xff, 0xff, 0x00);
                    RetValue = false;
                }
                else
                {
                    lblIAFISQualityValue.BackColor = Color.FromArgb(0xff, 0x00, 0x00);
                    RetValue = false;
                }

                if (LCDPresent)
                {
                    // For NFIQ the main LCD limit is QualityThreshold1 and the intermediate limit
                    // is QualityThreshold2. The byte casts keep only the low 8 bits of each value.
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetQualityLimitOnStopScreen((byte)ScannedObject.QualityThreshold1, 3);
                    if (LCDMidLimitSupported)
                    {
                        GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetQualityIntermediateLimitOnStopScreen((byte)ScannedObject.QualityThreshold2);
                    }
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetQualityOnStopScreen((byte)ScannedObject.NFIQQuality);
                }
            }
            else
            {
                lblIAFISQualityValue.Text = ScannedObject.GBQuality.ToString();

                // With thresholds 40 and 60, GB quality 70 is green, 50 is yellow and 30 is red.
                // Bounds are inclusive at each threshold's lower end: 60 is green and 40 is
                // yellow.
                if ((ScannedObject.QualityThreshold1 == 0) || (ScannedObject.QualityThreshold2 == 0))
                {
                    lblIAFISQualityValue.BackColor = SystemColors.ButtonFace;
                    RetValue = true;
                }
                else if (ScannedObject.GBQuality >= ScannedObject.QualityThreshold2)
                {
                    lblIAFISQualityValue.BackColor = Color.FromArgb(0x00, 0xff, 0x00);
                    RetValue = true;
                }
                else if (ScannedObject.GBQuality < ScannedObject.QualityThreshold2 &&
                        ScannedObject.GBQuality >= ScannedObject.QualityThreshold1)
                {
                    lblIAFISQualityValue.BackColor = Color.FromArgb(0xff, 0xff, 0x00);
                    RetValue = false;
                }
                else
                {
                    lblIAFISQualityValue.BackColor = Color.FromArgb(0xff, 0x00, 0x00);
                    RetValue = false;
                }

                if (LCDPresent)
                {
                    // The limits are sent in the opposite order from the NFIQ branch:
                    // QualityThreshold2 is the main limit, QualityThreshold1 is the intermediate
                    // one, and the second argument differs.
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetQualityLimitOnStopScreen((byte)ScannedObject.QualityThreshold2, 2);
                    if (LCDMidLimitSupported)
                    {
                        GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetQualityIntermediateLimitOnStopScreen((byte)ScannedObject.QualityThreshold1);
                    }
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetQualityOnStopScreen((byte)ScannedObject.GBQuality);
                }
            }



            return RetValue;
        }

        /// <summary>
        /// Grades ScannedObject.RolledArtefactSize against two configured thresholds, where smaller
        /// is better, and returns true for green or when grading is switched off by either
        /// threshold being -1.
        /// </summary>
        private bool EvalRolledArtefactsSize()
        {
            bool RetValue = false;

            lblArtefacsSize.Text = ScannedObject.RolledArtefactSize.ToString();
            if ((MSGUIRef.CfgData.ArtefactsThreshold1 == -1) || (MSGUIRef.CfgData.ArtefactsThreshold2 == -1))
            {
                lblArtefacsSize.BackColor = SystemColors.ButtonFace;
                RetValue = true;
            }
            else
            {
                // The three tests are independent ifs. With thresholds 10 and 30, size 8 is green
                // (true), 20 is yellow (false) and 35 is red (false).
                if (ScannedObject.RolledArtefactSize <= MSGUIRef.CfgData.ArtefactsThreshold1)
                {
                    lblArtefacsSize.BackColor = Color.FromArgb(0x00, 0xff, 0x00);
                    RetValue = true;
                }
                if (ScannedObject.RolledArtefactSize > MSGUIRef.CfgData.ArtefactsThreshold1 &&
                    ScannedObject.RolledArtefactSize <= MSGUIRef.CfgData.ArtefactsThreshold2)
                {
                    lblArtefacsSize.BackColor = Color.FromArgb(0xff, 0xff, 0x00);
                    RetValue = false;
                }

                if (ScannedObject.RolledArtefactSize > MSGUIRef.CfgData.ArtefactsThreshold2)
                {
                    lblArtefacsSize.BackColor = Color.FromArgb(0xff, 0x00, 0x00);
                    RetValue = false;
                }
            }
            // The LCD is updated even when grading is off, so in that case the -1 thresholds are
            // sent as they are.
            if (LCDPresent)
            {
                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetArtefactLimitOnStopScreen(MSGUIRef.CfgData.ArtefactsThreshold1, 3);
                if (LCDMidLimitSupported)
                {
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetArtefactIntermediateLimitOnStopScreen(MSGUIRef.CfgData.ArtefactsThreshold2);
                }
                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetArtefactOnStopScreen((int)ScannedObject.RolledArtefactSize);
            }
            return RetValue;
        }

        /// <summary>
        /// Maps a scan-object ID to the finger-indicator LED bits it involves. The plain and
        /// TenPrints IDs of one finger map to the same bit. Multi-finger IDs OR several bits, so
        /// idTenPrintsLFour gives the four left non-thumb bits. The first matching branch wins, and
        /// an unrecognised ID returns 0, which selects no LEDs.
        /// </summary>
        private uint GetIndicatorMask(uint ScanObjID)
        {
            uint IndicatorMask = 0;
            
            if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idLeftIndexFinger || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLIndexFinger)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorLeftIndex;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idLeftLittleFinger || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLLittleFinger)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorLeftLittle;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idLeftMiddleFinger || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLMiddleFinger)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorLeftMiddle;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idLeftRingFinger || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLRingFinger)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorLeftRing;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idLeftThumb || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLThumb)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorLeftThumb;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idRightIndexFinger || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRIndexFinger)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorRightIndex;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idRightLittleFinger || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRLittleFinger)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorRightLittle;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idRightMiddleFinger || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRMiddleFinger)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorRightMiddle;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idRightRingFinger || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRRingFinger)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorRightRing;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idRightThumb || ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRThumb)
            {
                IndicatorMask |= BRATETIA.FingerIndicatorRightThumb;
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idTwoThumbs)
            {
                IndicatorMask |= (BRATETIA.FingerIndicatorRightThumb | BRATETIA.FingerIndicatorLeftThumb);
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLFour)
            {
                IndicatorMask |= (BRATETIA.FingerIndicatorLeftIndex | BRATETIA.FingerIndicatorLeftMiddle | BRATETIA.FingerIndicatorLeftRing | BRATETIA.FingerIndicatorLeftLittle);
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRFour)
            {
                IndicatorMask |= (BRATETIA.FingerIndicatorRightIndex | BRATETIA.FingerIndicatorRightMiddle | BRATETIA.FingerIndicatorRightRing | BRATETIA.FingerIndicatorRightLittle);
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idLeftIndexMiddle)
            {
                IndicatorMask |= (BRATETIA.FingerIndicatorLeftIndex | BRATETIA.FingerIndicatorLeftMiddle);
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idRightIndexMiddle)
            {
                IndicatorMask |= (BRATETIA.FingerIndicatorRightIndex | BRATETIA.FingerIndicatorRightMiddle);
            }
            else if (ScanObjID == (uint)BRATETIA.ScannedObjectID.idBothIndexes)
            {
                IndicatorMask |= (BRATETIA.FingerIndicatorRightIndex | BRATETIA.FingerIndicatorLeftIndex);
            }

            return IndicatorMask;
        }

        private void TurnOffLeds()
        {
            // Combines all ten finger-indicator bits so a single call reaches every finger LED.
            uint LedMask = (BRATETIA.FingerIndicatorRightThumb |
                            BRATETIA.FingerIndicatorRightIndex |
                            BRATETIA.FingerIndicatorRightMiddle |
                            BRATETIA.FingerIndicatorRightRing |
                            BRATETIA.FingerIndicatorRightLittle |
                            BRATETIA.FingerIndicatorLeftThumb |
                            BRATETIA.FingerIndicatorLeftIndex |
                            BRATETIA.FingerIndicatorLeftMiddle |
                            BRATETIA.FingerIndicatorLeftRing |
                            BRATETIA.FingerIndicatorLeftLittle);

            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_SetFingerIndicatorVUIState(LedMask, 0, false);
        }

        /// <summary>
        /// Returns the largest width and the largest height among the available segment
        /// configurations, taking each axis separately. Sizes 300×500 and 400×450 give 400×500,
        /// which need not match any one segment. If no segment is available, the result stays 0×0.
        /// </summary>
        private void GetMaxSegmentsSize(out int SizeX, out int SizeY)
        {
            int SegmentCount;

            // Four-finger slaps and the TenPrints single-finger IDs use four segment slots, and
            // every other ID uses two. MSGUIRef.SegmCfgData must hold at least that many entries.
            if (ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLFour ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRFour ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLFinger ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRFinger)
            {
                SegmentCount = 4;
            }
            else
            {
                SegmentCount = 2;
            }

            SizeX = SizeY = 0;
            for (int i = 0; i < SegmentCount; i++)
            {
                if (MSGUIRef.SegmCfgData[i].UnavailabilityReason == -1)
                {
                    if (MSGUIRef.SegmCfgData[i].ImageSizeX > SizeX)
                    {
                        SizeX = MSGUIRef.SegmCfgData[i].ImageSizeX;
                    }
                    if (MSGUIRef.SegmCfgData[i].ImageSizeY > SizeY)
                    {
                        SizeY = MSGUIRef.SegmCfgData[i].ImageSizeY;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each configured unavailability reason into the matching SegmData slot and returns
        /// true if at least one of the first SegmentCount slots is unavailable. Slots whose
        /// configuration is -1 keep whatever reason SegmData already held.
        /// </summary>
        private bool CheckUnavailableFingers()
        {
            bool RetValue = false;
            int SegmentCount;

            if (ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLFour ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRFour ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLFinger ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRFinger)
            {
                SegmentCount = 4;
            }
            else
            {
                SegmentCount = 2;
            }
            for (int i = 0; i < SegmentCount; i++)
            {
                if (MSGUIRef.SegmCfgData[i].UnavailabilityReason != -1)
                {
                    SegmData[i].UnavailabilityReason = MSGUIRef.SegmCfgData[i].UnavailabilityReason;
                    RetValue = true;
                }
            }
            return RetValue;
        }

        /// <summary>
        /// Uses the same slot count and copying as CheckUnavailableFingers, but returns true only
        /// when every one of those slots has a configured reason. The loop does not stop at the
        /// first available slot, so all reasons are still copied.
        /// </summary>
        private bool CheckAllUnavailableFingers()
        {
            bool RetValue = true;
            int SegmentCount;

            if (ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLFour ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRFour ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsLFinger ||
                ScannedObject.ScannedObjectID == (uint)BRATETIA.ScannedObjectID.idTenPrintsRFinger)
            {
                SegmentCount = 4;
            }
            else
            {
                SegmentCount = 2;
            }
            for (int i = 0; i < SegmentCount; i++)
            {
                if (MSGUIRef.SegmCfgData[i].UnavailabilityReason != -1)
                {
                    SegmData[i].UnavailabilityReason = MSGUIRef.SegmCfgData[i].UnavailabilityReason;
                }
                else
                {
                    RetValue = false;
                }
            }
            return RetValue;
        }

        /// <summary>
        /// Moves the clip without resizing it. Its top goes to the topmost edge of the found boxes,
        /// and it is centred horizontally on the middle of their combined horizontal span. It is
        /// then pushed back inside the image, its view rectangle is recomputed, and the picture box
        /// is repainted.
        /// </summary>
        private void CenterClipWithBoxes()
        {
            int i;
            // The start values lie outside the image, so any found box replaces them. If none is
            // found, Y starts at ImageSizeY + 1 and the bottom correction then places the clip at
            // the bottom edge.
            int TopmostBox = (int)ImageSizeY + 1;
            int LeftmostBox = (int)ImageSizeX + 1;
            int RightmostBox = -1;
            int BottommostBox = -1;
            for (i = 0; i < SegmData.Count; i++)
            {
                if (SegmData[i].Found)
                {
                    if (SegmData[i].BoundingBox.RealRect.Top < TopmostBox)
                    {
                        TopmostBox = SegmData[i].BoundingBox.RealRect.Top;
                    }
                    if (SegmData[i].BoundingBox.RealRect.Left < LeftmostBox)
                    {
                        LeftmostBox = SegmData[i].BoundingBox.RealRect.Left;
                    }
                    if (SegmData[i].BoundingBox.RealRect.Right > RightmostBox)
                    {
                        RightmostBox = SegmData[i].BoundingBox.RealRect.Right;
                    }
                    if (SegmData[i].BoundingBox.RealRect.Bottom > BottommostBox)
                    {
                        BottommostBox = SegmData[i].BoundingBox.RealRect.Bottom;
                    }
                }
            }
            
            ClippingRect.RealRect.Y = TopmostBox;
            if (ClippingRect.RealRect.Y < 0) { ClippingRect.RealRect.Y = 0; }

            // A span from 100 to 500 with clip width 600 gives 300 - 300 = 0. A span from 700 to
            // 900 with width 400 gives 600, so the right edge lands on 1000.
            ClippingRect.RealRect.X = (RightmostBox + LeftmostBox) / 2 - ClippingRect.RealRect.Width / 2;
            if (ClippingRect.RealRect.X < 0) { ClippingRect.RealRect.X = 0; }

            if (ClippingRect.RealRect.Bottom > ImageSizeY)
            {
                ClippingRect.RealRect.Y = (int)ImageSizeY - ClippingRect.RealRect.Height;
            }
            if (ClippingRect.RealRect.Right > ImageSizeX)
            {
                ClippingRect.RealRect.X = (int)ImageSizeX - ClippingRect.RealRect.Width;
            }

            RealToViewRect(ClippingRect.RealRect, ref ClippingRect.ViewRect);
            pboxImage.Refresh();
        }

        /// <summary>
        /// For each found segment, tests all four box edges against the clip when it is visible and
        /// against the image otherwise. Any edge outside returns false. An overrun larger than 10%
        /// of the box's width (left and right edges) or height (top and bottom edges) selects the
        /// stronger warning. A failure also shows a localized message and, when an LCD is present,
        /// a preloaded stop-screen message.
        /// </summary>
        private bool CheckSegmentBoundingBoxPositions()
        {
            int i;
            bool RetValue = true;
            int Diff, MaxAllowedLimit, Limit = 10;
            bool StrongMessage = false;

            for (i = 0; i < SegmData.Count; i++)
            {
                if (SegmData[i].Found)
                {
                    if (ClippingRect.Visible)
                    {
                        if (SegmData[i].BoundingBox.RealRect.Left < ClippingRect.RealRect.Left)
                        {
                            RetValue = false;
                            Diff = ClippingRect.RealRect.Left - SegmData[i].BoundingBox.RealRect.Left;
                            MaxAllowedLimit = SegmData[i].BoundingBox.RealRect.Width;
                            // Integer arithmetic: for a box 200 wide the limit is 200 * 10 / 100 =
                            // 20, so a 15-pixel overrun gives the light warning and 25 pixels
                            // gives the strong one.
                            if (Diff > MaxAllowedLimit * Limit / 100) { StrongMessage = true; }
                        }

                        if (SegmData[i].BoundingBox.RealRect.Top < ClippingRect.RealRect.Top)
                        {
                            RetValue = false;
                            Diff = ClippingRect.RealRect.Top - SegmData[i].BoundingBox.RealRect.Top;
                            MaxAllowedLimit = SegmData[i].BoundingBox.RealRect.Height;
                            if (Diff > MaxAllowedLimit * Limit / 100) { StrongMessage = true; }
                        }

                        if (SegmData[i].BoundingBox.RealRect.Right > ClippingRect.RealRect.Right)
                        {
                            RetValue = false;
                            Diff = SegmData[i].BoundingBox.RealRect.Right - ClippingRect.RealRect.Right;
                            MaxAllowedLimit = SegmData[i].BoundingBox.RealRect.Width;
                            if (Diff > MaxAllowedLimit * Limit / 100) { StrongMessage = true; }
                        }

                        if (SegmData[i].BoundingBox.RealRect.Bottom > ClippingRect.RealRect.Bottom)
                        {
                            RetValue = false;
                            Diff = SegmData[i].BoundingBox.RealRect.Bottom - ClippingRect.RealRect.Bottom;
                            MaxAllowedLimit = SegmData[i].BoundingBox.RealRect.Height;
                            if (Diff > MaxAllowedLimit * Limit / 100) { StrongMessage = true; }
                        }
                    }
                    else
                    {
                        if (SegmData[i].BoundingBox.RealRect.Left < 0)
                        {
                            RetValue = false;
                            Diff = -SegmData[i].BoundingBox.RealRect.Left;
                            MaxAllowedLimit = SegmData[i].BoundingBox.RealRect.Width;
                            if (Diff > MaxAllowedLimit * Limit / 100) { StrongMessage = true; }
                        }

                        if (SegmData[i].BoundingBox.RealRect.Top < 0)
                        {
                            RetValue = false;
                            Diff = -SegmData[i].BoundingBox.RealRect.Top;
                            MaxAllowedLimit = SegmData[i].BoundingBox.RealRect.Height;
                            if (Diff > MaxAllowedLimit * Limit / 100) { StrongMessage = true; }
                        }

                        if (SegmData[i].BoundingBox.RealRect.Right > ImageSizeX)
                        {
                            RetValue = false;
                            Diff = SegmData[i].BoundingBox.RealRect.Right - (int)ImageSizeX;
                            MaxAllowedLimit = SegmData[i].BoundingBox.RealRect.Width;
                            if (Diff > MaxAllowedLimit * Limit / 100) { StrongMessage = true; }
                        }

                        if (SegmData[i].BoundingBox.RealRect.Bottom > ImageSizeY)
                        {
                            RetValue = false;
                            Diff = SegmData[i].BoundingBox.RealRect.Bottom - (int)ImageSizeY;
                            MaxAllowedLimit = SegmData[i].BoundingBox.RealRect.Height;
                            if (Diff > MaxAllowedLimit * Limit / 100) { StrongMessage = true; }
                        }
                    }

                }
            }
            if (RetValue == false)
            {
                if (StrongMessage) 
                {
                    DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Bounding_Boxes_Out_Strong"), true);
                }
                else
                {
                    DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Bounding_Boxes_Out_Light"), true);
                }
                if (LCDPresent) {
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(30, 0);
                }
            }
            return RetValue;
        }

        /// <summary>
        /// Compares each found finger segment, skipping the hand-part IDs, only with the next found
        /// finger segment after it in SegmData order, not with every other segment. The check stops
        /// at the first pair that AreRectOverlapping reports at 15%, then shows a localized message
        /// and an LCD message and returns false.
        /// </summary>
        private bool CheckSegmentBoundingBoxOverlap()
        {
            int i, j;
            bool RetValue = true;
            int SourceSegment = -1;

            // The outer loop stops one short of the end because the last segment has no later
            // neighbour and can only serve as a target.
            for (i = 0; i < SegmData.Count - 1; i++)
            {
                if (SegmData[i].Found && (SegmData[i].FingerID != HandPart.LeftInterdigital) &&
                        SegmData[i].FingerID != HandPart.RightInterdigital && 
                        SegmData[i].FingerID != HandPart.RightFingerPhalanges &&
                        SegmData[i].FingerID != HandPart.LeftFingerPhalanges)
                {
                    SourceSegment = i;
                    
                    int TargetSegment = -1;
                    for (j = SourceSegment + 1; j < SegmData.Count; j++)
                    {
                        if (SegmData[j].FingerID != HandPart.LeftInterdigital && 
                            SegmData[j].FingerID != HandPart.RightInterdigital && 
                            SegmData[j].FingerID != HandPart.RightFingerPhalanges &&
                            SegmData[j].FingerID != HandPart.LeftFingerPhalanges && SegmData[j].Found)
                        {
                            TargetSegment = j;
                            break;
                        }
                    }

                    if (TargetSegment != -1)
                    {
                        if (AreRectOverlapping(SegmData[SourceSegment].BoundingBox.RealRect, SegmData[TargetSegment].BoundingBox.RealRect, 15))
                        {
                            RetValue = false;
                            break;
                        }
                    }
                }
            }
            if (SourceSegment == -1) { return true; }

            if (RetValue == false)
            {
                DisplayMessage(MSGUIRef.GetLocalizedString("Msg_Bounding_Boxes_Overlap"), true);
                if (LCDPresent)
                {
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(30, 0);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dx and Dy are the gaps between the rectangles along each axis, measured from the one
        /// that starts first. A positive gap means they are apart and returns false, and a zero gap
        /// (touching edges) makes the product 0, which also returns false. When both gaps are
        /// negative, their product approximates the shared area and is compared with Limit percent
        /// of the smaller rectangle's area.
        /// </summary>
        private bool AreRectOverlapping(Rectangle r1, Rectangle r2, int Limit)
        {
            int Dx, Dy;

            if (r1.Left < r2.Left)
            {
                Dx = r2.Left - r1.Right;
            }
            else { Dx = r1.Left - r2.Right; }

            if (r1.Top < r2.Top)
            {
                Dy = r2.Top - r1.Bottom;
            }
            else { Dy = r1.Top - r2.Bottom; }

            if (Dx > 0 || Dy > 0) { return false; }

            // For r1 = (0,0,100,100) and r2 = (80,70,100,100): Dx = -20 and Dy = -30, so the
            // product is 600. With Limit 15 the bound is 10000 * 15 / 100 = 1500, so the method
            // returns false.
            if (Dx * Dy > Math.Min(r1.Width * r1.Height, r2.Width * r2.Height) * Limit / 100)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rewrites each found box in place. When the clip is visible, the box is first shifted
        /// into clip-relative coordinates and then trimmed to the clip's size; otherwise it is
        /// trimmed to the image. With the clip at X = 100, a box at X = 80 and 200 wide becomes X =
        /// -20, then X = 0 and 180 wide.
        /// </summary>
        private void CutBoundingBoxPositions()
        {

            for (int i = 0; i < SegmData.Count; i++)
            {
                if (SegmData[i].Found)
                {
                    int ValidWidth;
                    int ValidHeight;
                    if (ClippingRect.Visible)
                    {
                        SegmData[i].BoundingBox.RealRect.X -= ClippingRect.RealRect.X;
                        SegmData[i].BoundingBox.RealRect.Y -= ClippingRect.RealRect.Y;
                        ValidWidth = ClippingRect.RealRect.Width;
                        ValidHeight = ClippingRect.RealRect.Height;
                    }
                    else
                    {
                        ValidWidth = (int)ImageSizeX;
                        ValidHeight = (int)ImageSizeY;
                    }
                    
                    // Moving X or Y up to 0 shrinks Width or Height by as much, so the box's right
                    // and bottom edges stay where they were.
                    if (SegmData[i].BoundingBox.RealRect.X < 0) { SegmData[i].BoundingBox.RealRect.Width += SegmData[i].BoundingBox.RealRect.X; SegmData[i].BoundingBox.RealRect.X = 0; }
                    if (SegmData[i].BoundingBox.RealRect.Y < 0) { SegmData[i].BoundingBox.RealRect.Height += SegmData[i].BoundingBox.RealRect.Y; SegmData[i].BoundingBox.RealRect.Y = 0; }
                    // Only Width or Height changes here, so the left and top edges set above stay
                    // fixed and the right or bottom edge moves onto the limit.
                    if (SegmData[i].BoundingBox.RealRect.Right > ValidWidth)
                    {
                        SegmData[i].BoundingBox.RealRect.Width = ValidWidth - SegmData[i].BoundingBox.RealRect.X;
                    }
                    if (SegmData[i].BoundingBox.RealRect.Bottom > ValidHeight)
                    {
                        SegmData[i].BoundingBox.RealRect.Height = ValidHeight - SegmData[i].BoundingBox.RealRect.Y;
                    }
                }
            }
        }
        /// <summary>
        /// Linear scan with ordinal string equality that keeps going after a match, so it returns
        /// the index of the last item whose text matches, or -1 when none does.
        /// </summary>
        private int FindListViewMessage(string Text)
        {
            int RetValue = -1;
            foreach (ListViewItem CurItem in listViewMessages.Items)
            {
                if (CurItem.Text == Text)
                {
                    RetValue = CurItem.Index;
                }
            }
            return RetValue;
        }

        /// <summary>
        /// Integer division puts each band of 20 GB points on one NFIQ step: 0–19 gives 5, 20–39
        /// gives 4, 40–59 gives 3, 60–79 gives 2 and 80–99 gives 1. 100 is special-cased because
        /// the formula would give 0.
        /// </summary>
        private int GBQualityToNFIQ(int GBQuality)
        {
            int NFIQ;
            if (GBQuality == 100)
            {
                NFIQ = 1;
            }
            else
            {
                NFIQ = 5 - GBQuality / 20;
            }
            return NFIQ;
        }

        /// <summary>
        /// Sets every byte outside the kept rectangle to FillColor, treating ImgBuff as an 8-bit
        /// row-major image of SizeX × SizeY. Left and Top are inclusive and Right and Bottom
        /// exclusive, so with a 4×3 image and kept area x 1..3, y 1..2, only pixels (1,1) and (2,1)
        /// keep their values. The work is done on an unmanaged copy that is then copied back over
        /// ImgBuff and freed.
        /// </summary>
        private void FillImage(byte[] ImgBuff, int SizeX, int SizeY, int ExcludedLeft, int ExcludedTop, int ExcludedRight, int ExcludedBottom, byte FillColor)
        {
            int x, y;
            IntPtr ptrImage = Marshal.AllocHGlobal(SizeX * SizeY);
            Marshal.Copy(ImgBuff, 0, ptrImage, SizeX * SizeY);

            long temp = ptrImage.ToInt64();

            for (y = 0; y < SizeY; y++)
            {
                for (x = 0; x < SizeX; x++)
                {
                    if (y < ExcludedTop || y >= ExcludedBottom ||
                        x < ExcludedLeft || x >= ExcludedRight)
                    {
                        Marshal.WriteByte((IntPtr)temp, FillColor);
                    }
                    // The pointer advances once for every pixel, written or not, so it stays
                    // aligned with (x, y) in row-major order.
                    temp++;
                }
            }

            Marshal.Copy(ptrImage, ImgBuff, 0, SizeX * SizeY);
            Marshal.FreeHGlobal(ptrImage);

        }

        /// <summary>
        /// Icon is passed as the ListViewItem image key. The item is added only if no existing item
        /// has the same text, which keeps the list free of duplicate messages.
        /// </summary>
        private void AddMessageToList(string Message, string Icon)
        {
            ListViewItem Item = new ListViewItem(Message, Icon);
            if (FindListViewMessage(Item.Text) == -1)
            {
                listViewMessages.Items.Add(Item);
            }
        }

        /// <summary>
        /// Removes the item found by FindListViewMessage, which is the last one with matching text.
        /// Because AddMessageToList refuses duplicates, that is normally the only one.
        /// </summary>
        private void RemoveMessageFromList(string Message)
        {
            ListViewItem Item = new ListViewItem(Message);
            int Pos = FindListViewMessage(Item.Text);
            if (Pos != -1)
            {
                listViewMessages.Items.RemoveAt(Pos);
            }
        }
    }
}
