using System;
using System.ComponentModel;

namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Represents information about license.
	/// </summary>
	public class LicenseInfo
	{
		/// <summary>
		/// Gets the type of your license. For example: 'OEM', 'Desktop', 'ServerT3', 'ServerT2', 'ServerT1'
		/// </summary>
		public string LicenseType { get; internal set; }

		/// <summary>
		/// Gets the free maintenance expiration date.
		/// </summary>
		public string UpdatesExpireOn { get; internal set; }

		/// <summary>
		/// Gets the type of the license limit. For example: 'Documents', 'Pages', 'Transactions'.
		/// </summary>
		public string LimitType { get; internal set; }

		/// <summary>
		/// Gets the period of the license limit. For example: 'perday', 'permonth', 'peryear'.
		/// </summary>
		public string LimitTerm { get; internal set; }

		/// <summary>
		/// Gets the license limit. For example, '250' documents, '2500' pages, '5000' transactions.
		/// </summary>
		public long Limit { get; internal set; }

		/// <summary>
		/// Gets the current license launches remainder.
		/// </summary>
		public long Remainder { get; internal set; }

		/// <summary>
		/// Gets the license key.
		/// </summary>
		public string LicenseKey { get; internal set; }

		/// <summary>
		/// Gets the component version.
		/// </summary>
		public string DLLVersion { get; internal set; }

		/// <summary>
		/// Gets the hardware ID.
		/// </summary>
		public string HardwareID { get; internal set; }

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return String.Format("License type: {0}; Updates expire on: {1}; Limit type: {2}; Limit term: {3}; Limit: {4}; Remainder: {5}; License key: {6}; DLL Version: {7}; Hardware ID: {8}", LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder, LicenseKey, DLLVersion, HardwareID);
		}
	}
}
