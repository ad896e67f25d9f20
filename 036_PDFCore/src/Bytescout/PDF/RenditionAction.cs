/*
 * Wraps a PDF Rendition action dictionary, and Clone builds a fresh dictionary with Type and S
 * plus clones of R, AN, OP and JS where they exist.
 */
namespace Bytescout.PDF
{
    internal class RenditionAction : Action
    {
        /// <summary>Gets type of the action</summary>
        public override ActionType Type
        {
            get
            {
                return ActionType.Rendition;
            }
        }

        private readonly PDFDictionary _dictionary = null;

        internal RenditionAction(PDFDictionary dict, IDocumentEssential owner)
            : base(owner)
        {
            _dictionary = dict;
        }

        internal override Action Clone(IDocumentEssential owner)
        {
            PDFDictionary dict = new PDFDictionary();

            // Add Type and S
            dict.AddItem("Type", new PDFName("Action"));
            dict.AddItem("S", new PDFName("Rendition"));

            // Only these keys are copied; any other entry in the source dictionary is dropped from
            // the copy.
            string[] names = {"R", "AN", "OP", "JS"};

            foreach (string name in names)
            {
                IPDFObject o = _dictionary[name];

                if (o != null)
                {
                    dict.AddItem(name, o.Clone());
                }
            }

            RenditionAction newAction = new RenditionAction(dict, owner);

            // Chained actions are copied only when the source has a Next entry; each item of this
            // action's Next is added to the copy's Next.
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
        /// The same dictionary object is returned, not a copy.
        /// </summary>
        internal override PDFDictionary GetDictionary()
        {
            return _dictionary;
        }
    }
}
