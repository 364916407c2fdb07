namespace ResponseTeacher
{
    /// <summary>
    /// Values the tag store writes into its databases.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// [meta_tags_control] value meaning meta tags are on.
        /// </summary>
        internal const int META_TAGS_ON = 1;
    }
}
