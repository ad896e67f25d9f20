using System;
using System.Drawing;
using System.Text;

/// <summary>
/// A class for creating a 1.7 dictionary that defines destination.
/// </summary>
internal class Appearance
{
	private PdfPage page;

	private float offsetX = 0f;

	private float offsetY = 0f;

	private float boxWidth = -1f;

	private float boxHeight = -1f;

	private int percent = -1;

	private MarkerKind2 style;

	private PdfArray operands;

	private bool normalized = true;

	/// <summary>
	/// Gets the page reference of this destination.
	/// </summary>
	public PdfPage Page => page;

	/// <summary>
	/// Gets the horizontal location of this destination in unscaled user space.
	/// </summary>
	public float OffsetX => offsetX;

	/// <summary>
	/// Gets the vertical location of this destination in unscaled user space.
	/// </summary>
	public float OffsetY => offsetY;

	/// <summary>
	/// Gets the width of FitRect fields.
	/// </summary>
	public float BoxWidth => boxWidth;

	/// <summary>
	/// Gets the heigh of FitRect fields.
	/// </summary>
	public float BoxHeight => boxHeight;

	/// <summary>
	/// Gets the percentage view of XYZ fields.
	/// </summary>
	public int Percent => percent;

	/// <summary>
	/// Gets the DefType of this destination.
	/// </summary>
	public MarkerKind2 Style => style;

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="page">
	/// The page reference.
	/// </param>
	public Appearance(PdfPage page)
	{
		if (page == null)
		{
			throw new ArgumentNullException(StringDecryptor.DecryptString("KX\n\nKTKQWKKUT[\\KK\tK\\KU\tKKKKQK\tR\nQ", 59504));
		}
		this.page = page;
		style = MarkerKind2.XYZ;
		BuildOperands();
	}

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="page">
	/// The page reference.
	/// </param>
	/// <param name="top">
	/// The vertical location of this destination.
	/// </param>
	/// <param name="normaled">
	/// Indicates whether the location is adjusted to the page rotation.
	/// </param>
	public Appearance(PdfPage page, float top, bool normaled = true)
	{
		if (page == null)
		{
			throw new ArgumentNullException(StringDecryptor.DecryptString("KX\n\nKTKQWKKUT[\\KK\tK\\KU\tKKKKQK\tR\nQ", 60967));
		}
		this.page = page;
		offsetY = top;
		style = MarkerKind2.XYZ;
		normalized = normaled;
		BuildOperands();
	}

	internal Appearance(PdfObject source, PdfDocument2 document)
	{
		if (source is PdfString)
		{
			source = document.FindNamedDestination((source as PdfString).DecodeText());
			if (source == null)
			{
				source = new PdfArray();
			}
		}
		if (source is PdfArray array)
		{
			ReadPage(array, document);
			ReadStyle(array);
			ReadPosition(array, document);
		}
		else
		{
			source = new PdfArray();
		}
		operands = source as PdfArray;
	}

	/// <summary>
	/// Defines the XYZ presentation attribute of this destination.
	/// </summary>
	/// <param name="left">
	/// The X coordinate of the upper top corner.
	/// </param>
	/// <param name="top">
	/// The Y coordinate of the upper top corner.
	/// </param>
	/// <param name="zoomFactor">
	/// The percentage view of the page.
	/// </param>
	public void SetSolid(float left, float top, int zoomFactor)
	{
		Update(left, top, -1f, -1f, zoomFactor, MarkerKind2.XYZ);
	}

	/// <summary>
	/// Defines the Fit presentation attribute of this destination.
	/// </summary>
	public void SetNone()
	{
		Update(0f, 0f, -1f, -1f, -1, MarkerKind2.Fit);
	}

	/// <summary>
	/// Defines the FitH presentation attribute of this destination.
	/// </summary>
	/// <param name="top">
	/// The Y coordinate to fit the top edge of the page within the window.
	/// </param>
	public void SetBottom(float top)
	{
		Update(0f, top, -1f, -1f, -1, MarkerKind2.FitH);
	}

	/// <summary>
	/// Defines the FitV presentation attribute of this destination.
	/// </summary>
	/// <param name="left">
	/// The X coordinate to fit the left edge of the page within the window.
	/// </param>
	public void SetLeft(float left)
	{
		Update(left, 0f, -1f, -1f, -1, MarkerKind2.FitV);
	}

