/// <summary>
/// Holds a key and an IV; Clone copies both arrays, so neither may be null.
/// </summary>
internal class KeyMaterial
{
    public byte[] Key { get; set; }
    public byte[] Iv { get; set; }

    public KeyMaterial()
    {
    }

    public KeyMaterial Clone()
    {
        KeyMaterial result = new KeyMaterial();
        result.Key = (byte[])Key.Clone();
        result.Iv = (byte[])Iv.Clone();
        return result;
    }
}
