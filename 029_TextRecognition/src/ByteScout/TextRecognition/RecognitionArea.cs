using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ByteScout.TextRecognition
{
	/// <summary>
	/// The area to recognition class
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class RecognitionArea 
	{
		private readonly int mX;
		private readonly int mY;
		private readonly int mWidth;
		private readonly int mHeight;
		private readonly AreaRotation mRotation;
		private readonly OCRProposedContentType mProposedContentType;

		/// <summary>
		/// Gets x coord
		/// </summary>
		public int X  { get { return mX; } }
		/// <summary>
		/// Gets y coord
		/// </summary>
		public int Y  { get { return mY; } }
		/// <summary>
		/// Gets width
		/// </summary>
		public int Width  { get { return mWidth; } }
		/// <summary>
		/// Gets height
		/// </summary>
		public int Height  { get { return mHeight; } }
		/// <summary>
		/// Gets rotation
		/// </summary>
		public AreaRotation Rotation  { get { return mRotation; } }
		/// <summary>
		/// Gets the proposed content type
		/// </summary>
		public OCRProposedContentType ProposedContentType  { get { return mProposedContentType; } }
		/// <summary>
		/// Constructs the recognition area
		/// </summary>
		/// <param name="x">the x coord</param>
		/// <param name="y">the y coord</param>
		/// <param name="width">block width</param>
		/// <param name="height">block height</param>
		/// <param name="rotation">rotation degree value</param>
		/// <param name="proposedContentType">Proposed content type</param>
		public RecognitionArea(int x, int y, int width, int height, 
			AreaRotation rotation = AreaRotation.Rotate180FlipXY, 
			OCRProposedContentType proposedContentType = OCRProposedContentType.Auto)
		{
			mX = x;
			mY = y;
			mWidth = width;
			mHeight = height;
			mRotation = rotation;		
			mProposedContentType = proposedContentType;
		}
		/// <summary>
		/// Constructs the recognition area
		/// </summary>
		/// <param name="rectangle">rectangle</param>
		/// <param name="rotation">rotation degree value</param>
		/// <param name="proposedContentType">Proposed content type</param>
		public RecognitionArea(Rectangle rectangle, 
			AreaRotation rotation = AreaRotation.Rotate180FlipXY, 
			OCRProposedContentType proposedContentType = OCRProposedContentType.Auto)
		{
			mX = rectangle.X;
			mY = rectangle.Y;
			mWidth = rectangle.Width;
			mHeight = rectangle.Height;
			mRotation = rotation;
			mProposedContentType = proposedContentType;
		}

		protected bool Equals(RecognitionArea other)
		{
			return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height && Rotation == other.Rotation && ProposedContentType == other.ProposedContentType;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((RecognitionArea) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = X;
				hashCode = (hashCode * 397) ^ Y;
				hashCode = (hashCode * 397) ^ Width;
				hashCode = (hashCode * 397) ^ Height;
				hashCode = (hashCode * 397) ^ (int) Rotation;
				hashCode = (hashCode*397) ^ (int) ProposedContentType;
				return hashCode;
			}
		}
	}

	/// <summary>
	/// Recognition areas list class
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class RecognitionAreaList : IEnumerable
	{
		private readonly List<RecognitionArea> m_arrayList = new List<RecognitionArea>();
		/// <summary>
		/// Gets recognition area at specified index 
		/// </summary>
		// ReSharper disable once IntroduceOptionalParameters.Global
		public RecognitionArea this[int index]
		{
			get 
			{
				return m_arrayList[index];
			}
			set { m_arrayList[index] = value; }
		}
		/// <summary>
		/// Gets the total count of areas
		/// </summary>
		public int Count
		{ 
			get { return m_arrayList.Count; } 
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_arrayList.GetEnumerator();
		}

		/// <summary>
		/// Gets area as generic list
		/// </summary>
		/// <returns>generic list object</returns>
		[ComVisible(false)]
		public IList<RecognitionArea> GetGenericList()
		{
			return m_arrayList.GetRange(0, Count);
		}

		/// <summary>
		/// Adds the recognition area to the list
		/// </summary>
		/// <param name="x">the x coord</param>
		/// <param name="y">the y coord</param>
		/// <param name="width">block width</param>
		/// <param name="height">block height</param>
		/// <param name="rotation">rotation degree value</param>
		/// <param name="proposedContentType">Proposed content type</param>
		public void Add(int x, int y, int width, int height, 
			AreaRotation rotation = AreaRotation.Rotate180FlipXY,
			OCRProposedContentType proposedContentType = OCRProposedContentType.Auto)
		{
			m_arrayList.Add(new RecognitionArea(new Rectangle(x, y, width, height), rotation, proposedContentType));
		}
		
		/// <summary>
		/// Adds the recognition area to the list
		/// </summary>
		/// <param name="rectangle">Rectangle</param>
		/// <param name="rotation">Rotation</param>
		/// <param name="proposedContentType">Proposed content type</param>
		[ComVisible(false)]
		public void Add(Rectangle rectangle, 
			AreaRotation rotation = AreaRotation.Rotate180FlipXY,
			OCRProposedContentType proposedContentType = OCRProposedContentType.Auto)
		{
			m_arrayList.Add(new RecognitionArea(rectangle, rotation, proposedContentType));
		}
		
		/// <summary>
		/// Adds the recognition area to the list
		/// </summary>
		/// <param name="item">instance of the class</param>
		public void Add(RecognitionArea item)
		{
			m_arrayList.Add(item);
		}

		#region List operations
		
		/// <summary>
		/// Clears the list
		/// </summary>
		public void Clear()
		{
			m_arrayList.Clear();
		}

		internal bool Contains(RecognitionArea item)
		{
			return m_arrayList.Contains(item);
		}

		internal void CopyTo(RecognitionArea[] array, int arrayIndex)
		{
			m_arrayList.CopyTo(array, arrayIndex);
		}

		internal bool Remove(RecognitionArea item)
		{
			return m_arrayList.Remove(item);
		}

		internal int IndexOf(RecognitionArea item)
		{
			return m_arrayList.IndexOf(item);
		}

		internal void Insert(int index, RecognitionArea item)
		{
			m_arrayList.Insert(index, item);
		}

		internal void RemoveAt(int index)
		{
			m_arrayList.RemoveAt(index);
		}
		#endregion
	}
}
