/// <summary>
/// Last-in-first-out stack of ConstantToken values, with a membership test by record type.
/// </summary>
class OperatorStack
{ // Class ice.XCellStack
    // Fields
    private System.Collections.Stack tokens = new System.Collections.Stack();

    // Properties
    public int Count
    { // ice.XCellStack.Count
        get { return tokens.Count; }
    } // ice.XCellStack.Count

    // Methods
    public bool Contains(EventCode code)
    { // ice.XCellStack.Contains
        // Works on a snapshot array in pop order, top first, comparing each token's recordType
        // with the given code; an empty stack returns false.
        object[] r = tokens.ToArray();
        for (int i = 0; i < r.Length; i++)
        {
            if (code == ((ConstantToken)r[i]).recordType)
                return true;
        }

        return false;
    } // ice.XCellStack.Contains
    public void Push(ConstantToken token)
    { // ice.XCellStack.Push
        tokens.Push(token);
    } // ice.XCellStack.Push
    public ConstantToken Peek()
    { // ice.XCellStack.Peek
        // Peek and Pop throw InvalidOperationException on an empty stack.
        return (ConstantToken)tokens.Peek();
    } // ice.XCellStack.Peek
    public ConstantToken Pop()
    { // ice.XCellStack.Pop
        return (ConstantToken)tokens.Pop();
    } // ice.XCellStack.Pop
} // Class ice.XCellStack
