internal partial class IntegerConstant : ParseNode
{
  public IntegerConstant(int value)
  {
    this.index = value;
  }

  /// <summary>
  /// Produces the evaluation node for this parse node: an IntegerValue built from the stored
  /// integer.
  /// </summary>
  public override Node __n5af0acca57065538ce20fc86()
  {
    return new IntegerValue(this.index);
  }
}
