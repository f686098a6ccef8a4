// Stand-in for the host's USB HID access to the lights controller, which is a device: instead of
// a driver it holds a plain emulator of the controller behind the 9-byte report protocol that
// LEDcontrol speaks. Only the five static members the code calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RemoteServer
{
    /// <summary>
    /// One emulated controller (vendor 0x187C, product 0x0511) shared by every handle in the process.
    /// It is always Ready; it keeps one EEPROM store per token, written at a counter that a reset
    /// (0x07) rewinds; it answers reads (0x0A), the firmware version (0x0B) and the serial number
    /// (0x0D) through the next status request (0x06); a reboot (0x0C) closes every handle.
    /// When the environment variable USBDEVICE_LOG names a file, each report is appended to it.
    /// While the file named by the environment variable USBDEVICE_FAIL exists, every report sent
    /// fails, as with a controller that stopped answering.
    /// </summary>
    public class USBDevice
    {
        private const int VENDOR_ID = 0x187C;
        private const int PRODUCT_ID = 0x0511;
        private const string DEVICE_PATH = "emulated-lights-controller";
        private const byte STATUS_READY = 0x10;
        private const byte TOKEN_TEST = 0x05;
        private const int EEPROM_SIZE = 0x10008;   // 16-bit addresses plus one block

        private static readonly object DeviceLock = new object();
        private static readonly HashSet<int> OpenHandles = new HashSet<int>();
        private static int LastHandle = 0;

        private static readonly Dictionary<int, byte[]> Eeprom = new Dictionary<int, byte[]>();
        private static readonly Dictionary<int, int> WriteCounter = new Dictionary<int, int>();
        private static readonly byte[] FirmwareVersion = Encoding.ASCII.GetBytes("V0000105");
        private static readonly byte[] SerialNumber = { 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE, 0xF0 };

        private static byte[] PendingReply = null;   // answer of the last 0x0A / 0x0B / 0x0D
        private static bool ReplyRequested = false;  // a 0x06 was sent and waits for its reply
        private static int WriteToken = -1;          // after 0x08 the next report holds 8 data bytes
        private static int WriteAddress = 0;

        public static bool FindDevice(int vendorId, int productId, out string devicePath)
        {
            bool found = vendorId == VENDOR_ID && productId == PRODUCT_ID;
            devicePath = found ? DEVICE_PATH : "";
            return found;
        }

        /// <returns>A small positive handle, or -1 when the path names no device.</returns>
        public static IntPtr OpenDevice(string devicePath)
        {
            if (devicePath != DEVICE_PATH)
                return new IntPtr(-1);
            lock (DeviceLock)
            {
                OpenHandles.Add(++LastHandle);
                return new IntPtr(LastHandle);
            }
        }

        public static void CloseDevice(IntPtr handle)
        {
            lock (DeviceLock)
                OpenHandles.Remove(handle.ToInt32());
        }

        public static bool SendReport(IntPtr handle, byte[] report, uint length)
        {
            lock (DeviceLock)
            {
                if (!OpenHandles.Contains(handle.ToInt32()) || report == null || report.Length < length || length != 9)
                    return false;
                string failFile = Environment.GetEnvironmentVariable("USBDEVICE_FAIL");
                if (!string.IsNullOrEmpty(failFile) && File.Exists(failFile))
                    return false;
                Log(">", report);

                if (WriteToken >= 0)
                {
                    // Data report following a write start.
                    Array.Copy(report, 1, Store(WriteToken), WriteAddress & 0xFFFF, 8);
                    if (WriteToken != TOKEN_TEST)
                        WriteCounter[WriteToken] = WriteAddress + 8;
                    WriteToken = -1;
                    return true;
                }

                int token = report[2];
                int address = (report[3] << 8) | report[4];
                switch (report[1])
                {
                    case 0x06:
                        ReplyRequested = true;
                        break;
                    case 0x07:
                        WriteCounter.Clear();
                        break;
                    case 0x08:
                        WriteToken = token;
                        int counter;
                        WriteCounter.TryGetValue(token, out counter);
                        WriteAddress = token == TOKEN_TEST ? address : counter;
                        break;
                    case 0x0A:
                        // Tokens other than the test token are read from their own location
                        // (the location number equals the token), the test token at its address.
                        int offset = token == TOKEN_TEST ? address : address - token;
                        PendingReply = new byte[8];
                        Array.Copy(Store(token), offset & 0xFFFF, PendingReply, 0, 8);
                        break;
                    case 0x0B:
                        PendingReply = (byte[])FirmwareVersion.Clone();
                        break;
                    case 0x0C:
                        // The controller restarts and enumerates again: every handle must be reopened.
                        OpenHandles.Clear();
                        WriteCounter.Clear();
                        PendingReply = null;
                        break;
                    case 0x0D:
                        PendingReply = (byte[])SerialNumber.Clone();
                        break;
                }
                return true;
            }
        }

        public static bool ReceiveReport(IntPtr handle, byte[] report, uint length)
        {
            lock (DeviceLock)
            {
                if (!OpenHandles.Contains(handle.ToInt32()) || !ReplyRequested || report == null || report.Length < 9)
                    return false;
                ReplyRequested = false;
                Array.Clear(report, 0, report.Length);
                if (PendingReply != null)
                    Array.Copy(PendingReply, 0, report, 1, 8);
                else
                    report[1] = STATUS_READY;
                PendingReply = null;
                Log("<", report);
                return true;
            }
        }

        /// <summary>
        /// The test token addresses the firmware area (token 0) directly.
        /// </summary>
        private static byte[] Store(int token)
        {
            if (token == TOKEN_TEST)
                token = 0;
            byte[] store;
            if (!Eeprom.TryGetValue(token, out store))
                Eeprom[token] = store = new byte[EEPROM_SIZE];
            return store;
        }

        private static void Log(string direction, byte[] report)
        {
            string logFile = Environment.GetEnvironmentVariable("USBDEVICE_LOG");
            if (!string.IsNullOrEmpty(logFile))
            {
                // Shared, so that a reader of the log never makes a report fail.
                using (StreamWriter writer = new StreamWriter(new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
                    writer.WriteLine(direction + " " + BitConverter.ToString(report, 0, 9));
            }
        }
    }
}
