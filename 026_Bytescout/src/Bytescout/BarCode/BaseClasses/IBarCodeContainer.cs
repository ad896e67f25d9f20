using Bytescout.BarCode.BaseClasses;
using System.Drawing.Design;

namespace Bytescout.BarCode.BaseClasses
{
    /// <summary>
    /// Any barcode holder must let callers set both placement axes.
    /// </summary>
    public interface IBarCodeContainer
    {
        BarcodeHorizontalAlignment HorizontalAlignment { get; set; }

        BarcodeVerticalAlignment VerticalAlignment { get; set; }
    }
}
