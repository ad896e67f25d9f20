using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Bytescout.Watermarking
{
    /// <summary>
    /// Provides an input image file with its watermarking setup.
    /// </summary>
    public class InputImageFile : IDisposable
    {
        private bool isLoaded;
        private string inputFileName;
        private Image image;
        private ImageFormat originalFormat;
        private string outputFileName;

        private int frameCount = -1;
        internal Color transparentColor = Color.Empty;
        internal int tiffCompression = -1;
        internal int loopCount;
        internal int[] frameDelays;
        internal PropertyItem[] propertyItems;
        internal PixelFormat pixelFormat;
        internal string extension;

        /// <summary>
        /// Handler for each output file name counter field usage.
        /// </summary>
        public event AutoCounterCallbackEventHandler AutoCounterCallback;

        /// <summary>
        /// Signs whether the input image file has been loaded from disk or from a stream.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
        }

        /// <summary>
        /// Initialized if already loaded - filename where image data has been loaded from.
        /// </summary>
        public string InputFileName
        {
            get
            {
                return inputFileName;
            }
        }

        /// <summary>
        /// Represents input image data.
        /// </summary>
        public Image Image
        {
            get
            {
                return GetImage();
            }
            set
            {
                SetImage(value);
            }
        }

        /// <summary>
        /// Represents input image format, valid only if Image is assigned.
        /// </summary>
        public ImageFormat OriginalFormat
        {
            get
            {
                return originalFormat;
            }

            internal set
            {
                originalFormat = value;
            }
        }

        /// <summary>
        /// Filename where processed image data should be saved.
        /// </summary>
        public string OutputFileName
        {
            get
            {
                return outputFileName;
            }
            set
            {
                outputFileName = value;
            }
        }

        /// <summary>
        /// Constructor to initialize InputImageFile with a filename to read input image data from and
        /// filename where to store image file on output.
        /// </summary>
        /// <param name="inputFileName">Input image file name.</param>
        /// <param name="outputFileName">
        /// Output image file name (can include substitution symbols in the filename, to find
        /// more information check ImageChanger.InputFileNameMask or ImageChanger.AutoInputOutputFileNames
        /// for the file saving in the same directory).
        /// </param>
        public InputImageFile(string inputFileName, string outputFileName)
        {
            this.inputFileName = Path.GetFullPath(inputFileName);
            this.extension = Path.GetExtension(inputFileName);
            this.outputFileName = outputFileName;
        }

        /// <summary>
        /// Constructor to initialize InputImageFile with an image already held in memory
        /// and output filename for the saved image.
        /// </summary>
        /// <param name="image">
        /// Image that should be watermarked (cannot be null).
        /// </param>
        /// <param name="outputFileName">
        /// Output image file name (can include substitution symbols in the filename, to find
        /// more information check ImageChanger.InputFileNameMask or ImageChanger.AutoInputOutputFileNames
        /// for the file saving in the same directory).
        /// </param>
        public InputImageFile(Image image, string outputFileName)
        {
            if (image == null)
            {
                throw new ArgumentException(StringDecoder.DecodeString("JspiIoQJ5qBbFsG7wbTym4nM", 62171));
            }

            this.Image = image;
            this.outputFileName = outputFileName;
            this.isLoaded = true;
        }

        /// <summary>
        /// Releases all resources used by this instance of ImageFile class.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        ~InputImageFile()
        {
        }

        private Image GetImage()
        {
            return image;
        }

        private void SetImage(Image value)
        {
            image = value;
            if (image != null)
            {
                // taking property items from the image if none are set yet
                if (propertyItems == null)
                {
                    try
                    {
                        propertyItems = image.PropertyItems;
                    }
                    catch
                    {
                    }
                }

                // initializing specialized values
                if (originalFormat == null)
                {
                    originalFormat = image.RawFormat;
                    pixelFormat = image.PixelFormat;

                    // setting up TIFF
                    if (originalFormat.Guid == ImageFormat.Tiff.Guid)
                    {
                        try
                        {
                            PropertyItem tiffItem = image.GetPropertyItem(0x103);
                            tiffCompression = tiffItem.Value[0];
                            if (tiffCompression < 1 || tiffCompression > 5)
                            {
                                tiffCompression = -1;
                            }
                        }
                        catch { }
                    }

                    // setting up GIF
                    if (originalFormat.Guid == ImageFormat.Gif.Guid)
                    {
                        // setting up loop count
                        try
                        {
                            PropertyItem loopItem = image.GetPropertyItem(0x5101);
                            loopCount = loopItem.Value[0];
                        }
                        catch { }

                        // setting up frame delays
                        try
                        {
                            PropertyItem delaysItem = image.GetPropertyItem(0x5100);
                            frameDelays = new int[delaysItem.Len / 4];
                            for (int i = 0; i < delaysItem.Len / 4; i++)
                            {
                                frameDelays[i] = BitConverter.ToInt32(delaysItem.Value, i * 4);
                            }
                        }
                        catch { }

                        // setting up original transparent color
                        Color[] palette = image.Palette.Entries;
                        for (int i = 0; i < palette.Length; i++)
                        {
                            Color c = palette[i];
                            if (c.A == 0)
                            {
                                transparentColor = c;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                originalFormat = null;
                propertyItems = null;
            }
        }

        internal int GetFrameCount()
        {
            if (frameCount == -1)
            {
                // if no image associated
                if (image == null)
                    return 0;

                // single frame by default
                frameCount = 1;

                // if multiple frames are supported
                try
                {
                    for (int i = 0; i < image.FrameDimensionsList.Length; i++)
                    {
                        FrameDimension dimension = new FrameDimension(image.FrameDimensionsList[i]);
                        if (dimension.Guid == FrameDimension.Page.Guid ||
                            dimension.Guid == FrameDimension.Time.Guid)
                        {
                            frameCount = image.GetFrameCount(dimension);
                            break;
                        }
                    }
                }
                catch
                {
                }
            }

            return frameCount;
        }

        internal Image GetFrame(int frame)
        {
            Image result = null;

            // no need to clone a single frame image
            if (image == null || GetFrameCount() <= 1)
            {
                result = image;
            }
            else
            {
                try
                {
                    // selecting the requested frame
                    for (int i = 0; i < image.FrameDimensionsList.Length; i++)
                    {
                        FrameDimension dim = new FrameDimension(image.FrameDimensionsList[i]);
                        if (dim.Guid == FrameDimension.Page.Guid ||
                            dim.Guid == FrameDimension.Time.Guid)
                        {
                            image.SelectActiveFrame(dim, frame);
                            break;
                        }
                    }

                    // saving the selected frame into memory
                    var stream = new MemoryStream();
                    image.Save(stream, ImageFormat.Bmp);

                    // creating a separate image of the selected frame
                    result = Image.FromStream(stream);
                }
                catch (Exception error)
                {
                    throw new WatermarkingException(StringDecoder.DecodeString("JxXPSp618y49dCwthLmwL7KB", 61791), error);
                }
            }

            return result;
        }

        /// <summary>
        /// Loads image data into memory in case of loading it from a disk drive.
        /// </summary>
        public void Load()
        {
            if (!IsLoaded)
            {
                LoadFromDrive(inputFileName);
            }
        }

        private void LoadFromDrive(string fileName)
        {
            try
            {
                MemoryStream stream = new MemoryStream(File.ReadAllBytes(fileName));
                Image inImage = Image.FromStream(stream);

                try
                {
                    PropertyItem item = inImage.GetPropertyItem(0x0112);

                    if (item != null)
                    {
                        int orientation = item.Value[0];
                        switch (orientation)
                        {
                            case 2:
                                inImage.RotateFlip(RotateFlipType.RotateNoneFlipX);
                                break;
                            case 3:
                                inImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                break;
                            case 4:
                                inImage.RotateFlip(RotateFlipType.Rotate180FlipX);
                                break;
                            case 5:
                                inImage.RotateFlip(RotateFlipType.Rotate90FlipX);
                                break;
                            case 6:
                                inImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                break;
                            case 7:
                                inImage.RotateFlip(RotateFlipType.Rotate270FlipX);
                                break;
                            case 8:
                                inImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                break;
                        }
                    }

                    // remove the EXIF rotation tag so its not transposed again
                    inImage.RemovePropertyItem(0x0112);
                }
                catch
                {
                }

                Image = inImage;
                isLoaded = true;
            }
            catch (ArgumentException error)
            {
                throw new WatermarkingException(StringDecoder.DecodeString("JzHh3LL9tff4k9uusCcul2GM", 58366), error);
            }
        }

        /// <summary>
        /// Clears current loaded image instance and restart state if required.
        /// </summary>
        public void Clear()
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
            
            // restoring initial state
            isLoaded = false;

            // clear internal state
            originalFormat = null;
            propertyItems = null;
            pixelFormat = PixelFormat.Undefined;

            // TIFF
            tiffCompression = -1;

            // GIF
            loopCount = 0;
            frameDelays = null;
            transparentColor = Color.Empty;

            extension = null;
            frameCount = -1;
        }

        /// <summary>
        /// Handles per instance file index for automatic file name substitution of form N.
        /// </summary>
        /// <returns>Filename index.</returns>
        public int GetIndex()
        {
            // taking the pointer to invocation list
            AutoCounterCallbackEventHandler handler = AutoCounterCallback;
            
            if (handler != null)
            {
                int counter = handler(this);
                if (counter != -1)
                {
                    return counter;
                }
            }

            // nothing found
            return 0;
        }

        /// <summary>
        /// Retrieves a property item by its identifier.
        /// </summary>
        /// <param name="propid">Property to search.</param>
        /// <returns>Property item instance or null, if it is not available.</returns>
        public PropertyItem GetPropertyItem(int propid)
        {
            // copying pointer to local variable to void possible updates due to multithreading issues
            PropertyItem[] numerator = propertyItems;

            // if no property items are defined
            if (numerator != null)
            {
                // safeguard against removal in other threads by storing local image pointer reference
                PropertyItem[] image = propertyItems;
                
                // walking through an image property items
                PropertyItem[] items = image;
                PropertyItem result = null;
                foreach (PropertyItem item in items)
                {
                    if (item.Id == propid)
                    {
                        result = item;
                        break;
                    }
                }
                return result;
            }

            return null;
        }
    }
}
