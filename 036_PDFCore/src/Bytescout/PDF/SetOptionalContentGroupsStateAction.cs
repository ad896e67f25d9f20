/*
 * Wraps a PDF SetOCGState action dictionary, and Clone builds a new one holding Type, S and clones
 * of State and PreserveRB where present.
 */
namespace Bytescout.PDF
{
    internal class SetOptionalContentGroupsStateAction : Action
    {
        /// <summary>Gets type of the action</summary>
        public override ActionType Type
        {
            get
            {
                return ActionType.SetOCGState;
            }
        }

        private readonly PDFDictionary _dictionary = null;

        internal SetOptionalContentGroupsStateAction(PDFDictionary dict, IDocumentEssential owner)
            : base(owner)
        {
            _dictionary = dict;
        }

        internal override Action Clone(IDocumentEssential owner)
        {
            PDFDictionary dict = new PDFDictionary();

            // Add Type and S
            dict.AddItem("Type", new PDFName("Action"));
            dict.AddItem("S", new PDFName("SetOCGState"));

            // Only State and PreserveRB are copied; other entries in the source dictionary do not
            // reach the clone.
            string[] names = { "State", "PreserveRB" };

            foreach (string name in names)
            {
                IPDFObject o = _dictionary[name];

                if (o != null)
                {
                    dict.AddItem(name, o.Clone());
                }
            }

            SetOptionalContentGroupsStateAction newAction = new SetOptionalContentGroupsStateAction(dict, owner);

            // Next entries are copied only when the source dictionary contains Next; each one is
            // added to the new action's Next collection in order.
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
        /// Returns the live dictionary, which a collection adds to its parent array.
        /// </summary>
        internal override PDFDictionary GetDictionary()
        {
            return _dictionary;
        }
    }
}
