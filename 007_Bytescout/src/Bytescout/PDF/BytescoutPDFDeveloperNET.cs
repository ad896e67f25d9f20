using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Data;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Data.Common;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Collections.Concurrent;
namespace Bytescout.PDF
{
/// <summary>
/// This type contains sound annotation for PDF
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class SoundAnnotation : MarkupAnnotation
{
	private Sound sound = null;
	public override AnnotationType Type
	{
		get
		{
			return AnnotationType.Sound;
		}
	}
	/// <summary>
	/// Left position on page
	/// </summary>
	public float Left
	{
		get
		{
			return base.Left;
		}
		set
		{
			base.Left = value;
		}
	}
	/// <summary>
	/// Top position on page
	/// </summary>
	public float Top
	{
		get
		{
			return base.Top;
		}
		set
		{
			base.Top = value;
		}
	}
	/// <summary>
	/// Width of annotation
	/// </summary>
	public float Width
	{
		get
		{
			return base.Width;
		}
		set
		{
			base.Width = value;
			
			RefreshAppearance();
		}
	}
	/// <summary>
	/// Height of annotation
	/// </summary>
	public float Height
	{
		get
		{
			return base.Height;
		}
		set
		{
			base.Height = value;
			
			RefreshAppearance();
		}
	}
	/// <summary>
	/// Type of icon for sound annotation
	/// </summary>
	public SoundAnnotationIcon Icon
	{
		get
		{
			return PdfEnumMapper.PdfNameToSoundAnnotationIcon(dictionary[StringLookup.Get("", 63379)] as PdfName2);
		}
		set
		{
			dictionary.Set(StringLookup.Get("", 63658), PdfEnumMapper.SoundAnnotationIconToPdfName(value));

			RefreshAppearance();
		}
	}
	/// <summary>
	/// Sound object
	/// </summary>
	public Sound Sound
	{
		get
		{
			if (sound == null)
			{
				LoadSound();
			}
			return sound;
		}
	}

	/// <summary>
	/// Creates new sound annotation
	/// </summary>
	/// <param name="left">Left position on page</param>
	/// <param name="top">Top position on page</param>
	/// <param name="width">Width of annotation</param>
	/// <param name="height">Height of annotation</param>
	public SoundAnnotation(Sound sound, float left, float top, float width, float height)
		: base(left, top, width, height, null)
	{
		if (sound == null)
		{
			throw new ArgumentNullException(StringLookup.Get("", 60676));
		}
		
		dictionary.Set(StringLookup.Get("", 57583), new PdfName2(StringLookup.Get("", 58572)));
		
		this.sound = sound;
		
		dictionary.Set(StringLookup.Get("", 58572), this.sound.GetSoundData());
		
		this.Color = new ColorRGB(0, 255, 0);
	}

	/// <summary>
	/// Creates new sound annotation
	/// </summary>
	/// <param name="boundingBox">Position of annotation</param>
	public SoundAnnotation(Sound sound, System.Drawing.RectangleF boundingBox)
		: this(sound, boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
	{ }

	internal SoundAnnotation(PdfDictionary2 annot, IDocumentAccessor doc)
		:base(annot, doc)
	{}

	internal override Annotation CloneForPage(IDocumentAccessor doc, Page page)
	{
		if (linkedPage == null)
		{
			SoundAnnotation clone = this;
			clone.SetDocument(doc);
			clone.SetPage(page, true);
			return clone;
		}
		
		PdfDictionary2 dict = DictionaryCloner.Clone(dictionary);
		AnnotationDictionaryWriter.CopyEntries(dictionary, dict);
		
		IChainNode n = dictionary[StringLookup.Get("", 59475)];
		if (n != null)
		{
			dict.Set(StringLookup.Get("", 59475), n.Clone());
		}
		IChainNode c = dictionary[StringLookup.Get("", 61931)];
		if (c != null)
		{
			dict.Set(StringLookup.Get("", 61931), c);
		}

		SoundAnnotation annot = new SoundAnnotation(dict, doc);
		annot.SetPage(linkedPage, false);

		annot.SetPage(page, true);
		return annot;
	}

	internal override void SetDocument(IDocumentAccessor doc)
	{
		pageTree = doc;
	}
	internal override void RefreshAppearance()
	{
		dictionary.Remove(StringLookup.Get("", 59973));
	}
	

	private void LoadSound()
	{
		PdfStream w = dictionary[StringLookup.Get("", 62808)] as PdfStream;
		if (w == null)
		{
			return;
		}
		
		sound = new Sound(w);
	}
}

/// <summary>
/// This class represents a circle (ellipses) annotation in PDF file,
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class CircleAnnotation : SquareCircleAnnotation
{
	/// <summary>
	/// Returns type of annotation
	/// </summary>
	public override AnnotationType Type
	{
		get
		{
			return AnnotationType.Circle;
		}
	}
	
	internal CircleAnnotation(PdfDictionary2 annot, IDocumentAccessor doc)
		: base(annot, doc)
	{}

	/// <summary>
	/// Construcs new CircleAnnotation instance
	/// </summary>
	/// <param name="left">Left coordinate of annotation</param>
	/// <param name="top">Top coordinate of annotation</param>
	/// <param name="width">Width of annotation</param>
	/// <param name="height">Height of annotation</param>
	public CircleAnnotation(float left, float top, float width, float height)
		: base(left, top, width, height, null)
	{
		dictionary.Set(StringLookup.Get("", 61384), new PdfName2(StringLookup.Get("", 59504)));
	}


	/// <summary>
	/// Construcs new CircleAnnotation instance
	/// </summary>
	/// <param name="boundingBox">Annotation position</param>
	public CircleAnnotation(System.Drawing.RectangleF boundingBox)
		: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
	{
	}
	

	internal override Annotation CloneForPage(IDocumentAccessor doc, Page page)
	{
		if (linkedPage == null)
		{
			CircleAnnotation clone = this;
			clone.SetDocument(doc);
			clone.SetPage(page, true);
			return clone;
		}
		
		PdfDictionary2 dict = DictionaryCloner.Clone(dictionary);
		AnnotationDictionaryWriter.CopyEntries(dictionary, dict);
		SquareCircleAnnotation.CopyBorderSettings(dictionary, dict);

		CircleAnnotation annot = new CircleAnnotation(dict, doc);
		annot.SetPage(linkedPage, false);

		annot.SetPage(page, true);
		return annot;
	}

	internal override void SetDocument(IDocumentAccessor doc)
	{
		pageTree = doc;
	}
	internal override void RefreshAppearance()
	{
		dictionary.Remove(StringLookup.Get("", 60871));
	}
}

/// <summary>
/// This class is the base of square (rectangle) and circle (ellipse) annotations in PDF file,
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public abstract class SquareCircleAnnotation : MarkupAnnotation
{
	private AnnotationBorderStyle borderStyle = null;
	private AnnotationBorderEffect borderEffect = null;

	/// <summary>
	/// Left position on page
	/// </summary>
	public float Left
	{
		get
		{
			return base.Left;
		}
		set
		{
			base.Left = value;
		}
	}
	/// <summary>
	/// Top position on page
	/// </summary>
	public float Top
	{
		get
		{
			return base.Top;
		}
		set
		{
			base.Top = value;
		}
	}
	/// <summary>
	/// Width of annotation
	/// </summary>
	public float Width
	{
		get
		{
			return base.Width;
		}
		set
		{
			base.Width = value;
			
			RefreshAppearance();
		}
	}
	/// <summary>
	/// Height of annotation
	/// </summary>
	public float Height
	{
		get
		{
			return base.Height;
		}
		set
		{
			base.Height = value;
			
			RefreshAppearance();
		}
	}
	/// <summary>
	/// Get or set background color used for annotation
	/// </summary>
	public DeviceColor BackgroundColor
	{
		get
		{
			if (dictionary[StringLookup.Get("", 58160)] == null)
			{
				return null;
			}
			return PdfEnumMapper.PdfArrayToDeviceColor(dictionary[StringLookup.Get("", 58160)] as PdfArray);
		}
		set
		{
			if (value == null)
			{
				dictionary.Remove(StringLookup.Get("", 58325));
			}
			else
			{
				dictionary.Set(StringLookup.Get("", 58325), PdfEnumMapper.DeviceColorToPdfArray(value));
			}
			
			RefreshAppearance();
		}
	}
	/// <summary>
	/// Gets a style of border line
	/// </summary>
	public AnnotationBorderStyle BorderStyle
	{
		get
		{
			if (borderStyle == null)
			{
				LoadBorderStyle();
			}
			return borderStyle;
		}
	}
	/// <summary>
	/// Gets a border effect
	/// </summary>
	public AnnotationBorderEffect BorderEffect
	{
		get
		{
			if (borderEffect == null)
			{
				LoadBorderEffect();
			}
			return borderEffect;
		}
	}
	/// <summary>
	/// Gets or set the inner rectangle of the square or circle annotation.
	/// The content of rectangle is left, top, right, bottom
	///  relative to the bounding rectangle
	/// </summary>
	[ComVisible(false)]
	public RectangleF InnerRectangle
	{
		get
		{
			IChainNode n = dictionary[StringLookup.Get("", 60969)];

			PdfArray irect = n as PdfArray;

			try
			{
				float irectx = (float)((PdfNumber)irect[0]).GetValue();
				float irecty = (float)((PdfNumber)irect[1]).GetValue();
				float irectx2 = (float)((PdfNumber)irect[2]).GetValue();
				float irecty2 = (float)((PdfNumber)irect[3]).GetValue();
				return new RectangleF(irectx, irecty, this.Width - irectx2 - irectx, this.Height - irecty2 - irecty);
			}
			catch
			{ }
			
			return new RectangleF(0, 0, this.Width, this.Height);
		}
		set
		{
			PdfArray irect = new PdfArray();
			irect.Add(new PdfNumber(value.Left));
			irect.Add(new PdfNumber(value.Top));
			irect.Add(new PdfNumber(this.Width - (value.Left + value.Width)));
			irect.Add(new PdfNumber(this.Height - value.Bottom));

			dictionary.Set(StringLookup.Get("", 62503), irect);
			
			RefreshAppearance();
		}
	}

	internal SquareCircleAnnotation(float left, float top, float width, float height, IDocumentAccessor doc)
		: base(left, top, width, height, doc)
	{
		this.Color = new ColorRGB(0, 0, 255);
	}

	internal SquareCircleAnnotation(PdfDictionary2 annot, IDocumentAccessor doc)
		: base(annot, doc)
	{}
	
	internal static void CopyBorderSettings(PdfDictionary2 src, PdfDictionary2 dest)
	{
		foreach (string key in new string[] { StringLookup.Get("", 57736), StringLookup.Get("", 61724), StringLookup.Get("", 60925) })
		{
			IChainNode item = src[key];
			if (item != null)
			{
				dest.Set(key, item.Clone());
			}
		}

		PdfDictionary2 clr = src[StringLookup.Get("", 60966)] as PdfDictionary2;
		if (clr != null)
		{
			dest.Set(StringLookup.Get("", 60966), AnnotationBorderStyle.CloneKeys(clr));
		}
	}

	private void LoadBorderStyle()
	{

		PdfDictionary2 bs = dictionary[StringLookup.Get("", 58776)] as PdfDictionary2;
		if (bs != null)
		{
			borderStyle = new AnnotationBorderStyle(bs);
		}
		else
		{
			borderStyle = new AnnotationBorderStyle();
			dictionary.Set(StringLookup.Get("", 58776), borderStyle.GetStore());
		}
		
		borderStyle.Changed+=new CompletionCallback(OnBorderStyleChanged);
	}

	private void LoadBorderEffect()
	{
		PdfDictionary2 be = dictionary[StringLookup.Get("", 59083)] as PdfDictionary2;
		if (be != null)
		{
			borderEffect = new AnnotationBorderEffect(be);
		}
		else
		{
			borderEffect = new AnnotationBorderEffect();
			dictionary.Set(StringLookup.Get("", 59083), borderEffect.GetStore());
		}

		borderEffect.Changed+=new CancelCallback(OnBorderEffectChanged);
	}
	void OnBorderEffectChanged(object sender)
	{
		RefreshAppearance();
	}
	void OnBorderStyleChanged(object sender)
	{
		RefreshAppearance();
	}
}

/// <summary>
/// This class represents a square (rectangle) annotation in PDF file,
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class SquareAnnotation : SquareCircleAnnotation
{
	/// <summary>
	/// Returns type of annotation
	/// </summary>
	public override AnnotationType Type
	{
		get
		{
			return AnnotationType.Square;
		}
	}
	
	/// <summary>
	/// Construcs new SquareAnnotation instance
	/// </summary>
	/// <param name="left">Left coordinate of annotation</param>
	/// <param name="top">Top coordinate of annotation</param>
	/// <param name="width">Width of annotation</param>
	/// <param name="height">Height of annotation</param>
	public SquareAnnotation(float left, float top, float width, float height)
		: base(left, top, width, height, null)
	{ 
		dictionary.Set(StringLookup.Get("", 59589), new PdfName2(StringLookup.Get("", 62372)));
	}

	/// <summary>
	/// Construcs new SquareAnnotation instance
	/// </summary>
	/// <param name="boundingBox">Annotation position</param>
	public SquareAnnotation(System.Drawing.RectangleF boundingBox)
		: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
	{ }
	
	internal SquareAnnotation(PdfDictionary2 annot, IDocumentAccessor doc)
		: base(annot, doc)
	{}

	internal override Annotation CloneForPage(IDocumentAccessor doc, Page page)
	{
		if (linkedPage == null)
		{
			SquareAnnotation clone = this;
			clone.SetDocument(doc);
			clone.SetPage(page, true);
			return clone;
		}
		
		PdfDictionary2 dict = DictionaryCloner.Clone(dictionary);
		AnnotationDictionaryWriter.CopyEntries(dictionary, dict);
		SquareCircleAnnotation.CopyBorderSettings(dictionary, dict);

		SquareAnnotation annot = new SquareAnnotation(dict, doc);
		annot.SetPage(linkedPage, false);

		annot.SetPage(page, true);
		return annot;
	}

	internal override void SetDocument(IDocumentAccessor doc)
	{
		pageTree = doc;
	}
	internal override void RefreshAppearance()
	{
		dictionary.Remove(StringLookup.Get("", 63460));
	}
}

/// <summary>
/// This type represents rubber stamp annotation in the PDF page.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class RubberStampAnnotation : MarkupAnnotation
{
	/// <summary>
	/// Returns type of an annotation
	/// </summary>
	public override AnnotationType Type
	{
		get
		{
			return AnnotationType.Stamp;
		}
	}
	/// <summary>
	/// Left position on page
	/// </summary>
	public float Left
	{
		get
		{
			return base.Left;
		}
		set
		{
			base.Left = value;
		}
	}
	/// <summary>
	/// Top position on page
	/// </summary>
	public float Top
	{
		get
		{
			return base.Top;
		}
		set
		{
			base.Top = value;
		}
	}
	/// <summary>
	/// Width of annotation
	/// </summary>
	public float Width
	{
		get
		{
			return base.Width;
		}
		set
		{
			base.Width = value;
		}
	}
	/// <summary>
	/// Height of annotation
	/// </summary>
	public float Height
	{
		get
		{
			return base.Height;
		}
		set
		{
			base.Height = value;
		}
	}
	/// <summary>
	/// Icon object with rubber stamp type
	/// </summary>
	public RubberStampAnnotationIcon Icon
	{
		get
		{
			return PdfEnumMapper.PdfNameToRubberStampIcon(dictionary[StringLookup.Get("", 63413)] as PdfName2);
		}
		set
		{
			dictionary.Set(StringLookup.Get("", 61583), PdfEnumMapper.RubberStampIconToPdfName(value));

			RefreshAppearance();
		}
	}

	/// <summary>
	/// Creates new rubber stamp annotation
	/// </summary>
	/// <param name="left">Left position on page</param>
	/// <param name="top">Top position on page</param>
	/// <param name="width">Width of annotation</param>
	/// <param name="height">Height of annotation</param>
	public RubberStampAnnotation(float left, float top, float width, float height)
		: base(left, top, width, height, null)
	{
		dictionary.Set(StringLookup.Get("", 62771), new PdfName2(StringLookup.Get("", 59986)));
	}

	/// <summary>
	/// Creates new rubber stamp annotation
	/// </summary>
	/// <param name="boundingBox">Position of annotation on page</param>
	public RubberStampAnnotation(System.Drawing.RectangleF boundingBox)
		: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
	{}
	
	internal RubberStampAnnotation(PdfDictionary2 annot, IDocumentAccessor doc)
		: base(annot, doc)
	{}

	internal override Annotation CloneForPage(IDocumentAccessor doc, Page page)
	{
		if (linkedPage == null)
		{
			RubberStampAnnotation clone = this;
			clone.SetDocument(doc);
			clone.SetPage(page, true);
			return clone;
		}
		
		PdfDictionary2 dict = DictionaryCloner.Clone(dictionary);
		AnnotationDictionaryWriter.CopyEntries(dictionary, dict);
		
		IChainNode n = dictionary[StringLookup.Get("", 57779)];
		if (n != null)
		{
			dict.Set(StringLookup.Get("", 57779), n.Clone());
		}

		RubberStampAnnotation annot = new RubberStampAnnotation(dict, doc);
		annot.SetPage(linkedPage, false);

		annot.SetPage(page, true);
		return annot;
	}

	internal override void SetDocument(IDocumentAccessor doc)
	{
		pageTree = doc;
	}
	internal override void RefreshAppearance()
	{
		dictionary.Remove(StringLookup.Get("", 60694));
	}
}

/// <summary>
/// This type represents highlight annotation in PDF.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class HighlightAnnotation : TextMarkupAnnotation
{
	/// <summary>
	/// Returns type of an annotation
	/// </summary>
	public override AnnotationType Type { get { return AnnotationType.Highlight; } }

	/// <summary>
	/// Creates new instance of highlight annotation
	/// </summary>
	/// <param name="left">Left position on page</param>
	/// <param name="top">Top position on page</param>
	/// <param name="width">Width of annotation</param>
	/// <param name="height">Height of annotation</param>
	/// <param name="angle">Angle of text</param>
	public HighlightAnnotation(float left, float top, float width, float height, float angle)
		: base(new AnnotationGeometry(left, top, width, height, angle), null)
	{
		dictionary.Set(StringLookup.Get("", 61217), new PdfName2(StringLookup.Get("", 59989)));
	}

	/// <summary>
	/// Creates new instance of highlight annotation
	/// </summary>
	/// <param name="left">Left position on page</param>
	/// <param name="top">Top position on page</param>
	/// <param name="width">Width of annotation</param>
	/// <param name="height">Height of annotation</param>
	public HighlightAnnotation(float left, float top, float width, float height)
		: this(left, top, width, height, 0)
	{ }

	/// <summary>
	/// Creates new instance of highlight annotation
	/// </summary>
	/// <param name="boundingBox">Box of annotation</param>
	/// <param name="angle">Angle of text</param>
	public HighlightAnnotation(System.Drawing.RectangleF boundingBox, float angle)
		: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, angle)
	{ }

	/// <summary>
	/// Creates new instance of highlight annotation
	/// </summary>
	/// <param name="boundingBox">Box of annotation</param>
	public HighlightAnnotation(System.Drawing.RectangleF boundingBox)
		: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, 0)
	{ }

