// Stand-in for the image library GBFINIMG_NET_WRAPPER, which is not to be had: the licence
// check, and segmentation and processing computed from the pixels they get. Dark regions are
// the fingers or palm; boxes, segment images, quality, completeness, validity and inclination
// come from them.
using System;
using System.Collections.Generic;
using System.Drawing;
using AN2K_NET_WRAPPER;
using ScannerStandIns;

namespace GBFINIMG_NET_WRAPPER
{
    public static class NW_GBFINIMG_ErrorCodes
    {
        public const int NW_GBFINIMG_NO_ERROR = 0;
        public const int NW_GBFINIMG_ERROR = 1;
    }

    public static class NW_GBFINIMG_ROTATION_FACTOR
    {
        public const double NW_GBFINIMG_ROTATION_BUFFER_FACTOR = 2.0;
    }

    public static class NW_GBFINIMG_IMAGE_TYPES
    {
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_SINGLE_FINGER = 1;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_4 = 2;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_4 = 3;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_THUMBS_2 = 4;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_2 = 5;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_2 = 6;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_HALF_PALM_UPPER = 7;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_HALF_PALM_UPPER = 8;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_HALF_PALM = 9;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_HALF_PALM = 10;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_WRITER_PALM = 11;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_WRITER_PALM = 12;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_ROLLED_THENAR = 13;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_ROLLED_THENAR = 14;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_ROLLED_JOINT_FINGER_FV1 = 15;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_FLAT_JOINT_FINGER_FV2 = 16;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_FLAT_JOINT_FINGER_FV3 = 17;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_FLAT_JOINT_FINGER_FV4 = 18;
        public const uint NW_GBFINIMG_INPUT_IMAGE_TYPE_ROLLED_TIP = 19;
    }

    public static class NW_GBFINIMG_SEGMENTATION_OPTIONS
    {
        public const uint NW_GBFINIMG_REFINE_FINGERPRINT_CONTRAST_AND_CLEAN_BACKGROUND = 0x1;
        public const uint NW_GBFINIMG_HALO_LATENT_ELIMINATION = 0x2;
        public const uint NW_GBFINIMG_SEGMENT_VERTICAL_ROTATION = 0x4;
        public const uint NW_GBFINIMG_1000DPI_PRINT_IMAGE_PROCESSING = 0x8;
        public const uint NW_GBFINIMG_ALLOW_INCOMPLETE_SLAP_SEGMENTS_DATA_GENERATION = 0x10;
        public const uint NW_GBFINIMG_DISABLE_LEFT_RIGHT_HAND_MIXUP_CHECK = 0x20;
        public const uint NW_GBFINIMG_FAST_PROCESSING_PRELIMINARY_SEGMENT_DATA = 0x40;
        public const uint NW_GBFINIMG_PALM_PRINT_IMAGE_DELETE_FINGER_SEGMENTS = 0x80;
        public const uint NW_GBFINIMG_PALM_PRINT_IMAGE_QUALITY_CALCULATION = 0x100;
        public const uint NW_GBFINIMG_JOINT_FINGER_IS_THUMB = 0x200;
    }

    public static class NW_GBFINIMG_MISSING_FINGER_SLAP4
    {
        public const byte NW_GBFINIMG_MISSING_FINGER_SLAP4_INDEX = 0x1;
        public const byte NW_GBFINIMG_MISSING_FINGER_SLAP4_MIDDLE = 0x2;
        public const byte NW_GBFINIMG_MISSING_FINGER_SLAP4_RING = 0x4;
        public const byte NW_GBFINIMG_MISSING_FINGER_SLAP4_LITTLE = 0x8;
    }

    public struct NW_GBFINIMG_LicenseUSBScannerCheck
    {
        /// <summary>0 licensed, 1 USB driver error, 2 not licensed.</summary>
        public int Result;
        public uint UsbDriverErrorCodeDetail;
    }

