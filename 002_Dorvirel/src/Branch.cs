/*
 * Branch name shown with the version and passed to the upgrade check.
 */
namespace Dorvirel
{
    internal static class Branch
    {
        public static string branch = "Beta";
    }
}
