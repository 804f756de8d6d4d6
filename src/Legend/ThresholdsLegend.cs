/*
 * Draws three equal colour bands across the control, green, yellow and red, each labelled with the
 * value range it covers. SetThresholds stores both thresholds and the mode and forces a repaint.
 * OnPaint builds the labels from those fields on every paint, so until the first SetThresholds
 * call the labels read from zero thresholds in mode 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELVENIX.Legend
{
    /// <summary>
    /// Legend of the green, yellow and red bands that two thresholds make. Mode 0: lower is better
    /// (NFIQ, artefact size); mode 1: higher is better (GB quality).
    /// </summary>
    public class ThresholdsLegend : UserControl
    {
        private Int32 Threshold1;
        private Int32 Threshold2;
        private Int32 Mode;

        public ThresholdsLegend()
        {
            this.DoubleBuffered = true;
        }

        public void SetThresholds(Int32 T1, Int32 T2, Int32 Mode)
        {
            this.Threshold1 = T1;
            this.Threshold2 = T2;
            this.Mode = Mode;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            String[] Texts;
            // Any mode other than 0 takes the second labelling. With T1 = 3 and T2 = 5, mode 0
            // gives "<=3", "<=5", ">5" and mode 1 gives ">=5", ">=3", "<3". The bands read in
            // sequence only when T2 is at least T1.
            if (Mode == 0)
                Texts = new String[] { "<=" + Threshold1, "<=" + Threshold2, ">" + Threshold2 };
            else
                Texts = new String[] { ">=" + Threshold2, ">=" + Threshold1, "<" + Threshold1 };
            Color[] Colors = new Color[] { Color.LimeGreen, Color.Yellow, Color.Red };
            // This is integer division, so a width of 100 gives three 33-pixel bands and leaves
            // the rightmost pixel column unpainted by them.
            Int32 BandWidth = Width / 3;
            for (Int32 i = 0; i < 3; i++)
            {
                Rectangle Band = new Rectangle(i * BandWidth, 0, BandWidth - 1, Height - 1);
                using (SolidBrush Brush = new SolidBrush(Colors[i]))
                    e.Graphics.FillRectangle(Brush, Band);
                e.Graphics.DrawRectangle(Pens.Gray, Band);
                TextRenderer.DrawText(e.Graphics, Texts[i], Font, Band, Color.Black,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
