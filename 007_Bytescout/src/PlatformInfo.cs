/*
 * Reports facts about the host operating system. DetectRuntimeHost classifies the host from an
 * environment variable and two files. IsDesktopWindows trusts that result for two of its kinds and
 * otherwise asks GetVersionEx for the product type. The version properties read
 * Environment.OSVersion on each call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

internal static class PlatformInfo
{
	[DllImport("Kernel32.dll")]
	internal static extern bool GetProductInfo(int OSMajorVersion, int OSMinorVersion, int SpMajorVersion, int SpMinorVersion, out int pdwReturnedProductType);

	[DllImport("Kernel32.dll")]
	private static extern bool GetVersionEx(ref OsVersionInfo versionInfo);

	/// <summary>
	/// Checks run in a fixed order and the first hit wins: a variable that contains a given
	/// substring and names an existing directory, then the first file's content, then the second
	/// file's existence.
	/// </summary>
	public static HostKind DetectRuntimeHost()
	{
		string environmentVariable = Environment.GetEnvironmentVariable(StringLookup.agku("DYIÍáÉ©ÈÍØÙÈ޶§ý", 59694));
		if (!string.IsNullOrEmpty(environmentVariable) && environmentVariable.Contains(StringLookup.agku("³¨§Ô©¡ðÊÌÍâÈÅÙÃ", 61654)) && Directory.Exists(environmentVariable))
			return HostKind.DirectoryPresent;
		if (File.Exists(StringLookup.agku("üïýýêØë°ÉÅ¡ÊËÔÉûÝýýªîìîÇíëìÿœ", 61849)))
		{
			string text = File.ReadAllText(StringLookup.agku("üïýýêØë°ÉÅ¡ÊËÔÉûÝýýªîìîÇíëìÿœ", 61849));
			if (text.StartsWith(StringLookup.agku("ØÉÐÅÈÔÙØËýÌÜÞÔÉ", 57585), StringComparison.OrdinalIgnoreCase))
				return HostKind.ContentMatch;
			// Once the first file exists, a wrong prefix returns None without checking the marker
			// file.
			return HostKind.None;
		}
		if (File.Exists(StringLookup.agku("ìéíáïïðùßéÈÚÖÙÌÞÔåêÉ°ÉÅ¡ÊËÔÉåÌÍ", 63194)))
			return HostKind.MarkerFilePresent;
		return HostKind.None;
	}

	public static bool IsDesktopWindows
	{
		get
		{
			switch (DetectRuntimeHost())
			{
			case HostKind.ContentMatch:
				return true;
			case HostKind.MarkerFilePresent:
				return false;
			}
			// InfoSize must hold the marshalled struct size before the call, because the native
			// side reads it to know which layout it was given.
			OsVersionInfo versionInfo = default(OsVersionInfo);
			versionInfo.InfoSize = Marshal.SizeOf(typeof(OsVersionInfo));
			// A failed call counts as a desktop host.
			if (!GetVersionEx(ref versionInfo))
				return true;
			// Product type 2 or 3 gives true; any other value gives false.
			if (versionInfo.ProductType != 3)
				return versionInfo.ProductType == 2;
			return true;
		}
	}

	public static string ServicePack
	{
		get
		{
			string text = string.Empty;
			OsVersionInfo versionInfo = default(OsVersionInfo);
			versionInfo.InfoSize = Marshal.SizeOf(typeof(OsVersionInfo));
			// Returns an empty string when the call fails.
			if (GetVersionEx(ref versionInfo))
				text = versionInfo.ServicePackName;
			return text;
		}
	}

	public static int BuildNumber
	{
		get
		{
			return Environment.OSVersion.Version.Build;
		}
	}

	public static string VersionString
	{
		get
		{
			return Environment.OSVersion.Version.ToString();
		}
	}

	public static Version Version
	{
		get
		{
			return Environment.OSVersion.Version;
		}
	}

	public static int MajorVersion
	{
		get
		{
			return Environment.OSVersion.Version.Major;
		}
	}

	public static int MinorVersion
	{
		get
		{
			return Environment.OSVersion.Version.Minor;
		}
	}

	public static int RevisionNumber
	{
		get
		{
			return Environment.OSVersion.Version.Revision;
		}
	}

	/// <summary>
	/// Result kinds of DetectRuntimeHost, tested in that method's order.
	/// </summary>
	public enum HostKind
	{
		None = 0,
		DirectoryPresent = 1,
		ContentMatch = 2,
		MarkerFilePresent = 3
	}

	/// <summary>
	/// Fields stay in declaration order for marshalling, and ServicePackName is an inline
	/// 128-character buffer, so adding, removing or reordering fields changes what the native call
	/// fills.
	/// </summary>
	private struct OsVersionInfo
	{
		public int InfoSize;
		public int MajorVersion;
		public int MinorVersion;
		public int BuildNumber;
		public int PlatformId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string ServicePackName;
		public short ServicePackMajor;
		public short ServicePackMinor;
		public short SuiteMask;
		public byte ProductType;
		public byte Reserved;
	}
}
