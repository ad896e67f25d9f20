/*
 * Plain data shapes that WidgetBuilder fills and Serializer writes out. A WidgetRecord carries
 * page metadata, form flags and optional extra fields and widgets, and a WidgetCollection holds
 * one WidgetField per accepted form field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal class WidgetRecord
{
	public int Count { get; set; }
	public string Subject { get; set; }
	public string Title { get; set; }
	public string Creator { get; set; }
	public string Producer { get; set; }
	public string CreationDate { get; set; }
	public string Content { get; set; }
	public string Keywords { get; set; }
	public string Author { get; set; }
	public bool IsLocked { get; set; }
	public bool HasContent { get; set; }
	/// <summary>
	/// Holds the first annotation's rectangle, or RectangleF.Empty when the page has no
	/// annotations.
	/// </summary>
	public RectangleF Bounds { get; set; }
	public string ModifiedText { get; set; }
	public int PageCount { get; set; }
	[Converter(typeof(ValueConverter))]
	public AnnotationStyle Style { get; set; }
	public bool IsReadOnly { get; set; }
	public bool IsRequired { get; set; }
	public bool IsMultiline { get; set; }
	public bool IsPassword { get; set; }
	public bool IsComb { get; set; }
	public bool IsNoExport { get; set; }
	public bool IsRichText { get; set; }
	public bool IsVisible { get; set; }
	[Serialize(Mode = SerializeMode.IgnoreNull)]
	public List<KeyValuePair<string, string>> ExtraFields { get; set; }
	[Serialize(Mode = SerializeMode.IgnoreNull)]
	public WidgetCollection Widgets { get; set; }
}

internal class WidgetCollection
{
	public WidgetCollection()
	{
		// Items starts as an empty list, so a new collection never holds null.
		Items = new List<WidgetField>();
	}

	public List<WidgetField> Items { get; set; }
}

internal class WidgetField
{
	/// <summary>
	/// ToWidgetList stores the position of the owning annotation in page.Annotations here.
	/// </summary>
	public int PageIndex { get; set; }
	public string Type { get; set; }
	public string FieldName { get; set; }
	public string Label { get; set; }
	/// <summary>
	/// Check boxes and radio buttons give "True" or "False", and list boxes give the selected
	/// values joined by commas.
	/// </summary>
	public string Value { get; set; }
	[Serialize(Mode = SerializeMode.IgnoreNull)]
	public string ExportValue { get; set; }
	public double Left { get; set; }
	public double Top { get; set; }
	public double Right { get; set; }
	public double Bottom { get; set; }
	[Serialize(Mode = SerializeMode.IgnoreNull)]
	public string[] ItemNames { get; set; }
	[Serialize(Mode = SerializeMode.IgnoreNull)]
	public string[] ItemValues { get; set; }
}
