/*
 * Supplies the running assembly's version string and a label obtained from StringDecryptor.Decrypt
 * at class initialization.
 */
using System;
using Bytescout.Spreadsheet;

internal static class AppInfo
{
    internal static string AssemblyVersion
    {
        get
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }

    /// <summary>
    /// Assigned once by the static initializer, not recomputed on each read.
    /// </summary>
    internal static string Label = StringDecryptor.Decrypt("ESCÀÍÂÀÈÄÌBYTESCOUTË", 57830);
}
