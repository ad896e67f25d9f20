/*
 * DocumentCatalog wraps the document catalog dictionary and exposes its parts through lazily
 * loaded properties. Each loader reads one entry and wraps it if it is there. Otherwise it creates
 * an empty object and stores that object's dictionary in the catalog, so later edits become part
 * of the document. One PageAccessor built from this catalog is handed to pages, outlines and
 * actions. The five script properties share a nested dictionary: LoadScript reads from it,
 * SetScript writes to it and prunes it, and AssignScript maps a key to its backing field.
 */
using Bytescout.PDF;

internal class DocumentCatalog
{
	private readonly PdfDictionary2 _dictionary;

	/// <summary>
	/// Created in both constructors right after the dictionary is set, and shared by every page,
	/// outline and action this catalog creates.
	/// </summary>
	private readonly PageAccessor _accessor;

	private CatalogNames _names;

	private PageCollection _pages;

	private ViewerPreferences _viewerPreferences;

	private PageLabelsCollection _pageLabels;

	private OutlinesCollection _outlines;

	private AcroFormManager _acroForm;

	private OptionalContents _optionalContents;

	private Action _openAction;

	private JavaScriptAction _willCloseScript;

	private JavaScriptAction _willSaveScript;

	private JavaScriptAction _didSaveScript;

	private JavaScriptAction _willPrintScript;

	private JavaScriptAction _didPrintScript;

	/// <summary>
	/// Nothing in this class changes the flag; only the IsDirty setter does.
	/// </summary>
	private bool _isDirty = false;

	public PageCollection Pages
	{
		get
		{
			if (_pages == null)
			{
				LoadPages();
			}
			return _pages;
		}
	}

	public bool IsDirty
	{
		get
		{
			return _isDirty;
		}
		set
		{
			_isDirty = value;
		}
	}

	public OptionalContents OptionalContents
	{
		get
		{
			if (_optionalContents == null)
			{
				// When the entry is missing, a new OptionalContents is created and its dictionary
				// is stored in the catalog.
				PdfDictionary2 dictionary = _dictionary[StringLookup.agku("𕦵\ud94f\udd37\ud89f\udce9", 60344)] as PdfDictionary2;
				if (dictionary != null)
				{
					_optionalContents = new OptionalContents(dictionary);
				}
				else
				{
					_optionalContents = new OptionalContents();
					_dictionary.Set(StringLookup.agku("ⓄⓅⓍⓀⓎ", 60344), _optionalContents.GetDictionary());
				}
			}
			return _optionalContents;
		}
	}

	public ViewerPreferences ViewerPreferences
	{
		get
		{
			if (_viewerPreferences == null)
			{
				LoadViewerPreferences();
			}
			return _viewerPreferences;
		}
	}

	public OutlinesCollection Outlines
	{
		get
		{
			if (_outlines == null)
			{
				LoadOutlines();
			}
			return _outlines;
		}
	}

	internal PageLabelsCollection PageLabels
	{
		get
		{
			if (_pageLabels == null)
			{
				LoadPageLabels();
			}
			return _pageLabels;
		}
	}

	public PageLayout PageLayout
	{
		get
		{
			// The as cast passes null when the entry is missing or is not a name, so the result
			// for that case is whatever PdfEnumMapper returns for null.
			return PdfEnumMapper.PdfNameToPageLayout(_dictionary[StringLookup.agku("𕥳\ud9fc\udc4b\ud9e2\udfc2", 61460)] as PdfName2);
		}
		set
		{
			_dictionary.Set(StringLookup.agku("𕦍\udaa5\udc30\udaed\udcdb", 62953), PdfEnumMapper.PageLayoutToPdfName(value));
		}
	}

	public PageMode PageMode
	{
		get
		{
			return PdfEnumMapper.PdfNameToPageMode(_dictionary[StringLookup.agku("𕧁\udb45\udc2c\ud8a5\udf34", 62556)] as PdfName2);
		}
		set
		{
			_dictionary.Set(StringLookup.agku("𕦍\ud89d\udc0e\udaa6\udc35\ud8e6\udfe6", 62666), PdfEnumMapper.PageModeToPdfName(value));
		}
	}

