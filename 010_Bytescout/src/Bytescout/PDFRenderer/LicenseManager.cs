using System;
using System.Reflection;

namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Registration state of the renderer. No key is ever accepted here: the component always runs
	/// unregistered (trial), so rendered output keeps its trial watermark. Usage is only counted;
	/// no limit is enforced by the callers.
	/// </summary>
	internal class LicenseManager
	{
		private const string TrialText = "TRIAL VERSION - PDF RENDERER";

		private long _usageCount;
		private long _extractionCount;

		public string LicenseKey { get; set; }

		public string CustomerName { get; set; }

		public bool IsRegistered
		{
			get { return false; }
		}

		public bool IsLicenseValid
		{
			get { return false; }
		}

		public bool IsKeyValid
		{
			get { return false; }
		}

		public LicenseInfo GetLicenseInfo()
		{
			return new LicenseInfo
			{
				LicenseType = "Unregistered",
				LimitType = "None",
				LicenseKey = LicenseKey,
				DLLVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
				Remainder = -1
			};
		}

		public string GetWatermarkText()
		{
			return TrialText;
		}

		public string GetTrialRegistrationStamp()
		{
			return TrialText;
		}

		public void IncrementUsage(long count)
		{
			_usageCount += count;
		}

		public void FlushUsage(long count)
		{
			_usageCount += count;
		}

		public void UpdateTrialRenderingStatistics(long count)
		{
			_usageCount += count;
		}

		public void UpdateTrialExtractionStatistics(long count)
		{
			_extractionCount += count;
		}
	}
}
