using System.Drawing;
using System.Drawing.Imaging;
using AN2K_NET_WRAPPER;
using Xunit;

namespace MELVENIX.Tests
{
    public class StaticHelperTests
    {
        [Fact]
        public void OlderCopyClassifiesObjectsAndMapsPositions()
        {
            Assert.True(LanraRix.BRATETIA.IsSlap(23));
            Assert.True(LanraRix.BRATETIA.IsRolled(11));
            Assert.False(LanraRix.BRATETIA.IsRolled(1));
            Assert.True(LanraRix.BRATETIA.IsSingleFinger(20));
            Assert.True(LanraRix.BRATETIA.IsLowerPalm(28));
            Assert.True(LanraRix.BRATETIA.IsWritersPalm(31));
            Assert.Equal(NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX, LanraRix.BRATETIA.ScannedObjectIDToAN2KFingerID(17));
            Assert.Equal(NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN, LanraRix.BRATETIA.ScannedObjectIDToAN2KFingerID(35));
            Assert.Equal(7u, LanraRix.BRATETIA.AN2KFingerIDToScannedObjectID(NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX));
        }

        [Fact]
        public void OlderCopyRoundTripsRawImageWithPaddedRows()
        {
            // 401 pixels a row: GDI+ pads the stride to 404.
            byte[] raw = new byte[401 * 3];
            for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i * 7);
            Bitmap bmp = LanraRix.BRATETIA.RawImageToBitmap(raw, 401, 3);
            Assert.Equal(PixelFormat.Format8bppIndexed, bmp.PixelFormat);
            byte[] back = new byte[raw.Length];
            LanraRix.BRATETIA.BitmapToRawImage(bmp, back);
            Assert.Equal(raw, back);
        }
    }
}
