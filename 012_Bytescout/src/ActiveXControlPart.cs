/*
 * Reads one ActiveX control part from a package. LoadControl finds the named XML entry through the
 * PackageContext, checks its root element, and copies the class and shape identifiers from the
 * root's attributes. A third root attribute names a relationship, which is looked up in a
 * ResourceIndex built for the same part; the bytes of its target entry go into BinaryData. The
 * constructor that takes a record instead gives the part a numbered name and a fresh
 * ResourceIndex.
 */
using System;
using System.Xml;
using System.IO;
using Bytescout.Spreadsheet;

class ActiveXControlPart 
{
	public const string ActiveXNamespace = "http://schemas.microsoft.com/office/2006/activeX";
	public const string ActiveXBinaryRelationshipType = "http://schemas.microsoft.com/office/2006/relationships/activeXControlBinary";

	private PackageContext context;
	private ResourceIndex resources;
	private byte[] binaryData;
	private string classId;
	private string shapeId;
	private string partName = StringDecoder.Decode(XorHelper.XorString("", 63271), 59611);

	public ActiveXControlPart(PackageContext context, ValueRecord2 record)
	{
		this.context = context;
		string text = this.partName;
		PackageContext packageContext = this.context;
		// The context's CommentCount is incremented and passed to string.Format, with the field's
		// initial value as the format. The shared counter therefore advances once for every part
		// built this way.
		this.partName = string.Format(text, ++packageContext.CommentCount);
		this.resources = new ResourceIndex(this.partName);
	}

	/// <summary>
	/// Leaves resources unset; LoadControl assigns both partName and resources.
	/// </summary>
	public ActiveXControlPart(PackageContext context)
	{
		this.context = context;
	}

	public byte[] BinaryData
	{
		get
		{
			return this.binaryData;
		}
		set
		{
			this.binaryData = value;
		}
	}

	public string ClassId
	{
		get
		{
			return this.classId;
		}
		set
		{
			this.classId = value;
		}
	}

	public string ShapeId
	{
		get
		{
			return this.shapeId;
		}
		set
		{
			this.shapeId = value;
		}
	}

	public string PartName
	{
		get
		{
			return this.partName;
		}
	}

	public void LoadControl(string name)
	{
		this.partName = name;
		this.resources = new ResourceIndex(this.context, this.partName);
		Stream stream = this.context.FindEntryStream(this.partName);
		if (stream == null)
		{
			throw new OpenXMLParserException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 63697), 60763), this.partName));
		}
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver, DTDs or external entities that the part references are not fetched
		// while loading.
		xmlDocument.XmlResolver = null;
		xmlDocument.Load(stream);
		XmlNode documentElement = xmlDocument.DocumentElement;
		if (documentElement == null)
		{
			return;
		}
		// A missing or differently named root returns quietly and leaves ClassId and ShapeId as
		// they were.
		if (!(documentElement.Name == StringDecoder.Decode(XorHelper.XorString("", 60639), 59196)))
		{
			return;
		}
		foreach (XmlAttribute xmlAttribute in documentElement.Attributes)
		{
			string attributeName = xmlAttribute.Name;
			if (attributeName == null)
			{
				continue;
			}
			if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 61633), 60108))
			{
				this.classId = xmlAttribute.Value;
			}
			else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 62096), 61444))
			{
				this.shapeId = xmlAttribute.Value;
			}
			else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 62638), 60986))
			{
				// Relationship targets are taken relative to the part's folder. For a partName of
				// a/b/c.xml the prefix is a/b/. With no slash, LastIndexOf gives -1, so the prefix
				// is empty.
				string binaryPath = this.partName.Substring(0, this.partName.LastIndexOf('/') + 1) + this.resources[xmlAttribute.Value].Third;
				Stream binaryStream = this.context.FindEntryStream(binaryPath);
				// If the target entry is absent, BinaryData keeps its earlier value.
				if (binaryStream != null)
				{
					this.binaryData = new byte[binaryStream.Length];
					binaryStream.Read(this.binaryData, 0, (int)binaryStream.Length);
				}
			}
		}
	}
}
