/*
 * Shows bmpImage, which the caller sets before showing. The picture box sizes itself to the
 * bitmap, and the client area is capped at 800 by 800 pixels, so larger images scroll.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELVENIX
{
    /// <summary>
    /// Shows the image of one segment, modally, at its own size.
    /// </summary>
    internal class ViewSegmForm : Form
    {
        public Bitmap bmpImage;

        public ViewSegmForm()
        {
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.AutoScroll = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PictureBox pboxSegment = new PictureBox();
            pboxSegment.SizeMode = PictureBoxSizeMode.AutoSize;
            pboxSegment.Image = bmpImage;
            this.Controls.Add(pboxSegment);
            // With no bitmap the window keeps its default size. A 1000 by 600 image gives an 800
            // by 600 client area that scrolls sideways.
            if (bmpImage != null)
                this.ClientSize = new Size(Math.Min(bmpImage.Width, 800), Math.Min(bmpImage.Height, 800));
        }
    }
}
