using System;
using System.Collections;
using Bytescout.Spreadsheet.Structures;

namespace Bytescout.Spreadsheet.Generic
{
    /// <summary>
    /// Collection letter of defined names in the workbook.
    /// </summary>
    public class DefinedNameList : Bytescout.Spreadsheet.COM.IDefinedNameList
    {
        #region Fields

        private Workbook mSpreadsheet;
        private ArrayList mNames = new ArrayList();

        #endregion


        #region Constructor

        internal DefinedNameList(Workbook parentWorkbook)
        {
            mSpreadsheet = parentWorkbook;
        }
        #endregion

        #region Properties.Public
        /// <summary>
        /// Get defined name by its index
        /// </summary>
        public Bytescout.Spreadsheet.DefinedName this[int index]
        {
            get
            {
                return (DefinedName)mNames[index];
            }
        }

        /// <summary>
        /// get definedname with specified name, or throw an exception
        /// </summary>
        public Bytescout.Spreadsheet.DefinedName this[string name]
        {
            get
            {
                int index = IndexOf(name);

                if (index > -1)
                {
                    return (DefinedName)mNames[index];
                }

                throw new DefinedNameException(string.Format(ErrorMessages.WorkbookNameNotFound, name));
            }
        }

        /// <summary>
        /// number of names
        /// </summary>
        public int Count
        {
            get
            {
                return mNames.Count;
            }
        }
        #endregion

        #region Methods.Internal

        /// <summary>
        /// add definedname. NO validating
        /// </summary>
        internal void AppendName(DefinedName name)
        {
            name.UpdateIndex(mNames.Count); // set index
            mNames.Add(name); // fill collection
        }

        #endregion

        #region Methods.Public

        /// <summary>
        /// add definedname (replace formula if definedname already exists). 
        /// </summary>
        public Bytescout.Spreadsheet.DefinedName Add(string name, string formula)
        {
            int index = IndexOf(name); // find defname with the same name
            DefinedName defName;

            if (index >= 0) // if found,
            {
                defName = (DefinedName)mNames[index]; // return it, with changing formula
                defName.Value = formula;
            }
            else
            {
                defName = new DefinedName(name); // create new defname
                defName.Workbook = this.mSpreadsheet;
                defName.Value = formula;
                defName.UpdateIndex(mNames.Count); // set index
                mNames.Add(defName); // append to list
            }

            return defName;
        }

        /// <summary>
        /// Remove named expression with specified index 
        /// Attention! It changes indexes of all other defined names
        /// </summary>
        public void RemoveAt(int index)
        {
            mNames.RemoveAt(index);

            // update indexes
            for (int i = index; i < mNames.Count; i++)
            {
                this[i].UpdateIndex(i);
            }
        }

        /// <summary>
        ///  Get index of defname with specified name in the formula.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (name == ((DefinedName)mNames[i]).Name)
                {
                    return i;
                }
            }

            // still not found
            return -1;
        }

        #endregion
    }
}
