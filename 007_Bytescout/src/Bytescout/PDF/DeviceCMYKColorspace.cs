using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	///   An object of the DeviceCMYKColorspace class that defines a device-dependent CMYK colorspace.
	/// </summary>
    /// <ver>2.1</ver>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class DeviceCMYKColorspace : Colorspace
	{
		private readonly int componentCount;
		private readonly string colorspaceName;

        /// <summary>
        /// By default this colorspace is using four number of CMYK color components in a raw pixel data.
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
        public override string Name
        {
			get
            {
				return colorspaceName;
			}
		}

        /// <summary>
        /// Creates instance of Device CMYK <see cref="Colorspace"/> object.
        /// </summary>
        public DeviceCMYKColorspace()
		{
			componentCount = 4;
			colorspaceName = StringLookup.GetString("", 57395);
		}

        /// <summary>
        /// Creates a copy of this <see cref="DeviceCMYKColorspace"/> object.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        // write the stroke colorspace operator to the stream
		internal override void Write(MemoryStream stream, AcroFormState state)
		{
			new SetStrokeColorSpace(colorspaceName).Deserialize(stream);
		}
        // write the fill colorspace operator to the stream
		internal override void WriteReference(MemoryStream stream, AcroFormState state)
		{
			new SetFillColorSpace(colorspaceName).Deserialize(stream);
		}

        // compare with colorspace other and write the stroke colorspace operator when needed
		internal override bool CompareAndWrite(Colorspace other, MemoryStream stream, AcroFormState state)
		{
			if (!(other is DeviceCMYKColorspace))
			{
				Write(stream, state);
				return true;
			}
			return false;
		}
        // compare with colorspace other and write the fill colorspace operator when needed
		internal override bool CompareAndWriteReference(Colorspace other, MemoryStream stream, AcroFormState state)
		{
			if (!(other is DeviceCMYKColorspace))
			{
				WriteReference(stream, state);
				return true;
			}
			return false;
		}
	}
}
