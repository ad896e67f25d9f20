using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    ///   <para>Defines an ICC-based color space that is one of the following types: CieBasedABC (reference to RGB ICC profile), 
    /// 		CieBasedA (gray ICC profile), DeviceN (eight-color CMYK profile), DeviceN (CMYK ICC profile).</para>
    /// </summary>
    /// <remarks>
    ///   Possible ICC profile used in ICCBasedColorspace stream can have the following versions: 2.0 and 2.1. Microsoft Windows ICM 1.0 ,
    ///	ICM 2.0 and sRGB profile formats are not supported. Profile device class Named Color and Device Link are also not supported.
    /// </remarks>
    /// <ver>2.1</ver>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ICCBasedColorspace : Colorspace
    {
        int componentCount; // number of used components
        string resourceName; // colorspace definision

        private System.IO.MemoryStream profileData;
        private PdfStream colorStream;	// color stream dictionary
        private string[] alternate;	// colorspace
        private float[] range; 	// range array

        /// <summary>
        /// Gets the number of used color components, not including the alpha component if it’s used.
        /// </summary>
        public override int N
        {
            get
            {
                return componentCount;
            }
        }
        /// <summary>
        /// Gets the name of this colorspace, as defined in the PDF Reference.
        /// </summary>
        public override String Name
        {
            get
            {
                return StringLookup.GetString("", 62280);
            }
        }

        /// <summary>
        /// Creates instance of <see cref="ICCBasedColorspace"/> object.
        /// </summary>
        /// <param name="fileName">ICC profile file name. A valid file reference.</param>
        public ICCBasedColorspace(string fileName)
        {
            System.IO.FileStream f = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            InitICCColorspace(f);
            f.Close();
        }

        /// <summary>
        ///  Creates instance of <see cref="ICCBasedColorspace"/> object.
        /// </summary>
        /// <param name="stream">Source file reference in <see cref="System.IO.Stream"/> format to get an ICC profile from.</param>
        public ICCBasedColorspace(System.IO.Stream stream)
        {
            InitICCColorspace(stream);
        }

        /// <summary>
        /// Creates a copy of this <see cref="ICCBasedColorspace"/> object. 
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        // write the stroke colorspace operator to the stream
        internal override void Write(MemoryStream stream, AcroFormState state)
        {
            PdfArray array = new PdfArray();
            array.Add(new PdfName2(Name));
            array.Add(colorStream);
            resourceName = state.AddResource(ScaleLevel.ColorSpace, array);
            new SetStrokeColorSpace(resourceName).Deserialize(stream);
        }
        // write the fill colorspace operator to the stream
        internal override void WriteReference(MemoryStream stream, AcroFormState state)
        {
            PdfArray array = new PdfArray();
            array.Add(new PdfName2(Name));
            array.Add(colorStream);
            resourceName = state.AddResource(ScaleLevel.ColorSpace, array);
            new SetFillColorSpace(resourceName).Deserialize(stream);
        }

        // compare with colorspace other and write the stroke colorspace operator when needed
        internal override bool CompareAndWrite(Colorspace other, MemoryStream stream, AcroFormState state)
        {
            PdfArray array = new PdfArray();
            array.Add(new PdfName2(Name));
            array.Add(colorStream);
            resourceName = state.AddResource(ScaleLevel.ColorSpace, array);
            if (other is ICCBasedColorspace)
            {
                if (!resourceName.Equals((other as ICCBasedColorspace).resourceName))
                {
                    new SetStrokeColorSpace((other as ICCBasedColorspace).resourceName).Deserialize(stream);
                }
                return false;
            }
            else
            {
                other.Write(stream, state);
            }
            return true;
        }
        // compare with colorspace other and write the fill colorspace operator when needed
        internal override bool CompareAndWriteReference(Colorspace other, MemoryStream stream, AcroFormState state)
        {
            PdfArray array = new PdfArray();
            array.Add(new PdfName2(Name));
            array.Add(colorStream);
            resourceName = state.AddResource(ScaleLevel.ColorSpace, array);
            if (other is ICCBasedColorspace)
            {
                if (!resourceName.Equals((other as ICCBasedColorspace).resourceName))
                {
                    new SetFillColorSpace((other as ICCBasedColorspace).resourceName).Deserialize(stream);
                }
                return false;
            }
            else
            {
                other.WriteReference(stream, state);
            }
            return true;
        }

        private EncodingKind DeviceForAlias(String alias)
        {
            if (alias == StringLookup.GetString("", 58057))
                return EncodingKind.Display;
            else if (alias == StringLookup.GetString("", 59432))
                return EncodingKind.Input;
            else if (alias == StringLookup.GetString("", 59992))
                return EncodingKind.Output;
            else if (alias == StringLookup.GetString("", 63640))
                return EncodingKind.ColorSpace;
            else
                throw new PDFInvalidICCException();
        }

        private SortOrder ColorSpaceForAlias(string alias)
        {
            if (alias == StringLookup.GetString("", 59134))
                return SortOrder.Cmyk;
            else if (alias == StringLookup.GetString("", 62451))
                return SortOrder.Gray;
            else if (alias == StringLookup.GetString("", 62535))
                return SortOrder.Lab;
            else if (alias == StringLookup.GetString("", 58972))
                return SortOrder.Rgb;
            else
                throw new PDFInvalidICCException();
        }

        private void InitICCColorspace(System.IO.Stream stream)
        {
            profileData = new MemoryStream();
            colorStream = new PdfStream(new PdfDictionary2(), profileData);
            alternate = new string[1];

            // header
            byte[] buffer;

            // device ID
            buffer = new byte[4];
            stream.Position = 12;
            stream.Read(buffer, 0, 4);
            DeviceForAlias(ByteStringConverter.BytesToString(buffer));

            // color space
            stream.Position = 16;
            stream.Read(buffer, 0, 4);
            componentCount = 0;
            switch (ColorSpaceForAlias(ByteStringConverter.BytesToString(buffer)))
            {
                case SortOrder.Rgb:
                    alternate[0] = StringLookup.GetString("", 63169);
                    componentCount = 3;
                    break;
                case SortOrder.Cmyk:
                    alternate[0] = StringLookup.GetString("", 61909);
                    componentCount = 4;
                    break;
                case SortOrder.Gray:
                    alternate[0] = StringLookup.GetString("", 62019);
                    componentCount = 1;
                    break;
            }

            range = new float[componentCount * 2];
            for (int t = 0; t < componentCount; t++)
            {
                range[t * 2] = 0f;
                range[t * 2 + 1] = 1f;
            }

            colorStream.Dictionary.Set(StringLookup.GetString("", 59201), new PdfNumber(componentCount));
            PdfArray array = new PdfArray();
            array.Add(new PdfName2(alternate[0]));
            colorStream.Dictionary.Set(StringLookup.GetString("", 60045), array);
            array = new PdfArray();
            for (int index = 0; index < componentCount; index++)
            {
                array.Add(new PdfNumber(range[index * 2]));
                array.Add(new PdfNumber(range[index * 2 + 1]));
            }

            colorStream.Dictionary.Set(StringLookup.GetString("", 60433), array);
            stream.Position = 0;
            buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            profileData.Write(buffer, 0, buffer.Length);
            resourceName = "";
        }
    }
}