	public Action OpenAction
	{
		get
		{
			if (_openAction == null)
			{
				LoadOpenAction();
			}
			return _openAction;
		}
		set
		{
			// The value is cloned for this document's accessor, so the caller's instance is not
			// attached; null removes the catalog entry instead.
			if (value != null)
			{
				_openAction = value.CloneFor(_accessor);
				_dictionary.Set(StringLookup.agku("Ⓓ③ⓕ③ⓔⓅⓐ", 60419), _openAction.GetDictionary());
			}
			else
			{
				_openAction = null;
				_dictionary.Remove(StringLookup.agku("𕦍\ud949\udee0\udb66\udf36", 60419));
			}
		}
	}

	public JavaScriptAction WillCloseScript
	{
		get
		{
			// While no script is stored, the field stays null and each get repeats the lookup.
			if (_willCloseScript == null)
			{
				LoadScript(StringLookup.agku("𕦍\ud94c\ude69\ud8cd\udd97\ud839\udc5c\uda7c\udc8a", 59317));
			}
			return _willCloseScript;
		}
		set
		{
			SetScript(value, StringLookup.agku("𕦍\ud94c\ude69\ud8c8\udcc9\ude00\udf9b", 57503));
		}
	}

	public JavaScriptAction WillSaveScript
	{
		get
		{
			if (_willSaveScript == null)
			{
				LoadScript(StringLookup.agku("𕦍\ud94c\ude69\ud8c8\udcc9\ude00\udf9b", 58118));
			}
			return _willSaveScript;
		}
		set
		{
			SetScript(value, StringLookup.agku("Ⓓ③ⓕ②ⓕ③Ⓒⓐ", 59405));
		}
	}

	public JavaScriptAction DidSaveScript
	{
		get
		{
			if (_didSaveScript == null)
			{
				LoadScript(StringLookup.agku("𕦍\ud94c\ude69\ud8cd\udd97\ud839\udc5c\udc9b\ude3b", 62740));
			}
			return _didSaveScript;
		}
		set
		{
			SetScript(value, StringLookup.agku("Ⓓ③ⓑ③Ⓔⓘ", 62295));
		}
	}

	public JavaScriptAction WillPrintScript
	{
		get
		{
			if (_willPrintScript == null)
			{
				LoadScript(StringLookup.agku("Ⓓ③Ⓓ②Ⓔⓘ", 58722));
			}
			return _willPrintScript;
		}
		set
		{
			SetScript(value, StringLookup.agku("𕦍\ud949\udee0\udb66\udf36", 62335));
		}
	}

	public JavaScriptAction DidPrintScript
	{
		get
		{
			if (_didPrintScript == null)
			{
				LoadScript(StringLookup.agku("𕦍\ud94c\ude69\ud8cd\udd97\ud839\udc97\ude03\udcb1", 63125));
			}
			return _didPrintScript;
		}
		set
		{
			SetScript(value, StringLookup.agku("𕦍\ud933\udeab\udb51\udca1\udb91\udf5a", 61205));
		}
	}

	internal CatalogNames Names
	{
		get
		{
			if (_names == null)
			{
				LoadNames();
			}
			return _names;
		}
	}

	internal AcroFormManager Destinations
	{
		get
		{
			if (_acroForm == null)
			{
				LoadAcroForm();
			}
			return _acroForm;
		}
	}

	internal DocumentCatalog()
	{
		_dictionary = new PdfDictionary2();
		// A new catalog starts with a single name entry; every other part is added lazily when
		// first read.
		_dictionary.Set(StringLookup.agku("Ⓙⓞⓒⓤⓜⓔⓝⓣ", 60109), new PdfName2(StringLookup.agku("𕦍\ud9e2\udc14\ud8fa\udc60\udb0c\udcd9\ud9dc\udfec\ud940\udff4\ud983\udc52\ud839\udc4e\uda7f\udcd9", 58427)));
		_accessor = new PageAccessor(this);
	}

