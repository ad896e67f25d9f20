/*
 * Keeps fonts in an ArrayList and finds one by name with a linear scan, returning the first
 * PdfFont whose Name matches exactly, or null.
 */
using System;
using System.Collections;

internal class NamedItemList : ArrayList
{
	public PdfFont this[string name]
	{
		get
		{
			IEnumerator enumerator = GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					// Every element is cast to PdfFont, so an item of another type throws here.
					PdfFont font = (PdfFont)enumerator.Current;
					if (font.Name == name)
					{
						return font;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return null;
		}
	}
}
