using System.Reflection;
using System.Runtime.CompilerServices;

// The product and version the Updater reads from the program's file (RibbonCheckUpdatesCommand starts it in this folder).
[assembly: AssemblyTitle("TalraRo.TableXplorer")]
[assembly: AssemblyCompany("TalraRo Software")]
[assembly: AssemblyProduct("TableXplorer")]
[assembly: AssemblyVersion("1.0.0.0")]

// The tests drive the program's own (internal) classes.
[assembly: InternalsVisibleTo("TableXplorer.Tests")]
