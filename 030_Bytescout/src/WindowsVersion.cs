using System;
using System.Runtime.InteropServices;
//
//
// Generic methods to help with operating system info.
//
internal static class WindowsVersion
{
    private const int VER_NT_DOMAIN_CONTROLLER = 2;
    private const int VER_NT_SERVER = 3;
    // https://docs.microsoft.com/en-us/windows/win32/api/sysinfoapi/nf-sysinfoapi-getproductinfo
    [DllImport("kernel32.dll")]
    internal static extern bool GetProductInfo(
        int dwOSMajorVersion,
        int dwOSMinorVersion,
        int dwSpMajorVersion,
        int dwSpMinorVersion,
        out int pdwReturnedProduct
    );

    [StructLayout(LayoutKind.Sequential)]
    private struct OsVersionInfo
    {
        public int structSize;
        public int majorVersion;
        public int minorVersion;
        public int buildNumber;
        public int platformId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string servicePackName;
        public short servicePackMajor;
        public short servicePackMinor;
        public short suiteMask;
        public byte productType;
        public byte reserved;
    }
    [DllImport("kernel32.dll")]
    private static extern bool GetVersionEx(ref OsVersionInfo osVersionInfo);
    /// <summary>
    /// Indicates whether a server edition of Windows is running. Returns true when the version cannot be queried.
    /// </summary>
    public static bool IsServerOs
    {
        get
        {
            OsVersionInfo osVersionInfo = new OsVersionInfo();
            osVersionInfo.structSize = Marshal.SizeOf(typeof(OsVersionInfo));
            if (!GetVersionEx(ref osVersionInfo)) {
                return true;
            }
            return osVersionInfo.productType == VER_NT_SERVER || osVersionInfo.productType == VER_NT_DOMAIN_CONTROLLER;
        }
    }

    /// <summary>
    /// Gets the service pack information of the operating system running on this computer.
    /// </summary>
    public static string ServicePackName
    {
        get
        {
            string servicePack = string.Empty;
            OsVersionInfo osVersionInfo = new OsVersionInfo();
            osVersionInfo.structSize = Marshal.SizeOf(typeof(OsVersionInfo));
            if (GetVersionEx(ref osVersionInfo)) {
                servicePack = osVersionInfo.servicePackName;
            }
            return servicePack;
        }
    }

    /// <summary>
    /// Gets the build number of the operating system running on this computer.
    /// </summary>
    public static int BuildNumber
    {
        get
        {
            return Environment.OSVersion.Version.Build;
        }
    }

    /// <summary>
    /// Gets the version of the operating system as a string.
    /// </summary>
    public static string VersionString
    {
        get
        {
            return Environment.OSVersion.Version.ToString();
        }
    }

    /// <summary>
    /// Gets the version of the operating system.
    /// </summary>
    public static Version Version
    {
        get
        {
            return Environment.OSVersion.Version;
        }
    }

    /// <summary>
    /// Gets the major version of the operating system.
    /// </summary>
    public static int MajorVersion
    {
        get
        {
            return Environment.OSVersion.Version.Major;
        }
    }

    /// <summary>
    /// Gets the minor version of the operating system.
    /// </summary>
    public static int MinorVersion
    {
        get
        {
            return Environment.OSVersion.Version.Minor;
        }
    }

    /// <summary>
    /// Gets the revision number of the operating system.
    /// </summary>
    public static int RevisionNumber
    {
        get
        {
            return Environment.OSVersion.Version.Revision;
        }
    }
}
