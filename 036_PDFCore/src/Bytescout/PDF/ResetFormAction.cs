/*
 * Models a PDF ResetForm action over an action dictionary. Include reads and writes the Flags
 * entry as a boolean, and Fields exposes the Fields entry through a FieldCollection created on
 * first use. Clone copies Flags and Fields into a new dictionary, and ApplyOwner passes a new
 * owner on to the cached field collection.
 */
namespace Bytescout.PDF
{
    internal class ResetFormAction : Action
    {
        /// <summary>
        /// Gets type of the action
        /// </summary>
        public override ActionType Type
        {
            get
            {
                return ActionType.ResetForm;
            }
        }

        /// <summary>
        /// Gets or sets whether the Flags entry is nonzero
        /// </summary>
        public bool Include
        {
            get
            {
                PDFNumber flags = _dictionary["Flags"] as PDFNumber;

                // A missing Flags entry and a value of 0 both read as false; any nonzero value,
                // such as 4, reads as true.
                if (flags == null || flags.GetValue() == 0)
                {
                    return false;
                }
                return true;
            }
            set
            {
                // The setter always writes exactly 1 or 0, so any other bits an existing Flags
                // value had are replaced.
                if (value)
                {
                    _dictionary.AddItem("Flags", new PDFNumber(1));
                }
                else
                {
                    _dictionary.AddItem("Flags", new PDFNumber(0));
                }
            }
        }

        /// <summary>
        /// Gets the collection of the fields
        /// </summary>
        public FieldCollection Fields
        {
            get
            {
                // Created once and cached; it is bound to the Fields key of this dictionary and to
                // the Owner current at first access.
                if (_fields == null)
                {
                    _fields = new FieldCollection(_dictionary["Fields"], Owner, _dictionary, "Fields");
                }
                return _fields;
            }
        }

        private readonly PDFDictionary _dictionary = null;
        private FieldCollection _fields = null;

        /// <summary>
        /// Starts with no owner; ApplyOwner supplies one later.
        /// </summary>
        public ResetFormAction()
            : base((IDocumentEssential)null)
        {
            _dictionary = new PDFDictionary();
            _dictionary.AddItem("Type", new PDFName("Action"));
            _dictionary.AddItem("S", new PDFName("ResetForm"));
        }

        internal ResetFormAction(PDFDictionary dict, IDocumentEssential owner)
            : base(owner)
        {
            _dictionary = dict;
        }

        internal override Action Clone(IDocumentEssential owner)
        {
            PDFDictionary dict = new PDFDictionary();

            // Add Type and S
            dict.AddItem("Type", new PDFName("Action"));
            dict.AddItem("S", new PDFName("ResetForm"));

            // Flags and Fields are cloned only when present, so a missing Flags still reads as
            // false on the copy.
            string[] names = {"Flags", "Fields"};

            foreach (string name in names)
            {
                IPDFObject o = _dictionary[name];

                if (o != null)
                {
                    dict.AddItem(name, o.Clone());
                }
            }

            ResetFormAction newAction = new ResetFormAction(dict, owner);

            IPDFObject next = _dictionary["Next"];
            if (next != null)
            {
                for (int i = 0; i < Next.Count; i++)
                {
                    newAction.Next.Add(Next[i]);
                }
            }

            return newAction;
        }

        internal override void ApplyOwner(IDocumentEssential owner)
        {
            base.ApplyOwner(owner);
            // The cached collection got the old Owner when it was built, so it must be updated
            // here; if it has not been built yet, it will read the new Owner on first access.
            if (_fields != null)
            {
                _fields.Owner = owner;
            }
        }

        internal override PDFDictionary GetDictionary()
        {
            return _dictionary;
        }
    }
}
