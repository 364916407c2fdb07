/*
 * Names an overlay type and its version and compares such pairs: identity by name, ordering by
 * version, and equality by both.
 */
namespace VelleVioOverlayBase
{
    public class OverlayInfo
    {
        public double Version { get; set; }
        public string Identifier { get; set; }
        
        public OverlayInfo()
        {
        }

        public OverlayInfo(string identifier, double version = 0)
        {
            this.Identifier = identifier;
            this.Version = version;
        }

        /// <summary>
        /// Two null identifiers count as the same. A null argument, or exactly one null identifier,
        /// does not. Otherwise the comparison is ordinal and case-sensitive.
        /// </summary>
        public bool HasSameIdentifier(OverlayInfo oInfo)
        {
            if (oInfo == null)
                return false;

            if (this.Identifier != null && oInfo.Identifier != null)
                return this.Identifier.Equals(oInfo.Identifier);
            else
                return this.Identifier == oInfo.Identifier;
        }

        /// <summary>
        /// True only for the same identifier with a strictly greater version. For example, "A" 1.1
        /// is newer than "A" 1.0 but not newer than "B" 1.0.
        /// </summary>
        public bool IsNewerThan(OverlayInfo oInfo)
        {
            return ( this.HasSameIdentifier(oInfo) && ( this.Version > oInfo.Version));
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is OverlayInfo))
            {
                return false;
            }

            OverlayInfo other = (OverlayInfo)obj;

            return (other.Version == this.Version && this.HasSameIdentifier(other));
        }

        /// <summary>
        /// Hashes the name and version as one string, so equal instances hash alike. For example,
        /// "NullOverlay" with 1.0 becomes "NullOverlay1".
        /// </summary>
        public override int GetHashCode()
        {
            string fullString = this.Identifier + this.Version;
            return fullString.GetHashCode();
        }
    }
}
