/*
 * Carries the details of one change to a Gantt activity tree to event handlers. The constructor
 * used fixes the action: Reset by default, PropertyChange with a property name and new and old
 * values, or Move with both parents and both indexes. Handlers can set Cancel, Synthetic,
 * TimeEvent and Value after construction.
 */
using System;

namespace QUAVANIA.Views.Gantt.Data
{
	public class ActivitiesChangeEventArgs : EventArgs
	{
		private ActivitiesAction _action;
		private IActivity _activity;
		private bool _cancel;
		private IActivity[] _children;
		private int _index;
		private int _oldIndex;
		private object _oldValue;
		private string _property;
		private bool _synthetic;
		private bool _timeEvent;
		private object _value;

		/// <summary>
		/// Chains to the one-activity constructor, giving a Reset action with a null activity.
		/// </summary>
		public ActivitiesChangeEventArgs()
			: this(null)
		{
		}

		public ActivitiesChangeEventArgs(IActivity activity)
			: this(ActivitiesAction.Reset, activity)
		{
		}

		public ActivitiesChangeEventArgs(ActivitiesAction action, IActivity activity)
		{
			_action = action;
			_activity = activity;
		}

		public ActivitiesChangeEventArgs(ActivitiesAction action, IActivity activity, int index, IActivity[] children)
		{
			_action = action;
			_activity = activity;
			_index = index;
			_children = children;
		}

		public ActivitiesChangeEventArgs(IActivity activity, string propertyName, object value, object oldValue)
		{
			_action = ActivitiesAction.PropertyChange;
			_activity = activity;
			_children = null;
			_property = propertyName;
			_value = value;
			_oldValue = oldValue;
			// TimeEvent is set only for these four time property names. Any other property leaves
			// it false unless a handler sets it later.
			if (_property == "StartTime" || _property == "EndTime" || _property == "TimeInterval" || _property == "Duration")
				_timeEvent = true;
		}

		public ActivitiesChangeEventArgs(IActivity activity, IActivity oldParent, int oldIndex, IActivity newParent, int index)
		{
			_action = ActivitiesAction.Move;
			_activity = activity;
			_index = index;
			_oldIndex = oldIndex;
			// Packs both parents into Children: the old parent at slot 0 and the new parent at
			// slot 1. OldParent and NewParent read these two slots.
			_children = new IActivity[] {oldParent, newParent};
		}

		public ActivitiesAction Action
		{
			get { return _action; }
		}

		public IActivity Activity
		{
			get { return _activity; }
		}

		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}

		public IActivity[] Children
		{
			get { return _children; }
		}

		public int Index
		{
			get { return _index; }
		}

		public IActivity NewParent
		{
			// Reads slot 1 of Children, which only the Move constructor fills with the new parent.
			get { return _children[1]; }
		}

		public int OldIndex
		{
			get { return _oldIndex; }
		}

		public IActivity OldParent
		{
			get { return _children[0]; }
		}

		public object OldValue
		{
			get { return _oldValue; }
		}

		public string Property
		{
			get { return _property; }
		}

		public bool Synthetic
		{
			get { return _synthetic; }
			set { _synthetic = value; }
		}

		public bool TimeEvent
		{
			get { return _timeEvent; }
			set { _timeEvent = value; }
		}

		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}
	}
}
