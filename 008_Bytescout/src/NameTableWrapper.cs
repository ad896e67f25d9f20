/*
 * Forwards every XmlNameTable Add and Get call to an inner NameTable, and adds a helper that
 * returns a name's stored instance.
 */
using System.Xml;

internal class NameTableWrapper : XmlNameTable
{
    private XmlNameTable innerTable = new NameTable();
    public override string Add(string array)
    {
        return this.innerTable.Add(array);
    }

    public override string Add(char[] array, int offset, int length)
    {
        return this.innerTable.Add(array, offset, length);
    }

    public override string Get(string array)
    {
        return this.innerTable.Get(array);
    }

    public override string Get(char[] array, int offset, int length)
    {
        return this.innerTable.Get(array, offset, length);
    }

    internal string GetOrAdd(string name)
    {
        // Get returns null for an unknown name, so Add runs only then; both paths return the inner
        // table's shared instance.
        var str = this.Get(name);
        if (str != null)
        {
            return str;
        }
        return this.Add(name);
    }
}
