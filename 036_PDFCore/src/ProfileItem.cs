/*
 * Holds one named profile section as the loader builds it: key/value settings kept in the order
 * they were read, an optional list of string values that marks the section as a list, and a flag
 * set once the section has been applied.
 */
using System.Collections.Generic;

internal class ProfileItem
{
	private string name;
	private List<KeyValuePair<string, string>> settings = new List<KeyValuePair<string, string>>();
	private bool isApplied;
	private bool isList;
	private List<string> values = new List<string>();
	internal string Name
	{
		get
		{
			return this.name;
		}
		set
		{
			this.name = value;
		}
	}
	internal List<KeyValuePair<string, string>> Settings
	{
		get
		{
			return this.settings;
		}
		set
		{
			this.settings = value;
		}
	}
	internal bool IsApplied
	{
		get
		{
			return this.isApplied;
		}
		set
		{
			this.isApplied = value;
		}
	}
	internal bool IsList
	{
		get
		{
			return this.isList;
		}
		set
		{
			this.isList = value;
		}
	}
	internal List<string> Values
	{
		get
		{
			return this.values;
		}
		set
		{
			this.values = value;
		}
	}
}
