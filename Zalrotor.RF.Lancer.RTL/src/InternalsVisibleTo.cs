using System.Runtime.CompilerServices;

// The tests drive the data machines through the messages their control machine sends them.
[assembly: InternalsVisibleTo("Lancer.Tests")]
