using System.Runtime.CompilerServices;

// The tests drive the provider's own (internal) classes.
[assembly: InternalsVisibleTo("TableXplorer.Tests")]
