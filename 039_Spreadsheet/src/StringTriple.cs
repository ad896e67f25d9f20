/// <summary>
/// Holds three strings; the constructor stores key, version and arch in FirstValue, SecondValue and
/// ThirdValue.
/// </summary>
internal struct StringTriple
{
  public string ThirdValue;
  public string FirstValue;
  public string SecondValue;

  public StringTriple(string key, string version, string arch)
  {
    this.FirstValue = key;
    this.SecondValue = version;
    this.ThirdValue = arch;
  }
}
