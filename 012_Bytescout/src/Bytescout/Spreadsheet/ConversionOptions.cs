/*
 * Holds the delimiter, quote string and output format for a conversion, and exposes each through a
 * read-write property. The field initializers give a comma, a double quote and OutputFormat.None,
 * but the only constructor overwrites all three with its arguments as given.
 */
using Bytescout.Spreadsheet;
namespace Bytescout.Spreadsheet
{
    public class ConversionOptions
    {
        private OutputFormat outputFormat = OutputFormat.None;
        private string delimiter = ",";
        private string quote = "\"";
        public ConversionOptions(string Delimiter, string Quote, OutputFormat Format)
        {
            this.delimiter = Delimiter;
            this.quote = Quote;
            this.outputFormat = Format;
        }
        
        public OutputFormat OutputFormat
        {
            get { return outputFormat; }
            set { outputFormat = value; }
        }
        
        public string Delimiter
        {
            get { return delimiter; }
            set { delimiter = value; }
        }
        
        public string Quote
        {
            get { return quote; }
            set { quote = value; }
        }
    }
}
