/*
 * Wraps a fingerprint and palm scanner library behind a session-based acquisition interface that
 * returns 8-bit raw images. A caller opens a session with StartSession. It queries the current
 * device, its capabilities and its supported scan options, builds a per-object settings list and
 * creates the acquisition dialog. The caller then adjusts per-object or per-segment settings,
 * calls Acquire for each object, reads quality and segmentation results, and ends with
 * StopSession. Most public methods return a ReturnCodes value and, on failure, record a localized
 * message and code that GetErrorMessage and GetErrorCode read back. Static helpers convert between
 * raw byte buffers and indexed bitmaps and classify object IDs by the type the library reports for
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using GBMSAPI_NET;
using GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions;
using GBMSAPI_NET.GBMSAPI_NET_Defines;
using GBFINIMG_NET_WRAPPER;
using AN2K_NET_WRAPPER;
using GBNFIQ_NET_WRAPPER;
using LFS_NET_WRAPPER;
using System.Globalization;

namespace MELVENIX
{
    /// <summary>
    /// Session state lives in OnSession and OnAcquisition, settings in CfgData and SegmCfgData, and
    /// per-object data in ScannedObjectsList. Acquire shows a WinForms dialog and pumps its message
    /// loop, so an instance must be driven from the thread that owns that form.
    /// </summary>
    public class BRATETIA
    {
        // pubblicated object for log synchronization
        private static Object LogLock = new Object();

        // callback delegate used internally
        public delegate bool AfterStartCallback(IntPtr UserDefinedParameter);

        // public configuration data
        public Byte DeviceID;

        #region Return and error codes
        /// <summary>
        /// Wherever this class returns Ret_Failure from its own checks, it first calls SetError.
        /// Ret_BusyAcquiring is returned without setting an error. Acquire passes the dialog's
        /// ScanResult straight back, so the skip, break and go-back codes reach callers from there.
        /// </summary>
        public class ReturnCodes
        {
            public const Int32 Ret_Success = 0;
            public const Int32 Ret_Failure = 1;
            public const Int32 Ret_SkipImage = 2;
            public const Int32 Ret_BreakSequence = 3;
            public const Int32 Ret_BusyAcquiring = 4;
            public const Int32 Ret_GoBack = 5;
        }

        /// <summary>
        /// Derives from the library's error-code class, so GetErrorCode returns either a raw
        /// library code, stored when a library call fails, or one of the values 101 to 106 below,
        /// all in one code space.
        /// </summary>
        public class ErrorCodes : GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes
        {
            public const Int32 BRATETIA_ERR_Invalid_Parameter = 101;
            public const Int32 BRATETIA_ERR_Session_Already_Open = 102;
            public const Int32 BRATETIA_ERR_Session_Not_Open = 103;
            public const Int32 BRATETIA_ERR_Segmentation_Required = 104;
            public const Int32 BRATETIA_ERR_AfterStartCallback_Failed = 105;
            public const Int32 BRATETIA_ERR_Full_Enhanced_SDK_Not_Supported = 106;
        }
        #endregion

        #region Defines

        /// <summary>
        /// With SingleAcquisition, Acquire hides the dialog after each scan. With
        /// MultipleAcquisition, the dialog stays visible between Acquire calls.
        /// </summary>
        public class AcquisitionModes
        {
            public const Int32 SingleAcquisition = 0;
            public const Int32 MultipleAcquisition = 1;
        }

        /// <summary>
        /// Bit flags combined with OR, passed to StartSession and kept in SessionOptions. With
        /// SequenceCheck, Acquire adds Segmentation for slap objects. For any other object the
        /// caller must include Segmentation, or Acquire fails with
        /// BRATETIA_ERR_Segmentation_Required.
        /// </summary>
        public class SessionOption
        {
            public const UInt32 SequenceCheck = 0x00000001;
            public const UInt32 AskUnavailabilityReason = 0x00000002;
            public const UInt32 NoAdvancedView = 0x00000004;
            public const UInt32 DryFingerImageEnhancement = 0x00000008;
        }

        /// <summary>
        /// Bit flags for Acquire, tested with CheckMask. Acquire may OR in extra bits of its own
        /// (for LiveSegmentsEval or SequenceCheck), so the stored AcquisitionOptions can contain
        /// more than the caller passed.
        /// </summary>
        public class AcquisitionOption
        {
            public const UInt32 Segmentation = 0x00000001;
            public const UInt32 Autocapture = 0x00000002;
            public const UInt32 Sound = 0x00000004;
            public const UInt32 Autoaccept = 0x00000008;
            public const UInt32 BlockAutocapture = 0x00000010;
            public const UInt32 RemoveHaloLatent = 0x00000020;
            public const UInt32 DetectInvalidPattern = 0x00000040;
            public const UInt32 DetectIncompletePattern = 0x00000080;
            public const UInt32 DetectInclination = 0x00000100;
            public const UInt32 RotateFinger = 0x00000200;
            public const UInt32 FullResPreview = 0x00000400;
            public const UInt32 RollPreviewManualStop = 0x00000800;
            public const UInt32 RollPreviewType = 0x00001000;
            public const UInt32 PalmPrintQualityCalculation = 0x00002000;
            public const UInt32 SoundOnRollPreviewEnd = 0x00004000;
            public const UInt32 NoRollPreview = 0x00008000;
            public const UInt32 NoArtefactsDisplay = 0x00010000;
            public const UInt32 HighSpeedPreview = 0x00020000;
            public const UInt32 AutoClearOutsideRoll = 0x00040000;
            public const UInt32 SegmentsQualityEval = 0x00080000;
            public const UInt32 AutoIncompleteSlapSegm = 0x00100000;
            public const UInt32 AdaptRollAreaPosition = 0x00200000;
            public const UInt32 EnableRollStripeAcquisition = 0x00400000;
            public const UInt32 EnableRollStripeFeedback = 0x00800000;
            public const UInt32 LiveSegmentsEval = 0x01000000;
            public const UInt32 DeletePalmFingerSegments = 0x02000000;
        }

        /// <summary>
        /// Besides choosing which stored score GetIAFISQuality returns, CfgData.QualityAlgorithm
        /// sets the upper bound for every quality-threshold setter: 5 for NFIQAlgorithm, 100
        /// otherwise.
        /// </summary>
        public class QualityAlgorithms
        {
            public const Int32 NFIQAlgorithm = 0x00000001;
            public const Int32 GBAlgorithm = 0x00000002;
        }

        /// <summary>
        /// These two values are the only reasons SetSegmentUnavailabilityReason accepts. Elsewhere
        /// -1 stands for no reason set.
        /// </summary>
        public class UnavailabilityReason
        {
            public const Int32 Amputated   = 0x00000001;
            public const Int32 Unprintable = 0x00000002;
        }

        /// <summary>
        /// SelectFingerContactEvaluationMode accepts DryWetWarning only when the device reported
        /// dry-finger enhancement support. Selecting Contrast clears two bits of
        /// CfgData.BlockAutoCaptureMask.
        /// </summary>
        public class FingerContactEvaluationMode
        {
            public const Int32 DryWetWarning = 0x00000001;
            public const Int32 Contrast = 0x00000002;
        }

        /// <summary>
        /// Sequential values, not bit flags: ToRight (3) equals ToCenter|ToLeft. Compare these with
        /// ==, never with CheckMask.
        /// </summary>
        public class AdaptiveRollDirection
        {
            public const Int32 ToCenter = 0x00000001;
            public const Int32 ToLeft = 0x00000002;
            public const Int32 ToRight = 0x00000003;
        }

        /// <summary>
        /// SetRollArea and SetScanArea both translate RollAreaGA to scan-area code 0x00000004 and
        /// RollAreaIQS to 0x00000002.
        /// </summary>
        public class RollAreaType
        {
            public const Int32 RollAreaIQS = 0x00000001;
            public const Int32 RollAreaGA = 0x00000002;
        }

        // Values the acquisition dialog reads that have no public name above.
        internal const Int32 GBMS_GUI_SCAN_ONGOING_OK = -1;

        /// <summary>
        /// GBMS_OPT_PROCESS_IMAGE is the union 0x1|0x40|0x80|0x100 = 0x000001C1 of four
        /// AcquisitionOption bits. GBMS_OPT_PROCESS_UPPER_IMAGE is 0x00002000|0x02000000 =
        /// 0x02002000. The first two constants are zero, so ORing them in changes nothing and
        /// CheckMask against them yields false.
        /// </summary>
        internal class CaptureOpt
        {
            public const UInt32 GBMS_OPT_HIDE_THRESHOLDS_BAR = 0x00000000;
            public const UInt32 GBMS_OPT_PERFORM_PERSP_DISTORTION_CORR = 0x00000000;
            public const UInt32 GBMS_OPT_PROCESS_IMAGE = AcquisitionOption.Segmentation | AcquisitionOption.DetectInvalidPattern |
                                                         AcquisitionOption.DetectIncompletePattern | AcquisitionOption.DetectInclination;
            public const UInt32 GBMS_OPT_PROCESS_UPPER_IMAGE = AcquisitionOption.PalmPrintQualityCalculation | AcquisitionOption.DeletePalmFingerSegments;
        }

        /// <summary>
        /// Bit values in a separate option space from AcquisitionOption. For example, 0x2 is named
        /// scanning acceleration here but Autocapture there, so masks of the two kinds must not be
        /// mixed.
        /// </summary>
        internal class ScanOptionsList
        {
            public const UInt32 GBMS_SCAN_OPTION_AUTOCAPTURE = 0x00000001;
            public const UInt32 GBMS_SCAN_OPTION_PERFORM_SCANNING_ACCELERATION = 0x00000002;
            public const UInt32 GBMS_SCAN_OPTION_ROLL_SIDE_DETECTION_ENABLED = 0x00000004;
            public const UInt32 GBMS_SCAN_OPTION_NO_FULL_RES_PREVIEW = 0x00000010;
            public const UInt32 GBMS_SCAN_OPTION_FAST_EVAL = 0x00000040;
            public const UInt32 GBMS_SCAN_OPTION_ADAPT_ROLL_AREA_POSITION = 0x00000080;
        }

        internal class ScanAreaValues
        {
            public const UInt32 GBMS_SCAN_AREA_CORNER = 0x00000004;
        }

        /// <summary>
        /// Event mask bits, tested the same way as the other masks with CheckMask.
        /// </summary>
        internal class EventInformationMask
        {
            public const UInt32 GBMS_EVENT_FIRST_VALID_SCANNING_FRAME = 0x00000001;
            public const UInt32 GBMS_EVENT_FULL_RES_PREVIEW_INFO = 0x00000004;
        }

        /// <summary>
        /// Roll warning bits, four adjacent bits from 0x200 to 0x1000. Testing all four at once
        /// needs the mask 0x00001E00.
        /// </summary>
        internal class RollInfoMask
        {
            public const UInt32 GB_WARNING_RO_POSSIBLE_ROLL_LEFT_CHANGE = 0x00000200;
            public const UInt32 GB_WARNING_RO_POSSIBLE_ROLL_RIGHT_CHANGE = 0x00000400;
            public const UInt32 GB_WARNING_RO_POSSIBLE_ROLL_START_CHANGE = 0x00000800;
            public const UInt32 GB_WARNING_RO_POSSIBLE_ROLL_END_CHANGE = 0x00001000;
        }

        /// <summary>
        /// Diagnostic bits in the high byte. SetIgnoreDiagnosticMask keeps bits like these and
        /// clears only the two lowest bits.
        /// </summary>
        internal class VerificationDiagnosticMask
        {
            public const UInt32 GB_DIAG_TOO_DRY = 0x01000000;
            public const UInt32 GB_DIAG_TOO_LIGHT = 0x04000000;
        }

        /// <summary>
        /// Plain enumerated states, not flags, so exactly one value applies at a time.
        /// </summary>
        internal class FingerIndicatorValues
        {
            public const Int32 SET_GBMS_GUI_FINGER_INDICATOR_OFF = 0;
            public const Int32 SET_GBMS_GUI_FINGER_INDICATOR_GREEN_ON = 1;
            public const Int32 SET_GBMS_GUI_FINGER_INDICATOR_ORANGE_ON = 2;
        }

        /// <summary>
        /// Two-state values, 0 inactive and 1 active, again compared with == rather than as masks.
        /// </summary>
        internal class LedSignal
        {
            public const Int32 GBVUI_LED_SIGNAL_INACTIVE = 0;
            public const Int32 GBVUI_LED_SIGNAL_ACTIVE = 1;
        }

        /// <summary>
        /// One bit per finger, the right hand in the low five bits and the left hand in the next
        /// five. For example, both thumbs are 0x1|0x20 = 0x21, and all ten fingers are 0x3FF.
        /// </summary>
        internal const UInt32 FingerIndicatorRightThumb = 0x00000001;
        internal const UInt32 FingerIndicatorRightIndex = 0x00000002;
        internal const UInt32 FingerIndicatorRightMiddle = 0x00000004;
        internal const UInt32 FingerIndicatorRightRing = 0x00000008;
        internal const UInt32 FingerIndicatorRightLittle = 0x00000010;
        internal const UInt32 FingerIndicatorLeftThumb = 0x00000020;
        internal const UInt32 FingerIndicatorLeftIndex = 0x00000040;
        internal const UInt32 FingerIndicatorLeftMiddle = 0x00000080;
        internal const UInt32 FingerIndicatorLeftRing = 0x00000100;
        internal const UInt32 FingerIndicatorLeftLittle = 0x00000200;

        /// <summary>
        /// The values are the numeric object IDs the public methods take as UInt32. Several methods
        /// test raw numbers such as 22, 24 and 26 instead of these names, so renumbering here would
        /// not change them.
        /// </summary>
        internal enum ScannedObjectID : uint
        {
            idRightThumb = 1, idRightIndexFinger = 2, idRightMiddleFinger = 3, idRightRingFinger = 4, idRightLittleFinger = 5,
            idLeftThumb = 6, idLeftIndexFinger = 7, idLeftMiddleFinger = 8, idLeftRingFinger = 9, idLeftLittleFinger = 10,
            idTenPrintsRThumb = 11, idTenPrintsRIndexFinger = 12, idTenPrintsRMiddleFinger = 13, idTenPrintsRRingFinger = 14, idTenPrintsRLittleFinger = 15,
            idTenPrintsLThumb = 16, idTenPrintsLIndexFinger = 17, idTenPrintsLMiddleFinger = 18, idTenPrintsLRingFinger = 19, idTenPrintsLLittleFinger = 20,
            idTwoThumbs = 21, idTenPrintsLFour = 22, idTenPrintsRFour = 23, idLeftIndexMiddle = 24, idRightIndexMiddle = 25,
            idTenPrintsLFinger = 26, idTenPrintsRFinger = 27, idBothIndexes = 33
        }

        #endregion

        #region Internal data

        /// <summary>
        /// Copy of the Options passed to StartSession. Acquire reads it to decide on forced
        /// segmentation.
        /// </summary>
        internal UInt32 SessionOptions;
        /// <summary>
        /// Overwritten at the start of every Acquire call with the caller's options, then possibly
        /// widened with extra bits before the checks run.
        /// </summary>
        internal UInt32 AcquisitionOptions;
        /// <summary>
        /// Set by StartSession from capability bit 0x4 and false before the first session. It
        /// doubles default image sizes, raises the minimum accepted size from 200 to 400, and
        /// switches the reported Dpi from 500 to 1000.
        /// </summary>
        internal Boolean Resolution1000Dpi;
        /// <summary>
        /// These capability flags are all filled by StartSession from
        /// GBMSAPI_NET_GetDeviceFeatures. Each stays false until a session has started.
        /// </summary>
        internal Boolean BlockAutocaptureSupported;
        internal Boolean ImageRotationSupported;
        internal Boolean DryFingerImageEnhancementSupported;
        internal Boolean RollStripeSupported;
        internal AfterStartCallback AfterStartCallbackRef;
        internal IntPtr AfterStartCallbackParam;
        /// <summary>
        /// Filled by StartSession. SetScanArea tests bit 0x20 here before moving flat single
        /// fingers onto the roll area.
        /// </summary>
        internal UInt32 SupportedScanOptions;
        /// <summary>
        /// Null until the first StartSession. It is rebuilt for each session and cleared, but kept,
        /// by StopSession.
        /// </summary>
        internal List<ScannedObject> ScannedObjectsList;
        private ResourceManager LocRM;
        /// <summary>
        /// Created by StartSession and closed and disposed by StopSession. Acquire and
        /// GetSegmentationResult work through it, so they run only while OnSession is true.
        /// </summary>
        private AcquisitionForm frmAcquisition;
        /// <summary>
        /// Last error text and code. A successful call does not clear them, so they may describe an
        /// older failure.
        /// </summary>
        private String ErrorMessage;
        private Int32 ErrorCode;
        /// <summary>
        /// OnSession gates every per-session method. OnAcquisition is true only inside Acquire's
        /// wait loop and makes StartSession, StopSession and a nested Acquire return
        /// Ret_BusyAcquiring.
        /// </summary>
        private Boolean OnSession;
        private Boolean OnAcquisition;
        /// <summary>
        /// Defaults held until SelectFingerContactEvaluationMode or SetAdaptiveRollDirection
        /// replaces them. Both keep their values across sessions.
        /// </summary>
        internal Int32 FingerContactEvalMode = FingerContactEvaluationMode.DryWetWarning;
        internal Int32 AdaptiveRollDir = AdaptiveRollDirection.ToCenter;

        /// <summary>
        /// One instance per BRATETIA object, never recreated by StartSession or StopSession, so
        /// settings persist between sessions. The AcqWindow fields use -1 for no geometry set;
        /// StartSession applies the stored geometry only when AcqWindowWidth is not -1.
        /// </summary>
        internal class ConfigurationData
        {
            public Int32 ArtefactsThreshold1 = 7;
            public Int32 ArtefactsThreshold2 = 14;
            public Int32 QualityAlgorithm = QualityAlgorithms.NFIQAlgorithm;
            public Int32 PatternValidityThreshold = 75;
            public Int32 PatternCompletenessThreshold = 85;
            public Int32 LowerPalmCompletenessThreshold1 = 80;
            public Int32 LowerPalmCompletenessThreshold2 = 90;
            public UInt32 BlockAutoCaptureMask = 0x000001E9;
            public Boolean BlockAutoCaptureContrast = false;
            public Int32 InclinationThreshold = 35;
            public Int32 AcqWindowLeft = -1;
            public Int32 AcqWindowTop = -1;
            public Int32 AcqWindowWidth = -1;
            public Int32 AcqWindowHeight = -1;
            public Boolean AcqWindowMaximized = true;
            /// <summary>
            /// When null, GetLocalizedString calls ResourceManager.GetString without a culture,
            /// which uses the thread's current UI culture.
            /// </summary>
            public CultureInfo Culture = null;
            public Int32 RollArea = RollAreaType.RollAreaIQS;
            public UInt32 IgnoreDiagnosticMask = 0;
            public Boolean FlatFingerOnRollArea = false;
            public Boolean BlockAutocaptureLedColorFeedback = false;
            public Int32 UpperLowerPalmIdentityCheckThreshold = 12;
            public Int32 PalmInclinationThreshold = 15;
            public Int32 InterdigitalCompletenessThreshold = 75;
            public Int32 FingerPhalangesCompletenessThreshold = 75;
            public Int32 InterdigitalQualityThreshold1 = 2;
            public Int32 InterdigitalQualityThreshold2 = 3;
            public Int32 FingerPhalangesQualityThreshold1 = 2;
            public Int32 FingerPhalangesQualityThreshold2 = 3;
            public Int32 LiveSegmQualityEvalTimeout = 7;
        }
        internal ConfigurationData CfgData = new ConfigurationData();

        /// <summary>
        /// Settings for one segment slot. SetDefaultSegmentsConfiguration resets every slot to
        /// these values (doubled at 1000 dpi) at StartSession and after each slap or upper-palm
        /// Acquire. Segment settings must therefore be applied again before each such acquisition.
        /// </summary>
        internal class SegmentsConfigurationData
        {
            public Int32 ImageSizeX = 500;
            public Int32 ImageSizeY = 500;
            public Int32 UnavailabilityReason = -1;
            public Int32 QualityThreshold1 = 2;
            public Int32 QualityThreshold2 = 3;
        }
        /// <summary>
        /// Fixed at four slots. The segment setters map their Index onto a slot with a per-object
        /// remapping before writing.
        /// </summary>
        internal SegmentsConfigurationData[] SegmCfgData = new SegmentsConfigurationData[4];

        /// <summary>
        /// Per-object settings and results. Identity is the ScannedObjectID alone, which lets the
        /// setters find the list entry with IndexOf on a temporary object built from the same ID.
        /// </summary>
        internal class ScannedObject
        {
            public UInt32 ScannedObjectID;
            public UInt32 ImageSizeX;
            public UInt32 ImageSizeY;
            public Int32 ContrastThreshold1;
            public Int32 ContrastThreshold2;
            public Int32 QualityThreshold1;
            public Int32 QualityThreshold2;
            public Boolean Acquired;
            public Int32 NFIQQuality;
            public Int32 GBQuality;
            public UInt32 RolledArtefactSize;
            public UInt32 Completeness;
            public Int32 UnavailabilityReason;

            // Constructor
            public ScannedObject(UInt32 ObjID)
            {
                // The library's type classification of the ID. The size branches below test this
                // value directly or through the Is* helpers, which make the same call.
                UInt32 ObjTypeFlag = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ObjID);

                ScannedObjectID = ObjID;

                // The first matching branch wins, so order matters. IsRolled also covers the
                // rolled-joint, thenar, hypothenar and tip types, and those must be tested first.
                // Otherwise a rolled joint, for example, would get 800x750 instead of 800x2500.
                if (IsSlap(ObjID))
                {
                    // Of the four slap types IsSlap accepts, types 0x8 and 0x100 get 800x800.
                    // Types 0x4 and 0x10 get 1600x1500.
                    if (ObjTypeFlag == 0x00000008 || ObjTypeFlag == 0x00000100)
                    {
                        ImageSizeX = 800;
                        ImageSizeY = 800;
                    }
                    else
                    {
                        ImageSizeX = 1600;
                        ImageSizeY = 1500;
                    }
                }
                else if (IsRolledJoint(ObjID))
                {
                    ImageSizeX = 800;
                    ImageSizeY = 2500;
                }
                else if (IsFlatJoint(ObjID))
                {
                    ImageSizeX = 800;
                    ImageSizeY = 2500;
                }
                else if (IsRolledThenar(ObjID) || IsRolledHypothenar(ObjID))
                {
                    ImageSizeX = 1500;
                    ImageSizeY = 2250;
                }
                else if (IsRolledTip(ObjID))
                {
                    ImageSizeX = 800;
                    ImageSizeY = 500;
                }
                else if (IsRolled(ObjID))
                {
                    ImageSizeX = 800;
                    ImageSizeY = 750;
                }
                else if (ObjTypeFlag == 0x00000020 || ObjTypeFlag == 0x00000040)
                {
                    ImageSizeX = 2500;
                    ImageSizeY = 2500;
                }
                else if (ObjTypeFlag == 0x00000080)
                {
                    ImageSizeX = 900;
                    ImageSizeY = 2500;
                }
                else if (ObjID == 6 || ObjID == 1)
                {
                    ImageSizeX = 500;
                    ImageSizeY = 1000;
                }
                else
                {
                    ImageSizeX = 500;
                    ImageSizeY = 500;
                }

                // Sizes above are 500 dpi bases. InitScannedObjectsList doubles them on 1000 dpi
                // devices, so a rolled finger at 800x750 becomes 1600x1500.
                ContrastThreshold1 = 120;
                ContrastThreshold2 = 150;

                QualityThreshold1 = 2;
                QualityThreshold2 = 3;

                Acquired = false;
                // 254 is only the initial NFIQ value. GBQuality, Completeness, RolledArtefactSize
                // and UnavailabilityReason keep the default 0 until something writes them.
                NFIQQuality = 254;
            }

            /// <summary>
            /// Compares IDs only and ignores sizes, thresholds and results. This is what makes
            /// ScannedObjectsList.IndexOf(new ScannedObject(id)) find the stored entry.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null) return false;

                ScannedObject SO = obj as ScannedObject;
                if (SO == null) return false;

                if (SO.ScannedObjectID == this.ScannedObjectID)
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Returns the ID cast to int, consistent with Equals, so two objects with equal IDs
            /// also hash equally.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)ScannedObjectID;
            }
        }

        /// <summary>
        /// Per-finger minutiae collected for sequence checking. AddSequenceCheckItem keeps one item
        /// per FingerID and ObjectID pair, and StopSession clears the list.
        /// </summary>
        internal List<SequenceCheckItem> SequenceCheckData = new List<SequenceCheckItem>();

        /// <summary>
        /// FingerID is compared as a string and ObjectID as a number. Both must match for
        /// AddSequenceCheckItem to treat an item as the same entry.
        /// </summary>
        internal class SequenceCheckItem
        {
            public String FingerID;
            public UInt32 ObjectID;
            public List<NW_LFS_MINUTIA> Minutiae;
        }

        /// <summary>
        /// Simple name and reason pair with read/write properties and no validation of either
        /// value.
        /// </summary>
        internal class UnavailabilityReasonListItem
        {
            private String mObjectName;
            private Int32 mReason;

            public UnavailabilityReasonListItem(String ObjectName, Int32 Reason)
            {
                this.mObjectName = ObjectName;
                this.mReason = Reason;
            }

            public String ObjectName
            {
                get { return this.mObjectName; }
                set { this.mObjectName = value; }
            }

            public Int32 Reason
            {
                get { return this.mReason; }
                set { this.mReason = value; }
            }
        }

        #endregion

        #region Internal and private methods

        /**********************************************************************/
        /* Constructor                                                        */
        /**********************************************************************/

        public BRATETIA()
        {
            // The array is created with null entries, so each slot is allocated here.
            // SetDefaultSegmentsConfiguration and the segment setters write into these objects
            // without checking for null.
            for (Int32 i = 0; i < 4; i++)
            {
                this.SegmCfgData[i] = new SegmentsConfigurationData();
            }

            try
            {
                // Loads the localized strings embedded in this assembly under
                // MELVENIX.MSGUIStrings. Any exception is shown in a message box and construction
                // continues.
                this.LocRM = new ResourceManager("MELVENIX.MSGUIStrings", typeof(BRATETIA).Assembly);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " in BRATETIA constructor");
            }
        }

        // method for debug
        public static void LogToFile(String Msg)
        {
            // The shared lock serializes the whole open, write and close sequence. The file is in
            // the current working directory, and each line is prefixed with DateTime.Now.
            lock (LogLock)
            {

                StreamWriter LogFile;

                if (!File.Exists("BRATETIA.log"))
                {
                    LogFile = new StreamWriter("BRATETIA.log");
                }
                else
                {
                    LogFile = File.AppendText("BRATETIA.log");
                }

                LogFile.WriteLine(DateTime.Now + " - " + Msg);
                LogFile.Close();

            }
        }

        /// <summary>
        /// Native import. StartSession calls it once per session with fixed arguments and ignores
        /// the Boolean it returns.
        /// </summary>
        [DllImport("DSBeep.dll")]
        private static extern Boolean DSInit(UInt32 CoInit, Boolean ForceDS);

        #endregion

        #region BRATETIA methods

        /// <summary>
        /// Rejects a null culture. Otherwise it stores the culture for all later localized messages
        /// and, when the device has an LCD that supports it, passes the language to that LCD.
        /// </summary>
        public Int32 SetLanguage(CultureInfo Culture)
        {

            UInt32 OptionalExternalEquipment;
            Int32 RetVal;

            if (Culture == null)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // Stored before the device query, so messages switch to the new culture even when the
            // library call below fails and Ret_Failure is returned.
            CfgData.Culture = Culture;

            // get optional external equipment
            RetVal = GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetOptionalExternalEquipment(out OptionalExternalEquipment);
            if (RetVal != GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OK)
            {
                SetError(GetMSAPIErrorMessage("GBMSAPI_NET_GetOptionalExternalEquipment", RetVal), RetVal);
                return ReturnCodes.Ret_Failure;
            }

            // check if external device is LCD
            if (CheckMask(OptionalExternalEquipment, 0x00000008))
            {
                // get LCD features
                UInt32 LcdFeatures;
                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_GetLcdFeatures(out LcdFeatures);

                // check if set language command is supported
                if (CheckMask(LcdFeatures, 0x00000002))
                {
                    // call set language
                    GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetLanguage(Culture.TwoLetterISOLanguageName);
                }
            }

            return ReturnCodes.Ret_Success;
        }

        public void GetVersion(out Int32 Major, out Int32 Minor, out Int32 Build, out Int32 Revision)
        {
            System.Reflection.Assembly ExecutingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName AssemblyName = ExecutingAssembly.GetName();
            Version ExecutingAssemblyVersion = AssemblyName.Version;

            Major = ExecutingAssemblyVersion.Major;
            Minor = ExecutingAssemblyVersion.Minor;
            Build = ExecutingAssemblyVersion.Build;
            Revision = ExecutingAssemblyVersion.Revision;
        }

        /// <summary>
        /// Negative Left or Top is clamped to 0. Width, Height and Maximized are stored before the
        /// size checks, so a call such as (-10, 20, 800, 600, false) stores Left 0, Top 20 and
        /// 800x600 and returns Ret_Failure. The next StartSession still applies that geometry
        /// because the width is no longer -1.
        /// </summary>
        public Int32 SetWindowSizeAndPosition(Int32 Left, Int32 Top, Int32 Width, Int32 Height, Boolean Maximized)
        {

            if (Left < 0)
                CfgData.AcqWindowLeft = 0;
            else
                CfgData.AcqWindowLeft = Left;

            if (Top < 0)
                CfgData.AcqWindowTop = 0;
            else
                CfgData.AcqWindowTop = Top;

            CfgData.AcqWindowWidth = Width;
            CfgData.AcqWindowHeight = Height;

            CfgData.AcqWindowMaximized = Maximized;

            // Width is checked before Height. When both are too small, only the one error is
            // recorded and the method returns at the first check.
            if (Width < 1024)
            {
                Width = 1024;
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }
            if (Height < 768)
            {
                Height = 768;
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Returns the stored values: -1 for all four numbers until SetWindowSizeAndPosition or a
        /// StopSession has written them. This call always succeeds.
        /// </summary>
        public Int32 GetWindowSizeAndPosition(out Int32 Left, out Int32 Top, out Int32 Width, out Int32 Height, out Boolean Maximized)
        {

            Left = CfgData.AcqWindowLeft;
            Top = CfgData.AcqWindowTop;
            Width = CfgData.AcqWindowWidth;
            Height = CfgData.AcqWindowHeight;
            Maximized = CfgData.AcqWindowMaximized;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Threshold1 may go down to -1 and must not exceed Threshold2. There is no upper bound.
        /// For example, (-1, 5) is accepted and (8, 7) is rejected.
        /// </summary>
        public Int32 SetArtefactsThresholds(Int32 Threshold1, Int32 Threshold2)
        {

            if (Threshold1 < -1 || Threshold1 > Threshold2)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.ArtefactsThreshold1 = Threshold1;
            CfgData.ArtefactsThreshold2 = Threshold2;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Only the two defined algorithm IDs are accepted. Changing it later does not revalidate
        /// thresholds already set under the other algorithm's range.
        /// </summary>
        public Int32 SetQualityAlgorithm(Int32 AlgorithmID)
        {

            if (AlgorithmID != QualityAlgorithms.NFIQAlgorithm && AlgorithmID != QualityAlgorithms.GBAlgorithm)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.QualityAlgorithm = AlgorithmID;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Both this and the completeness setter below accept 0 to 100 inclusive and leave the
        /// stored value unchanged on rejection.
        /// </summary>
        public Int32 SetPatternValidityThreshold(Int32 Threshold)
        {

            if (Threshold < 0 || Threshold > 100)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.PatternValidityThreshold = Threshold;

            return ReturnCodes.Ret_Success;
        }

        public Int32 SetPatternCompletenessThreshold(Int32 Threshold)
        {

            if (Threshold < 0 || Threshold > 100)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.PatternCompletenessThreshold = Threshold;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Both values must lie in 0 to 100 and Threshold1 must not exceed Threshold2. For example,
        /// (80, 90) is accepted and (95, 90) is rejected.
        /// </summary>
        public Int32 SetLowerPalmCompletenessThresholds(Int32 Threshold1, Int32 Threshold2)
        {

            if ((Threshold1 < 0 || Threshold2 < 0) || (Threshold1 > 100 || Threshold2 > 100) || (Threshold1 > Threshold2))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.LowerPalmCompletenessThreshold1 = Threshold1;
            CfgData.LowerPalmCompletenessThreshold2 = Threshold2;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Accepts 0 to 55 inclusive, the same range SetPalmInclinationThreshold uses.
        /// </summary>
        public Int32 SetInclinationThreshold(Int32 Threshold)
        {

            if (Threshold < 0 || Threshold > 55)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.InclinationThreshold = Threshold;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Stored without validation. Selecting the Contrast contact-evaluation mode later clears
        /// bits 0x01000000 and 0x02000000 from whatever was set here.
        /// </summary>
        public Int32 SetBlockAutoCaptureMask(UInt32 Mask)
        {

            CfgData.BlockAutoCaptureMask = Mask;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Stored without validation, and this call always returns Ret_Success.
        /// </summary>
        public Int32 SetBlockAutoCaptureContrast(Boolean Flag)
        {

            CfgData.BlockAutoCaptureContrast = Flag;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// The two lowest bits are always cleared after storing. For example, a mask of 0x7 is
        /// stored as 0x4.
        /// </summary>
        public Int32 SetIgnoreDiagnosticMask(UInt32 Mask)
        {

            CfgData.IgnoreDiagnosticMask = Mask;

            // the two lowest bits must not be set
            CfgData.IgnoreDiagnosticMask &= ~(UInt32)0x00000002;
            CfgData.IgnoreDiagnosticMask &= ~(UInt32)0x00000001;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Read by SetScanArea. It takes effect only when the device also reports scan option 0x20.
        /// </summary>
        public Int32 SetFlatFingerOnRollArea(Boolean FlatFingerOnRollArea)
        {
            CfgData.FlatFingerOnRollArea = FlatFingerOnRollArea;
            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Runs in a fixed order: state and parameter checks, current-device query, device-name and
        /// license checks, capability and scan-option queries, then building the object list, the
        /// segment defaults and the dialog. Capabilities must be read first because the list and
        /// segment defaults depend on Resolution1000Dpi.
        /// </summary>
        public Int32 StartSession(Int32 AcquisitionMode, String PersonID, UInt32 Options)
        {

            Int32 RetVal;
            String DeviceName;
            UInt32 DeviceCapabilities;

            // check if acquisition is on course
            if (this.OnAcquisition)
                return ReturnCodes.Ret_BusyAcquiring;

            // check if already open
            if (this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Already_Open"), ErrorCodes.BRATETIA_ERR_Session_Already_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (AcquisitionMode != AcquisitionModes.SingleAcquisition && AcquisitionMode != AcquisitionModes.MultipleAcquisition)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // get current device
            RetVal = GBMSAPI_NET_DeviceSettingRoutines.GBMSAPI_NET_GetCurrentDevice(out DeviceID, out DeviceName);

            if (RetVal != GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OK)
            {
                SetError(GetMSAPIErrorMessage("GBMSAPI_NET_GetCurrentDevice", RetVal), RetVal);
                return ReturnCodes.Ret_Failure;
            }

            // full enhanced driver check
            String DevSubtype;
            // Takes the third character of the device name. Substring(2, 1) requires the name to
            // have at least three characters, and the comparison ignores case through ToUpper.
            DevSubtype = DeviceName.Substring(2, 1);

            if (DevSubtype.ToUpper() == "B" || DevSubtype.ToUpper() == "L")
            {
                SetError(GetLocalizedString("Msg_Full_Enhanced_SDK_Not_Supported"), ErrorCodes.BRATETIA_ERR_Full_Enhanced_SDK_Not_Supported);
                return ReturnCodes.Ret_Failure;
            }

            // GBFINIMG license check
            NW_GBFINIMG_LicenseUSBScannerCheck IPBCheck;

            // A Result of 2 or 1 fails the session start. For 1, the USB detail is appended in
            // hexadecimal, so a detail of 255 adds " (FF)". Any other non-zero Result lets the
            // session continue.
            NW_GBFINIMG_ProcessImage.NW_GBFINIMG_GetLicenseInfo(out IPBCheck);

            if (IPBCheck.Result != 0)
            {
                if (IPBCheck.Result == 2)
                {
                    SetError(GetLocalizedString("Msg_Full_Enhanced_SDK_Not_Supported"), ErrorCodes.BRATETIA_ERR_Full_Enhanced_SDK_Not_Supported);
                    return ReturnCodes.Ret_Failure;
                }
                else if (IPBCheck.Result == 1)
                {
                    String ErrorCodeString;

                    ErrorCodeString = GetLocalizedString("Err_LL_USB_Driver");
                    ErrorCodeString = ErrorCodeString + " (" + IPBCheck.UsbDriverErrorCodeDetail.ToString("X") + ")";

                    SetError(ErrorCodeString, ErrorCodes.BRATETIA_ERR_Full_Enhanced_SDK_Not_Supported);
                    return ReturnCodes.Ret_Failure;
                }

            }

            // get additional device features
            RetVal = GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetDeviceFeatures(out DeviceCapabilities);
            if (RetVal != GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OK)
            {
                SetError(GetMSAPIErrorMessage("GBMSAPI_NET_GetAdditionalDeviceFeatures", RetVal), RetVal);
                return ReturnCodes.Ret_Failure;
            }

            if (CheckMask(DeviceCapabilities, 0x00000004))
                Resolution1000Dpi = true;
            else
                Resolution1000Dpi = false;

            if (CheckMask(DeviceCapabilities, 0x00000002))
                BlockAutocaptureSupported = true;
            else
                BlockAutocaptureSupported = false;

            if (CheckMask(DeviceCapabilities, 0x00000008))
                ImageRotationSupported = true;
            else
                ImageRotationSupported = false;

            if (CheckMask(DeviceCapabilities, 0x00000200))
                DryFingerImageEnhancementSupported = true;
            else
                DryFingerImageEnhancementSupported = false;

            if (CheckMask(DeviceCapabilities, 0x00000400))
                RollStripeSupported = true;
            else
                RollStripeSupported = false;

            // get supported scan options
            RetVal = GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetSupportedScanOptions(out SupportedScanOptions);
            if (RetVal != GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OK)
            {
                SetError(GetMSAPIErrorMessage("GBMSAPI_NET_GetSupportedScanOptions", RetVal), RetVal);
                return ReturnCodes.Ret_Failure;
            }

            // set options
            SessionOptions = Options;

            // initialize scanned objects list
            this.ScannedObjectsList = new List<ScannedObject>();
            InitScannedObjectsList();

            // set default segment configuration
            SetDefaultSegmentsConfiguration();

            // create acquisition form
            this.frmAcquisition = new AcquisitionForm(this);

            // set acquisition mode
            if (AcquisitionMode == AcquisitionModes.SingleAcquisition)
                this.frmAcquisition.SingleAcquisition = true;
            else
                this.frmAcquisition.SingleAcquisition = false;

            // set person id
            this.frmAcquisition.PersonID = PersonID;

            // Geometry is applied only once a width has been stored, either by
            // SetWindowSizeAndPosition or by a previous StopSession. With the -1 default, the
            // dialog keeps its own initial layout.
            if (CfgData.AcqWindowWidth != -1)
            {
                this.frmAcquisition.Left = CfgData.AcqWindowLeft;
                this.frmAcquisition.Top = CfgData.AcqWindowTop;
                this.frmAcquisition.Width = CfgData.AcqWindowWidth;
                this.frmAcquisition.Height = CfgData.AcqWindowHeight;
                if (CfgData.AcqWindowMaximized)
                    this.frmAcquisition.WindowState = FormWindowState.Maximized;
                else
                    this.frmAcquisition.WindowState = FormWindowState.Normal;
            }

            DSInit(0x00000002, false);

            // set session status
            this.OnSession = true;
            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Validates the session and ID, clamps the requested size into the range the device allows
        /// for this object, and always stores the clamped size. Ret_Failure here can mean the
        /// values were stored after adjustment.
        /// </summary>
        public Int32 SetImageSize(UInt32 ScannedObjectID, UInt32 Width, UInt32 Height)
        {

            Boolean ReturnSuccess = true;
            Int32 MinImageSize;

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (!IsValidScannedObjectID(ScannedObjectID))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // get scan area for selected finger id
            UInt32 ScanArea = SetScanArea(ScannedObjectID);
            // get supported image size limits
            UInt32 MaxImageSizeX, MaxImageSizeY;
            Int32 RetVal = GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetImageSize2(GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScannedObjectID),
                                                                                               ScanArea, false, out MaxImageSizeX, out MaxImageSizeY);
            if (RetVal != GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OK)
            {
                SetError(GetMSAPIErrorMessage("GBMSAPI_NET_GetImageSize2", RetVal), RetVal);
                return ReturnCodes.Ret_Failure;
            }

            if (this.Resolution1000Dpi)
                MinImageSize = 400;
            else
                MinImageSize = 200;

            // check range
            if (Width < MinImageSize || Height < MinImageSize)
            {
                // adjust if required
                if (Width < MinImageSize)
                    Width = (UInt32)MinImageSize;
                if (Height < MinImageSize)
                    Height = (UInt32) MinImageSize;

                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                ReturnSuccess = false;
            }

            // The maximum check runs after the minimum check. If the device maximum were below the
            // minimum, the maximum would win.
            if (Width > MaxImageSizeX || Height > MaxImageSizeY)
            {
                // adjust if required
                if (Width > MaxImageSizeX)
                    Width = MaxImageSizeX;
                if (Height > MaxImageSizeY)
                    Height = MaxImageSizeY;

                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                ReturnSuccess = false;
            }

            // The temporary object only carries the ID for Equals. Every ID that passed
            // IsValidScannedObjectID is present in the list, so IndexOf finds an entry.
            ScannedObject TempSO = new ScannedObject(ScannedObjectID);
            ScannedObject SO = ScannedObjectsList[ScannedObjectsList.IndexOf(TempSO)];

            SO.ImageSizeX = Width;
            SO.ImageSizeY = Height;

            if (ReturnSuccess)
                return ReturnCodes.Ret_Success;
            else
                return ReturnCodes.Ret_Failure;
        }

        public Int32 SetContrastThresholds(UInt32 ScannedObjectID, Int32 Threshold1, Int32 Threshold2)
        {

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (!IsValidScannedObjectID(ScannedObjectID))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // Both values must lie in 0 to 255 with Threshold1 not above Threshold2. For example,
            // (120, 150) matches the constructor defaults and is accepted.
            if (Threshold1 < 0 || Threshold2 < 0 || Threshold1 > 255 || Threshold2 > 255 || Threshold1 > Threshold2)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            ScannedObject TempSO = new ScannedObject(ScannedObjectID);
            ScannedObject SO = ScannedObjectsList[ScannedObjectsList.IndexOf(TempSO)];

            SO.ContrastThreshold1 = Threshold1;
            SO.ContrastThreshold2 = Threshold2;

            return ReturnCodes.Ret_Success;
        }

        public Int32 SetQualityThresholds(UInt32 ScannedObjectID, Int32 Threshold1, Int32 Threshold2)
        {

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (!IsValidScannedObjectID(ScannedObjectID))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            Int32 MaximumValue;

            // The bound follows the algorithm selected at call time. For example, (2, 3) passes
            // either way, while (40, 60) passes only when the GB algorithm is selected.
            if (CfgData.QualityAlgorithm == QualityAlgorithms.NFIQAlgorithm)
                MaximumValue = 5;
            else
                MaximumValue = 100;

            if (Threshold1 < 0 || Threshold1 > MaximumValue || Threshold2 < 0 || Threshold2 > MaximumValue || Threshold1 > Threshold2)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            ScannedObject TempSO = new ScannedObject(ScannedObjectID);
            ScannedObject SO = ScannedObjectsList[ScannedObjectsList.IndexOf(TempSO)];

            SO.QualityThreshold1 = Threshold1;
            SO.QualityThreshold2 = Threshold2;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Writes one of the four shared segment slots, clamped between the resolution minimum and
        /// the parent object's current image size. The object check accepts valid IDs, slap IDs and
        /// upper-palm IDs.
        /// </summary>
        public Int32 SetSegmentImageSize(UInt32 ScannedObjectID, Int32 Index, UInt32 Width, UInt32 Height)
        {

            Boolean ReturnSuccess = true;
            Int32 MinImageSize;

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (!(IsValidScannedObjectID(ScannedObjectID) || IsSlap(ScannedObjectID) || IsUpperPalm(ScannedObjectID)))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // There are four segment slots, matching the size of SegmCfgData; ID 24 has two.
            if (Index < 0 || Index > 3 || (ScannedObjectID == 24 && Index > 1))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // For objects 22 and 26 the slot order is reversed (Index 0 goes to slot 3, Index 3 to
            // slot 0). For 24, Index 0 goes to slot 1 and Index 1 to slot 0. Every other object
            // uses Index as the slot.
            Int32 I = (ScannedObjectID == 22 || ScannedObjectID == 26) ? (3 - Index) :
                      (ScannedObjectID == 24) ? (1 - Index) : Index;
                        
            if (this.Resolution1000Dpi)
                MinImageSize = 400;
            else
                MinImageSize = 200;

            // check range
            if (Width < MinImageSize || Height < MinImageSize)
            {
                // adjust if required
                if (Width < MinImageSize)
                    Width = (UInt32)MinImageSize;
                if (Height < MinImageSize)
                    Height = (UInt32)MinImageSize;

                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                ReturnSuccess = false;
            }

            ScannedObject TempSO = new ScannedObject(ScannedObjectID);
            ScannedObject SO = ScannedObjectsList[ScannedObjectsList.IndexOf(TempSO)];

            // The upper bound is the parent object's size as currently stored, including any
            // SetImageSize change. At 500 dpi with an 800x800 parent, a request of 900x300 becomes
            // 800x300.
            if (Width > SO.ImageSizeX || Height > SO.ImageSizeY)
            {
                // adjust if required
                if (Width > SO.ImageSizeX)
                    Width = SO.ImageSizeX;
                if (Height > SO.ImageSizeY)
                    Height = SO.ImageSizeY;

                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                ReturnSuccess = false;
            }

            // The clamped size is written even when Ret_Failure is returned. It lasts only until
            // the next reset by SetDefaultSegmentsConfiguration.
            SegmCfgData[I].ImageSizeX = (Int32)Width;
            SegmCfgData[I].ImageSizeY = (Int32)Height;

            if (ReturnSuccess)
                return ReturnCodes.Ret_Success;
            else
                return ReturnCodes.Ret_Failure;
        }

        public Int32 SetSegmentQualityThresholds(UInt32 ScannedObjectID, Int32 Index, Int32 Threshold1, Int32 Threshold2)
        {

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (!(IsValidScannedObjectID(ScannedObjectID) || IsSlap(ScannedObjectID) || IsUpperPalm(ScannedObjectID)))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            if (Index < 0 || Index > 3 || (ScannedObjectID == 24 && Index > 1))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // Same slot remapping as in SetSegmentImageSize, so a given object and Index always
            // address the same slot across all three segment setters.
            Int32 I = (ScannedObjectID == 22 || ScannedObjectID == 26) ? (3 - Index) :
                      (ScannedObjectID == 24) ? (1 - Index) : Index;

            Int32 MaximumValue;

            if (CfgData.QualityAlgorithm == QualityAlgorithms.NFIQAlgorithm)
                MaximumValue = 5;
            else
                MaximumValue = 100;

            if (Threshold1 < 0 || Threshold1 > MaximumValue || Threshold2 < 0 || Threshold2 > MaximumValue || Threshold1 > Threshold2)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            SegmCfgData[I].QualityThreshold1 = Threshold1;
            SegmCfgData[I].QualityThreshold2 = Threshold2;

            return ReturnCodes.Ret_Success;
        }

        public Int32 SetSegmentUnavailabilityReason(UInt32 ScannedObjectID, Int32 Index, Int32 Reason)
        {

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (!(IsValidScannedObjectID(ScannedObjectID) || IsSlap(ScannedObjectID) || IsUpperPalm(ScannedObjectID)))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            if (Index < 0 || Index > 3 || (ScannedObjectID == 24 && Index > 1))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // Remapping happens before the reason is validated. The validation only decides
            // whether the slot is written.
            Int32 I = (ScannedObjectID == 22 || ScannedObjectID == 26) ? (3 - Index) :
                      (ScannedObjectID == 24) ? (1 - Index) : Index;

            // check for invalid parameters
            if (Reason != UnavailabilityReason.Amputated && Reason != UnavailabilityReason.Unprintable)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // The stored reason is reset to -1 at the end of the next slap or upper-palm Acquire.
            SegmCfgData[I].UnavailabilityReason = Reason;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// No validation, and a null callback is stored as given. Calling this again replaces both
        /// the delegate and its parameter.
        /// </summary>
        public Int32 SetAfterStartCallback(AfterStartCallback Callback, IntPtr Param)
        {

            this.AfterStartCallbackRef = Callback;
            this.AfterStartCallbackParam = Param;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Runs one acquisition: sets up and validates options, shows the dialog, pumps messages
        /// until the dialog reports a result, and copies the image into the caller's buffer on
        /// success. The return value is the dialog's ScanResult unless an early check fails.
        /// </summary>
        public Int32 Acquire(UInt32 ScannedObjectID, UInt32 Options, Byte[] Image, out Int32 ImageSizeX, out Int32 ImageSizeY, out Int32 Dpi)
        {

            // The size outputs start at -1 and stay there unless the scan succeeds. Dpi is
            // assigned before any check, so it reflects the resolution even on early failure.
            ImageSizeX = -1;
            ImageSizeY = -1;

            if (this.Resolution1000Dpi)
                Dpi = 1000;
            else
                Dpi = 500;

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check if acquisition is on course
            if (this.OnAcquisition)
                return ReturnCodes.Ret_BusyAcquiring;

            // set options
            this.AcquisitionOptions = Options;

            // For slap objects, LiveSegmentsEval forces segmentation, full-resolution preview and
            // incomplete-pattern detection. When autocapture was requested, it also forces
            // BlockAutocapture.
            if (IsSlap(ScannedObjectID) && CheckMask(this.AcquisitionOptions, AcquisitionOption.LiveSegmentsEval))
            {
                this.AcquisitionOptions |= AcquisitionOption.Segmentation;
                this.AcquisitionOptions |= AcquisitionOption.FullResPreview;
                this.AcquisitionOptions |= AcquisitionOption.DetectIncompletePattern;
                if (CheckMask(this.AcquisitionOptions, AcquisitionOption.Autocapture))
                    this.AcquisitionOptions |= AcquisitionOption.BlockAutocapture;
            }

            if (IsSlap(ScannedObjectID) && CheckMask(this.SessionOptions, SessionOption.SequenceCheck))
                this.AcquisitionOptions |= AcquisitionOption.Segmentation;

            // check for segmentation
            if (CheckMask(this.SessionOptions, SessionOption.SequenceCheck))
            {
                if (!CheckMask(this.AcquisitionOptions, AcquisitionOption.Segmentation))
                {
                    SetError(GetLocalizedString("Err_MSGUI_Segmentation_Required"), ErrorCodes.BRATETIA_ERR_Segmentation_Required);
                    return ReturnCodes.Ret_Failure;
                }
            }

            // check for invalid parameters
            if (!IsValidScannedObjectID(ScannedObjectID))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // The buffer is written with Width*Height bytes of the final image. It must be at
            // least that large, for example 640000 bytes for an 800x800 result.
            if (Image == null)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            ScannedObject TempSO = new ScannedObject(ScannedObjectID);
            ScannedObject SO = ScannedObjectsList[ScannedObjectsList.IndexOf(TempSO)];

            // set acquisition flag     
            this.OnAcquisition = true;

            // prepare acquisition form
            this.frmAcquisition.ScanResult = GBMS_GUI_SCAN_ONGOING_OK;
            this.frmAcquisition.ScannedObject = SO;
            this.frmAcquisition.Enabled = true;

            // show form if it is not already visible
            if (!this.frmAcquisition.Visible)
                this.frmAcquisition.Show();

            // start acquisition procedure
            this.frmAcquisition.Acquire();

            // wait until scan is completed
            Int32 Count = 0;
            // Keeps the UI responsive while the dialog scans. The loop exits only when ScanResult
            // has left the sentinel and the dialog no longer reports Acquiring. After the first
            // pass it sleeps 1 ms roughly every fifth pass to limit CPU use.
            while (this.frmAcquisition.ScanResult == GBMS_GUI_SCAN_ONGOING_OK ||
                   this.frmAcquisition.Acquiring)
            {
                Application.DoEvents();

                if (Count == 5)
                {
                    System.Threading.Thread.Sleep(1);
                    Count = 0;
                }

                Count++;
            }

            // end acquisition
            this.frmAcquisition.AcquireEnd();

            // Segment slots are reset after every slap or upper-palm acquisition, whatever its
            // result, so per-segment settings apply to one acquisition only.
            if (IsSlap(ScannedObjectID) || IsUpperPalm(ScannedObjectID))
                SetDefaultSegmentsConfiguration();

            if (this.frmAcquisition.SingleAcquisition)
                this.frmAcquisition.Hide();

            // reset acquisition flag     
            this.OnAcquisition = false;

            // Only Ret_Success marks the object acquired and copies pixels. Skip, break, go-back
            // or failure results leave the buffer untouched and the sizes at -1.
            if (this.frmAcquisition.ScanResult == ReturnCodes.Ret_Success)
            {
                SO.Acquired = true;

                // return image
                ImageSizeX = this.frmAcquisition.bmpImage.Width;
                ImageSizeY = this.frmAcquisition.bmpImage.Height;
                BitmapToRawImage(this.frmAcquisition.bmpImage, Image);

            }

            // The dialog's bitmap is disposed here after copying. The caller gets only the raw
            // bytes, never the Bitmap.
            if (this.frmAcquisition.bmpImage != null)
                this.frmAcquisition.bmpImage.Dispose();

            GC.Collect();
            return this.frmAcquisition.ScanResult;
        }

        /// <summary>
        /// Returns the stored score for the object: GBQuality for the GB algorithm and NFIQQuality
        /// for any other value. The algorithm ID is not validated, and the object need not have
        /// been acquired.
        /// </summary>
        public Int32 GetIAFISQuality(UInt32 ScannedObjectID, Int32 QualityAlgorithm, out Int32 Quality)
        {

            Quality = -1;

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (!IsValidScannedObjectID(ScannedObjectID))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            ScannedObject TempSO = new ScannedObject(ScannedObjectID);
            ScannedObject SO = ScannedObjectsList[ScannedObjectsList.IndexOf(TempSO)];

            if (QualityAlgorithm == QualityAlgorithms.GBAlgorithm)
                Quality = SO.GBQuality;
            else
                Quality = SO.NFIQQuality;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Returns the object's stored UnavailabilityReason, which stays at 0 unless something
        /// writes it, even if the object was never acquired.
        /// </summary>
        public Int32 GetUnavailabilityReason(UInt32 ScannedObjectID, out Int32 Reason)
        {

            Reason = -1;

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (!IsValidScannedObjectID(ScannedObjectID))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            ScannedObject TempSO = new ScannedObject(ScannedObjectID);
            ScannedObject SO = ScannedObjectsList[ScannedObjectsList.IndexOf(TempSO)];

            Reason = SO.UnavailabilityReason;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// All outputs start as false or -1 so a failed check leaves recognizable values. Index is
        /// checked against 0 to 3 without the per-object remapping the segment setters use. A
        /// QualityAlgorithmID of 0 is accepted alongside the two defined algorithms.
        /// </summary>
        public Int32 GetSegmentationResult(Int32 Index, Int32 QualityAlgorithmID, out Boolean SegmentAvailable, out Int32 Left, out Int32 Top,
                                           out Int32 Right, out Int32 Bottom, out Int32 UnavailabilityReason, out Int32 FingerprintQuality, Byte[] ImagePtr,
                                           out Int32 ImageSizeX, out Int32 ImageSizeY, out Int32 Dpi)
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
            Dpi = -1;

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check for invalid parameters
            if (Index < 0 || Index > 3)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            if (QualityAlgorithmID != QualityAlgorithms.GBAlgorithm && QualityAlgorithmID != QualityAlgorithms.NFIQAlgorithm &&
                QualityAlgorithmID != 0)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            if (this.Resolution1000Dpi)
                Dpi = 1000;
            else
                Dpi = 500;

            // The dialog produces the segment data and the return value. Dpi is filled here, and
            // the remaining outputs come from the dialog.
            return this.frmAcquisition.GetSegmentationResult(Index, QualityAlgorithmID, out SegmentAvailable, out Left, out Top, out Right, out Bottom,
                                                             out UnavailabilityReason, out FingerprintQuality, ImagePtr, out ImageSizeX, out ImageSizeY);
        }

        /// <summary>
        /// Refuses while an acquisition is running. Otherwise it saves the dialog geometry, closes
        /// and disposes the dialog, clears the per-session lists, returns the LCD to its logo
        /// screen and marks the session closed.
        /// </summary>
        public Int32 StopSession()
        {

            // check if session is open
            if (!this.OnSession)
            {
                SetError(GetLocalizedString("Err_MSGUI_Session_Not_Open"), ErrorCodes.BRATETIA_ERR_Session_Not_Open);
                return ReturnCodes.Ret_Failure;
            }

            // check if acquisition is on course
            if (this.OnAcquisition)
                return ReturnCodes.Ret_BusyAcquiring;

            // store dimension of form
            CfgData.AcqWindowLeft = this.frmAcquisition.Left;
            CfgData.AcqWindowTop = this.frmAcquisition.Top;
            CfgData.AcqWindowWidth = this.frmAcquisition.Width;
            CfgData.AcqWindowHeight = this.frmAcquisition.Height;
            if (this.frmAcquisition.WindowState == FormWindowState.Maximized)
                CfgData.AcqWindowMaximized = true;
            else
                CfgData.AcqWindowMaximized = false;

            // close acquisition form
            this.frmAcquisition.ForceClose = true;
            this.frmAcquisition.Close();
            this.frmAcquisition.Dispose();

            // clear scanned objects list
            ScannedObjectsList.Clear();

            // clear sequence data
            SequenceCheckData.Clear();

            // set LCD to logo screen if necessary
            GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetLogoScreen();

            GC.Collect();

            // set session status
            this.OnSession = false;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Returns the last recorded text, or null if no error was ever recorded. A successful call
        /// does not reset it.
        /// </summary>
        public String GetErrorMessage()
        {
            return this.ErrorMessage;
        }

        public Int32 GetErrorCode()
        {
            return this.ErrorCode;
        }

        /// <summary>
        /// The single place that records errors. Each call overwrites both the message and the
        /// code.
        /// </summary>
        internal void SetError(String ErrMsg, Int32 ErrCode)
        {
            this.ErrorMessage = ErrMsg;
            this.ErrorCode = ErrCode;
        }

        /// <summary>
        /// Maps a library error code to a localized message and always appends the function name.
        /// For an unmapped code 999 and name "X", the result is the Err_Unknown text followed by "
        /// (999) (X)".
        /// </summary>
        public String GetMSAPIErrorMessage(String FuncName, Int32 ErrCode)
        {

            String Message;
            UInt32 USBErrorCode;

            switch (ErrCode)
            {
                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_USB_DRIVER:
                    Message = GetLocalizedString("Err_LL_USB_Driver");
                    // The detailed USB error is fetched at message-building time and appended in
                    // hexadecimal, so its value reflects the library's state when this runs.
                    GBMSAPI_NET_AuxiliaryRoutines.GBMSAPI_NET_GetUSBErrorCode(out USBErrorCode);
                    Message = Message + " (" + USBErrorCode.ToString("X") + ")";
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_DEVICE_NOT_FOUND:
                    Message = GetLocalizedString("Err_LL_Device_Not_Found");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_USB_THREAD:
                    Message = GetLocalizedString("Err_LL_USB_Thread");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_WRONG_PARAMETERS:
                    Message = GetLocalizedString("Err_LL_Parameter");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_SCANNER_NOT_CONFIGURED:
                    Message = GetLocalizedString("Err_LL_Scanner_Not_Configured");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_DEVICE_NOT_RESPONDING:
                    Message = GetLocalizedString("Err_LL_Device_Not_Responding");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_SCANNER_COMMUNICATION:
                    Message = GetLocalizedString("Err_LL_Scanner_Communication");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_UNAVAILABLE_OPTION:
                    Message = GetLocalizedString("Err_LL_Unavailable_Option");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_SPECIFIC_DLL_NOT_LOADED:
                    Message = GetLocalizedString("Err_MSAPI_Specific_DLL_Not_Loaded");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_METHOD_NOT_SUPPORTED:
                    Message = GetLocalizedString("Err_MSAPI_Method_Not_Supported");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OBJECT_TYPE_NOT_SUPPORTED:
                    Message = GetLocalizedString("Err_MSAPI_Object_Type_Not_Supported");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_SCAN_AREA_NOT_SUPPORTED:
                    Message = GetLocalizedString("Err_MSAPI_Scan_Area_Not_Supported");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_ACQ_THREAD:
                    Message = GetLocalizedString("Err_MSAPI_Acquisition_Thread");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_ACQ_ALREADY_STARTED:
                    Message = GetLocalizedString("Err_MSAPI_Acquisition_Already_Started");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_FEATURE_NOT_SUPPORTED:
                    Message = GetLocalizedString("Err_MSAPI_Feature_Not_Supported");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_CURRENT_DEVICE_NOT_SET:
                    Message = GetLocalizedString("Err_MSAPI_Current_Device_Not_Set");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_MEMORY_ALLOCATION:
                    Message = GetLocalizedString("Err_MSAPI_Memory_Allocation");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_GENERIC:
                    Message = GetLocalizedString("Err_MSAPI_Generic");
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_EXCEPTION:
                    // This case uses the library's own exception string constant rather than a
                    // localized resource.
                    Message = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_EXCEPTION_STRING;
                    break;

                case GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_INTERNAL:
                    Message = GetLocalizedString("Err_MSAPI_Internal");
                    break;

                default:
                    Message = GetLocalizedString("Err_Unknown") + " (" + ErrCode + ")";
                    break;
            }

            Message = Message + " (" + FuncName + ")";

            return Message;
        }

        /// <summary>
        /// The stored culture, when set, takes precedence over the thread's UI culture. Otherwise
        /// ResourceManager falls back to the current UI culture.
        /// </summary>
        internal String GetLocalizedString(String StringID)
        {

            if (this.CfgData.Culture != null)
                return this.LocRM.GetString(StringID, this.CfgData.Culture);
            else
                return this.LocRM.GetString(StringID);
        }

        #region Private methods

        /// <summary>
        /// Builds 106 entries in the order of the array. Every ID that IsValidScannedObjectID
        /// accepts (1 to 107 except 32) appears exactly once, so the IndexOf lookups guarded by
        /// that check always find an entry.
        /// </summary>
        private void InitScannedObjectsList()
        {

            UInt32[] ObjectIDs = new UInt32[]
            {
                22, 23, 21,
                16, 17, 18, 19, 20,
                11, 12, 13, 14, 15,
                6, 7, 8, 9, 10,
                1, 2, 3, 4, 5,
                28, 26, 30, 29, 27, 31,
                24, 25, 33, 85, 34,
                40, 41, 42, 43, 44,
                35, 36, 37, 38, 39,
                50, 51, 52, 53, 54,
                45, 46, 47, 48, 49,
                60, 61, 62, 63, 64,
                55, 56, 57, 58, 59,
                70, 71, 72, 73, 74,
                65, 66, 67, 68, 69,
                80, 81, 82, 83, 84,
                75, 76, 77, 78, 79,
                91, 92, 93, 94, 95,
                86, 87, 88, 89, 90,
                101, 102, 103, 104, 105,
                96, 97, 98, 99, 100,
                106, 107
            };

            foreach (UInt32 ObjectID in ObjectIDs)
            {
                ScannedObject SO = new ScannedObject(ObjectID);
                this.ScannedObjectsList.Add(SO);
            }

            // if 1000 dpi, multiply all default sizes by 2
            if (this.Resolution1000Dpi)
            {
                for (Int32 i = 0; i < this.ScannedObjectsList.Count; i++)
                {
                    this.ScannedObjectsList[i].ImageSizeX *= 2;
                    this.ScannedObjectsList[i].ImageSizeY *= 2;
                }
            }
        }

        /// <summary>
        /// Restores all four slots to 500x500 (1000x1000 at 1000 dpi), no unavailability reason
        /// (-1) and quality thresholds 2 and 3. It assumes the constructor has already allocated
        /// every slot.
        /// </summary>
        private void SetDefaultSegmentsConfiguration()
        {
            for (Int32 i = 0; i < 4; i++)
            {
                this.SegmCfgData[i].ImageSizeX = 500;
                this.SegmCfgData[i].ImageSizeY = 500;
                if (this.Resolution1000Dpi)
                {
                    this.SegmCfgData[i].ImageSizeX *= 2;
                    this.SegmCfgData[i].ImageSizeY *= 2;
                }
                this.SegmCfgData[i].UnavailabilityReason = -1;
                this.SegmCfgData[i].QualityThreshold1 = 2;
                this.SegmCfgData[i].QualityThreshold2 = 3;
            }
        }

        #endregion

        /// <summary>
        /// The mode must be one of the two defined values, and DryWetWarning additionally needs
        /// device support. Before the first StartSession that support flag is false, so
        /// DryWetWarning is rejected until a session has started.
        /// </summary>
        public Int32 SelectFingerContactEvaluationMode(Int32 Mode)
        {
            if (Mode != FingerContactEvaluationMode.DryWetWarning && Mode != FingerContactEvaluationMode.Contrast)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            if (Mode == FingerContactEvaluationMode.DryWetWarning && !this.DryFingerImageEnhancementSupported)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // Contrast mode clears bits 0x01000000 and 0x02000000 from the block-autocapture mask.
            // For example, 0x030001E9 becomes 0x000001E9. A later SetBlockAutoCaptureMask can set
            // them again.
            if (Mode == FingerContactEvaluationMode.Contrast)
            {
                CfgData.BlockAutoCaptureMask &= ~(UInt32)0x01000000;
                CfgData.BlockAutoCaptureMask &= ~(UInt32)0x02000000;
            }

            this.FingerContactEvalMode = Mode;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Returns the scan-area code used to query size limits. The default is 0x00000001. Thenar
        /// and hypothenar objects give 0x8, joints 0x10, rolled objects 0x4 or 0x2 depending on
        /// RollArea, and flat single fingers use the roll-area code only when both
        /// FlatFingerOnRollArea and scan option 0x20 are set.
        /// </summary>
        public UInt32 SetScanArea(UInt32 ScannedObjectID)
        {
            UInt32 ScanArea = 0x00000001;

            if (IsRolledThenar(ScannedObjectID) || IsRolledHypothenar(ScannedObjectID))
                ScanArea = 0x00000008;
            else if (IsRolledJoint(ScannedObjectID) || IsFlatJoint(ScannedObjectID))
                ScanArea = 0x00000010;
            else if (IsRolled(ScannedObjectID))
            {
                if (CfgData.RollArea == RollAreaType.RollAreaGA)
                    ScanArea = 0x00000004;
                else
                    ScanArea = 0x00000002;
            }
            else if (IsFlatSingleFinger(ScannedObjectID))
            {
                if (CfgData.FlatFingerOnRollArea &&
                    CheckMask(this.SupportedScanOptions, 0x00000020))
                {
                    if (CfgData.RollArea == RollAreaType.RollAreaGA)
                        ScanArea = 0x00000004;
                    else
                        ScanArea = 0x00000002;
                }
            }

            return ScanArea;
        }

        /// <summary>
        /// Accepts exactly the three defined directions and stores the choice in AdaptiveRollDir.
        /// Any other value is rejected with the stored setting unchanged.
        /// </summary>
        public Int32 SetAdaptiveRollDirection(Int32 Direction)
        {
            if (Direction != AdaptiveRollDirection.ToCenter &&
                Direction != AdaptiveRollDirection.ToLeft &&
                Direction != AdaptiveRollDirection.ToRight)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            this.AdaptiveRollDir = Direction;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Accepts a roll area only if the device lists its scan-area code (0x4 for GA, 0x2 for
        /// IQS) among its supported areas. This needs a current device because it queries the
        /// library.
        /// </summary>
        public Int32 SetRollArea(Int32 RollArea)
        {
            if (RollArea != RollAreaType.RollAreaIQS && RollArea != RollAreaType.RollAreaGA)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            // get supported scan areas
            UInt32 SupportedScanAreas;
            Int32 RetVal = GBMSAPI_NET_DeviceCharacteristicsRoutines.GBMSAPI_NET_GetSupportedScanAreas(out SupportedScanAreas);
            if (RetVal != GBMSAPI_NET_ErrorCodesDefines.GBMSAPI_NET_ErrorCodes.GBMSAPI_NET_ERROR_CODE_OK)
            {
                SetError(GetMSAPIErrorMessage("GBMSAPI_GetSupportedScanAreas", RetVal), RetVal);
                return ReturnCodes.Ret_Failure;
            }

            UInt32 RollAreaCode;
            if (RollArea == RollAreaType.RollAreaGA)
                RollAreaCode = 0x00000004;
            else
                RollAreaCode = 0x00000002;

            if (!CheckMask(SupportedScanAreas, RollAreaCode))
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.RollArea = RollArea;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Only 0 or 1 are accepted. Convert.ToBoolean maps them to false and true.
        /// </summary>
        public Int32 EnableBlockAutocaptureLedColorFeedback(Int32 Enable)
        {
            if (Enable != 0 && Enable != 1)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.BlockAutocaptureLedColorFeedback = Convert.ToBoolean(Enable);

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Accepts 0 to 200 inclusive, a wider range than the percentage thresholds elsewhere.
        /// </summary>
        public Int32 SetUpperLowerPalmIdentityCheckThreshold(Int32 Threshold)
        {
            if (Threshold < 0 || Threshold > 200)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.UpperLowerPalmIdentityCheckThreshold = Threshold;

            return ReturnCodes.Ret_Success;
        }

        public Int32 SetPalmInclinationThreshold(Int32 Threshold)
        {
            if (Threshold < 0 || Threshold > 55)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.PalmInclinationThreshold = Threshold;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Replaces any item with the same FingerID and ObjectID, then appends the new one at the
        /// end. The minutiae list is stored by reference, not copied.
        /// </summary>
        public void AddSequenceCheckItem(String FingerID, UInt32 ObjectID, List<NW_LFS_MINUTIA> Minutiae)
        {

            // if already there, remove it
            for (Int32 i = 0; i < this.SequenceCheckData.Count; i++)
            {
                if (this.SequenceCheckData[i].FingerID == FingerID &&
                    this.SequenceCheckData[i].ObjectID == ObjectID)
                    this.SequenceCheckData.RemoveAt(i);
            }

            // add new one
            SequenceCheckItem SCI = new SequenceCheckItem();
            SCI.FingerID = FingerID;
            SCI.ObjectID = ObjectID;
            SCI.Minutiae = Minutiae;
            this.SequenceCheckData.Add(SCI);
        }

        /// <summary>
        /// Both completeness setters accept 0 to 100 inclusive and require no open session.
        /// </summary>
        public Int32 SetInterdigitalCompletenessThreshold(Int32 Threshold)
        {
            if (Threshold < 0 || Threshold > 100)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.InterdigitalCompletenessThreshold = Threshold;

            return ReturnCodes.Ret_Success;
        }

        public Int32 SetFingerPhalangesCompletenessThreshold(Int32 Threshold)
        {
            if (Threshold < 0 || Threshold > 100)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.FingerPhalangesCompletenessThreshold = Threshold;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Same rules as the per-object quality setters: both values within 0 to the current
        /// algorithm's maximum, and Threshold1 not above Threshold2. For example, (2, 3) passes
        /// under NFIQ and (2, 50) does not.
        /// </summary>
        public Int32 SetInterdigitalQualityThresholds(Int32 Threshold1, Int32 Threshold2)
        {
            Int32 MaximumValue;

            if (CfgData.QualityAlgorithm == QualityAlgorithms.NFIQAlgorithm)
                MaximumValue = 5;
            else
                MaximumValue = 100;

            if (Threshold1 < 0 || Threshold1 > MaximumValue || Threshold2 < 0 || Threshold2 > MaximumValue || Threshold1 > Threshold2)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.InterdigitalQualityThreshold1 = Threshold1;
            CfgData.InterdigitalQualityThreshold2 = Threshold2;

            return ReturnCodes.Ret_Success;
        }

        public Int32 SetFingerPhalangesQualityThresholds(Int32 Threshold1, Int32 Threshold2)
        {
            Int32 MaximumValue;

            if (CfgData.QualityAlgorithm == QualityAlgorithms.NFIQAlgorithm)
                MaximumValue = 5;
            else
                MaximumValue = 100;

            if (Threshold1 < 0 || Threshold1 > MaximumValue || Threshold2 < 0 || Threshold2 > MaximumValue || Threshold1 > Threshold2)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.FingerPhalangesQualityThreshold1 = Threshold1;
            CfgData.FingerPhalangesQualityThreshold2 = Threshold2;

            return ReturnCodes.Ret_Success;
        }

        /// <summary>
        /// Only negative values are rejected. Zero and any positive value are stored unchanged.
        /// </summary>
        public Int32 SetLiveSegmEvalTimeout(Int32 Timeout)
        {
            if (Timeout < 0)
            {
                SetError(GetLocalizedString("Err_MSGUI_Invalid_Parameter"), ErrorCodes.BRATETIA_ERR_Invalid_Parameter);
                return ReturnCodes.Ret_Failure;
            }

            CfgData.LiveSegmQualityEvalTimeout = Timeout;

            return ReturnCodes.Ret_Success;
        }

        #endregion

        #region BRATETIA functions

        /// <summary>
        /// Copies 8-bit pixels row by row into the locked bitmap. When the stride equals the width,
        /// one bulk copy is made. Otherwise each row is copied separately, skipping the padding, so
        /// width 501 with stride 504 copies 501 bytes per row and advances 504. Exceptions are
        /// shown in a message box rather than thrown.
        /// </summary>
        public static void CopyRawImageIntoBitmap(Byte[] RawImage, ref Bitmap bmpImage)
        {
            try
            {
                Rectangle rect = new Rectangle(0, 0, bmpImage.Width, bmpImage.Height);
                System.Drawing.Imaging.BitmapData bmpData = bmpImage.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly,
                                                                System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

                try
                {
                    Int32 padbytes = bmpData.Stride - bmpImage.Width;
                    if (padbytes == 0)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(RawImage, 0, bmpData.Scan0, bmpImage.Width * bmpImage.Height);
                    }
                    else
                    {
                        Int32 ImgPos = 0;
                        Int64 BmpPos = bmpData.Scan0.ToInt64();
                        for (Int32 i = 0; i < bmpImage.Height; i++)
                        {
                            System.Runtime.InteropServices.Marshal.Copy(RawImage, ImgPos, (IntPtr)BmpPos, bmpImage.Width);
                            BmpPos += bmpData.Stride;
                            ImgPos += bmpImage.Width;
                        }

                    }
                }
                finally
                {
                    bmpImage.UnlockBits(bmpData);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " in CopyRawImageIntoBitmap", "Error", MessageBoxButtons.OK,
                                 MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Creates an 8-bit indexed bitmap, gives it a grayscale palette so byte value v displays
        /// as gray v, then copies the buffer in. The buffer must hold at least SizeX*SizeY bytes.
        /// </summary>
        public static Bitmap RawImageToBitmap(Byte[] RawImage, Int32 SizeX, Int32 SizeY)
        {
            Bitmap bmpImage = new Bitmap(SizeX, SizeY,System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

            SetGrayPalette(ref bmpImage);

            CopyRawImageIntoBitmap(RawImage, ref bmpImage);

            return bmpImage;
        }

        /// <summary>
        /// Mirror of CopyRawImageIntoBitmap: reads an 8-bit indexed bitmap into a tightly packed
        /// buffer of Width*Height bytes, dropping row padding. Unlike the copy-in helper, it lets
        /// exceptions propagate, and UnlockBits always runs through finally.
        /// </summary>
        public static void BitmapToRawImage(Bitmap bmpImage, Byte[] RawImage)
        {
            Rectangle rect = new Rectangle(0, 0, bmpImage.Width, bmpImage.Height);
            System.Drawing.Imaging.BitmapData bmpData = bmpImage.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                                                            System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

            try
            {
                Int32 padbytes = bmpData.Stride - bmpImage.Width;
                if (padbytes == 0)
                {
                    System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, RawImage, 0, bmpImage.Width * bmpImage.Height);
                }
                else
                {
                    Int32 ImgPos = 0;
                    Int64 BmpPos = bmpData.Scan0.ToInt64();
                    for (Int32 i = 0; i < bmpImage.Height; i++)
                    {
                        System.Runtime.InteropServices.Marshal.Copy((IntPtr)BmpPos, RawImage, ImgPos, bmpImage.Width);
                        BmpPos += bmpData.Stride;
                        ImgPos += bmpImage.Width;
                    }

                }
            }
            finally
            {
                bmpImage.UnlockBits(bmpData);
            }
        }

        /// <summary>
        /// Bitmap.Palette returns a copy, so the modified palette must be assigned back for it to
        /// take effect. For an 8-bit bitmap, entry i becomes RGB(i, i, i).
        /// </summary>
        public static void SetGrayPalette(ref Bitmap bmpImage)
        {

            System.Drawing.Imaging.ColorPalette cp = bmpImage.Palette;

            for (int i = 0; i < cp.Entries.Length; i++)
            {
                cp.Entries[i] = Color.FromArgb(i, i, i);
            }

            bmpImage.Palette = cp;
        }

        /// <summary>
        /// True when any bit of Flag is set in Val. With a multi-bit Flag such as 0x3, a value of
        /// 0x1 already returns true.
        /// </summary>
        public static Boolean CheckMask(UInt32 Val, UInt32 Flag)
        {
            if ((Val & Flag) != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Accepts 1 to 107 except 32, the same set InitScannedObjectsList creates.
        /// </summary>
        internal static Boolean IsValidScannedObjectID(UInt32 ScannedObjectID)
        {
            switch (ScannedObjectID)
            {
                case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8: case 9: case 10:
                case 11: case 12: case 13: case 14: case 15: case 16: case 17: case 18: case 19: case 20:
                case 21: case 22: case 23: case 24: case 25: case 26: case 27: case 28: case 29: case 30:
                case 31: case 33: case 34: case 35: case 36: case 37: case 38: case 39: case 40:
                case 41: case 42: case 43: case 44: case 45: case 46: case 47: case 48: case 49: case 50:
                case 51: case 52: case 53: case 54: case 55: case 56: case 57: case 58: case 59: case 60:
                case 61: case 62: case 63: case 64: case 65: case 66: case 67: case 68: case 69: case 70:
                case 71: case 72: case 73: case 74: case 75: case 76: case 77: case 78: case 79: case 80:
                case 81: case 82: case 83: case 84: case 85: case 86: case 87: case 88: case 89: case 90:
                case 91: case 92: case 93: case 94: case 95: case 96: case 97: case 98: case 99: case 100:
                case 101: case 102: case 103: case 104: case 105: case 106: case 107:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Classification uses the type code the library reports for the ID. Slap types here are
        /// 0x4, 0x8, 0x10 and 0x100.
        /// </summary>
        public static Boolean IsSlap(UInt32 ScanObjID)
        {

            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            switch (ScanObjType)
            {
                case 0x00000004:
                case 0x00000010:
                case 0x00000008:
                case 0x00000100:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The rolled types include the single rolled type 0x1 and also the joint, tip, thenar and
        /// hypothenar types, so this overlaps the narrower Is* helpers below.
        /// </summary>
        public static Boolean IsRolled(UInt32 ScanObjID)
        {

            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            switch (ScanObjType)
            {
                case 0x00000001:
                case 0x00000400:
                case 0x00004000:
                case 0x00002000:
                case 0x00000200:
                case 0x00008000:
                case 0x00010000:
                case 0x00020000:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Accepts both rolled and flat finger-level types, including joints and tips, but not the
        /// thenar or hypothenar types, which IsRolled does include.
        /// </summary>
        public static Boolean IsSingleFinger(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00000001 ||
                ScanObjType == 0x00000002 ||
                ScanObjType == 0x00000400 ||
                ScanObjType == 0x00004000 ||
                ScanObjType == 0x00002000 ||
                ScanObjType == 0x00000800 ||
                ScanObjType == 0x00001000 ||
                ScanObjType == 0x00008000 ||
                ScanObjType == 0x00010000)
                return true;
            else
                return false;
        }

        public static Boolean IsFlatSingleFinger(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);

            if (ScanObjType == 0x00000002)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The union of the three palm types that IsLowerPalm (0x20), IsUpperPalm (0x40) and
        /// IsWritersPalm (0x80) test one at a time.
        /// </summary>
        public static Boolean IsPalm(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            switch (ScanObjType)
            {
                case 0x00000020:
                case 0x00000040:
                case 0x00000080:
                    return true;

                default:
                    return false;
            }
        }

        public static Boolean IsLowerPalm(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00000020)
                return true;
            else
                return false;
        }

        public static Boolean IsUpperPalm(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00000040)
                return true;
            else
                return false;
        }

        public static Boolean IsWritersPalm(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00000080)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Rolled joints are types 0x400 and 0x2000. IsFlatJoint below covers 0x800 and 0x1000, and
        /// IsJoint accepts all four.
        /// </summary>
        public static Boolean IsRolledJoint(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00000400 ||
                ScanObjType == 0x00002000)
                return true;
            else
                return false;
        }

        public static Boolean IsFlatJoint(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00000800 ||
                ScanObjType == 0x00001000)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Tests the same two types as IsFlatJoint, so both always return the same answer for any
        /// ID.
        /// </summary>
        public static Boolean IsFlatJointSide(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00000800 ||
                ScanObjType == 0x00001000)
                return true;
            else
                return false;
        }

        public static Boolean IsJoint(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            switch (ScanObjType)
            {
                case 0x00000800:
                case 0x00001000:
                case 0x00000400:
                case 0x00002000:
                    return true;

                default:
                    return false;
            }
        }

        public static Boolean IsRolledTip(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00004000)
                return true;
            else
                return false;
        }

        public static Boolean IsRolledThenar(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00000200)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Tests eight fixed IDs directly rather than a library type, so its result does not depend
        /// on the classification call.
        /// </summary>
        public static Boolean IsThumbJoint(UInt32 ScanObjID)
        {
            if (ScanObjID == 50 ||
                ScanObjID == 45 ||
                ScanObjID == 60 ||
                ScanObjID == 55 ||
                ScanObjID == 70 ||
                ScanObjID == 65 ||
                ScanObjID == 40 ||
                ScanObjID == 35)
                return true;
            else
                return false;
        }

        public static Boolean IsRolledHypothenar(UInt32 ScanObjID)
        {
            UInt32 ScanObjType = GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines.GBMSAPI_NET_ScanObjectsUtilities.GBMSAPI_NET_GetTypeFromObject(ScanObjID);
            if (ScanObjType == 0x00020000)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Maps object IDs to AN2K finger or palm position strings. Several IDs share a position:
        /// 7, 17, 41 and 71 all map to the left index. Unmapped IDs give the unknown position.
        /// </summary>
        public static String ScannedObjectIDToAN2KFingerID(UInt32 ScanObjID)
        {

            String AN2KFingerID;

            switch (ScanObjID)
            {
                case 7: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX; break;
                case 10: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE; break;
                case 8: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE; break;
                case 9: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING; break;
                case 6: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB; break;
                case 2: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX; break;
                case 5: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE; break;
                case 3: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE; break;
                case 4: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING; break;
                case 1: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB; break;
                case 17: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX; break;
                case 20: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE; break;
                case 18: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE; break;
                case 19: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING; break;
                case 16: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB; break;
                case 12: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX; break;
                case 15: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE; break;
                case 13: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE; break;
                case 14: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING; break;
                case 11: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB; break;
                case 21: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_2_THUMBS; break;
                case 22: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_4_FING; break;
                case 23: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_4_FING; break;
                case 26: AN2KFingerID = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_UPPER_PALM; break;
                case 27: AN2KFingerID = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGHT_UPPER_PALM; break;
                case 28: AN2KFingerID = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_LOWER_PALM; break;
                case 29: AN2KFingerID = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGTH_LOWER_PALM; break;
                case 30: AN2KFingerID = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_WRITER_PALM; break;
                case 31: AN2KFingerID = NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGHT_WRITER_PALM; break;
                case 41: 
                case 71: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX; break;
                case 44: 
                case 74: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE; break;
                case 42: 
                case 72: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE; break;
                case 43: 
                case 73: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING; break;
                case 40: 
                case 70: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB; break;
                case 36: 
                case 66: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX; break;
                case 39: 
                case 69: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE; break;
                case 37: 
                case 67: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE; break;
                case 38: 
                case 68: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING; break;
                case 35: 
                case 65: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB; break;
                default: AN2KFingerID = NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_UNKNOWN; break;
            }

            return AN2KFingerID;
        }

        /// <summary>
        /// Reverse mapping returns only the lowest ID for each position, so an ID of 17 converted
        /// to a position and back comes out as 7. Unrecognized strings give 0, which
        /// IsValidScannedObjectID rejects.
        /// </summary>
        public static UInt32 AN2KFingerIDToScannedObjectID(String AN2KFingerID)
        {

            UInt32 SOID;

            if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_INDEX) SOID = 7;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_LITTLE) SOID = 10;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_MIDDLE) SOID = 8;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_RING) SOID = 9;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_THUMB) SOID = 6;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_INDEX) SOID = 2;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_LITTLE) SOID = 5;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_MIDDLE) SOID = 3;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_RING) SOID = 4;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_THUMB) SOID = 1;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_2_THUMBS) SOID = 21;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_LEFT_4_FING) SOID = 22;
            else if (AN2KFingerID == NW_AN2K_FINGER_POSITIONS.NW_ETFS_14_FGP_RIGHT_4_FING) SOID = 23;
            else if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_UPPER_PALM) SOID = 26;
            else if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGHT_UPPER_PALM) SOID = 27;
            else if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_LOWER_PALM) SOID = 28;
            else if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGTH_LOWER_PALM) SOID = 29;
            else if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_LEFT_WRITER_PALM) SOID = 30;
            else if (AN2KFingerID == NW_AN2K_PALM_POSITIONS.NW_ETFS_15_PLP_RIGHT_WRITER_PALM) SOID = 31;
            else SOID = 0;

            return SOID;
        }

        /// <summary>
        /// Copies a rectangle row by row between two 8-bit buffers using row-major offsets
        /// y*width+x. For example, copying a 100x50 region from (10, 20) of a 500-wide source to
        /// (0, 0) of a 100-wide destination copies 50 rows of 100 bytes. Out-of-range offsets raise
        /// an exception that is shown in a message box.
        /// </summary>
        public static void CopyRawImageRegionIntoRawImage(Byte[] RawImageSrc, Int32 SrcWidth, Int32 SrcHeight, Int32 SrcRegionStartX, Int32 SrcRegionStartY,
                                                          Int32 SrcRegionWidth, Int32 SrcRegionHeight, ref Byte[] RawImageDest, Int32 DestWidth, Int32 DestHeight,
                                                          Int32 DestPositionX, Int32 DestPositionY)
        {

            try
            {
                for (Int32 i = SrcRegionStartY, j = DestPositionY; i < (SrcRegionHeight + SrcRegionStartY); i++, j++)
                {
                    System.Buffer.BlockCopy(RawImageSrc, i * SrcWidth + SrcRegionStartX, RawImageDest, j * DestWidth + DestPositionX, SrcRegionWidth);
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " in CopyRawImageRegionIntoRawImage", "Error", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// True only for the six listed device IDs. Every other value, including 0, returns false.
        /// </summary>
        public static Boolean IsOldScanner(Byte DeviceID)
        {
            if (DeviceID == 4 ||
                DeviceID == 5 ||
                DeviceID == 7 ||
                DeviceID == 2 ||
                DeviceID == 8 ||
                DeviceID == 9)
                return true;
            else
                return false;
        }

        #endregion
    }
}
