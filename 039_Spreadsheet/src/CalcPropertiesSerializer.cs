/*
 * Reads and writes the workbook's automatic-calculation flag as XML. ReadAutoCalculation scans the
 * current element's attributes and returns false only when the mode attribute holds one specific
 * value. WriteAutoCalculation emits a single element with one fixed attribute only when the
 * workbook is not auto-calculating, so the default state is expressed by writing nothing.
 */
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Structures;
using System.Xml;

internal class CalcPropertiesSerializer
{
    public static bool ReadAutoCalculation(XmlReader reader)
    {
        // Defaults to true, so an element with no attributes or an unrecognised mode value means
        // automatic calculation.
        bool autoCalculation = true;
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name, modeAttribute = StringTable3.GetString("", 60129), value;
            switch (name)
            {
                case { } attribute when attribute == modeAttribute:
                    value = reader.Value;
                    switch (value)
                    {
                        case { } mode when mode == StringTable3.GetString("", 59232):
                            autoCalculation = false;
                            break;
                    }
                    break;
            }
        }
        // Moves the reader from its last attribute back to the element node so the caller
        // continues from a predictable position.
        reader.MoveToElement();
        return autoCalculation;
    }
    public static void WriteAutoCalculation(XmlWriter writer, Workbook workbook)
    {
        // When AutoCalculation is true nothing is written, which the reader's true default turns
        // back into automatic calculation.
        bool shouldWrite, manual = !workbook.AutoCalculation;
        switch (manual)
        {
            case true:
                shouldWrite = manual;
                if (shouldWrite)
                {
                    {
                        writer.WriteStartElement(StringTable3.GetString("", 59191));
                        writer.WriteAttributeString(StringTable3.GetString("", 62586), StringTable3.GetString("", 58719));
                        writer.WriteEndElement();
                    }
                }
                break;
        }
    }
}
