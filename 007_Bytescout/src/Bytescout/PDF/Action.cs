/*
 * Abstract base for PDF actions, each backed by a PDF dictionary that a subclass returns from
 * GetDictionary. Create reads the type name from a parsed dictionary and maps it to one of
 * eighteen subclasses. Next wraps the chained-actions entry of that dictionary in an
 * ActionCollection, which edits the dictionary directly. PropagateDocument moves an action, and
 * every action chained after it, to another owner document.
 */
using System;

namespace Bytescout.PDF
{
    /// <summary>
    /// Base class for an action (see subclasses).
    /// </summary>
    ///
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public abstract class Action
    {
        /// <summary>
        /// Owner document; it may be null for an action built on its own, and it is replaced
        /// through the Document setter or PropagateDocument.
        /// </summary>
        private IDocumentAccessor document;

        /// <summary>
        /// Cache for Next; it stays null until first read, and once built it keeps the document
        /// that was current at that moment.
        /// </summary>
        private ActionCollection next;

        /// <summary>
        /// Gets an action type.
        /// </summary>
        ///
        public abstract Bytescout.PDF.ActionType Type
        {
            get;
        }

        /// <summary>
        /// Gets a collection of the following actions.
        /// </summary>
        ///
        public ActionCollection Next
        {
            get
            {
                if (this.next == null)
                {
                    // The raw entry may be null, a single dictionary or an array, and
                    // ActionCollection turns each dictionary into an Action; it also gets the
                    // owning dictionary and key, so its Add, Remove and Clear rewrite this
                    // action's dictionary.
                    this.next = new Bytescout.PDF.ActionCollection(this.GetDictionary()[StringLookup.Get(@"", 61959)], this.document, this.GetDictionary(), StringLookup.Get(@"", 61959));
                }
                return this.next;
            }
        }

        internal IDocumentAccessor Document
        {
            get
            {
                return this.document;
            }

            set
            {
                this.document = value;
            }
        }

        internal Action(IDocumentAccessor document) => this.document = document;

        /// <summary>
        /// Sets a document to which this action belongs.
        /// </summary>
        ///
        /// <param name="document">
        /// A document to which this action belongs.
        /// </param>
        internal virtual void PropagateDocument(IDocumentAccessor document)
        {
            this.document = document;
            // Next is read only when this entry is present, so an action without it never builds a
            // Next collection here.
            if (this.GetDictionary()[StringLookup.Get(@"", 63679)] != null)
            {
                Bytescout.PDF.ActionCollection following;
                following = this.Next;

                int index;
                // Recursion runs down the whole chain: each following action sets its own document
                // and then walks its own followers.
                for (index = 0; index < following.Count; index++)
                {
                    following[index].PropagateDocument(document);
                }
            }
        }

        /// <summary>
        /// Returns null for a null dictionary, when the type entry is missing or is not a name, or
        /// when the name matches none of the eighteen cases; names are compared with exact,
        /// case-sensitive string equality, and the first match wins.
        /// </summary>
        internal static Bytescout.PDF.Action Create(PdfDictionary2 dict, IDocumentAccessor owner)
        {
            if (dict == null)
            {
                return null;
            }

            PdfName2 actionType;
            actionType = (dict[StringLookup.Get(@"", 60223)] as PdfName2);
            if (actionType == null)
            {
                return null;
            }

            string actionName;
            actionName = actionType.GetValue();

            // Each branch passes the dictionary and owner unchanged to the subclass constructor.
            if (actionName == StringLookup.Get(@"", 58019))
                return new Bytescout.PDF.GoToAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 59470))
                return new Bytescout.PDF.GoToRemoteAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 58128))
                return new Bytescout.PDF.GoToEmbeddedAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 57386))
                return new Bytescout.PDF.LaunchAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 62435))
                return new Bytescout.PDF.ThreadAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 61707))
                return new Bytescout.PDF.URIAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 60993))
                return new Bytescout.PDF.SoundAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 57470))
                return new Bytescout.PDF.MovieAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 61428))
                return new Bytescout.PDF.HideAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 61683))
                return new Bytescout.PDF.NamedAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 58424))
                return new Bytescout.PDF.SubmitFormAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 61460))
                return new Bytescout.PDF.ResetFormAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 58296))
                return new Bytescout.PDF.ImportDataAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 61094))
                return new Bytescout.PDF.JavaScriptAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 62041))
                return new Bytescout.PDF.SetOptionalContentGroupsStateAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 58194))
                return new Bytescout.PDF.RenditionAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 57810))
                return new Bytescout.PDF.TransitionAction(dict, owner);
            if (actionName == StringLookup.Get(@"", 57511))
                return new Bytescout.PDF.GoTo3DViewAction(dict, owner);

            return null;
        }

        /// <summary>
        /// Implementations return a new action bound to the given document; ActionCollection.Add
        /// calls this on every added action, so the caller's instance is never stored in the
        /// collection.
        /// </summary>
        internal abstract Bytescout.PDF.Action CloneFor(IDocumentAccessor document);

        /// <summary>
        /// Dictionary that Next and PropagateDocument read and that ActionCollection.Add appends to
        /// its array.
        /// </summary>
        internal abstract PdfDictionary2 GetDictionary();
    }
}
