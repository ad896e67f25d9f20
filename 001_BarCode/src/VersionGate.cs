/*
 * Entry point that refuses to start on server editions of Windows: it fetches the extended OS
 * version record and, when the product type marks a server or domain controller, shows a message
 * and returns; otherwise it runs MainForm2.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Bytescout.BarCode;

static class VersionGate
{
	[DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
	static extern bool GetVersionEx(ref OsVersionInfo osviex);
	const int VER_NT_DOMAIN_CONTROLLER = 2;
	const int VER_NT_SERVER = 3;
	[StructLayout(LayoutKind.Sequential)]
	struct OsVersionInfo
	{
		public int StructSize;
		public int MajorVersion;
		public int MinorVersion;
		public int BuildNumber;
		public int PlatformId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string ServicePack;
		public short ServicePackMajor;
		public short ServicePackMinor;
		public short SuiteMask;
		public byte ProductType;
		public byte Reserved;
	}

	/// <summary>
	/// Главная точка входа для приложения.
	/// </summary>
	[STAThread]
	static void Main()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);

		var info = new OsVersionInfo();
		// GetVersionEx reads this size to tell which record layout it is filling, so it must be
		// set before the call.
		info.StructSize = Marshal.SizeOf(typeof(OsVersionInfo));
		// If the call fails, the check is skipped and the application starts normally.
		if (GetVersionEx(ref info) &&
			(info.ProductType == VER_NT_SERVER || info.ProductType == VER_NT_DOMAIN_CONTROLLER))
		{
			MessageBox.Show(
				"Bytescout.Barcode can NOT been installed on a server.\n" +
					"Please use a client machine to install the application.",
				"Bytescout Barcode");
			return;
		}

		Application.Run(new MainForm2());
	}
}
