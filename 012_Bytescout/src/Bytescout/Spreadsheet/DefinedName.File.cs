using System.Collections.Generic;

namespace Bytescout.Spreadsheet
{
	internal sealed class DefinedNameXmlSerializer
	{		
		#region Deserialization
		/// <summary>
		/// Deserializes a DefinedName from XML
		/// </summary>
		/// <param name="r">XmlReader</param>		
		/// <param name="wb">Workbook the DefinedName belongs to</param>
		/// <returns>DefinedName</returns>		
		public static DefinedName ReadDefinedName(System.Xml.XmlReader r, Workbook wb)
		{
			DefinedName name = new DefinedName(wb);

			try
			{
				while (r.MoveToNextAttribute())
				{
					string attributeName = r.Name;
					if (attributeName == null)
						continue;

					// The name-to-index table is built on the first attribute ever read and kept
					// in the shared LookupTables slot, so later attributes and later calls reuse
					// it instead of rebuilding the dictionary.
					if (LookupTables.LookupTable42 == null)
					{
						Dictionary<string, int> attributes = new Dictionary<string, 
							int>(15);
						attributes.Add("comment", 0);
						attributes.Add("customMenu", 1);
						attributes.Add("description", 2);
						attributes.Add("function", 3);
						attributes.Add("functionGroupId", 4);
						attributes.Add("statusBar", 5);
						attributes.Add("hidden", 6);
						attributes.Add("localSheetId", 7);
						attributes.Add("name", 8);
						attributes.Add("xlm", 9);
						attributes.Add("help", 10);
						attributes.Add("shortcutKey", 11);
						attributes.Add("publishToServer", 12);
						attributes.Add("vbProcedure", 13);
						attributes.Add("workbookParameter", 14);
						LookupTables.LookupTable42 = attributes;
					}

					int index;
					// Attribute names missing from the table are skipped, so unknown attributes
					// are ignored rather than making the read fail.
					if (LookupTables.LookupTable42.TryGetValue(attributeName, out index) == false)
						continue;
						
					switch(index)
					{
						case 0:									// "comment"
							name.Comment = r.Value;
							break;
						case 1:									// "customMenu"
							name.Label = r.Value;
							break;
						case 2:									// "description"
							name.Caption = r.Value;
							break;
						case 3:									// "function"
							name.IsFunction = XlsxStyleConverter.ParseBooleanValue(r.Value); 
							break;
						case 4:									// "functionGroupId"
							// A non-numeric or out-of-range value makes uint.Parse throw; the
							// general catch below turns that into a SpreadsheetException.
							name.FunctionGroup = uint.Parse(r.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
							break;
						case 5:									// "statusBar"
							name.Tag = r.Value; 
							break;
						case 6:									// "hidden"
							name.Hidden = XlsxStyleConverter.ParseBooleanValue(r.Value); 
							break;
						case 7:									// "localSheetId"
							name.SheetIndex = int.Parse(r.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
							break;
						case 8:									// "name"
							// The name attribute goes through ParseNameText rather than a plain
							// assignment, so any interpretation of the text happens inside
							// DefinedName.
							name.ParseNameText(r.Value); 
							break;
						case 9:									// "xlm"
							name.IsArray = XlsxStyleConverter.ParseBooleanValue(r.Value);
							break;
						case 10:									// "help"
							name.ParseBuiltInName(r.Value); 
							break;
						case 11:									// "shortcutKey"
							name.Note = r.Value; 
							break;
						case 12:									// "publishToServer"
							name.IsMacro = XlsxStyleConverter.ParseBooleanValue(r.Value); 
							break;
						case 13:									// "vbProcedure"
							name.IsTemporary = XlsxStyleConverter.ParseBooleanValue(r.Value); 
							break;
						case 14:									// "workbookParameter"
							name.IsComplex = XlsxStyleConverter.ParseBooleanValue(r.Value); 
							break;
					}
				}

				// we need to set reader to parent node before leaving this procedure
				r.MoveToElement();

				// we also read a value of node
				name.ParseFormula(r.ReadString());
			}
			catch(DefinedNameException)
			{
				// DefinedNameException passes through unchanged, while every other failure,
				// including number parse errors, is replaced by a SpreadsheetException with a
				// fixed message and without the inner exception.
				throw;
			}
			catch
			{
				throw new SpreadsheetException("Cannot deserialize DefinedName from the input stream");
			}

			return name;
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Serializes defined name into XML
		/// </summary>
		/// <param name="w">XML writer</param>
		/// <param name="name">A name to serialize</param>
		/// <param name="ws">Worksheet context</param>
		/// <param name="package">Workbook package context</param>
		public static void WriteDefinedName(System.Xml.XmlWriter w, DefinedName name, Worksheet ws, WorkbookPackage package)
		{
			w.WriteStartElement("definedName");

			string nameText;
			// For built-in names, a prefix returned by StringDecoder.Decode is put in front of
			// Name.
			if (name.IsBuiltIn)
				nameText = StringDecoder.Decode(XorHelper.XorString("", 57833), 60678) + name.Name;
			else
				nameText = name.Name;
			w.WriteAttributeString("name", nameText);

			// Null and empty strings are treated alike: neither writes the attribute.
			if (name.Comment != null && name.Comment.Length > 0)
				w.WriteAttributeString("comment", name.Comment);
			if (name.Label != null && name.Label.Length > 0)
				w.WriteAttributeString("customMenu", name.Label);
			if (name.Caption != null && name.Caption.Length > 0)
				w.WriteAttributeString("description", name.Caption);
			// A SheetIndex of -1 or lower writes no localSheetId at all, while 0 and up are
			// written as the number.
			if (name.SheetIndex > -1)
				w.WriteAttributeString("localSheetId", name.SheetIndex.ToString());
			if (name.Hidden)
				w.WriteAttributeString("hidden", "true");
			if (name.IsFunction)
				w.WriteAttributeString("function", "true");
			if (name.IsComplex)
				w.WriteAttributeString("workbookParameter", "true");
			if (name.FunctionGroup > 0)
				w.WriteAttributeString("functionGroupId", name.FunctionGroup.ToString());
			if (name.IsArray)
				w.WriteAttributeString("xlm", "true");
			if (name.IsMacro)
				w.WriteAttributeString("publishToServer", "true");
			if (name.IsTemporary)
				w.WriteAttributeString("vbProcedure", "true");
			if (name.Tag != null && name.Tag.Length > 0)
				w.WriteAttributeString("statusBar", name.Tag);
			if (name.Note != null && name.Note.Length > 0)
				w.WriteAttributeString("shortcutKey", name.Note);

			// When there are no formula bytes, or the array is empty, the element is still written
			// but with empty text.
			string nameValue = "";

			// we remove "=" sign at the beginning of formula
			if (name.FormulaBytes != null)
			{
				if (name.FormulaBytes.Length > 0)
				{
					nameValue = FormulaCompiler.DecompileTokens(name.FormulaBytes, ws, package);
					nameValue = nameValue.Substring(1);
				}
			}

			w.WriteString(nameValue);

			w.WriteEndElement();
		}
		#endregion 

	}
}
