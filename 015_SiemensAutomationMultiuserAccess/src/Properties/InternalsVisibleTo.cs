using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Siemens.Automation.Tests")]
