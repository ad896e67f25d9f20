/// <summary>
/// Holds a snapshot and busy and dirty flags that any caller can read but only code in this
/// assembly can set.
/// </summary>
internal class StateHolder
{
	/// <summary>
	/// Stays null until a value is assigned through CurrentSnapshot.
	/// </summary>
	private Snapshot currentSnapshot;

	private bool isBusy;

	private bool isDirty;

	public Snapshot CurrentSnapshot
	{
		get
		{
			return currentSnapshot;
		}
		internal set
		{
			currentSnapshot = value;
		}
	}

	public bool IsBusy
	{
		get
		{
			return isBusy;
		}
		internal set
		{
			isBusy = value;
		}
	}

	public bool IsDirty
	{
		get
		{
			return isDirty;
		}
		internal set
		{
			isDirty = value;
		}
	}
}
