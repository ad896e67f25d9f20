/*
 * Wraps chart attribute output in XML elements. The constructor stores one ChartWriter2 for the
 * given chart, and WriteChildren emits one element per stored writer, letting each add its
 * attribute.
 */
using System.Xml;
using Bytescout.Spreadsheet.Charts;
using System.Collections;

namespace Bytescout.Spreadsheet
{
	internal class ChartWriterList
	{
		/// <summary>
		/// Holds ChartWriter2 items cast back on read.
		/// </summary>
		private ArrayList writers = new ArrayList();

        public ChartWriterList(Chart chart)
        {
            ChartWriter2 item = new ChartWriter2(chart);
            this.writers.Add(item);
        }

        public void WriteChildren(XmlWriter xml_writer)
        {
            for (int i = 0; i < this.writers.Count; i++)
            {
                ChartWriter2 writer = this.writers[i] as ChartWriter2;
                // Opening the element first gives WriteXml an element to attach its attribute to.
                xml_writer.WriteStartElement(StringTable3.GetString("1", 60133));
                writer.WriteXml(xml_writer);
                xml_writer.WriteEndElement();
            }
        }
	}
}