	/// <summary>
	/// Defines the FitRect presentation attribute of this destination.
	/// </summary>
	/// <param name="left">
	/// The left X coordinate of the rectangle.
	/// </param>
	/// <param name="bottom">
	/// The bottom Y coordinate of the rectangle.
	/// </param>
	/// <param name="width">
	/// The width of the rectangle.
	/// </param>
	/// <param name="height">
	/// The height of the rectangle.
	/// </param>
	public void SetCustomRect(float left, float bottom, float width, float height)
	{
		if (width < 0f)
		{
			throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("PTK\tKURTUKKRQ \nK\n\nPTPU[PUUQKQPTKPUP[K KQK\tKKQVK\nP\tK", 57630));
		}
		if (height < 0f)
		{
			throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("PTKTPQKQK\tKKQVK\nP\tK", 60407));
		}
		Update(left, bottom, width, height, -1, MarkerKind2.FitR);
	}

	/// <summary>
	/// Defines the FitB presentation attribute of this destination.
	/// </summary>
	public void SetFrame()
	{
		Update(0f, 0f, -1f, -1f, -1, MarkerKind2.FitB);
	}

	/// <summary>
	/// Defines the FitBH presentation attribute of this destination.
	/// </summary>
	/// <param name="top">
	/// The Y coordinate to fit the top edge of the bounding box within the window.
	/// </param>
	public void SetBottomInset(float top)
	{
		Update(0f, top, -1f, -1f, -1, MarkerKind2.FitBH);
	}

	/// <summary>
	/// Defines the FitBV presentation attribute of this destination.
	/// </summary>
	/// <param name="left">
	/// The X coordinate to fit the left edge of the bounding box within the window.
	/// </param>
	public void SetLeftInset(float left)
	{
		Update(left, 0f, -1f, -1f, -1, MarkerKind2.FitBV);
	}

	/// <summary>
	/// Returns the string that represents this object.
	/// </summary>
	/// <returns>
	/// Returns the string that represents this object.
	/// </returns>
	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder(128);
		stringBuilder.Append(StringDecryptor.DecryptString("KTSUY[QQ\nP\tK\nU\n", 63150));
		stringBuilder.Append(style);
		switch (style)
		{
		case MarkerKind2.FitH:
		case MarkerKind2.FitBH:
			stringBuilder.Append(StringDecryptor.DecryptString("\\QWQ\nU\n", 61468));
			stringBuilder.Append(offsetY);
			break;
		case MarkerKind2.FitV:
		case MarkerKind2.FitBV:
			stringBuilder.Append(StringDecryptor.DecryptString("ZTW ], ^[S\\UQSRQPQP[", 58950));
			stringBuilder.Append(offsetX);
			break;
		case MarkerKind2.FitR:
			stringBuilder.Append(StringDecryptor.DecryptString("ZTW ], ^[S\\UQSRQPQP[", 58950));
			stringBuilder.Append(offsetX);
			stringBuilder.Append(StringDecryptor.DecryptString("\\QWQ\nU\n", 61468));
			stringBuilder.Append(offsetY);
			stringBuilder.Append(StringDecryptor.DecryptString("\\QWQUQ\n[\nQ\\PR", 61128));
			stringBuilder.Append(boxWidth);
			stringBuilder.Append(StringDecryptor.DecryptString("RTP\\WTU\t", 58283));
			stringBuilder.Append(boxHeight);
			break;
		case MarkerKind2.XYZ:
			stringBuilder.Append(StringDecryptor.DecryptString("ZTW ], ^[S\\UQSRQPQP[", 58950));
			stringBuilder.Append(offsetX);
			stringBuilder.Append(StringDecryptor.DecryptString("\\QWQ\nU\n", 61468));
			stringBuilder.Append(offsetY);
			stringBuilder.Append(StringDecryptor.DecryptString("W\nQU\tKU[QU[Q[P[", 58179));
			stringBuilder.Append(percent);
			stringBuilder.Append('%');
			break;
		}
		return stringBuilder.ToString();
	}

	internal PdfArray GetOperands()
	{
		return operands;
	}

	private void BuildOperands()
	{
		float num = 0f;
		float num2 = 0f;
		if (page != null)
		{
			RectangleF bounds = page.Bounds;
			num = bounds.Left;
			num2 = bounds.Bottom;
		}
		if (operands == null)
		{
			operands = new PdfArray();
		}
		else
		{
			operands.Clear();
		}
		if (page != null)
		{
			operands.Add(page.GetDictionary());
		}
		else
		{
			operands.Add(new PdfNull());
		}
		switch (style)
		{
		case MarkerKind2.FitB:
			operands.Add(new PdfName(StringDecryptor.DecryptString("SPK", 61408)));
			return;
		case MarkerKind2.FitBH:
			operands.Add(new PdfName(StringDecryptor.DecryptString("RRK", 62520)));
			operands.Add(new PdfNumber(num2 - offsetY));
			return;
		case MarkerKind2.FitBV:
			operands.Add(new PdfName(StringDecryptor.DecryptString("SKG", 61272)));
			operands.Add(new PdfNumber(offsetX + num));
			return;
		case MarkerKind2.FitH:
			operands.Add(new PdfName(StringDecryptor.DecryptString("RPK", 62607)));
			operands.Add(new PdfNumber(num2 - offsetY));
			return;
		case MarkerKind2.Fit:
			operands.Add(new PdfName(StringDecryptor.DecryptString("RTP", 59237)));
			return;
		case MarkerKind2.FitR:
			operands.Add(new PdfName(StringDecryptor.DecryptString("QKP", 61598)));
			operands.Add(new PdfNumber(offsetX + num));
			operands.Add(new PdfNumber(num2 - offsetY - boxHeight));
			operands.Add(new PdfNumber(offsetX + num + boxWidth));
			operands.Add(new PdfNumber(num2 - offsetY));
			return;
		case MarkerKind2.FitV:
			operands.Add(new PdfName(StringDecryptor.DecryptString("SKG", 61272)));
			operands.Add(new PdfNumber(offsetX + num));
			return;
		case MarkerKind2.XYZ:
			operands.Add(new PdfName(StringDecryptor.DecryptString("QUV", 58089)));
			if (normalized && page != null)
			{
				if (page.Rotation == ShapeType.Rotate90)
				{
					operands.Add(new PdfNumber(offsetX + num));
					operands.Add(new PdfNumber(num2 - offsetY));
				}
				else if (page.Rotation == ShapeType.Rotate180)
				{
					operands.Add(new PdfNumber(offsetX + num));
					operands.Add(new PdfNumber(num2 - offsetY));
				}
				else if (page.Rotation == ShapeType.Rotate270)
				{
					operands.Add(new PdfNumber(num2 - offsetY));
					operands.Add(new PdfNumber(offsetX + num));
				}
				else
				{
					operands.Add(new PdfNumber(offsetX + num));
					operands.Add(new PdfNumber(offsetY - num2));
				}
			}
			else
			{
				operands.Add(new PdfNumber(offsetX + num));
				operands.Add(new PdfNumber(num2 - offsetY));
			}
			break;
		default:
			return;
		}
		if (percent > 0)
		{
			operands.Add(new PdfNumber((float)percent * 1f / 100f));
		}
		else
		{
			operands.Add(new PdfNull());
		}
	}

	private void Update(float left, float top, float width, float height, int zoom, MarkerKind2 kind)
	{
		offsetX = left;
		offsetY = top;
		boxWidth = width;
		boxHeight = height;
		percent = zoom;
		style = kind;
		BuildOperands();
	}

	private void ReadPage(PdfArray array, PdfDocument2 document)
	{
		PdfObject value = array[0];
		if (value != null)
		{
			if (value is PdfNumber)
			{
				page = document.GetPage((int)(value as PdfNumber).ToDouble());
			}
			else if (value is PdfDictionary)
			{
				page = document.GetPage(value as PdfDictionary);
			}
			else
			{
				page = null;
			}
			array.RemoveAt(0);
			if (page != null)
			{
				array.Insert(0, page.GetDictionary());
			}
			else
			{
				array.Insert(0, new PdfNull());
			}
		}
	}

	private void ReadStyle(PdfArray array)
	{
		style = PdfEnumMapper.NameToCapStyle(array[1] as PdfName);
	}

	private void ReadPosition(PdfArray array, PdfDocument2 document)
	{
		float num = 0f;
		float num2 = 0f;
		if (page != null)
		{
			RectangleF bounds = page.Bounds;
			num = bounds.Left;
			num2 = bounds.Bottom;
		}
		switch (style)
		{
		case MarkerKind2.FitV:
		case MarkerKind2.FitBV:
		{
			PdfNumber left = array[2] as PdfNumber;
			if (left != null)
			{
				offsetX = (float)left.ToDouble() - num;
			}
			break;
		}
		case MarkerKind2.FitH:
		case MarkerKind2.FitBH:
		{
			PdfNumber top = array[2] as PdfNumber;
			if (top != null)
			{
				offsetY = num2 - (float)top.ToDouble();
			}
			break;
		}
		case MarkerKind2.FitR:
		{
			PdfNumber left = array[2] as PdfNumber;
			if (left != null)
			{
				offsetX = (float)left.ToDouble() - num;
			}
			PdfNumber top = array[5] as PdfNumber;
			if (top != null)
			{
				offsetY = num2 - (float)top.ToDouble();
			}
			PdfNumber bottom = array[3] as PdfNumber;
			PdfNumber right = array[4] as PdfNumber;
			if (bottom != null)
			{
				boxHeight = num2 - offsetY - (float)bottom.ToDouble();
			}
			if (right != null)
			{
				boxWidth = (float)right.ToDouble() - (offsetX + num);
			}
			break;
		}
		case MarkerKind2.XYZ:
		{
			PdfNumber left = array[2] as PdfNumber;
			if (left != null)
			{
				offsetX = (float)left.ToDouble() - num;
			}
			PdfNumber top = array[3] as PdfNumber;
			if (top != null)
			{
				offsetY = num2 - (float)top.ToDouble();
			}
			PdfNumber zoom = array[4] as PdfNumber;
			if (zoom != null)
			{
				percent = (int)(zoom.ToDouble() * 100.0);
			}
			break;
		}
		}
	}
}
