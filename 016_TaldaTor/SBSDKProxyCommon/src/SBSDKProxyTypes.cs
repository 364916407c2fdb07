using System;
using System.Runtime.Serialization;

namespace SBSDKProxyCommon
{
    // The client and the server spell some members differently; the second spelling is an alias.
    // Only the first spelling is a data-contract member, so the aliases are not sent twice.

    [DataContract]
    public enum SBSDKBoardStatus
    {
        [EnumMember] Ok,
        [EnumMember] SBSDK_BoardNotAvailable,
        BoardActive = Ok,
        BoardConflict = SBSDK_BoardNotAvailable
    }

    /// <summary>
    /// Values index the server's default tool text, so the order is selection, pen, eraser.
    /// </summary>
    [DataContract]
    public enum SBSDKToolType
    {
        [EnumMember] SBSDK_Selection,
        [EnumMember] SBSDK_Pen,
        [EnumMember] SBSDK_Eraser,
        [EnumMember] ObjectEraser,
        Erase = SBSDK_Eraser
    }

    [DataContract]
    public enum TouchInputType
    {
        [EnumMember] InputType_Mouse,
        [EnumMember] InputType_Finger,
        [EnumMember] InputType_Pen,
        Touch = InputType_Finger,
        Stylus = InputType_Pen
    }

    [DataContract, Flags]
    public enum SBSDKWindowOptions
    {
        [EnumMember] None = 0,
        [EnumMember] SBSDKWO_XML_Events = 1,
        [EnumMember] Touch = 2,
        [EnumMember] NoTouch = 4,
        [EnumMember] NoMultiTouch = 8,
        [EnumMember] SBSDKWO_Contact = 16,
        [EnumMember] SBSDKWO_Unhandled_Events = 32,
        Annotations = SBSDKWO_XML_Events,
        SBSDK_SENDCONTACTDATA = SBSDKWO_Contact
    }

    [DataContract, Flags]
    public enum SBSDKSetupOptions
    {
        [EnumMember] None = 0
    }

    /// <summary>
    /// A board's display area as origin and size.
    /// </summary>
    [Serializable]
    public struct RECT
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }
}
