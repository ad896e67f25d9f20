/*
 * Wraps a page dictionary, either loaded by object number through PdfDocument2.GetDictionary or
 * passed in directly. At construction it collects the object numbers listed in the page's XObject
 * resources. The resources come from the page's own /Resources entry or, if that is absent, from
 * the nearest ancestor reached through /Parent links. Each resource value is parsed either as an
 * inline dictionary or as an object number that is then resolved through the document.
 */
using System.Collections;
using System.Collections.Generic;

internal class PageEntry {
	private int number;

	private PdfDictionary dictionary;

	private PdfDocument2 document;

	private int[] xObjectNumbers;

	public int Number => number;

	public PdfDictionary Dictionary => dictionary;

	public PageEntry(int number, PdfDocument2 document) {
		this.number = number;
		this.document = document;
		dictionary = document.GetDictionary(this.number);
		xObjectNumbers = CollectXObjectNumbers();
	}

	/// <summary>
	/// Number -1 marks a page built from a dictionary that has no object number of its own.
	/// </summary>
	public PageEntry(PdfDictionary dictionary, PdfDocument2 document) {
		number = -1;
		this.document = document;
		this.dictionary = dictionary;
		xObjectNumbers = CollectXObjectNumbers();
	}

	/// <summary>
	/// Leaves the dictionary and XObjectNumbers null.
	/// </summary>
	public PageEntry(PdfDocument2 document) => this.document = document;

	public int[] XObjectNumbers => xObjectNumbers;

	protected int[] CollectXObjectNumbers() {
		var numbers = new List<int>();
		PdfDictionary resources = null;
		if (dictionary["/Resources"] != null) {
			string value = dictionary["/Resources"];
			// When ft.fyw(value, '<') is false, the value is passed through ft.fwz to get an
			// object number that is loaded from the document; otherwise the text is parsed as an
			// inline dictionary.
			if (!ft.fyw(value, '<')) {
				int reference = ft.fwz(value);
				resources = document.GetDictionary(reference);
			} else {
				resources = new PdfDictionary(dictionary["/Resources"]);
			}
		} else if (dictionary["/Parent"] != null) {
			string parent = dictionary["/Parent"];
			// Each parent's number is recorded before it is resolved, so a /Parent chain that
			// loops back stops instead of cycling forever.
			var visited = new HashSet<int>();
			while (true) {
				if (!visited.Add(ft.fwz(parent))) {
					break;
				}
				PdfDictionary node = ResolveReference(parent);
				if (node["/Resources"] != null) {
					string value = node["/Resources"];
					if (!ft.fyw(value, '<')) {
						int reference = ft.fwz(value);
						resources = document.GetDictionary(reference);
					} else {
						resources = new PdfDictionary(node["/Resources"]);
					}
					break;
				}
				if (node["/Parent"] != null) {
					parent = node["/Parent"];
				} else {
					break;
				}
			}
		}
		// With no resources or no /XObject entry, the method returns an empty array, not null.
		if (resources == null || resources["/XObject"] == null) {
			return numbers.ToArray();
		}
		string xObject = resources["/XObject"];
		PdfDictionary xObjects;
		if (ft.fyw(xObject, '<')) {
			xObjects = new PdfDictionary(xObject);
		} else {
			int reference = ft.fwz(xObject);
			xObjects = document.GetDictionary(reference);
		}
		// Only entries whose value ft.fwx accepts contribute the number it outputs; the others are
		// skipped.
		foreach (DictionaryEntry entry in xObjects) {
			int objectNumber;
			if (ft.fwx((string) entry.Value, out objectNumber)) numbers.Add(objectNumber);
		}
		return numbers.ToArray();
	}

	protected PdfDictionary ResolveReference(string reference) {
		int objectNumber = ft.fwz(reference);
		return document.GetDictionary(objectNumber);
	}
}
