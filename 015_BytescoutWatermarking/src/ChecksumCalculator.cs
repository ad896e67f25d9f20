// Stand-in for the key checksum that SerialKey.VerifyKey calls. Its algorithm is not in the
// project's files, so it computes nothing: every call throws, VerifyKey catches that and the key
// is refused. The library then runs unlicensed and marks its output as a trial.
using System;

internal sealed class ChecksumCalculator
{
	public uint ms(string text)
	{
		throw new NotSupportedException("The key checksum is not available.");
	}
}
