using System;
using System.Drawing;

namespace Bytescout.BarCodeReader
{
    [System.Diagnostics.DebuggerDisplay("{Page}, {Rect}, {Value}")]
    public class FoundBarcode
    {
        private Point[] contour;
        private Rectangle rect;
        private Point offset;
        private object tag;
        private string value;
        private int[] rawData;
        private SymbologyType type;
        private int page;
        private object metadata;

        internal Point[] Points
        {
            get { return contour; }
            set { contour = value; }
        }
        internal Rectangle Bounds
        {
            get { return rect; }
            set { rect = value; }
        }
        internal Point Offset
        {
            get { return offset; }
            set { offset = value; }
        }
        internal object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        internal int Index
        {
            get { return index; }
            set { index = value; }
        }
        internal int SubIndex
        {
            get { return subIndex; }
            set { subIndex = value; }
        }
        private int index = -1, subIndex = -1;

        private string file = String.Empty;
        private float confidence = 1.0f;

        public FoundBarcode() { }

        public FoundBarcode(FoundBarcode f)
        {
            Value = f.Value;
            RawData = f.RawData;
            Type = f.Type;

            Points = f.Points;
            Bounds = f.Bounds;
            Offset = f.Offset;
            File = f.File;
            Page = f.Page;
            Confidence = f.Confidence;
            Tag = f.Tag;
            Metadata = f.Metadata;
        }

#if READER_ENGINE
        internal FoundBarcode(ContourResult src)
        {
            Value = src.Text;
            RawData = src.RawData;
            Type = (SymbologyType)src.Kind;
            Points = src.Points;
            Bounds = src.Bounds;
            Confidence = src.Confidence;
            Tag = src.Tag;
        }
#endif

        /// <summary>
        /// Barcode value
        /// </summary>
        public string Value
        {
            get { return value; }
            internal set { this.value = value; }
        }

        /// <summary>
        /// Raw data
        /// </summary>
        public int[] RawData
        {
            get { return rawData; }
            internal set { rawData = value; }
        }

        /// <summary>
        /// Barcode symbology type
        /// </summary>
        public SymbologyType Type
        {
            get { return type; }
            internal set { type = value; }
        }
        
        /// <summary>
        /// Barcode bounding rectangle in source image
        /// </summary>
        public Rectangle Rect
        {
            get 
            { 
                Rectangle res = Bounds;
                res.X += Offset.X;
                res.Y += Offset.Y;
                return res;
            }
        }

        /// <summary>
        /// Page number
        /// </summary>
        public int Page
        {
            get { return page; }
            internal set { page = value; }
        }
        /// <summary>
        /// Name of the image file in which the barcode was found
        /// </summary>
        public string File
        {
            get { return file; }
            internal set { file = value; }
        }

        public float Confidence
        {
            get { return confidence; }
            internal set { confidence = value; }
        }

        public object Metadata
        {
            get { return metadata; }
            internal set { metadata = value; }
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", Value, Page, Rect);
        }
    }
}
