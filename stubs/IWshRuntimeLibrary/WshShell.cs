// Stand-in for the Windows Script Host shortcut COM object (IWshRuntimeLibrary), used by the
// watermarking program (016, Program.cs) to put a Send To shortcut. There are no .lnk shortcuts
// outside Windows: CreateShortcut refuses, and the program goes on without the Send To entry.
using System;

namespace IWshRuntimeLibrary
{
	public interface IWshShortcut
	{
		string TargetPath { get; set; }
		string Description { get; set; }
		void Save();
	}

	public class WshShell
	{
		public object CreateShortcut(string pathLink)
		{
			throw new PlatformNotSupportedException("Windows shortcuts are not available on this platform.");
		}
	}
}
