/*
 * Holds a name, a System.Data DbType and an untyped value as one mutable record, filled either
 * through the three-argument constructor or field by field through the properties; nothing here
 * checks or converts them.
 */
using System;
using System.Data;

namespace Reporting
{
    public class SQL_PARAMETER
    {
        private string _Name;
        private DbType _Type;
        private object _Value;

        /// <summary>
        /// Defaults give an empty name, DbType.String and a null value.
        /// </summary>
        public SQL_PARAMETER() 
        {
            _Name = string.Empty;
            _Type = DbType.String;
            _Value = null;
        } // constructor

        /// <summary>
        /// Arguments are stored exactly as passed, including null.
        /// </summary>
        public SQL_PARAMETER(string name, DbType type, object value) 
        {
            _Name = name;
            _Type = type;
            _Value = value;
        } // constructor

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        } // Name - prop

        public DbType Type
        {
            get { return _Type; }
            set { _Type = value; }
        } // Type - prop

        /// <summary>
        /// Value is object, so nothing ensures it matches Type.
        /// </summary>
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        } // Value - prop
    } // class SQL_PARAMETER
} // namespace Reporting
