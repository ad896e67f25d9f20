using System.Reflection;

// Shown by the About box.
[assembly: AssemblyTitle("BarCode Reader")]
[assembly: AssemblyProduct("BarCode Reader")]
[assembly: AssemblyCompany("Bytescout")]
