// Stand-in for the parser's built-in template store and its decryptor. The built-in templates (encrypted,
// with a hidden key) are not in the sources: the store is empty, and the decryptor returns the text it is
// given, unchanged. So no built-in template loads; only templates handed to the parser apply.
namespace ByteScout.InvoiceParser.Templates
{
	internal static class Storage
	{
		/// <summary>Pairs of { source id, encrypted template text }.</summary>
		internal static readonly string[][] Templates = new string[0][];
	}
}

namespace ByteScout.InvoiceParser
{
	internal static class TemplateDecryptor
	{
		internal static string Decrypt(string text, string key)
		{
			return text;
		}
	}
}
