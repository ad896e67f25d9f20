using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Specifies a layer in the document's optional content (PDF layers)
    /// </summary>
    /// <example>
    /// <code title="Example">
    /// OptionalContents optionalContents = document.OptionalContents;
    /// 
    /// // Add layer
    /// Layer layer10 = new Layer("Layer 1");
    /// optionalContents.Layers.Add(layer10);
    /// 
    /// // Set the 'ON' property of all this defined layers to true
    /// foreach (Layer layer in optionalContents.Layers)
    ///		optionalContents.Configuration.ON.Add(layer);
    /// </code>
    /// </example>
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class Layer
	{
        private readonly PdfDictionary2 dictionary;

        /// <summary>
        /// Gets or sets the layer name string.
        /// Default value is empty string
        /// </summary>
        public string Name
        {
            get
            {
                PdfString name = dictionary["Name"] as PdfString;
                if (name == null)
                {
                    return "";
                }

                return name.GetText();
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    dictionary.Set("Name", new PdfString("", false));
                    return;
                }

                dictionary.Set("Name", new PdfString(value, false));
            }
        }

        /// <summary>
        /// Create new instance of Layer.
        /// </summary>
        /// <param name="name">Specifies the optional content group name string.</param>
        /// <exception cref="System.NullReferenceException">Name is null</exception>
        public Layer(string name)
        {
            if (name == null)
            {
                throw new System.NullReferenceException();
            }

            dictionary = new PdfDictionary2();
            dictionary.Set("Name", new PdfString(name, false));
            dictionary.Set("Type", new PdfName2("OCG"));
            dictionary.Tag = this;
        }

        private Layer(PdfDictionary2 dictionary)
        {
            this.dictionary = dictionary;
            this.dictionary.Tag = this;
        }

        internal static Layer FromDictionary(PdfDictionary2 dictionary)
        {
            if (dictionary.Tag is Layer)
            {
                return dictionary.Tag as Layer;
            }

            return new Layer(dictionary);
        }

        /// <summary>
        /// Return a string that represents the current layer
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return Name;
        }

        internal PdfDictionary2 GetDictionary()
        {
            return dictionary;
        }
    }
}
