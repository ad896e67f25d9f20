/*
 * Entry point that runs MainForm on the UI thread and holds one shared RegistrySettings instance.
 */
using System;
using System.Windows.Forms;

static class Program
{
	[STAThread]
	static void Main()
	{
	    Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		Application.Run(new BarCodeReader.MainForm());
	}

	public static RegistrySettings Hub = new RegistrySettings();
}