	internal HighlightAnnotation(PdfDictionary2 annot, IDocumentAccessor doc)
		:base(annot, doc)
	{}

	internal override Annotation CloneForPage(IDocumentAccessor doc, Page page)
	{
		if (linkedPage == null)
		{
			HighlightAnnotation clone = this;
			clone.SetDocument(doc);
			clone.SetPage(page, true);

			float left = Left;
			float top = Top;
			float width = Width;
			float height = Height;
			float angle = this.RotationAngle;
			Bounds = null;
			Bounds.Left = left;
			Bounds.Top = top;
			Bounds.Width = width;
			Bounds.Height = height;
			Bounds.Angle = angle;
			return clone;
		}

		PdfDictionary2 dict = DictionaryCloner.Clone(dictionary);
		AnnotationDictionaryWriter.CopyEntries(dictionary, dict);
		
		TextMarkupAnnotation.CopyPopup(dictionary, dict, linkedPage, page);

		HighlightAnnotation annot = new HighlightAnnotation(dict, doc);

		annot.SetPage(page, true);
		
		return annot;
	}
	
	internal override void SetDocument(IDocumentAccessor doc)
	{
		pageTree = doc;
	}
	internal override void RefreshAppearance()
	{
		dictionary.Remove(StringLookup.Get("", 62503));
	}

}
}

