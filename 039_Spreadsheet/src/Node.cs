/*
 * Holds one entry of a linked binary tree: a comparable key, an arbitrary value, a mark flag, and
 * links to the left child, right child and parent. Every property is a plain get/set with no
 * checks, so callers must keep the links consistent.
 */
using System;

internal class Node
{
    public const bool FalseValue = false;
    public const bool TrueValue = true;
    /// <summary>
    /// Typed as IComparable so nodes can be ordered through CompareTo; it stays null until set.
    /// </summary>
    private IComparable key;
    private object value;
    private bool isMarked;
    private Node left;
    private Node right;
    private Node parent;
    public IComparable Key
    {
        get
        {
            return this.key;
        }
        set
        {
            this.key = value;
        }
    }
    public object Value
    {
        get
        {
            return this.value;
        }
        set
        {
            this.value = value;
        }
    }
    public bool IsMarked
    {
        get
        {
            return this.isMarked;
        }
        set
        {
            this.isMarked = value;
        }
    }
    public Node Left
    {
        get
        {
            return this.left;
        }
        set
        {
            this.left = value;
        }
    }
    public Node Right
    {
        get
        {
            return this.right;
        }
        set
        {
            this.right = value;
        }
    }
    public Node Parent
    {
        get
        {
            return this.parent;
        }
        set
        {
            this.parent = value;
        }
    }

    /// <summary>
    /// A new node starts unmarked with every link null, as a detached leaf.
    /// </summary>
    public Node()
    {
        this.IsMarked = false;
    }


}
