/*
 * Font list whose indexer returns the first font with a matching Name, or null.
 */
using System.Collections;

namespace PDFCore.Font
{
	internal class PDFFontCollection: ArrayList
	{
		public PDFFont this[string name]
		{
			get
			{
				foreach (PDFFont f in this)
				{
					if (f.Name == name)
					{
						return f;
					}
				}
				return null;
			}
		}
	}
}
