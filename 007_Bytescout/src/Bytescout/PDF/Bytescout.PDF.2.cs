/*
 * Keeps a document's pages as a list of Page objects that runs in step with a PdfArray inside a
 * page-tree dictionary. It also adds a 3D annotation backed by a data stream, plus small holders
 * that wrap a PDF dictionary or array. PageCollection either starts with an empty tree or, when
 * loaded, walks nested tree nodes depth first, hands four values down to each leaf page and
 * flattens all leaves into one array on the root. Inserts and removals change the list and that
 * array at the same index, then store Count as a PdfNumber. ThreeDAnnotation keeps the stream from
 * ThreeDData in its dictionary and clones that data when the annotation is copied to a page that
 * already holds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[DebuggerDisplay("Count = {Count}")]
	public class PageCollection : IList<Page>
	{
		public Page this[int index]
		{
			get
			{
				return pages[index];
			}
			set
			{
				// Replaces only the list entry; the kids array in the tree dictionary is left as
				// it was.
				pages[index] = value;
			}
		}

		public int Count => pages.Count;

		public bool IsReadOnly => isReadOnly;

		internal IDocumentAccessor Context => context;

		private readonly List<Page> pages = new List<Page>();

		private readonly PdfDictionary2 pageTreeDictionary;

		private readonly IDocumentAccessor context;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly bool isReadOnly;

		/// <summary>
		/// Builds a fresh tree dictionary with a name entry, a zero PdfNumber and an empty
		/// PdfArray, so the collection starts with Count 0.
		/// </summary>
		internal PageCollection(IDocumentAccessor context)
		{
			pageTreeDictionary = new PdfDictionary2();
			pageTreeDictionary.Set(StringLookup.agku("苏䀭ᠱ䕳谵稷雹鴻皽", 60601), new PdfName2(StringLookup.agku("苏䀭ᠱ䕳谵稷雹鴻皽", 58384)));
			pageTreeDictionary.Set(StringLookup.agku("少? ೦൪", 62919), new PdfNumber(0.0));
			pageTreeDictionary.Set(StringLookup.agku("䑶ᖸ檺歼氾宸爺䦸簾橆ឪ䡴㉷䅹乻刽ẃᭅბᥐ眒", 62014), new PdfArray());
			this.context = context;
		}

		/// <summary>
		/// Wraps an existing tree dictionary and flattens it at once through LoadPages, which fills
		/// pages.
		/// </summary>
		internal PageCollection(PdfDictionary2 dictionary, IDocumentAccessor context)
		{
			pageTreeDictionary = dictionary;
			this.context = context;
			LoadPages(dictionary);
		}

		public void Add(Page page)
		{
			InsertPage(Count, page);
		}

		public void Clear()
		{
			// Empties both the list and the tree's array, then stores the new Count, which is 0.
			pages.Clear();
			((PdfArray)pageTreeDictionary[StringLookup.agku("堵䵷怹堻大倽", 57791)]).Clear();
			pageTreeDictionary.Set(StringLookup.agku("堵䵷怹堻椿楁洃橅", 62865), new PdfNumber(Count));
		}

		public bool Contains(Page item)
		{
			return pages.Contains(item);
		}

		void ICollection<Page>.CopyTo(Page[] array, int arrayIndex)
		{
			pages.CopyTo(array, arrayIndex);
		}

		public int IndexOf(Page item)
		{
			return pages.IndexOf(item);
		}

		public void Insert(int index, Page page)
		{
			InsertPage(index, page);
		}

		public void Remove(int index)
		{
			RemoveAt(index);
		}

		/// <summary>
		/// Throws IndexOutOfRangeException for any index outside 0 to Count-1. For example, with 3
		/// pages, RemoveAt(3) throws.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (index < 0 || index >= Count)
			{
				throw new IndexOutOfRangeException();
			}
			// The array entry is removed before the list entry so both shift down by one at the
			// same position.
			PdfArray kids = (PdfArray)pageTreeDictionary[StringLookup.agku("翝笟簡ᣣ殥硧䞩䙫᧭", 61315)];
			kids.RemoveAt(index);
			pages.RemoveAt(index);
			pageTreeDictionary.Set(StringLookup.agku("翝笟簡᧭甯萱蓳䞵䡷", 57627), new PdfNumber(Count));
		}

		/// <summary>
		/// Finds the page with the list's IndexOf; returns false and changes nothing when the page
		/// is not in the collection.
		/// </summary>
		public bool Remove(Page item)
		{
			int index = pages.IndexOf(item);
			if (index != -1)
			{
				((PdfArray)pageTreeDictionary[StringLookup.agku("笙簍᧝生萡蓣䞥䡧␩䙫ଭ䡯簱稳嶵噷", 62145)]).RemoveAt(index);
				pages.RemoveAt(index);
				pageTreeDictionary.Set(StringLookup.agku("篗簎᧊甘萞蓌䠪䨬!䲮ଲ䠴簵稷", 59880), new PdfNumber(Count));
				return true;
			}
			return false;
		}

		internal PdfDictionary2 GetPageTree()
		{
			return pageTreeDictionary;
		}

		/// <summary>
		/// Scans the kids array for the entry that is == to the given dictionary and returns the
		/// Page at the same list index, or null when none matches.
		/// </summary>
		internal Page FindPage(PdfDictionary2 page)
		{
			PdfArray kids = pageTreeDictionary[StringLookup.agku("笗簛᧝生", 59060)] as PdfArray;
			int index = -1;
			for (int i = 0; i < kids.Count; i++)
			{
				if (kids[i] == page)
				{
					index = i;
					break;
				}
			}
			if (index == -1)
			{
				return null;
			}
			return this[index];
		}

		/// <summary>
		/// Linear search returning the first page whose UniqueId equals name, or null when none
		/// does.
		/// </summary>
		internal Page FindPageByName(string name)
		{
			for (int i = 0; i < pages.Count; i++)
			{
				if (pages[i].UniqueId == name)
				{
					return pages[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Allows index 0 to Count inclusive, so Count appends. For example, with 3 pages Insert(3,
		/// p) adds a fourth page and Insert(4, p) throws.
		/// </summary>
		private void InsertPage(int index, Page page)
		{
			if (page == null)
			{
				throw new ArgumentNullException(StringLookup.agku("坴䑶堸座插", 61586));
			}
			if (index < 0 || index > Count)
			{
				throw new IndexOutOfRangeException();
			}
			// A copy bound to this document's context is stored, not the caller's page; the
			// caller's object stays outside this collection.
			Page added = page.CreateCopy(context);
			((PdfArray)pageTreeDictionary[StringLookup.agku("笼籾碀ᣂ", 61478)]).Insert(index, added.GetPageDictionary());
			pages.Insert(index, added);
			added.ParentCollection = this;
			pageTreeDictionary.Set(StringLookup.agku("貃鳅㯇䳉窋硍烏Ꮡᇓ", 59827), new PdfNumber(Count));
		}

		/// <summary>
		/// Moves the source's own Page objects to the end of this collection without CreateCopy.
		/// MergePageFields runs first, against document.Form, before any page is appended.
		/// </summary>
		internal void CopyPagesFrom(Document document, PageCollection source, bool mergeSameFields)
		{
			if (source == null)
			{
				throw new ArgumentNullException(StringLookup.agku("苼賸䒺嵼績签符⍂♄ⵆ泈耊⇌翎翐㍒礔", 62798));
			}
			AnnotationCollections.MergePageFields(this, source, document.Form, mergeSameFields);
			for (int i = 0; i < source.Count; i++)
			{
				Page page = source[i];
				((PdfArray)pageTreeDictionary[StringLookup.agku("笸籦少橊", 58808)]).Insert(Count, page.GetPageDictionary());
				// Count grows after each append, so every later page lands one slot further on in
				// both the array and the list.
				pages.Insert(Count, page);
				page.ParentCollection = this;
				pageTreeDictionary.Set(StringLookup.agku("笚篜␞廠橢橤", 60519), new PdfNumber(Count));
			}
		}

		/// <summary>
		/// Reads four values from the root before walking it, and hands them to CollectPages as the
		/// starting values for every leaf.
		/// </summary>
		private void LoadPages(PdfDictionary2 dictionary)
		{
			IChainNode inherited1 = dictionary[StringLookup.agku("笍簊᧏妑", 62434)];
			IChainNode inherited2 = dictionary[StringLookup.agku("师崶䩸䑺", 59208)];
			IChainNode inherited3 = dictionary[StringLookup.agku("站景觱␳", 58614)];
			IChainNode inherited4 = dictionary[StringLookup.agku("站𛰍蕏", 59955)];
			PdfArray kids = pageTreeDictionary[StringLookup.agku("师傶䥸䙺嵼", 59473)] as PdfArray;
			PdfArray collected = new PdfArray();
			CollectPages(kids, collected, inherited1, inherited2, inherited3, inherited4);
			// After collection the four values live on each leaf, so they are removed from the
			// root, and the nested array is replaced by the flat collected array.
			dictionary.Remove(StringLookup.agku("笍簊᧏妑", 62434));
			dictionary.Remove(StringLookup.agku("师崶䩸䑺", 59208));
			dictionary.Remove(StringLookup.agku("站景觱␳", 58614));
			dictionary.Remove(StringLookup.agku("站𛰍蕏", 59955));
			dictionary.Set(StringLookup.agku("师傶䥸䙺嵼", 59473), collected);
		}

		/// <summary>
		/// Depth-first walk. Nodes whose type matches the first name override any of the four
		/// values they define and recurse into their child array. Nodes matching the second name
		/// are leaves: they are appended to collected and wrapped as Page objects. Entries that are
		/// not dictionaries, or have no type name, are skipped.
		/// </summary>
		private void CollectPages(PdfArray kids, PdfArray collected, IChainNode inherited1, IChainNode inherited2, IChainNode inherited3, IChainNode inherited4)
		{
			if (kids == null)
			{
				return;
			}
			for (int index = 0; index < kids.Count; index++)
			{
				PdfDictionary2 node = kids[index] as PdfDictionary2;
				if (node != null)
				{
					PdfName2 type = node[StringLookup.agku("笏箝ᧃ妅榇贉", 59996)] as PdfName2;
					if (type != null)
					{
						if (type.GetValue() == StringLookup.agku("混䶼㶾氀同﬐簒嚔🗖", 58650))
						{
							IChainNode value = node[StringLookup.agku("笏箝ᧃ妅榇贉", 62204)];
							if (value != null)
							{
								inherited1 = value;
							}
							value = node[StringLookup.agku("笊箍ᧅ妇", 63713)];
							if (value != null)
							{
								inherited2 = value;
							}
							value = node[StringLookup.agku("笊箍ᧅ妇榙贛஝ൟ", 63117)];
							if (value != null)
							{
								inherited3 = value;
							}
							value = node[StringLookup.agku("笏箝ᧃ妅榇", 58907)];
							if (value != null)
							{
								inherited4 = value;
							}
							CollectPages(node[StringLookup.agku("笗簛᧝", 59242)] as PdfArray, collected, inherited1, inherited2, inherited3, inherited4);
						}
						else if (type.GetValue() == StringLookup.agku("芫䦭᪯櫱㴳௵␷⍹拻知䞿ᭁ༃簅枇富", 62288))
						{
							collected.Add(node);
							// Each leaf is pointed at the root tree dictionary, since the
							// intermediate nodes no longer appear in the flattened tree.
							node.Set(StringLookup.agku("扅梇櫉歋爍┏㊑科ᾕ⢗әԛԝԟӡң", 61925), GetPageTree());
							node.Add(StringLookup.agku("笏箝ᧃ妅榇贉", 62204), inherited1);
							node.Add(StringLookup.agku("笊箍ᧅ妇", 63713), inherited2);
							node.Add(StringLookup.agku("笊箍ᧅ妇榙贛஝ൟ", 63117), inherited3);
							node.Add(StringLookup.agku("笏箝ᧃ妅榇", 58907), inherited4);
							Page item = new Page(node, context);
							pages.Add(item);
						}
					}
				}
			}
		}

		[ComVisible(false)]
		public IEnumerator<Page> GetEnumerator()
		{
			return pages.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ThreeDAnnotation : Annotation
	{
		private readonly ThreeDData threeDData;

		/// <summary>
		/// Fixed to AnnotationType.U3D regardless of dictionary contents.
		/// </summary>
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.U3D;
			}
		}

		public float Left
		{
			get
			{
				return base.Left;
			}
			set
			{
				base.Left = value;
			}
		}

		public float Top
		{
			get
			{
				return base.Top;
			}
			set
			{
				base.Top = value;
			}
		}

		public float Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

		public float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}

		public ThreeDData Data
		{
			get
			{
				return threeDData;
			}
		}

		internal bool Hidden
		{
			get
			{
				// Returns true when no PdfBoolean is stored under the key, so an annotation
				// without the entry reads as hidden.
				PdfBoolean value = dictionary[StringLookup.agku("笹簶᧘妚榞贌ஞ", 59308)] as PdfBoolean;
				if (value == null)
				{
					return true;
				}
				return value.GetValue();
			}
			set
			{
				dictionary.Set(StringLookup.agku("扏据榒檔桖歘♚ⅆ❞①❢", 58113), new PdfBoolean(value));
			}
		}

		internal RectangleF BoundingBox
		{
			get
			{
				// With no array stored, returns a box centred on the origin. For example, Width
				// 100 and Height 60 give left -50, top -30, right 50, bottom 30.
				PdfArray array = dictionary[StringLookup.agku("硰硲⠴㬶", 63559)] as PdfArray;
				if (array == null)
				{
					return RectangleF.FromLTRB(-Width / 2f, -Height / 2f, Width / 2f, Height / 2f);
				}
				float[] values = new float[4];
				for (int i = 0; i < 4; i++)
				{
					// Entries that are not PdfNumber leave their slot at 0.
					PdfNumber number = array[i] as PdfNumber;
					if (number != null)
					{
						values[i] = (float)number.GetValue();
					}
				}
				return RectangleF.FromLTRB(values[0], values[1], values[2], values[3]);
			}
			set
			{
				// Writes Left, Top, Right, Bottom in that order, which is the order the getter
				// reads back with FromLTRB.
				PdfArray array = new PdfArray();
				array.Add(new PdfNumber(value.Left));
				array.Add(new PdfNumber(value.Top));
				array.Add(new PdfNumber(value.Right));
				array.Add(new PdfNumber(value.Bottom));
				dictionary.Set(StringLookup.agku("扏据榒檔桖歘♚ⅆ❞①❢", 60059), array);
			}
		}

		/// <summary>
		/// Rejects a null data object, sets a type name, then stores the data's PdfStream in the
		/// annotation dictionary.
		/// </summary>
		public ThreeDAnnotation(ThreeDData data, float left, float top, float width, float height)
			: base(left, top, width, height, null)
		{
			if (data == null)
			{
				throw new ArgumentNullException(StringLookup.agku("扏据⥬Ⱳ⁴⁶卸㥺", 58185));
			}
			dictionary.Set(StringLookup.agku("扊傌檎", 62528), new PdfName2(StringLookup.agku("扁敃", 62619)));
			threeDData = data;
			dictionary.Set(StringLookup.agku("扏婒攖擘愚懜欞攠攢露戤㹦安刪", 58580), threeDData.GetStream());
		}

		public ThreeDAnnotation(ThreeDData data, RectangleF boundingBox)
			: this(data, boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
		{
		}

		internal ThreeDAnnotation(PdfDictionary2 dictionary, IDocumentAccessor context)
			: base(dictionary, context)
		{
		}

		/// <summary>
		/// An annotation with no linked page attaches itself and is returned as is. Otherwise the
		/// dictionary is cloned and one data entry is rebuilt with ThreeDData.CloneObject. Four
		/// more entries are each cloned one by one, and the new annotation is linked first to the
		/// old page with false, then to the target page with true.
		/// </summary>
		internal override Annotation CloneForPage(IDocumentAccessor context, Page page)
		{
			if (linkedPage == null)
			{
				SetDocument(context);
				SetPage(page, true);
				return this;
			}
			PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
			IChainNode data = dictionary[StringLookup.agku("扈檈", 62165)];
			if (data != null)
			{
				copy.Set(StringLookup.agku("扈檈", 62165), ThreeDData.CloneObject(data));
			}
			string[] keys = new string[4]
			{
				StringLookup.agku("扐橒", 61212),
				StringLookup.agku("扈檞櫜", 59111),
				StringLookup.agku("扉檚櫞歊ௌ", 62655),
				StringLookup.agku("扈檊櫀歂碄", 59220)
			};
			for (int i = 0; i < keys.Length; i++)
			{
				IChainNode value = dictionary[keys[i]];
				if (value != null)
				{
					copy.Set(keys[i], value.Clone());
				}
			}
			ThreeDAnnotation annotation = new ThreeDAnnotation(copy, context);
			annotation.SetPage(linkedPage, false);
			annotation.SetPage(page, true);
			return annotation;
		}

		internal override void SetDocument(IDocumentAccessor context)
		{
			pageTree = context;
		}

		/// <summary>
		/// Intentionally empty: no appearance is regenerated for this annotation type.
		/// </summary>
		internal override void RefreshAppearance()
		{
		}
	}
	/// <summary>
	/// Holds raw 3D content in one PdfStream, filled once at construction and written back out by
	/// Save.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ThreeDData
	{
		private readonly PdfStream dataStream;

		/// <summary>
		/// Opens the file read-only, reads all of it into dataStream and closes it.
		/// </summary>
		public ThreeDData(string filename)
		{
			FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			dataStream = new PdfStream();
			ReadStream(fileStream, dataStream);
			fileStream.Close();
		}

		public ThreeDData(Stream stream)
		{
			dataStream = new PdfStream();
			ReadStream(stream, dataStream);
		}

		public void Save(string fileName)
		{
			// FileMode.Create overwrites an existing file of the same name.
			using (FileStream stream = new FileStream(fileName, FileMode.Create))
			{
				WriteData(stream);
			}
		}

		/// <summary>
		/// Writes into the caller's stream without closing it.
		/// </summary>
		public void Save(Stream stream)
		{
			WriteData(stream);
		}

		internal PdfStream GetStream()
		{
			return dataStream;
		}

		private void WriteData(Stream output)
		{
			// Filters are applied before writing, so the output holds the stream's bytes after
			// ApplyFilters.
			dataStream.ApplyFilters();
			dataStream.GetStream().WriteTo(output);
		}

		/// <summary>
		/// Sets two dictionary entries, sizes the target to source.Length, then reads until that
		/// many bytes arrive or Read returns 0. The source must support Length.
		/// </summary>
		private void ReadStream(Stream source, PdfStream target)
		{
			target.Dictionary.Set(StringLookup.agku("牋牣⥪Ⱳ⭮ぬ⭦⭠志", 61013), new PdfName2(StringLookup.agku("牢⭤", 59969)));
			target.Dictionary.Set(StringLookup.agku("", 62672), new PdfName2(StringLookup.agku("", 61148)));
			target.GetStream().SetLength(source.Length);
			byte[] buffer = target.GetStream().GetBuffer();
			int length = (int)source.Length;
			int total = 0;
			int read;
			while (total < length && (read = source.Read(buffer, total, length - total)) > 0)
			{
				total += read;
			}
		}

		/// <summary>
		/// For a dictionary, returns a new dictionary with a fixed name entry and the source's
		/// value for one key; other source entries are not carried over. Any other value is
		/// returned unchanged.
		/// </summary>
		internal static IChainNode CloneObject(IChainNode value)
		{
			PdfDictionary2 source = value as PdfDictionary2;
			if (source != null)
			{
				PdfDictionary2 copy = new PdfDictionary2();
				copy.Set(StringLookup.agku("牋牪⥧⭣⭣个", 58541), new PdfName2(StringLookup.agku("牋牨⥧⭣⭣个", 63698)));
				IChainNode data = source[StringLookup.agku("牌牧⥪", 59300)];
				copy.Set(StringLookup.agku("牌牧⥪", 59300), data);
				return copy;
			}
			return value;
		}
	}
}
/// <summary>
/// Wraps a PdfDictionary2, either a new empty one or one supplied by the caller.
/// </summary>
internal class DictionaryHolder
{
	private readonly PdfDictionary2 dictionary;

	internal DictionaryHolder()
	{
		dictionary = new PdfDictionary2();
	}

	internal DictionaryHolder(PdfDictionary2 dictionary)
	{
		this.dictionary = dictionary;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}
}
internal class FlagDictionaryHolder
{
	private readonly PdfDictionary2 dictionary;

	internal PdfDictionary2 Dictionary
	{
		get
		{
			return dictionary;
		}
	}

	/// <summary>
	/// The public constructor seeds the new dictionary with a single PdfString entry; the internal
	/// one wraps a given dictionary as is.
	/// </summary>
	public FlagDictionaryHolder()
	{
		dictionary = new PdfDictionary2();
		dictionary.Set(StringLookup.agku("欹殻歽殧毩氫洭毯毱殳歵帷", 59309), new PdfString(StringLookup.agku("欹殻歼殶氺氺殺歽殾指歺永毺毺", 60834), false));
	}

	internal FlagDictionaryHolder(PdfDictionary2 dictionary)
	{
		this.dictionary = dictionary;
	}
}
/// <summary>
/// Wraps a PdfArray, either a new empty one or one supplied by the caller.
/// </summary>
internal class ArrayHolder
{
	private readonly PdfArray items;

	internal PdfArray Items
	{
		get
		{
			return items;
		}
	}

	internal ArrayHolder()
	{
		items = new PdfArray();
	}

	internal ArrayHolder(PdfArray items)
	{
		this.items = items;
	}
}
