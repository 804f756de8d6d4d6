/*
 * Converts between raw 8-bit grayscale buffers and 8bpp indexed Bitmaps, and classifies GBMSAPI
 * scan object IDs. The raw buffers are row-major and unpadded, Width*Height bytes long. The bitmap
 * helpers lock the bitmap, copy either in one block or row by row depending on stride padding, and
 * then unlock. The classification predicates first reduce an ID to its type code through
 * GBMSAPI_NET_GetTypeFromObject and then test that code. Two lookup methods map scan object IDs to
 * AN2K finger and palm position strings and back, and the two mappings are not symmetric.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AN2K_NET_WRAPPER;
using GBMSAPI_NET;
using GBMSAPI_NET_Defines = GBMSAPI_NET.GBMSAPI_NET_Defines;

namespace LanraRix
{
    public class BRATETIA
    {
        /// <summary>
        /// Expects bmpImage to already be 8bpp indexed at the target size, and RawImage to hold at
        /// least Width*Height tightly packed bytes. Errors are reported in a message box rather
        /// than thrown, so the caller cannot tell whether the bitmap was filled. The ref parameter
        /// is never reassigned.
        /// </summary>
        public static void CopyRawImageIntoBitmap(byte[] RawImage, ref Bitmap bmpImage)
        {
            try
            {
                // The whole image is locked for writing in 8bpp indexed format, so each pixel is
                // one byte and Scan0 points to the first row.
                BitmapData bitmapData = bmpImage.LockBits(new Rectangle(0, 0, bmpImage.Width, bmpImage.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                try
                {
                    // GDI+ may pad each row to a multiple of 4 bytes. For example, a width of 401
                    // gives a stride of 404, so padBytes is 3.
                    int padBytes = bitmapData.Stride - bmpImage.Width;
                    // Without padding, the source and destination layouts are identical, so one
                    // bulk copy of Width*Height bytes is enough.
                    if (padBytes == 0)
                    {
                        Marshal.Copy(RawImage, 0, bitmapData.Scan0, bmpImage.Width * bmpImage.Height);
                    }
                    else
                    {
                        // With padding, each row is copied separately. The source advances by
                        // Width and the destination by Stride, so padding bytes are skipped. For
                        // width 401 and height 2, source offsets 0 and 401 go to Scan0 and
                        // Scan0+404.
                        int imgPos = 0;
                        // The row address is kept as a 64-bit integer so that adding Stride works
                        // for addresses above the 32-bit range.
                        long bmpPos = bitmapData.Scan0.ToInt64();
                        for (int i = 0; i < bmpImage.Height; i++)
                        {
                            Marshal.Copy(RawImage, imgPos, new IntPtr(bmpPos), bmpImage.Width);
                            bmpPos += bitmapData.Stride;
                            imgPos += bmpImage.Width;
                        }
                    }
                }
                finally
                {
                    // Unlocking in finally releases the bitmap even when a copy throws, and this
                    // happens before the outer catch shows the message.
                    bmpImage.UnlockBits(bitmapData);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " in CopyRawImageIntoBitmap", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Creates the bitmap, installs the gray palette, and then copies the pixels. Without the
        /// palette, index values would not display as matching gray levels. The caller owns the
        /// returned bitmap. If the copy fails, a message is shown and the bitmap is still returned.
        /// </summary>
        public static Bitmap RawImageToBitmap(byte[] RawImage, int SizeX, int SizeY)
        {
            Bitmap bmpImage = new Bitmap(SizeX, SizeY, PixelFormat.Format8bppIndexed);
            SetGrayPalette(ref bmpImage);
            CopyRawImageIntoBitmap(RawImage, ref bmpImage);
            return bmpImage;
        }

        /// <summary>
        /// This is the inverse of CopyRawImageIntoBitmap. The caller must allocate RawImage with at
        /// least Width*Height bytes, and the bitmap must be lockable as 8bpp indexed. Unlike the
        /// write path, there is no catch here, so exceptions reach the caller.
        /// </summary>
        public static void BitmapToRawImage(Bitmap bmpImage, byte[] RawImage)
        {
            BitmapData bitmapData = bmpImage.LockBits(new Rectangle(0, 0, bmpImage.Width, bmpImage.Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            try
            {
                int padBytes = bitmapData.Stride - bmpImage.Width;
                if (padBytes == 0)
                {
                    Marshal.Copy(bitmapData.Scan0, RawImage, 0, bmpImage.Width * bmpImage.Height);
                }
                else
                {
                    // This walks the padded rows in the opposite direction, reading Width bytes
                    // every Stride bytes from the bitmap into consecutive Width-sized blocks of
                    // RawImage.
                    int imgPos = 0;
                    long bmpPos = bitmapData.Scan0.ToInt64();
                    for (int i = 0; i < bmpImage.Height; i++)
                    {
                        Marshal.Copy(new IntPtr(bmpPos), RawImage, imgPos, bmpImage.Width);
                        bmpPos += bitmapData.Stride;
                        imgPos += bmpImage.Width;
                    }
                }
            }
            finally
            {
                bmpImage.UnlockBits(bitmapData);
            }
        }

        /// <summary>
        /// Maps each palette index i to the gray color (i, i, i). For example, index 128 becomes
        /// RGB 128,128,128, so a raw byte value displays as the same gray level. The entry count
        /// comes from the bitmap's own palette, which for an 8bpp image is 256 and keeps i inside
        /// Color.FromArgb's 0–255 range.
        /// </summary>
        public static void SetGrayPalette(ref Bitmap bmpImage)
        {
            ColorPalette palette = bmpImage.Palette;
            for (int i = 0; i < palette.Entries.Length; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            // Bitmap.Palette returns a copy, so the edited palette must be assigned back for the
            // changes to take effect.
            bmpImage.Palette = palette;
        }

        /// <summary>
        /// Returns true if any bit of Flag is also set in Val, not only if all of them are. For
        /// example, Val 6 with Flag 4 gives true, and Val 6 with Flag 9 gives false.
        /// </summary>
        public static bool CheckMask(uint Val, uint Flag)
        {
            if ((Val & Flag) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts IDs 1 through 31, plus 33. It rejects 0, 32 and everything above 33.
        /// </summary>
        internal static bool IsValidScannedObjectID(uint ScannedObjectID)
        {
            switch (ScannedObjectID)
            {
                case 1u:
                case 2u:
                case 3u:
                case 4u:
                case 5u:
                case 6u:
                case 7u:
                case 8u:
                case 9u:
                case 10u:
                case 11u:
                case 12u:
                case 13u:
                case 14u:
                case 15u:
                case 16u:
                case 17u:
                case 18u:
                case 19u:
                case 20u:
                case 21u:
                case 22u:
                case 23u:
                case 24u:
                case 25u:
                case 26u:
                case 27u:
                case 28u:
                case 29u:
                case 30u:
                case 31u:
                case 33u:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Compares the type code of the ID, not the ID itself, against four slap type codes.
        /// </summary>
        public static bool IsSlap(uint ScanObjID)
        {
            switch (GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID))
            {
                case 4u:
                case 16u:
                case 8u:
                case 256u:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsRolled(uint ScanObjID)
        {
            if (GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID) == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts type codes 1 and 2, so it is true exactly when IsRolled or IsFlatSingleFinger is
        /// true.
        /// </summary>
        public static bool IsSingleFinger(uint ScanObjID)
        {
            uint scanObjType = GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (scanObjType == 1 || scanObjType == 2)
            {
                return true;
            }
            return false;
        }

        public static bool IsFlatSingleFinger(uint ScanObjID)
        {
            if (GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID) == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts type codes 32, 64 and 128. These are the same codes that IsLowerPalm,
        /// IsUpperPalm and IsWritersPalm test individually, so it is true whenever any of those is
        /// true.
        /// </summary>
        public static bool IsPalm(uint ScanObjID)
        {
            switch (GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID))
            {
                case 32u:
                case 64u:
                case 128u:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsLowerPalm(uint ScanObjID)
        {
            if (GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID) == 32)
            {
                return true;
            }
            return false;
        }

        public static bool IsUpperPalm(uint ScanObjID)
        {
            if (GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID) == 64)
            {
                return true;
            }
            return false;
        }

        public static bool IsWritersPalm(uint ScanObjID)
        {
            if (GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID) == 128)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps IDs 1–10 and 11–20 to the same ten finger positions, so 7 and 17 both become left
        /// index. IDs 21–23 map to multi-finger positions and IDs 26–31 to palm positions. Any
        /// other ID, including 24, 25 and 33 that IsValidScannedObjectID accepts, falls through to
        /// the unknown finger position.
        /// </summary>
        public static string ScannedObjectIDToAN2KFingerID(uint ScanObjID)
        {
            string result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN;
            switch (ScanObjID)
            {
                case 7u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX;
                    break;
                case 10u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE;
                    break;
                case 8u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE;
                    break;
                case 9u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING;
                    break;
                case 6u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB;
                    break;
                case 2u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX;
                    break;
                case 5u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE;
                    break;
                case 3u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE;
                    break;
                case 4u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING;
                    break;
                case 1u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB;
                    break;
                case 17u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX;
                    break;
                case 20u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE;
                    break;
                case 18u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE;
                    break;
                case 19u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING;
                    break;
                case 16u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB;
                    break;
                case 12u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX;
                    break;
                case 15u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE;
                    break;
                case 13u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE;
                    break;
                case 14u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING;
                    break;
                case 11u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB;
                    break;
                case 21u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_2_THUMBS;
                    break;
                case 22u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_4_FING;
                    break;
                case 23u:
                    result = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_4_FING;
                    break;
                case 26u:
                    result = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_UPPER_PALM;
                    break;
                case 27u:
                    result = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGHT_UPPER_PALM;
                    break;
                case 28u:
                    result = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_LOWER_PALM;
                    break;
                case 29u:
                    result = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGTH_LOWER_PALM;
                    break;
                case 30u:
                    result = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_WRITER_PALM;
                    break;
                case 31u:
                    result = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGHT_WRITER_PALM;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Finger positions map back only to IDs 1–10, never to 11–20. A round trip from 17
        /// therefore ends at 7. Strings are compared with ordinal, case-sensitive equality. The
        /// unknown position and any unmatched text fall through to 0.
        /// </summary>
        public static uint AN2KFingerIDToScannedObjectID(string AN2KFingerID)
        {
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX)
            {
                return 7u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE)
            {
                return 10u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE)
            {
                return 8u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING)
            {
                return 9u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB)
            {
                return 6u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX)
            {
                return 2u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE)
            {
                return 5u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE)
            {
                return 3u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING)
            {
                return 4u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB)
            {
                return 1u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_2_THUMBS)
            {
                return 21u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_4_FING)
            {
                return 22u;
            }
            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_4_FING)
            {
                return 23u;
            }
            if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_UPPER_PALM)
            {
                return 26u;
            }
            if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGHT_UPPER_PALM)
            {
                return 27u;
            }
            if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_LOWER_PALM)
            {
                return 28u;
            }
            if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGTH_LOWER_PALM)
            {
                return 29u;
            }
            if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_WRITER_PALM)
            {
                return 30u;
            }
            if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGHT_WRITER_PALM)
            {
                return 31u;
            }
            // Zero means no match, and IsValidScannedObjectID rejects it, so callers can test the
            // result with that method.
            return 0u;
        }
    }
}
