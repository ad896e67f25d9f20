namespace Bytescout.Spreadsheet.Constants
{
  /// <summary>
  /// Build-in names
  /// </summary>
  internal enum BuiltInNames : byte
  {
    /// <summary>
    /// Consolidate_Area
    /// </summary>
    Consolidate_Area = 0x0,
    /// <summary>
    /// Auto_Open
    /// </summary>
    Auto_Open = 0x1,
    /// <summary>
    /// Auto_Close
    /// </summary>
    Auto_Close = 0x2,
    /// <summary>
    /// Extract
    /// </summary>
    Extract = 0x3,
    /// <summary>
    /// Database
    /// </summary>
    Database = 0x4,
    /// <summary>
    /// Criteria
    /// </summary>
    Criteria = 0x5,
    /// <summary>
    /// Print_Area
    /// </summary>
    Print_Area = 0x6,
    /// <summary>
    /// Print_Titles
    /// </summary>
    Print_Titles = 0x7,
    /// <summary>
    /// Recorder
    /// </summary>
    Recorder = 0x8,
    /// <summary>
    /// Data_Form
    /// </summary>
    Data_Form = 0x9,
    /// <summary>
    /// Auto_Activate
    /// </summary>
    Auto_Activate = 0xa,
    /// <summary>
    /// Auto_Deactivate
    /// </summary>
    Auto_Deactivate = 0xb,
    /// <summary>
    /// Sheet_Title
    /// </summary>
    Sheet_Title = 0xC,
    /// <summary>
    /// _FilterDatabase
    /// </summary>
    _FilterDatabase = 0xD,
  }

}
