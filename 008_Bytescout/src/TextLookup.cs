/*
 * Declares TextLookup's state as fields only: status flags, a counter, a name, a Uri, three
 * nested-type objects and a static string map.
 */
using System;
using System.Collections.Generic;

internal partial class TextLookup
{
	private bool enabled;
	public TextLookup.RequestOptions Options;
	public TextLookup.ResponseHandler Handler;
	public TextLookup.RetryPolicy Policy;
	private string name;
	private bool IsReady;
	private int count;
	private Uri Source;
	private bool pending;
	private bool IsCancelled;
	/// <summary>
	/// Static, so every TextLookup instance shares this one dictionary; with no initializer it
	/// stays null until something assigns it.
	/// </summary>
	private static Dictionary<string, string> SharedValues;
}
