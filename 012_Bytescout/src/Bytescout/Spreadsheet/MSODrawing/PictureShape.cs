/*
 * Describes a picture placed on a worksheet. It is anchored by a top-left cell (topRow,
 * leftColumn) and a bottom-right cell (bottomRow, rightColumn), each with a fractional offset
 * inside its row or column. Top, Left, Height and Width are computed by adding up worksheet row
 * heights or column widths before the anchor cell. They are converted back by walking rows or
 * columns until the running total reaches the requested value. Internal properties give the same
 * offsets on fixed integer scales and in EMU. Cropping and scaling work through those four
 * positions, and the colour properties keep ColorType, Brightness and Contrast in step.
 */
using System;
using System.Drawing;

namespace Bytescout.Spreadsheet.MSODrawing
{
    public class PictureShape : IPictureShape
    {
        private Image picture;
        private int topRow;
        private int bottomRow;
        private int leftColumn;
        private int rightColumn;
        /// <summary>
        /// Locked and Print both start true for a new picture.
        /// </summary>
        private bool locked = true;
        private bool print = true;
        /// <summary>
        /// Fraction of the anchor row's height that lies before the picture edge. The other three
        /// offsets work the same way for their own row or column.
        /// </summary>
        private double topOffset;
        private double bottomOffset;
        private double leftOffset;
        private double rightOffset;
        private string name;
        private double rotation;
        private double cropFromTop;
        private double cropFromBottom;
        private double cropFromLeft;
        private double cropFromRight;
        /// <summary>
        /// 0.5 is the neutral value. Brightness and Contrast leave the Automatic or Watermark
        /// colour type only when set to something other than 0.5.
        /// </summary>
        private double contrast = 0.5;
        private double brightness = 0.5;
        private bool lockAspectRatio = true;
        private Placement placementType = Placement.Move;
        private PictureColorType colorType = PictureColorType.Automatic;
        /// <summary>
        /// Each picture gets its own LineFormat and FillFormat, both hidden by default.
        /// </summary>
        private LineFormat line = new LineFormat();
        private FillFormat fill = new FillFormat();
        private Worksheet worksheet;
        /// <summary>
        /// Records whether the last ScaleHeight or ScaleWidth call scaled relative to the original
        /// image size. Starts true.
        /// </summary>
        internal bool isScaled = true;
        internal int shapeIndex;
        private ImageData shapeData;

