namespace Dorvirel
{
    /// <summary>
    /// BuildDate is a fixed string literal, and its leading and trailing spaces are part of it.
    /// </summary>
    public static class BuildInfo
    {
        /// <summary>
        /// Gets the date and time when the assembly was built.
        /// </summary>
        public static readonly string BuildDate = " Mon 07/22/2024 11:16:58.76 ";
    }
}
