// Stand-in for the licensing helper's splash screen that the reader's RegInfo shows once for a
// workstation licence. No such screen is in the tree; showing it does nothing.
namespace Bytescout.LicenseUtils
{
    internal static class SplashScreen
    {
        internal static void ShowSplashScreen()
        {
        }
    }
}
