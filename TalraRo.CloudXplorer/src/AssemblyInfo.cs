using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("TalraRo.CloudXplorer.UI")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("TalraRo Software")]
[assembly: AssemblyProduct("CloudXplorer")]
[assembly: AssemblyCopyright("Copyright © TalraRo Software 2011")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: NeutralResourcesLanguage("en-US")]
[assembly: AssemblyVersion("4.6.0.0")]
[assembly: InternalsVisibleTo("CloudXplorer.Tests")]
