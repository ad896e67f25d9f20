namespace Bytescout.Spreadsheet.COM
{
    //
    // Summary:
    //     Represents the list of defined names of a workbook.
    public interface IDefinedNameList
	{
        //
        // Summary:
        //     Gets the index of the defined name with the given name.
        //
        // Returns:
        //     The index of the defined name.
        int IndexOf(string name);
		//
		// Summary:
		//     Adds a defined name.
		//
		// Parameters:
		//   name:
		//     Name of the defined name.
		//
		//   formula:
		//     The range the name refers to.
		//
		// Returns:
		//     The added defined name.
	    DefinedName Add(string name, string formula);
        //
        // Summary:
        //     Gets the element that is at the given index.
        //
        // Returns:
        //     The element at the given index.
        DefinedName this[int index] { get; }
        //
        // Summary:
        //     Gets the defined name with the given name.
        //
        // Returns:
        //     The defined name.
        DefinedName this[string name] { get; }
        //
        // Summary:
        //     Gets the number of defined names.
        int Count { get; }
        //
        // Summary:
        //     Removes the defined name at the specified index.
        //
        // Parameters:
        //   index:
        //     The index of the defined name to remove.
        void RemoveAt(int index);
    }
}
