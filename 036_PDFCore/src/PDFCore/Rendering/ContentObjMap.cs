/*
 * Records one content stream object: its object number, a start and a stop offset, and a bounds
 * cell. All four values stay readable and writable through plain properties.
 */
using PDFCore.Utils;

namespace PDFCore.Rendering
{
  // store info about content stream object
    internal class ContentObjMap
    {
        private int _contentStreamObjNo;

        private int _offsetStart;

        private int _offsetStop;

        private CellDimensions _objectBounds; // bounds of content stream object

        /// <summary>
        /// The constructor sets the number and both offsets but not the bounds, which stay unset
        /// until assigned through ObjectBounds; nothing checks that the start offset lies below the
        /// stop offset.
        /// </summary>
        public ContentObjMap(int objNo, int offset1, int offset2)
        {
            _contentStreamObjNo = objNo;
            _offsetStart = offset1;
            _offsetStop = offset2;
        }


        public int ContentStreamObjNo
        {
            get { return _contentStreamObjNo; }
            set { _contentStreamObjNo = value; }
        }

        public int OffsetStart
        {
            get { return _offsetStart; }
            set { _offsetStart = value; }
        }

        public int OffsetStop
        {
            get { return _offsetStop; }
            set { _offsetStop = value; }
        }

        public CellDimensions ObjectBounds
        {
            get { return _objectBounds; }
            set { _objectBounds = value; }
        }
    }
}
