class FontBuilder
{ // Class ice.FontStack
  // Fields
  private System.Collections.Stack fonts = new System.Collections.Stack();

  // Propertie
  public int Count
  { // ice.FontStack.Count
    get { return fonts.Count; }
  } // ice.FontStack.Count

  // Methods
  public void Push(Bytescout.Spreadsheet.SpreadsheetFont font)
  { // ice.FontStack.Push
    fonts.Push(font);
  } // ice.FontStack.Push
  public Bytescout.Spreadsheet.SpreadsheetFont Peek()
  { // ice.FontStack.Peek
    return (Bytescout.Spreadsheet.SpreadsheetFont) fonts.Peek();
  } // ice.FontStack.Peek
  public Bytescout.Spreadsheet.SpreadsheetFont Pop()
  { // ice.FontStack.Pop
    return (Bytescout.Spreadsheet.SpreadsheetFont) fonts.Pop();
  } // ice.FontStack.Pop
} // Class ice.FontStack
