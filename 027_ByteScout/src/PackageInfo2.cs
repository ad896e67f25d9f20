using System;


// ReSharper disable InconsistentNaming
internal class PackageInfo2
// ReSharper restore InconsistentNaming
{

	// ReSharper disable InconsistentNaming

	// ReSharper disable InconsistentNaming
	private readonly String name;
	// ReSharper restore InconsistentNaming

	public String Name
	// ReSharper disable InconsistentNaming
	{
		get { return name; }
	}
	// ReSharper restore InconsistentNaming

	// ReSharper disable InconsistentNaming
	private readonly String version;
	// ReSharper restore InconsistentNaming

	public String Version
	// ReSharper disable InconsistentNaming
	{
		get { return version; }
	}
	// ReSharper restore InconsistentNaming

	// ReSharper disable InconsistentNaming
	private readonly String vendor;
	// ReSharper restore InconsistentNaming

	public String Vendor
	// ReSharper disable InconsistentNaming
	{
		get { return vendor; }
	}
	// ReSharper restore InconsistentNaming

	// ReSharper disable InconsistentNaming
	private readonly String location;
	// ReSharper restore InconsistentNaming

	public String Location
	// ReSharper disable InconsistentNaming
	{
		get { return location; }
	}
	// ReSharper restore InconsistentNaming

	// ReSharper disable InconsistentNaming
	private readonly Int64 size;
	// ReSharper restore InconsistentNaming

	public Int64 Size
	// ReSharper disable InconsistentNaming
	{
		get { return size; }
	}
	// ReSharper restore InconsistentNaming

	// ReSharper disable InconsistentNaming
	private readonly Int64 modified;
	// ReSharper restore InconsistentNaming

	public Int64 Modified
	// ReSharper disable InconsistentNaming
	{
		get { return modified; }
	}
	// ReSharper restore InconsistentNaming



	internal PackageInfo2(String name, String version, String vendor, String location, Int64 size, Int64 modified)
	{
		this.name = name;
		this.version = version;
		this.vendor = vendor;
		this.location = location;
		this.size = size;
		this.modified = modified;
	}



	public override String ToString()
	{
		return String.Format(EmbeddedStringDecoder.DecodeString("", 61519), Name, Version, Vendor, Location, Size, Modified);
	}

}