    public class NW_GBFINIMG_SEGMENT_IMAGE_EXTERNAL_INFO
    {
        public string FingerID;
        public uint FingerCenterX;
        public uint FingerCenterY;
    }

    public class NW_GBFINIMG_InputData
    {
        public byte[] Frame;
        public uint SizeX, SizeY, ImageType, Options, MaxSegmSizeX, MaxSegmSizeY;
        public List<NW_GBFINIMG_SEGMENT_IMAGE_EXTERNAL_INFO> ExtSegm;

        public NW_GBFINIMG_InputData(byte[] Frame, uint SizeX, uint SizeY, uint ImageType, List<NW_GBFINIMG_SEGMENT_IMAGE_EXTERNAL_INFO> ExtSegm,
                                     uint Options, uint MaxSegmSizeX, uint MaxSegmSizeY)
        {
            this.Frame = Frame; this.SizeX = SizeX; this.SizeY = SizeY; this.ImageType = ImageType; this.ExtSegm = ExtSegm;
            this.Options = Options; this.MaxSegmSizeX = MaxSegmSizeX; this.MaxSegmSizeY = MaxSegmSizeY;
        }
    }

    public class NW_GBFINIMG_SEGM_QUALITY
    {
        public int quality;
    }

    public class NW_GBFINIMG_SEGMENT
    {
        public string FingerID;
        public uint FingerCenterX, FingerCenterY;
        public int SegBoundingBoxL, SegBoundingBoxT, SegBoundingBoxR, SegBoundingBoxB;
        public byte[] SegmentImagePtr;
        public NW_GBFINIMG_SEGM_QUALITY SegmQuality = new NW_GBFINIMG_SEGM_QUALITY();
        public uint PatternCompletness;
        public uint PatternValidity;
        public int Inclination;
    }

    public class NW_GBFINIMG_DIAGNOSTIC
    {
        public bool NW_GBFINIMG_NET_WRAPPER_NO_DIAG = true;
        public bool NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP;
        public bool NW_GBFINIMG_SEGMENTATION_FAIL_INCOMPLETE_SLAP;
        public bool NW_GBFINIMG_SEGMENTATION_FAIL_LEFT_RIGHT_HAND_MIX;
    }

    public class NW_GBFINIMG_OutputData
    {
        public List<NW_GBFINIMG_SEGMENT> Segment_List = new List<NW_GBFINIMG_SEGMENT>();
        public byte[] OutputFrame;
        public NW_GBFINIMG_DIAGNOSTIC Diag = new NW_GBFINIMG_DIAGNOSTIC();
    }

    public class NW_GBFINIMG_ProcessImage
    {
        private static int LicenseResult = 2;
        // The last image processed, which the bounding-box getters answer for.
        private static NW_GBFINIMG_InputData LastInput;
        private static Rectangle LastObject;

        private NW_GBFINIMG_InputData Input;
        private byte MissingFingers;

        public NW_GBFINIMG_ProcessImage() { }

        public NW_GBFINIMG_ProcessImage(NW_GBFINIMG_InputData Input) { this.Input = Input; }

        /// <summary>For tests only: the licence answer of this scanner (0 licensed, 2 not licensed).</summary>
        public static void StandInSetLicenseResult(int Result) { LicenseResult = Result; }

        public static void NW_GBFINIMG_GetLicenseInfo(out NW_GBFINIMG_LicenseUSBScannerCheck Check)
        {
            Check = new NW_GBFINIMG_LicenseUSBScannerCheck { Result = LicenseResult, UsbDriverErrorCodeDetail = 0 };
        }

        public int NW_GBFINIMG_SetRotationBuffer1000DPI(uint Bytes) { return NW_GBFINIMG_ErrorCodes.NW_GBFINIMG_NO_ERROR; }

        public int NW_GBFINIMG_ReleaseRotationBuffer1000DPI() { return NW_GBFINIMG_ErrorCodes.NW_GBFINIMG_NO_ERROR; }

