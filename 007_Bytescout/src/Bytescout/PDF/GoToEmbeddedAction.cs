/*
 * Represents the action that Action.Create maps to ActionType.GoToEmbedded, keeping the given
 * dictionary as its backing store. CloneFor builds a new dictionary with two fixed name entries
 * and carries over the target entry only if it is a dictionary. It also copies up to three
 * optional entries through Clone(). It then re-adds each chained action through the copy's Next,
 * which clones them for the new document.
 */
using System;

namespace Bytescout.PDF
{
    /// <summary>
    /// This class represents the GoToEmbedded action.
    /// </summary>
    ///
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class GoToEmbeddedAction : Bytescout.PDF.Action
    {
        private readonly PdfDictionary2 dictionary;

        /// <summary>
        /// Gets an action type.
        /// </summary>
        ///
        public override ActionType Type
        {
            get
            {
                return ActionType.GoToEmbedded;
            }
        }

        internal GoToEmbeddedAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document) => this.dictionary = dictionary;

        internal override Bytescout.PDF.Action CloneFor(IDocumentAccessor document)
        {
            PdfDictionary2 copyDictionary;
            copyDictionary = new PdfDictionary2();
            copyDictionary.Set(StringLookup.Get(@"", 58823), new PdfName2(StringLookup.Get(@"", 60569)));
            copyDictionary.Set(StringLookup.Get(@"", 61528), new PdfName2(StringLookup.Get(@"", 60355)));

            PdfDictionary2 target;
            // A target entry that is present but is not a dictionary yields null from the as-cast,
            // so it is left out of the copy.
            target = (this.dictionary[StringLookup.Get(@"", 59662)] as PdfDictionary2);
            if (target != null)
            {
                // The target object is set as is, while the optional entries below go through
                // Clone().
                copyDictionary.Set(StringLookup.Get(@"", 59662), target);
            }

            // Only these three optional entries carry over; any that are absent are skipped.
            string[] keys;
            keys = new string[] {
                StringLookup.Get(@"", 61336),
                StringLookup.Get(@"", 61862),
                StringLookup.Get(@"", 58058)
            };

            int keyIndex;
            for (keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                string name;
                name = keys[keyIndex];
                IChainNode value;
                value = this.dictionary[name];
                if (value != null)
                {
                    copyDictionary.Set(name, value.Clone());
                }
            }

            Bytescout.PDF.GoToEmbeddedAction copy;
            copy = new Bytescout.PDF.GoToEmbeddedAction(copyDictionary, document);

            IChainNode following;
            following = this.dictionary[StringLookup.Get(@"", 60663)];

            // Each copy.Next.Add call clones the follower for the copy's document, so followers of
            // followers are copied as well.
            if (following != null)
            {
                int index;
                for (index = 0; index < (this.Next.Count); index++)
                {
                    copy.Next.Add(this.Next[index]);
                }
            }

            return copy;
        }

        /// <summary>
        /// Returns the dictionary passed at construction, which Next and PropagateDocument in the
        /// base class read.
        /// </summary>
        internal override PdfDictionary2 GetDictionary()
        {
            return this.dictionary;
        }
    }
}
