/*
 * Template field kinds as ints 0–6; unknown is 0, so it is the default.
 */
namespace ByteScout.InvoiceParser
{
	internal enum TemplateFieldType
	{
		unknown = 0,

		regex = 1,

		macros = 2,

		rectangle = 3,

		@static = 4,

		structure = 5,

		direction = 6
	}
}