        /// <summary>
        /// Stores the image and the worksheet. Every position and EMU property reads row and column
        /// sizes from that worksheet, and all anchors start at row 0, column 0 with zero offsets.
        /// </summary>
        public PictureShape(Image image, Worksheet worksheet)
        {
            picture = image;
            this.worksheet = worksheet;
            // Starts with the default picture name from ShapeDefaultNames. Name can replace it
            // later.
            name = StringDecoder.Decode(XorHelper.XorString(ShapeDefaultNames.WorksheetShapeDefaultNamePicture, 60191), 58136);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public System.Drawing.Image Picture
        {
            get
            {
                return picture;
            }
        }

        public int TopRow
        {
            get
            {
                return topRow;
            }
            set
            {
                topRow = value;
                return;
            }
        }

        public int LeftColumn
        {
            get
            {
                return leftColumn;
            }
            set
            {
                leftColumn = value;
                return;
            }
        }

        internal int BottomRow
        {
            get
            {
                return bottomRow;
            }
            set
            {
                bottomRow = value;
                return;
            }
        }

        internal int RightColumn
        {
            get
            {
                return rightColumn;
            }
            set
            {
                rightColumn = value;
                return;
            }
        }

        /// <summary>
        /// Top offset on a 0 to 255 scale of the row height. For example, 0.5 gives 127.5, which
        /// Math.Round's default round-half-to-even turns into 128. The setter divides back, so
        /// values survive a round trip only to that precision.
        /// </summary>
        internal ushort TopOffsetUnits
        {
            get
            {
                return (ushort)Math.Round(topOffset * 255d);
            }
            set
            {
                topOffset = value / 255d;
                return;
            }
        }

        internal ushort BottomOffsetUnits
        {
            get
            {
                return (ushort)Math.Round(bottomOffset * 255d);
            }
            set
            {
                bottomOffset = value / 255d;
                return;
            }
        }

        /// <summary>
        /// Column offsets use a 0 to 1023 scale instead. For example, 0.25 gives 255.75, which
        /// rounds to 256.
        /// </summary>
        internal ushort LeftOffsetUnits
        {
            get
            {
                return (ushort)Math.Round(leftOffset * 1023d);
            }
            set
            {
                leftOffset = value / 1023d;
                return;
            }
        }

        internal ushort RightOffsetUnits
        {
            get
            {
                return (ushort)Math.Round(rightOffset * 1023d);
            }
            set
            {
                rightOffset = value / 1023d;
                return;
            }
        }

        /// <summary>
        /// Converts the offset to EMU using the row height in twips times 635, the number of EMU
        /// per twip. For example, 0.5 of a 300-twip row is 0.5*300*635 = 95250. The setter divides
        /// by the same product, so the row height must be non-zero.
        /// </summary>
        internal uint TopOffsetEmu
        {
            get
            {
                return (uint)Math.Round(topOffset * worksheet.Rows[topRow].heightTwips * 635d);
            }
            set
            {
                topOffset = value / (double)(worksheet.Rows[topRow].heightTwips * 635u);
                return;
            }
        }

        /// <summary>
        /// Same conversion as TopOffsetEmu, measured against the bottom anchor row.
        /// </summary>
        internal uint BottomOffsetEmu
        {
            get
            {
                return (uint)Math.Round(bottomOffset * worksheet.Rows[bottomRow].heightTwips * 635d);
            }
            set
            {
                bottomOffset = value / (double)(worksheet.Rows[bottomRow].heightTwips * 635u);
                return;
            }
        }

        /// <summary>
        /// The column size is Width times the workbook's defaultColumnWidthX before the factor 635
        /// is applied. The setter divides by the same product.
        /// </summary>
        internal uint LeftOffsetEmu
        {
            get
            {
                return (uint)Math.Round(leftOffset * worksheet.Columns[leftColumn].Width * worksheet.parentWorkbook.defaultColumnWidthX * 635d);
            }
            set
            {
                leftOffset = value / (double)(worksheet.Columns[leftColumn].Width * worksheet.parentWorkbook.defaultColumnWidthX * 635u);
                return;
            }
        }

        internal uint RightOffsetEmu
        {
            get
            {
                return (uint)Math.Round(rightOffset * worksheet.Columns[rightColumn].Width * worksheet.parentWorkbook.defaultColumnWidthX * 635d);
            }
            set
            {
                rightOffset = value / (double)(worksheet.Columns[rightColumn].Width * worksheet.parentWorkbook.defaultColumnWidthX * 635u);
                return;
            }
        }

        public int Top
        {
            // Adds the height of every row above topRow, each cast to int, then adds the rounded
            // share of topRow given by topOffset.
            get
            {
                int result = 0;
                for (int row = 0; row < topRow; row++)
                {
                    result += (int)worksheet.Rows[row].Height;
                }
                result += (int)Math.Round(worksheet.Rows[topRow].Height * topOffset);
                return result;
            }
            set
            {
                // Walks down the rows until the running total of heights reaches value. That row
                // becomes the new top row.
                int row = 0;
                uint total = worksheet.Rows[0].Height;
                // A value exactly equal to a running total stays in that row with offset 1 rather
                // than moving to the next row at offset 0.
                while (value > total)
                {
                    row++;
                    total += worksheet.Rows[row].Height;
                }
                // Finds the position of value inside the found row. For example, with rows 20 high
                // and value 50, the loop stops at row 2 with total 60, so the offset is
                // (20-60+50)/20 = 0.5.
                double offset = (ushort)(worksheet.Rows[row].Height - total + value) / (double)worksheet.Rows[row].Height;
                // Moves the bottom anchor by the same number of rows and the same change in
                // fraction, so the bottom edge follows the top. When rows differ in height, Height
                // can change as a result.
                bottomRow += row - topRow;
                topRow = row;
                bottomOffset += offset - topOffset;
                topOffset = offset;
                return;
            }
        }

        public int Left
        {
            // Column counterpart of the Top getter: whole column widths before leftColumn plus the
            // rounded share of leftColumn.
            get
            {
                int result = 0;
                for (int column = 0; column < leftColumn; column++)
                {
                    result += (int)worksheet.Columns[column].Width;
                }
                result += (int)Math.Round(worksheet.Columns[leftColumn].Width * leftOffset);
                return result;
            }
            set
            {
                // Column counterpart of the Top setter. It picks the column that holds value, then
                // shifts the right anchor by the same column count and the same change in
                // fraction.
                int column = 0;
                uint total = worksheet.Columns[0].Width;
                while (value > total)
                {
                    column++;
                    total += worksheet.Columns[column].Width;
                }
                double offset = (ushort)(worksheet.Columns[column].Width - total + value) / (double)worksheet.Columns[column].Width;
                rightColumn += column - leftColumn;
                leftColumn = column;
                rightOffset += offset - leftOffset;
                leftOffset = offset;
                return;
            }
        }

        public int Height
        {
            // Computes the absolute position of the bottom edge the same way Top does, then
            // subtracts Top.
            get
            {
                int result = 0;
                for (int row = 0; row < bottomRow; row++)
                {
                    result += (int)worksheet.Rows[row].Height;
                }
                result += (int)Math.Round(worksheet.Rows[bottomRow].Height * bottomOffset);
                return result - Top;
            }
            set
            {
                // Works out the absolute bottom from the current Top and moves only the bottom
                // anchor. For example, with rows 20 high, Top 10 and value 45, bottom is 55, which
                // lands in row 2 with offset (20-60+55)/20 = 0.75.
                int bottom = Top + value;
                int row = 0;
                uint total = worksheet.Rows[0].Height;
                while (bottom > total)
                {
                    row++;
                    total += worksheet.Rows[row].Height;
                }
                bottomRow = row;
                bottomOffset = (ushort)(worksheet.Rows[row].Height - total + bottom) / (double)worksheet.Rows[row].Height;
                return;
            }
        }

        public int Width
        {
            // Absolute position of the right edge, built from whole columns plus the rounded share
            // of rightColumn, minus Left.
            get
            {
                int result = 0;
                for (int column = 0; column < rightColumn; column++)
                {
                    result += (int)worksheet.Columns[column].Width;
                }
                result += (int)Math.Round(worksheet.Columns[rightColumn].Width * rightOffset);
                return result - Left;
            }
            set
            {
                // Column counterpart of the Height setter. Only the right anchor moves, measured
                // from the current Left.
                int right = Left + value;
                int column = 0;
                uint total = worksheet.Columns[0].Width;
                while (right > total)
                {
                    column++;
                    total += worksheet.Columns[column].Width;
                }
                rightColumn = column;
                rightOffset = (ushort)(worksheet.Columns[column].Width - total + right) / (double)worksheet.Columns[column].Width;
                return;
            }
        }

        public double Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                // Normalises the angle into the range from 0 up to but not including 360. For
                // example, -90 becomes 270 and 725 becomes 5.
                rotation = value;
                while (rotation < 0)
                {
                    rotation += 360;
                }
                while (rotation >= 360)
                {
                    rotation -= 360;
                }
                return;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                return;
            }
        }

