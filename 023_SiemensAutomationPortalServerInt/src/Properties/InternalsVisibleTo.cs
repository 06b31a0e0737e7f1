using System.Runtime.CompilerServices;

// The tests drive the program through its own (internal) classes.
[assembly: InternalsVisibleTo("Siemens.Automation.Tests")]
