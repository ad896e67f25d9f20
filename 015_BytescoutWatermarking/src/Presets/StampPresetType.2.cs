/*
 * Twenty stamp preset names, which take the values 0 to 19 in declared order.
 */
namespace Bytescout.Watermarking.Presets
{
	public enum StampPresetType
	{
		APPROVED,
		CENSORED,
		CERTIFIED,
		CONFIDENTIAL,
		COPY,
		COPYRIGHTED,
		DEMO,
		DONOTCOPY,
		DRAFT,
		EXAMPLE,
		FILE_COPY,
		FINAL,
		ORIGINAL,
		PRELIMINARY,
		PREVIEW,
		PRIVATE,
		PROOF,
		PROTECTED,
		SAMPLE,
		TOP_SECRET
	}
}
