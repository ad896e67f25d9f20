using ByteScout.TextRecognition;

/// <summary>
/// The members the recognizers call, over the licence state's own ones.
/// </summary>
internal partial class LicenseState
{
	internal bool IsRegistered
	{
		get { return IsValid && !IsTrial; }
	}

	internal static string GetEvaluationNotice()
	{
		return GetTrialMessage();
	}

	internal void ConsumeCredit(long count)
	{
		RegisterUsage(count);
	}

	internal void SmallPagesLeftCorrection(long count)
	{
		RegisterUsage(count);
	}
}
