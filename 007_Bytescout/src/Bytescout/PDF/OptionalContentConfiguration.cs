using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Data structure for configuring the visibility of optional content groups.
    /// </summary>
    /// <example>
    /// <code title="Example">
    /// OptionalContentConfiguration configuration = document.OptionalContents.Configuration;
    /// 
    /// configuration.Name  = "Browser configuration";
    /// configuration.BaseState = OptionalContentState.OFF;
    /// configuration.Order.Add(new OptionalContentGroupLayer(document.OptionalContents.Layers[0]));
    /// configuration.ON.Add(document.OptionalContents.Layers[1]);
    /// </code>
    /// </example>
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class OptionalContentConfiguration
	{
        private readonly PdfDictionary2 dictionary;

        private LayerCollection onLayers;

        private LayerCollection offLayers;

        private OptionalContentGroup order;

        /// <summary>
        /// The name of this configuration.
        /// The name is used only for displaying in a user interface. Default value is empty string.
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
                    dictionary.Remove("Name");
                    return;
                }

                dictionary.Set("Name", new PdfString(value, false));
            }
        }

        /// <summary>
        /// Gets or sets the application or plug-in that created the configuration. Default value is empty string
        /// </summary>
        public string Creator
        {
            get
            {
                PdfString creator = dictionary["Creator"] as PdfString;
                if (creator == null)
                {
                    return "";
                }

                return creator.GetText();
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    dictionary.Remove("Creator");
                    return;
                }

                dictionary.Set("Creator", new PdfString(value, false));
            }
        }

        /// <summary>
        /// Gets or sets the default state of the optional content groups.
        /// </summary>
        public OptionalContentState BaseState
        {
            get
            {
                return PdfEnumMapper.PdfNameToOptionalContentState(dictionary["BaseState"] as PdfName2);
            }

            set
            {
                dictionary.Set("BaseState", PdfEnumMapper.OptionalContentStateToPdfName(value));
            }
        }

        /// <summary>
        /// List of optional content groups that should be set to the ON state.
        /// </summary>
        public LayerCollection ON
        {
            get
            {
                if (onLayers == null)
                {
                    LoadOn();
                }

                return onLayers;
            }
        }

        /// <summary>
        /// List of optional content groups that should be set to the OFF state.
        /// </summary>
        public LayerCollection OFF
        {
            get
            {
                if (offLayers == null)
                {
                    LoadOff();
                }

                return offLayers;
            }
        }

        /// <summary>
        /// List of optional content groups that determine the top-level
        /// order of optional content groups for the purpose of display and user interface.
        /// </summary>
        public OptionalContentGroup Order
        {
            get
            {
                if (order == null)
                {
                    LoadOrder();
                }

                return order;
            }
        }

        internal OptionalContentConfiguration()
        {
        }

        internal OptionalContentConfiguration(PdfDictionary2 dictionary)
        {
            this.dictionary = dictionary;
        }

        internal PdfDictionary2 GetDictionary()
        {
            return dictionary;
        }

        private void LoadOn()
        {
            PdfArray array = dictionary["ON"] as PdfArray;
            if (array == null)
            {
                array = new PdfArray();
                dictionary.Set("ON", array);
            }

            onLayers = new LayerCollection(array);
        }

        private void LoadOff()
        {
            PdfArray array = dictionary["OFF"] as PdfArray;
            if (array == null)
            {
                array = new PdfArray();
                dictionary.Set("OFF", array);
            }

            offLayers = new LayerCollection(array);
        }

        private void LoadOrder()
        {
            PdfArray array = dictionary["Order"] as PdfArray;
            if (array == null)
            {
                array = new PdfArray();
                dictionary.Set("Order", array);
            }

            order = new OptionalContentGroup(array);
        }
    }
}
