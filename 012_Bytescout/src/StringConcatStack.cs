/*
 * Stack whose Push prepends any pendingText to the pushed object's text, pushes the joined
 * StringBuilder, and then clears pendingText.
 */
using System.Collections;
using System.Text;

#region StringConcatStack
internal class StringConcatStack : Stack 
{
    internal string pendingText = "";

	public StringConcatStack() {}

	public override void Push(object obj) 
	{
        // With no pending text the object is pushed unchanged; otherwise a StringBuilder is
        // pushed, not a string.
        if (this.pendingText != "")
        {
            StringBuilder operatorString = new StringBuilder();
            operatorString.Append(this.pendingText);
            operatorString.Append(obj.ToString());
            base.Push(operatorString);
            this.pendingText = "";
        }
        else
            base.Push(obj);
    }
}
#endregion