        public void NW_GBFINIMG_Slap4_MissingFingers(byte Mask) { MissingFingers = Mask; }

        public NW_GBFINIMG_InputData InputToSet { set { Input = value; } }

        public NW_GBFINIMG_OutputData OutputAfterProcess
        {
            get
            {
                NW_GBFINIMG_OutputData output = Process(Input, MissingFingers);
                MissingFingers = 0;
                return output;
            }
        }

        /// <summary>Finger IDs of a slap image type from left to right in the image.</summary>
        private static string[] FingerOrder(uint Type)
        {
            switch (Type)
            {
                case NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_4:
                case NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_HALF_PALM_UPPER:
                    return new[] { NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX, NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE,
                                   NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING, NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE };
                case NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_4:
                case NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_HALF_PALM_UPPER:
                    return new[] { NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE, NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING,
                                   NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE, NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX };
                case NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_THUMBS_2:
                    return new[] { NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB, NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB };
                case NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_2:
                    return new[] { NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE, NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX };
                case NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_2:
                    return new[] { NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX, NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE };
                default:
                    return new[] { NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN };
            }
        }

        private static bool IsSlapType(uint Type)
        {
            return Type >= NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_4 &&
                   Type <= NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_HALF_PALM_UPPER;
        }

        private static NW_GBFINIMG_OutputData Process(NW_GBFINIMG_InputData In, byte Missing)
        {
            NW_GBFINIMG_OutputData Out = new NW_GBFINIMG_OutputData();
            int w = (int)In.SizeX, h = (int)In.SizeY;
            Out.OutputFrame = (byte[])In.Frame.Clone();
            // Background cleaning: near-white pixels become white.
            if ((In.Options & (NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_HALO_LATENT_ELIMINATION |
                               NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_REFINE_FINGERPRINT_CONTRAST_AND_CLEAN_BACKGROUND)) != 0)
                for (int i = 0; i < Out.OutputFrame.Length; i++)
                    if (Out.OutputFrame[i] >= 200) Out.OutputFrame[i] = 255;
            byte[] img = Out.OutputFrame;

            ImageStats all = Imaging.Analyze(img, w, h);
            LastInput = In;
            LastObject = all.Empty ? Rectangle.Empty : Rectangle.FromLTRB(all.Left, all.Top, all.Right + 1, all.Bottom + 1);
            if (all.Empty) return Out;

            // Fingers of upper palms are looked for in the top part of the palm only.
            Rectangle area = LastObject;
            bool upperPalm = In.ImageType == NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_LEFT_HAND_HALF_PALM_UPPER ||
                             In.ImageType == NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_RIGHT_HAND_HALF_PALM_UPPER;
            if (upperPalm) area.Height = area.Height * 40 / 100;
            List<Rectangle> runs = Imaging.ColumnRuns(img, w, h, area, Math.Max(3, w / 100));

            if (!IsSlapType(In.ImageType))
            {
                // Processing of one object: the single finger is the widest run; the palms and
                // tips are the whole dark region, and a joint finger's first segment is its distal
                // phalanx (the top third, or the top half of a thumb).
                Rectangle box = LastObject;
                if (In.ImageType >= NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_ROLLED_JOINT_FINGER_FV1 &&
                    In.ImageType <= NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_FLAT_JOINT_FINGER_FV4)
                    box = (In.Options & NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_JOINT_FINGER_IS_THUMB) != 0 ? Band(0, 50) : Band(0, 33);
                if (In.ImageType == NW_GBFINIMG_IMAGE_TYPES.NW_GBFINIMG_INPUT_IMAGE_TYPE_SINGLE_FINGER && runs.Count > 1)
                {
                    Out.Diag.NW_GBFINIMG_NET_WRAPPER_NO_DIAG = false;
                    Out.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP = true;
                    box = runs[0];
                    foreach (Rectangle r in runs) if (r.Width * r.Height > box.Width * box.Height) box = r;
                }
                Out.Segment_List.Add(Segment(img, w, h, box, NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN, In));
                return Out;
            }

            string[] order = FingerOrder(In.ImageType);
            List<string> ids = new List<string>();
            byte[] bits = { NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_INDEX, NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_MIDDLE,
                            NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_RING, NW_GBFINIMG_MISSING_FINGER_SLAP4.NW_GBFINIMG_MISSING_FINGER_SLAP4_LITTLE };
            bool leftHand = order[0] == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE;
            for (int i = 0; i < order.Length; i++)
            {
                // The missing-finger bits name index..little; left hands list them in reverse.
                int finger = leftHand ? order.Length - 1 - i : i;
                if (order.Length != 4 || (Missing & bits[finger]) == 0) ids.Add(order[i]);
            }

            if (In.ExtSegm != null)
            {
                // Manual mode: each operator's centre picks the run under it, or a box around it.
                foreach (NW_GBFINIMG_SEGMENT_IMAGE_EXTERNAL_INFO seed in In.ExtSegm)
                {
                    Rectangle box = Rectangle.Intersect(new Rectangle((int)seed.FingerCenterX - (int)In.MaxSegmSizeX / 2,
                        (int)seed.FingerCenterY - (int)In.MaxSegmSizeY / 2, (int)In.MaxSegmSizeX, (int)In.MaxSegmSizeY), new Rectangle(0, 0, w, h));
                    foreach (Rectangle r in runs)
                        if (seed.FingerCenterX >= r.Left && seed.FingerCenterX < r.Right) box = r;
                    Out.Segment_List.Add(Segment(img, w, h, box, seed.FingerID, In));
                }
                return Out;
            }

            bool allowIncomplete = (In.Options & NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_ALLOW_INCOMPLETE_SLAP_SEGMENTS_DATA_GENERATION) != 0;
            if (runs.Count > ids.Count)
            {
                Out.Diag.NW_GBFINIMG_NET_WRAPPER_NO_DIAG = false;
                Out.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_AMBIGUOUS_SLAP = true;
                if (!allowIncomplete) return Out;
            }
            else if (runs.Count < ids.Count)
            {
                Out.Diag.NW_GBFINIMG_NET_WRAPPER_NO_DIAG = false;
                Out.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_INCOMPLETE_SLAP = true;
                if (!allowIncomplete) return Out;
            }
            else if (ids.Count == 4 && (In.Options & NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_DISABLE_LEFT_RIGHT_HAND_MIXUP_CHECK) == 0)
            {
                // The little finger is the shortest: on the wrong side, the hands are mixed up.
                Rectangle indexSide = leftHand ? runs[3] : runs[0], littleSide = leftHand ? runs[0] : runs[3];
                if (indexSide.Height * 5 < littleSide.Height * 4)
                {
                    Out.Diag.NW_GBFINIMG_NET_WRAPPER_NO_DIAG = false;
                    Out.Diag.NW_GBFINIMG_SEGMENTATION_FAIL_LEFT_RIGHT_HAND_MIX = true;
                    return Out;
                }
            }
            for (int i = 0; i < Math.Min(runs.Count, ids.Count); i++)
                Out.Segment_List.Add(Segment(img, w, h, runs[i], ids[i], In));
            return Out;
        }

