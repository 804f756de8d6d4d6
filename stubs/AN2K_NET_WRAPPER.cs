// Stand-in for the AN2K_NET_WRAPPER library, which is not to be had: the ANSI/NIST finger,
// palm and joint position codes, as strings.
namespace AN2K_NET_WRAPPER
{
    public static class NW_AN2K_FINGER_POSITIONS
    {
        public const string NW_ETFS_14_FGP_UNKNOWN = "0";
        public const string NW_ETFS_14_FGP_RIGHT_THUMB = "1";
        public const string NW_ETFS_14_FGP_RIGHT_INDEX = "2";
        public const string NW_ETFS_14_FGP_RIGHT_MIDDLE = "3";
        public const string NW_ETFS_14_FGP_RIGHT_RING = "4";
        public const string NW_ETFS_14_FGP_RIGHT_LITTLE = "5";
        public const string NW_ETFS_14_FGP_LEFT_THUMB = "6";
        public const string NW_ETFS_14_FGP_LEFT_INDEX = "7";
        public const string NW_ETFS_14_FGP_LEFT_MIDDLE = "8";
        public const string NW_ETFS_14_FGP_LEFT_RING = "9";
        public const string NW_ETFS_14_FGP_LEFT_LITTLE = "10";
        public const string NW_ETFS_14_FGP_RIGHT_4_FING = "13";
        public const string NW_ETFS_14_FGP_LEFT_4_FING = "14";
        public const string NW_ETFS_14_FGP_2_THUMBS = "15";
    }

    public static class NW_AN2K_PALM_POSITIONS
    {
        public const string NW_ETFS_15_PLP_RIGHT_WRITER_PALM = "22";
        public const string NW_ETFS_15_PLP_LEFT_WRITER_PALM = "24";
        public const string NW_ETFS_15_PLP_RIGTH_LOWER_PALM = "25";
        public const string NW_ETFS_15_PLP_RIGHT_UPPER_PALM = "26";
        public const string NW_ETFS_15_PLP_LEFT_LOWER_PALM = "27";
        public const string NW_ETFS_15_PLP_LEFT_UPPER_PALM = "28";
    }

    public static class NW_AN2K_POSITION_CODES
    {
        public const string NW_AN2K_PC_FGP_JOINT_DISTAL = "DST";
        public const string NW_AN2K_PC_FGP_JOINT_MIDDLE = "MED";
        public const string NW_AN2K_PC_FGP_JOINT_PROXIMAL = "PRX";
    }
}
