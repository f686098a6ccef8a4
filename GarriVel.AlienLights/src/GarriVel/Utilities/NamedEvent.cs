using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace GarriVel.Utilities
{
    /// <summary>
    /// An event known by name to every process of the suite. A signalled event is a marker file
    /// named after the event in one folder under the temporary folder, so that a Set in one process
    /// is seen by a wait in another. A wait on an auto-reset event consumes (deletes) the marker.
    /// </summary>
    public class NamedEvent
    {
        /// <summary>
        /// Returned by WaitForMultipleObjects when no event was signalled in time.
        /// </summary>
        public const uint WAIT_TIMEOUT = 0x102;

        private static readonly string EventsFolder = Path.Combine(Path.GetTempPath(), "GarriVel.NamedEvents");
        private static readonly Dictionary<IntPtr, NamedEvent> OpenEvents = new Dictionary<IntPtr, NamedEvent>();
        private static int LastHandle = 0;

        private readonly string m_Name;
        private readonly bool m_AutoReset;
        private IntPtr m_EventHnd;

        public NamedEvent(string name) : this(name, false, true) { }

        /// <summary>
        /// Opens the event, creating it when no process has signalled it yet.
        /// </summary>
        /// <param name="name">The name shared by every process.</param>
        /// <param name="initialState">True to signal the event at once.</param>
        /// <param name="autoReset">True when a wait that sees the event also resets it.</param>
        public NamedEvent(string name, bool initialState, bool autoReset)
        {
            m_Name = name;
            m_AutoReset = autoReset;
            Directory.CreateDirectory(EventsFolder);
            lock (OpenEvents)
            {
                m_EventHnd = new IntPtr(++LastHandle);
                OpenEvents.Add(m_EventHnd, this);
            }
            if (initialState)
                Set();
        }

        /// <summary>
        /// The handle to pass to WaitForMultipleObjects.
        /// </summary>
        public IntPtr EventHnd
        {
            get { return m_EventHnd; }
        }

        private string MarkerFile
        {
            get { return Path.Combine(EventsFolder, m_Name); }
        }

        /// <summary>
        /// Signals the event.
        /// </summary>
        public void Set()
        {
            File.WriteAllText(MarkerFile, "");
        }

        /// <summary>
        /// Closes the handle; the event stays signalled for the other processes.
        /// </summary>
        public void CloseHandle()
        {
            lock (OpenEvents)
                OpenEvents.Remove(m_EventHnd);
            m_EventHnd = IntPtr.Zero;
        }

        /// <summary>
        /// True when the event is signalled; an auto-reset event is reset by seeing it.
        /// </summary>
        private bool TryConsume()
        {
            if (!m_AutoReset || !File.Exists(MarkerFile))
                return File.Exists(MarkerFile);
            // Renaming is atomic, so only one wait takes the signal.
            string taken = MarkerFile + "." + Guid.NewGuid().ToString("N");
            try
            {
                File.Move(MarkerFile, taken);
            }
            catch (IOException)
            {
                return false;
            }
            File.Delete(taken);
            return true;
        }

        /// <summary>
        /// Waits until one of the events is signalled.
        /// </summary>
        /// <returns>The index of the signalled handle, or WAIT_TIMEOUT.</returns>
        public static uint WaitForMultipleObjects(IntPtr[] handles, int milliseconds, bool waitAll)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                NamedEvent[] events = new NamedEvent[handles.Length];
                lock (OpenEvents)
                    for (int i = 0; i < handles.Length; i++)
                        OpenEvents.TryGetValue(handles[i], out events[i]);

                for (int i = 0; i < events.Length; i++)
                    if (events[i] != null && events[i].TryConsume())
                        return (uint)i;
                Thread.Sleep(5);
            }
            while (DateTime.Now < end);

            return WAIT_TIMEOUT;
        }
    }
}