        private static NW_GBFINIMG_SEGMENT Segment(byte[] img, int w, int h, Rectangle box, string FingerID, NW_GBFINIMG_InputData In)
        {
            NW_GBFINIMG_SEGMENT s = new NW_GBFINIMG_SEGMENT();
            s.FingerID = FingerID;
            s.SegBoundingBoxL = box.Left; s.SegBoundingBoxT = box.Top; s.SegBoundingBoxR = box.Right; s.SegBoundingBoxB = box.Bottom;
            s.FingerCenterX = (uint)(box.Left + box.Width / 2);
            s.FingerCenterY = (uint)(box.Top + box.Height / 2);
            s.SegmentImagePtr = Imaging.Crop(img, w, h, (int)s.FingerCenterX, (int)s.FingerCenterY, (int)In.MaxSegmSizeX, (int)In.MaxSegmSizeY);
            s.SegmQuality.quality = Imaging.Quality(img, w, h, box);
            s.PatternCompletness = (uint)Imaging.Completeness(box, w, h);
            s.PatternValidity = (uint)Imaging.Validity(img, w, h, box);
            s.Inclination = Imaging.Inclination(img, w, h, box);
            return s;
        }

        private static int Area(Rectangle r, out int L, out int R, out int T, out int B, out int Completeness, out int Quality)
        {
            if (LastInput == null || r.IsEmpty)
            {
                L = R = T = B = -1; Completeness = Quality = 0;
                return NW_GBFINIMG_ErrorCodes.NW_GBFINIMG_ERROR;
            }
            L = r.Left; R = r.Right; T = r.Top; B = r.Bottom;
            Completeness = Imaging.Completeness(r, (int)LastInput.SizeX, (int)LastInput.SizeY);
            Quality = Imaging.Quality(LastInput.Frame, (int)LastInput.SizeX, (int)LastInput.SizeY, r);
            return NW_GBFINIMG_ErrorCodes.NW_GBFINIMG_NO_ERROR;
        }

