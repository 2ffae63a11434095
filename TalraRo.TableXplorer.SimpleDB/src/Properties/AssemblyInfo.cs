using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("TableXplorer.Tests")]
