/*
 * Creates a new XmlProjectHistoryWriter for each request and passes the arguments through
 * unchanged, so the writer does its own validation.
 */
using System;

namespace Siemens.Automation.Portal.Server.Administration.History.Export.Xml
{
    internal class XmlProjectHistoryWriterFactory : IProjectHistoryWriterFactory
    {
        public IProjectHistoryWriter CreateWriter(string path, Uri server, string projectName)
        {
            return new XmlProjectHistoryWriter(path, server, projectName);
        }
    }
}
