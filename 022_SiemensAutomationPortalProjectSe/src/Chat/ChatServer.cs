/*
 * Keeps an in-memory chat log of at most MaxMessageCount messages. Put stamps each incoming
 * message with a rising id and the UTC time, queues it, drops the oldest entries beyond the cap
 * and logs it. Get returns the messages a given user may see that are newer than a given id. The
 * id counter and the queue are shared by all callers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using log4net;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Chat
{
    internal class ChatServer : IChatServer
    {
        public const int MaxMessageCount = 30;

        private readonly ILog m_Log;
        private readonly ConcurrentQueue<ChatMessageDo> m_Messages;
        private int m_Id;

        public ChatServer(ILog log)
        {
            m_Log = log;
            m_Messages = new ConcurrentQueue<ChatMessageDo>();
            m_Id = 0;
        }

        public int Put(ChatMessageDo message)
        {
            // Interlocked.Increment keeps ids unique and increasing across concurrent callers; the
            // first message gets 1 because the counter starts at 0.
            message.Id = Interlocked.Increment(ref m_Id);
            message.Timestamp = DateTime.UtcNow;
            m_Messages.Enqueue(message);

            Trim();

            Log(message);

            return message.Id;
        }

        private void Log(ChatMessageDo message)
        {
            // An empty or null recipient is logged as "*", matching Get's treatment of such
            // messages as visible to everyone.
            m_Log.InfoFormat("Chat message from:{0}, to:{1} - '{2}'", message.FromUser, string.IsNullOrEmpty(message.ToUser) ? "*" : message.ToUser, message.Text);
        }

        private void Trim()
        {
            // Dequeues from the head, so the oldest messages go first; with 31 queued, one pass
            // leaves 30.
            while (m_Messages.Count > MaxMessageCount)
            {
                ChatMessageDo dummy;
                m_Messages.TryDequeue(out dummy);
            }
        }

        public IEnumerable<ChatMessageDo> Get(int fromId, string user)
        {
            // A message is visible if it has no recipient, is addressed to the user, or was sent
            // by the user. Passing the last id already seen returns only newer messages, in id
            // order. The query is deferred and is evaluated when the caller enumerates it.
            return m_Messages.Where(m => string.IsNullOrEmpty(m.ToUser) || m.ToUser == user || m.FromUser == user).Where(m => m.Id > fromId).OrderBy(m => m.Id);
        }
    }
}
