using System;
using System.Text;

namespace Bytescout.PDF
{
    /// <summary>
    /// Represents the JavaScript action used for executing JavaScript scripts in PDF viewers.
    /// </summary>
    /// <example>
    /// <code>
    /// Document doc = new Document();
    /// <para>doc.Actions.OpenAction.Add(new JavaScriptAction("app.alert('DocOpen');"));</para>
    /// <para>
    ///  Page page1 = new Page();
    ///  doc.Pages.Add(page1);
    ///  using (Graphics graph1 = page1.Graphics)
    ///  {
    ///      using (Font font = new Font(StandardFonts.TimesRoman, 20))
    ///      {
    ///          graph1.DrawString("First page", font, Brushes.Black, 300, 200);
    ///      }
    ///  }
    ///  doc.Pages[0].Actions.PageClose.Add(new JavaScriptAction("app.alert('PageClose');"));
    ///  doc.Save(fileName);
    /// </para>
    /// </code>
    /// </example>
    internal class JavaScriptAction : Action
    {
        /// <summary>Gets type of the action</summary>
        public override ActionType Type
        {
            get
            {
                return ActionType.JavaScript;
            }
        }

        /// <summary>Gets or sets script to be executed</summary>
        public string Script
        {
            // JS may be a string or a stream. A missing entry or any other type reads as "".
            get
            {
                IPDFObject jsObj = _dictionary["JS"];
                if (jsObj is PDFString)
                {
                    return (jsObj as PDFString).GetValue();
                }
                // The stream is decoded before reading, and it is rewound so that earlier reads do
                // not shorten the result.
                if (jsObj is PDFDictionaryStream)
                {
                    (jsObj as PDFDictionaryStream).Decode();
                    System.IO.Stream stream = (jsObj as PDFDictionaryStream).GetStream();
                    stream.Position = 0;

                    byte[] bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, bytes.Length);

                    // A leading FE FF marks UTF-16 big-endian, and those two bytes are skipped.
                    // Anything else is read as UTF-8, so bytes 61 62 give "ab".
                    if (bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
                    {
                        return System.Text.Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
                    }
                    return Encoding.UTF8.GetString(bytes);
                }
                return "";
            }
            // A null value is stored as "". Setting always writes a string, replacing any stream
            // form.
            set
            {
                if (value == null)
                {
                    value = "";
                }
                _dictionary.AddItem("JS", new PDFString(value));
            }
        }

        private readonly PDFDictionary _dictionary = null;

        /// <summary>
        /// Creates new JavaScript action
        /// </summary>
        /// <param name="script">JavaScript to be executed</param>
        public JavaScriptAction(string script)
            : base((IDocumentEssential)null)
        {
            // This constructor has no owner. Type and S are written before Script so the new
            // dictionary always carries both.
            _dictionary = new PDFDictionary();
            _dictionary.AddItem("Type", new PDFName("Action"));
            _dictionary.AddItem("S", new PDFName("JavaScript"));
            Script = script;
        }

        internal JavaScriptAction(PDFDictionary dict, IDocumentEssential owner)
            : base(owner)
        {
            _dictionary = dict;
        }

        /// <summary>
        /// Only JS is deep-cloned into the copy. Next actions are re-added through the copy's Next
        /// collection.
        /// </summary>
        internal override Action Clone(IDocumentEssential owner)
        {
            PDFDictionary dict = new PDFDictionary();

            // Add Type and S
            dict.AddItem("Type", new PDFName("Action"));
            dict.AddItem("S", new PDFName("JavaScript"));

            IPDFObject jsObj = _dictionary["JS"];
            if (jsObj != null)
            {
                dict.AddItem("JS", jsObj.Clone());
            }

            JavaScriptAction newAction = new JavaScriptAction(dict, owner);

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

        internal override PDFDictionary GetDictionary()
        {
            return _dictionary;
        }
    }

}
