using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;

namespace Siemens.Automation.Portal.Server.ServiceContract
{
    /// <summary>
    ///   The project repository contract.
    /// </summary>
    [ServiceContract(Namespace = "http://siemens.com/automation/multiuser/projectrepository")]
    public interface IProjectRepositoryContract
    {
        /// <summary>
        ///   This method is only for internal usage.
        /// </summary>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/ping", ReplyAction = "http://siemens.com/automation/multiuser/projectrepository/ping")]
        void Ping();

        #region PROJECT

        /// <summary>
        ///   Gets the projects the caller is authorized.
        /// </summary>
        /// <returns> </returns>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/getprojects", ReplyAction = "http://siemens.com/automation/multiuser/projectrepository/getprojectsresponse")]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        string[] GetProjects();
        
        /// <summary>
        /// Gets server information.
        /// </summary>
        /// <returns></returns>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/getserverinfo", ReplyAction = "http://siemens.com/automation/multiuser/projectrepository/getserverinforesponse")]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        ServerInfoDo GetServerInfo();

        /// <summary>
        ///   Gets all project infos.
        /// </summary>
        /// <returns> </returns>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/getprojectinfos", ReplyAction = "http://siemens.com/automation/multiuser/projectrepository/getprojectinfosresponse")]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        IList<ProjectDataDo> GetProjectInfos();

        /// <summary>
        ///   Gets the project infos.
        /// </summary>
        /// <param name="projectName"> Name of the project. </param>
        /// <returns> </returns>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/getprojectinfo", ReplyAction = "http://siemens.com/automation/multiuser/projectrepository/getprojectinforesponse")]
        [FaultContract(typeof(ProjectNotFoundFault))]
        [FaultContract(typeof(InvalidPortalArgumentFault), Action = FaultActions.InvalidArgumentAction)]  
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        ProjectDataDo GetProjectInfo(string projectName);


        /// <summary>
        ///   Creates the project with a specific name
        /// </summary>
        /// <param name="projectName"> Name of the project. </param>
        /// <returns> </returns>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/createproject")]
        [FaultContract(typeof(ProjectExistsFault))]
        [FaultContract(typeof(MaxProjectsLimitReachedFault))]
        [FaultContract(typeof(ProjectNameTooLongFault))]
        [FaultContract(typeof(InvalidPortalArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        void CreateProject(string projectName);

        /// <summary>
        ///   Deletes a specific project.
        /// </summary>
        /// <param name="projectName"> Name of the project. </param>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/deleteproject")]
        [FaultContract(typeof(InvalidPortalArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidTransitionRequestFault))]
        bool DeleteProject(string projectName);

        /// <summary>
        ///   Gets the project endpoint for connection.
        /// </summary>
        /// <param name="projectName"> Name of the project. </param>
        /// <param name="contractVersion"> The contract version. </param>
        /// <returns> </returns>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/getstartprojectservice", ReplyAction = "http://siemens.com/automation/multiuser/projectrepository/getstartprojectserviceresponse")]
        [FaultContract(typeof(ProjectNotFoundFault))]
        [FaultContract(typeof(MaxRunningProjectsLimitReachedFault))]
        [FaultContract(typeof(InvalidPortalArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(UnsupportedProjectContractVersionFault))]
        [FaultContract(typeof(InvalidTransitionRequestFault))]
        int StartProjectService(string projectName, int contractVersion);

        /// <summary>
        /// Sets project comment.
        /// </summary>
        /// <param name="projectName">project name</param>
        /// <param name="commentJson">the json of the comment</param>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/updateprojectinfo")]
        [FaultContract(typeof(ProjectNotFoundFault))]
        [FaultContract(typeof(InvalidPortalArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidTransitionRequestFault))]
        void UpdateProjectInfo(string projectName, string commentJson);

        /// <summary>
        /// Gets the alerts.
        /// </summary>
        /// <returns></returns>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/getalerts", ReplyAction = "http://siemens.com/automation/multiuser/projectrepository/getalertsresponse")]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        IDictionary<string, string> GetAlerts();

        /// <summary>
        /// Acknowledges the specified alert.
        /// </summary>
        /// <param name="alert">The alert.</param>
        /// <returns></returns>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/acknowledgealert", ReplyAction = "http://siemens.com/automation/multiuser/projectrepository/acknowledgealertresponse")]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        bool AcknowledgeAlert(string alert);

        /// <summary>
        /// Start converting project instance files to the specified project version.
        /// </summary>
        /// <param name="projectName">The name of the project.</param>
        /// <param name="targetVersion">The target version.</param>
        [OperationContract(Action = "http://siemens.com/automation/multiuser/projectrepository/convertproject")]
        [FaultContract(typeof(ProjectNotFoundFault))]
        [FaultContract(typeof(InvalidPortalArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        void ConvertProject(string projectName, int targetVersion);
        #endregion
    }
}