        public Placement PlacementType
        {
            get
            {
                return placementType;
            }
            set
            {
                placementType = value;
                return;
            }
        }

        public bool Locked
        {
            get
            {
                return locked;
            }
            set
            {
                locked = value;
                return;
            }
        }

        public bool Print
        {
            get
            {
                return print;
            }
            set
            {
                print = value;
                return;
            }
        }

        public double CropFromTop
        {
            get
            {
                return cropFromTop;
            }
            set
            {
                // Stores the fraction, then moves the top edge down by that share of the current
                // Height, truncated to int. Height shrinks by the same amount, so the bottom edge
                // stays put. Each assignment crops from the current size: 0.1 on a height of 200
                // removes 20, and setting 0.1 again removes 18 more.
                cropFromTop = value;
                int delta = (int)(value * Height);
                // A negative fraction grows the picture upward. If Top would drop below 0 it is
                // clamped to 0, and Height still changes by the full delta.
                if (Top + delta < 0)
                {
                    Top = 0;
                }
                else
                {
                    Top += delta;
                }
                // Height is read after Top has moved, so its setter measures the new bottom from
                // the new Top.
                Height -= delta;
                return;
            }
        }

        public double CropFromBottom
        {
            get
            {
                return cropFromBottom;
            }
            set
            {
                // Shrinks Height by the fraction of the current height, so only the bottom anchor
                // moves.
                cropFromBottom = value;
                int delta = (int)(value * Height);
                Height -= delta;
                return;
            }
        }

