/*
 * Paints a bar in the top half of the control whose length follows the current value. Its colour
 * depends on where the value falls against the two thresholds. Each threshold gets a black tick
 * and a number under the bar, and the value itself is printed at the right. MaxValue,
 * SetThresholds and SetValue each store their input and invalidate, and OnPaint turns values into
 * pixels through ToX.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELVENIX.NFIQExplorer
{
    /// <summary>
    /// Live bar of a value from 0 to MaxValue with marks at two thresholds. The bar is red below
    /// the first threshold, yellow below the second and green from there on.
    /// </summary>
    public class ThresholdProgressBar : UserControl
    {
        private Int32 mMaxValue = 100;
        private Int32 Threshold1;
        private Int32 Threshold2;
        private Int32 Value;

        public ThresholdProgressBar()
        {
            this.DoubleBuffered = true;
        }

        public Int32 MaxValue
        {
            // The maximum is kept at 1 or more so ToX never divides by zero. A Value stored under
            // an older maximum is not clamped again.
            set { this.mMaxValue = Math.Max(1, value); Invalidate(); }
        }

        public void SetThresholds(Int32 T1, Int32 T2)
        {
            this.Threshold1 = T1;
            this.Threshold2 = T2;
            Invalidate();
        }

        public void SetValue(Int32 Value)
        {
            // The value is clamped into 0..MaxValue, so the bar never runs past either end.
            this.Value = Math.Max(0, Math.Min(mMaxValue, Value));
            Invalidate();
        }

        private Int32 ToX(Int32 Val)
        {
            // Multiplies before dividing to keep integer precision: with Width 201 and MaxValue
            // 100, a value of 50 maps to x = 100.
            return (Width - 1) * Val / mMaxValue;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Int32 BarHeight = Height / 2;
            // With thresholds 40 and 70, a value of 39 is red, 40 to 69 is yellow, and 70 or more
            // is green.
            Color BarColor = Value < Threshold1 ? Color.Red : (Value < Threshold2 ? Color.Yellow : Color.LimeGreen);
            e.Graphics.FillRectangle(Brushes.White, 0, 0, Width - 1, BarHeight);
            using (SolidBrush Brush = new SolidBrush(BarColor))
                e.Graphics.FillRectangle(Brush, 0, 0, ToX(Value), BarHeight);
            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, BarHeight);
            foreach (Int32 Threshold in new Int32[] { Threshold1, Threshold2 })
            {
                // The tick position is clamped to the bar, but the label shows the unclamped
                // threshold. The label is shifted 8 pixels left and kept from going past the left
                // edge.
                Int32 X = ToX(Math.Max(0, Math.Min(mMaxValue, Threshold)));
                e.Graphics.DrawLine(Pens.Black, X, 0, X, BarHeight + 3);
                TextRenderer.DrawText(e.Graphics, Threshold.ToString(), Font, new Point(Math.Max(0, X - 8), BarHeight + 3), Color.Black);
            }
            TextRenderer.DrawText(e.Graphics, Value.ToString(), Font, new Point(Width - 30, BarHeight + 3), Color.Black);
        }
    }
}
