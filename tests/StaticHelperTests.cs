/*
 * Tests the static helpers of BRATETIA and of LanraRix.BRATETIA: classifying scanned object IDs,
 * mapping between object IDs and AN2K positions, and converting between raw 8-bit buffers and
 * indexed bitmaps. The two classes share method names but do not agree on every ID, as the check
 * on ID 86 shows.
 */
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
            // An ID with no position, such as 35 here, maps to NW_ETFS_14_FGP_UNKNOWN.
            Assert.Equal(NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN, LanraRix.BRATETIA.ScannedObjectIDToAN2KFingerID(35));
            Assert.Equal(7u, LanraRix.BRATETIA.AN2KFingerIDToScannedObjectID(NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX));
        }

        [Fact]
        public void OlderCopyRoundTripsRawImageWithPaddedRows()
        {
            // 401 pixels a row: GDI+ pads the stride to 404.
            byte[] raw = new byte[401 * 3];
            // Each byte is i times 7 cut to 8 bits, so neighbouring pixels differ and a shifted or
            // dropped byte would change the comparison.
            for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i * 7);
            Bitmap bmp = LanraRix.BRATETIA.RawImageToBitmap(raw, 401, 3);
            Assert.Equal(PixelFormat.Format8bppIndexed, bmp.PixelFormat);
            byte[] back = new byte[raw.Length];
            LanraRix.BRATETIA.BitmapToRawImage(bmp, back);
            // The round trip must skip the 3 pad bytes of each 404-byte row in both directions for
            // the raw buffer to come back exactly.
            Assert.Equal(raw, back);
        }
            [Fact]
        public void ClassifiesObjectsAndMapsPositions()
        {
            Assert.True(BRATETIA.IsRolled(86));
            Assert.False(LanraRix.BRATETIA.IsRolled(86));
            Assert.True(BRATETIA.IsSingleFinger(45));
            Assert.True(BRATETIA.IsJoint(65) && BRATETIA.IsRolledJoint(65) && !BRATETIA.IsFlatJoint(65));
            Assert.True(BRATETIA.IsThumbJoint(40));
            Assert.False(BRATETIA.IsThumbJoint(41));
            Assert.True(BRATETIA.IsRolledTip(75) && BRATETIA.IsRolledThenar(85) && BRATETIA.IsRolledHypothenar(106));
            Assert.True(BRATETIA.IsUpperPalm(27) && BRATETIA.IsLowerPalm(29) && BRATETIA.IsWritersPalm(30));
            Assert.Equal(NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX, BRATETIA.ScannedObjectIDToAN2KFingerID(66));
            // Palm IDs go through the same method and map to palm positions, for example 29 to the
            // right lower palm.
            Assert.Equal(NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGTH_LOWER_PALM, BRATETIA.ScannedObjectIDToAN2KFingerID(29));
            Assert.Equal(NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN, BRATETIA.ScannedObjectIDToAN2KFingerID(24));
            Assert.Equal(10u, BRATETIA.AN2KFingerIDToScannedObjectID(NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE));
            Assert.True(BRATETIA.IsOldScanner(2));
            Assert.False(BRATETIA.IsOldScanner(10));
            // 0x6 and 0x3 share only bit 0x2, and the check still passes.
            Assert.True(BRATETIA.CheckMask(0x6, 0x3));
        }

        [Fact]
        public void ConvertsRawImagesAndCopiesRegions()
        {
            byte[] raw = new byte[401 * 3];
            for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i * 7);
            Bitmap bmp = BRATETIA.RawImageToBitmap(raw, 401, 3);
            // The palette is a grey ramp: entry 7 has red, green and blue all 7.
            Assert.Equal(Color.FromArgb(7, 7, 7), bmp.Palette.Entries[7]);
            byte[] back = new byte[raw.Length];
            BRATETIA.BitmapToRawImage(bmp, back);
            Assert.Equal(raw, back);

            byte[] dest = new byte[4 * 2];
            // Copies the 2 by 2 block at (1, 1) of the 401 by 3 source into the 4 by 2 target at
            // (2, 0): source row 1 starts at 401, so the block takes raw[402], raw[403], then
            // raw[803], raw[804] from row 2, placing them at target indices 2, 3, 6 and 7 and
            // leaving the rest 0.
            BRATETIA.CopyRawImageRegionIntoRawImage(raw, 401, 3, 1, 1, 2, 2, ref dest, 4, 2, 2, 0);
            Assert.Equal(new byte[] { 0, 0, raw[402], raw[403], 0, 0, raw[803], raw[804] }, dest);
        }
    }
}
