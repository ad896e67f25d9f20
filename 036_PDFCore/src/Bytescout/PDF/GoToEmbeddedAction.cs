/*
 * Wraps a PDF action dictionary of subtype GoToE and can copy it into a new dictionary for another
 * document owner.
 */
namespace Bytescout.PDF
{
    internal class GoToEmbeddedAction : Action
    {
        /// <summary>Gets type of the action</summary>
        public override ActionType Type
        {
            get
            {
                return ActionType.GoToEmbedded;
            }
        }

        private readonly PDFDictionary _dictionary = null;

        internal GoToEmbeddedAction(PDFDictionary dict, IDocumentEssential owner)
            : base(owner)
        {
            _dictionary = dict;
        }

        internal override Action Clone(IDocumentEssential owner)
        {
            PDFDictionary dict = new PDFDictionary();

            // Add Type and S
            dict.AddItem("Type", new PDFName("Action"));
            dict.AddItem("S", new PDFName("GoToE"));
            // F is added without calling Clone, unlike D, NewWindow and T below, and only when it
            // is a dictionary.
            PDFDictionary fileSpecifier = _dictionary["F"] as PDFDictionary;
            if (fileSpecifier != null)
            {
                dict.AddItem("F", fileSpecifier);
            }

            string[] names = {"D", "NewWindow", "T"};

            foreach (string name in names)
            {
                IPDFObject o = _dictionary[name];

                if (o != null)
                {
                    dict.AddItem(name, o.Clone());
                }
            }

            GoToEmbeddedAction newAction = new GoToEmbeddedAction(dict, owner);

            // Chained actions are carried over only when the source dictionary has a Next entry;
            // the items are then taken from this action's Next collection.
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

        /// <summary>
        /// The wrapped dictionary itself is returned, so edits to it change the action in place.
        /// </summary>
        internal override PDFDictionary GetDictionary()
        {
            return _dictionary;
        }
    }
}
