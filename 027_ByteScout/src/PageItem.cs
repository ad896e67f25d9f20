/*
 * Builds per-page text extractors over a PdfDocument and assembles a page's text, optionally
 * preceded by a separate leading block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal class PageItem : HtmlPageConverter {
	#region Static Methods

	
	public static PageItem Create(int pageNumber, PdfDocument document) {
		PageItem pageItem = new PageItem(pageNumber, document);
		return pageItem;
	}
	
	
	public static PageItem[] CreateAll(PdfDocument document) {
		List<PageItem> list = new List<PageItem>();
		for (int i = 0; i < document.bebz.Count; i++) {
			List<PageItem> list2 = list;
			PageItem item = new PageItem(document.bebz[i].bedm, document);
			// Only items from CreateAll get benj set to 1; Create leaves it at its default.
			item.benj = 1;
			list2.Add(item);
		}
		return list.ToArray();
	}
	#endregion

	#region Constructors

	
	protected PageItem(int pageNumber, PdfDocument document) : base(pageNumber, document) {
		this.beno = false;
		// Finds the index in bebz whose bedm equals pageNumber; if none matches, PageIndex is not
		// assigned here.
		for (int i = 0; i < document.bebz.Count; i++) {
			if (document.bebz[i].bedm == pageNumber) {
				this.PageIndex = i;
				break;
			}
		}
		this.agpl = true;
		this.ApplyScale = false;
	}
	#endregion

	#region Methods

	
	public virtual string GetText() {
		StringBuilder stringBuilder = new StringBuilder();
		bool flag = this.agva();
		if (flag) {
			string text = this.__n4173848fba845fef40e7d32b();
			stringBuilder.Append(text);
			// A line break follows non-empty leading text unless aeyh returns true for it.
			if (text.Length > 0 && !ImageKinds.aeyh(text)) {
				stringBuilder.Append("\r\n");
			}
		}
		
        string text2; 
		if (this.agpa) {
			text2 = this.agxy();
		} else {
			text2 = this.agxz(this.agvg(this.IncludeHidden, this.AllowWrap, false));
		}
		
		stringBuilder.Append(text2);
		// The trailing break is added only when the leading block was included.
		if (flag && text2.Length > 0 && !ImageKinds.aeyh(text2)) {
			stringBuilder.Append("\r\n");
		}
		return stringBuilder.ToString();
	}
	#endregion
}
