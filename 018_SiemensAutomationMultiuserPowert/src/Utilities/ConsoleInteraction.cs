/*
 * Asks the console user to confirm an action. It prints the message with a prompt and reads one
 * key, which the console echoes. Unless that key is Y, it throws an OperationException with
 * ErrorCode.NotConfirmed.
 */
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;

namespace Siemens.Automation.Multiuser.Powertools.Utilities
{
    internal class ConsoleInteraction : IUserInteraction
    {
        void IUserInteraction.EnsureUserConfirmation(string message)
        {
            Console.WriteLine(message + " " + InformMessages.PressYKeyToContinue);
            //wait for the response:
            var keyInfo = Console.ReadKey(false);
            var confimation = keyInfo.Key == ConsoleKey.Y;
            // Ends the line holding the echoed key, so later output starts on a fresh line.
            Console.WriteLine();

            if (!confimation)
            {
                throw new OperationException(InformMessages.OperationCancelled, ErrorCode.NotConfirmed);
            }
        }
    }
}
