using System;
using System.IO;
using System.Reflection;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void MainReportsThatItSetsPermissionsAndWhyItFailsOnMono()
    {
        var main = Assembly.Load("AccessWritesConsole").GetType("AccessWritesConsole.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        var output = new StringWriter();
        var saved = Console.Out;
        Console.SetOut(output);
        try { main.Invoke(null, new object[] { new string[0] }); }
        finally { Console.SetOut(saved); }
        var text = output.ToString();
        Assert.Contains("Setting Directory Permissions......", text);
        Assert.Contains("Error setting directory permissions for", text);
    }
}
