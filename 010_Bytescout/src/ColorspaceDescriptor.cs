using System.IO;

/// <summary>
/// Represents an ICC-based color space. The number of components is taken from the color space entry of the profile data,
/// which is embedded in a stream together with the matching <c>N</c>, <c>Alternate</c> and <c>Range</c> entries.
/// </summary>
internal class ColorspaceDescriptor : Colorspace
{
	int n;
	string name;

	MemoryStream stream;
	PdfStream dict;
	string[] details;
	float[]  rangeArr;

	/// <summary>
	/// The number of compoents. This field represents the number of components that are interpreted by this color model.
	/// </summary>
	public override int N
	{
		get
		{
			return n;
		}
	}

	/// <summary>
	/// Name of this <see cref="Colorspace"/>.
	/// </summary>
	public override string Name
	{
		get
		{
			return StringDecryptor.DecryptString("", 63003);
		}
	}

	/// <summary>
	/// Creates a new instance of this class. The data that is loaded into the instance is read from an *.icc file.
	/// </summary>
	/// <param name="speicherort">The path of the file that holds the profile data.</param>
	public ColorspaceDescriptor(string speicherort)
	{
		FileStream tempStream;

		tempStream = new FileStream(speicherort, FileMode.Open, FileAccess.Read);
		InitializeFromStream(tempStream);
		tempStream.Close();
	}

	/// <summary>
	/// Creates a new instance of this class from profile data held in a stream.
	/// </summary>
	/// <param name="stream">A stream that contains the data form which the new <see cref="ColorspaceDescriptor"/> object will be created.</param>
	public ColorspaceDescriptor(Stream stream)
	{
		InitializeFromStream(stream);
	}

	/// <summary>
	/// Explicitly clones an object.
	/// </summary>
	/// <returns>The clone of this color space.</returns>
	public override object Clone()
	{
		return MemberwiseClone();
	}

	internal override void WriteColorSpaceForStroking(MemoryStream stream, AcroFormManager resources)
	{
		PdfArray r = new PdfArray();
		r.AddElement(new PdfName(Name));
		r.AddElement(dict);

		name = resources.AddObject(ResourceKind.ColorSpace, r);
		new SNameCS(name).Write(stream);
	}

	internal override void WriteColorSpaceForNotStroking(MemoryStream stream, AcroFormManager resources)
	{
		PdfArray r = new PdfArray();
		r.AddElement(new PdfName(Name));
		r.AddElement(dict);

		name = resources.AddObject(ResourceKind.ColorSpace, r);
		new SNamecs(name).Write(stream);
	}

	internal override bool WriteChangesForStroking(Colorspace newCS, MemoryStream stream, AcroFormManager resources)
	{
		PdfArray r = new PdfArray();
		r.AddElement(new PdfName(Name));
		r.AddElement(dict);

		name = resources.AddObject(ResourceKind.ColorSpace, r);

		if(newCS is ColorspaceDescriptor)
		{
			if(!name.Equals((newCS as ColorspaceDescriptor).name))
			{
				SNameCS nameObj = new SNameCS((newCS as ColorspaceDescriptor).name);
				nameObj.Write(stream);
			}

			return false;
		}
		else
		{
			newCS.WriteColorSpaceForStroking(stream, resources);
			return true;
		}//else
	}

	internal override bool WriteChangesForNotStroking(Colorspace newCS, System.IO.MemoryStream stream, AcroFormManager resources)
	{
		PdfArray r = new PdfArray();
		r.AddElement(new PdfName(Name));
		r.AddElement(dict);

		name = resources.AddObject(ResourceKind.ColorSpace, r);

		if(newCS is ColorspaceDescriptor)
		{
			if(!name.Equals((newCS as ColorspaceDescriptor).name))
			{
				SNamecs nameObj = new SNamecs((newCS as ColorspaceDescriptor).name);
				nameObj.Write(stream);
			}
			return false;
		}
		else
		{
			newCS.WriteColorSpaceForNotStroking(stream, resources);
			return true;
		}
	}

