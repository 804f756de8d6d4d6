/*
 * Scales segment rectangles between the view and the real image using ViewScaleFactor, and turns
 * mouse input over a segment into a move or an edge resize. It also grades segment quality into a
 * color and draws the overlays: shadowed text, a quality box and a diagnostic icon. Mouse handling
 * depends on call order: CheckMousePosition stores the chosen operation in mSizeOperation, and
 * DoSizeOperation later reads it with StartPoint, which it overwrites on every call.
 * EvalSegmentIAFISQuality writes its result into SegmData[Index].QualityColor and repaints
 * pboxImage. ShowScannedObjectPictogram maps the current ScannedObjectID to a hand picture from
 * imgLstHands.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELVENIX
{
    /// <summary>
    /// This class represents the acquisition form.
    /// </summary>
    partial class AcquisitionForm
    {
        /// <summary>
        /// Operation to do with a segment: move or resize
        /// </summary>
        private enum SizeOperations { None = 0, Move = 1, Left = 2, Right = 3, Top = 4, Bottom = 5 };

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Translates original rectangle to real view rectangle.
        /// </summary>
        private void ViewToRealRect(Rectangle OrigRect, ref Rectangle TransRect)
        {
            // Multiplies each field by ViewScaleFactor and rounds half up. Example with factor 0.5
            // and rect (10, 21, 100, 50): x = 5, y = 10.5 becomes 11, width 50, height 25. Width
            // and height are scaled on their own, so the rounded right edge can differ by one from
            // scaling Right directly. TransRect is passed by ref, so the result lands in the
            // caller's variable.
            double x, y, Width, Height;

            x = OrigRect.Left * ViewScaleFactor;
            y = OrigRect.Top * ViewScaleFactor;
            Width = OrigRect.Width * ViewScaleFactor;
            Height = OrigRect.Height * ViewScaleFactor;

            // Floor(v + 0.5) rounds halves upward, negatives included: 2.5 gives 3 and -2.5 gives
            // -2. Math.Round by default would give 2 for 2.5.
            TransRect.X = (int)Math.Floor(x + 0.5);
            TransRect.Y = (int)Math.Floor(y + 0.5);
            TransRect.Width = (int)Math.Floor(Width + 0.5);
            TransRect.Height = (int)Math.Floor(Height + 0.5);
        }

        /////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Translates original real rectangle to view rectangle.
        /// </summary>
        private void RealToViewRect(Rectangle OrigRect, ref Rectangle TransRect)
        {
            // Divides by ViewScaleFactor with the same half-up rounding. With factor 0.5, (5, 11,
            // 50, 25) becomes (10, 22, 100, 50). A round trip that starts at y = 21 therefore ends
            // at 22, because rounding in each direction is not undone.
            double x, y, Width, Height;

            x = OrigRect.Left / ViewScaleFactor;
            y = OrigRect.Top / ViewScaleFactor;
            Width = OrigRect.Width / ViewScaleFactor;
            Height = OrigRect.Height / ViewScaleFactor;

            TransRect.X = (int)Math.Floor(x + 0.5);
            TransRect.Y = (int)Math.Floor(y + 0.5);
            TransRect.Width = (int)Math.Floor(Width + 0.5);
            TransRect.Height = (int)Math.Floor(Height + 0.5);
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Draws a shadowed text.
        /// </summary>
        private void DrawShadowedText(Graphics g, string Text, Rectangle Box)
        {
            // Any drawing error is shown in a message box tagged with the method name and is not
            // passed on to the caller.
            try
            {
                // The font and brushes are created on each call and disposed at the end, so
                // nothing is kept between calls.
                Font ImageFont = new Font("Arial", 12, FontStyle.Bold);
                SolidBrush NormalBrush = new SolidBrush(Color.DeepSkyBlue);
                SolidBrush ShadowBrush = new SolidBrush(Color.Black);

                Point TextLocation = new Point();

                // Text is anchored at Box's top-left corner. Box's width and height are not used,
                // so text is not clipped to the box.
                Point NewLocation = Box.Location;
                NewLocation.Y = Box.Top;

                // The black copy is drawn first, one pixel right and down. The blue copy drawn on
                // top at the original spot leaves a one-pixel dark edge as the shadow.
                TextLocation.X = NewLocation.X + 1;
                TextLocation.Y = NewLocation.Y + 1;
                g.DrawString(Text, ImageFont, ShadowBrush, TextLocation);
                g.DrawString(Text, ImageFont, NormalBrush, NewLocation);

                ImageFont.Dispose();
                NormalBrush.Dispose();
                ShadowBrush.Dispose();
            }
            catch (Exception Exception)
            {
                MessageBox.Show(Exception.Message + " in DrawShadowedText");
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Checks if (X, Y) point is inside rectangle.
        /// </summary>
        private bool CheckMousePosition(Control Ctrl, int X, int Y, Rectangle Rect, SizeOptions Options)
        {
            // Returns true when (X, Y) lies inside Rect, edges included, and as a side effect sets
            // Ctrl's cursor and mSizeOperation for the next drag. X, Y and Rect must be in the
            // same coordinate space. ResizeDistance is the half-width in pixels of the grab band
            // around each edge.
            int ResizeDistance = 3;

            /// Check if mouse is inside rectangle
            if (X < Rect.Left || X > Rect.Right || Y < Rect.Top || Y > Rect.Bottom)
            {
                // Outside the rectangle, any operation left over from an earlier hover is cleared,
                // so a following DoSizeOperation call only refreshes.
                Ctrl.Cursor = Cursors.Default;
                mSizeOperation = SizeOperations.None;
                return false;
            }

            /// Check if user wants to move rectangle
            if (X > Rect.Left + ResizeDistance && X < Rect.Right - ResizeDistance &&
                Y > Rect.Top + ResizeDistance && Y < Rect.Bottom - ResizeDistance &&
                BRATETIA.CheckMask((uint)Options, 2u) == true)
            {
                // Move needs the point more than 3 pixels from every edge and CheckMask on Options
                // with 2u to return true. Example with Rect (100, 100, 200, 100), so Right 300 and
                // Bottom 200: (150, 150) gives Move, since 103 < 150 < 297 and 103 < 150 < 197.
                Ctrl.Cursor = Cursors.SizeAll;
                mSizeOperation = SizeOperations.Move;
            }
            /// Check if user wants to resize left side of the rectangle
            else if (X >= Rect.Left - ResizeDistance && X <= Rect.Left + ResizeDistance &&
                BRATETIA.CheckMask((uint)Options, 1u) == true)
            {
                // Edge bands are tested in the order left, right, top, bottom, so at a corner the
                // side edge wins: (101, 101) in the example rect gives Left, not Top. Points left
                // of Rect.Left were already rejected above, so the left band is in effect 100 to
                // 103.
                Ctrl.Cursor = Cursors.SizeWE;
                mSizeOperation = SizeOperations.Left;
            }
            /// Check if user wants to resize right side of the rectangle
            else if (X >= Rect.Right - ResizeDistance && X <= Rect.Right + ResizeDistance &&
                BRATETIA.CheckMask((uint)Options, 1u) == true)
            {
                // The right band is 297 to 300 in the example, because the outer check already
                // removed the part beyond the edge.
                Ctrl.Cursor = Cursors.SizeWE;
                mSizeOperation = SizeOperations.Right;
            }
            /// Check if user wants to resize top side of the rectangle
            else if (Y >= Rect.Top - ResizeDistance && Y <= Rect.Top + ResizeDistance &&
                BRATETIA.CheckMask((uint)Options, 1u) == true)
            {
                // Top and Bottom are reached only when the point is in neither side band. All four
                // edge branches need CheckMask on Options with 1u.
                Ctrl.Cursor = Cursors.SizeNS;
                mSizeOperation = SizeOperations.Top;
            }
            /// Check if user wants to resize bottom side of the rectangle
            else if (Y >= Rect.Bottom - ResizeDistance && Y <= Rect.Bottom + ResizeDistance &&
                BRATETIA.CheckMask((uint)Options, 1u) == true)
            {
                Ctrl.Cursor = Cursors.SizeNS;
                mSizeOperation = SizeOperations.Bottom;
            }
            else
            {
                // A point inside the rectangle but in no allowed zone still returns true, with
                // operation None. For example, (150, 150) gives this when CheckMask rejects 2u.
                // Callers can thus tell "inside" apart from "can act".
                Ctrl.Cursor = Cursors.Default;
                mSizeOperation = SizeOperations.None;
            }

            return true;
        }

        /// <summary>
        /// Does the specified operation.
        /// </summary>
        private void DoSizeOperation(Control Ctrl, int X, int Y, ref Rectangle Rect)
        {
            // Applies mSizeOperation to Rect by the distance the pointer moved since the previous
            // call. X and Y are converted from Ctrl's client space to screen space and compared
            // with StartPoint. StartPoint must already hold the previous pointer position in
            // screen coordinates.
            int IncrementX, IncrementY;

            /// Translate points
            Point TranslatedPoint = Ctrl.PointToScreen(new Point(X, Y));

            // Example: StartPoint (500, 400) with the pointer now at screen (510, 395) gives
            // IncrementX 10 and IncrementY -5.
            IncrementX = TranslatedPoint.X - StartPoint.X;
            IncrementY = TranslatedPoint.Y - StartPoint.Y;

            /// Save current position
            this.StartPoint = TranslatedPoint;

            // StartPoint was just overwritten, so each call applies only the step since the last
            // one. Adding these steps up follows the whole drag without keeping the original
            // rectangle.
            switch (this.mSizeOperation)
            {
                /// Move rectangle
                case SizeOperations.Move:
                    // Move shifts both coordinates by the step, then clamps: a negative X or Y
                    // becomes zero. A right or bottom edge past Ctrl's client area is pulled back
                    // onto the client border. With the example step, Rect (20, 30, 100, 50)
                    // becomes (30, 25, 100, 50).
                    Rect.X = Rect.X + IncrementX;
                    Rect.Y = Rect.Y + IncrementY;
                    if (Rect.X < 0) Rect.X = 0;
                    if (Rect.Y < 0) Rect.Y = 0;
                    // Example: client width 400 with X 320 and width 100 gives Right 420, so X
                    // becomes 300.
                    if (Rect.Right > Ctrl.ClientSize.Width) Rect.X = Ctrl.ClientSize.Width - Rect.Width;
                    if (Rect.Bottom > Ctrl.ClientSize.Height) Rect.Y = Ctrl.ClientSize.Height - Rect.Height;
                    break;
                /// Change left side of the rectangle
                case SizeOperations.Left:
                    // Moves X by the step and shrinks Width by the same amount, which keeps the
                    // right edge fixed. X 20 and width 100 with a step of 10 become X 30 and width
                    // 90, and the right edge stays at 120.
                    Rect.X = Rect.X + IncrementX;
                    Rect.Width = Rect.Width + (-IncrementX);
                    break;
                /// Change right side of the rectangle
                case SizeOperations.Right:
                    // Only Width changes, so X stays and the right edge follows the pointer.
                    Rect.Width = Rect.Width + IncrementX;
                    break;
                /// Change top side of the rectangle
                case SizeOperations.Top:
                    // Mirrors Left on the vertical axis, keeping the bottom edge fixed. The Bottom
                    // case below mirrors Right.
                    Rect.Y = Rect.Y + IncrementY;
                    Rect.Height = Rect.Height + (-IncrementY);
                    break;
                /// Change bottom side of the rectangle
                case SizeOperations.Bottom:
                    Rect.Height = Rect.Height + IncrementY;
                    break;
            }
            // Refresh repaints Ctrl at once after every call, including when the operation is
            // None.
            Ctrl.Refresh();
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Evaluate the quality in IAFIS quality.
        /// </summary>
        private bool EvalSegmentIAFISQuality(int Index)
        {
            // Chooses two thresholds for the segment, grades its quality into
            // SegmData[Index].QualityColor, and returns true only for a passing grade.
            // Interdigital and finger-phalanges segments use shared thresholds from CfgData. Every
            // other segment reads SegmCfgData at the same Index, so SegmData and SegmCfgData must
            // be ordered alike.
            int Threshold1, Threshold2;
            bool Result = false;

            if (this.SegmData[Index].FingerID == HandPart.LeftInterdigital || this.SegmData[Index].FingerID == HandPart.RightInterdigital)    /// Interdigitals
            {
                Threshold1 = MSGUIRef.CfgData.InterdigitalQualityThreshold1;
                Threshold2 = MSGUIRef.CfgData.InterdigitalQualityThreshold2;
            }
            else if (this.SegmData[Index].FingerID == HandPart.LeftFingerPhalanges || this.SegmData[Index].FingerID == HandPart.RightFingerPhalanges)  /// Finger phalanges
            {
                Threshold1 = MSGUIRef.CfgData.FingerPhalangesQualityThreshold1;
                Threshold2 = MSGUIRef.CfgData.FingerPhalangesQualityThreshold2;
            }
            else    /// Other different
            {
                Threshold1 = MSGUIRef.SegmCfgData[Index].QualityThreshold1;
                Threshold2 = MSGUIRef.SegmCfgData[Index].QualityThreshold2;
            }

            /// Assing quality box depending on threshold levels
            if (Threshold1 == 0 || Threshold2 == 0)
            {
                // A zero in either threshold turns grading off: the segment becomes Silver and
                // passes whatever its quality.
                this.SegmData[Index].QualityColor = Color.Silver;
                Result = true;
            }
            else if (MSGUIRef.CfgData.QualityAlgorithm == BRATETIA.QualityAlgorithms.NFIQAlgorithm)    /// NFIQ
            {
                // Under NFIQ, lower values pass. Example with Threshold1 2 and Threshold2 3:
                // quality 1 or 2 gives Lime and true, 3 gives Yellow and false, and 4 or more
                // gives Red and false.
                if (this.SegmData[Index].NFIQQuality <= Threshold1)
                {
                    this.SegmData[Index].QualityColor = Color.Lime;
                    Result = true;
                }
                else if (this.SegmData[Index].NFIQQuality > Threshold1 && this.SegmData[Index].NFIQQuality <= Threshold2)
                {
                    this.SegmData[Index].QualityColor = Color.Yellow;
                    Result = false;
                }
                else
                {
                    this.SegmData[Index].QualityColor = Color.Red;
                    Result = false;
                }
            }
            else
            {
                // Otherwise GBQuality is used and higher values pass, with the thresholds in
                // swapped roles. Example with Threshold1 40 and Threshold2 60: 60 or more gives
                // Lime and true, 40 to 59 gives Yellow and false, and below 40 gives Red and
                // false. Yellow fails in both branches, just like Red.
                if (this.SegmData[Index].GBQuality >= Threshold2)
                {
                    this.SegmData[Index].QualityColor = Color.Lime;
                    Result = true;
                }
                else if (this.SegmData[Index].GBQuality < Threshold2 && this.SegmData[Index].GBQuality >= Threshold1)
                {
                    this.SegmData[Index].QualityColor = Color.Yellow;
                    Result = false;
                }
                else
                {
                    this.SegmData[Index].QualityColor = Color.Red;
                    Result = false;
                }
            }
            // pboxImage is repainted before returning, so a repaint can pick up the new
            // QualityColor right away.
            this.pboxImage.Refresh();
            return Result;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Draws quality box on the specified graphic.
        /// </summary>
        private void DrawSegmentQuality(Graphics g, int Quality, Color QualityColor, Rectangle Box)
        {
            // Fills a QualityColor box in Box's bottom-right corner and writes Quality centered in
            // it in black. Errors are reported in a message box instead of being thrown.
            try
            {
                Int32 QualityWidth, QualityHeight;

                Font ImageFont = new Font("Arial", 10, FontStyle.Bold);
                SolidBrush NormalBrush = new SolidBrush(Color.Black);
                SolidBrush QualityBrush;

                Rectangle RectWidth = new Rectangle();

                // The box is 20 pixels wide under NFIQ and 30 otherwise, and 20 high in both
                // cases. Example with Box (0, 0, 200, 300): NFIQ gives (180, 280, 20, 20), and the
                // other algorithm gives (170, 280, 30, 20).
                if (MSGUIRef.CfgData.QualityAlgorithm == BRATETIA.QualityAlgorithms.NFIQAlgorithm)
                {
                    QualityWidth = 20;
                }
                else
                {
                    QualityWidth = 30;
                }
                QualityHeight = 20;

                RectWidth.X = Box.Right - QualityWidth;
                RectWidth.Y = Box.Bottom - QualityHeight;
                RectWidth.Width = QualityWidth;
                RectWidth.Height = QualityHeight;

                QualityBrush = new SolidBrush(QualityColor);
                g.FillRectangle(QualityBrush, RectWidth);

                StringFormat Format = new StringFormat();
                Format.Alignment = StringAlignment.Center;
                Format.LineAlignment = StringAlignment.Center;
                // Values 254 and 255 are shown as a dash. Any other value, negatives included, is
                // printed as a number.
                if (Quality == 254 || Quality == 255)
                {
                    g.DrawString("-", ImageFont, NormalBrush, RectWidth, Format);
                }
                else
                {
                    g.DrawString(Quality.ToString(), ImageFont, NormalBrush, RectWidth, Format);
                }
                // Every GDI object created here, the StringFormat included, is disposed before
                // leaving.
                ImageFont.Dispose();
                NormalBrush.Dispose();
                QualityBrush.Dispose();
                Format.Dispose();
            }
            catch (Exception Exception)
            {
                MessageBox.Show(Exception.Message + " in DrawSegmentQuality");
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Draws the diagnostic icon on the specified graphic.
        /// </summary>
        private void DrawSegmentDiagnostic(Graphics g, Image Icon, Rectangle Box)
        {
            try
            {
                // Places Icon at its own size in Box's bottom-left corner. Example: Box (10, 20,
                // 200, 300) with a 16 by 16 icon gives (10, 304, 16, 16). A null Icon throws on
                // Icon.Height, and the catch below reports it.
                Rectangle RectDiagnostic = new Rectangle();
                RectDiagnostic.X = Box.X;
                RectDiagnostic.Y = Box.Y + Box.Height - Icon.Height;
                RectDiagnostic.Width = Icon.Width;
                RectDiagnostic.Height = Icon.Height;

                g.DrawImage(Icon, RectDiagnostic);
            }
            catch (Exception Exception)
            {
                MessageBox.Show(Exception.Message + " in DrawSegmentDiagnostic");
            }
        }

        /// <summary>
        /// Shows the scanned object pictogram.
        /// </summary>
        private void ShowScannedObjectPictogram()
        {
            // Shows the pictogram for ScannedObjectID by looking up a key in imgLstHands. Several
            // IDs share one image: 1, 11, 86 and 96 all use Right_Thumb.bmp, and 40 and 70 both
            // use Left_Thumb_Full.bmp. Cases within a group are not in numeric order, so find a
            // case by its number, not by its position.
            switch (this.ScannedObject.ScannedObjectID)
            {
                /// Single Finger
                case 1: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb.bmp"]; break;
                case 2: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index.bmp"]; break;
                case 3: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle.bmp"]; break;
                case 4: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring.bmp"]; break;
                case 5: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little.bmp"]; break;
                case 6: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb.bmp"]; break;
                case 7: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index.bmp"]; break;
                case 8: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle.bmp"]; break;
                case 9: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring.bmp"]; break;
                case 10: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little.bmp"]; break;
                case 11: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb.bmp"]; break;
                case 12: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index.bmp"]; break;
                case 13: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle.bmp"]; break;
                case 14: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring.bmp"]; break;
                case 15: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little.bmp"]; break;
                case 16: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb.bmp"]; break;
                case 17: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index.bmp"]; break;
                case 18: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle.bmp"]; break;
                case 19: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring.bmp"]; break;
                case 20: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little.bmp"]; break;
                /// Plain Two Thumbs
                case 21: this.pboxScannedObject.Image = imgLstHands.Images["2_Thumbs.bmp"]; break;
                /// Plain Four Fingers
                case 22: this.pboxScannedObject.Image = imgLstHands.Images["Left_4_Fingers.bmp"]; break;
                case 23: this.pboxScannedObject.Image = imgLstHands.Images["Right_4_Fingers.bmp"]; break;
                /// Full Palms
                case 26: this.pboxScannedObject.Image = imgLstHands.Images["Left_Upper_Palm.bmp"]; break;
                case 27: this.pboxScannedObject.Image = imgLstHands.Images["Right_Upper_Palm.bmp"]; break;
                case 28: this.pboxScannedObject.Image = imgLstHands.Images["Left_Lower_Palm.bmp"]; break;
                case 29: this.pboxScannedObject.Image = imgLstHands.Images["Right_Lower_Palm.bmp"]; break;
                case 30: this.pboxScannedObject.Image = imgLstHands.Images["Left_Writer_Palm.bmp"]; break;
                case 31: this.pboxScannedObject.Image = imgLstHands.Images["Right_Writer_Palm.bmp"]; break;
                // IDs 24, 25, 33, 85 and 34 sit in this group although their numbers are out of
                // sequence with it.
                case 24: this.pboxScannedObject.Image = imgLstHands.Images["Left_Slap_2.bmp"]; break;
                case 25: this.pboxScannedObject.Image = imgLstHands.Images["Right_Slap_2.bmp"]; break;
                case 33: this.pboxScannedObject.Image = imgLstHands.Images["2_Indexes.bmp"]; break;
                case 85: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thenar.bmp"]; break;
                case 34: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thenar.bmp"]; break;

                /// Slap
                case 40: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb_Full.bmp"]; break;
                case 41: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index_Full.bmp"]; break;
                case 42: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle_Full.bmp"]; break;
                case 43: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring_Full.bmp"]; break;
                case 44: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little_Full.bmp"]; break;
                case 35: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb_Full.bmp"]; break;
                case 36: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index_Full.bmp"]; break;
                case 37: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle_Full.bmp"]; break;
                case 38: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring_Full.bmp"]; break;
                case 39: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little_Full.bmp"]; break;

                /// Rolled left
                case 50: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb_Left_Side.bmp"]; break;
                case 51: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index_Left_Side.bmp"]; break;
                case 52: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle_Left_Side.bmp"]; break;
                case 53: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring_Left_Side.bmp"]; break;
                case 54: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little_Left_Side.bmp"]; break;
                case 45: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb_Left_Side.bmp"]; break;
                case 46: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index_Left_Side.bmp"]; break;
                case 47: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle_Left_Side.bmp"]; break;
                case 48: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring_Left_Side.bmp"]; break;
                case 49: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little_Left_Side.bmp"]; break;
                /// Rolled right
                case 60: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb_Right_Side.bmp"]; break;
                case 61: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index_Right_Side.bmp"]; break;
                case 62: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle_Right_Side.bmp"]; break;
                case 63: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring_Right_Side.bmp"]; break;
                case 64: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little_Right_Side.bmp"]; break;
                case 55: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb_Right_Side.bmp"]; break;
                case 56: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index_Right_Side.bmp"]; break;
                case 57: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle_Right_Side.bmp"]; break;
                case 58: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring_Right_Side.bmp"]; break;
                case 59: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little_Right_Side.bmp"]; break;

                // IDs 65 to 74 reuse the same Full images as 35 to 44, again with left above
                // right.
                case 70: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb_Full.bmp"]; break;
                case 71: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index_Full.bmp"]; break;
                case 72: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle_Full.bmp"]; break;
                case 73: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring_Full.bmp"]; break;
                case 74: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little_Full.bmp"]; break;
                case 65: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb_Full.bmp"]; break;
                case 66: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index_Full.bmp"]; break;
                case 67: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle_Full.bmp"]; break;
                case 68: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring_Full.bmp"]; break;
                case 69: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little_Full.bmp"]; break;

                /// Last Prints
                case 80: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb_Tip.bmp"]; break;
                case 81: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index_Tip.bmp"]; break;
                case 82: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle_Tip.bmp"]; break;
                case 83: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring_Tip.bmp"]; break;
                case 84: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little_Tip.bmp"]; break;
                case 75: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb_Tip.bmp"]; break;
                case 76: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index_Tip.bmp"]; break;
                case 77: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle_Tip.bmp"]; break;
                case 78: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring_Tip.bmp"]; break;
                case 79: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little_Tip.bmp"]; break;

                /// Last Prints Outlines
                case 86: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb.bmp"]; break;
                case 87: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index.bmp"]; break;
                case 88: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle.bmp"]; break;
                case 89: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring.bmp"]; break;
                case 90: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little.bmp"]; break;
                case 91: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb.bmp"]; break;
                case 92: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index.bmp"]; break;
                case 93: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle.bmp"]; break;
                case 94: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring.bmp"]; break;
                case 95: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little.bmp"]; break;
                /// Last Prints Full
                case 96: this.pboxScannedObject.Image = imgLstHands.Images["Right_Thumb.bmp"]; break;
                case 97: this.pboxScannedObject.Image = imgLstHands.Images["Right_Index.bmp"]; break;
                case 98: this.pboxScannedObject.Image = imgLstHands.Images["Right_Middle.bmp"]; break;
                case 99: this.pboxScannedObject.Image = imgLstHands.Images["Right_Ring.bmp"]; break;
                case 100: this.pboxScannedObject.Image = imgLstHands.Images["Right_Little.bmp"]; break;
                case 101: this.pboxScannedObject.Image = imgLstHands.Images["Left_Thumb.bmp"]; break;
                case 102: this.pboxScannedObject.Image = imgLstHands.Images["Left_Index.bmp"]; break;
                case 103: this.pboxScannedObject.Image = imgLstHands.Images["Left_Middle.bmp"]; break;
                case 104: this.pboxScannedObject.Image = imgLstHands.Images["Left_Ring.bmp"]; break;
                case 105: this.pboxScannedObject.Image = imgLstHands.Images["Left_Little.bmp"]; break;

                case 106: this.pboxScannedObject.Image = imgLstHands.Images["Left_Writer_Palm.bmp"]; break;
                case 107: this.pboxScannedObject.Image = imgLstHands.Images["Right_Writer_Palm.bmp"]; break;
                // ID 32 and every unlisted ID reach break without setting pboxScannedObject.Image,
                // so the previous pictogram stays on screen.
                case 32:
                default: break;
            }
        }
    }
}
