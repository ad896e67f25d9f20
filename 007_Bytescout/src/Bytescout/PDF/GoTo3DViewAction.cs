/*
 * Represents the action that Action.Create maps to ActionType.GoTo3DView, wrapping the given
 * dictionary as its backing store. CloneFor builds a new dictionary holding two fixed name entries
 * and up to two copied optional entries. It then re-adds each chained action through the copy's
 * Next collection, which clones those actions in turn.
 */
using System;

namespace Bytescout.PDF
{
    /// <summary>
    /// This class represents the GoTo3DView action.
    /// </summary>
    ///
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class GoTo3DViewAction : Bytescout.PDF.Action
    {
        private PdfDictionary2 dictionary;

        /// <summary>
        /// Gets an action type.
        /// </summary>
        ///
        public override ActionType Type
        {
            get
            {
                return ActionType.GoTo3DView;
            }
        }

        internal GoTo3DViewAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document) => this.dictionary = dictionary;

        internal override Bytescout.PDF.Action CloneFor(IDocumentAccessor document)
        {
            PdfDictionary2 copyDictionary;
            copyDictionary = new PdfDictionary2();
            copyDictionary.Set(StringLookup.Get(@"", 57545), new PdfName2(StringLookup.Get(@"", 60340)));
            copyDictionary.Set(StringLookup.Get(@"", 59294), new PdfName2(StringLookup.Get(@"", 62149)));

            // Only these two optional entries carry over; other entries of the source are dropped,
            // and absent ones are skipped rather than written as null.
            string[] keys;
            keys = new string[] {
                StringLookup.Get(@"", 57587),
                StringLookup.Get(@"", 60731)
            };

            int keyIndex;
            for (keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                string name;
                name = keys[keyIndex];
                IChainNode value;
                value = dictionary[name];
                if (value != null)
                {
                    // Each carried value goes through Clone(), and the copy is stored under the
                    // same key.
                    copyDictionary.Set(name, value.Clone());
                }
            }

            Bytescout.PDF.GoTo3DViewAction copy;
            copy = new Bytescout.PDF.GoTo3DViewAction(copyDictionary, document);

            IChainNode following;
            following = dictionary[StringLookup.Get(@"", 62421)];

            // ActionCollection.Add calls CloneFor on each follower with the copy's document, so
            // the chain is copied recursively; for example, a source with two followers ends with
            // two newly built dictionaries in the copy's array.
            if (following != null)
            {
                int index;
                for (index = 0; index < this.Next.Count; index++)
                {
                    copy.Next.Add(this.Next[index]);
                }
            }

            return copy;
        }

        internal override PdfDictionary2 GetDictionary()
        {
            return this.dictionary;
        }
    }
}
