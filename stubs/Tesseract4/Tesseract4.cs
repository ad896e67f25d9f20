// Stand-in for the .NET wrapper of the Tesseract 4 OCR engine that 009's ImageOCR_T4 calls
// (not served by a registry in the form the code uses). Own code over the C API of Debian's
// libtesseract.so.5 (apt: tesseract-ocr, tesseract-ocr-eng, tesseract-ocr-osd): only the members
// ImageOCR_T4 and OcrEngine call. A Pix here is the 24-bpp pixel data of a bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Tesseract4
{
    public enum EngineMode { TesseractOnly, LstmOnly, TesseractAndLstm, Default }

    public enum PageSegMode
    {
        OsdOnly = 0, AutoOsd = 1, AutoOnly = 2, Auto = 3, SingleColumn = 4, SingleBlockVertText = 5,
        SingleBlock = 6, SingleLine = 7, SingleWord = 8, CircleWord = 9, SingleChar = 10,
        SparseText = 11, SparseTextOsd = 12, RawLine = 13
    }

    public enum PageIteratorLevel { Block, Para, TextLine, Word, Symbol }

    public enum Orientation { PageUp, PageRight, PageDown, PageLeft }

    public class TesseractException : Exception
    {
        public TesseractException(string message) : base(message) { }
    }

    /// <summary>
    /// Box of a recognized item; X2 and Y2 hold its width and height.
    /// </summary>
    public struct Rect
    {
        public int X1, Y1, X2, Y2;
    }

    internal static class Native
    {
        private const string Lib = "libtesseract.so.5";

        [DllImport(Lib)] internal static extern IntPtr TessBaseAPICreate();
        [DllImport(Lib)] internal static extern void TessBaseAPIDelete(IntPtr api);
        [DllImport(Lib)] internal static extern void TessBaseAPIEnd(IntPtr api);
        [DllImport(Lib)] internal static extern int TessBaseAPIInit3(IntPtr api, string dataPath, string language);
        [DllImport(Lib)] internal static extern int TessBaseAPISetVariable(IntPtr api, string name, string value);
        [DllImport(Lib)] internal static extern void TessBaseAPISetImage(IntPtr api, byte[] data, int width, int height, int bytesPerPixel, int bytesPerLine);
        [DllImport(Lib)] internal static extern void TessBaseAPISetSourceResolution(IntPtr api, int ppi);
        [DllImport(Lib)] internal static extern void TessBaseAPISetPageSegMode(IntPtr api, int mode);
        [DllImport(Lib)] internal static extern int TessBaseAPIRecognize(IntPtr api, IntPtr monitor);
        [DllImport(Lib)] internal static extern void TessBaseAPIClear(IntPtr api);
        [DllImport(Lib)] internal static extern IntPtr TessBaseAPIGetIterator(IntPtr api);
        [DllImport(Lib)] internal static extern IntPtr TessBaseAPIAnalyseLayout(IntPtr api);
        [DllImport(Lib)] internal static extern IntPtr TessResultIteratorGetUTF8Text(IntPtr it, int level);
        [DllImport(Lib)] internal static extern float TessResultIteratorConfidence(IntPtr it, int level);
        [DllImport(Lib)] internal static extern int TessResultIteratorNext(IntPtr it, int level);
        [DllImport(Lib)] internal static extern void TessResultIteratorDelete(IntPtr it);
        [DllImport(Lib)] internal static extern IntPtr TessResultIteratorGetPageIterator(IntPtr it);
        [DllImport(Lib)] internal static extern int TessPageIteratorBoundingBox(IntPtr it, int level, out int left, out int top, out int right, out int bottom);
        [DllImport(Lib)] internal static extern void TessPageIteratorOrientation(IntPtr it, out int orientation, out int writingDirection, out int textlineOrder, out float deskewAngle);
        [DllImport(Lib)] internal static extern void TessPageIteratorDelete(IntPtr it);
        [DllImport(Lib)] internal static extern void TessDeleteText(IntPtr text);
    }

    public class TesseractEngine : IDisposable
    {
        internal IntPtr Handle;

        public TesseractEngine(string dataPath, string language, EngineMode mode)
        {
            Handle = Native.TessBaseAPICreate();
            if (Native.TessBaseAPIInit3(Handle, dataPath, language) != 0)
            {
                Dispose();
                throw new TesseractException("Failed to initialise the OCR engine with language '" + language + "' from '" + dataPath + "'.");
            }
        }

        public bool SetVariable(string name, string value)
        {
            return Native.TessBaseAPISetVariable(Handle, name, value) != 0;
        }

        public Page Process(Pix image, PageSegMode mode)
        {
            Native.TessBaseAPISetImage(Handle, image.Data, image.Width, image.Height, 3, image.Width * 3);
            Native.TessBaseAPISetSourceResolution(Handle, image.Resolution);
            Native.TessBaseAPISetPageSegMode(Handle, (int)mode);
            return new Page(this);
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                Native.TessBaseAPIEnd(Handle);
                Native.TessBaseAPIDelete(Handle);
                Handle = IntPtr.Zero;
            }
        }
    }

    public class Page : IDisposable
    {
        private readonly TesseractEngine engine;
        private bool recognized;

        internal Page(TesseractEngine engine)
        {
            this.engine = engine;
        }

        public ResultIterator GetIterator()
        {
            if (!recognized)
            {
                if (Native.TessBaseAPIRecognize(engine.Handle, IntPtr.Zero) != 0)
                    throw new TesseractException("Recognition failed.");
                recognized = true;
            }
            return new ResultIterator(Native.TessBaseAPIGetIterator(engine.Handle));
        }

        public PageLayout AnalyzeLayout()
        {
            return new PageLayout(Native.TessBaseAPIAnalyseLayout(engine.Handle));
        }

        public void Dispose()
        {
            Native.TessBaseAPIClear(engine.Handle);
        }
    }

    public class PageLayout
    {
        private readonly IntPtr iterator;

        internal PageLayout(IntPtr iterator)
        {
            this.iterator = iterator;
        }

        public PageAnalyzeStatistics GetSafeProperties()
        {
            if (iterator == IntPtr.Zero)
                throw new TesseractException("No text found to analyse the page layout.");
            int orientation, direction, order;
            float deskew;
            Native.TessPageIteratorOrientation(iterator, out orientation, out direction, out order, out deskew);
            Native.TessPageIteratorDelete(iterator);
            return new PageAnalyzeStatistics { Orientation = (Orientation)orientation, DeskewAngle = deskew };
        }
    }

    public class PageAnalyzeStatistics
    {
        public Orientation Orientation;
        public float DeskewAngle;
    }

    public class ResultIterator : IDisposable
    {
        private IntPtr handle;

        internal ResultIterator(IntPtr handle)
        {
            this.handle = handle;
        }

        public string GetText(PageIteratorLevel level)
        {
            if (handle == IntPtr.Zero)
                return null;
            IntPtr text = Native.TessResultIteratorGetUTF8Text(handle, (int)level);
            if (text == IntPtr.Zero)
                return null;
            int length = 0;
            while (Marshal.ReadByte(text, length) != 0)
                length++;
            byte[] bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            Native.TessDeleteText(text);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        public float GetConfidence(PageIteratorLevel level)
        {
            return handle == IntPtr.Zero ? 0f : Native.TessResultIteratorConfidence(handle, (int)level);
        }

        public bool TryGetBoundingBox(PageIteratorLevel level, out Rect rect)
        {
            rect = new Rect();
            int left, top, right, bottom;
            if (handle == IntPtr.Zero || Native.TessPageIteratorBoundingBox(Native.TessResultIteratorGetPageIterator(handle), (int)level, out left, out top, out right, out bottom) == 0)
                return false;
            rect = new Rect { X1 = left, Y1 = top, X2 = right - left, Y2 = bottom - top };
            return true;
        }

        public bool Next(PageIteratorLevel level)
        {
            return handle != IntPtr.Zero && Native.TessResultIteratorNext(handle, (int)level) != 0;
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                Native.TessResultIteratorDelete(handle);
                handle = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// Image data handed to the engine: 24-bpp RGB rows without padding.
    /// </summary>
    public class Pix : IDisposable
    {
        internal byte[] Data;
        internal int Width;
        internal int Height;
        internal int Resolution;

        internal Pix(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
            Resolution = Math.Max(70, (int)bitmap.HorizontalResolution);
            Data = new byte[Width * Height * 3];
            using (Bitmap rgb = bitmap.Clone(new Rectangle(0, 0, Width, Height), PixelFormat.Format24bppRgb))
            {
                BitmapData bits = rgb.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                byte[] row = new byte[bits.Stride];
                for (int y = 0; y < Height; y++)
                {
                    Marshal.Copy(bits.Scan0 + y * bits.Stride, row, 0, bits.Stride);
                    for (int x = 0; x < Width; x++)
                    {
                        // GDI+ keeps blue first; the engine reads red first.
                        Data[(y * Width + x) * 3] = row[x * 3 + 2];
                        Data[(y * Width + x) * 3 + 1] = row[x * 3 + 1];
                        Data[(y * Width + x) * 3 + 2] = row[x * 3];
                    }
                }
                rgb.UnlockBits(bits);
            }
        }

        public static Pix LoadFromFile(string fileName)
        {
            using (Bitmap bitmap = new Bitmap(fileName))
                return new Pix(bitmap);
        }

        public void Dispose()
        {
            Data = null;
        }
    }

    public static class PixConverter
    {
        public static Pix ToPix(Bitmap bitmap)
        {
            return new Pix(bitmap);
        }
    }
}

namespace InteropDotNet
{
    /// <summary>
    /// Native library search path of the wrapper; the system library is used, so it is kept only.
    /// </summary>
    public class LibraryLoader
    {
        public static readonly LibraryLoader Instance = new LibraryLoader();

        public string CustomSearchPath { get; set; }
    }
}
