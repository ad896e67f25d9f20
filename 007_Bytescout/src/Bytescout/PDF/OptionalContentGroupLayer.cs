using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Describes containing layer inside the <see cref="T:OptionalContentGroup"/>.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class OptionalContentGroupLayer : OptionalContentGroupItem
	{
        private readonly Layer layer;

        /// <summary>
        /// Gets containing layer.
        /// </summary>
        public Layer Layer
        {
            get
            {
                return layer;
            }
        }

        /// <summary>
        /// Gets type of this item.
        /// </summary>
        public override OptionalContentGroupItemType Type
        {
            get
            {
                return OptionalContentGroupItemType.Layer;
            }
        }

        /// <summary>
        /// Create an instance of <see cref="T:OptionalContentGroupLayer"/>.
        /// </summary>
        /// <param name="layer">Containing layer</param>
        public OptionalContentGroupLayer(Layer layer)
        {
            this.layer = layer;
        }

        internal override IChainNode GetPdfObject()
        {
            return layer.GetDictionary();
        }
    }
}
