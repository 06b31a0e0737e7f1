using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Diagnostics.PlugIn.Mail.Private
{
    /// <summary>
    /// Builds a mail (recipients and attachments) and hands it to the user's mail program through
    /// Simple MAPI (mapi32.dll, MAPISendMail), which shows it in a window for the user to send.
    /// </summary>
    internal class Mapi
    {
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_BCC = 3;
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_USER_ABORT = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int ulReserved;
            public string lpszSubject;
            public string lpszNoteText;
            public string lpszMessageType;
            public string lpszDateReceived;
            public string lpszConversationID;
            public int flFlags;
            public IntPtr lpOriginator;
            public int nRecipCount;
            public IntPtr lpRecips;
            public int nFileCount;
            public IntPtr lpFiles;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int ulReserved;
            public int ulRecipClass;
            public string lpszName;
            public string lpszAddress;
            public int ulEIDSize;
            public IntPtr lpEntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int ulReserved;
            public int flFlags;
            public int nPosition;
            public string lpszPathName;
            public string lpszFileName;
            public IntPtr lpFileType;
        }

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, int flFlags, int ulReserved);

        private readonly List<MapiRecipDesc> m_Recipients = new List<MapiRecipDesc>();
        private readonly List<string> m_Attachments = new List<string>();

        /// <summary>
        /// Adds a "To" recipient.
        /// </summary>
        public void AddRecipientTo(string email)
        {
            AddRecipient(email, MAPI_TO);
        }

        /// <summary>
        /// Adds a "CC" recipient.
        /// </summary>
        public void AddRecipientCc(string email)
        {
            AddRecipient(email, MAPI_CC);
        }

        /// <summary>
        /// Adds a "BCC" recipient.
        /// </summary>
        public void AddRecipientBcc(string email)
        {
            AddRecipient(email, MAPI_BCC);
        }

        /// <summary>
        /// Attaches a file.
        /// </summary>
        public void AddAttachment(string fileName)
        {
            m_Attachments.Add(fileName);
        }

        /// <summary>
        /// Shows the mail in the mail program's window.
        /// </summary>
        /// <returns>The MAPI result: 0 for success, 1 when the user cancelled, else a MAPI error code.</returns>
        public int SendMailPopup(string strSubject, string strBody)
        {
            return SendMail(strSubject, strBody, MAPI_LOGON_UI | MAPI_DIALOG);
        }

        private void AddRecipient(string email, int howTo)
        {
            MapiRecipDesc recipient = new MapiRecipDesc();
            recipient.ulRecipClass = howTo;
            recipient.lpszName = email;
            m_Recipients.Add(recipient);
        }

        private int SendMail(string strSubject, string strBody, int how)
        {
            MapiMessage msg = new MapiMessage();
            msg.lpszSubject = strSubject;
            msg.lpszNoteText = strBody;
            msg.lpRecips = GetRecipients(out msg.nRecipCount);
            msg.lpFiles = GetAttachments(out msg.nFileCount);
            try
            {
                int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, msg, how, 0);
                if (result != SUCCESS_SUCCESS && result != MAPI_USER_ABORT)
                {
                    throw new InvalidOperationException("MAPISendMail failed with error " + result);
                }
                return result;
            }
            finally
            {
                Cleanup(msg);
            }
        }

        private IntPtr GetRecipients(out int recipCount)
        {
            recipCount = 0;
            if (m_Recipients.Count == 0)
            {
                return IntPtr.Zero;
            }
            int size = Marshal.SizeOf(typeof(MapiRecipDesc));
            IntPtr memory = Marshal.AllocHGlobal(m_Recipients.Count * size);
            for (int i = 0; i < m_Recipients.Count; i++)
            {
                Marshal.StructureToPtr(m_Recipients[i], new IntPtr(memory.ToInt64() + i * size), false);
            }
            recipCount = m_Recipients.Count;
            return memory;
        }

        private IntPtr GetAttachments(out int fileCount)
        {
            fileCount = 0;
            if (m_Attachments.Count == 0)
            {
                return IntPtr.Zero;
            }
            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr memory = Marshal.AllocHGlobal(m_Attachments.Count * size);
            for (int i = 0; i < m_Attachments.Count; i++)
            {
                MapiFileDesc file = new MapiFileDesc();
                file.nPosition = -1;
                file.lpszPathName = m_Attachments[i];
                file.lpszFileName = Path.GetFileName(m_Attachments[i]);
                Marshal.StructureToPtr(file, new IntPtr(memory.ToInt64() + i * size), false);
            }
            fileCount = m_Attachments.Count;
            return memory;
        }

        private static void Cleanup(MapiMessage msg)
        {
            if (msg.lpRecips != IntPtr.Zero)
            {
                int size = Marshal.SizeOf(typeof(MapiRecipDesc));
                for (int i = 0; i < msg.nRecipCount; i++)
                {
                    Marshal.DestroyStructure(new IntPtr(msg.lpRecips.ToInt64() + i * size), typeof(MapiRecipDesc));
                }
                Marshal.FreeHGlobal(msg.lpRecips);
            }
            if (msg.lpFiles != IntPtr.Zero)
            {
                int size = Marshal.SizeOf(typeof(MapiFileDesc));
                for (int i = 0; i < msg.nFileCount; i++)
                {
                    Marshal.DestroyStructure(new IntPtr(msg.lpFiles.ToInt64() + i * size), typeof(MapiFileDesc));
                }
                Marshal.FreeHGlobal(msg.lpFiles);
            }
        }
    }
}
