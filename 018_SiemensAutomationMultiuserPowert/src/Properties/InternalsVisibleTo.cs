using System.Runtime.CompilerServices;

// The tests run the program through Program.Run, as Main joins it.
[assembly: InternalsVisibleTo("Siemens.Automation.Tests")]
