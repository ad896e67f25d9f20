/*
 * Holds three strings as a nested record of LookupTables; the constructor assigns them through the
 * properties without checks, so nulls are kept as given.
 */
using ByteScout.InvoiceParser.Templates;

internal partial class LookupTables
{
	internal class LookupEntry
	{
		string first;
		string second;
		string third;

		public string First
		{
			get { return first; }
			set { first = value; }
		}

		public string Second
		{
			get { return second; }
			set { second = value; }
		}

		public string Third
		{
			get { return third; }
			set { third = value; }
		}

		public LookupEntry(string first, string second, string third)
		{
			First = first;
			Second = second;
			Third = third;
		}
	}
}
