using System.Runtime.CompilerServices;

// The tests drive the program's own (internal) classes.
[assembly: InternalsVisibleTo("TableXplorer.Tests")]
