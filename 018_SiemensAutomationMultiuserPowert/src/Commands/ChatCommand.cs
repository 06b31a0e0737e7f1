/*
 * Runs an interactive console chat for one project on a multiuser server. Operate reads lines and
 * posts each through Send, while ReceiveLoop polls the server about once a second and writes
 * incoming messages to the same ChatWindow. The two sides share the project address, the user name
 * and a CancellationTokenSource, and cancelling that source after '.exit' ends the polling.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal class ChatCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;

        public ChatCommand(ICommunicationFacade communicationFacade,
                            ILogger logger,
                            IServerArgument serverArgument,
                            IProjectArgument projectArgument)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
        }

        internal override void Validate()
        {
            m_ProjectArgument.Validate();
            ServerArgument.Validate();
        }

        internal override void Operate()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri));
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);

            var user = Environment.UserName;
            var chatWindow = new ChatWindow();
            chatWindow.Init();
            chatWindow.WriteLeft("[x] Press ENTER to send a message. Use @USER to send a private message. Type '.exit' to leave the chat.");

            // Cancelling this source stops the receive chain at its next tick: the polling
            // continuation is skipped, and the follow-up sees IsCanceled and does not reschedule.
            using (var tokenSource = new CancellationTokenSource())
            {
                // run receive loop in background so we can send messages with ReadLine at the same time
                ReceiveLoop(0, user, projectAddress, chatWindow, tokenSource);

                string line;
                // The exit test runs after Send, so the '.exit' line is posted like any other line
                // before the loop ends.
                do
                {
                    line = chatWindow.ReadLine();
                    Send(line, user, projectAddress);
                } while (line.ToLower(CultureInfo.InvariantCulture) != ".exit");

                // exit chat
                tokenSource.Cancel();
            }

            // clean up
            Console.Clear();
        }

        private void Send(string line, string user, ProjectAddress addr)
        {
            var text = line;
            if (text.Length <= 0)
                return;

            var toUser = string.Empty;
            if (text[0] == '@')
            {
                var fixLength = text.IndexOf(' ');
                if (fixLength > 1)
                {
                    toUser = text.Substring(1, fixLength - 1);
                    text = text.Remove(0, fixLength + 1);
                }
            }

            CommunicationFacade.ChatPut(new ChatMessage(user, toUser, text), addr);
        }

        /// <summary>
        /// Each pass waits one second, fetches messages from the last seen id and schedules the
        /// next pass from a continuation, so the call returns at once and no stack builds up. If
        /// ChatGet throws or the token was cancelled, the chain stops for good.
        /// </summary>
        private void ReceiveLoop(int id, string user, ProjectAddress addr, ChatWindow chatWindow, CancellationTokenSource cts)
        {
            Delay(1000)
                .ContinueWith(t =>
                {
                    var msgs = CommunicationFacade.ChatGet(id, user, addr);

                    // Carries the newest message's Id into the next pass. When nothing arrives,
                    // the previous id is kept.
                    if (msgs.Any())
                        id = msgs.Last().Id;

                    foreach (var msg in msgs)
                    {
                        var fmtText = "@" + msg.FromUser + ": " + msg.Text;

                        if (msg.FromUser == user)
                            chatWindow.WriteRight(fmtText);
                        else
                            chatWindow.WriteLeft(fmtText);
                    }
                }, cts.Token)
                .ContinueWith(t =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                        return;
                    ReceiveLoop(id, user, addr, chatWindow, cts);
                });
        }

        /// <summary>
        /// Turns a one-shot timer into a Task. Timer(callback) starts disabled, so the variable is
        /// assigned before Change arms it, which the callback needs in order to dispose the timer.
        /// A period of -1 prevents repeats.
        /// </summary>
        private static Task Delay(int milliseconds)
        {
            var tcs = new TaskCompletionSource<object>();
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                tcs.SetResult(null);
            });
            timer.Change(milliseconds, -1);
            return tcs.Task;
        }
    }
}