/// <summary>
/// Helper class that stores rotated rect (usefull for many annotations inside our lib)
/// </summary>
internal class AnnotationGeometry
{
	private float _left;
	private float _top;
	private float _width;
	private float _height;
	private float _angle;
	
	private readonly PdfArray _rotatedRect;
	private readonly Bytescout.PDF.Page _onpage = null;

	public float Left
	{
		get { return _left; }
		set
		{
			_left = value;
			UpdateRotatedRect();
		}
	}
	public float Top
	{
		get { return _top; }
		set
		{
			_top = value;
			UpdateRotatedRect();
		}
	}
	public float Width
	{
		get { return _width; }
		set
		{
			_width = value;
			UpdateRotatedRect();
		}
	}
	public float Height
	{
		get { return _height; }
		set
		{
			_height = value;
			UpdateRotatedRect();
		}
	}
	public float Angle
	{
		get { return _angle; }
		set
		{
			_angle = value;
			UpdateRotatedRect();
		}
	}
	internal PdfArray QuadPoints
	{
		get { return _rotatedRect; }
	}

	/// <summary>
	/// Creates new AnnotationGeometry instance
	/// </summary>
	/// <param name="left">Left position</param>
	/// <param name="top">Top position</param>
	/// <param name="width">Text width</param>
	/// <param name="height">Text height</param>
	/// <param name="angle">Angle of text</param>
	public AnnotationGeometry(float left, float top, float width, float height, float angle)
	{
		_left = left;
		_top = top;
		_width = width;
		_height = height;
		_angle = angle;
		
		_rotatedRect = new PdfArray();
		UpdateRotatedRect();
	}

