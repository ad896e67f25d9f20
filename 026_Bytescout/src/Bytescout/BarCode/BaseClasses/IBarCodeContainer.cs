/*
 * Requires implementers to expose read-write horizontal and vertical barcode alignment settings.
 */
using System.Drawing.Design;

namespace Bytescout.BarCode
{
    public interface IBarCodeContainer
    {
        BarcodeHorizontalAlignment HorizontalAlignment { get; set; }

        BarcodeVerticalAlignment VerticalAlignment { get; set; }
    }
}
