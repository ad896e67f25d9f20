using System.Web;

namespace Bytescout.BarCode
{
    /// <summary>
    /// The BarcodeHandler class is the preferred method to implement a barcode web service. 
    /// It inherits from System.Web.IHttpHandler. You can easily add barcode generation functionality to any ASP.NET application.
    /// BarcodeHandler is a special HTTP code assembly responsible for generating barcode images on the fly. 
    /// </summary>
    public class BarcodeHandler : IHttpHandler
    {
        #region IHttpHandler Members

        /// <summary> 
        /// Processing web request. This method should not be called directly. 
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            BarcodeResponseWriter rp = new BarcodeResponseWriter();
            rp.WriteBarcode(context.Request, context.Response);
        }

        /// <summary>
        /// Indicates whether instance can be reused
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }
        #endregion
    }
}
