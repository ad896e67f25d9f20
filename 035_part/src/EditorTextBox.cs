using System.Windows.Forms;

/// <summary>
/// The document text view: a rich text box whose Find goes to the next match after the selection, from the
/// top again after the last one.
/// </summary>
internal class EditorTextBox : RichTextBox
{
    public bool Find(string text, bool wholeWord, bool matchCase)
    {
        RichTextBoxFinds options = (wholeWord ? RichTextBoxFinds.WholeWord : RichTextBoxFinds.None) |
                                   (matchCase ? RichTextBoxFinds.MatchCase : RichTextBoxFinds.None);
        int found = Find(text, SelectionStart + SelectionLength, options);
        if (found < 0)
        {
            found = Find(text, 0, options);
        }

        return found >= 0;
    }
}
