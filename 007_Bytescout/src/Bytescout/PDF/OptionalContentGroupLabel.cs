using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Contains a PDF-Text item inside <see cref="T:OptionalContentGroup"/>.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class OptionalContentGroupLabel : OptionalContentGroupItem
	{
        private readonly PdfString text;

        /// <summary>
        /// The text in readable format.
        /// </summary>
        public string Text
        {
            get
            {
                return text.GetText();
            }
        }

        /// <summary>
        /// Gets type of this item.
        /// </summary>
        public override OptionalContentGroupItemType Type
        {
            get
            {
                return OptionalContentGroupItemType.Label;
            }
        }

        /// <summary>
        /// Create an instance of <see cref="T:OptionalContentGroupLabel"/>.
        /// </summary>
        /// <param name="text">The displayed text.</param>
        public OptionalContentGroupLabel(string text)
        {
            this.text = new PdfString(text, false);
        }

        internal OptionalContentGroupLabel(PdfString text)
        {
            this.text = text;
        }

        internal override IChainNode GetPdfObject()
        {
            return text;
        }
    }
}
