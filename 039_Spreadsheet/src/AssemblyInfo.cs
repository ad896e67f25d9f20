using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;
[assembly: AssemblyTitle("Spreadsheet library")]
[assembly: AssemblyDescription("Spreadsheet library")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Bytescout")]
[assembly: AssemblyProduct("Bytescout Spreadsheet Library")]
[assembly: AssemblyCopyright("Copyright © Bytescout 2006-2018")]
[assembly: AssemblyTrademark("Bytescout")]
[assembly: AssemblyCulture("")]
[assembly: SecurityPermission(SecurityAction.RequestMinimum, Execution = true)]
[assembly: CLSCompliant(true)]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("4.7.1.2054")]
[assembly: System.Resources.NeutralResourcesLanguage("en-US", System.Resources.UltimateResourceFallbackLocation.MainAssembly)]
