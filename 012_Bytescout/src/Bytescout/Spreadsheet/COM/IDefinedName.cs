using System;
using Bytescout.Spreadsheet.COM;


namespace Bytescout.Spreadsheet.COM
{
    //
    // Summary:
    //     Represents a defined name of a workbook.
    public interface IDefinedName
    {
        //
        // Summary:
        //     Gets or sets the descriptive comment associated with the object.
        //
        // Returns:
        //     Descriptive comment associated with the object.
        string Comment { get; set; }
        //
        // Summary:
        //     Gets the index of the defined name.
        int Index { get; }
        //
        // Summary:
        //     Gets or sets the name of the defined name.
        //
        // Returns:
        //     Name of the defined name.
        string Name { get; set; }
        //
        // Summary:
        //     Gets or sets an underlying cells range referred by this name object.
        //
        // Returns:
        //     Underlying cells range referred by this name object.
        string RefersTo { get; set; }
        //
        // Summary:
        //     Gets or sets the value corresponding to the underlying cells range.
        //
        // Returns:
        //     Value corresponding to the underlying cells range.
        string Value { get; set; }
        //
        // Summary:
        //     Gets or sets whether the defined name is visible to the end-users.
        //
        // Returns:
        //     Whether the defined name is visible to the end-users.
        bool Visible { get; set; }
    }
}
