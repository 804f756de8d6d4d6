// Stand-in for the scanner SDK GBMSAPI_NET, which is not to be had: the scanned-object
// classification (object ID to type flag).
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
}
