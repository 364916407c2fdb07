namespace VellaNia
{
    /// <summary>
    /// Class containing identifying constants for the commands used in the context menu
    /// </summary>
    public static class ContextMenuConstants
    {
        /// <summary>
        /// Commands are identified by these strings in CanExecuteCommand and ExcecuteCommand, so
        /// each value must stay unique.
        /// </summary>
        public const string CmdDelete = "commandDelete";
        public const string CmdCut = "commandCut";
        public const string CmdCopy = "commandCopy";
        public const string CmdConvertToText = "commandConvertToText";
        public const string CmdSelectAll = "commandSelectAll";
        public const string CmdDeselectAll = "commandDeselectAll";
        public const string CmdMarqueeSelect = "commandMarqueeSelect";
    }
}
