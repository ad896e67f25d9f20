/*
 * Draws the input file's name, its name without extension, its full path or its directory onto an
 * image through one TextAnnotation that this preset owns. The styling properties pass straight
 * through to that annotation and hold no state of their own. At ApplyWatermark, Format selects a
 * placeholder string, which is written into the annotation's Text. The annotation then draws it
 * against the same InputImageFile. IsValid accepts every state.
 */
using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
    public class FileName : WatermarkBase
    {
        /// <summary>
        /// Created once per preset and reused on every call, so its Text is replaced each time
        /// ApplyWatermark runs.
        /// </summary>
        private readonly TextAnnotation _annotation = new TextAnnotation();
        /// <summary>
        /// No constructor sets this, so it starts at the enum's default value.
        /// </summary>
        private FileNameFormat _format;

        public FileNameFormat Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public  WatermarkPlacement Placement
        {
            get { return _annotation.Placement; }
            set { _annotation.Placement = value; }
        }

        public  WatermarkMargins Margins
        {
            get { return _annotation.Margins; }
            set { _annotation.Margins = value; }
        }

        public  WatermarkFont Font
        {
            get { return _annotation.Font; }
            set { _annotation.Font = value; }
        }

        public  Color TextColor
        {
            get { return _annotation.TextColor; }
            set { _annotation.TextColor = value;}
        }

        public  TextAlignment Alignment
        {
            get { return _annotation.Alignment; }
            set  { _annotation.Alignment = value; }
        }

        public  Color BackgroundColor
        {
            get { return _annotation.BackgroundColor; }
            set  { _annotation.BackgroundColor = value; }
        }

        public  int BackgroundTransparency
        {
            get { return _annotation.BackgroundTransparency; }
            set  { _annotation.BackgroundTransparency = value; }
        }

        public  bool AntialiasedText
        {
            get { return _annotation.AntialiasedText;  }
            set  { _annotation.AntialiasedText = value;  }
        }

        public  WatermarkPadding Padding
        {
            get { return _annotation.Padding;  }
            set  { _annotation.Padding = value;  }
        }

        public  int Radius 
        {
            get { return _annotation.Radius;  }
            set  { _annotation.Radius = value;  }
        }

        public  bool UseAbsolutePositioning 
        {
            get { return _annotation.UseAbsolutePositioning;  }
            set  { _annotation.UseAbsolutePositioning = value;  }
        }

        public  AbsoluteCoordinateUnits AbsoluteCoordinateUnits
        {
            get { return _annotation.AbsoluteCoordinateUnits;  }
            set  { _annotation.AbsoluteCoordinateUnits = value;  }
        }

        public  float AbsoluteX
        {
            get { return _annotation.AbsoluteX;  }
            set  { _annotation.AbsoluteX = value;  }
        }

        public  float AbsoluteY
        {
            get { return _annotation.AbsoluteY; }
            set  { _annotation.AbsoluteY = value;  }
        }

        public FileName()
        {
        }

        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            // With no canvas supplied, it draws straight onto the input file's own image cast to
            // Bitmap and returns that same object through the ref parameter.
            if (canvasImage == null) canvasImage = (Bitmap) inputImageFile.Image;
            // This switch has a default branch, so any value not listed still yields the file name
            // with its extension.
            switch (Format)
            {
                case FileNameFormat.FilenameWithExtension:
                    _annotation.Text = "{{FILENAME}}";
                    break;
                case FileNameFormat.FileNameWithoutExtension:
                    _annotation.Text = "{{FILENAME_NO_EXT}}";
                    break;
                case FileNameFormat.FullPath:
                    _annotation.Text = "{{FULL_PATH}}";
                    break;
                case FileNameFormat.Directory:
                    _annotation.Text = "{{DIRECTORY}}";
                    break;
                default:
                    _annotation.Text = "{{FILENAME}}";
                    break;
            }

            // The placeholder is passed along with the InputImageFile currently being processed;
            // this class does not resolve it.
            _annotation.ApplyWatermark(ref canvasImage, inputImageFile);
        }

        /// <summary>
        /// No checks are made; it returns true with a null message.
        /// </summary>
        public override bool IsValid(out string errorInfo)
        {
            errorInfo = null;
            return true;
        }

        /// <summary>
        /// A component outside 0 to 255 makes Color.FromArgb throw ArgumentException.
        /// </summary>
        public void SetTextColor(int a, int r, int g, int b)
        {
            _annotation.TextColor = Color.FromArgb(a, r, g, b); 
        }

        /// <summary>
        /// The same range rule as SetTextColor applies; a low alpha lets the image show through
        /// behind the text.
        /// </summary>
        public void SetBackgroundColor(int a, int r, int g, int b)
        {
            _annotation.BackgroundColor = Color.FromArgb(a, r, g, b);
        }
    }
}
