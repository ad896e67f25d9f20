/*
 * Holds the lock flags of a drawing shape, reads them from the attributes of a lock element and
 * writes them back as an a:spLocks element. Flags come from an XmlReader positioned on the
 * element, from a PictureShape (aspect ratio only), or from the setters. WriteXml emits one
 * attribute with value "1" per set flag. Reading and writing use the same attribute-to-property
 * pairs, so a value read from a file is written back under the same attribute name.
 */
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.MSODrawing;


namespace Bytescout.Spreadsheet.XLSX.MSODrawing
{
	internal class PictureLockXml
	{
		bool noGrouping;
		bool noSelect;
		bool lockAspectRatio;
		bool noRotation;
		bool noMove;
		bool noResize;
		bool noEditPoints;
		bool noAdjustHandles;
		bool noChangeArrowheads;
		bool noChangeShapeType;
		bool noCrop;

		public PictureLockXml() { }

		/// <summary>
		/// Only LockAspectRatio is taken from the shape; every other flag stays false.
		/// </summary>
		public PictureLockXml(PictureShape shape)
		{
			this.LockAspectRatio = shape.LockAspectRatio;
		}

		/// <summary>
		/// Expects the reader on the lock element and walks its attributes, setting the matching
		/// flag for each one. Attributes not in the switch are skipped, and absent ones leave their
		/// flag false.
		/// </summary>
		public PictureLockXml(XmlReader reader)
		{
			while ( reader.MoveToNextAttribute() )
			{
				string attrName = reader.Name;

				switch ( attrName )
				{
				case "noChangeAspect":
					// Only the integer 1 gives true, so "0" or "2" give false. A non-integer such
					// as "true" makes int.Parse throw FormatException, which aborts the
					// constructor. InvariantCulture keeps parsing independent of the thread's
					// culture.
					LockAspectRatio	= int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noChangeArrowheads":
					NoChangeArrowheads = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noEditPoints":
					NoEditPoints = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noAdjustHandles":
					NoAdjustHandles = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noChangeRatio":
					NoChangeShapeType = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noDrilldown":
					NoCrop = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noGrp":
					NoGrouping = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noMove":
					NoMove = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noResize":
					NoResize = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noRot":
					NoRotation = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				case "noSelect":
					NoSelect = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1;
					break;
				}
			}

			// Moves the reader from the last attribute back to the element, so the caller's next
			// Read continues from the element rather than from an attribute node.
			reader.MoveToElement();
		}

		public bool NoGrouping
		{
			get { return noGrouping; }
			set { noGrouping = value; }
		}

		public bool NoSelect
		{
			get { return noSelect; }
			set { noSelect = value; }
		}

		public bool LockAspectRatio
		{
			get { return lockAspectRatio; }
			set { lockAspectRatio = value; }
		}

		public bool NoRotation
		{
			get { return noRotation; }
			set { noRotation = value; }
		}

		public bool NoMove
		{
			get { return noMove; }
			set { noMove = value; }
		}

		public bool NoResize
		{
			get { return noResize; }
			set { noResize = value; }
		}

		public bool NoEditPoints
		{
			get { return noEditPoints; }
			set { noEditPoints = value; }
		}

		public bool NoAdjustHandles
		{
			get { return noAdjustHandles; }
			set { noAdjustHandles = value; }
		}

		public bool NoChangeArrowheads
		{
			get { return noChangeArrowheads; }
			set { noChangeArrowheads = value; }
		}

		public bool NoChangeShapeType
		{
			get { return noChangeShapeType; }
			set { noChangeShapeType = value; }
		}

		public bool NoCrop
		{
			get { return noCrop; }
			set { noCrop = value; }
		}

		/// <summary>
		/// Writes nothing at all when every flag is false, so a shape without locks gets no lock
		/// element.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if ( !noGrouping && !noSelect && !lockAspectRatio && !noRotation && !noMove && !noResize && !noEditPoints && !noAdjustHandles && !noChangeArrowheads && !noChangeShapeType && !noCrop )
				return;

			writer.WriteStartElement("a:spLocks");

			// Attributes are written only for set flags, always as "1". A false flag is left out
			// rather than written as "0", which matches the reader treating an absent attribute as
			// false.
			if ( noGrouping ) writer.WriteAttributeString("noGrp", "1");
			if ( noSelect ) writer.WriteAttributeString("noSelect", "1");
			if ( lockAspectRatio ) writer.WriteAttributeString("noChangeAspect", "1");
			if ( noRotation ) writer.WriteAttributeString("noRot", "1");
			if ( noMove ) writer.WriteAttributeString("noMove", "1");
			if ( noResize ) writer.WriteAttributeString("noResize", "1");
			if ( noEditPoints ) writer.WriteAttributeString("noEditPoints", "1");
			if ( noAdjustHandles ) writer.WriteAttributeString("noAdjustHandles", "1");
			if ( noChangeArrowheads ) writer.WriteAttributeString("noChangeArrowheads", "1");
			if ( noChangeShapeType ) writer.WriteAttributeString("noChangeRatio", "1");
			if ( noCrop ) writer.WriteAttributeString("noDrilldown", "1");

			writer.WriteEndElement();
		}
	}
}
