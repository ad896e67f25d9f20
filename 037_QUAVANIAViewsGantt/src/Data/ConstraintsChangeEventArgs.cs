using System;

namespace QUAVANIA.Views.Gantt.Data
{
	/// <summary>
	/// 	<para>Represents an event raised when changes occur in one or more constraints.</para>
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	/// <seealso cref="IConstraintsContainer"/>
	public class ConstraintsChangeEventArgs : EventArgs
	{
		private ConstraintsAction _action;
		private bool _cancel;
		private IConstraint[] _constraints;
		private object _oldValue;
		private string _property;
		private bool _synthetic;
		private object _value;

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="ConstraintsChangeEventArgs"/>
		/// 	class.</para>
		/// </summary>
		public ConstraintsChangeEventArgs()
		{
			// The default constructor leaves Constraints null, so Constraint returns null.
			_action = ConstraintsAction.Reset;
		}

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="ConstraintsChangeEventArgs"/>
		/// 	class.</para>
		/// </summary>
		public ConstraintsChangeEventArgs(IConstraint constraint, ConstraintsAction action)
		{
			// A single constraint is wrapped in a one-element array so that Constraints and
			// Constraint behave the same way for both constructors.
			_constraints = new IConstraint[] {constraint};
			_action = action;
			_property = null;
			_value = null;
		}

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="ConstraintsChangeEventArgs"/>
		/// 	class.</para>
		/// </summary>
		public ConstraintsChangeEventArgs(IConstraint[] constraints, ConstraintsAction action)
		{
			_constraints = constraints;
			_action = action;
			_property = null;
			_value = null;
		}

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="ConstraintsChangeEventArgs"/>
		/// 	class.</para>
		/// </summary>
		public ConstraintsChangeEventArgs(IConstraint constraint, string propertyName, object value, object oldValue)
		{
			_constraints = new IConstraint[] {constraint};
			_action = ConstraintsAction.PropertyChange;
			_property = propertyName;
			_value = value;
			_oldValue = oldValue;
		}

		/// <summary>
		/// 	<para>Gets the action performed on the constraints.</para>
		/// </summary>
		public ConstraintsAction Action
		{
			get { return _action; }
		}

		/// <summary>
		/// Settable by handlers; the class only stores this flag and does not act on it.
		/// </summary>
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}

		/// <summary>
		/// Returns the first entry of Constraints, or null when that array is null or empty; any
		/// further constraints are reachable only through Constraints.
		/// </summary>
		public IConstraint Constraint
		{
			get
			{
				if ((_constraints != null) && (_constraints.Length > 0))
					return _constraints[0];
				return null;
			}
		}

		/// <summary>
		/// 	<para>Gets the constraints associated to this event.</para>
		/// </summary>
		public IConstraint[] Constraints
		{
			get { return _constraints; }
		}

		/// <summary>
		/// 	<para>Gets the old value for <see cref="Property"/>.</para>
		/// </summary>
		/// <remarks>This property is used when <see cref="ConstraintsChangeEventArgs.Action"/>
		/// is <see cref="ConstraintsAction.PropertyChange"/></remarks>
		public object OldValue
		{
			get { return _oldValue; }
		}

		/// <summary>
		/// 	<para>Gets the name of the <see cref="Constraint"/> property that was changed.</para>
		/// </summary>
		/// <remarks>This property is used when <see cref="ConstraintsChangeEventArgs.Action"/>
		/// is <see cref="ConstraintsAction.PropertyChange"/></remarks>
		public string Property
		{
			get { return _property; }
		}

		/// <summary>
		/// Settable by handlers; the class only stores this flag and leaves its meaning to the code
		/// that raises the event.
		/// </summary>
		public bool Synthetic
		{
			get { return _synthetic; }
			set { _synthetic = value; }
		}

		/// <summary>
		/// 	<para>Gets the new value for <see cref="Property"/>.</para>
		/// </summary>
		/// <remarks>This property is used when <see cref="ConstraintsChangeEventArgs.Action"/>
		/// is <see cref="ConstraintsAction.PropertyChange"/></remarks>
		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}
	}
}
