using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// PDF optional content (layers) class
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
    /// 	optionalContents.Configuration.ON.Add(layer);
    /// </code>
    /// </example>
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class OptionalContents
	{
        private readonly PdfDictionary2 dictionary;

        private LayerCollection layers;

        private OptionalContentConfiguration configuration;

        /// <summary>
        /// Gets the PDF Layers.
        /// </summary>
        public LayerCollection Layers
        {
            get
            {
                if (layers == null)
                {
                    LoadLayers();
                }

                return layers;
            }
        }

        /// <summary>
        /// Gets the configuration for this optional content.
        /// </summary>
        public OptionalContentConfiguration Configuration
        {
            get
            {
                if (configuration == null)
                {
                    LoadConfiguration();
                }

                return configuration;
            }
        }

        internal OptionalContents()
        {
            dictionary = new PdfDictionary2();
        }

        internal OptionalContents(PdfDictionary2 dictionary)
        {
            this.dictionary = dictionary;
        }

        internal PdfDictionary2 GetDictionary()
        {
            return dictionary;
        }

        private void LoadConfiguration()
        {
            PdfDictionary2 configurationDictionary = dictionary["D"] as PdfDictionary2;
            if (configurationDictionary == null)
            {
                configurationDictionary = new PdfDictionary2();
                dictionary.Set("D", configurationDictionary);
            }

            configuration = new OptionalContentConfiguration(configurationDictionary);
        }

        private void LoadLayers()
        {
            PdfArray array = dictionary["OCGs"] as PdfArray;
            if (array == null)
            {
                array = new PdfArray();
                dictionary.Set("OCGs", array);
            }

            layers = new LayerCollection(array);
        }
    }
}
