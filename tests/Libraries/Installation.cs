using System;
using System.IO;
using System.Linq;

namespace Siemens.Automation.Tests.Libraries
{
    /// <summary>
    /// A temporary installation folder: bin/ holds copies of the library assemblies (and of this test
    /// assembly, for the workers), and code that
    /// must see this folder as its installation (the libraries find it from their own location and
    /// keep it in static state) runs in an application domain based on bin/.
    /// </summary>
    internal sealed class Installation : IDisposable
    {
        private static readonly string[] s_Assemblies =
        {
            "Siemens.Automation.Features", "Siemens.Automation.FileIO", "Siemens.Automation.Utilities",
            "Siemens.Automation.Archiving", "Siemens.Automation.Cryptography", "Siemens.Automation.Licensing.Alm",
            "Siemens.Automation.ComponentContracts", "Siemens.Automation.Basics", "Siemens.Automation.ServiceLocator",
            "Newtonsoft.Json", "Siemens.Automation.Tests"
        };

        private AppDomain m_Domain;

        public Installation()
        {
            Root = Path.Combine(Path.GetTempPath(), "inst-" + Guid.NewGuid().ToString("N"));
            Bin = Path.Combine(Root, "bin");
            Directory.CreateDirectory(Bin);

            string source = Path.GetDirectoryName(typeof(Installation).Assembly.Location);
            foreach (string file in Directory.GetFiles(source))
            {
                string name = Path.GetFileName(file);
                bool isLibrary = s_Assemblies.Any(x => name.StartsWith(x + ".dll", StringComparison.Ordinal));
                bool isNative = name.EndsWith(".so", StringComparison.Ordinal) || name.Contains(".so.");
                if (isLibrary || isNative)
                {
                    File.Copy(file, Path.Combine(Bin, name));
                }
            }
        }

        public string Root { get; }

        public string Bin { get; }

        public string WriteFile(string relativePath, string content)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Creates the worker in the installation's application domain (one domain per installation).
        /// </summary>
        public T Create<T>() where T : MarshalByRefObject
        {
            if (m_Domain == null)
            {
                var setup = new AppDomainSetup { ApplicationBase = Bin };
                m_Domain = AppDomain.CreateDomain("Installation " + Path.GetFileName(Root), null, setup);
            }

            // Loaded by name from bin/ (the test assembly is copied there too), so that the libraries it
            // uses are the copies in bin/.
            return (T)m_Domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public void Dispose()
        {
            if (m_Domain != null)
            {
                AppDomain.Unload(m_Domain);
                m_Domain = null;
            }

            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }
    }
}
