namespace Siemens.Automation.Multiuser.Powertools.Utilities
{
    internal interface IUserInteraction
    {
        /// <summary>
        /// Shows the message and returns only when the user confirms; otherwise throws an
        /// OperationException with ErrorCode.NotConfirmed.
        /// </summary>
        void EnsureUserConfirmation(string message);
    }
}
