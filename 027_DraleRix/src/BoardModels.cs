/*
 * Defines byte identifiers for board models. BoardInfo compares them, using ==, against the model
 * number it reads for each attached board to decide touch input, mouse-only, HID-only and One
 * Touch Reward behaviour. The values are public static fields rather than const, so they cannot be
 * used as switch case labels and any code could reassign them at runtime.
 */
namespace DraleRix
{
    public class BoardModels
    {
        public BoardModels() { }

        /// <summary>
        /// BoardInfo.BoardModelNumber returns 0 when there is no SDK instance, so such a board
        /// compares equal to this value.
        /// </summary>
        public static byte SB_MODEL_UNKNOW = 0x00;
        public static byte SB_MODEL_4065 = 0xB0;
        public static byte SB_MODEL_4055 = 0xB1;
        public static byte SB_MODEL_SBID400 = 0x67;
        public static byte SB_MODEL_SC4 = 0x80;
        public static byte SB_MODEL_SC5 = 0x81;
        public static byte SB_MODEL_SC6 = 0x82;
        public static byte SB_MODEL_SC4_PLASMA = 0x83;
        public static byte SB_MODEL_SC6_8N1 = 0x84;
        public static byte SB_MODEL_SC7 = 0x85;
        public static byte SB_MODEL_CRANE = 0x86;
        public static byte SB_MODEL_SYMPODIUM = 0x87;
        public static byte SB_MODEL_ROOM_CONTROL = 0x88;
        public static byte SB_MODEL_XPORT30 = 0x89;
        public static byte SB_MODEL_WONDERBAR = 0x8A;
        public static byte SB_MODEL_XBOW = 0x8B;
        public static byte SB_SOFT_SERIAL_SWITCH = 0x8C;
        public static byte SB_MODEL_BLUEWAVE = 0x8E;
        public static byte SB_MODEL_MAGNUS = 0x8F;
        public static byte SB_MODEL_SPEAR = 0x90;
        /// <summary>
        /// SB_MODEL_SPEAR and SB_MODEL_CARRERA hold the same value, so a check against either one
        /// matches the same model byte, as in SupportsOneTouchReward.
        /// </summary>
        public static byte SB_MODEL_CARRERA = 0x90;
        public static byte SB_MODEL_COMPASS = 0x91;
        public static byte SB_MODEL_COBRA = 0x92;
        public static byte SB_MODEL_NAHANNI = 0x93;
        public static byte SB_MODEL_ERIE = 0x94;
        public static byte SB_MODEL_FRASER = 0x95;
        public static byte SB_MODEL_VIPER = 0x96;
        public static byte SB_MODEL_BEETLE = 0x97;
        public static byte SB_MODEL_DASH = 0x98;
        public static byte SB_MODEL_MERCURY = 0x99;
        public static byte SB_MODEL_DASH2 = 0x9A;
        public static byte SB_MODEL_CARRERA_IFP = 0x9B;
        public static byte SB_MODEL_MERCURY_XT = 0x9C;
        public static byte SB_MODEL_SBID_8070I = 0x9D;
        public static byte SB_MODEL_WC8 = 0x9E;
        public static byte SB_MODEL_SEVILLE = 0x9F;
        public static byte SB_MODEL_PODIUM_PHASE1_18 = 0xA0;
        public static byte SB_MODEL_PODIUM_PHASE1_24 = 0xA1;
        public static byte SB_MODEL_NW2700 = 0xA2;
        public static byte SB_MODEL_PODIUM_PHASE2_18 = 0xA3;
        public static byte SB_MODEL_PODIUM_PHASE2_24 = 0xA4;
        public static byte SB_MODEL_SBID_8055I = 0xA5;
        public static byte SB_MODEL_PROJECTOR_UF75WI = 0xA6;
        public static byte SB_MODEL_OREGON = 0xA7;
        public static byte SB_MODEL_ED_IFP = 0xAD;

        /// <summary>
        /// Every model in this group except SB_MODEL_SMART_TABLE is on
        /// BoardInfo.SupportsTouchInput's list of models that report no touch input.
        /// </summary>
        public static byte SB_MODEL_SMART_SLATE_WS100 = 0x40;
        public static byte SB_MODEL_SYMPODIUM_ID250 = 0x41;
        public static byte SB_MODEL_SYMPODIUM_ID350 = 0x42;
        public static byte SB_MODEL_SYMPODIUM_ID370 = 0x43;
        public static byte SB_MODEL_SMART_TABLE = 0x44;
        public static byte SB_MODEL_SYMPODIUM_ID420 = 0x45;
        public static byte SB_MODEL_SMART_SLATE_WS200 = 0x46;
    }

    
}
