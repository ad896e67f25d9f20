/*
 * Writes indented diagnostic lines and byte dumps to a replaceable sink, indenting by the depth of
 * a stack of named scopes; callers push a scope, log, then pop it in matching order.
 */
using System.Collections.Generic;

static class DiagnosticLog
{
    public static void LogFormat(string data, params object[] a)
    {
        Output.WriteLine(ScopeDepth(), string.Format(data, a));
    }

    public static void LogBytes(string name, byte[] value)
    {
        Output.WriteBytes(ScopeDepth(), name, value);
    }

    public static string CurrentScope()
    {
        if (levelIndex.Count > 0)
            return levelIndex.Peek();
        return null;
    }

    public static void PopScope()
    {
        levelIndex.Pop();
    }

    public static void PushScope(string lvl)
    {
        // The header is written before the push, so it sits one level above the lines logged
        // inside its own scope.
        Output.WriteLine(ScopeDepth(), "[" + lvl + "]");

        levelIndex.Push(lvl);
    }

    public static int ScopeDepth()
    {
        return levelIndex.Count;
    }

    static Stack<string> levelIndex = new Stack<string>();

    public static ILogSink Output = new Microsoft.Office.Crypto.Agile.ConsoleLog();
}
