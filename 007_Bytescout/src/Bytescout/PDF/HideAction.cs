using System;
using System.Linq;

namespace Bytescout.PDF
{
    /// <summary>
    /// This class represents the Hide action that
    /// shows or hides a set of fields with a specified name.
    /// </summary>
    ///
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class HideAction : Bytescout.PDF.Action
    {
        private readonly PdfDictionary2 dictionary;

        private Bytescout.PDF.FieldCollection fields;

        /// <summary>
        /// Gets an action type.
        /// </summary>
        ///
        public override ActionType Type
        {
            get
            {
                return ActionType.Hide;
            }
        }

        /// <summary>
        /// Gets a value that determines whether to hide or to show
        /// fields in the Fields collection.
        /// </summary>
        ///
        public bool Hide
        {
            get
            {
                PdfBoolean flag;
                flag = (dictionary[StringLookup.Get(@"", 59769)] as PdfBoolean);
                if (flag == null)
                {
                    return true;
                }
                return flag.GetValue();
            }

            set
            {
                this.dictionary.Set(StringLookup.Get(@"", 57612), new PdfBoolean(value));
            }
        }

        /// <summary>
        /// Gets a collection of fields affected by this action.
        /// </summary>
        ///
        public Bytescout.PDF.FieldCollection Fields
        {
            get
            {
                if (fields == null)
                {
                    this.fields = new Bytescout.PDF.FieldCollection(this.dictionary[StringLookup.Get(@"", 61204)], this.Document, this.dictionary, StringLookup.Get(@"", 61204));
                }

                return this.fields;
            }
        }

        /// <summary>
        /// Initializes a new instance of the HideAction class with the specified parameters.
        /// </summary>
        ///
        /// <param name="hide">
        /// Determines whether to hide or to show annotation.
        /// </param>
        public HideAction(bool hide) : base(null)
        {
            this.dictionary = new PdfDictionary2();
            this.dictionary.Set(StringLookup.Get(@"", 58291), new PdfName2(StringLookup.Get(@"", 61667)));

            this.dictionary.Set(StringLookup.Get(@"", 62520), new PdfName2(StringLookup.Get(@"", 57720)));

            this.Hide = hide;
        }

        internal HideAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document) => this.dictionary = dictionary;

        internal override Bytescout.PDF.Action CloneFor(IDocumentAccessor document)
        {
            PdfDictionary2 copyDictionary;
            copyDictionary = new PdfDictionary2();
            copyDictionary.Set(StringLookup.Get(@"", 60776), new PdfName2(StringLookup.Get(@"", 58581)));

            copyDictionary.Set(StringLookup.Get(@"", 59677), new PdfName2(StringLookup.Get(@"", 59439)));

            IChainNode targets;
            targets = this.dictionary[StringLookup.Get(@"", 62263)];
            if (targets != null)
            {
                copyDictionary.Set(StringLookup.Get(@"", 62263), targets.Clone());
            }

            Bytescout.PDF.HideAction copy;
            copy = new Bytescout.PDF.HideAction(copyDictionary, document);
            copy.Hide = this.Hide;

            IChainNode following;
            following = this.dictionary[StringLookup.Get(@"", 62462)];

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

        internal override void PropagateDocument(IDocumentAccessor document)
        {
            base.PropagateDocument(document);
            if (fields != null)
            {
                this.fields.Document = document;
            }
        }

        internal override PdfDictionary2 GetDictionary()
        {
            return this.dictionary;
        }
    }
}
