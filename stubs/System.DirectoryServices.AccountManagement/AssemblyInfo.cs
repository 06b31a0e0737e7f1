// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono).
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]
