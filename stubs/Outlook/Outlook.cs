// Stand-in for Outlook's interop assembly: Outlook is a host program reached through COM, which this
// platform lacks. Only the members that GarriVel.EmailNotifier.NewEmailNotifier calls are here. The
// inbox is a folder of message files named by the environment variable OUTLOOK_INBOX; a message is read
// once its file name carries the Maildir "seen" flag (it ends with ":2,S" or another flag list with S).
using System;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderInbox = 6
    }

    /// <summary>
    /// The running Outlook.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// The message store; "MAPI" is the only type.
        /// </summary>
        public NameSpace GetNamespace(string type)
        {
            return new NameSpace();
        }
    }

    public class NameSpace
    {
        /// <summary>
        /// The inbox, the folder named by OUTLOOK_INBOX.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            return new MAPIFolder(Environment.GetEnvironmentVariable("OUTLOOK_INBOX"));
        }
    }

    public class MAPIFolder
    {
        private readonly string m_Path;

        internal MAPIFolder(string path)
        {
            m_Path = path;
        }

        /// <summary>
        /// The number of unread messages in the folder now; none when the folder does not exist.
        /// </summary>
        public int UnReadItemCount
        {
            get
            {
                if (string.IsNullOrEmpty(m_Path) || !Directory.Exists(m_Path))
                    return 0;
                int unread = 0;
                foreach (string file in Directory.GetFiles(m_Path))
                {
                    string name = Path.GetFileName(file);
                    int info = name.LastIndexOf(":2,", StringComparison.Ordinal);
                    if (info < 0 || name.IndexOf('S', info + 3) < 0)
                        unread++;
                }
                return unread;
            }
        }
    }
}
