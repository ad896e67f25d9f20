using System;
using System.Runtime.InteropServices;

namespace PDFCore
{
    /// <summary>
    /// Which optional native parts the engine can use: built-in standard-14 font programs (none:
    /// Base14Loader gives none, so system fonts are used), an OpenJPEG JPEG 2000 decoder (none is
    /// bound) and lcms2 colour management (liblcms2 through the dllmap).
    /// </summary>
    internal static class ExternalDLLs
    {
        [DllImport("lcms2.dll", EntryPoint = "cmsGetEncodedCMMversion")]
        private static extern int cmsGetEncodedCMMversion();

        public static bool isBase14Available()
        {
            return false;
        }

        public static bool isOpenJpegAvailable()
        {
            return false;
        }

        public static bool isLCMSAvailable()
        {
            try
            {
                return cmsGetEncodedCMMversion() > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
