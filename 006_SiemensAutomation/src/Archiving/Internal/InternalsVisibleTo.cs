using System.Runtime.CompilerServices;

// IZipExtractor and ZipArchivedFileInfo are used by the file IO and utilities assemblies.
[assembly: InternalsVisibleTo("Siemens.Automation.FileIO")]
[assembly: InternalsVisibleTo("Siemens.Automation.Utilities")]
