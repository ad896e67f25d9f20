using System;

namespace Bytescout.PDF
{
    /// <summary>
    /// This class represents the GoToRemote action.
    /// This action opens an another PDF document,
    /// positioning the view to a specified page.
    /// </summary>
    ///
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class GoToRemoteAction : Bytescout.PDF.Action
    {
        private readonly PdfDictionary2 dictionary;

        private PdfDictionary fileSpecification;

        /// <summary>
        /// Gets an action type.
        /// </summary>
        ///
        public override ActionType Type
        {
            get
            {
                return ActionType.GoToRemote;
            }
        }

        /// <summary>
        /// Gets a full path and file name to the PDF file to open.
        /// </summary>
        ///
        public string FilePath
        {
            get
            {
                if (fileSpecification == null)
                {
                    this.LoadFileSpecification();
                }

                if (fileSpecification == null)
                {
                    return "";
                }
                return fileSpecification.Title;
            }
        }

        /// <summary>
        /// Gets or sets a page index to be shown on PDF document.
        /// </summary>
        ///
        public int PageIndex
        {
            get
            {
                PdfArray destination;
                destination = (dictionary[StringLookup.Get(@"", 63473)] as PdfArray);

                if (destination != null)
                {
                    PdfNumber page;
                    page = (destination[0] as PdfNumber);
                    if (page != null)
                    {
                        return (int)page.GetValue();
                    }
                }
                return 0;
            }

            set
            {
                PdfArray destination;
                destination = new PdfArray();
                destination.Add(new PdfNumber(value));
                destination.Add(new PdfName2(StringLookup.Get(@"", 57690)));
                destination.Add(new PdfNull());
                destination.Add(new PdfNull());
                destination.Add(new PdfNull());

                this.dictionary.Set(StringLookup.Get(@"", 59664), destination);
            }
        }

        /// <summary>
        /// Gets or sets whether to open the remote PDF file in a new browser window.
        /// </summary>
        ///
        public bool NewWindow
        {
            get
            {
                PdfBoolean flag;
                flag = (dictionary[StringLookup.Get(@"", 58303)] as PdfBoolean);
                if (flag == null)
                {
                    return false;
                }
                return flag.GetValue();
            }

            set
            {
                this.dictionary.Set(StringLookup.Get(@"", 58915), new PdfBoolean(value));
            }
        }

        /// <summary>
        /// Initializes a new instance of the GoToRemoteAction class with the specified parameters.
        /// </summary>
        ///
        /// <param name="fileName">
        /// A remote PDF document file path to be opened.
        /// </param>
        /// <param name="pageIndex">
        /// A page index to be shown on PDF document.
        /// </param>
        /// <param name="newWindow">
        /// Specifies whether open a document in a new browser window or not.
        /// </param>
        public GoToRemoteAction(string fileName, int pageIndex, bool newWindow) : base(null)
        {
            this.dictionary = new PdfDictionary2();

            this.dictionary.Set(StringLookup.Get(@"", 59790), new PdfName2(StringLookup.Get(@"", 58872)));

            this.dictionary.Set(StringLookup.Get(@"", 58721), new PdfName2(StringLookup.Get(@"", 61952)));

            this.NewWindow = newWindow;
            this.fileSpecification = new NamedDictionary(fileName);
            this.dictionary.Set(StringLookup.Get(@"", 61841), this.fileSpecification.GetDictionary());

            this.PageIndex = pageIndex;
        }

        internal GoToRemoteAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document) => this.dictionary = dictionary;

        internal override Bytescout.PDF.Action CloneFor(IDocumentAccessor document)
        {
            PdfDictionary2 copyDictionary;
            copyDictionary = new PdfDictionary2();
            copyDictionary.Set(StringLookup.Get(@"", 61544), new PdfName2(StringLookup.Get(@"", 60652)));

            copyDictionary.Set(StringLookup.Get(@"", 57777), new PdfName2(StringLookup.Get(@"", 59519)));

            PdfDictionary2 file;
            file = (this.dictionary[StringLookup.Get(@"", 61097)] as PdfDictionary2);
            if (file != null)
            {
                copyDictionary.Set(StringLookup.Get(@"", 61097), file);
            }

            string[] keys;
            keys = new string[] {
                StringLookup.Get(@"", 60917),
                StringLookup.Get(@"", 60938)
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

            Bytescout.PDF.GoToRemoteAction copy;
            copy = new Bytescout.PDF.GoToRemoteAction(copyDictionary, document);

            IChainNode following;
            following = this.dictionary[StringLookup.Get(@"", 63497)];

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

        private void LoadFileSpecification()
        {
            PdfDictionary2 source;
            source = (this.dictionary[StringLookup.Get(@"", 61682)] as PdfDictionary2);

            if (source == null)
            {
                return;
            }

            this.fileSpecification = new PdfDictionary(source);
        }
    }
}
