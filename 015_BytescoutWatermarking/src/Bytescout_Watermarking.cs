/*
 * Wraps one source image for watermarking, either a file path loaded on demand or an Image
 * supplied directly, and keeps format details captured from it: raw format, pixel format, property
 * items, a TIFF compression value, and GIF loop count, frame delays and transparent palette color.
 * Loading goes through the Image setter, which records these details only while none are held, so
 * they describe the first image set. Multi-frame images are read through GetFrameCount and
 * GetFrame. Clear or Dispose releases the image, deletes temporary copies and resets state so the
 * object can be loaded again. Macro pairs a name with its quoted form and a group.
 */
using Bytescout.Watermarking;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Bytescout.Watermarking
{
    public class InputImageFile : IDisposable
    {
        private bool _isLoaded;
        private string _inputFileName;
        private Image _image;
        /// <summary>
        /// Cached frame count; -1 means not yet computed, and only Clear sets it back to -1.
        /// </summary>
        private int _frameCount = -1;
        private ImageFormat _originalFormat;
        private string _outputFileName;
        internal PropertyItem[] Metadata;
        internal PixelFormat OriginalPixelFormat;
        /// <summary>
        /// Stays -1 unless a TIFF was set whose first compression byte is between 1 and 5.
        /// </summary>
        internal int TIFFOriginalCompression = -1;
        internal int GIFLoopCount;
        internal int[] GIFDelays;
        internal Color GIFTransparentColor = Color.Empty;
        /// <summary>
        /// Temporary copies made by LoadFromCopy. CleanupFiles deletes them but never empties the
        /// list, so later cleanups retry the same paths.
        /// </summary>
        internal List<string> FilesToDelete = new List<string>();
        internal string OriginalExtension;

        public event AutoCounterCallbackEventHandler AutoCounterCallback;

        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
        }

        public string InputFileName
        {
            get
            {
                return _inputFileName;
            }
        }

        public Image Image
        {
            get
            {
                return this.GetImage();
            }
            set
            {
                SetImage(value);
            }
        }

        public ImageFormat OriginalFormat
        {
            get
            {
                return _originalFormat;
            }

            internal set
            {
                _originalFormat = value;
            }
        }

        public string OutputFileName
        {
            get
            {
                return _outputFileName;
            }

            set
            {
                _outputFileName = value;
            }
        }

        /// <summary>
        /// Resolves the input to a full path but reads nothing; Load or LoadFromCopy must run
        /// before Image is non-null.
        /// </summary>
        public InputImageFile(string inputFileName, string outputFileName)
        {
            _inputFileName = System.IO.Path.GetFullPath(inputFileName);
            OriginalExtension = System.IO.Path.GetExtension(inputFileName);
            _outputFileName = outputFileName;
        }

        /// <summary>
        /// The image goes through the Image setter so its metadata and format are captured at once.
        /// The object is marked loaded so Load does nothing, and Clear or Dispose later disposes
        /// this caller-supplied image.
        /// </summary>
        public InputImageFile(Image image, string outputFileName)
        {
            if (image == null)
            {
                throw new ArgumentException("Invalid image object.");
            }

            this.Image = image;

            _outputFileName = outputFileName;

            _isLoaded = true;
        }

        public void Dispose()
        {
            this.Clear();
        }

        /// <summary>
        /// The finalizer only deletes temporary copies; disposing the image is left to Clear.
        /// </summary>
        ~InputImageFile()
        {
            this.CleanupFiles();
        }

        private Image GetImage()
        {
            return _image;
        }

        /// <summary>
        /// PropertyItem has no public constructor, so one is made by reflection. Each clone gets
        /// its own Len-byte array so it shares no buffer with the source item.
        /// </summary>
        private PropertyItem[] CloneMetadata(PropertyItem[] metadata)
        {
            List<PropertyItem> metadataClone = new List<PropertyItem>();

            foreach (PropertyItem pi in metadata)
            {
                ConstructorInfo constructor = typeof(PropertyItem).GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[] { }, null);
                PropertyItem newPI = (PropertyItem)constructor.Invoke(null);
                newPI.Id = pi.Id;
                newPI.Len = pi.Len;
                newPI.Type = pi.Type;
                newPI.Value = new byte[pi.Len];
                Buffer.BlockCopy(pi.Value, 0, newPI.Value, 0, pi.Len);
                metadataClone.Add(newPI);
            }

            return metadataClone.ToArray();
        }

        private void SetImage(Image value)
        {
            _image = value;

            if (_image != null)
            {
                // Metadata and format are captured only while empty, so setting a second image
                // keeps the first image's details unless null is set in between.
                if (Metadata == null)
                {
                    // Reading property items can throw for some images; Metadata then stays null
                    // and GetPropertyItem returns null.
                    try
                    {
                        Metadata = _image.PropertyItems;
                    }
                    catch
                    {
                    }
                }

                if (_originalFormat == null)
                {
                    _originalFormat = _image.RawFormat;
                    OriginalPixelFormat = _image.PixelFormat;

                    if (_originalFormat.Guid == ImageFormat.Tiff.Guid)
                    {
                        try
                        {
                            PropertyItem itemCompression = _image.GetPropertyItem(259);
                            this.TIFFOriginalCompression = (int)itemCompression.Value[0];
                            // Values outside 1 to 5 fall back to -1, the same as when the tag is
                            // missing or unreadable.
                            if (this.TIFFOriginalCompression < 1 || this.TIFFOriginalCompression > 5)
                            {
                                this.TIFFOriginalCompression = -1;
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (_originalFormat.Guid == ImageFormat.Gif.Guid)
                    {
                        try
                        {
                            PropertyItem itemLoopCount = _image.GetPropertyItem(20737);
                            // Only the first byte of the value is kept.
                            GIFLoopCount = (int)itemLoopCount.Value[0];
                        }
                        catch
                        {
                        }

                        try
                        {
                            PropertyItem itemDelays = _image.GetPropertyItem(20736);
                            // Each delay is a 4-byte integer; for example a Len of 12 gives three
                            // delays read at offsets 0, 4 and 8.
                            this.GIFDelays = new int[itemDelays.Len / 4];
                            for (int i = 0; i < itemDelays.Len / 4; i++)
                            {
                                this.GIFDelays[i] = BitConverter.ToInt32(itemDelays.Value, i * 4);
                            }
                        }
                        catch
                        {
                        }

                        // The first palette entry with zero alpha is taken; if there is none, the
                        // color stays Empty.
                        foreach (Color color in _image.Palette.Entries)
                        {
                            if (color.A == 0)
                            {
                                GIFTransparentColor = color;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Setting null clears format and metadata but leaves the pixel format and GIF
                // fields as they were.
                this._originalFormat = null;
                this.Metadata = null;
            }
        }

        /// <summary>
        /// Takes the count from the first Page or Time dimension. If none exists, or reading
        /// throws, the count is 1; with no image it returns 0 without caching.
        /// </summary>
        internal int GetFrameCount()
        {
            if (_frameCount != -1)
            {
                return _frameCount;
            }

            if (_image != null)
            {
                this._frameCount = 1;

                try
                {
                    for (int i = 0; i < _image.FrameDimensionsList.Length; i++)
                    {
                        FrameDimension currentFrameDimension = new FrameDimension(_image.FrameDimensionsList[i]);
                        if (currentFrameDimension.Guid == FrameDimension.Page.Guid ||
                            currentFrameDimension.Guid == FrameDimension.Time.Guid)
                        {
                            this._frameCount = _image.GetFrameCount(currentFrameDimension);
                            break;
                        }
                    }
                }
                catch
                {
                }

                return _frameCount;
            }

            return 0;
        }

        /// <summary>
        /// For a multi-frame image the shared image's active frame is switched, then the frame is
        /// saved as BMP into memory and reloaded, so the result is a separate image. With one frame
        /// the stored image itself is returned, not a copy.
        /// </summary>
        internal Image GetFrame(int index)
        {
            Image imageFrame = null;

            if (_image != null && this.GetFrameCount() > 1)
            {
                try
                {
                    for (int i = 0; i < _image.FrameDimensionsList.Length; i++)
                    {
                        FrameDimension currentFrameDimension = new FrameDimension(_image.FrameDimensionsList[i]);
                        if (currentFrameDimension.Guid == FrameDimension.Page.Guid ||
                            currentFrameDimension.Guid == FrameDimension.Time.Guid)
                        {
                            _image.SelectActiveFrame(currentFrameDimension, index);
                            break;
                        }
                    }

                    MemoryStream ms = new MemoryStream();
                    _image.Save(ms, ImageFormat.Bmp);
                    imageFrame = Image.FromStream(ms);
                }
                catch (Exception ex)
                {
                    // An out-of-range index or failed save ends up here, wrapped with the original
                    // exception.
                    throw new WatermarkingException("Failed to get image frame.", ex);
                }
            }
            else
            {
                imageFrame = _image;
            }

            return imageFrame;
        }

        public void Load()
        {
            if (!this.IsLoaded)
            {
                this.LoadFromFile(_inputFileName);
            }
        }

        /// <summary>
        /// Only the two exception types GDI+ raises for bad image data are wrapped; others, such as
        /// a missing file, pass through unchanged.
        /// </summary>
        private void LoadFromFile(string fileName)
        {
            try
            {
                Image = Image.FromFile(fileName);
                _isLoaded = true;
            }
            catch (ArgumentException ex)
            {
                // ArgumentException: File does not have a valid image format, or GDI+ does not support pixel format of the file. -OR- Image stream is null.
                throw new WatermarkingException("Invalid image file.", ex);
            }
            catch (OutOfMemoryException ex)
            {
                // OutOfMemoryException: File does not have a valid image format, or GDI+ does not support pixel format of the file.
                throw new WatermarkingException("Invalid image file.", ex);
            }
        }

        /// <summary>
        /// Loads from a temporary copy so the image keeps the copy open rather than the input file.
        /// The copy is recorded before loading, so it is deleted by cleanup even if loading then
        /// fails.
        /// </summary>
        internal void LoadFromCopy()
        {
            if (!this.IsLoaded)
            {
                string tempFile = System.IO.Path.GetTempFileName();
                try
                {
                    System.IO.File.Copy(_inputFileName, tempFile, true);
                    FilesToDelete.Add(tempFile);
                }
                catch (Exception ex)
                {
                    throw new WatermarkingException("File system error.", ex);
                }

                LoadFromFile(tempFile);
            }
        }

        /// <summary>
        /// Deletion failures are ignored so one locked or missing file does not stop the rest.
        /// </summary>
        private void CleanupFiles()
        {
            foreach (string file in FilesToDelete)
            {
                try
                {
                    System.IO.File.Delete(file);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Disposes the image before deleting files, since a temporary copy stays open while its
        /// image is alive. The input path is kept, so a later Load reads the same file again.
        /// </summary>
        public void Clear()
        {
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }

            CleanupFiles();
            
            _isLoaded = false;
            _originalFormat = null;
            Metadata = null;
            OriginalPixelFormat = PixelFormat.Undefined;
            TIFFOriginalCompression = -1;
            GIFDelays = null;
            GIFLoopCount = 0;
            GIFTransparentColor = Color.Empty;
            OriginalExtension = null;
            _frameCount = -1;
        }

        /// <summary>
        /// With several handlers the delegate returns the last handler's result. No handler, or an
        /// answer of -1, gives 0.
        /// </summary>
        public int GetIndex()
        {
            if (AutoCounterCallback != null)
            {
                int answer = AutoCounterCallback(this);

                if (answer != -1)
                {
                    return answer;
                }
            }

            return 0;
        }

        /// <summary>
        /// Linear search of the captured metadata returning the first item with the matching id, or
        /// null when none matches or no metadata was captured.
        /// </summary>
        public PropertyItem GetPropertyItem(int propid)
        {
            if (this.Metadata != null)
            {
                foreach (PropertyItem pi in Metadata)
                {
                    if (pi.Id == propid)
                    {
                        return pi;
                    }
                }
            }

            return null;
        }
    }


    public sealed class Macro
    {
        public string Name;
        public string QuotedName;
        public string Group;

        internal Macro(string name, string groupName)
        {
            Name = name;
            // The quoted form joins Macros.Prefix, the name and Macros.Postfix, fixed when the
            // macro is made.
            QuotedName = Macros.Prefix + name + Macros.Postfix;
            Group = groupName;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
