using System;
using System.Data;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace QUAVANIA.Views.Gantt.Data
{
	[Designer("QUAVANIA.Views.Gantt.Data.Design.GenericGanttModelAdapterDesigner")]
	[DefaultProperty("GanttModel")]
	[Description("Enables to connect a DataSet and a Gantt data model.")]
	public class GenericGanttModelAdapter : System.ComponentModel.Component
	{
		#region Nested types

		#region ColumnMapping

		[TypeConverter(typeof(ColumnMappingConverter))]
		public class ColumnMapping
		{
			#region Fields

			private string _columnName;
			private string _propertyName;

			#endregion Fields
			#region Constructors

			/// <summary>
			/// The parameterless constructor supplies placeholder names so a mapping added in the
			/// property grid is visible and editable.
			/// </summary>
			public ColumnMapping() 
			{
				_columnName = "ColumnName";
				_propertyName = "PropertyName";
			}

			public ColumnMapping(string columnName, string propertyName)
			{
				_columnName = columnName;
				_propertyName = propertyName;
			}
			
			#endregion Constructors

			/// <summary>
			/// Returns a string representation for this column mapping.
			/// </summary>
			/// <remarks>
			/// Column mappings are (column name, property name) tuples.
			/// </remarks>
			public override string ToString()
			{
				return "(" + _columnName  + " <-> " + _propertyName + ")";
			}

			#region Properties

			/// <summary>
			/// Gets or sets the name of the table column.
			/// </summary>
			public string ColumnName
			{
				get { return _columnName; }
				set { _columnName = value; }
			}

			/// <summary>
			/// Gets or sets the name of the activity/constraint/resource/reservation property.
			/// </summary>
			public string PropertyName
			{
				get { return _propertyName; }
				set { _propertyName = value; }
			}

			#endregion Properties
		}

		#endregion ColumnMapping
		#region ColumnMappingConverter

		internal class ColumnMappingConverter : TypeConverter
		{
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				return (destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType));
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (value is ColumnMapping)
				{
					ColumnMapping mapping = (ColumnMapping)value;
					if (destinationType == typeof(string))
						return mapping.ToString();
					// Generates a call to the two-string constructor in designer code, so each
					// mapping in a list round-trips through serialization.
					if (destinationType == typeof(InstanceDescriptor))
					{
						Type[] types = new Type[2];
						types[0] = typeof(string);
						types[1] = typeof(string);
						ConstructorInfo ctor = typeof(ColumnMapping).GetConstructor(types);
						if (ctor != null)
							return new InstanceDescriptor(ctor, new object[] { mapping.ColumnName, mapping.PropertyName });
					} 
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
		#endregion ColumnMappingConverter

		#region IndexInParentComparer

		/// <summary>
		/// Sorts (row, model object) pairs by the row's stored position; subclasses pick the
		/// activity or resource index column.
		/// </summary>
		abstract class IndexInParentComparer : IComparer
		{
			public IndexInParentComparer(GenericGanttModelAdapter adapter)
			{
				_adapter = adapter;
			}

			protected abstract int GetIndex(DataRow row);

			public int Compare(object o1, object o2)
			{
				DictionaryEntry pair1 = (DictionaryEntry)o1;
				DataRow row1 = pair1.Key as DataRow;

				DictionaryEntry pair2 = (DictionaryEntry)o2;
				DataRow row2 = pair2.Key as DataRow;

				int index1 = GetIndex(row1);
				int index2 = GetIndex(row2);

				// Rows with no index (-1) sort after every indexed row, so unindexed rows are
				// appended behind the ordered ones rather than displacing them.
				if (index1 < 0)
					index1 = int.MaxValue;
				if (index2 < 0)
					index2 = int.MaxValue;

				// Only the index is compared, not the parent, so rows of different parents
				// interleave; that is harmless because each row is inserted into its own parent's
				// collection afterwards.
				return index1.CompareTo(index2);
			}

			protected GenericGanttModelAdapter _adapter;
		}

		#endregion IndexInParentComparer
		#region ActivityIndexComparer

		class ActivityIndexComparer : IndexInParentComparer
		{
			public ActivityIndexComparer(GenericGanttModelAdapter adapter) : base(adapter)
			{}

			protected override int GetIndex(DataRow row)
			{
				return _adapter.GetActivityIndex(row);
			}
		}
		
		#endregion ActivityIndexComparer
		#region ResourceIndexComparer

		class ResourceIndexComparer : IndexInParentComparer
		{
			public ResourceIndexComparer(GenericGanttModelAdapter adapter) : base(adapter)
			{}

			protected override int GetIndex(DataRow row)
			{
				return _adapter.GetResourceIndex(row);
			}
		}

		#endregion ResourceIndexComparer

		#endregion Nested types

		#region Fields

		private string _activitiesTableName = "";
		private string _activityIDColumnName = "";
		private string _activityIndexColumnName = "";
		private string _activityParentIDColumnName = "";
		private List<ColumnMapping> _activityProperties = new List<ColumnMapping>();
		private string _constraintFromActivityIDColumnName = "";
		private List<ColumnMapping> _constraintProperties = new List<ColumnMapping>();
		private string _constraintsTableName = "";
		private string _constraintToActivityIDColumnName = "";
		private string _reservationActivityIDColumnName = "";
		private List<ColumnMapping> _reservationProperties = new List<ColumnMapping>();
		private string _reservationResourceIDColumnName = "";
		private string _reservationsTableName = "";
		private string _resourceIDColumnName = "";
		private string _resourceIndexColumnName = "";
		private string _resourceParentIDColumnName = "";
		private List<ColumnMapping> _resourceProperties = new List<ColumnMapping>();
		private string _resourcesTableName = "";
		private ActivityIndexComparer _activityComparer;
		private ResourceIndexComparer _resourceComparer;

		/// <summary>
		/// A SQL expression to filter the activities.
		/// </summary>
		public string ActivityFilterExpression = string.Empty;

		#endregion Fields
		#region Events

		[Category("Fill"),
		 Description("Occurs when a data row is being filled.")
		]
		public event GanttModelAdapterEventHandler RowFilled;

		[Category("Update"),
		 Description("Occurs when the Gantt model has been updated using a table row.")
		]
		public event GanttModelAdapterEventHandler RowUpdated;

		#endregion Events
		#region Constructors

		public GenericGanttModelAdapter()
		{
			// The comparers keep a reference to this adapter so they can read its index column
			// names at sort time.
			_activityComparer = new ActivityIndexComparer(this);
			_resourceComparer = new ResourceIndexComparer(this);
		}

		#endregion Constructors
		#region Properties

		#region Activity Mapping
		[Category("Activities Mapping"),
		 DefaultValue(""),
		 Description("The name for the activities table.")
		]
		public string ActivitiesTableName
		{
			get { return _activitiesTableName; }
			set { _activitiesTableName = value; }
		}

		[Category("Activities Mapping"),
		 DefaultValue(""),
		 Description("The name for the activity ID column.")
		]
		public string ActivityIDColumnName
		{
			get { return _activityIDColumnName; }
			set { _activityIDColumnName = value; }
		}

		[Category("Activities Mapping"),
		 DefaultValue(""),
		 Description("The name for the activity index column.")
		]
		public string ActivityIndexColumnName
		{
			get { return _activityIndexColumnName; }
			set { _activityIndexColumnName = value; }
		}

		[Category("Activities Mapping"),
		 DefaultValue(""),
		 Description("The name for the activity parent ID column.")
		]
		public string ActivityParentIDColumnName
		{
			get { return _activityParentIDColumnName; }
			set { _activityParentIDColumnName = value; }
		}

		[Category("Activities Mapping"),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		 Description("The mapping between activity properties and table columns.")
		]
		public List<ColumnMapping> ActivityProperties
		{
			get { return _activityProperties; }
		}

		#endregion Activity Mapping
		#region Constraint Mapping
		[Category("Constraints Mapping"),
		 DefaultValue(""),
		 Description("The name for the constraints table.")
		]
		public string ConstraintsTableName
		{
			get { return _constraintsTableName; }
			set { _constraintsTableName= value; }
		}

		[Category("Constraints Mapping"),
		 DefaultValue(""),
		 Description("The name for the constraint from activity ID column.")
		]
		public string ConstraintFromActivityIDColumnName
		{
			get { return _constraintFromActivityIDColumnName; }
			set { _constraintFromActivityIDColumnName = value; }
		}

		[Category("Constraints Mapping"),
		 DefaultValue(""),
		 Description("The name for the constraint to activity ID column.")
		]
		public string ConstraintToActivityIDColumnName
		{
			get { return _constraintToActivityIDColumnName; }
			set { _constraintToActivityIDColumnName = value; }
		}

		[Category("Constraints Mapping"),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		 Description("The mapping between constraint properties and table columns.")
		]
		public List<ColumnMapping> ConstraintProperties
		{
			get { return _constraintProperties; }
		}

		#endregion Constraint Mapping
		#region Resource Mapping
		[Category("Resources Mapping"),
		 DefaultValue(""),
		 Description("The name for the resources table.")
		]
		public string ResourcesTableName
		{
			get { return _resourcesTableName; }
			set { _resourcesTableName = value; }
		}

		[Category("Resources Mapping"),
		 DefaultValue(""),
		 Description("The name for the resource ID column.")
		]
		public string ResourceIDColumnName
		{
			get { return _resourceIDColumnName; }
			set { _resourceIDColumnName = value; }
		}

		[Category("Resources Mapping"),
		 DefaultValue(""),
		 Description("The name for the resource index column.")
		]
		public string ResourceIndexColumnName
		{
			get { return _resourceIndexColumnName; }
			set { _resourceIndexColumnName = value; }
		}

		[Category("Resources Mapping"),
		 DefaultValue(""),
		 Description("The name for the resource parent ID column.")
		]
		public string ResourceParentIDColumnName
		{
			get { return _resourceParentIDColumnName; }
			set { _resourceParentIDColumnName = value; }
		}

		[Category("Resources Mapping"),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		 Description("The mapping between resource properties and table columns.")
		]
		public List<ColumnMapping> ResourceProperties
		{
			get { return _resourceProperties; }
		}

		#endregion Resource Mapping
		#region Reservation Mapping
		[Category("Reservations Mapping"),
		 DefaultValue(""),
		 Description("The name for the reservations table.")
		]
		public string ReservationsTableName
		{
			get { return _reservationsTableName; }
			set { _reservationsTableName= value; }
		}

		[Category("Reservations Mapping"),
		 DefaultValue(""),
		 Description("The name for the reservation activity ID column.")
		]
		public string ReservationActivityIDColumnName
		{
			get { return _reservationActivityIDColumnName; }
			set { _reservationActivityIDColumnName = value; }
		}

		[Category("Reservations Mapping"),
		 DefaultValue(""),
		 Description("The name for the reservation resource ID column.")
		]
		public string ReservationResourceIDColumnName
		{
			get { return _reservationResourceIDColumnName; }
			set { _reservationResourceIDColumnName = value; }
		}

		[Category("Reservations Mapping"),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		 Description("The mapping between reservation properties and table columns.")
		]
		public List<ColumnMapping> ReservationProperties
		{
			get { return _reservationProperties; }
		}

		#endregion Reservation Mapping
		[Category("Data"),
		 Description("The Gantt data model connected to the adapter."),
		 DefaultValue(null),
		]
		public IGanttModel GanttModel
		{
			get { return _model; }
			set
			{
				// The Disposed handler is moved from the old model to the new one, so the adapter
				// never keeps a reference to a model that has been disposed.
				if (_model is IComponent)
               ((IComponent)_model).Disposed -= new EventHandler(DetachModel);
				_model = value;
				if (_model is IComponent)
               ((IComponent)_model).Disposed += new EventHandler(DetachModel);
			}
		}

		[Category("Data"),
		 DefaultValue(false),
		 Description("Indicates whether activities with a zero duration should be interpreted as milestones.")
		]
		public bool AutoMilestone
		{
			get { return _autoMilestone; }
			set { _autoMilestone = value; }
		}

		#endregion Properties
		#region Methods

		internal static void CheckModifiedRow(DataRow row)
		{
			bool modified = false;
			foreach (DataColumn column in row.Table.Columns)
			{
				// A row with no Original version (for example one added since the last
				// AcceptChanges) counts as modified, so it is never accepted here.
				object oldValue = row.HasVersion(DataRowVersion.Original) ? row[column, DataRowVersion.Original] : null;
				// Object.Equals on boxed values compares by value, so an int 5 matches a
				// reassigned int 5, but values of different boxed types never match.
				if (oldValue == null || ! oldValue.Equals(row[column]))
				{
					modified = true;
					break;
				}
			}
			if (! modified)
				row.AcceptChanges();
		}

		/// <summary>
		/// Converts a value to a valid value for the column.
		/// </summary>
		/// <param name="column">The target column.</param>
		/// <param name="value">A value.</param>
		/// <param name="pd">An optional property descriptor. This parameter is used to provide type conversion if appropriate.</param>
		/// <returns>A value that is compatible with the data type of the column.</returns>
		/// <exception cref="InvalidCastException">
		/// The value cannot be converted to the type of the column.
		/// </exception>

		protected virtual object ConvertValueToColumn(DataColumn column, object value, PropertyDescriptor pd)
		{
			// A null property value is stored as DBNull, so a nullable column is needed for any
			// mapped property that can be null.
			if (value == null)
				return DBNull.Value;

			// Conversion via the property's TypeConverter is tried only when the value's type does
			// not already fit the column, and only when a descriptor is given; the fixed ID, index
			// and parent columns pass none.
			if (! column.DataType.IsAssignableFrom(value.GetType()) && 
				 pd != null && pd.Converter != null && pd.Converter.CanConvertTo(column.DataType))
			{
				value = pd.Converter.ConvertTo(value, column.DataType);
			}

			// This check is made again after conversion, so a converter that returns a value of
			// the wrong type still fails here.
			if (! column.DataType.IsAssignableFrom(value.GetType()))
				throw new InvalidCastException("DataColumn and Property types differs for column.");

			return value;
		}

		void DetachModel(object sender, EventArgs e)
		{
			// Clearing through the property also unhooks this handler from the disposed model.
			GanttModel = null;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Setting the model to null on dispose detaches the Disposed handler so the model no
			// longer references this adapter.
			GanttModel = null;
		}

		/// <summary>
		/// Fills tables (activities, resources, constraints and reservations) filling the corponding dataset.
		/// </summary>
		/// <exception cref="System.NullReferenceException">GanttModel is null.</exception>
		public void Fill(System.Data.DataSet dataset)
		{
			// Fill copies model to tables and so needs a model; the tables themselves are optional
			// and skipped when not found.
			if (_model == null)
				throw new System.NullReferenceException("GanttModelAdapter.Fill: GanttModel cannot be null !");

			// Activities

			DataTable table = GetTableForActivities(dataset);
			// A table name that is empty or not in the dataset makes the indexer return null, so
			// that part of the copy is skipped.
			if (table != null)
				FillActivities(table);

			// Resources

			table = GetTableForResources(dataset);
			if (table != null)
				FillResources(table);

			// Constraints

			table = GetTableForConstraints(dataset);
			if (table != null)
				FillConstraints(table);

			// Reservations

			table = GetTableForReservations(dataset);
			if (table != null)
				FillReservations(table);
		}

		/// <summary>
		/// Provides the table for tasks using the current table mapping.
		/// </summary>
		/// <param name="dataset">The target dataset.</param>
		protected virtual DataTable GetTableForActivities(DataSet dataset)
		{
			return dataset.Tables[ActivitiesTableName];
		}

		/// <summary>
		/// Provides the table for constraints using the current table mapping.
		/// </summary>
		/// <param name="dataset">The target dataset.</param>
		protected virtual DataTable GetTableForConstraints(DataSet dataset)
		{
			return dataset.Tables[ConstraintsTableName];
		}

		/// <summary>
		/// Provides the table for reservation using the current table mapping.
		/// </summary>
		/// <param name="dataset">The target dataset.</param>
		protected virtual DataTable GetTableForReservations(DataSet dataset)
		{
			return dataset.Tables[ReservationsTableName];
		}

		/// <summary>
		/// Provides the table for resources using the current table mapping.
		/// </summary>
		/// <param name="dataset">The target dataset.</param>
		protected virtual DataTable GetTableForResources(DataSet dataset)
		{
			return dataset.Tables[ResourcesTableName];
		}


		/// <summary>
		/// Fills a table with activities information.
		/// </summary>
		/// <remarks>
		/// The table is filled according to the current column mapping. Activities are all read 
		/// from the root activity collection and recursively added in child tables.
		/// </remarks>
		/// <param name="table">The target table.</param>
		private void FillActivities(DataTable table)
		{
			// Prepare for the filling.

			table.BeginLoadData();

			// Build the ref table mapping ActivityModel -> DataRow

			System.Collections.Hashtable map = new System.Collections.Hashtable();
			System.Collections.ArrayList deletedRows = new System.Collections.ArrayList();
            IEnumerable rows;
            if (!String.IsNullOrEmpty(ActivityFilterExpression))
               rows = (IEnumerable)table.Select(ActivityFilterExpression);
            else
               rows = (IEnumerable)table.Rows;
			// Rows whose ID no longer matches a model activity are deleted; rows that do match are
			// reused so their row state reflects only real changes.
			foreach (DataRow row in rows)
			{
				IActivity activity = FindActivity(row);
				if (activity != null)
					map[activity] = row;
				else
					deletedRows.Add(row);
			}

			// Remove all rows not valid in the model

			foreach (DataRow row in deletedRows)
				row.Delete();

			// Add missing rows and delete unused rows

			FillActivities(_model.Activities, table, map);

			// Close the filling up.

			table.EndLoadData();
		}

		private void FillActivities(IActivityCollection activities, DataTable table, System.Collections.Hashtable htable)
		{
			int index = 0;
			foreach (IActivity activity in activities)
			{
				// Reference existing row or create one.

				DataRow row = htable[activity] as DataRow;
				if (row == null)
					row = table.NewRow();
					
				// Fill usual columns.

				FillActivity(row, activity, index++);

				// Add new rows to the table and mark modified rows.

				if (row.RowState == DataRowState.Detached)
					table.Rows.Add(row);
				else if (row.RowState == DataRowState.Modified)
					CheckModifiedRow(row);
								
				// Recursively fill sub-activities.

				if (activity.ChildActivities.Count != 0)
					FillActivities(activity.ChildActivities, table, htable);
			}
		}

		/// <summary>
		/// Fills a data row for the specified activity.
		/// </summary>
		/// <remarks>
		/// Columns are filled using property values; the name of the target columns is read from the 
		/// properties provided as mapping.
		/// </remarks>
		/// <param name="row">The row to fill.</param>
		/// <param name="activity">The activity object to copy.</param>
		/// <param name="index">The index of the activity in its parent collection.</param>
		protected virtual void FillActivity(DataRow row, IActivity activity, int index)
		{
			// The ID column is mandatory (true), while the index and parent columns are optional
			// and skipped when absent.
			SetColumnValue(row, ActivityIDColumnName, activity.ID, true);

			SetColumnValue(row, ActivityIndexColumnName, index);

			// Root items store an empty string as parent ID, which the update path reads back as
			// "no parent".
			string parentID = activity.Parent != null ? activity.Parent.ID : "";
			SetColumnValue(row, ActivityParentIDColumnName, parentID);

			foreach (ColumnMapping mapping in _activityProperties)
			{
				SetColumnValue(row, mapping.ColumnName, activity, mapping.PropertyName);
			}
			GanttModelAdapterEventArgs e = new GanttModelAdapterEventArgs(row, activity);
			OnRowFilled(e);
		}

		/// <summary>
		/// Fills a data row for the specified constraint.
		/// </summary>
		/// <remarks>
		/// Columns are filled using property values; the name of the target columns is read from the 
		/// properties provided as mapping.
		/// </remarks>
		/// <param name="row">The row to fill.</param>
		/// <param name="constraint">The constraint object to copy.</param>
		protected virtual void FillConstraint(DataRow row, IConstraint constraint)
		{
			SetColumnValue(row, ConstraintFromActivityIDColumnName, constraint.FromActivity.ID, true);
			SetColumnValue(row, ConstraintToActivityIDColumnName, constraint.ToActivity.ID, true);

			foreach (ColumnMapping mapping in _constraintProperties)
			{
				SetColumnValue(row, mapping.ColumnName, constraint, mapping.PropertyName);
			}
			GanttModelAdapterEventArgs e = new GanttModelAdapterEventArgs(row, constraint);
			OnRowFilled(e);
		}

		private void FillConstraints(DataTable table)
		{
			// Prepare for the filling.

			table.BeginLoadData();

			// Build the ref table mapping ConstraintModel -> DataRow

			System.Collections.Hashtable map = new System.Collections.Hashtable();
			System.Collections.ArrayList deletedRows = new System.Collections.ArrayList();
			foreach (DataRow row in table.Rows)
			{
				IConstraint constraint = FindConstraint(row);
				if (constraint != null)
					map[constraint] = row;
				else
					deletedRows.Add(row);
			}

			// Remove all rows not valid in the model

			foreach (DataRow row in deletedRows)
				row.Delete();

			// Add missing rows and delete unused rows

			FillConstraints(_model.Constraints, table, map);

			// Close the filling up.

			table.EndLoadData();
		}

		private void FillConstraints(IConstraintCollection constraints, DataTable table, System.Collections.Hashtable htable)
		{
			foreach (IConstraint constraint in constraints)
			{
				// Reference existing row or create one.

				DataRow row = htable[constraint] as DataRow;
				if (row == null)
					row = table.NewRow();
					
				// Fill usual columns.

				FillConstraint(row, constraint);

				// Add new rows to the table and mark modified rows.

				if (row.RowState == DataRowState.Detached)
					table.Rows.Add(row);
				else if (row.RowState == DataRowState.Modified)
					CheckModifiedRow(row);
			}
		}

		/// <summary>
		/// Fills a data row for the specified reservation.
		/// </summary>
		/// <remarks>
		/// Columns are filled using property values; the name of the target columns is read from the 
		/// properties provided as mapping.
		/// </remarks>
		/// <param name="row">The row to fill.</param>
		/// <param name="reservation">The reservation object to copy.</param>
		protected virtual void FillReservation(DataRow row, IReservation reservation)
		{
			SetColumnValue(row, ReservationActivityIDColumnName, reservation.Activity.ID, true);
			SetColumnValue(row, ReservationResourceIDColumnName, reservation.Resource.ID, true);

			foreach (ColumnMapping mapping in _reservationProperties)
			{
				SetColumnValue(row, mapping.ColumnName, reservation, mapping.PropertyName);
			}
			GanttModelAdapterEventArgs e = new GanttModelAdapterEventArgs(row, reservation);
			OnRowFilled(e);
		}

		private void FillReservations(DataTable table)
		{
			// Prepare for the filling.

			table.BeginLoadData();

			// Build the ref table mapping ReservationModel -> DataRow

			System.Collections.Hashtable map = new System.Collections.Hashtable();
			System.Collections.ArrayList deletedRows = new System.Collections.ArrayList();
			foreach (DataRow row in table.Rows)
			{
				IReservation reservation = FindReservation(row);
				if (reservation != null)
					map[reservation] = row;
				else
					deletedRows.Add(row);
			}

			// Remove all rows not valid in the model

			foreach (DataRow row in deletedRows)
				row.Delete();

			// Add missing rows and delete unused rows

			FillReservations(_model.Reservations, table, map);

			// Close the filling up.

			table.EndLoadData();
		}

		private void FillReservations(IReservationCollection reservations, DataTable table, System.Collections.Hashtable htable)
		{
			foreach (IReservation reservation in reservations)
			{
				// Reference existing row or create one.

				DataRow row = htable[reservation] as DataRow;
				if (row == null)
					row = table.NewRow();
					
				// Fill usual columns.

				FillReservation(row, reservation);

				// Add new rows to the table and mark modified rows.

				if (row.RowState == DataRowState.Detached)
					table.Rows.Add(row);
				else if (row.RowState == DataRowState.Modified)
					CheckModifiedRow(row);
			}
		}

		/// <summary>
		/// Fills a data row for the specified resource.
		/// </summary>
		/// <remarks>
		/// Columns are filled using property values; the name of the target columns is read from the 
		/// properties provided as mapping.
		/// </remarks>
		/// <param name="row">The row to fill.</param>
		/// <param name="resource">The resource object to copy.</param>
		/// <param name="index">The index of the resource in its parent collection.</param>
		protected virtual void FillResource(DataRow row, IResource resource, int index)
		{
			SetColumnValue(row, ResourceIDColumnName, resource.ID, true);

			SetColumnValue(row, ResourceIndexColumnName, index);

			string parentID = resource.Parent != null ? resource.Parent.ID : "";
			SetColumnValue(row, ResourceParentIDColumnName, parentID);

			foreach (ColumnMapping mapping in _resourceProperties)
			{
				SetColumnValue(row, mapping.ColumnName, resource, mapping.PropertyName);
			}
			GanttModelAdapterEventArgs e = new GanttModelAdapterEventArgs(row, resource);
			OnRowFilled(e);
		}

		private void FillResources(DataTable table)
		{
			// Prepare for the filling.

			table.BeginLoadData();

			// Build the ref table mapping ResourceModel -> DataRow

			System.Collections.Hashtable map = new System.Collections.Hashtable();
			System.Collections.ArrayList deletedRows = new System.Collections.ArrayList();
			foreach (DataRow row in table.Rows)
			{
				IResource resource = FindResource(row);
				if (resource != null)
					map[resource] = row;
				else
					deletedRows.Add(row);
			}

			// Remove all rows not valid in the model

			foreach (DataRow row in deletedRows)
				row.Delete();

			// Add missing rows and delete unused rows

			FillResources(_model.Resources, table, map);

			// Close the filling up.

			table.EndLoadData();
		}

		private void FillResources(IResourceCollection resources, DataTable table, System.Collections.Hashtable htable)
		{
			int index = 0;
			foreach (IResource resource in resources)
			{
				// Reference existing row or create one.

				DataRow row = htable[resource] as DataRow;
				if (row == null)
					row = table.NewRow();
					
				// Fill usual columns.

				FillResource(row, resource, index++);

				// Add new rows to the table and mark modified rows.

				if (row.RowState == DataRowState.Detached)
					table.Rows.Add(row);
				else if (row.RowState == DataRowState.Modified)
					CheckModifiedRow(row);
								
				// Recursively fill sub-resource.

				if (resource.ChildResources.Count != 0)
					FillResources(resource.ChildResources, table, htable);
			}
		}


		/// <summary>
		/// Provides the activity model that corresponds to some row in an activity table.
		/// </summary>
		private IActivity FindActivity(DataRow row)
		{
			return FindActivity(row, DataRowVersion.Current);
		}

		private IActivity FindActivity(string id)
		{
			// An empty or null ID never reaches the model lookup, so rows without an ID are
			// treated as unmatched.
			if (id != null && id.Length != 0)
				return GanttModel.FindActivity(id);
			return null;
		}

		/// <summary>
		/// Provides the activity model that corresponds to some row version in an activity table.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="version">The data row version.</param>
		protected virtual IActivity FindActivity(DataRow row, DataRowVersion version)
		{
			string id = GetActivityID(row, version);
			return FindActivity(id);
		}

		/// <summary>
		/// Provides the constraint model that corresponds to some row in a constraint table.
		/// </summary>
		private IConstraint FindConstraint(DataRow row)
		{
			return FindConstraint(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Provides the constraint model that corresponds to some row version in a constraint table.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="version">The data row version.</param>
		protected virtual IConstraint FindConstraint(DataRow row, DataRowVersion version)
		{
			string fromId = GetConstraintFromActivityID(row, version);
			string toId = GetConstraintToActivityID(row, version);
			return FindConstraint(fromId, toId);
		}

		private IConstraint FindConstraint(string fromId, string toId)
		{
			// Both ends must be non-empty; a half-filled constraint row is treated as unmatched
			// and deleted on Fill.
			if (fromId != null && fromId.Length != 0 &&
				 toId != null && toId.Length != 0)
				return GanttModel.FindConstraint(fromId, toId);
			return null;
		}

		/// <summary>
		/// Provides the activity model referenced by a constraint model for its "from" activity.
		/// </summary>
		private IActivity FindFromActivity(DataRow row)
		{
			return FindFromActivity(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Provides the activity model referenced by a constraint model for its "from" activity.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="version">The data row version.</param>
		protected virtual IActivity FindFromActivity(DataRow row, DataRowVersion version)
		{
			string id = GetConstraintFromActivityID(row, version);
			return FindActivity(id);
		}

		/// <summary>
		/// Provides the reservation model that corresponds to some row in a reservation table.
		/// </summary>
		private IReservation FindReservation(DataRow row)
		{
			return FindReservation(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Provides the reservation model that corresponds to some row version in a reservation table.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="version">The data row version.</param>
		protected virtual IReservation FindReservation(DataRow row, DataRowVersion version)
		{
			string activityID = GetReservationActivityID(row, version);
			string resourceID = GetReservationResourceID(row, version);
			return FindReservation(activityID, resourceID);
		}

		private IReservation FindReservation(string activityID, string resourceID)
		{
			// Both identifiers must be non-empty; otherwise the row counts as unmatched.
			if (activityID != null && activityID.Length != 0 &&
				 resourceID != null && resourceID.Length != 0)
				return GanttModel.FindReservation(activityID, resourceID);
			return null;
		}


		/// <summary>
		/// Provides the activity model referenced by a reservation model for its activity.
		/// </summary>
		private IActivity FindReservationActivity(DataRow row)
		{
			return FindReservationActivity(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Provides the activity model referenced by a reservation model for its activity.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="version">The data row version.</param>
		protected virtual IActivity FindReservationActivity(DataRow row, DataRowVersion version)
		{
			string id = GetReservationActivityID(row, version);
			return FindActivity(id);
		}

		/// <summary>
		/// Provides the resource model referenced by a reservation model for its resource.
		/// </summary>
		private IResource FindReservationResource(DataRow row)
		{
			return FindReservationResource(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Provides the resource model referenced by a reservation model for its resource.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="version">The data row version.</param>
		protected virtual IResource FindReservationResource(DataRow row, DataRowVersion version)
		{
			string id = GetReservationResourceID(row, version);
			return FindResource(id);
		}

		/// <summary>
		/// Provides the resource model that corresponds to some row in a resource table.
		/// </summary>
		private IResource FindResource(DataRow row)
		{
			return FindResource(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Provides the resource model that corresponds to some row version in a resource table.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="version">The data row version.</param>
		protected virtual IResource FindResource(DataRow row, DataRowVersion version)
		{
			string id = GetResourceID(row, version);
			return FindResource(id);
		}

		private IResource FindResource(string id)
		{
			if (id != null && id.Length != 0)
				return GanttModel.FindResource(id);
			return null;
		}

		/// <summary>
		/// Provides the activity model referenced by a constraint model for its "To" activity.
		/// </summary>
		private IActivity FindToActivity(DataRow row)
		{
			return FindToActivity(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Provides the activity model referenced by a constraint model for its "To" activity.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="version">The data row version.</param>
		protected virtual IActivity FindToActivity(DataRow row, DataRowVersion version)
		{
			string id = GetConstraintToActivityID(row, version);
			return FindActivity(id);
		}


		/// <summary>
		/// Returns the identifier for a data row version.
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual string GetActivityID(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ActivityIDColumnName];
			// The ID column is required for matching rows to model objects, so its absence throws
			// instead of returning null.
			if (column == null)
				throw new ArgumentException("Column " + ActivityIDColumnName + " not found !");
	 
			return GetDataRowString(row, column, version);
		}

		/// <summary>
		/// Returns the index for the current data row version. 
		/// </summary>
		/// <param name="row">A data row.</param>
		private int GetActivityIndex(DataRow row)
		{
			return GetActivityIndex(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Returns the index for a data row version. 
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual int GetActivityIndex(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ActivityIndexColumnName];
			// A missing index column is not an error: every row then sorts as unindexed and is
			// appended in table order.
			if (column == null)
				return -1;
	 
			if (row.IsNull(column, version))
				return -1;
			// The cast requires the index column to hold Int32; a column of another numeric type
			// throws InvalidCastException here.
			return (int)row[column, version];
		}

		/// <summary>
		/// Returning null from an override skips sorting, and items are then inserted in table
		/// order.
		/// </summary>
		protected virtual IComparer GetComparerForActivities()
		{
			return _activityComparer;
		}

		protected virtual IComparer GetComparerForResources()
		{
			return _resourceComparer;
		}

		/// <summary>
		/// Sorts the list while keeping items that compare equal in their original order.
		/// </summary>
		private static void StableSort(ArrayList list, IComparer comparer)
		{
			object[] items = list.ToArray();
			int[] order = new int[items.Length];
			for (int i = 0; i < order.Length; i++)
				order[i] = i;
			Array.Sort(order, delegate(int a, int b)
			{
				int result = comparer.Compare(items[a], items[b]);
				return result != 0 ? result : a.CompareTo(b);
			});
			for (int i = 0; i < order.Length; i++)
				list[i] = items[order[i]];
		}

		/// <summary>
		/// Returns the constraint "from" identifier for a data row version.
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual string GetConstraintFromActivityID(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ConstraintFromActivityIDColumnName];
			if (column == null)
				throw new ArgumentException("Column " + ConstraintFromActivityIDColumnName + " not found !");
	 
			return GetDataRowString(row, column, version);
		}

		/// <summary>
		/// Returns the constraint "to" identifier for a data row version.
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual string GetConstraintToActivityID(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ConstraintToActivityIDColumnName];
			if (column == null)
				throw new ArgumentException("Column " + ConstraintToActivityIDColumnName + " not found !");
	 
			return GetDataRowString(row, column, version);
		}

		/// <summary>
		/// Deleted rows yield null rather than throwing, because reading the Current version of a
		/// deleted row raises an exception; callers then treat the row as having no matching model
		/// object.
		/// </summary>
		private string GetDataRowString(DataRow row, DataColumn column, DataRowVersion version)
		{
			if (row.RowState == DataRowState.Deleted)
				return null;

			// A DBNull cell becomes an empty string through ToString, so a null cell and an empty
			// cell both count as "no identifier" for the Find helpers, which reject empty ids.
			object value = row[column, version];
			if (value == null)
				return null;
			return value.ToString();
		}

		/// <summary>
		/// Returns the parent identifier for the current row version. 
		/// </summary>
		/// <param name="row">A data row.</param>
		private string GetParentActivityID(DataRow row)
		{
			return GetParentActivityID(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Returns the parent identifier for a data row version. 
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual string GetParentActivityID(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ActivityParentIDColumnName];
			// A missing parent column yields an empty string, which places every row at the root;
			// a flat table without hierarchy is allowed.
			if (column == null)
				return string.Empty;
	 
			return GetDataRowString(row, column, version);
		}

		/// <summary>
		/// Returns the parent identifier for the current row version. 
		/// </summary>
		/// <param name="row">A data row.</param>
		private string GetParentResourceID(DataRow row)
		{
			return GetParentResourceID(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Returns the parent identifier for a data row version. 
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual string GetParentResourceID(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ResourceParentIDColumnName];
			if (column == null)
				return string.Empty;
	 
			return GetDataRowString(row, column, version);
		}

		/// <summary>
		/// Returns the reservation activity identifier for a data row version.
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual string GetReservationActivityID(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ReservationActivityIDColumnName];
			if (column == null)
				throw new ArgumentException("Column " + ReservationActivityIDColumnName + " not found !");
	 
			return GetDataRowString(row, column, version);
		}

		/// <summary>
		/// Returns the reservation resource identifier for a data row version.
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual string GetReservationResourceID(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ReservationResourceIDColumnName];
			if (column == null)
				throw new ArgumentException("Column " + ReservationResourceIDColumnName + " not found !");
	 
			return GetDataRowString(row, column, version);
		}

		/// <summary>
		/// Returns the identifier for a data row version.
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual string GetResourceID(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ResourceIDColumnName];
			if (column == null)
				throw new ArgumentException("Column " + ResourceIDColumnName + " not found !");
	 
			return GetDataRowString(row, column, version);
		}

		/// <summary>
		/// Returns the index for the current data row version. 
		/// </summary>
		/// <param name="row">A data row.</param>
		private int GetResourceIndex(DataRow row)
		{
			return GetResourceIndex(row, DataRowVersion.Current);
		}

		/// <summary>
		/// Returns the index for a data row version. 
		/// </summary>
		/// <param name="row">A data row.</param>
		/// <param name="version">A data row version.</param>
		protected virtual int GetResourceIndex(DataRow row, DataRowVersion version)
		{
			DataColumn column = row.Table.Columns[ResourceIndexColumnName];
			if (column == null)
				return -1;
	 
			if (row.IsNull(column, version))
				return -1;
			return (int)row[column, version];
		}

		/// <summary>
		/// Raises the RowFilled event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnRowFilled(GanttModelAdapterEventArgs e)
		{
			if (RowFilled != null)
				RowFilled(this, e);
		}

		/// <summary>
		/// Raises the RowUpdated event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnRowUpdated(GanttModelAdapterEventArgs e)
		{
			if (RowUpdated != null)
				RowUpdated(this, e);
		}

		private void SetColumnValue(DataRow row, string columnName, object value)
		{
			SetColumnValue(row, columnName, value, false);
		}

		private void SetColumnValue(DataRow row, string columnName, object value, bool mandatory)
		{
			DataColumn column = row.Table.Columns[columnName];
			if (column != null)
				row[column] = ConvertValueToColumn(column, value, null);
			else if (mandatory)
				throw new ArgumentException("Column " + columnName + " not found !");
		}

		/// <summary>
		/// Mapped columns and properties are always required when filling; a mapping naming a
		/// missing column or property throws.
		/// </summary>
		private void SetColumnValue(DataRow row, string columnName, object obj, string property)
		{
			DataColumn column = row.Table.Columns[columnName];
			if (column == null)
				throw new ArgumentException("Column " + columnName + " not found !");
	 
			// Properties are resolved through TypeDescriptor, so custom descriptors added for the
			// object are found as well as ordinary CLR properties.
			PropertyDescriptor pd =  TypeDescriptor.GetProperties(obj)[property];
			if (pd == null)
				throw new MissingMemberException("Property " + property + " not found !");

			object value = pd.GetValue(obj);
			row[column] = ConvertValueToColumn(column, value, pd);
		}

		private void SetPropertyValue(object obj, string propertyName, DataRow row, string columnName)
		{
			SetPropertyValue(obj, propertyName, row, columnName, false);
		}

		/// <summary>
		/// Unlike the Fill direction, a missing column or property is ignored unless mandatory, so
		/// optional mappings may name columns absent from a given table.
		/// </summary>
		private void SetPropertyValue(object obj, string propertyName, DataRow row, string columnName, bool mandatory)
		{
			DataColumn column = row.Table.Columns[columnName];
			if (column == null)
			{
				if (mandatory)
					throw new ArgumentException("Column " + columnName + " not found !");
			}
			else
			{
				PropertyDescriptor pd =  TypeDescriptor.GetProperties(obj)[propertyName];
				if (pd == null)
				{
					if (mandatory)
						throw new MissingMemberException("Property " + propertyName + " not found !");
				}
				else
				{
					object value = row[column];
					SetValueFromColumn(obj, pd, value, column);
				}
			}
		}

		/// <summary>
		/// Copies a value from a column into a property.
		/// </summary>
		/// <param name="obj">The object to set.</param>
		/// <param name="pd">The target property.</param>
		/// <param name="value">The value to copy or DBNull.Value .</param>
		/// <param name="column">The source column.</param>
		protected virtual void SetValueFromColumn(object obj, PropertyDescriptor pd, object value, DataColumn column)
		{
			// DBNull is written as null without a type check; for a value-type property the
			// descriptor decides what happens with null.
			if (value == DBNull.Value)
			{
				pd.SetValue(obj, null);
			}
			else
			{
				// The converter is chosen by the column's declared type, not by the runtime
				// value's type.
				if (pd != null && ! pd.PropertyType.IsAssignableFrom(column.DataType) && 
					 pd.Converter != null && pd.Converter.CanConvertFrom(column.DataType))
				{
					value = pd.Converter.ConvertFrom(value);
				}

				// Property may be created only with expression (e.g. DependencyProperty)
				if (value == null || pd.PropertyType.IsAssignableFrom(value.GetType())) 
					pd.SetValue(obj, value);
			}
		}
   

		/// <summary>
		/// The designer uses these to omit empty mapping lists from generated code; the lists
		/// themselves are serialized by content.
		/// </summary>
		private bool ShouldSerializeActivityProperties()
		{
			return _activityProperties.Count != 0;
		}

		private bool ShouldSerializeConstraintProperties()
		{
			return _constraintProperties.Count != 0;
		}

		private bool ShouldSerializeReservationProperties()
		{
			return _reservationProperties.Count != 0;
		}

		private bool ShouldSerializeResourceProperties()
		{
			return _resourceProperties.Count != 0;
		}

		/// <summary>
		/// Updates the Gantt model using the information from a dataset.
		/// </summary>
		/// <exception cref="System.NullReferenceException">GanttModel is null.</exception>
		public void Update(System.Data.DataSet dataset)
		{
			if (_model == null)
				throw new System.NullReferenceException("GanttModelAdapter.Update : GanttModel cannot be null !");

			// BeginUpdate and EndUpdate bracket all four table updates, and the finally block
			// ensures EndUpdate runs even if a missing column or property throws midway.
			_model.BeginUpdate();
			try
			{
				// Activities

				DataTable table = GetTableForActivities(dataset);
				if (table != null)
					UpdateActivities(table);

				// Resources

				table = GetTableForResources(dataset);
				if (table != null)
					UpdateResources(table);

				// Constraints

				table = GetTableForConstraints(dataset);
				if (table != null)
					UpdateConstraints(table);

				// Reservations

				table = GetTableForReservations(dataset);
				if (table != null)
					UpdateReservations(table);
			}
			finally
			{
				_model.EndUpdate();
			}
		}

		/// <summary>
		/// Updates the Gantt model using the information from an activity table.
		/// </summary>
		private void UpdateActivities(DataTable table)
		{
			// The root collection is cleared first, so Update rebuilds the whole activity tree
			// from the table; model activities with no row are lost.
			_model.Activities.Clear();

			// Sort rows using their parent-id and index columns as criteria.

			System.Collections.ArrayList pairs = new System.Collections.ArrayList();
			System.Collections.Hashtable ids = new System.Collections.Hashtable();
         IEnumerable rows;
         if (!String.IsNullOrEmpty(ActivityFilterExpression))
            rows = (IEnumerable)table.Select(ActivityFilterExpression);
         else
            rows = (IEnumerable)table.Rows;
         foreach (DataRow row in rows)
			{
				if (row.RowState == DataRowState.Deleted)
					continue;
				IActivity activity = _model.NewActivity();

				UpdateActivity(activity, row);

				pairs.Add(new System.Collections.DictionaryEntry(row, activity));
				// Every row is turned into an activity and registered by ID before any parenting
				// happens, so a child can find its parent regardless of row order. Duplicate IDs
				// keep the last row in the lookup table.
				if (activity.ID != null && activity.ID.Length != 0) 
					ids[activity.ID] = activity;
			}

			// Sorting by index before insertion is what makes the clamped Insert below produce the
			// stored order; without it, a row with index 5 inserted before its index-2 sibling
			// would land in the wrong place.
			IComparer comparer = GetComparerForActivities();
			if (comparer != null)
				StableSort(pairs, comparer);

			// For each row find an activity that correponds to the -Puted parent id. When it is found the
			// actitity is added to the parent's child collection. When such a parent do not exist the
			// activity is added to the root activity collection.

			foreach (DictionaryEntry pair in pairs)
			{
				DataRow row = pair.Key as DataRow;
				IActivity activity = pair.Value as IActivity;

				IActivity parent = null;
				string parentID = GetParentActivityID(row);
				if (parentID != null && parentID.Length != 0)
					parent = ids[parentID] as IActivity;

				IActivityCollection activities = parent != null ? parent.ChildActivities : _model.Activities;
				int index = GetActivityIndex(row);
				// A missing index (-1) appends at the end; a stored index past the current count
				// is clamped, so an index of 7 with 3 siblings inserts at position 3. Because rows
				// are sorted by index first, siblings end up in ascending index order even when
				// the stored indexes have gaps.
				index = index == -1 ? activities.Count : Math.Min(index, activities.Count);
				activities.Insert(index, activity);
			}
		}

		/// <summary>
		/// Copies the information from a data row into an existing activity model.
		/// </summary>
		/// <remarks>
		/// Preset columns are used to initialize activity properties; the name of the source columns is 
		/// read from the mapping.
		/// </remarks>
		/// <param name="activity">The activity model to update.</param>
		/// <param name="row">The row from where information are read.</param>
		protected virtual void UpdateActivity(IActivity activity, DataRow row)
		{
			SetPropertyValue(activity, "ID", row, ActivityIDColumnName, true);

			foreach (ColumnMapping mapping in _activityProperties)
			{
				SetPropertyValue(activity, mapping.PropertyName, row, mapping.ColumnName);
			}
			if (AutoMilestone)
			{
				// The milestone flag is computed after the mapped properties are copied, so it
				// sees the Duration read from the row.
				activity.Milestone = activity.Duration.Ticks == 0;
			}

			GanttModelAdapterEventArgs e = new GanttModelAdapterEventArgs(row, activity);
			OnRowUpdated(e);
		}

		/// <summary>
		/// Copies the information from a data row into an existing constraint model.
		/// </summary>
		/// <remarks>
		/// Preset columns are used to initialize constraint properties; the name of the source columns is 
		/// read from the mapping.
		/// </remarks>
		/// <param name="constraint">The constraint model to update.</param>
		/// <param name="row">The row from where information are read.</param>
		protected virtual void UpdateConstraint(IConstraint constraint, DataRow row)
		{
			foreach (ColumnMapping mapping in _constraintProperties)
			{
				SetPropertyValue(constraint, mapping.PropertyName, row, mapping.ColumnName);
			}
			GanttModelAdapterEventArgs e = new GanttModelAdapterEventArgs(row, constraint);
			OnRowUpdated(e);
		}

		/// <summary>
		/// Updates the Gantt model using the information from a constraint table.
		/// </summary>
		private void UpdateConstraints(DataTable table)
		{
			// Constraints are rebuilt from scratch and resolved against activities, so
			// UpdateActivities must run before this; Update calls them in that order.
			_model.Constraints.Clear();

			List<IConstraint> newConstraints = new List<IConstraint>();

			foreach (DataRow row in table.Rows)
			{
				IActivity fromActivity = FindFromActivity(row);
				IActivity toActivity = FindToActivity(row);
				// Rows naming an unknown or empty activity on either end are skipped silently
				// rather than raising an error.
				if (fromActivity != null && toActivity != null)
				{
					// Every constraint is created as EndToStart; a different type only comes
					// through a ConstraintProperties mapping that sets it afterwards.
					IConstraint constraint = _model.NewConstraint(fromActivity, toActivity, ConstraintType.EndToStart);
					UpdateConstraint(constraint, row);
					newConstraints.Add(constraint);
				}
			}

			// Constraints are collected first and added in one AddRange call rather than one at a
			// time.
			_model.Constraints.AddRange(newConstraints.ToArray());
		}

		/// <summary>
		/// Copies the information from a data row into an existing reservation model.
		/// </summary>
		/// <remarks>
		/// Preset columns are used to initialize reservation properties; the name of the source columns is 
		/// read from the mapping.
		/// </remarks>
		/// <param name="reservation">The reservation model to update.</param>
		/// <param name="row">The row from where information are read.</param>
		protected virtual void UpdateReservation(IReservation reservation, DataRow row)
		{
			foreach (ColumnMapping mapping in _reservationProperties)
			{
				SetPropertyValue(reservation, mapping.PropertyName, row, mapping.ColumnName);
			}
			GanttModelAdapterEventArgs e = new GanttModelAdapterEventArgs(row, reservation);
			OnRowUpdated(e);
		}

		/// <summary>
		/// Updates the Gantt model using the information from a reservation table.
		/// </summary>
		private void UpdateReservations(DataTable table)
		{
			// Reservations depend on both activities and resources, so they must be updated after
			// both; Update keeps that order.
			_model.Reservations.Clear();

			List<IReservation> newReservations = new List<IReservation>();

			foreach (DataRow row in table.Rows)
			{
				IActivity activity = FindReservationActivity(row);
				IResource resource = FindReservationResource(row);
				// A reservation row whose activity or resource cannot be found is skipped
				// silently.
				if (activity != null && resource != null)
				{
					IReservation reservation = _model.NewReservation(activity, resource);
					UpdateReservation(reservation, row);
					newReservations.Add(reservation);
				}
			}

			_model.Reservations.AddRange(newReservations.ToArray());
		}

		/// <summary>
		/// Copies the information from a data row into an existing resource model.
		/// </summary>
		/// <remarks>
		/// Preset columns are used to initialize resource properties; the name of the source columns is 
		/// read from the mapping.
		/// </remarks>
		/// <param name="resource">The resource model to update.</param>
		/// <param name="row">The row from where information are read.</param>
		protected virtual void UpdateResource(IResource resource, DataRow row)
		{
			SetPropertyValue(resource, "ID", row, ResourceIDColumnName, true);

			foreach (ColumnMapping mapping in _resourceProperties)
			{
				SetPropertyValue(resource, mapping.PropertyName, row, mapping.ColumnName);
			}
			GanttModelAdapterEventArgs e = new GanttModelAdapterEventArgs(row, resource);
			OnRowUpdated(e);
		}

		/// <summary>
		/// Updates the Gantt model using the information from a resource table.
		/// </summary>
		private void UpdateResources(DataTable table)
		{
			_model.Resources.Clear();

			// Sort rows using their parent-id and index columns as criteria.

			System.Collections.ArrayList pairs = new System.Collections.ArrayList();
			System.Collections.Hashtable ids = new System.Collections.Hashtable();
			foreach (DataRow row in table.Rows)
			{
				if (row.RowState == DataRowState.Deleted)
					continue;
				IResource resource = _model.NewResource();

				UpdateResource(resource, row);

				pairs.Add(new System.Collections.DictionaryEntry(row, resource));
				if (resource.ID != null && resource.ID.Length != 0) 
					ids[resource.ID] = resource;
			}

			IComparer comparer = GetComparerForResources();
			if (comparer != null)
				StableSort(pairs, comparer);

			// For each row find an resource that correponds to the -Puted parent id. When it is found the
			// resource is added to the parent's child collection. When such a parent do not exist the
			// resource is added to the root resource collection.

			foreach (DictionaryEntry pair in pairs)
			{
				DataRow row = pair.Key as DataRow;
				IResource resource = pair.Value as IResource;

				IResource parent = null;
				string parentID = GetParentResourceID(row);
				if (parentID != null && parentID.Length != 0)
					parent = ids[parentID] as IResource;

				IResourceCollection resources = parent != null ? parent.ChildResources : _model.Resources;
				int index = GetResourceIndex(row);
				index = index == -1 ? resources.Count : Math.Min(index, resources.Count);
				resources.Insert(index, resource);
			}
		}

		#endregion Methods

		#region Data members

		private bool _autoMilestone;
		private IGanttModel _model;
		#endregion Data members
	}
}
