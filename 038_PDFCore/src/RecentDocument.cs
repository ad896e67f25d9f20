/*
 * Holds one list entry: a title, a file path, an opened time and a page number, as plain
 * properties with no checks.
 */
using System;

internal class RecentDocument
{
  private string fieldTitle;
  private string fieldFilePath;
  private System.DateTime fieldOpenedOn;
  private int fieldPageNumber;

  internal string Title
  {
    get { return this.fieldTitle; }
    set { this.fieldTitle = value; }
  }

  internal string FilePath
  {
    get { return this.fieldFilePath; }
    set { this.fieldFilePath = value; }
  }

  internal System.DateTime OpenedOn
  {
    get { return this.fieldOpenedOn; }
    set { this.fieldOpenedOn = value; }
  }

  internal int PageNumber
  {
    get { return this.fieldPageNumber; }
    set { this.fieldPageNumber = value; }
  }
}
