/*
 * Records a workspace's computer name and local directory path, marked only Serializable and
 * without DataContract attributes.
 */
using System;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    public class WorkspaceInitDataDo
    {
        public String ComputerName
        {
            get;
            set;
        }

        public String LocalDirectoryPath
        {
            get;
            set;
        }
    }
}
