/*
 * Declares an interface whose implementers expose one Changed event of type EventHandler.
 */
using System;

internal interface INotifyChanged
{
	event global::System.EventHandler Changed;
}
