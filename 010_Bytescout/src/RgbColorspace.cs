using System.IO;

/// <summary>
/// Represents the device RGB color space.
/// </summary>
internal class RgbColorspace : Colorspace
{
	readonly int n;
	readonly string name;

	/// <summary>
	/// The number of compoents. The return value of this property is always 3.
	/// </summary>
	public override int N
	{
		get
		{
			return n;
		}
	}

	/// <summary>
	/// The name of this color space.
	/// </summary>
	public override string Name
	{
		get
		{
			return name;
		}
	}


	/// <summary>
	/// Constructs a new instance of this class.
	/// </summary>
	public RgbColorspace()
	{ 
		n = 3;
		name = "DeviceRGB";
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
		SNameCS nameObj = new SNameCS(name);
		nameObj.Write(stream);
	}

	internal override void WriteColorSpaceForNotStroking(MemoryStream stream, AcroFormManager resources)
	{
		SNamecs nameObj = new SNamecs(name);
		nameObj.Write(stream);
	}

	internal override bool WriteChangesForStroking(Colorspace newCS, MemoryStream stream, AcroFormManager resources)
	{
		if(newCS is RgbColorspace)
		{
			return false;
		}
		else
		{
			newCS.WriteColorSpaceForStroking(stream, resources);
			return true;
		}//else
	}

	internal override bool WriteChangesForNotStroking(Colorspace newCS, MemoryStream stream, AcroFormManager resources)
	{
		if(newCS is RgbColorspace)
		{
			return false;
		}
		else
		{
			newCS.WriteColorSpaceForNotStroking(stream, resources);
			return true;
		}
	}
}//RgbColorspace
