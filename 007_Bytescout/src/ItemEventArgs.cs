/*
 * Event arguments that carry one chain node, fixed at construction and read-only.
 */
using System;

internal class ItemEventArgs : EventArgs
{
	private readonly IChainNode item;

	public IChainNode Item => item;

	public ItemEventArgs(IChainNode item)
	{
		this.item = item;
	}
}
