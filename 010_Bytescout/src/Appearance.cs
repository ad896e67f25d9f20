using System;
using System.Drawing;
using System.Text;
namespace Bytescout.PDF
{

/// <summary>
/// A class for creating a 1.7 dictionary that defines destination.
/// </summary>
public class Destination
{
	private Page page;

	private float offsetX = 0f;

	private float offsetY = 0f;

	private float boxWidth = -1f;

	private float boxHeight = -1f;

	private int percent = -1;

	private ZoomMode style;

	private PdfArray operands;

	private bool normalized = true;

	/// <summary>
	/// Gets the page reference of this destination.
	/// </summary>
	public Page Page => page;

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
	public ZoomMode Style => style;

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="page">
	/// The page reference.
	/// </param>
	public Destination(Page page)
	{
		if (page == null)
		{
			throw new ArgumentNullException(StringLookup.Get("KX\n\nKTKQWKKUT[\\KK\tK\\KU\tKKKKQK\tR\nQ", 59504));
		}
		this.page = page;
		style = ZoomMode.FitXYZ;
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
	public Destination(Page page, float top, bool normaled = true)
	{
		if (page == null)
		{
			throw new ArgumentNullException(StringLookup.Get("KX\n\nKTKQWKKUT[\\KK\tK\\KU\tKKKKQK\tR\nQ", 60967));
		}
		this.page = page;
		offsetY = top;
		style = ZoomMode.FitXYZ;
		normalized = normaled;
		BuildOperands();
	}

	internal Destination(IChainNode source, IDocumentAccessor document)
	{
		if (source is PdfString)
		{
			source = document.GetAnnotation((source as PdfString).GetText());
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
		Update(left, top, -1f, -1f, zoomFactor, ZoomMode.FitXYZ);
	}

	/// <summary>
	/// Defines the Fit presentation attribute of this destination.
	/// </summary>
	public void SetNone()
	{
		Update(0f, 0f, -1f, -1f, -1, ZoomMode.FitPage);
	}

	/// <summary>
	/// Defines the FitH presentation attribute of this destination.
	/// </summary>
	/// <param name="top">
	/// The Y coordinate to fit the top edge of the page within the window.
	/// </param>
	public void SetBottom(float top)
	{
		Update(0f, top, -1f, -1f, -1, ZoomMode.FitHorizontal);
	}

	/// <summary>
	/// Defines the FitV presentation attribute of this destination.
	/// </summary>
	/// <param name="left">
	/// The X coordinate to fit the left edge of the page within the window.
	/// </param>
	public void SetLeft(float left)
	{
		Update(left, 0f, -1f, -1f, -1, ZoomMode.FitVertical);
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
			throw new ArgumentOutOfRangeException(StringLookup.Get("PTK\tKURTUKKRQ \nK\n\nPTPU[PUUQKQPTKPUP[K KQK\tKKQVK\nP\tK", 57630));
		}
		if (height < 0f)
		{
			throw new ArgumentOutOfRangeException(StringLookup.Get("PTKTPQKQK\tKKQVK\nP\tK", 60407));
		}
		Update(left, bottom, width, height, -1, ZoomMode.FitRectangle);
	}

	/// <summary>
	/// Defines the FitB presentation attribute of this destination.
	/// </summary>
	public void SetFrame()
	{
		Update(0f, 0f, -1f, -1f, -1, ZoomMode.FitBounding);
	}

	/// <summary>
	/// Defines the FitBH presentation attribute of this destination.
	/// </summary>
	/// <param name="top">
	/// The Y coordinate to fit the top edge of the bounding box within the window.
	/// </param>
	public void SetBottomInset(float top)
	{
		Update(0f, top, -1f, -1f, -1, ZoomMode.FitBoundingHorizontal);
	}

	/// <summary>
	/// Defines the FitBV presentation attribute of this destination.
	/// </summary>
	/// <param name="left">
	/// The X coordinate to fit the left edge of the bounding box within the window.
	/// </param>
	public void SetLeftInset(float left)
	{
		Update(left, 0f, -1f, -1f, -1, ZoomMode.FitBoundingVertical);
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
		stringBuilder.Append(StringLookup.Get("KTSUY[QQ\nP\tK\nU\n", 63150));
		stringBuilder.Append(style);
		switch (style)
		{
		case ZoomMode.FitHorizontal:
		case ZoomMode.FitBoundingHorizontal:
			stringBuilder.Append(StringLookup.Get("\\QWQ\nU\n", 61468));
			stringBuilder.Append(offsetY);
			break;
		case ZoomMode.FitVertical:
		case ZoomMode.FitBoundingVertical:
			stringBuilder.Append(StringLookup.Get("ZTW ], ^[S\\UQSRQPQP[", 58950));
			stringBuilder.Append(offsetX);
			break;
		case ZoomMode.FitRectangle:
			stringBuilder.Append(StringLookup.Get("ZTW ], ^[S\\UQSRQPQP[", 58950));
			stringBuilder.Append(offsetX);
			stringBuilder.Append(StringLookup.Get("\\QWQ\nU\n", 61468));
			stringBuilder.Append(offsetY);
			stringBuilder.Append(StringLookup.Get("\\QWQUQ\n[\nQ\\PR", 61128));
			stringBuilder.Append(boxWidth);
			stringBuilder.Append(StringLookup.Get("RTP\\WTU\t", 58283));
			stringBuilder.Append(boxHeight);
			break;
		case ZoomMode.FitXYZ:
			stringBuilder.Append(StringLookup.Get("ZTW ], ^[S\\UQSRQPQP[", 58950));
			stringBuilder.Append(offsetX);
			stringBuilder.Append(StringLookup.Get("\\QWQ\nU\n", 61468));
			stringBuilder.Append(offsetY);
			stringBuilder.Append(StringLookup.Get("W\nQU\tKU[QU[Q[P[", 58179));
			stringBuilder.Append(percent);
			stringBuilder.Append('%');
			break;
		}
		return stringBuilder.ToString();
	}

	internal PdfArray ToPdfObject()
	{
		return operands;
	}

	private void BuildOperands()
	{
		float pageLeft = 0f;
		float pageBottom = 0f;
		if (page != null)
		{
			RectangleF bounds = page.PageBox;
			pageLeft = bounds.Left;
			pageBottom = bounds.Bottom;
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
			operands.Add(page.GetPageDictionary());
		}
		else
		{
			operands.Add(new PdfNull());
		}
		switch (style)
		{
		case ZoomMode.FitBounding:
			operands.Add(new PdfName2(StringLookup.Get("SPK", 61408)));
			return;
		case ZoomMode.FitBoundingHorizontal:
			operands.Add(new PdfName2(StringLookup.Get("RRK", 62520)));
			operands.Add(new PdfNumber(pageBottom - offsetY));
			return;
		case ZoomMode.FitBoundingVertical:
			operands.Add(new PdfName2(StringLookup.Get("SKG", 61272)));
			operands.Add(new PdfNumber(offsetX + pageLeft));
			return;
		case ZoomMode.FitHorizontal:
			operands.Add(new PdfName2(StringLookup.Get("RPK", 62607)));
			operands.Add(new PdfNumber(pageBottom - offsetY));
			return;
		case ZoomMode.FitPage:
			operands.Add(new PdfName2(StringLookup.Get("RTP", 59237)));
			return;
		case ZoomMode.FitRectangle:
			operands.Add(new PdfName2(StringLookup.Get("QKP", 61598)));
			operands.Add(new PdfNumber(offsetX + pageLeft));
			operands.Add(new PdfNumber(pageBottom - offsetY - boxHeight));
			operands.Add(new PdfNumber(offsetX + pageLeft + boxWidth));
			operands.Add(new PdfNumber(pageBottom - offsetY));
			return;
		case ZoomMode.FitVertical:
			operands.Add(new PdfName2(StringLookup.Get("SKG", 61272)));
			operands.Add(new PdfNumber(offsetX + pageLeft));
			return;
		case ZoomMode.FitXYZ:
			operands.Add(new PdfName2(StringLookup.Get("QUV", 58089)));
			if (normalized && page != null)
			{
				if (page.RotationAngle == RotationAngle.Rotate90)
				{
					operands.Add(new PdfNumber(offsetX + pageLeft));
					operands.Add(new PdfNumber(pageBottom - offsetY));
				}
				else if (page.RotationAngle == RotationAngle.Rotate180)
				{
					operands.Add(new PdfNumber(offsetX + pageLeft));
					operands.Add(new PdfNumber(pageBottom - offsetY));
				}
				else if (page.RotationAngle == RotationAngle.Rotate270)
				{
					operands.Add(new PdfNumber(pageBottom - offsetY));
					operands.Add(new PdfNumber(offsetX + pageLeft));
				}
				else
				{
					operands.Add(new PdfNumber(offsetX + pageLeft));
					operands.Add(new PdfNumber(offsetY - pageBottom));
				}
			}
			else
			{
				operands.Add(new PdfNumber(offsetX + pageLeft));
				operands.Add(new PdfNumber(pageBottom - offsetY));
			}
			break;
		default:
			return;
		}
		if (percent > 0)
		{
			operands.Add(new PdfNumber(percent * 1f / 100f));
		}
		else
		{
			operands.Add(new PdfNull());
		}
	}

	private void Update(float left, float top, float width, float height, int zoom, ZoomMode kind)
	{
		offsetX = left;
		offsetY = top;
		boxWidth = width;
		boxHeight = height;
		percent = zoom;
		style = kind;
		BuildOperands();
	}

	private void ReadPage(PdfArray array, IDocumentAccessor document)
	{
		IChainNode value = array[0];
		if (value != null)
		{
			if (value is PdfNumber)
			{
				page = document.GetPage((int)(value as PdfNumber).GetValue());
			}
			else if (value is PdfDictionary2)
			{
				page = document.GetPage(value as PdfDictionary2);
			}
			else
			{
				page = null;
			}
			array.RemoveAt(0);
			if (page != null)
			{
				array.Insert(0, page.GetPageDictionary());
			}
			else
			{
				array.Insert(0, new PdfNull());
			}
		}
	}

	private void ReadStyle(PdfArray array)
	{
		style = PdfEnumMapper.PdfNameToZoomMode(array[1] as PdfName2);
	}

	private void ReadPosition(PdfArray array, IDocumentAccessor document)
	{
		float pageLeft = 0f;
		float pageBottom = 0f;
		if (page != null)
		{
			RectangleF bounds = page.PageBox;
			pageLeft = bounds.Left;
			pageBottom = bounds.Bottom;
		}
		switch (style)
		{
		case ZoomMode.FitVertical:
		case ZoomMode.FitBoundingVertical:
		{
			PdfNumber left = array[2] as PdfNumber;
			if (left != null)
			{
				offsetX = (float)left.GetValue() - pageLeft;
			}
			break;
		}
		case ZoomMode.FitHorizontal:
		case ZoomMode.FitBoundingHorizontal:
		{
			PdfNumber top = array[2] as PdfNumber;
			if (top != null)
			{
				offsetY = pageBottom - (float)top.GetValue();
			}
			break;
		}
		case ZoomMode.FitRectangle:
		{
			PdfNumber left = array[2] as PdfNumber;
			if (left != null)
			{
				offsetX = (float)left.GetValue() - pageLeft;
			}
			PdfNumber top = array[5] as PdfNumber;
			if (top != null)
			{
				offsetY = pageBottom - (float)top.GetValue();
			}
			PdfNumber bottom = array[3] as PdfNumber;
			PdfNumber right = array[4] as PdfNumber;
			if (bottom != null)
			{
				boxHeight = pageBottom - offsetY - (float)bottom.GetValue();
			}
			if (right != null)
			{
				boxWidth = (float)right.GetValue() - (offsetX + pageLeft);
			}
			break;
		}
		case ZoomMode.FitXYZ:
		{
			PdfNumber left = array[2] as PdfNumber;
			if (left != null)
			{
				offsetX = (float)left.GetValue() - pageLeft;
			}
			PdfNumber top = array[3] as PdfNumber;
			if (top != null)
			{
				offsetY = pageBottom - (float)top.GetValue();
			}
			PdfNumber zoom = array[4] as PdfNumber;
			if (zoom != null)
			{
				percent = (int)(zoom.GetValue() * 100.0);
			}
			break;
		}
		}
	}
}

}
