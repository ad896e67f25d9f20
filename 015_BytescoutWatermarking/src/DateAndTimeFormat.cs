/*
 * Four date styles, short or long, each with or without the time.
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
