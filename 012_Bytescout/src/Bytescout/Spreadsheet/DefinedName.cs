/*
 * Holds one user-defined or built-in workbook name: its flags, shortcut byte, scope, comment and
 * compiled formula bytes. An instance is filled either from a parsed name record or from a name
 * string plus a formula set through Value or ParseFormula. When the workbook has a calculation
 * pending, UpdateIndex and BindIndex keep the name's index in the nameRefs lists of the cells its
 * formula references. ToBiffRecord and SerializeNameComment then write the state back out as a
 * Name record and a NameComment record.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.Constants;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Class that describes user defined name in worksheet
	/// </summary>
	public class DefinedName : COM.IDefinedName
	{
		private bool _isNameHidden;
		private bool _isFunctionGroup;
		private bool _isVBAMacro;
		private bool _isCommand;
		private bool _isComplex;
		private bool _isBuiltInName;
		private bool _isPublicMacro;
		private bool _isRelativeAddressRecorded;
		private byte _functionGroup;
		private string _name;
		/// <summary>
		/// Starts empty rather than null, because SerializeNameComment reads its Length even when
		/// no comment record was applied.
		/// </summary>
		private string _comment = string.Empty;
		private string _menuText;
		private string _description;
		private string _sbText;
		private uint _supbook;
		private string _helpTopic;
		private byte _shortcut;
		/// <summary>
		/// Compiled formula; the first two bytes are a length word, which ToBiffRecord writes apart
		/// from the token body.
		/// </summary>
		private byte[] _formulaPart;
		private Bytescout.Spreadsheet.Workbook _workbook;
		internal CellCollection formulas;
        /// <summary>
        /// Stays -1 until UpdateIndex assigns the name's position.
        /// </summary>
        private int _index = -1;

		/// <summary>
		/// Constructor - reads parameters from name record
		/// </summary>
		internal DefinedName(DefinedNameRecord dName, 
			Workbook workbook)
		{
			ushort bitFlags = dName.RecordFlags;

			this._isNameHidden = ((bitFlags & 1) == 1);
			this._isFunctionGroup = ((bitFlags & 2) == 2);
			this._isVBAMacro = ((bitFlags & 4) == 4);
			this._isCommand = ((bitFlags & 8) == 8);
			this._isComplex = ((bitFlags & 16) == 16);
			this._isBuiltInName = ((bitFlags & 32) == 32);

			// Bits 6 to 11 (mask 0x0FC0) hold the function group; for example flags 0x0061 give
			// hidden, built-in and group 1.
			this._functionGroup = (byte)((bitFlags & (2048 + 1024 + 512 + 256 + 128 + 64)) >> 6);

			this._isPublicMacro = ((bitFlags & 8192) == 8192);
			this._isRelativeAddressRecorded = ((bitFlags & 16384) == 16384);

			this._shortcut = dName.ShortcutKey;
			this._supbook = dName.ScopeIndex;
			this._name = dName.Name;

			this._formulaPart = dName.RawData;

			this._workbook = workbook;
		}

		#region Accessories
		/// <summary>
		/// Creates defined name from full name
		/// </summary>
		/// <param name="name">defined name as string</param>
		internal DefinedName(System.String name)
		{
			// Goes through the Name setter, so the built-in flag follows from whether the string
			// parses as a BuiltInNames member.
			this.Name = name;
		}

		/// <summary>
		/// Creates defined name from full name and sets workbook as owner
		/// </summary>
		/// <param name="name">defined name as string</param>
		/// <param name="workbook">workbook where defined name is created</param>
		internal DefinedName(System.String name, 
			Bytescout.Spreadsheet.Workbook workbook)
		{
			this.Name = name;
			this._workbook = workbook;
		}

		/// <summary>
		/// Leaves the name null; a caller must set it before ToBiffRecord, which reads its length.
		/// </summary>
		internal DefinedName(Bytescout.Spreadsheet.Workbook workbook)
		{
			this._workbook = workbook;
		}
		#endregion //Accessories

		/// <summary>
		/// Used only as a lock object, so ParseFormula compiles one formula at a time across all
		/// instances.
		/// </summary>
		private static FormulaCompiler lockObjectFormulaPart = new FormulaCompiler();

		internal void ApplyCommentRecord(StringRecord2 record)
		{
			this._comment = record.Text;
		}

		/// <summary>
		/// Assignment of Workbook - used for a creation
		/// </summary>
		internal Bytescout.Spreadsheet.Workbook Workbook
		{
			set { this._workbook = value; }
		}

		internal byte[] FormulaBytes
		{
			get { return this._formulaPart; }
		}

		internal void ParseFormula(string value)
		{
			lock (lockObjectFormulaPart)
			{
				this._formulaPart = FormulaCompiler.CompileFormulaCreatingNames(value, this._workbook);
			}
		}

		/// <summary>
		/// The scope field stores the sheet index plus one, so a stored 0 reads back as -1; for
		/// example, SheetIndex = 2 stores 3.
		/// </summary>
		internal int SheetIndex
		{
			set { this._supbook = (uint)(value + 1); }
			get { return (int)(this._supbook) - 1; }
		}

		/// <summary>
		/// Returns true if DefinedName is built-in name
		/// </summary>
		internal bool IsBuiltIn
		{
			get { return this._isBuiltInName; }
		}

		internal string Label
		{
			get { return this._menuText; }
			set { this._menuText = value; }
		}

		internal string Caption
		{
			get { return this._description; }
			set { this._description = value; }
		}

		internal bool Hidden
		{
			get { return this._isNameHidden; }
			set { this._isNameHidden = value; }
		}

		internal string Tag
		{
			get { return this._helpTopic; }
			set { this._helpTopic = value; }
		}

		internal bool IsFunction
		{
			get { return this._isFunctionGroup; }
			set { this._isFunctionGroup = value; }
		}

		internal bool IsMacro
		{
			get { return this._isVBAMacro; }
			set { this._isVBAMacro = value; }
		}

		internal uint FunctionGroup
		{
			get { return this._functionGroup; }
			set { this._functionGroup = (byte)value; }
		}

		internal bool IsArray
		{
			get { return this._isPublicMacro; }
			set { this._isPublicMacro = value; }
		}

		internal bool IsComplex
		{
			get { return this._isCommand; }
			set { this._isCommand = value; }
		}

		internal bool IsTemporary
		{
			get { return this._isRelativeAddressRecorded; }
			set { this._isRelativeAddressRecorded = value; }
		}

		internal byte BuiltInId
		{
			get { return this._shortcut; }
		}

		/// <summary>
		/// If the name is longer than 6 characters, begins with the fill-names prefix and has '_'
		/// at position 6, the two hex digits at positions 4 and 5 become the shortcut. Otherwise
		/// the shortcut is the low byte of the first character. The loop body always breaks on its
		/// first pass, and an empty name leaves the shortcut unchanged.
		/// </summary>
		internal void ParseBuiltInName(string name)
		{
			if (name == null)
			{
				return;
			}

			for (int i = 0; (i < name.Length); i++)
			{
				if (((name.Length > 6)
							&& (name.Substring(0, 2) == XlsConst.fillNamesShortcutStart)
							&& name[6] == '_'))
				{
					this._shortcut =
						Byte.Parse(name.Substring(4, 2),
							NumberStyles.HexNumber,
							CultureInfo.InvariantCulture);
					break;
				}
				this._shortcut = ((byte)(name[0]));
				break;
			}
		}

		internal string Note
		{
			get { return this._sbText; }
			set { this._sbText = value; }
		}

		public int Index
		{
			get { return this._index; }
		}

		/// <summary>
		/// Runs only while a calculation is pending. It finds every cell the formula references and
		/// replaces the old index with newIndex in each cell's nameRefs. The old index must still
		/// be in _index while the lists are rewritten, so the field is assigned last.
		/// </summary>
		internal void UpdateIndex(
			int newIndex)
		{
			if (this._workbook.CalculationPending)
			{
				Bytescout.Spreadsheet.Worksheet worksheet = null;
				// A scope of 0 passes no worksheet to the reference collector.
				if (this._supbook > 0)
				{
					worksheet = this._workbook.Worksheets[(int)this._supbook - 1];
				}

				// The collector receives a clone, not the stored formula array.
				byte[] formulaBytes = (byte[])this._formulaPart.Clone();
				CellCollection cells;
				IndexList indexes;
				ParsedTokens tokens;
				ColumnList columns;
				FormulaCompiler.CollectReferences(
					formulaBytes, this._workbook, worksheet,
					out cells, out indexes,
					out tokens, out columns);

				for (int i = 0; i < cells.Count; i++)
				{
					if (cells[i].nameRefs == null)
					{
						continue;
					}

					for (int j = 0; j < cells[i].nameRefs.Count; j++)
					{
						// Assign new index to references of this name
						if (cells[i].nameRefs[j] == this._index)
							cells[i].nameRefs[j] = newIndex;
					}
				}
			}

			this._index = newIndex;
		}

		/// <summary>
		/// Returns or sets name of DefinedNames
		/// </summary>
		public string Name
		{
			get { return this._name; }
			set
			{
				this._name = value;

				try
				{
					// The parse is case-sensitive; a null or unmatched name lands in a catch and
					// clears the built-in flag instead of throwing.
					BuiltInNames buildInNames = (BuiltInNames)Enum.Parse(
						typeof(BuiltInNames), this._name, false);
					this._isBuiltInName = true;
				}
				catch (System.ArgumentNullException)
				{
					this._isBuiltInName = false;
				}
				catch (System.ArgumentException)
				{
					this._isBuiltInName = false;
				}
				catch (System.Exception)
				{
					throw;
				}

			}
		}

		/// <summary>
		/// Writes the field directly, bypassing the Name setter. A name longer than six characters
		/// that starts with the built-in marker loses that prefix and is flagged built-in. Any
		/// other name is stored as is, and the built-in flag is left as it was.
		/// </summary>
		internal void ParseNameText(string name)
		{
			int chars = name.Length;
			if ((chars > 6)
				&& (name.Substring(0, 6)
						== ParserConstants.BuiltInNameString))
			{
				this._isBuiltInName = true;
				this._name = name.Substring(6);
				return;
			}

			this._name = name;
		}


		/// <summary>
		/// Returns or sets string Comment of defined name
		/// </summary>
		public string Comment
		{
			get { return this._comment; }
			set { this._comment = value; }
		}

		/// <summary>
		/// Returns or sets formula (value) of defined name
		/// </summary>
		public string Value
		{
			get
			{
				// non-formula token NIL 0
				if (this._formulaPart == null) { return ""; }

				return FormulaCompiler.DecompileSheetFormula(this._formulaPart, this._workbook.Worksheets[0]);
			}
			set
			{
				// '=' is the first symbol
				if (value[0] != '=' || value.Length <= 1)
				{
					throw new Exception(
					    ErrorMessages.DefinedNameValueMustStartedWithEqualsSign);
				}

				// Only the text after '=' is compiled; the scope field is then replaced with the
				// result of GetSingleColumnIndex.
				this._formulaPart = FormulaCompiler.CompileFormula(value.Substring(1),
						this._workbook);
				this._supbook = FormulaCompiler.GetSingleColumnIndex(this._formulaPart, this._workbook);

				if (this._workbook.AutoCalculation)
				{
					CalculateAll();
				}
			}
		}

		/// <summary>
		/// Returns or sets formula (value) of defined name
		/// </summary>
		public string RefersTo
		{
			get { return this.Value; }
			set { this.Value = value; }
		}

		/// <summary>
		/// When a calculation is pending, this removes the name's index from the nameRefs of cells
		/// referenced by formProp1, the old formula. It then adds the index once to every cell
		/// referenced by formProp2, creating a list where none exists. Either argument may be null
		/// to skip that half.
		/// </summary>
		internal void BindIndex(byte[] formProp1,
			byte[] formProp2)
		{
			if (!this._workbook.CalculationPending)
			{
				return;
			}

			Worksheet worksheet = null;
			if (this._supbook > 0)
			{
				worksheet = this._workbook.Worksheets[(int)this._supbook - 1];
			}

			CellCollection cells;
			IndexList indexes;
			ParsedTokens tokens;
			ColumnList columns;

			if (formProp1 != null)
			{
				FormulaCompiler.CollectReferences(
					formProp1, this._workbook, worksheet,
					out cells, out indexes,
					out tokens, out columns);

				for (int j = 0; j < cells.Count; j++)
				{
					if (cells[j].nameRefs != null)
					{
						cells[j].nameRefs.Remove(this.Index);
					}
				}
			}

			if (formProp2 != null)
			{
				FormulaCompiler.CollectReferences(
					formProp2, this._workbook, worksheet,
					out cells, out indexes,
					out tokens, out columns);

				for (int j = 0; j < cells.Count; j++)
				{
					if (cells[j].nameRefs == null)
					{
						cells[j].nameRefs = new IndexList();
					}

					if (cells[j].nameRefs.IndexOf(this.Index) < 0)
					{
						cells[j].nameRefs.Add(this.Index);
					}
				}
			}
		}

		#region Calculate

		/// <summary>
		/// This method calculates this defined name
		/// </summary>
		internal void CalculateAll()
		{
			// With no dependent cells collected there is nothing to recalculate.
			if (this.formulas == null)
			{
				return;
			}

			for (int i = 0; i < this.formulas.Count; i++)
			{
				this.formulas[i].Calculate();
			}
		}
		#endregion //Calculate

		/// <summary>
		/// Returns or sets flag if defined name is visible
		/// </summary>
		public bool Visible
		{
			get { return !this._isNameHidden; }
			set { this._isNameHidden = !value; }
		}

		#region Xls
		/// <summary>
		/// Returns bytes of defined name in for building a BIFF8+ stream
		/// </summary>
		internal byte[] ToBiffRecord()
		{
			byte[] DName;
			byte[] fmlaInfo;

			// A built-in name is written as a zero byte followed by its enum value; the name must
			// parse as BuiltInNames, or Enum.Parse throws ArgumentException.
			if ((this._isBuiltInName))
			{
				BuiltInNames tParam15 = (BuiltInNames)Enum.Parse(
					typeof(BuiltInNames), this._name, false);

				byte[] pCh = new byte[2];
				pCh[0] = 0;
				pCh[1] = ((byte)tParam15);

				fmlaInfo = pCh;
			}
			else
			{
				fmlaInfo = StringCodec.EncodeShortString(this._name);
			}

			if (this._formulaPart != null)
			{
				// The two length bytes of the formula are not copied into the body, hence the
				// minus 2; for example, a 10-byte formula adds 8 bytes after the name.
				if (this._formulaPart.Length > 0)
				{
					DName =
						new byte[18
										+ fmlaInfo.Length
									   + (this._formulaPart.Length - 2)];
				}
				else
				{
					DName = new byte[18 + fmlaInfo.Length];
				}
			}
			else
			{
				DName = new byte[18 + fmlaInfo.Length];
			}

			BitConverter.GetBytes((ushort)RecordType.Name).CopyTo(DName, 0);
			// The size field counts everything after the 4-byte type and size header.
			BitConverter.GetBytes((ushort)
							(DName.Length - 4))
					.CopyTo(DName, 2);
			ushort bitFlags = 0;

			if ((this._isNameHidden))
			{
				bitFlags = ((ushort)(bitFlags | 1));
			}
			if ((this._isFunctionGroup))
			{
				bitFlags = ((ushort)(bitFlags | 2));
			}
			if ((this._isVBAMacro))
			{
				bitFlags = ((ushort)(bitFlags | 4));
			}
			if ((this._isCommand))
			{
				bitFlags = ((ushort)(bitFlags | 8));
			}
			if ((this._isComplex))
			{
				bitFlags = ((ushort)(bitFlags | 16));
			}
			if ((this._isBuiltInName))
			{
				bitFlags = ((ushort)(bitFlags | 32));
			}
			bitFlags = ((ushort)(bitFlags | ((this._functionGroup << 6))));
			if ((this._isPublicMacro))
			{
				bitFlags = ((ushort)(bitFlags | 8192));
			}
			if ((this._isRelativeAddressRecorded))
			{
				bitFlags = ((ushort)(bitFlags | 16384));
			}
			BitConverter.GetBytes(bitFlags).CopyTo(DName, 4);
			BitConverter.GetBytes(this._shortcut).CopyTo(DName, 6);
			if ((this._isBuiltInName))
			{
				// Writes two bytes at offsets 7 and 8; offset 8 is then overwritten by the formula
				// length below.
				BitConverter.GetBytes((short)1).CopyTo(DName, 7);
			}
			else
			{
				BitConverter.GetBytes((byte)(this._name.Length)).CopyTo(DName, 7);
			}
			if (this._formulaPart != null)
			{
				if (this._formulaPart.Length > 0)
				{
					// copies 1 word - length of formula part
					Array.Copy(this._formulaPart, 0, DName, 8, 2);
				}
				else
				{
					// Writes a 4-byte zero, clearing offsets 8 to 11.
					BitConverter.GetBytes(0).CopyTo(DName, 8);
				}
			}
			else
			{
				BitConverter.GetBytes(0).CopyTo(DName, 8);
			}

			// The scope goes at offset 12, and the name text starts at offset 18.
			BitConverter.GetBytes((ushort)this._supbook).CopyTo(DName, 12);
			Array.Copy(fmlaInfo, 0, DName, 18, fmlaInfo.Length);
			if (this._formulaPart != null)
			{
				if (this._formulaPart.Length > 0)
				{
					// skips 1 words - length of formula part
					Array.Copy(this._formulaPart, 2, DName, 18 + fmlaInfo.Length, this._formulaPart.Length - 2);
				}
			}

			return DName;
		}

		internal byte[] SerializeNameComment()
		{
			// The record is laid out as the type and size header, the constant at offset 4, a zero
			// word at 6, the name length at 16, the comment length at 18, then the name and the
			// comment from offset 20.
			byte[] fmlaInfo = StringCodec.EncodeShortString(this._name);
			byte[] commentInfo = StringCodec.EncodeShortString(this._comment);

			byte[] newDName = new byte[20 + fmlaInfo.Length + commentInfo.Length];
			BitConverter.GetBytes((ushort)RecordType.NameComment).CopyTo(newDName, 0);
			BitConverter.GetBytes((ushort)
							(newDName.Length - 4))
				.CopyTo(newDName, 2);

			BitConverter.GetBytes((ushort)2196).CopyTo(newDName, 4);
			BitConverter.GetBytes((ushort)0).CopyTo(newDName, 6);
			BitConverter.GetBytes((byte)(this._name.Length))
						.CopyTo(newDName, 16);
			BitConverter.GetBytes((byte)(this._comment.Length))
						.CopyTo(newDName, 18);
			Array.Copy(fmlaInfo, 0, newDName, 20, fmlaInfo.Length);
			Array.Copy(commentInfo, 0, newDName, 20 + fmlaInfo.Length,
					commentInfo.Length);
			return newDName;
		}
		#endregion //Xls
	}
}
