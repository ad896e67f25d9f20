using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class AnnotationInfo
	{
		private readonly string type;

		private readonly string name;

		private readonly string title;

		private readonly string content;

		private readonly System.Drawing.RectangleF bounds;

		public string Type => type;

		public string Name => name;

		public string Title => title;

		public string Content => content;

		[ComVisible(false)]
		public System.Drawing.RectangleF Bounds => bounds;

		/// <summary>
		/// Bounds is hidden from COM, so X, Y, Width and Height give COM clients the rectangle's
		/// parts.
		/// </summary>
		public float X => Bounds.X;

		public float Y => Bounds.Y;

		public float Width => Bounds.Width;

		public float Height => Bounds.Height;

		internal AnnotationInfo(string type, string name, string title, string content, System.Drawing.RectangleF bounds)
		{
			this.type = type;
			this.name = name;
			this.title = title;
			this.content = content;
			this.bounds = bounds;
		}

		public override string ToString()
		{
			// The format string comes from Messages.beri and receives Type, Name, Title, Content
			// and Bounds as arguments 0 to 4.
			return string.Format(Messages.beri("\0", 59823), new object[5] { Type, Name, Title, Content, Bounds });
		}
	}
}
