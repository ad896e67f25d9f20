using System;
using System.Text;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.COM;

namespace Bytescout.Spreadsheet
{
    #region DefinedName Class
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class DefinedName : IDefinedName
    {
        string _comment = string.Empty;
        #region Constructors

        /// <summary>
        /// Each bool mirrors one bit of the record's 16-bit flag word, decoded in the record
        /// constructor and re-encoded in GetMedRbisPart.
        /// </summary>
        private bool _hidden, _external, _fnGroup, _isBuiltin, _builtIn, _customMenu, _description, _statusBarText;
        private byte _functionGroupId;
		private string _description2	;
		private string _helpTopic2	;
		private string _menuText	;
		private string _statusBarText2;
		/// <summary>
		/// Scope index written to the record. Code here treats values above zero as a 1-based
		/// worksheet position, so 3 means Worksheets[2].
		/// </summary>
		private uint _index;
		private string _name2		;
		private byte _builtInIndex;
		private byte[] _definitionData;
		private Workbook _wb;
        internal CellCollection _formulas;
        /// <summary>
        /// Stays -1 until SetIndex runs. ResetFormulas and SetIndex match cell nameRefs entries
        /// against this value.
        /// </summary>
        private int _customIndex=-1;

		internal DefinedName( DefinedNameRecord record, Workbook wb)
		{
			ushort flags = record.RecordFlags;

            _hidden = ((flags & 0x0001) == 0x0001);
			_external			= ((flags & 0x0002) == 0x0002);
			_description	    = ((flags & 0x0004) == 0x0004);
			_customMenu			= ((flags & 0x0008) == 0x0008);
			_fnGroup			= ((flags & 0x0010) == 0x0010);
			_isBuiltin			= ((flags & 0x0020) == 0x0020);

			// Bits 6 to 11 hold the function group. For example, flags 0x0183 set hidden and
			// external, and (0x0183 & 0x0FC0) >> 6 gives 6.
			_functionGroupId		=  (byte)( ( flags & 0x0FC0)>> 6);
			_builtIn			= ((flags & 0x2000) == 0x2000 );
			_statusBarText		= ((flags & 0x4000) == 0x4000);

            _builtInIndex = record.ShortcutKey;
			_index = record.ScopeIndex;
			_name2 = record.Name;

			this._definitionData = record.RawData;
			this._wb = wb;
		}


		internal DefinedName( vx nd, Workbook wb)
		{
            _hidden = nd.asra;
			_external			= nd.asqx;
			_description	    = nd.asrg;
			_customMenu			= nd.asri;
			_functionGroupId		=  (byte)nd.asqy;
			_builtIn			= nd.asrd;
			_statusBarText		= nd.asrh;

			_index = nd.asrb;
            // The comment is taken from nd only when the scope index is 0.
            if (_index == 0)
            {
                _comment = nd.asqu;
            }

            _menuText = nd.asqv;
            _description2 = nd.asqw;
            _helpTopic2 = nd.asqz;
            _statusBarText2 = nd.asrf;

            if (nd.asre != null && nd.asre.Length > 0)
            {
                // A shortcut string longer than 6 characters that starts with the two characters
                // from cvf.arln and has '_' at position 6 has its characters 4 and 5 read as a hex
                // byte, so "1A" there gives 26. Any other non-empty string uses the code of its
                // first character.
                if ((nd.asre.Length > 6) && (nd.asre.Substring(0, 2) == cvf.arln("", 59440)) && (nd.asre[6] == '_'))
                {
                    _builtInIndex = byte.Parse(nd.asre.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    _builtInIndex = (byte)nd.asre[0]; // KeyboardShortcut
                }
            }


            // Get the Name
			if(nd.asrc.Length > 6 && nd.asrc.Substring(0, 6) == cvf.arln("˜", 61904))
			{
				this._isBuiltin = true;
				_name2 = nd.asrc.Substring(6);
			}
			else
			{
				_name2 = nd.asrc;
			}

			// The formula text is compiled against wb before _wb is assigned, so the compiler gets
			// the workbook directly.
			this._definitionData = FormulaCompiler.CompileFormula(nd.asrj, wb);
			this._wb = wb;


		}

        /// <summary>
        /// Initializes new instance of <see cref="T:DefinedName"/> class.
        /// </summary>
        /// <param name="name">The name of the defined name</param>
		internal DefinedName(string name)
        {
            // Goes through the Name setter so _isBuiltin is derived from the text. _wb stays null
            // until ParentWorkbook is set.
            Name = name;
        }

        /// <summary>
        /// Initializes new instance of <see cref="T:DefinedName"/> class.
        /// </summary>
        /// <param name="name">The name of the defined name</param>
        /// <param name="wb">Parent workbook</param>
        internal DefinedName(string name, Workbook wb)
        {
            Name = name;
            _wb = wb;
        }
              
        #endregion

        #region Internal Properties

        internal void LoadComment(StringRecord2 commentRecord)
        {
            _comment = commentRecord.Text;
        }

        internal Workbook ParentWorkbook
        {
            set
            {
                _wb = value;
            }
        }

        internal byte[] DefinitionData
        {
            get
            {
                return _definitionData;
            }
        }

        internal int SheetIndex
        {
            get
            {
                // Turns the 1-based scope index into a 0-based worksheet position. A scope of 0
                // gives -1.
                return (int)_index - 1;
            }
        }

        internal bool IsBuiltIn
        {
            get
            {
                return _isBuiltin;
            }
        }

        internal string MenuText
        {
            get
            {
                return _menuText;
            }
        }

        internal string DescriptionText
        {
            get
            {
                return _description2;
            }
        }

        internal bool IsHidden
        {
            get
            {
                return _hidden;
            }
        }

        internal string HelpTopic
        {
            get
            {
                return _helpTopic2;
            }
        }

        internal bool IsExternal
        {
            get
            {
                return _external;
            }
        }

        internal uint FunctionGroupId
        {
            get
            {
                return _functionGroupId;
            }
        }

        internal uint TabIndex
        {
            get
            {
                return _index;
            }
        }

        internal bool HasBuiltInFlag
        {
            get
            {
                return _builtIn;
            }
        }

        internal byte BuiltInIndex
        {
            get
            {
                return _builtInIndex;
            }
        }

        internal string StatusBarText
        {
            get
            {
                return _statusBarText2;
            }
        }

        internal bool HasDescription
        {
            get
            {
                return _description;
            }
        }

        internal bool HasCustomMenu
        {
            get
            {
                return _customMenu;
            }
        }

        internal bool HasStatusBarText
        {
            get
            {
                return _statusBarText;
            }
        }

        public int Index
        {
            get
            {
                return _customIndex;
            }
        }

        internal void SetIndex(int index)
        {
            // When _wb.arps is false, only the stored index changes and no cell references are
            // rewritten.
            bool processThis = _wb.arps;

            if (processThis)
            {
                Worksheet ws = null;
                if (_index > 0)
                    ws = _wb.Worksheets[(int)_index - 1];

                CellCollection formulae;
                IndexList rowSh;
                ParsedTokens colSh;
                ColumnList arrays;
                // A clone of the definition bytes is passed, so _definitionData itself is not what
                // CollectReferences receives.
                FormulaCompiler.CollectReferences((byte[])_definitionData.Clone(), _wb, ws, out formulae, out rowSh, out colSh, out arrays);

                for (int j = 0; j < formulae.Count; j++)
                {
                    if (formulae[j].nameRefs != null)
                    {
                        for (int m = 0; m < formulae[j].nameRefs.Count; m++)
                        {
                            // Entries equal to the old index are rewritten to the new one. This is
                            // why _customIndex is assigned only after the loop: the old value must
                            // still be there to match against.
                            if (formulae[j].nameRefs[m] == _customIndex)
                                formulae[j].nameRefs[m] = index;
                        }
                    }
                }
            }

            _customIndex = index;
        }


        #endregion

        #region Public Properties

        public string Name
		{
			get
			{
				return _name2; 
			}
			set
			{
				_name2 = value;
                try
                {
                    // Enum.Parse succeeds for any BuiltInNames member name, and also for a numeric
                    // string. A null name raises ArgumentNullException and an unknown name raises
                    // ArgumentException; both mark the name as not built-in, and any other
                    // exception is rethrown.
                    BuiltInNames bin = (BuiltInNames)Enum.Parse(typeof(BuiltInNames), _name2);
                    _isBuiltin = true;
                }
                catch (ArgumentNullException) { _isBuiltin = false; }
                catch (ArgumentException) { _isBuiltin = false; }
                catch (Exception) { throw; }
			}
		}

		public string Comment
		{
			get
			{
				return _comment;
			}
			set
			{
				_comment = value;
			}
		}

		public string Value
		{
			get
			{
				if(this._definitionData == null)
					return "";
				else return FormulaCompiler.DecompileSheetFormula(_definitionData, _wb);
			}
			set
			{
				// The text must start with '=' and contain more than that one character. Only the
				// part after '=' is compiled, so "=Sheet1!A1" compiles "Sheet1!A1".
				if(value[0] != '=')
					throw new System.Exception(ErrorMessages.DefinedNameValueMustStartedWithEqualsSign);

                int length = value.Length;

				if(length <= 1)
					throw new System.Exception(ErrorMessages.DefinedNameValueMustStartedWithEqualsSign);

				_definitionData = FormulaCompiler.CompileFormula(value.Substring(1), _wb);

				// The scope index is replaced by what GetSingleColumnIndex reports for the new
				// definition, so setting Value can change SheetIndex.
				_index = FormulaCompiler.GetSingleColumnIndex(_definitionData, _wb);

                // Cells that depend on this name are recalculated straight away only when the
                // workbook has automatic calculation on.
                if (_wb.AutoCalculation)
					this.CalculateVariable();
			}
		}

		public string RefersTo
		{
			get
			{
				return this.Value;
			}
			set
			{
				this.Value = value;
			}
		}

        public bool Visible
        {
            get
            {
                return !_hidden;
            }
            set
            {
                _hidden = !value;
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Moves this name's index from the cells referenced by oldData to the cells referenced by
        /// newData. It does nothing when _wb.arps is false.
        /// </summary>
        internal void ResetFormulas(byte[] newData, byte[] oldData)
		{
			bool processThis = _wb.arps;
			if(!processThis)
				return;

			/* reset our formulas */	
			Worksheet ws = null;
			if(_index > 0)
				ws = _wb.Worksheets[(int)_index - 1];

			CellCollection formulae;
			IndexList rowSh;
			ParsedTokens colSh;
			ColumnList arrays;
			int j;
			// With a null oldData there are no previous references to remove, which is the case
			// for a first definition.
			if(oldData != null)
			{
				FormulaCompiler.CollectReferences(oldData, _wb, ws, out formulae, out rowSh, out colSh, out arrays);
				for(j = 0; j < formulae.Count; j++)
				{
					if(formulae[j].nameRefs != null)
						formulae[j].nameRefs.Remove(this.Index);
				}
			}

			FormulaCompiler.CollectReferences(newData, _wb, ws, out formulae, out rowSh, out colSh, out arrays);
			for(int k = 0; k < formulae.Count; k++)	
			{
				if(formulae[k].nameRefs == null)
					formulae[k].nameRefs = new IndexList();

				// The index is added only if it is not already present, so calling this repeatedly
				// with the same data does not create duplicate entries.
				if(formulae[k].nameRefs.IndexOf(Index) < 0)
					formulae[k].nameRefs.Add(Index);
			}
		}

        internal void CalculateVariable()
		{
            // _formulas is filled elsewhere. If it is null, nothing is recalculated.
            CellCollection array= _formulas;

			if(array != null)
			{
				for(int i = 0; i < array.Count; i++)
				{
					array[i].Calculate();
				}
			}
		}

        #endregion


        internal byte[] GetMedRbisPart()
        {
            byte[] nameBytes;
            // A built-in name is stored as two bytes, 0 followed by its BuiltInNames value,
            // instead of its encoded text.
            if (_isBuiltin)
            {
                BuiltInNames bin = (BuiltInNames)Enum.Parse(typeof(BuiltInNames), _name2);
                nameBytes = new byte[2] { 0, (byte)bin };
            }
            else
            {
                nameBytes = StringCodec.EncodeShortString(_name2);
            }

            byte[] dataArrayName;
            if (_definitionData != null && _definitionData.Length > 0)
            {
                // The first two definition bytes are not copied into the body, hence the "- 2".
                // For example, 4 name bytes and 9 definition bytes give 18 + 4 + 7 = 29 bytes, and
                // the length field then holds 25.
                dataArrayName = new byte[18 + nameBytes.Length + (_definitionData.Length - 2)];
            }
            else
            {
                dataArrayName = new byte[18 + nameBytes.Length];
            }

            // the defined name record may be fragmented, but we don't save it that way as we have everything in one piece
            Array.Copy(BitConverter.GetBytes((ushort)24), 0, dataArrayName, 0, 2);
            // Bytes 0-1 hold record id 24. Bytes 2-3 hold the size that follows the 4-byte header.
            Array.Copy(BitConverter.GetBytes((ushort)(dataArrayName.Length - 4)), 0, dataArrayName, 2, 2);

            ushort flags = 0;
            if (_hidden) flags |= 0x0001;
            if (_external) flags |= 0x0002;
            if (_description) flags |= 0x0004;
            if (_customMenu) flags |= 0x0008;
            if (_fnGroup) flags |= 0x0010;
            if (_isBuiltin) flags |= 0x0020;
            // Re-encodes the same bit layout that the record constructor decodes, so flags survive
            // a load and save unchanged.
            flags |= (ushort)(_functionGroupId << 6);
            if (_builtIn) flags |= 0x2000;
            if (_statusBarText) flags |= 0x4000;

            Array.Copy(BitConverter.GetBytes(flags), 0, dataArrayName, 4, 2);

            Array.Copy(BitConverter.GetBytes((short)_builtInIndex), 0, dataArrayName, 6, 2);
            if (_isBuiltin)
            {
                // Offset 7 takes the low byte of 1 for a built-in name, or of the name length,
                // written over the high byte from the line above.
                Array.Copy(BitConverter.GetBytes((short)1), 0, dataArrayName, 7, 2);
            }
            else
            {
                Array.Copy(BitConverter.GetBytes((short)((byte)_name2.Length)), 0, dataArrayName, 7, 2);
            }

            if (_definitionData != null && _definitionData.Length > 0)
            {
                // The first two definition bytes are placed at offset 8 as the formula length
                // field. The remaining bytes follow the name at offset 18 plus the name length.
                Array.Copy(_definitionData, 0, dataArrayName, 8, 2);
            }
            else
            {
                // NO FORMULA length =0
                Array.Copy(BitConverter.GetBytes((ushort)0), 0, dataArrayName, 8, 2);
            }
            // Bytes 10-11 and 14-17 are left zero. Offset 12 gets the scope index truncated to 16
            // bits.
            Array.Copy(BitConverter.GetBytes((ushort)_index), 0, dataArrayName, 12, 2);
            Array.Copy(nameBytes, 0, dataArrayName, 18, nameBytes.Length);

            if (_definitionData != null && _definitionData.Length > 2)
            {
                // copy all the formula part of definition  
                Array.Copy(_definitionData, 2, dataArrayName, 18 + nameBytes.Length, _definitionData.Length - 2);
            }

            return dataArrayName;
        }

        internal byte[] GetIraRbisPart()
        {
            byte[] nameBytes = StringCodec.EncodeShortString(this._name2);
            byte[] arrayCommentBytes = StringCodec.EncodeShortString(_comment);
            // The layout is a 4-byte header, 16 fixed bytes, then the encoded name and comment.
            // Bytes 8-15 stay zero.
            byte[] dataArray = new byte[4 + 16 + nameBytes.Length + arrayCommentBytes.Length];

            // Record id 2196 appears both in the header and again at offset 4, followed by a zero
            // at offset 6.
            Array.Copy(BitConverter.GetBytes((ushort)2196), 0, dataArray, 0, 2);
            Array.Copy(BitConverter.GetBytes((ushort)(dataArray.Length - 4)), 0, dataArray, 2, 2);

            Array.Copy(BitConverter.GetBytes((ushort)2196), 0, dataArray, 4, 2);
            Array.Copy(BitConverter.GetBytes((ushort)0), 0, dataArray, 6, 2);

            // The name and comment lengths are each cast to a byte before being widened to a
            // 16-bit field, so only the low 8 bits of each length are stored.
            Array.Copy(BitConverter.GetBytes((short)((byte)_name2.Length)), 0, dataArray, 16, 2);

            Array.Copy(BitConverter.GetBytes((short)((byte)_comment.Length)), 0, dataArray, 18, 2);

            Array.Copy(nameBytes, 0, dataArray, 20, nameBytes.Length);

            Array.Copy(arrayCommentBytes, 0, dataArray, 20 + nameBytes.Length, arrayCommentBytes.Length);
			return dataArray;
        }


    }
    #endregion



}
