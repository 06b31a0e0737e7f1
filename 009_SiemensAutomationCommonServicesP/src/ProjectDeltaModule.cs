using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ninject.Modules;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Binds the project delta engine and loads the delta plug-ins (assemblies named
    /// *.Delta.PlugIn.dll, any case) that lie beside the engine's assembly.
    /// Use: <c>kernel.Load(new ProjectDeltaModule());</c> and bind
    /// <see cref="IProjectDeltaAccess"/> to <see cref="ProjectDeltaAccess"/>.
    /// </summary>
    [PublicUse]
    public class ProjectDeltaModule : DeltaPlugInModule
    {
        private const string c_PlugInFileSuffix = ".Delta.PlugIn.dll";

        public override void Load()
        {
            base.Load();
            Bind<ISerializer>().To<Serializer>();
            Kernel.Load(LoadPlugInModules(Path.GetDirectoryName(typeof(ProjectDeltaModule).Assembly.Location)));
        }

        private static INinjectModule[] LoadPlugInModules(string folder)
        {
            return Directory.GetFiles(folder, "*.dll")
                .Where(file => file.EndsWith(c_PlugInFileSuffix, StringComparison.OrdinalIgnoreCase))
                .OrderBy(file => file, StringComparer.OrdinalIgnoreCase)
                .Select(Assembly.LoadFrom)
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => typeof(DeltaPlugInModule).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => (INinjectModule)Activator.CreateInstance(type))
                .ToArray();
        }
    }
}
