/// <summary>
/// List of codewords (or module widths) built by the encoders.
/// </summary>
internal class CodewordList : IntList
{
}
