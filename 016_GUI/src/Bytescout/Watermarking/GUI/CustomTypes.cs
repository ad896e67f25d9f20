/*
 * Declares shared enums, a navigation delegate and product-wide constants, such as the registry
 * path and the trial-day limit, for the watermarking GUI.
 */
using System;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Summary description for CustomTypes.
	/// </summary>
	public enum FinalActions
	{ 
		Explore,
		StartAgain,
		Close
	}

	public enum WatermarkingMode
	{
		Single,
		Multi,
		/// <summary>
		/// SingleWatermark is an alias with the same underlying value 0 as Single, so the two
		/// compare equal and ToString may print either name.
		/// </summary>
		SingleWatermark = Single
	}

	/// <summary>
	/// Raised to ask for a neighbouring image, with the bool choosing the direction.
	/// </summary>
	public delegate void NextPrevImageRequiredHandler(object sender, bool next);


	public enum CustomBorderStyle
		{
		None,
		Dashed,
		Dotted,
		Bump,
		Etched,
		Flat,
		Raised,
		Sunken
	};

	public static class CustomTypes
	{
		public const string _PRODUCT_NAME_="Bytescout Watermarking PRO";
		public const string _REGISTRY_KEY_="Software\\Bytescout\\Watermarking PRO";
		public const int _PRODUCT_ID_=36;
		public const string _ORDER_URL_="http://www.vendor.example/buy/watermarkingpro.html";
		public const string _PRODUCT_URL_="http://www.vendor.example/watermarkingpro.html";
		public const string _PRODUCT_VERSION_="none";
		public const string _PRODUCT_MAIL_="support@vendor.example";
		/// <summary>
		/// The limit is stored as an unsigned 32-bit day count of 45.
		/// </summary>
		public const UInt32 _TRIAL_DAYS_LIMIT_=45;
		public const string _SUBKEY_KEY_="Key";
		public const string _SUBKEY_USERNAME_="Username";
		public const string _SUBKEY_TRIALDAYSCOUNT_="tc";
		public const string _SUBKEY_TRIALFIRSTDAY_="date";
		public const string _SDK_REGNAME="support@vendor.example";
		public const string _SDK_REGKEY="YOUR_SDK_REGISTRATION_KEY";

	}
}
