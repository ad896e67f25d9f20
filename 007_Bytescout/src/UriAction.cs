/*
 * Builds an action dictionary with a fixed name entry and the URI's absolute form, stored as
 * default-code-page bytes.
 */
using System;
using System.Text;

internal class UriAction : PdfDictionary
{
	public UriAction(Uri uri)
	{
		GetDictionary().Set(StringLookup.agku("", 59316), new PdfName2(StringLookup.agku("", 60302)));
		GetDictionary().Set(StringLookup.agku("", 62911), new PdfString(Encoding.Default.GetBytes(uri.AbsoluteUri), false));
	}
}
