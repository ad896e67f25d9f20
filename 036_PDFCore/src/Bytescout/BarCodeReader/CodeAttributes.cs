using System;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// A general attribute which is used to unify code language dispatching for different types of code attributes
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class AbbreviationAttribute : Attribute
    {
        private string abbreviation;

        /// <summary>
        /// Common abbreviation
        /// </summary>
        public string Abbreviation
        {
            get { return abbreviation; }
            set { abbreviation = value; }
        }

        /// <summary>
        /// Initializes object to hold common field
        /// </summary>
        /// <param name="abbreviation">Common abbreviation</param>
        public AbbreviationAttribute(string abbreviation)
        {
            this.Abbreviation = abbreviation;
        }
    }

    /// <summary>
    /// A general attribute to describe country where a given code is mostly used
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CountryAttribute : Attribute
    {
        private Country country;

        /// <summary>
        /// The country where the given code is mostly used
        /// </summary>
        public Country Country
        {
            get { return country; }
            set { country = value; }
        }

        /// <summary>
        /// Initializes object to hold common field
        /// </summary>
        /// <param name="country">Common field</param>
        public CountryAttribute(Country country)
        {
            this.Country = country;
        }
    }

    /// <summary>
    /// A general attribute to store code description
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute : Attribute
    {
        private string description;

        /// <summary>
        /// Common description
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Initializes object to hold common field
        /// </summary>
        /// <param name="description">Common field</param>
        public DescriptionAttribute(string description)
        {
            this.Description = description;
        }
    }

    /// <summary>
    /// A general attribute used only internally to store identifiers for unified parsing function
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ParserAttribute : Attribute
    {
        private readonly string elementId;

        /// <summary>
        /// Element's ID
        /// </summary>
        public string ElementId
        {
            get { return elementId; }
        }

        /// <summary>
        /// Initializes object to hold common field
        /// </summary>
        /// <param name="elementId">Common field</param>
        public ParserAttribute(string elementId)
        {
            this.elementId = elementId;
        }
    }
}
