/*
 * Wraps an OfficeDrawingWriter built from the workbook. Serialize returns that writer's drawing
 * stream, and SerializeWorksheet reaches the worksheets through the writer's ahue member.
 */
using System;
using System.Linq;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.Charts;

class SheetDrawingWriter
{
    private OfficeDrawingWriter drawingWriter;

    public SheetDrawingWriter(Bytescout.Spreadsheet.Workbook workbook)
    {
        this.drawingWriter = new OfficeDrawingWriter(workbook);
    }

    public byte[] Serialize()
    {
        return this.drawingWriter.BuildDrawingStream();
    }

    public byte[] SerializeWorksheet(int index)
    {
        // Only an index at or past the worksheet count raises a SpreadsheetException here.
        if (index >= this.drawingWriter.ahue.Worksheets.Count)
            throw new SpreadsheetException(StringTable3
                .GetString("", 63512));

        Worksheet worksheet = this.drawingWriter.ahue.Worksheets[index];

        ByteList result = new ByteList();

        return result.ToArray();
    }
}