	internal DocumentCatalog(PdfDictionary2 dictionary)
	{
		// A null dictionary is treated as a broken document rather than as an empty catalog.
		if (dictionary == null)
		{
			throw new PDFInvalidDocumentException();
		}
		_dictionary = dictionary;
		_accessor = new PageAccessor(this);
	}

	internal PdfDictionary2 GetCatalog()
	{
		return _dictionary;
	}

	/// <summary>
	/// Does nothing when page labels have not been loaded yet, so it never creates a page-labels
	/// entry.
	/// </summary>
	internal void SetPageLabelIndex(int index)
	{
		if (_pageLabels != null)
		{
			_pageLabels.Normalize(index);
		}
	}

	private void LoadPages()
	{
		PdfDictionary2 dictionary = _dictionary[StringLookup.agku("𕧁\udb3d\udcaa\ud8ef\udcc1\udaeb\udc9a\udb5c\udfbd\udb45\udfd3\udbe7\udcd3", 62500)] as PdfDictionary2;
		// An existing page tree is wrapped; otherwise a new collection's tree is stored, so the
		// catalog and the collection share one tree.
		if (dictionary != null)
		{
			_pages = new PageCollection(dictionary, _accessor);
			return;
		}
		_pages = new PageCollection(_accessor);
		_dictionary.Set(StringLookup.agku("𕧁\udb3d\udcaa\ud8ef\udcc1\udaeb\udc9a\udb5c\udfbd\udb45\udfd3\udbe7\udcd3", 62500), _pages.GetPageTree());
	}

	private void LoadViewerPreferences()
	{
		PdfDictionary2 dictionary = _dictionary[StringLookup.agku("𕧁\udb58\udc8e\uda73\udeb3\uda38\udc6a\udb63\udea2\ud8c0\udd0b\ud9da\udfe2\ud940\udc9e", 62456)] as PdfDictionary2;
		if (dictionary != null)
		{
			_viewerPreferences = new ViewerPreferences(dictionary);
			return;
		}
		_viewerPreferences = new ViewerPreferences();
		_dictionary.Set(StringLookup.agku("𕧁\udb58\udc8e\uda73\udeb3\uda38\udc6a\udb63\udea2\ud8c0\udd0b\ud9da\udfe2\ud940\udc9e", 62456), _viewerPreferences.GetDictionary());
	}

	private void LoadOutlines()
	{
		PdfDictionary2 dictionary = _dictionary[StringLookup.agku("𕧁\udb42\udcbb\ud8f8\udc9f\ud8e9\udfd7", 61824)] as PdfDictionary2;
		if (dictionary != null)
		{
			_outlines = new OutlinesCollection(dictionary, _accessor);
			return;
		}
		_outlines = new OutlinesCollection(_accessor);
		_dictionary.Set(StringLookup.agku("𕧁\udb42\udcbb\ud8f8\udc9f\ud8e9\udfd7", 61824), _outlines.GetDictionary());
	}

	private void LoadPageLabels()
	{
		PdfDictionary2 dictionary = _dictionary[StringLookup.agku("𕧁\udbb7\udc3b\ud97b\udeed\ud9cd\udc46\ud8e1\udfbc", 62788)] as PdfDictionary2;
		if (dictionary != null)
		{
			_pageLabels = new PageLabelsCollection(dictionary);
			return;
		}
		_pageLabels = new PageLabelsCollection();
		_dictionary.Set(StringLookup.agku("𕧁\udbb7\udc3b\ud97b\udeed\ud9cd\udc46\ud8e1\udfbc", 62788), _pageLabels.GetRootDictionary());
	}

	private void LoadNames()
	{
		PdfDictionary2 dictionary = _dictionary[StringLookup.agku("𕧁\udb48\udc95\ud8d8\udca1\ud8ec\udc71\udb2b\udc95\ud8d8\udeb1\uda3a\udcff", 61910)] as PdfDictionary2;
		if (dictionary != null)
		{
			_names = new CatalogNames(dictionary);
		}
		else
		{
			_names = new CatalogNames();
			_dictionary.Set(StringLookup.agku("𕧁\udb48\udc95\ud8d8\udca1\ud8ec\udc71\udb2b\udc95\ud8d8\udeb1\uda3a\udcff", 61910), _names.Dictionary);
		}
	}

