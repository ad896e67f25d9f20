using System;

namespace Bytescout.PDF
{
    /// <summary>
    /// This class represents the GoTo action.
    /// A GoTo action changes the current view to a specified destination,
    /// that is, a specified page withing the current PDF
    /// file, displayed with a specified placement and zoom factor.
    /// </summary>
    ///
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class GoToAction : Bytescout.PDF.Action
    {

        private Bytescout.PDF.Destination destination;

        private readonly PdfDictionary2 dictionary;

        /// <summary>
        /// Gets or sets a destination that are associated with this action.
        /// </summary>
        ///
        public Bytescout.PDF.Destination Destination
        {
            get
            {
                return this.destination;
            }

            set
            {
                this.SetDestination(value);
            }
        }

        /// <summary>
        /// Gets an action type.
        /// </summary>
        ///
        public override ActionType Type
        {
            get
            {
                return ActionType.GoTo;
            }
        }

        /// <summary>
        /// Initializes a new instance of the GotoAction class with the specified parameters.
        /// </summary>
        ///
        /// <param name="dest">
        /// Destination.
        /// </param>
        public GoToAction(Bytescout.PDF.Destination dest) : base(null)
        {
            if (dest == null)
            {
                throw new System.ArgumentNullException();
            }
            this.dictionary = new PdfDictionary2();
            this.dictionary.Set(StringLookup.Get(@"", 58294), new PdfName2(StringLookup.Get(@"", 61267)));

            this.dictionary.Set(StringLookup.Get(@"", 60490), new PdfName2(StringLookup.Get(@"", 61963)));

            this.Destination = dest;
        }

        internal GoToAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
        {
            this.dictionary = dictionary;
            this.LoadDestination();
        }

        internal override Bytescout.PDF.Action CloneFor(IDocumentAccessor document)
        {
            PdfDictionary2 copyDictionary;
            copyDictionary = new PdfDictionary2();
            copyDictionary.Set(StringLookup.Get(@"", 63597), new PdfName2(StringLookup.Get(@"", 59723)));

            copyDictionary.Set(StringLookup.Get(@"", 60748), new PdfName2(StringLookup.Get(@"", 58942)));

            Bytescout.PDF.GoToAction copy;
            copy = new Bytescout.PDF.GoToAction(copyDictionary, document);

            if (this.Destination != null)
            {
                copy.Destination = this.Destination;
            }

            IChainNode following;
            following = this.dictionary[StringLookup.Get(@"", 58377)];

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

        internal override PdfDictionary2 GetDictionary()
        {
            return this.dictionary;
        }

        private void SetDestination(Bytescout.PDF.Destination value)
        {
            if (value == null)
            {
                throw new System.NullReferenceException();
            }

            this.dictionary.Set(StringLookup.Get(@"", 60032), value.ToPdfObject());

            this.destination = value;
        }

        private void LoadDestination()
        {
            IChainNode source;
            source = this.dictionary[StringLookup.Get(@"", 59832)];

            if (source == null)
            {
                return;
            }

            this.destination = new Bytescout.PDF.Destination(source, this.Document);
        }
    }
}
