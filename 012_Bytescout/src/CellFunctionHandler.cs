/*
 * Handler signature taking an argument array and a Cell, returning any object.
 */
using Bytescout.Spreadsheet;

internal delegate object CellFunctionHandler(object[] args, Cell cell);
