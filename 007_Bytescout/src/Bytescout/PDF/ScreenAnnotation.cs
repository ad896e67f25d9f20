/*
 * Implements a screen annotation whose event actions are read lazily from its PDF dictionary and
 * cached in private fields. Every getter except OnMouseEnter calls LoadAdditionalAction, which
 * reads a container dictionary and passes the built action to StoreAction to fill the matching
 * field. Every setter except OnMouseEnter calls SetAdditionalAction, which clones the action for
 * this document, caches the clone and writes its dictionary back. OnMouseEnter keeps its own entry
 * directly on the annotation dictionary, and no appearance is generated for this type.
 */
using System;

namespace Bytescout.PDF
{
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
  public class ScreenAnnotation : Annotation
  {

    public override AnnotationType Type { get { return AnnotationType.Screen; } }

    internal Action OnMouseEnter
    {
      // Loaded on first read from an entry on the annotation dictionary itself; if that entry is
      // missing or is not a dictionary, the field stays null and every later read looks again.
      get
      {
        if (onMouseEnterAction == null)
        {
          PdfDictionary2 actionDictionary = dictionary[StringLookup.Get("EnterPage", 59734)] as PdfDictionary2;
          if (actionDictionary != null)
          {
            onMouseEnterAction = Action.Create(actionDictionary, pageTree);
          }
        }
        return onMouseEnterAction;
      }
      // Assigning null drops both the cache and the entry; otherwise the action is cloned for this
      // document, and the clone's dictionary is the one stored.
      set
      {
        if (value == null)
        {
          onMouseEnterAction = null;
          dictionary.Remove(StringLookup.Get("", 63443));
        }
        else
        {
          onMouseEnterAction = value.CloneFor(pageTree);
          dictionary.Set(StringLookup.Get("", 63443), onMouseEnterAction.GetDictionary());
        }
      }
    }

    /// <summary>
    /// Cached action; null means either not loaded yet or not present.
    /// </summary>
    private Action onMouseEnterAction;

    /// <summary>
    /// Like the remaining event properties, it is read from the container dictionary on first
    /// access and written through SetAdditionalAction, and StoreAction fills the cache by matching
    /// the key.
    /// </summary>
    internal Action OnMouseExit
    {
      get
      {
        if (onMouseExitAction == null)
        {
          LoadAdditionalAction(StringLookup.Get("", 58187));
        }
        return onMouseExitAction;
      }
      set
      {
        SetAdditionalAction(value, StringLookup.Get("", 61992));
      }
    }

    private Action onMouseExitAction;

    internal Action OnMouseDown
    {
      get
      {
        if (onMouseDownAction == null)
        {
          LoadAdditionalAction(StringLookup.Get("", 62492));
        }
        return onMouseDownAction;
      }
      set
      {
        SetAdditionalAction(value, StringLookup.Get("", 61525));
      }
    }

    private Action onMouseDownAction;

    internal Action OnMouseUp
    {
      get
      {
        if (onMouseUpAction == null)
        {
          LoadAdditionalAction(StringLookup.Get("", 58012));
        }
        return onMouseUpAction;
      }
      set
      {
        SetAdditionalAction(value, StringLookup.Get("", 62298));
      }
    }

    private Action onMouseUpAction;

    internal Action OnReceiveFocus
    {
      get
      {
        if (onReceiveFocusAction == null)
        {
          LoadAdditionalAction(StringLookup.Get("", 63008));
        }
        return onReceiveFocusAction;
      }
      set
      {
        SetAdditionalAction(value, StringLookup.Get("", 58026));
      }
    }

    private Action onReceiveFocusAction;

    internal Action OnLoseFocus
    {
      get
      {
        if (onLoseFocusAction == null)
        {
          LoadAdditionalAction(StringLookup.Get("", 61697));
        }
        return onLoseFocusAction;
      }
      set
      {
        SetAdditionalAction(value, StringLookup.Get("", 59673));
      }
    }

    private Action onLoseFocusAction;

    internal Action OnPageOpen
    {
      get
      {
        if (onPageOpenAction == null)
        {
          LoadAdditionalAction(StringLookup.Get("", 59275));
        }
        return onPageOpenAction;
      }
      set
      {
        SetAdditionalAction(value, StringLookup.Get("", 63690));
      }
    }

    private Action onPageOpenAction;

    internal Action OnPageClose
    {
      get
      {
        if (onPageCloseAction == null)
        {
          LoadAdditionalAction(StringLookup.Get("", 57884));
        }
        return onPageCloseAction;
      }
      set
      {
        SetAdditionalAction(value, StringLookup.Get("", 59497));
      }
    }

    private Action onPageCloseAction;

    internal Action OnPageVisible
    {
      get
      {
        if (onPageVisibleAction == null)
        {
          LoadAdditionalAction(StringLookup.Get("", 61274));
        }
        return onPageVisibleAction;
      }
      set
      {
        SetAdditionalAction(value, StringLookup.Get("", 59878));
      }
    }

    private Action onPageVisibleAction;

    internal ScreenAnnotation(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document) { }

