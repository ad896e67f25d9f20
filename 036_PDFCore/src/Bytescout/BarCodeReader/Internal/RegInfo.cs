/*
 * Reads a registration name and key from the first license file found among three locations, and
 * runs them through CompatibilityChecker to set IsRegistered and the feature flags. All work
 * happens in the constructor: it locates a file, ReadLicenseConfig parses it, and CheckRegInfo
 * applies the result. The feature flags start as true and change only when a registered license
 * has a type other than the two console IDs. A static counter is shared by every instance so that
 * a workstation license shows the splash screen once per process.
 * AddProcessingDelayForWorkstationLicense then blocks the caller for a clamped time when such a
 * license is active.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Bytescout.LicenseUtils;
using Bytescout.BarCode.Internal;

namespace Bytescout.BarCodeReader.Internal
{
    internal class RegInfo
    {
        /// <summary>
        /// Product name - "ByteScout BarCode Reader SDK".
        /// </summary>
        internal const string PRODUCT_NAME = "ByteScout BarCode Reader SDK";

        /// <summary>
        /// Product Identity Key - 12187.
        /// </summary>
        internal const short UNIQUE_PRODUCT_ID = 12187;

        /// <summary>
        /// License types returned by the checker for which CheckRegInfo leaves the feature flags
        /// and IsWorkstationLicense unchanged.
        /// </summary>
        internal const short ConsoleLicenseTypeID = 7;
        internal const short SeparatorConsoleLicenseTypeID = 8;

        /// <summary>
        /// Static, so it is shared by all RegInfo instances; it stays 0 until a workstation license
        /// first shows the splash screen.
        /// </summary>
        private static long _splashScreenShown;

        internal bool IsRegistered { get; set; }
        internal bool IsWorkstationLicense { get; set; }
        /// <summary>
        /// These defaults of true stay in effect when no license file is found, when the check
        /// fails, or when the license type is 7 or 8.
        /// </summary>
        internal bool SupportAll1D { get; set; } = true;
        internal bool SupportPDF417 { get; set; } = true;
        internal bool SupportDatamatrix { get; set; } = true;
        internal bool SupportQRCode { get; set; } = true;
        internal bool SupportAztec { get; set; } = true;
        internal bool SupportAll2D { get; set; } = true;
        internal bool SupportUtilities { get; set; } = true;
        internal bool SupportOMR { get; set; } = true;

        internal RegInfo()
        {
            //UserApplicationData - Windows: "C:\Users\{username}\AppData\Roaming", OS X: "~/Library/Preferences" (~ means home dir), Linux: "~/.config" (~ means home dir), Open-source .NET: is implemented as XDG ?Base Directory Specification, so it will be "$XDG_CONFIG_HOME" or "~/.config" (~ means home dir
            string userApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // First location tried: the per-user application data folder, inside a subfolder named
            // after the product.
            string fileName = Path.Combine(Path.Combine(userApplicationDataFolder, PRODUCT_NAME), "license.config");
            if (File.Exists(fileName))
            {
                ReadLicenseConfig(fileName);
                // The first file that exists wins, and later locations are never read, even if
                // this file gives no usable name or key.
                return;
            }

            //CommonApplicationData - Windows: "C:\ProgramData", OS X: "/Library/Application Support", Linux: "/usr/share", Open-source .NET: is implemented as XDG ?Base Directory Specification, so it will be "$XDG_DATA_HOME", "$XDG_DATA_DIRS" or "/usr/local/share/:/usr/share/"
            string commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            fileName = Path.Combine(Path.Combine(commonApplicationDataFolder, PRODUCT_NAME), "license.config");
            if (File.Exists(fileName))
            {
                ReadLicenseConfig(fileName);
                return;
            }

            //Assembly Folder
            string commonAssemblyFolder = Assembly.GetExecutingAssembly().Location;
            // The last location, beside the executing assembly, uses a different file name: the
            // product name plus ".license".
            string assemblyLicensePath = Path.Combine(Path.GetDirectoryName(commonAssemblyFolder), PRODUCT_NAME + ".license");
            if (File.Exists(assemblyLicensePath))
            {
                ReadLicenseConfig(assemblyLicensePath);
            }
        }

        private void ReadLicenseConfig(string fileName)
        {
            // File.ReadAllLines throws on I/O errors, and nothing here catches them, so they leave
            // the constructor.
            string[] licenseConfigLines = File.ReadAllLines(fileName);
            string regName = null;
            string regKey = null;

            foreach (string line in licenseConfigLines)
            {
                string trimmedLine = line.Trim();

                // The prefix match is case-sensitive, and when several lines match, the last one
                // wins.
                if (trimmedLine.StartsWith("RegistrationName"))
                {
                    int separatorPos = trimmedLine.IndexOf("=", StringComparison.InvariantCultureIgnoreCase);
                    if (separatorPos != -1)
                    {
                        // Text after the first '=' is kept and trimmed, so "RegistrationName =
                        // demo" gives "demo", and a key that contains '=' keeps its later parts.
                        regName = trimmedLine.Substring(separatorPos + 1).Trim();
                    }
                }
                else if (trimmedLine.StartsWith("RegistrationKey"))
                {
                    int separatorPos = trimmedLine.IndexOf("=", StringComparison.InvariantCultureIgnoreCase);
                    if (separatorPos != -1)
                    {
                        regKey = trimmedLine.Substring(separatorPos + 1).Trim();
                    }
                }
            }

            // This fallback applies only when both values are missing; with one found and one
            // missing, neither fallback nor check happens.
            if (string.IsNullOrEmpty(regName) && string.IsNullOrEmpty(regKey) && licenseConfigLines.Length >= 2)
            {
                regName = licenseConfigLines[0].Trim();
                regKey = licenseConfigLines[1].Trim();
            }

            // CheckRegInfo runs only when both values are non-empty, so IsRegistered otherwise
            // keeps its default of false.
            if (!string.IsNullOrEmpty(regName) && !string.IsNullOrEmpty(regKey))
            {
                CheckRegInfo(regName, regKey);
            }
        }

        internal string GetDemoWarningString()
        {
            return "**UNREGISTERED**";
        }

        private string getProductVersion()
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            string verStr = v.Major.ToString() + "." + v.Minor.ToString();
            verStr += "." + v.Revision.ToString();
            return verStr;
        }

        internal void CheckRegInfo(string name, string key)
        {
            CompatibilityChecker cpack = new CompatibilityChecker();
            cpack.UniqueID = UNIQUE_PRODUCT_ID;
            cpack.Name = name;
            cpack.ID = key;
            IsRegistered = cpack.Check();
            // A failed check sets IsRegistered to false and leaves the flags as they were; a
            // passing check copies them only for non-console types.
            if (IsRegistered && cpack.Type != ConsoleLicenseTypeID && cpack.Type != SeparatorConsoleLicenseTypeID)
            {
                SupportAll1D = cpack.BooleanParameter1;
                SupportPDF417 = cpack.BooleanParameter2;
                SupportDatamatrix = cpack.BooleanParameter3;
                SupportQRCode = cpack.BooleanParameter4;
                SupportAztec = cpack.BooleanParameter5;
                SupportAll2D = cpack.BooleanParameter6;
                SupportUtilities = cpack.BooleanParameter7;
                SupportOMR = cpack.BooleanParameter8;
                // IsWorkstationLicense is set only in this branch, so for console types it stays
                // false.
                this.IsWorkstationLicense = name.Contains("WORKSTATION-LICENSE") || name.Contains("NOT-FOR-RESALE-SINGLE-ENDUSER-ONLY-NO-PRIVATE-SUPPORT");
                if (IsWorkstationLicense)
                {
                    // The counter is read and, if still 0, incremented before the splash screen is
                    // shown, so later checks in the same process skip it.
                    long splashScreenShown = Interlocked.Read(ref _splashScreenShown);
                    if (splashScreenShown == 0)
                    {
                        Interlocked.Increment(ref _splashScreenShown);
                        SplashScreen.ShowSplashScreen();
                    }
                }
            }
        }

        internal void AddProcessingDelayForWorkstationLicense(long processingDurationMs)
        {
            //workstation license + registered
            if (IsRegistered && IsWorkstationLicense)
            {
                // The duration is clamped to 20000–60000 ms: 5000 becomes 20000, 90000 becomes
                // 60000, and 30000 is used as is.
                int delay = (int)processingDurationMs;
                if (delay < 20000)
                {
                    delay = 20000;
                }
                if (delay > 60000)
                {
                    delay = 60000;
                }
                // The event is never signalled, so WaitOne simply blocks the calling thread for
                // the full delay.
                AutoResetEvent s = new AutoResetEvent(false);
                s.WaitOne(delay);
            }
        }
    }
}
