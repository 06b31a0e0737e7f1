/*
 * Finds the meta directory beside the assembly's parent folder, and wraps XML readers with schema
 * validation that uses a schema embedded as a resource.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using Siemens.Automation.CommonTrace.Global;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal static class XmlHelper
    {
        private static ITrace s_Tracer =TraceManager.Instance.CreateTracer("Siemens.Automation.TraceIntegrationDotNet");

        internal static string GetMetaFileDirectory()
        {
            Assembly here = Assembly.GetExecutingAssembly();
            // Converts the assembly's CodeBase URI to a local path and goes up one folder. For an
            // assembly in <root>/bin, the result is <root>/meta.
            DirectoryInfo hereDir = new DirectoryInfo(Path.GetDirectoryName(new System.Uri(here.CodeBase).LocalPath));
            DirectoryInfo binDir = hereDir.Parent;
            return Path.Combine(binDir.FullName,"meta");
        }
        
        internal static XmlReader WrapWithValidatingReader(XmlReader reader, string schemaStreamPath)
        {
            try
            {
                // The resource name must match exactly. A missing resource yields null rather than
                // an exception, hence the check.
                var schemaMemoryStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(schemaStreamPath);
                if (schemaMemoryStream == null)
                {
                    throw new System.ArgumentException("Cannot find schema stream in resource.", "schemaStreamPath");
                }

                XmlSchemaSet schemaSet = new XmlSchemaSet();
                XmlSchema schema = XmlSchema.Read(schemaMemoryStream, null);
                schemaSet.Add(schema);

                var settings = TracingSecureXml.CreateXmlReaderSettings();
                settings.Schemas = schemaSet;
                // Validation runs as the returned reader is read, so schema errors surface later,
                // not here.
                return XmlReader.Create(reader, settings);
            }
            catch(System.Exception ex)
            {
                // The failure is logged as a warning and rethrown with its original stack.
                s_Tracer.Warning(nameof(WrapWithValidatingReader), $"ExceptionService", ex.Message);
                throw;
            }
        }
    }
}
