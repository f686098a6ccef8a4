using System.Threading;
using GarriVel.Utilities;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GarriVel.EmailNotifier
{
    /// <summary>
    /// Looks at the Outlook inbox on a background thread, once every period. It signals the named
    /// event EMAIL_PENDING_ON when unread mail appears and EMAIL_PENDING_OFF when none is left.
    /// </summary>
    public class NewEmailNotifier
    {
        #region Local variables
        private Outlook.MAPIFolder m_Inbox = null;
        private int m_nPeriod;
        private bool m_bMailPending = false;
        private NamedEvent m_EmailPendingOn_Event = null;
        private NamedEvent m_EmailPendingOff_Event = null;
        private ManualResetEvent m_Shutdown = new ManualResetEvent(false);
        private Thread m_Inbox_Thread = null;
        #endregion Local variables

        /// <param name="startMonitoring">True to start looking at the inbox at once.</param>
        /// <param name="period">Milliseconds between two looks.</param>
        public NewEmailNotifier(bool startMonitoring, int period)
        {
            m_nPeriod = period;
            Outlook.Application outlook = new Outlook.Application();
            m_Inbox = outlook.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
            m_EmailPendingOn_Event = new NamedEvent("EMAIL_PENDING_ON");
            m_EmailPendingOff_Event = new NamedEvent("EMAIL_PENDING_OFF");

            if (startMonitoring)
            {
                m_Inbox_Thread = new Thread(new ThreadStart(WatchInbox));
                m_Inbox_Thread.IsBackground = true;
                m_Inbox_Thread.Start();
            }
        }

        private void WatchInbox()
        {
            do
            {
                bool mailPending = m_Inbox.UnReadItemCount > 0;
                if (mailPending != m_bMailPending)
                {
                    m_bMailPending = mailPending;
                    if (mailPending)
                        m_EmailPendingOn_Event.Set();
                    else
                        m_EmailPendingOff_Event.Set();
                }
            }
            while (!m_Shutdown.WaitOne(m_nPeriod));
        }

        /// <summary>
        /// Stops looking at the inbox and lets Outlook go.
        /// </summary>
        public void ShutdownOutlook()
        {
            m_Shutdown.Set();
            if (m_Inbox_Thread != null)
                m_Inbox_Thread.Join();
            m_EmailPendingOn_Event.CloseHandle();
            m_EmailPendingOff_Event.CloseHandle();
            m_Inbox = null;
        }
    }
}
