using System.Collections;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// This class enumerates ranges which create the print area.
	/// </summary>
	public class Areas
	{
		#region Declarations
		private ArrayList presetRanges = new ArrayList();//stores Range objects
		#endregion Declarations

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Areas()
		{
		}

		#region Properties
		/// <summary>
		/// Get the requested range of the collection.
		/// </summary>
		public Range this[int index]
		{
			get{return (Range)presetRanges[index];}
		}
	
		/// <summary>
		/// The number of ranges within the collection.
		/// </summary>
		public int Count{get{return presetRanges.Count;}}
		#endregion Properties

		/// <summary>
		/// Enumerates the ranges of the collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return presetRanges.GetEnumerator();
		}

		/// <summary>
		/// Add a range into the collection.
		/// </summary>
		/// <param name="r">The range to add.</param>
		internal void AddArea(Range r)
		{
			presetRanges.Add(r);
		}
	}
}
