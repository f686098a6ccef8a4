/*
 * Holds the id, sender and subject of one mail message as plain mutable strings.
 */
namespace GarriVel.EmailNotifier 
{
    public class MailMessage
    {
		/// <summary>
		/// Id has no default and is only ever set by the constructor or the setter.
		/// </summary>
		private string m_sId;
		/// <summary>
		/// The empty defaults never survive construction, because the only constructor overwrites
		/// every field with whatever it is given, null included.
		/// </summary>
		private string m_sFrom = string.Empty;
		private string m_sSubject = string.Empty;

        public string Id
        {
            get
            {
                return m_sId;
            }
            set
            {
                m_sId = value;
            }
        }

        public string From
        {
            get
            {
                return m_sFrom;
            }
            set
            {
                m_sFrom = value;
            }
        }

        public string Subject
        {
            get
            {
                return m_sSubject;
            }
            set
            {
                m_sSubject = value;
            }
        }

        public MailMessage(string id, string from, string subject)
        {
            m_sId = id;
            m_sFrom = from;
            m_sSubject = subject;
        }
    }
}
