/*
 * Collects named values into FieldsByName, a Hashtable from each name to an ArrayList of values in
 * insertion order. It is filled either from a field definition, using the static NameValueTable
 * key translation, or from comma-separated NAME=value text. The static constructor builds the
 * translation table once. Both instance constructors only append, so repeated names accumulate
 * several values. Lookups return the stored lists and table themselves, so changes made through
 * GetValues or GetFields alter the map.
 */
using System;
using System.Collections;

namespace Bytescout.PDF
{
	internal class ParameterMap
	{
		public static PdfName NameKey01 = new PdfName(StringLookup.agku("䄎晶巺", 59203));
		public static PdfName NameKey02 = new PdfName(StringLookup.agku("䅄晪巩䅇", 63146));
		public static PdfName NameKey03 = new PdfName(StringLookup.agku("䄎晶巺", 59048));
		public static PdfName NameKey04 = new PdfName(StringLookup.agku("䄎晪巰", 59251));
		public static PdfName NameKey05 = new PdfName(StringLookup.agku("䅂晳巶䅎", 63689));
		public static PdfName NameKey06 = new PdfName(StringLookup.agku("䅂晲巰", 58635));
		public static PdfName NameKey07 = new PdfName(StringLookup.agku("䅔晬巸", 61955));
		public static PdfName NameKey08 = new PdfName(StringLookup.agku("䅅晿巹䅑", 61706));
		public static PdfName NameKey09 = new PdfName(StringLookup.agku("䅐晹巭", 61130));
		public static PdfName NameKey10 = new PdfName(StringLookup.agku("䅔晲已", 61237));
		public static PdfName NameKey11 = new PdfName(StringLookup.agku("䄎晳巽", 58723));
		public static PdfName NameKey12 = new PdfName(StringLookup.agku("䅙晬巴䅙晬巴", 61560));
		public static PdfName NameKey13 = new PdfName(StringLookup.agku("䅃晫巶", 61452));
		public static PdfName NameKey14 = new PdfName(StringLookup.agku("䅂晲己䅌", 57622));
		public static PdfName NameKey15;
		public static PdfName NameKey16 = new PdfName(StringLookup.agku("䄎晶巢", 58267));
		public static PdfName NameKey17 = new PdfName(StringLookup.agku("䅉晲巾", 59658));
		public static System.Collections.Hashtable NameValueTable;
		/// <summary>
		/// NameKey15 is set to the same instance as NameKey14, so both reach the one table entry.
		/// NameKey13 gets no entry.
		/// </summary>
		static ParameterMap()
		{
			NameKey15=NameKey14;
			NameValueTable = new System.Collections.Hashtable();
			NameValueTable[NameKey01] = StringLookup.agku("ۛڽࡐܼࠥޢ૙ࠩ", 60061);
			NameValueTable[NameKey02] = StringLookup.agku("ۛڽࡸࠦۼފ૛ࠤંࢃࣁ", 61538);
			NameValueTable[NameKey04] = StringLookup.agku("ۚڽࡻࠥۼޠ૚ࠥ", 63536);
			NameValueTable[NameKey03] = StringLookup.agku("ۖڼࡷࠧ۽ލ૚ࠩં", 62042);
			NameValueTable[NameKey05] = StringLookup.agku("ۗڼࡽࠦۺޚ૙", 62772);
			NameValueTable[NameKey07] = StringLookup.agku("ۖڪࡹࠦۻއ૙ࠧ", 61069);
			NameValueTable[NameKey08] = StringLookup.agku("ۗڿࡾࠢۿޒ૛ࠩ", 62289);
			NameValueTable[NameKey06] = StringLookup.agku("ۑڿࡲࠧۻވ૘ࠤં", 58603);
			NameValueTable[NameKey14] = StringLookup.agku("ۖڲ", 61617);
			NameValueTable[NameKey16] = StringLookup.agku("ۚڞࡼࠩۿމ૝ࠪં", 58370);
			NameValueTable[NameKey17] = StringLookup.agku("ۛڲࡺࠧۡޒ૜", 61014);
			NameValueTable[NameKey09] = StringLookup.agku("ۖڰࡲࠧ۽ޓ૘ࠪ", 61863);
			NameValueTable[NameKey10] = StringLookup.agku("ۘڶࡺࠨۻކ૘ࠩ", 62780);
			NameValueTable[NameKey11] = StringLookup.agku("ۛڰࡽࠡۼވ૜ࠩ", 60042);
			NameValueTable[NameKey12] = StringLookup.agku("ۚڷࡷࠧ۽ޒ૜ࠩγ૖ࠧ", 59737);
			return;
		}
		/// <summary>
		/// Walks each group of the definition, reading elem.ajgg elements. Each element's index 0
		/// is looked up in NameValueTable, and index 1 is converted and appended under the
		/// translated name. Elements whose key has no translation are ignored. Names are stored as
		/// translated, without the upper-casing the text constructor applies.
		/// </summary>
		public ParameterMap(FieldDefinition definition)
		{
			foreach (FieldDefinitionGroup elem in definition)
			{
				for (int i = 0; i < elem.ajgg; i++)
				{
					FieldDefinition p = (FieldDefinition)elem[i];
					string key = (string)NameValueTable[p[0]];
					if (key == null)
						continue;
					System.Collections.ArrayList value = (System.Collections.ArrayList)FieldsByName[key];
					if (value == null)
					{
						value = new System.Collections.ArrayList();
						FieldsByName[key] = value;
					}
					value.Add(((PdfValue)p[1]).__nf4ce502892516fc42ad8ec3c());
				}
			}
		}
		/// <summary>
		/// Instance field initializers run before either constructor body, so this table exists
		/// even though it is declared after the first constructor.
		/// </summary>
		public System.Collections.Hashtable FieldsByName = new System.Collections.Hashtable();
		/// <summary>
		/// Each token must contain '='. For example, "a=1, b=x=y, A=2" yields A -&gt; [1, 2] and B
		/// -&gt; [x=y], because the name is cut at the first '=' and upper-cased with the invariant
		/// culture. Spaces around '=' are kept, so "a = 1" is stored under "A " with value " 1".
		/// Empty text or a trailing comma yields an empty token and throws ArgumentException.
		/// </summary>
		public ParameterMap(string text)
		{
			CsvTokenizer p = new CsvTokenizer(text);
			while (p.HasMore())
			{
				string pair = p.ReadNext();
				int i = pair.IndexOf('=');
				if (i == -1)
				{
					throw new ArgumentException(StringLookup.agku("ۗڰࡺࠨۦދ૚ࠪγۧލ૙ࠧγ۵ઙࠩா", 58546));
				}
				string name = pair.Substring(0, i).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				string value = pair.Substring(i + 1);
				System.Collections.ArrayList values = (System.Collections.ArrayList)FieldsByName[name];
				if (values == null)
				{
					values = new System.Collections.ArrayList();
					FieldsByName[name] = values;
				}
				values.Add(value);
			}
		}
		/// <summary>
		/// Lists are only created when a value is added, so a stored list is never empty and index
		/// 0 always exists. An unknown name returns null, and the Hashtable lookup is
		/// case-sensitive.
		/// </summary>
		public string GetFirstValue(string name)
		{
			System.Collections.ArrayList values = (System.Collections.ArrayList)FieldsByName[name];
			if (values != null)
				return (string)values[0];
			else
				return null;
		}
		public System.Collections.ArrayList GetValues(string name)
		{
			System.Collections.ArrayList ret = (System.Collections.ArrayList)FieldsByName[name];
			return ret;
		}
		public Hashtable GetFields()
		{
			return FieldsByName;
		}
		public override string ToString()
		{
			return FieldsByName.ToString();
		}
	}
}