	private void LoadAcroForm()
	{
		PdfDictionary2 dictionary = _dictionary[StringLookup.agku("𕧁\udbab\udc1b\ud97b\udeed\ud9cd\udc46\ud89a\udcd5\udb02\udc86", 63447)] as PdfDictionary2;
		if (dictionary != null)
		{
			_acroForm = new AcroFormManager(dictionary);
		}
		else
		{
			_acroForm = new AcroFormManager();
			_dictionary.Set(StringLookup.agku("𕧁\udbab\udc1b\ud97b\udeed\ud9cd\udc46\ud89a\udcd5\udb02\udc86", 63447), _acroForm.GetFormDictionary());
		}
	}

	private void LoadOpenAction()
	{
		IChainNode node = _dictionary[StringLookup.agku("Ⓓ⑦Ⓑ⑤Ⓒⓡ", 61002)];
		PdfDictionary2 dictionary = node as PdfDictionary2;
		// A dictionary entry is parsed as an action. An array entry is treated as a destination,
		// wrapped in a GoToAction, and the catalog entry is replaced with that action's
		// dictionary. Any other entry leaves _openAction null.
		if (dictionary != null)
		{
			_openAction = Action.Create(dictionary, _accessor);
		}
		else if (node is PdfArray)
		{
			Destination destination = new Destination(node, _accessor);
			GoToAction goToAction = new GoToAction(destination)
			{
				Document = _accessor
			};
			_openAction = goToAction;
			_dictionary.Set(StringLookup.agku("Ⓓ⑦ⓕ⑦Ⓔⓡ", 61002), _openAction.GetDictionary());
		}
	}

	private void LoadScript(string key)
	{
		PdfDictionary2 dictionary = _dictionary[StringLookup.agku("Ⓓ⑨Ⓔ⑧Ⓒⓡ", 63468)] as PdfDictionary2;
		// Without the container dictionary no script can exist, so the field stays null.
		if (dictionary == null)
		{
			return;
		}
		PdfDictionary2 scriptDictionary = dictionary[key] as PdfDictionary2;
		if (scriptDictionary != null)
		{
			// Only a dictionary value under the key becomes a JavaScriptAction; other values are
			// ignored.
			AssignScript(new JavaScriptAction(scriptDictionary, _accessor), key);
		}
	}

	private void SetScript(JavaScriptAction action, string key)
	{
		if (action != null)
		{
			// Cloning binds the action to this document and keeps the caller's object detached.
			JavaScriptAction javaScriptAction = (JavaScriptAction)action.CloneFor(_accessor);
			AssignScript(javaScriptAction, key);
			if (_dictionary[StringLookup.agku("𕦵\ud89f\udcdc\ud9f2\udf4c\ud994\udc0d\ud94c\ude68\ud8c8\udcc6\ud839\udc5c\ud8c9\udcdd\ud8f0\udfba\ud896\udcd8", 60921)] as PdfDictionary2 == null)
			{
				_dictionary.Set(StringLookup.agku("𕦵\ud89f\udcdc\ud9f2\udf4c\ud994\udc0d\ud94c\ude68\ud8c8\udcc6\ud839\udc5c\ud8c9\udcdd\ud8f0\udfba\ud896\udcd8", 60921), new PdfDictionary2());
			}
			PdfDictionary2 dictionary = _dictionary[StringLookup.agku("𕦵\ud89f\udcdc\ud9f2\udf4c\ud994\udc0d\ud94c\ude68\ud8c8\udcc6\ud839\udc5c\ud8c9\udcdd\ud8f0\udfba\ud896\udcd8", 60921)] as PdfDictionary2;
			dictionary.Set(key, javaScriptAction.GetDictionary());
		}
		else
		{
			// Clearing nulls the field first and then removes the key from the container if there
			// is one.
			AssignScript(null, key);
			if (_dictionary[StringLookup.agku("𕦵\ud89f\udcdc\ud9f2\udf4c\ud994\udc0d\ud94c\ude68\ud8c8\udcc6\ud839\udc5c\ud8c9\udcdd\ud8f0\udfba\ud896\udcd8", 60921)] is PdfDictionary2)
			{
				(_dictionary[StringLookup.agku("𕦵\ud89f\udcdc\ud9f2\udf4c\ud994\udc0d\ud94c\ude68\ud8c8\udcc6\ud839\udc5c\ud8c9\udcdd\ud8f0\udfba\ud896\udcd8", 60921)] as PdfDictionary2).Remove(key);
				// The container itself is removed once its last key is gone, so no empty
				// dictionary is left in the catalog.
				if ((_dictionary[StringLookup.agku("𕦵\ud89f\udcdc\ud9f2\udf4c\ud994\udc0d\ud94c\ude68\ud8c8\udcc6\ud839\udc5c\ud8c9\udcdd\ud8f0\udfba\ud896\udcd8", 60921)] as PdfDictionary2).Count == 0)
				{
					_dictionary.Remove(StringLookup.agku("𕦵\ud89f\udcdc\ud9f2\udf4c\ud994\udc0d\ud94c\ude68\ud8c8\udcc6\ud839\udc5c\ud8c9\udcdd\ud8f0\udfba\ud896\udcd8", 60921));
				}
			}
		}
	}

