/*
 * Sets a project's commissioning mode and, optionally, its divergent-data check on the multiuser
 * server. Validate checks the server and project arguments and that both option texts can be
 * mapped by GetStatus. Operate then reads the project's JSON info, rewrites its comment fields in
 * GetCommentData and sends the result back through UpdateProjectInfo. Validate has to run before
 * Operate, because GetCommentData writes whatever GetStatus returns, including the "Error" marker.
 * Communication exceptions are rethrown as Powertools exceptions, and the outcome is logged either
 * way.
 */
using System;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using System.Globalization;
using Newtonsoft.Json;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal class CommissioningCommand : TemplateCommand
    {
        #region Fields
        /// <summary>
        /// Normalised values that GetStatus returns; "Error" is a marker checked by the two
        /// validators, so it is not sent when Validate has passed first.
        /// </summary>
        private const string m_Enable = "True";
        private const string m_Disable = "False";
        private const string m_Error = "Error";
        private readonly IProjectArgument m_ProjectArgument;
        private readonly string m_CommissioningMode;
        /// <summary>
        /// Optional; null or empty means the divergent-data setting is neither validated nor
        /// changed.
        /// </summary>
        private readonly string m_CheckForDivergentData;
        #endregion Fields

        #region Constructors
        public CommissioningCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument, IProjectArgument projectArgument, string commissioningMode, string checkForDivergentData)
            : base(communicationFacade, logger, serverArgument)
        {
            this.m_ProjectArgument = projectArgument;
            this.m_CommissioningMode = commissioningMode;
            this.m_CheckForDivergentData = checkForDivergentData;
        }
        #endregion Constructors

        #region Public Methods

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
            ValidateCommissioningModeText();
            if (!string.IsNullOrEmpty(m_CheckForDivergentData))
                ValidateDivergentDataCheckText();
        }
        #endregion

        #region Internal Methods

        internal override void Operate()
        {
            InitiateEngineeringModeChange();
        }

        #endregion

        #region Private Methods
        private void InitiateEngineeringModeChange()
        {
            // Stays false unless every step up to UpdateProjectInfo completes, so the finally
            // block logs failure for any exception, including ones that no catch below handles.
            bool isChangeSuccessful = false;
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);

            try
            {
                // Read-modify-write: the server's current info is the base, so fields
                // GetCommentData does not touch are sent back unchanged.
                string projectJsonInfo = CommunicationFacade.GetProjectInfo(projectAddress);
                string updateInformation = GetCommentData(projectJsonInfo);
                CommunicationFacade.UpdateProjectInfo(projectAddress, updateInformation);
                isChangeSuccessful = true;
            }
            catch (ServerUnreachableException exception)
            {
                throw new ServerNotReachableException(exception);
            }
            catch (ServerFaultException exception)
            {
                throw new ServerProblemException(exception);
            }
            catch (ProjectNotFoundException exception)
            {
                throw new NotFoundItemException(string.Format(InformMessages.ProjectNotDefined, m_ProjectArgument.ProjectName), exception,
                            ErrorCode.ProjectNotFound);
            }
            finally
            {
                if (isChangeSuccessful)
                {
                    Logger.Info(InformMessages.OperationModeChangeSuccess ?? "");
                }
                else
                {
                    Logger.Error(InformMessages.OperationModeChangeFailed);
                }
            }

        }

        private string GetCommentData(string projectJsonInfo)
        {
            // Deserialises the server JSON into Comment and overwrites the timestamp (UTC), the
            // commissioning flag, the text and the local user name; the divergent-data flag is
            // overwritten only when it was given, otherwise it keeps the server's value.
            var commentInfo = JsonConvert.DeserializeObject<Comment>(projectJsonInfo);
            commentInfo.DateTime = DateTime.UtcNow;
            commentInfo.EnableCommissionining = GetStatus(m_CommissioningMode);
            if (!string.IsNullOrEmpty(m_CheckForDivergentData))
                commentInfo.EnableDivergentData = GetStatus(m_CheckForDivergentData);
            commentInfo.Text = "Operation mode change";
            commentInfo.UserName = Environment.UserName;
            return JsonConvert.SerializeObject(commentInfo);
        }

        /// <summary>
        /// Case-insensitive mapping of user text to the stored flag: "Enabled" lowers to "enabled"
        /// and yields "True", "DISABLED" yields "False", and anything else, such as "on", yields
        /// "Error".
        /// </summary>
        private string GetStatus(string option)
        {
            switch (option.ToLower(CultureInfo.CurrentCulture))
            {
                case "true":
                case "enabled":
                    return m_Enable;
                case "false":
                case "disabled":
                    return m_Disable;
                default:
                    return m_Error;
            }
        }
        /// <summary>
        /// Rejects a commissioning mode that GetStatus cannot map, with an InvalidArgument error
        /// whose message is followed by the help text.
        /// </summary>
        private void ValidateCommissioningModeText()
        {
            if(GetStatus(m_CommissioningMode)== m_Error)
                throw new ArgumentException(InformMessages.CommissioningFieldError + " " + InformMessages.Help,
                            ErrorCode.InvalidArgument);
        }
        private void ValidateDivergentDataCheckText()
        {
            if (GetStatus(m_CheckForDivergentData) == m_Error)
                throw new ArgumentException(InformMessages.DivergentDataCheckFieldError + " " + InformMessages.Help,
                            ErrorCode.InvalidArgument);
        }
        #endregion Private Methods
    }
}
