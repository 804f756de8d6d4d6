// Stand-in for the scanner SDK GBMSAPI_NET, which is not to be had: its error codes, the
// scanned-object classification (object ID to type flag) and the names the form reads from it.
namespace GBMSAPI_NET.GBMSAPI_NET_Defines
{
    public static class GBMSAPI_NET_ErrorCodesDefines
    {
        public class GBMSAPI_NET_ErrorCodes
        {
            public const int GBMSAPI_NET_ERROR_CODE_OK = 0;
            public const int GBMSAPI_NET_ERROR_CODE_USB_DRIVER = 1;
            public const int GBMSAPI_NET_ERROR_CODE_DEVICE_NOT_FOUND = 2;
            public const int GBMSAPI_NET_ERROR_CODE_USB_THREAD = 3;
            public const int GBMSAPI_NET_ERROR_CODE_WRONG_PARAMETERS = 4;
            public const int GBMSAPI_NET_ERROR_CODE_SCANNER_NOT_CONFIGURED = 5;
            public const int GBMSAPI_NET_ERROR_CODE_DEVICE_NOT_RESPONDING = 6;
            public const int GBMSAPI_NET_ERROR_CODE_SCANNER_COMMUNICATION = 7;
            public const int GBMSAPI_NET_ERROR_CODE_UNAVAILABLE_OPTION = 8;
            public const int GBMSAPI_NET_ERROR_CODE_SPECIFIC_DLL_NOT_LOADED = 9;
            public const int GBMSAPI_NET_ERROR_CODE_METHOD_NOT_SUPPORTED = 10;
            public const int GBMSAPI_NET_ERROR_CODE_OBJECT_TYPE_NOT_SUPPORTED = 11;
            public const int GBMSAPI_NET_ERROR_CODE_SCAN_AREA_NOT_SUPPORTED = 12;
            public const int GBMSAPI_NET_ERROR_CODE_ACQ_THREAD = 13;
            public const int GBMSAPI_NET_ERROR_CODE_ACQ_ALREADY_STARTED = 14;
            public const int GBMSAPI_NET_ERROR_CODE_FEATURE_NOT_SUPPORTED = 15;
            public const int GBMSAPI_NET_ERROR_CODE_CURRENT_DEVICE_NOT_SET = 16;
            public const int GBMSAPI_NET_ERROR_CODE_MEMORY_ALLOCATION = 17;
            public const int GBMSAPI_NET_ERROR_CODE_GENERIC = 18;
            public const int GBMSAPI_NET_ERROR_CODE_EXCEPTION = 19;
            public const int GBMSAPI_NET_ERROR_CODE_INTERNAL = 20;
            public const string GBMSAPI_NET_ERROR_CODE_EXCEPTION_STRING = "Exception in the scanner library";
        }
    }
}

namespace GBMSAPI_NET.GBMSAPI_NET_Defines.GBMSAPI_NET_DeviceCharacteristicsDefines
{
    public static class GBMSAPI_NET_ScanObjectsUtilities
    {
        /// <summary>Type flag of a scanned-object ID, 0 for an invalid ID.</summary>
        public static uint GBMSAPI_NET_GetTypeFromObject(uint ObjID)
        {
            if (ObjID >= 1 && ObjID <= 10) return 0x2;          // flat single fingers
            if (ObjID >= 11 && ObjID <= 20) return 0x1;         // rolled fingers
            if (ObjID == 21) return 0x8;                        // two thumbs
            if (ObjID == 22 || ObjID == 23) return 0x4;         // four fingers
            if (ObjID == 24 || ObjID == 25) return 0x10;        // index and middle
            if (ObjID == 26 || ObjID == 27) return 0x40;        // upper palms
            if (ObjID == 28 || ObjID == 29) return 0x20;        // lower palms
            if (ObjID == 30 || ObjID == 31) return 0x80;        // writer's palms
            if (ObjID == 33) return 0x100;                      // both indexes
            if (ObjID == 34 || ObjID == 85) return 0x200;       // rolled thenar
            if (ObjID >= 35 && ObjID <= 44) return 0x400;       // rolled joints
            if (ObjID >= 45 && ObjID <= 54) return 0x800;       // flat joints, left side
            if (ObjID >= 55 && ObjID <= 64) return 0x1000;      // flat joints, right side
            if (ObjID >= 65 && ObjID <= 74) return 0x2000;      // rolled joints, center
            if (ObjID >= 75 && ObjID <= 84) return 0x4000;      // rolled tips
            if (ObjID >= 86 && ObjID <= 95) return 0x8000;      // rolled up
            if (ObjID >= 96 && ObjID <= 105) return 0x10000;    // rolled down
            if (ObjID == 106 || ObjID == 107) return 0x20000;   // rolled hypothenar
            return 0;
        }
    }

    /// <summary>Image types of the joint and tip objects, equal to their type flags.</summary>
    public enum OBJ_TYPE : uint
    {
        OBJECT_TYPE_ROLLED_JOINT_FINGER_FV1 = 0x400,
        OBJECT_TYPE_FLAT_JOINT_FINGER_FV2 = 0x800,
        OBJECT_TYPE_FLAT_JOINT_FINGER_FV3 = 0x1000,
        OBJECT_TYPE_FLAT_JOINT_FINGER_FV4 = 0x2000,
        OBJECT_TYPE_ROLLED_TIP = 0x4000
    }

    /// <summary>Post-processing diagnostic bits, the ones the dialog shows.</summary>
    public static class ActJointAnalysisDiagnosticDefines
    {
        public const uint ACTDIAG_INCLINATED = 0x1;
        public const uint ACTDIAG_PATTERN_TOO_SMALL = 0x2;
        public const uint ACTDIAG_NO_PATTERN = 0x4;
        public const uint ACTDIAG_TOO_MANY_DIGITS = 0x8;
    }

    /// <summary>Preloaded LCD stop-screen messages.</summary>
    public enum LCD_MESSAGE_NAMES : byte
    {
        GBMSAPI_NET_LCD_MSG_SEQUENCE_CHECK_NOT_PASSED = 31
    }

    public enum GBMSAPI_NET_UNAVAILABILITY_REASON_CODE
    {
        GBMSAPI_NET_UnavailabilityReasonCode_AmputatedOrBandaged = 1
    }
}

namespace GBMSAPI_NET.GBMSAPI_NET_Events
{
    /// <summary>The acquisition callback of GBMSAPI_NET_StartAcquisition2.</summary>
    public delegate int GBMSAPI_NET_AcquisitionEventsManagerCallback(uint EventCode, int GetFrameErrorCode, uint EventInfo, byte[] FramePtr,
        int FrameSizeX, int FrameSizeY, double CurrentFrameRate, double NominalFrameRate, uint GB_Diagnostic, System.IntPtr UserDefinedParameters);
}