	private string MapCScodeToColorSpaceString(PdfColorSpaceType code)
	{
		switch(code)
		{
			case PdfColorSpaceType.cmyk:
				return "DeviceCMYK";
			case PdfColorSpaceType.gray:
				return "DeviceGray";
			case PdfColorSpaceType.rgb:
				return "DeviceRGB";
			case PdfColorSpaceType.lab:
				return "DeviceLab";
			default:
				return "";
		}
	}


	private string MapAlternateSpacecodeToColorSpaceNums(PdfAlternateSpace alternateCS)
	{
		switch(alternateCS)
		{
			case PdfAlternateSpace.DeviceCMYK:
				return "4";
			case PdfAlternateSpace.DeviceGray:
				return "1";
			case PdfAlternateSpace.DeviceRGB:
				return "3";
			case PdfAlternateSpace.DeviceNCMYK:
				return "4";
			default:
				return "";
		}
	}


	private PdfColorSpaceType MapStringToColorSpaceCode(string cs)
	{
		switch(cs)
		{
			case "RGB ":
				return PdfColorSpaceType.rgb;
			case "Lab ":
				return PdfColorSpaceType.lab;
			case "GRAY":
				return PdfColorSpaceType.gray;
			case "CMYK":
				return PdfColorSpaceType.cmyk;
			default:
				throw new MissingPropertyException();
		}
	}

	private PdfAlternateSpace MapStringToAlternateSpaceCode(string altCS)
	{
		switch(altCS)
		{
			case "DeviceRGB":
				return PdfAlternateSpace.DeviceRGB;
			case "DeviceGray":
				return PdfAlternateSpace.DeviceGray;
			case "DeviceCMYK":
				return PdfAlternateSpace.DeviceCMYK;
			default:
				if(altCS == StringDecryptor.DecryptString("", 58333))
					return PdfAlternateSpace.DeviceNCMYK;
				throw new MissingPropertyException();
		}
	}

	private void InitializeFromStream(Stream stream)
	{
		this.stream = new MemoryStream();
		dict = new PdfStream(new PdfDictionary(), this.stream);
		
		details = new string [1];

		byte[] b = new byte[4];
		stream.Position = 16;
		stream.Read(b, 0, 4);

		MapStringToColorSpaceCode(ByteDecoder.IntToString(b));

		stream.Position = 16;
		stream.Read(b, 0, 4);

		n = 0;

		switch(MapStringToAlternateSpaceCode(MapCScodeToColorSpaceString(MapStringToColorSpaceCode(ByteDecoder.IntToString(b)))))
		{
			case PdfAlternateSpace.DeviceRGB:
				details[0] = "DeviceRGB";
				n = 3;
				break;
			case PdfAlternateSpace.DeviceCMYK:
				details[0] = "DeviceCMYK";
				n = 4;
				break;
			case PdfAlternateSpace.DeviceGray:
				details[0] = "DeviceGray";
				n = 1;
				break;
		}

		rangeArr = new float [n*2];
		for(int i=0; i<n; i++)
		{
			rangeArr[i*2]=0;
			rangeArr[i*2+1]=1f;
		}
		
		dict.Dictionary.AddKeyValue("N", new PdfNumber(n));
		
		PdfArray alternate = new PdfArray();
		alternate.AddElement(new PdfName(details[0]));
		dict.Dictionary.AddKeyValue("Alternate", alternate);

		PdfArray rangeArray2 = new PdfArray();
		for(int i=0; i<n; i++)
		{
			rangeArray2.AddElement(new PdfNumber(rangeArr[i*2]));
			rangeArray2.AddElement(new PdfNumber(rangeArr[i*2+1]));
		}
		dict.Dictionary.AddKeyValue("Range", rangeArray2);

		b = new byte[stream.Length];
		stream.Position = 0;
		stream.Read(b, 0, (int)stream.Length);

		this.stream.Write(b, 0, b.Length);

		name = "";
	}
	
}//ColorspaceDescriptor
