using System;
using System.Data;

namespace QUAVANIA.Views.Gantt.Data
{
	/// <summary>
	/// 	<para>Represents event arguments for <see cref="GanttModelAdapter"/>.</para>
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	public class GanttModelAdapterEventArgs : EventArgs
	{
		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="GanttModelAdapterEventArgs"/>
		/// 	class.</para>
		/// </summary>
		/// <param name="row">A <see cref="DataRow"/> object.</param>
		/// <param name="entity">The entity associated to the <see cref="DataRow"/> object.</param>
		public GanttModelAdapterEventArgs(DataRow row, object entity)
		{
			// Both values are stored as given, without null checks, and cannot be changed after
			// construction.
			_row = row;
			_entity = entity;
		}

		/// <summary>
		/// 	<para>Gets the DataRow object associated to this event argument.</para>
		/// </summary>
		public DataRow DataRow
		{
			get { return _row; }
		}

		/// <summary>
		/// 	<para>Gets the entity associated to the <see cref="DataRow"/> of this event argument.</para>
		/// </summary>
		public object Entity
		{
			get { return _entity; }
		}

		/// <summary>
		/// The entity is kept as object, so handlers must cast it to the type the adapter
		/// associates with the row.
		/// </summary>
		private object _entity;
		private DataRow _row;
	}
}
