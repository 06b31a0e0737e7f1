using System.Runtime.CompilerServices;

// The tests drive the internal client classes (process starter, undo stack, WER checks).
[assembly: InternalsVisibleTo("Siemens.Automation.Tests")]
