// Stand-ins for two build pieces the licence manager (027 LicenseManager2.cs) names and that are defined
// nowhere. BuildSettings.bhhs makes the constructor refuse to start; no such build is made here, so it is
// off. TraceWriter.aylw writes a debugger-only notice to the trace.
internal static class BuildSettings
{
	internal const bool bhhs = false;
}

internal static class TraceWriter
{
	internal static void aylw(string text)
	{
		System.Diagnostics.Trace.WriteLine(text);
	}
}
