using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Basic class for all items in optional content group.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class OptionalContentGroupItem
	{
        /// <summary>
        /// Gets type of this item.
        /// </summary>
        public abstract OptionalContentGroupItemType Type
        {
            get;
        }

        internal abstract IChainNode GetPdfObject();
    }
}