	/// <summary>
	/// Creates new AnnotationGeometry instance
	/// </summary>
	/// <param name="left">Left position</param>
	/// <param name="top">Top position</param>
	/// <param name="width">Text width</param>
	/// <param name="height">Text height</param>
	public AnnotationGeometry(float left, float top, float width, float height)
	{
		_left = left;
		_top = top;
		_width = width;
		_height = height;
		_angle = 0;
		
		_rotatedRect = new PdfArray();
		UpdateRotatedRect();
	}

	internal AnnotationGeometry(PdfArray quadPoints, Bytescout.PDF.Page onpage)
	{
		this._rotatedRect = quadPoints;

		_onpage = onpage;

		if (quadPoints.Count != 8)
		{
			InitAngle_Width_Left_Heigth_Top();
			UpdateRotatedRect();
			return;
		}
		
		float[] rect = new float[8];
		
		for (int nP = 0; nP < 8; ++nP)
		{
			PdfNumber realPt = quadPoints[nP] as PdfNumber;
			if (realPt == null)
			{
				InitAngle_Width_Left_Heigth_Top();
				UpdateRotatedRect();
				return;
			}
			rect[nP] = (float)realPt.GetValue();
		}
		
		InitFromArray(rect);
	}

	private void UpdateRotatedRect()
	{
		PdfArray rect = _rotatedRect;
		rect.Clear();

		double fAngInRad = Angle * System.Math.PI / 180;

		#region Set odd points for rectangle
		double[] dRect = new double[8];
		
		dRect[6] = Left + Width * System.Math.Cos(fAngInRad) - Height * System.Math.Sin(fAngInRad);
		dRect[7] = Top + Width * System.Math.Sin(fAngInRad) + Height * System.Math.Cos(fAngInRad);
		dRect[4] = Left - Height * System.Math.Sin(fAngInRad);
		dRect[5] = Top + Height * System.Math.Cos(fAngInRad);
		dRect[2] = Left + Width * System.Math.Cos(fAngInRad);
		dRect[3] = Top + Width * System.Math.Sin(fAngInRad);
		
		dRect[0] = Left;
		dRect[1] = Top;
		
		if (_onpage != null)
		{
			for (int nI = 0; nI < 4; ++nI)
			{
				dRect[nI * 2] = dRect[nI * 2] + _onpage.MediaBox.Left;
				dRect[nI * 2 + 1] = _onpage.MediaBox.Bottom - dRect[nI * 2 + 1];
			}
		}
		
		#endregion
		
		for (int nI = 0; nI < 8; ++nI)
			_rotatedRect.Add(new PdfNumber((float)dRect[nI]));
	}

