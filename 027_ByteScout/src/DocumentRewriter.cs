/*
 * Marks which objects of a parsed PdfDocument to pass along, then rewrites the document through
 * PdfWriter. Run allocates one flag per entry in becc and lets MarkMaskedPages render every page
 * in bebz and set flags. Rebuild then writes becc with those flags into memory and parses the
 * result as a fresh PdfDocument. AllocateFlags must run before MarkMaskedPages, which indexes
 * objectFlags directly. Progress is raised during marking and forwarded from the writer.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal class DocumentRewriter : IDisposable {
	#region Private Properties

	
	private PdfDocument document;

		
	/// <summary>
	/// One entry per object in becc at allocation time; entries are only ever set to true, so marks
	/// from earlier pages persist across later pages.
	/// </summary>
	private bool[] objectFlags;
	#endregion

	#region Public Properties

	
	public DocumentRewriter.ProgressCallback Progress;
	#endregion

	#region Constructors

	
	public DocumentRewriter(PdfDocument document) {
		this.document = document;
	}
	#endregion

	#region Methods

	
	public void Dispose() {
		this.Progress = null;
	}
	
	
	protected void AllocateFlags() {
		this.objectFlags = new bool[this.document.becc.Count];
		for(int i = 0;i < this.objectFlags.Length;i++) {
			this.objectFlags[i] = false;
		}
	}
	
	
	public void MarkMaskedPages(PageRef page) {
		PageContentReader reader = new PageContentReader("?", false, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, false);
		reader.afmp = true;
		reader.ZoomX = 1;
		reader.afmo = 1;

		PdfDictionary dictionary = page.bedo;
		List<PageElement> elements = reader.Render(ref dictionary, ref this.document, false, false, null, null);
		List<int> maskIds = new List<int>();
		// Progress fires at i = 0, 10, 20 and so on, so 25 objects give three calls for each page.
		for (int i = 0; i < this.document.becc.Count; i++) {
			int percent = i % 10;
			if (percent == 0 && this.Progress!=null) {
				this.Progress();
			}
			bool flag = false;
			PageObject current = this.document.becc[i];
			int num = -1;
			if (current.bedk["/Mask"] != null && ImageKinds.aevm(current.bedk["/Mask"], out num)) {
				maskIds.Add(num);
			}
			if (current.bedk["/ImageMask"] != null && ImageKinds.aevm(current.bedk["/ImageMask"], out num)) {
				maskIds.Add(num);
			}
			if (current.bedk["/SMask"] != null && ImageKinds.aevm(current.bedk["/SMask"], out num)) {
				maskIds.Add(num);
			}
			// An element with belg of -1 matches every object, so a single such element flags them
			// all.
			foreach (PageElement element in elements) {
				if (element.bele && !element.belf && (element.belg == -1 || element.belg == current.bedj)) {
					flag = true;
					break;
				}
			}
			if (flag) {
				this.objectFlags[i] = true;
			}
		}
		// Second pass: flag any object whose bedj was named by a /Mask, /ImageMask or /SMask entry
		// collected in the first pass.
		for (int i = 0; i < this.document.becc.Count; i++) {
			PageObject pageObject = this.document.becc[i];
			if (maskIds.IndexOf(pageObject.bedj) <= -1) {
				continue;
			}
			this.objectFlags[i] = true;
		}
	}
	
	
	public void Run() {
		this.AllocateFlags();
		for (int i = 0; i < this.document.bebz.Count; i++) {
			PageRef page = this.document.bebz[i];
			this.MarkMaskedPages(page);
		}
		this.Rebuild();
	}
	
	
	public void CopyDocumentTo(Stream output) {
		this.document.advz.Seek(0, SeekOrigin.Begin);
		ImageKinds.afab(this.document.advz, output);
	}
	
	
	public void Rebuild() {
		try {
			MemoryStream result = new MemoryStream();
			// The writer is disposed before result is handed to the new PdfDocument.
			using (PdfWriter writer = new PdfWriter(this.document, result)) {
				writer.ahui = this.OnWriteProgress;
				writer.ahun(this.document.becc, this.objectFlags);
			}
			this.document.advz = null;
			this.document = null;
			this.document = new PdfDocument(result);
		} catch (PdfParseException) {
			throw;
		} catch (Exception) {
			throw;
		}
	}
	
	
	private void OnWriteProgress() {
		if (this.Progress != null) {
			this.Progress();
		}
	}
	#endregion

	#region Events

	
	public delegate void ProgressCallback();
	#endregion
}
