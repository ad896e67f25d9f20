/*
 * Holds license feature flags and builds a randomized evaluation notice. CheckRegInfo hands the
 * name and key to a CompatibilityChecker. Only when its Check succeeds does it copy the checker's
 * boolean parameters into the public flags, which otherwise keep their default of true.
 * GetDemoWarningString embeds the executing assembly's version and a random number in the notice.
 */
using System;

namespace Bytescout.PDFExtractor
{

	/// <summary>
	/// Registration information.
	/// </summary>
	internal class RegInfo
	{
		/// <summary>
		/// Name of product.
		/// </summary>
		internal const string PRODUCT_NAME = "PDF Extractor SDK";     	

		internal const short UNIQUE_PRODUCT_ID = 12894;

        internal const string KEY_SUFFIX = "_FORGUI";	

						public bool TextExtraction = true;

				
				public bool ImageExtraction = true;

				
				public bool InfoExtraction = true;

				
				public bool IsProLicense = true;

		public string GetDemoWarningString()
		{
			System.Random r = new System.Random();
			// Next() already returns a non-negative int, so the trip through double and Round
			// leaves the value unchanged; for example 48213 becomes "48213".
			int ir = (int)System.Math.Round((double)r.Next(),0);
			string _ir = ir.ToString();
			string[] arr = {

         				   "(DEMO PDF Extractor SDK " + getProductVersion()+ "-" + _ir + ")",
				    "(PDF Extractor SDK TRIAL VERSION)",
				    "(TRIAL PDF Extractor SDK " + getProductVersion()+ "-" + _ir + ")" ,
				    "(BY PDF Extractor SDK TRIAL VERSION)",
				    "(EVAL PDF Extractor SDK " + getProductVersion()+ "-" + _ir + ")",
				    "( " + getProductVersion()+ "." + _ir + " PDF Extractor SDK EVAL VERSION)",
				    "(" + getProductVersion()+ "," + _ir + " PDF Extractor SDK TRIAL)",
				    "(DEMO VERSION PDF Extractor SDK " + getProductVersion()+ "." + _ir + ")",
				    "(PDF Extractor SDK TRIAL VERSION)",
				    "(TRIAL VER. PDF Extractor SDK " + getProductVersion()+ "." + _ir + ")",
				    "(WITH PDF Extractor SDK TRIAL VERSION)" ,
				    "(EVALUATION PDF Extractor SDK " + getProductVersion()+ "." + _ir + ")",
				    "( " + getProductVersion()+ "." + _ir + " PDF Extractor SDK EVALUATION)",
				    "(" + getProductVersion()+ "." + _ir + " PDF Extractor SDK TRIAL VERSIOn)"
			    
                      };
			
			// Next(arr.Length) returns 0 to 13 for the 14 entries, so the index is always in
			// range.
			int i = r.Next(arr.Length);
			return arr[i];
		}

		private string getProductVersion()
		{
			System.Reflection.AssemblyName an = System.Reflection.Assembly.GetExecutingAssembly().GetName();
			return an.Version.ToString();
		}

		public bool CheckRegInfo(string name, string key)
		{
			CompatibilityChecker cc = new CompatibilityChecker();
			cc.UniqueID = UNIQUE_PRODUCT_ID;
			cc.Name = name;
			cc.ID = key;
			// When the check fails nothing is assigned, so the flags keep their previous values.
			if (cc.Check())
			{
								this.TextExtraction = cc.BooleanParameter1;
				
								this.ImageExtraction = cc.BooleanParameter2;
				
								this.InfoExtraction = cc.BooleanParameter3;
				
								// Pro status needs all eight parameters true; a key granting the
								// three extraction features but not parameter 4 is not pro.
								this.IsProLicense = cc.BooleanParameter1 && cc.BooleanParameter2 && cc.BooleanParameter3 && cc.BooleanParameter4 && cc.BooleanParameter5 && cc.BooleanParameter6 && cc.BooleanParameter7 && cc.BooleanParameter8;
				
				return true;
			}
			return false;
		}
	}
}
