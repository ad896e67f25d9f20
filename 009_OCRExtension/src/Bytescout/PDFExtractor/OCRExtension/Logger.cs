/*
 * Writes timestamped lines to a single log file for the whole process, but only after
 * EnableLogging has been called; until then WriteLog and ReplaceLog return at once. A shared lock
 * serializes file access, and every file error is swallowed, so logging failures never reach
 * callers.
 */
namespace Bytescout.PDFExtractor.OCRExtension
{
	using System;
	using System.IO;
	using System.Reflection;

	public static class Logger
	{
		private static bool enabled = false;
		private static object lockObj = new object();
		private static string file = null;

		/// <summary>
		/// Only the first call has any effect. A null path defaults to Logs/test.log relative to
		/// the current directory, and that folder is created before the session header is written.
		/// </summary>
		public static void EnableLogging(string logFile = null)
		{
			if (!enabled)
			{
				enabled = true;
				lock (lockObj)
				{
					file = logFile ?? "Logs/test.log";
					try
					{
						string dir = Path.GetDirectoryName(file);
						if (dir != null)
						{
							Directory.CreateDirectory(dir);
						}
					}
					catch
					{
						
					}
				}

				// The header records the assembly description and informational version when
				// present, plus the full name and the process bitness.
				WriteLog("***** NEW OCR ENGINE SESSION ******");
				Assembly assembly = Assembly.GetExecutingAssembly();

				//Metadata
				object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);

				if (attributes.Length > 0)
				{
					AssemblyDescriptionAttribute aTitle = (AssemblyDescriptionAttribute)attributes[0];
					WriteLog("Description: " + aTitle.Description);
				}

				WriteLog(string.Format("Full name: {0}", assembly.GetName()));

				attributes = assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);

				if (attributes.Length > 0)
				{
					AssemblyInformationalVersionAttribute aTitle = (AssemblyInformationalVersionAttribute)attributes[0];
					WriteLog("Informational version: " + aTitle.InformationalVersion);
				}

				WriteLog("Version: " + (IntPtr.Size == 4 ? "x86" : "x64"));
			}
		}

		internal static void WriteLog(string format, params object[] args)
		{
			if (!enabled) return;

			DateTime dateTime = DateTime.Now;
			// The prefix is the local long time string without the date; args are applied through
			// string.Format.
			string output = dateTime.ToLongTimeString() + ": " + string.Format(format, args) + Environment.NewLine;
			lock (lockObj)
			{
				try
				{
					File.AppendAllText(file, output);
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Overwrites the whole log with a single line instead of appending.
		/// </summary>
		internal static void ReplaceLog(string format, params object[] args)
		{
			if (!enabled) return;

			DateTime dateTime = DateTime.Now;
			string output = dateTime.ToLongTimeString() + ": " + string.Format(format, args) + Environment.NewLine;
			lock (lockObj)
			{
				try
				{
					File.WriteAllText(file, output);
				}
				catch
				{ }
			}
		}
	}
}
