/*
 * Builds text payloads for SMS, email and vCard barcodes by joining the caller's fields with
 * separator strings read from resources. Each method is a single concatenation with no validation,
 * escaping or state, and any null field joins as empty text.
 */
namespace Bytescout.BarCode
{
	/// <summary>
	/// A class for generating barcode values.
	/// </summary>
	public static class ValueComposer
	{
		/// <summary>
		/// Generates a SMS value.
		/// </summary>
		public static string ComposeSMS(string phoneNumber, string messageText)
		{
			// The phone number comes first, then one separator, then the message text.
			return ResourceStrings.GetString("", 57832) + phoneNumber + ResourceStrings.GetString("", 59231) + messageText;
		}

		/// <summary>
		/// Generates an email value.
		/// </summary>
		public static string ComposeEmail(string emailAddress, string messageSubject, string messageBody)
		{
			// Address, subject and body follow in that order, each after its own separator, and a
			// closing string ends the value.
			return ResourceStrings.GetString("", 62396) + emailAddress + ResourceStrings.GetString("", 59841)
				+ messageSubject + ResourceStrings.GetString("", 61807) + messageBody + ResourceStrings.GetString("", 63488);
		}

		/// <summary>
		/// Generates a vCard value.
		/// </summary>
		public static string ComposeVCard(string firstName, string lastName, string phone,
			string fax, string email, string company, string job, string street, string city,
			string state, string zipCode, string country)
		{
			// First and last names each appear twice, in opposite orders; one shared separator
			// joins the names and the street, city, state, zip code and country parts, and email
			// comes last.
			return ResourceStrings.GetString("", 59790) + lastName + ResourceStrings.GetString("", 61397) + firstName + ResourceStrings.GetString("", 63101) 
				+ firstName + ResourceStrings.GetString("", 62096) + lastName + ResourceStrings.GetString("", 62524) + company + ResourceStrings.GetString("", 58239) 
				+ job + ResourceStrings.GetString("", 58064) + phone + ResourceStrings.GetString("", 60336) + fax 
				+ ResourceStrings.GetString("", 61968) + street + ResourceStrings.GetString("", 61397) + city 
				+ ResourceStrings.GetString("", 61397) + state + ResourceStrings.GetString("", 61397) + zipCode 
				+ ResourceStrings.GetString("", 61397) + country + ResourceStrings.GetString("", 63383) + email + ResourceStrings.GetString("", 63344);
		}
	}
}
