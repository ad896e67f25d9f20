internal partial class CharLookup3 : ICharClassifier
{
  private static readonly ushort[] classTable;
  public int GetCharWidth(char c)
  {
    // Uses the char's code unit as index, so the table needs 65536 entries.
    return (int) CharLookup3.classTable[(int) c];
  }

  public CharLookup3()
  {
  }
}
