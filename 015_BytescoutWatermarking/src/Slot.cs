/// <summary>
/// Four ordered positions, First through Fourth, valued 0 to 3.
/// </summary>
internal enum Slot
{
   First,
   Second,
   Third,
   Fourth
}
