/*
 * Base class for the commands. Execute calls Validate and then Operate, so a derived class
 * supplies only those two steps.
 */
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Utilities;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal abstract class TemplateCommand
    {
        internal abstract void Validate();

        internal abstract void Operate();

        protected IServerArgument ServerArgument { get; private set; }

        protected ILogger Logger { get; private set; }

        protected ICommunicationFacade CommunicationFacade { get; private set; }

        /// <summary>
        /// A parameterless derived constructor, such as the one on ShowSessionCommand, chains here
        /// and leaves all three properties null.
        /// </summary>
        protected TemplateCommand()
        {
            
        }

        internal TemplateCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument)
        {
            Logger              = logger;
            ServerArgument      = serverArgument;
            CommunicationFacade = communicationFacade;
        }

        internal void Execute()
        {
            // If Validate throws, Operate never runs.
            this.Validate();
            this.Operate();
        }
    }
}
