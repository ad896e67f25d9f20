namespace ByteScout.TextRecognition
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The level of the recognized objects.
	/// </summary>
	public enum OCRObjectType
	{
		Paragraph,
		Block,
		Line,
		Word,
		Symbol
	}

	/// <summary>
	/// A recognized object: its level, bounds on the page, text, confidence and color.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class OCRObject
	{
		public OCRObjectType ObjectType { get; set; }

		public int X { get; set; }

		public int Y { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public string Text { get; set; }

		public float Confidence { get; set; }

		public Color Color { get; set; }

		internal int CenterX => X + Width / 2;

		internal int CenterY => Y + Height / 2;

		public OCRObject(OCRObjectType objectType, int x, int y, int width, int height, string text, float confidence, Color color)
		{
			ObjectType = objectType;
			X = x;
			Y = y;
			Width = width;
			Height = height;
			Text = text;
			Confidence = confidence;
			Color = color;
		}

		public override string ToString()
		{
			return Text;
		}
	}

	/// <summary>
	/// The list of recognized objects.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class OCRObjectList : IEnumerable
	{
		private readonly List<OCRObject> m_list = new List<OCRObject>();

		public OCRObject this[int index] => m_list[index];

		public int Count => m_list.Count;

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		[ComVisible(false)]
		public IList<OCRObject> GetGenericList()
		{
			return m_list.GetRange(0, Count);
		}

		internal void Add(OCRObjectType objectType, int x, int y, int width, int height, string text, float confidence, Color color)
		{
			m_list.Add(new OCRObject(objectType, x, y, width, height, text, confidence, color));
		}

		/// <summary>
		/// Sorts the objects in reading order: objects whose vertical centers differ by at most
		/// <paramref name="yTolerance"/> of the row height form a row, rows go top down and objects
		/// left to right; starts closer than <paramref name="xTolerance"/> of the width count as equal.
		/// </summary>
		internal void SortWithTolerance(float xTolerance, float yTolerance)
		{
			var byY = new List<OCRObject>(m_list);
			byY.Sort((a, b) => a.CenterY.CompareTo(b.CenterY));

			var rows = new List<List<OCRObject>>();
			List<OCRObject> row = null;
			OCRObject rowFirst = null;
			foreach (var item in byY)
			{
				if (row == null || System.Math.Abs(item.CenterY - rowFirst.CenterY) > yTolerance * System.Math.Max(1, rowFirst.Height))
				{
					row = new List<OCRObject>();
					rows.Add(row);
					rowFirst = item;
				}

				row.Add(item);
			}

			m_list.Clear();
			foreach (var r in rows)
			{
				for (int i = 1; i < r.Count; i++)
				{
					var item = r[i];
					int j = i - 1;
					while (j >= 0 && IsAfter(r[j], item, xTolerance))
					{
						r[j + 1] = r[j];
						j--;
					}
					r[j + 1] = item;
				}
				m_list.AddRange(r);
			}
		}

		private static bool IsAfter(OCRObject a, OCRObject b, float xTolerance)
		{
			if (System.Math.Abs(a.X - b.X) <= xTolerance * System.Math.Min(a.Width, b.Width))
				return a.Y > b.Y;
			return a.X > b.X;
		}
	}
}
