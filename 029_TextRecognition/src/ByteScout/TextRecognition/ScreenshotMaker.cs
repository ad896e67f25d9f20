using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ByteScout.TextRecognition
{
    /// <summary>
    /// Class for making screenshots
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ScreenshotMaker
    {
        /// <summary>
        /// System.Drawing.Rectangle field of the screenshot area
        /// </summary>
        Rectangle screenshotArea = Rectangle.Empty;
        internal Rectangle ScreenshotArea
        {
            get
            {
                return screenshotArea;
            }
            set
            {
                screenshotArea = value;
            }
        }

        /// <summary>
        /// Sets the screenshot area. If the area is not set, full screen image is returned.
        /// </summary>
        /// <param name="left">Area's left (x) offset from left corner of the screen (top left)</param>
        /// <param name="top">Area's top (y) offset from left corner of the screen (top left)</param>
        /// <param name="width">Area's width</param>
        /// <param name="height">Area's height</param>
        public void SetScreenshotArea(int left, int top, int width, int height)
        {
            ScreenshotArea = new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Sets the screenshot area. If the area is not set, full screen image is returned.
        /// </summary>
        /// <param name="rectangle">Area's System.Drawing.Rectangle. Don't use it in VBScript</param>
        [ComVisible(false)]
        public void SetScreenshotArea(Rectangle rectangle)
        {
            ScreenshotArea = rectangle;
        }

        /// <summary>
        /// Makes a screenshot
        /// </summary>
        /// <returns>
        /// System.Drawing.Bitmap screenshot
        /// </returns>
        internal Bitmap CaptureScreenshot()
        {
            Bitmap bitmap;
            Rectangle area = ScreenshotArea.IsEmpty ? Screen.PrimaryScreen.Bounds : ScreenshotArea;
            bitmap = new Bitmap(area.Width, area.Height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.CopyFromScreen(area.Left, area.Top, 0, 0, bitmap.Size, CopyPixelOperation.SourceCopy);
            return bitmap;
        }
    }
}