	private void AssignScript(JavaScriptAction action, string key)
	{
		// Compares the key with five constants in turn; the first match sets that field, and a key
		// matching none changes no field.
		if (key == StringLookup.agku("", 61726))
		{
			_willCloseScript = action;
		}
		else if (key == StringLookup.agku("", 61924))
		{
			_willSaveScript = action;
		}
		else if (key == StringLookup.agku("", 62393))
		{
			_didSaveScript = action;
		}
		else if (key == StringLookup.agku("", 61542))
		{
			_willPrintScript = action;
		}
		else if (key == StringLookup.agku("Ⓜⓞ⑦", 61338))
		{
			_didPrintScript = action;
		}
	}

	internal PdfStream FindEmbeddedStream(out PdfArray array)
	{
		array = null;
		// Reading Destinations loads the form and, if there is none, adds an empty form dictionary
		// to the catalog; that is why _acroForm can be used directly below.
		bool hasDestinations = Destinations != null;
		if (hasDestinations)
		{
			PdfDictionary2 formDictionary = _acroForm.GetFormDictionary();
			PdfArray fields = formDictionary[StringLookup.agku("⓹⓲ⓐ", 58246)] as PdfArray;
			if (fields != null)
			{
				// Scans the form's field array in order and returns the stream of the first field
				// that passes every check, or null when none does.
				for (int i = 0; i < fields.Count; i++)
				{
					PdfDictionary2 field = fields[i] as PdfDictionary2;
					if (field != null && field[StringLookup.agku("⓲ⓑ", 58521)] != null && field[StringLookup.agku("⓲ⓑ", 58521)].ToString() == StringLookup.agku("𕦍\ud89f\udc38\uda62\udd70\uda79\udcd8\ud8da\udc32\ud8c8\udcdf\ud839\udc5c\ud8dd\udc08", 61193) && field[StringLookup.agku("Ⓢⓕ", 58072)] != null)
					{
						if (field[StringLookup.agku("ⓕⓐ", 57373)] != null)
						{
							// The out array is set before the stream is checked, so it can keep a
							// value from a field whose file specification had no stream, even when
							// the method ends by returning null.
							array = (field[StringLookup.agku("ⓕⓐ", 57373)] as PdfArray);
						}
						PdfDictionary2 fileSpec = field[StringLookup.agku("Ⓢⓕ", 58072)] as PdfDictionary2;
						if (fileSpec != null && fileSpec[StringLookup.agku("ⓢⓕ", 62016)] != null && fileSpec[StringLookup.agku("ⓢⓕ", 62016)] is PdfStream)
						{
							return fileSpec[StringLookup.agku("ⓢⓕ", 62016)] as PdfStream;
						}
					}
				}
			}
		}
		return null;
	}
}
