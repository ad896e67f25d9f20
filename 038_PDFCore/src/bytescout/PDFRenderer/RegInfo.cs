/*
 * Checks a registration name and key through CompatibilityChecker and keeps the licensed feature
 * flags in static fields; the raster renderer calls CheckRegInfo first, then reads
 * RasterRendering.
 */
using System;
using System.Reflection;

namespace Bytescout.PDFRenderer
{
	class RegInfo
	{
		internal const String PRODUCT_NAME = "PDF Rendering SDK";
		internal const short UNIQUE_PRODUCT_ID = 12897;
		internal const String KEY_SUFFIX = "_FORGUI";

		public static String GetDemoWarningString()
		{
            return "PRODUCED WITH " + PRODUCT_NAME + " v" + getProductVersion();
		}

        private static String getProductVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

		public static bool CheckRegInfo(String name, String key)
		{
			CompatibilityChecker cc = new CompatibilityChecker();
			cc.UniqueID = UNIQUE_PRODUCT_ID;
			cc.Name = name;
			cc.ID = key;

			if (cc.Check())
			{
				// The flags change only after a successful check; on failure they keep their
				// previous values, which start as true.
				RasterRendering = cc.BooleanParameter1;
				VectorRendering = cc.BooleanParameter2;
				return true;
			}
			return false;
		}

		public static bool RasterRendering = true;
		public static bool VectorRendering = true;
	}
}
