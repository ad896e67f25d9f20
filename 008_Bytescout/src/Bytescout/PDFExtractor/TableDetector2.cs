using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Bytescout.PDFExtractor
{
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class TableDetector2 : BaseExtractor
  {
    private DisposableList<GraphLayout> pageItemsCache;

    /// <summary>
    /// Return content of the document (if opened)
    /// </summary>
    internal override DisposableList<GraphLayout> PageItems
    {    
      get
      {
        if (pageItemsCache == null)
        {

          if (_sourceDocument != null)
          {            
            pageItemsCache = new DisposableList<GraphLayout>(ContentReader.ReadPages(_sourceDocument));
            pageItemsCache.OwnsItems = (PageDataCaching == PageDataCaching.None);
          }
        }

        return pageItemsCache;
      }
    }


		/// <summary>
		/// Table detector Constructor.
		/// </summary>
		public TableDetector2()
		{
    }

    /// <summary>
    /// Table detector Constructor with registration information setup.
    /// </summary>
    /// <param name="registrationName">Registration Name.</param>
    /// <param name="registrationKey">Registration Key.</param>
    /// <remarks>This constructor can be used by COM clients.</remarks>
    public TableDetector2(string registrationName, string registrationKey) : base(registrationName, registrationKey)
    {
    }
    
    /// <summary>
    /// Find tables in single page of document
    /// </summary>
    /// <remarks>Page index is zero-based</remarks>
    public DetectedTableList FindTables(int pageIndex = -1)
    {
      // If page index is not specified detect all pages
      if (pageIndex == -1)
        return FindTables(startPage: 0, endPage: -1);

      return FindTables(startPage: pageIndex, endPage: pageIndex);
    }

    /// <summary>
    /// Find tables on list of pages in document
    /// </summary>
    /// <remarks>Page indices are zero-based</remarks>
    public DetectedTableList FindTables(int startPage, int endPage)
    {
      while (_sourceDocument == null)
        throw new PDFExtractorException("No document is opened");

      var pageIndices = new List<int>();

      if (startPage < 0)
        startPage = 0;

      if (endPage < 0 || endPage >= PageItems.Count)
        endPage = PageItems.Count - 1;

      if (startPage > endPage)
        throw new PDFExtractorException("Invalid range of pages");

      for (var _pageIndex = startPage; _pageIndex <= endPage; _pageIndex++)
        pageIndices.Add(_pageIndex);

      return FindTables(pageIndices);
    }

    /// <summary>
    /// Find tables on list of pages in document
    /// </summary>
    /// <remarks>Page indices are zero-based</remarks>
    public DetectedTableList FindTables(string ranges)
    {
      while (_sourceDocument == null)
        throw new PDFExtractorException("No document is opened");

      var pageIndices = ByteArrayConverter.ConvertPageIndexRangesToPageIndices(ranges, this.PageItems.Count);

      return FindTables(pageIndices);
    }

    /// <summary>
    /// Find tables on list of pages in document
    /// </summary>
    /// <remarks>Page indices are zero-based</remarks>
    [ComVisible(false)]
    public DetectedTableList FindTables(IList<int> pageIndices)
    {
      if (OcrSessionState.IsLicensed && !OcrSessionState.IsLicenseValid)
        throw new PDFExtractorException(Messages.GetString("", 59635));

      while (_sourceDocument == null)
        throw new PDFExtractorException("No document is opened");

      while (pageIndices == null)
        throw new ArgumentException("Null instead of mandatory list of pages");

      var detectedTables = new DetectedTableList();
      for (var i = 0; i < pageIndices.Count; i++)
      {
        if (!ByteArrayConverter.IsValidIndex(PageItems, pageIndices[i]))
          throw new PDFExtractorException("Document has no page with specified index");

        var tableDetector = new TableAnalyzer(GetTextCells(pageIndices[i])) { Tolerance = 4f, EndTableOnSingleCellRow = true };
        tableDetector.Detect();

        foreach (var foundTable in tableDetector.Tables)
        {
          var arrColumns = new List<float>();
          for (var m = 1; m < foundTable.Columns.Count; m++)
            arrColumns.Add((foundTable.Columns[m - 1].Right + foundTable.Columns[m].Left) / 2f);

          detectedTables.Add(pageIndices[i], foundTable.Bounds, arrColumns.ToArray());
        }
      }
      detectedTables.Sort();

      OcrSessionState.RegisterProcessedPages(1);
      OcrSessionState.SetRemainingPages(0);

      return detectedTables;
    }

    List<TextCell> GetTextCells(int pageIndex)
    {
      var q = new List<TextCell>();
      var reader = (ContentReader)PageItems[pageIndex];

      this.PrepareReader(reader);

      if (this.ExtractionAreaInternal != RectangleF.Empty)
      {
        this.ApplyExtractionArea(reader, this.ExtractionAreaInternal);
      }
      else
      {
        var rectangleF = new RectangleF(0f, 0f, (float)(reader.Right - reader.Left), (float)(reader.Top - reader.Bottom));
        this.ApplyExtractionArea(reader, rectangleF);
      }
      if (this.RequiresProcessing())
        reader.NeedsRefresh = true;
      reader.TryDetectTable(false);

      for (var i = 0; i < reader.CellRowCount; i++)
      {
        var rowsCount = reader.GetCellCount(i);
        for (var j = 0; j < rowsCount; j++)
        {
          var cell = reader.GetItem(i, j);
          var textInCell = reader.GetVerticalGroupText(cell, false, false) ?? "";
          textInCell = textInCell.Trim();

          if (cell != null && cell.Sheet.IsControl == false && textInCell.Length > 0)
          {
            var box = cell.Target;

            var x = box.X;
            var y = box.Y;

            if (this.ExtractionAreaInternal != RectangleF.Empty)
            {
              x += this.ExtractionAreaInternal.X + reader.MinGap - reader.Left;
              if (reader.MaxGap >= 0)
                y += this.ExtractionAreaInternal.Y - reader.MaxGap + reader.Top - reader.PageHeightPoints;
            }
            else
            {
              x += reader.MinGap - reader.Left;
              if (reader.MaxGap < 0)
                y += reader.PageHeightPoints + reader.MaxGap - reader.Bottom;
              else
                y += reader.MaxGap - reader.Bottom;
            }

            if (x < 0 || y < 0)
              continue;

            var width = box.Width;
            var height = box.Height;

            var dt = new TextCell
            {
              Text = textInCell,
              Rect = new RectangleF((float)x, (float)y, (float)width, (float)height),
            };

            q.Add(dt);
          }
        }
      }

      return q;
    }
    
    /// <summary>
    /// Find tables in single page of document. Returns results in JSON format.
    /// </summary>
    /// <remarks>Page index is zero-based</remarks>
    public string FindTablesJSON(int pageIndex = -1)
    {
      return SerializeTables(FindTables(pageIndex));
    }

    /// <summary>
    /// Find tables on list of pages in document. Returns results in JSON format.
    /// </summary>
    /// <remarks>Page indices are zero-based</remarks>
    public string FindTablesJSON(int startPage, int endPage)
    {
      return SerializeTables(FindTables(startPage, endPage));
    }

    /// <summary>
    /// Find tables on list of pages in document. Returns results in JSON format.
    /// </summary>
    /// <remarks>Page indices are zero-based</remarks>
    public string FindTablesJSON(string ranges)
    {
      return SerializeTables(FindTables(ranges));
    }

    /// <summary>
    /// Find tables on list of pages in document. Returns results in JSON format.
    /// </summary>
    /// <remarks>Page indices are zero-based</remarks>
    [ComVisible(false)]
    public string FindTablesJSON(IList<int> pageIndices)
    {
      return SerializeTables(FindTables(pageIndices));
    }
    
    string SerializeTables(DetectedTableList tables)
    {
      var z = new ParameterCollection();
      z.Add(new JsonEntry("tables", JsonArray.FromObject(tables)));

      var jsonSerializerSettings = new JsonOptions();
      jsonSerializerSettings.Formatting = Formatting.Indented;
      jsonSerializerSettings.ContractResolver = new ExcludingContractResolver(new[] { "parent" });

      return JsonSerializer.Serialize(z, jsonSerializerSettings);
    }

    /// <summary>Alters the default contract resolver to ignore properties.</summary>
    private class ExcludingContractResolver : ContractResolver
    {
      private readonly HashSet<string> ignoredPropertyNames;

      /// <summary>Initializes a new instance of the ExcludingContractResolver class.</summary>
      /// <param name="propertyNamesToIgnore">List of properties to ignore.</param>
      public ExcludingContractResolver(IEnumerable<string> propertyNamesToIgnore)
      {
        this.ignoredPropertyNames = new HashSet<string>(propertyNamesToIgnore);
      }

      /// <summary>Creates a property.</summary>
      /// <param name="member">Property to create a JsonProperty for.</param>
      /// <param name="memberSerialization">The member serialization mode for the property.</param>
      /// <returns>A JsonProperty instance.</returns>
      protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
      {
        var p = base.CreateProperty(member, memberSerialization);

        if (this.ignoredPropertyNames.Contains(p.PropertyName))
          p.ShouldSerialize = instance => false;

        return p;
      }
    }

  }
}
