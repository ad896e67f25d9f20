/*
 * Reports the column, row and per-cell string-length ceilings, offers three Set...Limits methods,
 * and has two flags that choose whether format incompatibilities or limit breaches throw.
 */
namespace Bytescout.Spreadsheet.COM
{
  public interface ISpreadsheetOptions
  {
    uint MaxColumnCountAllowed
    {
      get;
    }

    uint MaxRowCountAllowed
    {
      get;
    }

    uint MaxStringLengthAllowedPerCell
    {
      get;
    }

    void SetExcel2003Limits();

    void SetExcel2007Limits();

    void SetOpenOffice3Limits();

    bool ThrowExceptionsOnFormatIncompatibilities
    {
      get; set;
    }

    bool ThrowExceptionsOnFormatLimits
    {
      get; set;
    }
  }
}
