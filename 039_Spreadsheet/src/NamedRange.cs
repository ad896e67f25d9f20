/// <summary>
/// Parse node for a range tied to a sheet. It wraps a RangeSet built from a node or from cells and
/// turns into its evaluation node through the range's muk.
/// </summary>
internal class NamedRange : ParseNode
{
  private RangeSet range;

  internal NamedRange(ParseNode node)
  {
    this.range = RangeSet.ovh(node);
  }

  public NamedRange(string sheetName, ParseNode node)
  {
    this.range = new RangeSet(new SheetNameRef(sheetName), (CellList) new CellListWrapper(node));
  }

  public NamedRange(string sheetName, Cells cells)
  {
    this.range = new RangeSet(new SheetNameRef(sheetName), (CellList) new CellListWrapper(cells));
  }

  public string SheetName
  {
    get
    {
      return this.range.adxy.adqk;
    }
  }

  /// <summary>
  /// Copies the range's cell list into a new array of parse nodes; an empty list yields an empty
  /// array.
  /// </summary>
  public ParseNode[] ToArray()
  {
    CellList cells = this.range.adxz;
    ParseNode[] nodes = new ParseNode[cells.Count];
    for (int index = 0; index != cells.Count; ++index)
      nodes[index] = cells[index];
    return nodes;
  }

  public override Node __n5af0acca57065538ce20fc86()
  {
    return this.range.muk();
  }
}
