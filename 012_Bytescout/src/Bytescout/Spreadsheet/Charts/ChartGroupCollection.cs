/*
 * Keeps ChartGroup objects in insertion order; groups are added only through the internal
 * AddGroup, so outside code can count, index and enumerate them but not add any.
 */
using System.Collections;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of ChartGroupCollection.
	/// </summary>
	public class ChartGroupCollection : IEnumerable
	{

		ArrayList m_groups = new ArrayList();
		
		public ChartGroupCollection()
		{
		}
		
		public int Count
		{
			get
			{
				return m_groups.Count;
			}
		}
		
		public ChartGroup this[int index]
		{
			get
			{
				return (ChartGroup)m_groups[index];
			}
		}
		
		internal void AddGroup(ChartGroup item)
		{
			m_groups.Add(item);
		}
		
		public IEnumerator GetEnumerator()
		{
			return m_groups.GetEnumerator();
		}
	}
}