        private static Rectangle Band(int FromPercent, int ToPercent)
        {
            Rectangle o = LastObject;
            if (o.IsEmpty) return o;
            return Rectangle.FromLTRB(o.Left, o.Top + o.Height * FromPercent / 100, o.Right, o.Top + o.Height * ToPercent / 100);
        }

        /// <summary>
        /// The joint's middle ("left") and proximal ("right") phalanges of the last finger image:
        /// the middle and bottom thirds of the finger, or no middle and the bottom half for a thumb.
        /// </summary>
        public static int GBFINIMG_GetFullFingerMedialProximalJointBoundingBox(int Index, out int LeftL, out int LeftR, out int LeftT, out int LeftB, out int LeftCompleteness,
            out int RightL, out int RightR, out int RightT, out int RightB, out int RightCompleteness)
        {
            int quality;
            bool thumb = LastInput != null && (LastInput.Options & NW_GBFINIMG_SEGMENTATION_OPTIONS.NW_GBFINIMG_JOINT_FINGER_IS_THUMB) != 0;
            int ret = Area(thumb ? Band(50, 100) : Band(67, 100), out RightL, out RightR, out RightT, out RightB, out RightCompleteness, out quality);
            if (thumb) { LeftL = LeftR = LeftT = LeftB = -1; LeftCompleteness = 0; }
            else Area(Band(33, 67), out LeftL, out LeftR, out LeftT, out LeftB, out LeftCompleteness, out quality);
            return ret;
        }

        /// <summary>Interdigital area: the top band of a lower palm, the band under the fingers of an upper palm.</summary>
        public static int GBFINIMG_GetPalmPrintInterdigitalAreaBoundingBox(out int L, out int R, out int T, out int B, out int Completeness, out int QualityMap)
        {
            bool upper = LastInput != null && IsSlapType(LastInput.ImageType);
            return Area(upper ? Band(45, 65) : Band(0, 30), out L, out R, out T, out B, out Completeness, out QualityMap);
        }

        /// <summary>Finger phalanges area of an upper palm: the fingers' part of the palm.</summary>
        public static int GBFINIMG_GetUpperPalmFingerPhalangesBoundingBox(out int L, out int R, out int T, out int B, out int Completeness, out int QualityMap)
        {
            return Area(Band(0, 45), out L, out R, out T, out B, out Completeness, out QualityMap);
        }
    }
}