    /// <summary>
    /// An annotation not yet linked to a page is adopted as it is. Otherwise the dictionary is
    /// deep-cloned, and one entry and the metadata dictionary are then replaced in the copy by a
    /// separate Clone and by AnnotationMetadata.CloneKeys.
    /// </summary>
    internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
    {
      if (linkedPage == null)
      {
        SetDocument(document);
        SetPage(page, true);
        return this;
      }
      PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
      IChainNode entry = dictionary[StringLookup.Get("", 61978)];
      if (entry != null)
        copy.Set(StringLookup.Get("", 61978), entry.Clone());
      PdfDictionary2 metadata = dictionary[StringLookup.Get("", 61800)] as PdfDictionary2;
      if (metadata != null)
        copy.Set(StringLookup.Get("", 61800), AnnotationMetadata.CloneKeys(metadata));
      ScreenAnnotation annotation = new ScreenAnnotation(copy, document);
      annotation.SetPage(linkedPage, false);
      annotation.SetPage(page, true);
      // Each getter call here loads the action from the source dictionary if needed, and each
      // setter on the copy clones it again through CloneFor and writes it into the copy's
      // dictionary.
      annotation.OnMouseEnter = OnMouseEnter;
      annotation.OnMouseUp = OnMouseUp;
      annotation.OnMouseExit = OnMouseExit;
      annotation.OnMouseDown = OnMouseDown;
      annotation.OnReceiveFocus = OnReceiveFocus;
      annotation.OnPageOpen = OnPageOpen;
      annotation.OnPageVisible = OnPageVisible;
      annotation.OnLoseFocus = OnLoseFocus;
      annotation.OnPageClose = OnPageClose;
      return annotation;
    }

    /// <summary>
    /// Only actions already cached are rebound. Actions not yet read are built later by their
    /// getters, which pass the current pageTree to Action.Create.
    /// </summary>
    internal override void SetDocument(IDocumentAccessor document)
    {
      pageTree = document;
      if (onMouseEnterAction != null)
      {
        onMouseEnterAction.PropagateDocument(document);
      }
      if (onMouseExitAction != null)
      {
        onMouseExitAction.PropagateDocument(document);
      }
      if (onMouseDownAction != null)
      {
        onMouseDownAction.PropagateDocument(document);
      }
      if (onMouseUpAction != null)
      {
        onMouseUpAction.PropagateDocument(document);
      }
      if (onReceiveFocusAction != null)
      {
        onReceiveFocusAction.PropagateDocument(document);
      }
      if (onLoseFocusAction != null)
      {
        onLoseFocusAction.PropagateDocument(document);
      }
      if (onPageOpenAction != null)
      {
        onPageOpenAction.PropagateDocument(document);
      }
      if (onPageCloseAction != null)
      {
        onPageCloseAction.PropagateDocument(document);
      }
      if (onPageVisibleAction != null)
        onPageVisibleAction.PropagateDocument(document);
    }

    /// <summary>
    /// Generates no appearance, so whatever appearance the loaded dictionary carries stays in
    /// place.
    /// </summary>
    internal override void RefreshAppearance() { }

    /// <summary>
    /// A missing container, or a key that is absent or not a dictionary, leaves the cache
    /// untouched, so the getter returns null.
    /// </summary>
    private void LoadAdditionalAction(string key)
    {
      PdfDictionary2 actions = dictionary[StringLookup.Get("", 58592)] as PdfDictionary2;
      if (actions != null)
      {
        PdfDictionary2 actionDictionary = actions[key] as PdfDictionary2;
        if (actionDictionary != null)
        {
          StoreAction(Action.Create(actionDictionary, pageTree), key);
        }
      }
    }

    private void SetAdditionalAction(Action action, string key)
    {
      // Clearing removes the key from the container and removes the container once it is empty.
      if (action == null)
      {
        StoreAction(null, key);
        PdfDictionary2 actions = dictionary[StringLookup.Get("", 57642)] as PdfDictionary2;
        if (actions != null)
        {
          actions.Remove(key);
          if (actions.Count == 0)
            dictionary.Remove(StringLookup.Get("", 57642));
        }
      }
      else
      {
        // The clone is both cached and written, so the field and the container entry refer to the
        // same action.
        Action copy = action.CloneFor(pageTree);
        StoreAction(copy, key);
        // The container is created on first use.
        if (!((dictionary[StringLookup.Get("", 57642)] as PdfDictionary2) != null))
        {
          dictionary.Set(StringLookup.Get("", 57642), new PdfDictionary2());
        }
        ((dictionary[StringLookup.Get("", 57642)] as PdfDictionary2)).Set(key, copy.GetDictionary());
      }
    }

    private void StoreAction(Action action, string key)
    {
      // Dispatches on NameHasher.Hash of the key and then checks with a full string comparison, so
      // a hash match alone never assigns a field, and a key that matches no case is ignored.
      // OnMouseEnter has no case here because its property stores its action itself.
      switch (NameHasher.Hash(key))
      {
        case 570421568:
          if (key == StringLookup.Get("", 62238))
          {
            onLoseFocusAction = action;
          }
          break;
        case 671087282:
          if (key == StringLookup.Get("", 57676))
          {
            onPageVisibleAction = action;
          }
          break;
        case 771752996:
          if (key == StringLookup.Get("", 59496))
          {
            onPageOpenAction = action;
          }
          break;
        case 989862043:
          if (key == StringLookup.Get("", 61576))
          {
            onPageCloseAction = action;
          }
          break;
        case 3222007936:
          if (key == StringLookup.Get("", 60458))
          {
            onMouseExitAction = action;
          }
          break;
        case 3238785555:
          if (key == StringLookup.Get("", 61088))
          {
            onMouseUpAction = action;
          }
          break;
        case 3490449840:
          if (key == StringLookup.Get("", 60085))
          {
            onReceiveFocusAction = action;
          }
          break;
        case 3708558887:
          if (key == StringLookup.Get("", 60223))
          {
            onMouseDownAction = action;
          }
          break;
      }
    }
  }
}
