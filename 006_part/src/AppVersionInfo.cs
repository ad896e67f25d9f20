/// <summary>
/// Builds a version label from the running assembly's version number, and holds a caption fetched
/// from ResourceStrings.
/// </summary>
internal static class AppVersionInfo {
    internal static string VersionString {
        get {
            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // Major, Minor and Revision are joined by one looked-up separator; Build is not
            // included.
            return version.Major.ToString() + ResourceStrings.GetString("", 61748) + version.Minor.ToString() + ResourceStrings.GetString("", 61748) + version.Revision.ToString();
        }
    }
    internal static string Caption = ResourceStrings.GetString("", 63230);
}