	private void InitAngle_Width_Left_Heigth_Top()
	{
		_angle = 0;
		_left = 0;
		_top = 0;
		_width = 0;
		_height = 0;
	}

	private void InitFromArray(float[] inpQuads)
	{
		if (_onpage != null)
		{
			for (int nP = 0; nP < 4; ++nP)
			{
				inpQuads[nP * 2] = inpQuads[nP * 2] - _onpage.MediaBox.Left;
				inpQuads[nP * 2 + 1] = _onpage.MediaBox.Bottom - inpQuads[nP * 2 + 1];
			}
		}

		_left = inpQuads[6];
		_top = inpQuads[7];
		//calculate width and height
		
		_width = (float)System.Math.Sqrt(
			(inpQuads[0] - inpQuads[2]) * (inpQuads[0] - inpQuads[2]) +
			(inpQuads[1] - inpQuads[3]) * (inpQuads[1] - inpQuads[3])
			);
		
		_height = (float)System.Math.Sqrt(
			(inpQuads[2] - inpQuads[4]) * (inpQuads[2] - inpQuads[4]) +
			(inpQuads[3] - inpQuads[5]) * (inpQuads[3] - inpQuads[5])
			);

		_angle = (float)(System.Math.Acos((inpQuads[4] - inpQuads[6]) / _width) * 180 / System.Math.PI);
	}
}
