using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
	// VersionGate.Main asks Windows for the OS version first; on Mono the program's .config answers that call.
	[Fact]
	public void ProgramStartsAndKeepsItsWindowOpen()
	{
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BarCodeGenerator.exe");
		var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardError = true };
		using (Process process = Process.Start(start))
		{
			try
			{
				bool exited = process.WaitForExit(8000);
				Assert.False(exited, exited ? process.StandardError.ReadToEnd() : null);
			}
			finally
			{
				if (!process.HasExited)
					process.Kill();
			}
		}
	}
}
