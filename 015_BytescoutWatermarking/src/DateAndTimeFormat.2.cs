/*
 * Four date styles, each short or long, with or without time.
 */
namespace Bytescout.Watermarking
{
	public enum DateAndTimeFormat
	{
		ShortDate,
		ShortDateWithTime,
		LongDate,
		LongDateWithTime
	}
}
