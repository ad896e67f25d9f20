namespace Bytescout.Spreadsheet.MSODrawing
{
    /// <summary>
    /// Marks the drawing shapes that hold a picture.
    /// </summary>
    public interface IPictureShape
    {
    }
}
