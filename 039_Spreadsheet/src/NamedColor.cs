/*
 * Pairs a display name with a System.Drawing.Color; as a value type with no logic, it is copied
 * whenever it is passed or assigned.
 */
using System.Drawing;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet;



internal struct NamedColor
{
    private string name;
    

    private global::System.Drawing.Color color;

    public NamedColor( string name, global::System.Drawing.Color color )
    {
        this.name = name;
        this.color = color;
    }

    public string Name { get { return name; } set { name = value; } }

    public global::System.Drawing.Color Color { get { return color; } set { color = value; } }
}
