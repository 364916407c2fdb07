namespace ObtaDor
{
    public class PrivilegedAccessConsts
    {
        #region Const Members

        /// <summary>
        /// Not referenced below; the client builds its own pipe address instead.
        /// </summary>
        public const string PrivilegedAccessPipeName = "VelleVioPrivilegedAccessPipe";

        #endregion
    }
}
