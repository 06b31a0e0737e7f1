/*
 * Event data naming the project that changed; a null name is rejected at construction with
 * ArgumentNullException.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;

    public class ProjectChangedEventArgs : EventArgs
    {
        public string ProjectName { get; }

        public ProjectChangedEventArgs(string projectName)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            this.ProjectName = projectName;
        }
    }
}