        public double CropFromLeft
        {
            get
            {
                return cropFromLeft;
            }
            set
            {
                // Column counterpart of CropFromTop. Left moves right by the delta, clamped at 0,
                // and Width shrinks by the same amount.
                cropFromLeft = value;
                int delta = (int)(value * Width);
                if (Left + delta < 0)
                {
                    Left = 0;
                }
                else
                {
                    Left += delta;
                }
                Width -= delta;
                return;
            }
        }

        public double CropFromRight
        {
            get
            {
                return cropFromRight;
            }
            set
            {
                // Shrinks Width by the fraction of the current width, so only the right anchor
                // moves.
                cropFromRight = value;
                int delta = (int)(value * Width);
                Width -= delta;
                return;
            }
        }

        public double Contrast
        {
            get
            {
                return contrast;
            }
            set
            {
                // Values outside 0 to 1 throw. Any value other than 0.5 turns Automatic or
                // Watermark into Mixed, and other colour types are kept.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (value != 0.5 && (colorType == PictureColorType.Automatic || colorType == PictureColorType.Watermark))
                {
                    colorType = PictureColorType.Mixed;
                }
                contrast = value;
                return;
            }
        }

        public double Brightness
        {
            get
            {
                return brightness;
            }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (value != 0.5 && (colorType == PictureColorType.Automatic || colorType == PictureColorType.Watermark))
                {
                    colorType = PictureColorType.Mixed;
                }
                brightness = value;
                return;
            }
        }

        public PictureColorType ColorType
        {
            get
            {
                return colorType;
            }
            set
            {
                // Automatic and Watermark first apply their preset brightness and contrast through
                // the checked setters. colorType is assigned last because the Watermark presets
                // differ from 0.5 and would otherwise leave the type as Mixed. Other types keep
                // the current brightness and contrast.
                if (value == PictureColorType.Automatic)
                {
                    Brightness = 0.5;
                    Contrast = 0.5;
                }
                else if (value == PictureColorType.Watermark)
                {
                    Brightness = 0.85;
                    Contrast = 0.15;
                }
                colorType = value;
                return;
            }
        }

        public bool LockAspectRatio
        {
            get
            {
                return lockAspectRatio;
            }
            set
            {
                lockAspectRatio = value;
                return;
            }
        }

        public void ScaleHeight(double factor, bool relativeToOriginalSize)
        {
            // With relativeToOriginalSize, the new height is the image's own Height times factor:
            // a 120-high image at 0.5 gives 60. Otherwise the current Height is multiplied.
            // isScaled records which base was used.
            if (relativeToOriginalSize)
            {
                Height = (int)Math.Round(picture.Height * factor);
                isScaled = true;
            }
            else
            {
                Height = (int)Math.Round(Height * factor);
                isScaled = false;
            }
            // Without aspect lock only the height changes. With it, Width is scaled by the same
            // factor from the same base.
            if (!lockAspectRatio)
            {
                return;
            }
            if (relativeToOriginalSize)
            {
                Width = (int)Math.Round(picture.Width * factor);
            }
            else
            {
                Width = (int)Math.Round(Width * factor);
            }
        }

        /// <summary>
        /// Mirror of ScaleHeight: width first, then height when the aspect ratio is locked.
        /// </summary>
        public void ScaleWidth(double factor, bool relativeToOriginalSize)
        {
            if (relativeToOriginalSize)
            {
                Width = (int)Math.Round(picture.Width * factor);
                isScaled = true;
            }
            else
            {
                Width = (int)Math.Round(Width * factor);
                isScaled = false;
            }
            if (!lockAspectRatio)
            {
                return;
            }
            if (relativeToOriginalSize)
            {
                Height = (int)Math.Round(picture.Height * factor);
            }
            else
            {
                Height = (int)Math.Round(Height * factor);
            }
        }

        public LineFormat Line
        {
            // Returns the instance held by this picture, so changes made through it apply directly
            // to this shape.
            get
            {
                return line;
            }
            set
            {
                line = value;
                return;
            }
        }

        public FillFormat Fill
        {
            get
            {
                return fill;
            }
            set
            {
                fill = value;
                return;
            }
        }

        /// <summary>
        /// Image data attached to this shape. It stays null until something assigns it.
        /// </summary>
        internal ImageData ShapeData
        {
            get
            {
                return shapeData;
            }
            set
            {
                shapeData = value;
                return;
            }
        }
    }
}
