/*
 * Drives a USB LED controller by sending 9-byte reports. Byte 0 of each report is zero and byte 1
 * holds a command code: 0x05 start, 0x06 status, 0x07 reset, 0x08 begin EEPROM write, 0x09 end
 * write, 0x0A read request, 0x0B firmware, 0x0C reboot and 0x0D serial. Each report-sending method
 * first calls OpenDeviceIfNeeded, which finds the device path by vendor and product id and keeps
 * the opened handle in m_hDeviceHandle for later calls. EEPROM data moves in 8-byte blocks: a
 * write pairs a start report with a data report per block and needs a separate finished report,
 * while a read sends a request per block and polls a USBaccess for the reply. Model names and
 * codes are translated through Models.xml, and most senders record their outcome with SetError.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// The base type is named, but every device operation goes through static
    /// RemoteServer.USBDevice members that are handed this instance's own handle.
    /// </summary>
    public class LEDcontrol : RemoteServer.USBDevice
    {
        // EEprom save location constants.
        private const UInt32 EE_FIRMWARE_START_LOC = 0x00;
        private const UInt32 EE_DEF_SCHEME_START_LOC = 0x01;
        /// <summary>
        /// Start address for the model code, used by both SendModelPackages and ReadModel together
        /// with TOKEN_MODEL.
        /// </summary>
        private const UInt32 EE_MODEL_NUMBER_LOC = 0x03;
        private const UInt32 EE_SERIAL_NUMBER_LOC = 0x04;


        // token constants for EEprom save location selection
        private const Byte TOKEN_FIRMWARE = 0x00;     // Firmware - not to be used yet..
        private const Byte TOKEN_POWERON = 0x01;  // Power on scheme.
        private const Byte TOKEN_STNDBY = 0x02;       // Standby scheme.
        private const Byte TOKEN_MODEL = 0x03;        // Model - base theme.
        private const Byte TOKEN_SN = 0x04;       // serial number
        /// <summary>
        /// TOKEN_TEST is the only token for which EEpromWriteStart puts the address into the start
        /// report.
        /// </summary>
        private const Byte TOKEN_TEST = 0x05;

        public LEDcontrol()
        {
        }
        /// <summary>
        /// Replaces the default ids from the field initialisers; a vendor id of 0 makes
        /// OpenDeviceIfNeeded fail without searching.
        /// </summary>
        public LEDcontrol(int nVendorId, int nProductId)
        {
            VendorId = nVendorId;
            ProductId = nProductId;
        }

        /// <summary>
        /// Closes only when a handle is held, and zeroes it so a repeat call does nothing and a
        /// later OpenDeviceIfNeeded opens a new one; the cached path is kept.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_hDeviceHandle != IntPtr.Zero)
            {
                RemoteServer.USBDevice.CloseDevice(m_hDeviceHandle);
                m_hDeviceHandle = IntPtr.Zero;
            }
        }

        public int VendorId    = 0x187C;         // Vendor id.
        public int ProductId = 0x511;               // Product id.
        /// <summary>
        /// Fallback product id tried when no device answers to ProductId; on success it is copied
        /// into ProductId.
        /// </summary>
        private int m_OldProductId = 0x3410;        // Old product id
        /// <summary>
        /// Zero means no open device; OpenDeviceIfNeeded also turns a -1 result from OpenDevice
        /// into zero, so the other methods test only for zero.
        /// </summary>
        private IntPtr m_hDeviceHandle = IntPtr.Zero; // handle to the device driver.

        /// <summary>
        /// An empty path means the device has not been located yet; OpenDeviceIfNeeded searches
        /// only while it is empty.
        /// </summary>
        internal string USBDevicePath = "";
        private int LastErrorCode = 0;
        private string LastErrorDescription = "";


        public bool OpenDeviceIfNeeded() { return OpenDeviceIfNeeded(false); }
        /// <summary>
        /// Works in three stages: an optional forced teardown, a lookup of the device path if none
        /// is cached, and opening a handle if none is held. Returns true only when a non-zero
        /// handle remains.
        /// </summary>
        public bool OpenDeviceIfNeeded(bool bforceOpenNewOne)
        {
            // Forcing clears both the handle and the path, so the lookup below runs again and may
            // pick up a device that was plugged back in.
            if ( bforceOpenNewOne )
            {
                RemoteServer.USBDevice.CloseDevice(m_hDeviceHandle);
                m_hDeviceHandle = IntPtr.Zero;
                USBDevicePath = "";
            }

            if (USBDevicePath == "")
            {
                // With no vendor id there is nothing to search for, so the method fails before
                // touching the driver.
                if (VendorId == 0)
                    return false;

                bool res = RemoteServer.USBDevice.FindDevice(VendorId, ProductId, out USBDevicePath);
                if (!res)
                {
                    //
                    // Try old product id
                    //
                    res = RemoteServer.USBDevice.FindDevice(VendorId, m_OldProductId, out USBDevicePath);
                    if (!res)
                    {
                        return false;
                    }

                    // After the fallback succeeds, later forced lookups search with the old id
                    // directly.
                    ProductId = m_OldProductId;
                }
            }

            // A handle of 0 or -1 counts as not open. Example: a first call with a found path
            // opens a handle; later calls skip this block and reuse that handle.
            if ( m_hDeviceHandle == IntPtr.Zero || m_hDeviceHandle.ToInt32()==-1 )
            {
                m_hDeviceHandle = RemoteServer.USBDevice.OpenDevice(USBDevicePath);
                if (m_hDeviceHandle.ToInt32() == -1)
                    m_hDeviceHandle = IntPtr.Zero;
            }
            else if (bforceOpenNewOne)
            {
                RemoteServer.USBDevice.CloseDevice(m_hDeviceHandle);
                m_hDeviceHandle = RemoteServer.USBDevice.OpenDevice(USBDevicePath);
                if (m_hDeviceHandle.ToInt32() == -1)
                    m_hDeviceHandle = IntPtr.Zero;
            }

            return ( m_hDeviceHandle != IntPtr.Zero );
        }

        /// <summary>
        /// Sends a report that the caller builds in full, including the leading zero byte. Any
        /// length other than 9 is rejected without sending and without changing the last error.
        /// </summary>
        public bool SendCommand(Byte[] Command)
        {
            // Nine bytes: a leading zero followed by eight bytes of command and payload, the size
            // used by every report in this class.
            UInt32 dwBytes = 9;

            if (!OpenDeviceIfNeeded())
                return false;

            if (Command.Length != dwBytes)
                return false;

            if (!RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, Command, dwBytes))
            {
                SetError(-1, "Error Sending Data.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }

        /// <summary>
        /// Sends the USB message that starts the play of the scheme.
        /// </summary>
        /// <returns></returns>
        public bool SendStart()
        {
            if (!OpenDeviceIfNeeded())
                return false;

            // Only bytes 0 and 1 are set; the other bytes stay zero from array creation.
            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            buffer[1] = 0x05;

            if (!RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes))
            {
                SetError(-1, "Error Sending Data.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }

        /// <summary>
        /// Resets the MCU.
        /// </summary>
        /// <returns></returns>
        public bool SendReset()
        {
            if (!OpenDeviceIfNeeded())
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            buffer[1] = 0x07;

            if (!RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes))
            {
                SetError(-1, "Error Sending Data.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }

        /// <summary>
        /// Sends modelName.
        /// </summary>
        /// <param name="modelName">The model's code string. XM-R1 format.</param>
        /// <returns></returns>
        public bool SendModel(string modelName)
        {
            // The device is opened here before any model lookup, so a missing device fails fast.
            if (modelName == string.Empty || !OpenDeviceIfNeeded())
                return false;
            
            bool ret = true;

            // The reset's result is replaced on the next line, so only the outcome of
            // SendModelPackages decides what SendModel returns.
            ret = SendReset();
            ret = SendModelPackages(modelName);

            if (!ret)
            {
                SetError(-1, "Error Sending Model.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }

        /// <summary>
        /// Translates the name into its code through Models.xml, writes the code as a single EEPROM
        /// block under TOKEN_MODEL, and then sends the finished report. A reset is sent if either
        /// step fails.
        /// </summary>
        private bool SendModelPackages(string modelName)
        {
            if (modelName == string.Empty)
                return false;

            byte[] outbuf = GetModelCode(modelName);

            const int MAX_MODEL_CODE_LENGTH = 8;

            // The code must fit in one 8-byte block, so a lookup that yields nothing or more than
            // 8 bytes fails before anything is sent.
            if (outbuf == null || outbuf.Length == 0 || outbuf.Length > MAX_MODEL_CODE_LENGTH)
                return false;
            //
            // Model code
            //
            UInt32 iaddr = EE_MODEL_NUMBER_LOC;
            bool ret = true;

            ret = EEpromWrite(TOKEN_MODEL, iaddr, outbuf.Length, outbuf);
            if (!ret)
            {
                SendReset();
                return false;
            }

            // EEpromWrite sends no finished report itself, so its caller has to close the write
            // here.
            ret = EEpromWriteFinished();
            if (!ret)
            {
                SendReset();
                return false;
            }

            return true;
        }

        /// <summary>
        /// This message tells the system to get ready for EE prom writing.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="iaddr"></param>
        /// <returns></returns>
        private bool EEpromWriteStart(Byte token, UInt32 iaddr)
        {
            if (!OpenDeviceIfNeeded())
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            buffer[1] = 0x08;
            buffer[2] = token;
            // Only TOKEN_TEST puts the address into bytes 3 and 4, high byte first. For example,
            // 0x0103 becomes 0x01, 0x03. For other tokens those bytes stay zero and iaddr is not
            // transmitted.
            if (token == TOKEN_TEST)
            {
                buffer[3] = (byte)((iaddr & 0xFF00) >> 8);
                buffer[4] = (byte)(iaddr & 0x00FF);
            }

            if (!RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes))
            {
                SetError(-1, "Error Sending Data.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }

        /// <summary>
        /// This message tells the system that it has finished writing data to the EE prom.
        /// </summary>
        /// <returns></returns>
        public bool EEpromWriteFinished()
        {
            if (!OpenDeviceIfNeeded())
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            buffer[1] = 0x09;

            if (!RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes))
            {
                SetError(-1, "Error Sending Data.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }

        /// <summary>
        /// Handles writing the bytes that are passed in to the EE prom of the LEDcontrol MCU.
        /// </summary>
        /// <param name="token">Indicates what type of data is to be saved.</param>
        /// <param name="iaddr"></param>
        /// <param name="len"></param>
        /// <param name="outbuf"></param>
        /// <returns></returns>
        public bool EEpromWrite(Byte token, UInt32 iaddr, int len, Byte[] outbuf) { return EEpromWrite(token, iaddr, len, outbuf, null); }
        /// <summary>
        /// Splits len bytes into 8-byte blocks. For example, len 20 gives 20/8 = 2 with remainder
        /// 4, so 3 blocks; len 8 and len 16 give 1 and 2 blocks; len 0 or a negative len gives 0
        /// blocks, so nothing is sent and true is returned. Each block sends a start report and
        /// then a data report. The loop stops at the first failure, and EEpromWriteFinished must be
        /// called afterwards.
        /// </summary>
        public bool EEpromWrite(Byte token, UInt32 iaddr, int len, Byte[] outbuf, SetPercentValueDelegate SetPercentValue)
        {
            bool ret = true;
            UInt32 index = 0;
            int blockCount = 0;
            int remainder = 0;

            // Determin how many bytes message we need to send.
            if (len > 0 && len <= 8)
                blockCount = 1;
            else if (len > 8)
            {
                blockCount = len / 8;
                remainder = len % 8;
            }

            if (remainder != 0)
                blockCount++;

            decimal total = blockCount;
            while (blockCount > 0)
            {
                // The start report is repeated before every data block rather than once per write.
                ret = EEpromWriteStart(token, iaddr);    // Add to eeprom write start location

                if (ret)
                    ret = SendEEpromData(outbuf, index);
                if (!ret)
                    break;

                //
                // Add the amount shifted to the start location
                //
                index += 8;
                // The address advances by 8 per block, but it only reaches the device when the
                // token is TOKEN_TEST.
                iaddr += 8;
                blockCount--;
                // Progress is the fraction of blocks done, so 3 blocks report 1/3, 2/3 and 1.
                if (SetPercentValue != null)
                    SetPercentValue((total - blockCount) / total);
            }
            return ret;
        }

        /// <summary>
        /// Handles reading the bytes that returned from the EE prom of the LEDcontrol MCU.
        /// </summary>
        /// <param name="token">Indicates what type of data is to be read.</param>
        /// <param name="iaddr"></param>
        /// <param name="len"></param>
        /// <param name="inbuf"></param>
        /// <returns></returns>
        public bool EEpromRead(Byte token, UInt32 iaddr, UInt32 len, Byte[] inbuf, SetPercentValueDelegate SetPercentValue)
        {
            // Counts 8-byte blocks as len/8 plus one for a remainder. For example, 20 gives 2 + 1
            // = 3 and 256 gives 32; a len from 1 to 7 gives 1. A len of 0 reads nothing and
            // returns true. inbuf must hold at least len bytes.
            bool ret = true;
            UInt32 index = 0;
            UInt32 blockCount = len / 8;
            UInt32 remainder = len % 8;

            // A fresh USBaccess per call; after each PollInput its status tells whether a reply
            // arrived, and buf[1] to buf[8] hold the 8 data bytes.
            USBaccess usbAccess = new USBaccess();

            // Determin how many bytes message we need to receive.
            if (len > 0 && len < 8)
                blockCount = 1;
            else if (remainder > 0)
                blockCount++;

            decimal total = blockCount;
            while (blockCount > 0)
            {
                ret = EEpromReadBytes(token, iaddr);

                // The request is sent a second time since the first one sometimes fails.
                if (ret)
                    ret = EEpromReadBytes(token, iaddr);

                if (!ret)
                {
                    break;
                }

                // Only one reply is polled per block, after both requests have been sent.
                usbAccess.PollInput();
                ret = usbAccess.status;
                if (!ret)
                {
                    break;
                }

                // Copies reply bytes 1 to 8 until len bytes are stored. On a short last block, as
                // with len 20, the third block stores 4 bytes and breaks with ret still true, so
                // the address update and the final progress call are skipped.
                if (index < len)
                    inbuf[index++] = usbAccess.buf[1];
                else
                {
                    break;
                }
                
                if (index < len)
                    inbuf[index++] = usbAccess.buf[2];
                else
                {
                    break;
                }
                
                if (index < len)
                    inbuf[index++] = usbAccess.buf[3];
                else
                {
                    break;
                }
                
                if (index < len)
                    inbuf[index++] = usbAccess.buf[4];
                else 
                {
                    break;
                }
                
                if (index < len)
                    inbuf[index++] = usbAccess.buf[5];
                else
                {
                    break;
                }
                
                if (index < len)
                    inbuf[index++] = usbAccess.buf[6];
                else
                {
                    break;
                }
                
                if (index < len)
                    inbuf[index++] = usbAccess.buf[7];
                else
                {
                    break;
                }
                
                if (index < len)
                    inbuf[index++] = usbAccess.buf[8];
                else
                {
                    break;
                }
                
                // Unlike a write, the address is always sent with a read request, in bytes 3 and
                // 4.
                iaddr += 8;
                blockCount--;
                if (SetPercentValue != null)
                    SetPercentValue((total - blockCount) / total);

            }

            return ret;
        }

        public bool EEpromRead(Byte token, UInt32 iaddr, UInt32 len, Byte[] inbuf)
        {
            return EEpromRead(token, iaddr, len, inbuf, null);
        }

        /// <summary>
        /// Sends a partial buffer of the data.
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool SendEEpromData(Byte[] buf, UInt32 index)
        {
            // Copies the 8 bytes starting at index into report bytes 1 to 8 and pads with zeros
            // past the end of buf. For example, a 20-byte buf at index 16 sends bytes 16 to 19 and
            // then four zeros.
            if (!OpenDeviceIfNeeded())
                return false;

            // An index at or past the end fails without sending, so a block cannot be made only of
            // padding.
            if (buf.Length <= index)
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            for (int i = 1; i < dwBytes; i++)
                if (index + i - 1 < buf.Length)
                    buffer[i] = buf[index + i - 1];
                else
                    buffer[i] = 0x00;

            if (!RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes))
            {
                SetError(-1, "Error Sending Data.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }

        /// <summary>
        /// This function will trigger the sending of 8 bytes back from the LEDcontrol firmware.
        /// The bytes will be stored in a member variable buffer for calling function to interpret
        /// and extract.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="iaddr"></param>
        /// <returns></returns>
        private bool EEpromReadBytes(Byte token, UInt32 iaddr)
        {
            if (!OpenDeviceIfNeeded())
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            // Asks the firmware to return 8 bytes for the token at a 16-bit address, high byte
            // first. Only the low 16 bits of iaddr are used.
            buffer[1] = 0x0A;
            buffer[2] = token;
            buffer[3] = (byte)((iaddr & 0xFF00) >> 8);
            buffer[4] = (byte)(iaddr & 0x00FF);

            if (!RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes))
            {
                SetError(-1, "Error Sending Data.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }

        /// <summary>
        /// Sends the status request and reads the reply synchronously with ReceiveReport instead of
        /// USBaccess. If the send fails, response stays null and the last error is not updated;
        /// success does not update it either.
        /// </summary>
        internal bool ReadUSBStatus(out Byte[] response)
        {
            response = null;

            if (!OpenDeviceIfNeeded())
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            buffer[1] = 0x06;

            bool status = RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes);

            if (!status)
                return false;

            response = new Byte[dwBytes];

            status = RemoteServer.USBDevice.ReceiveReport(this.m_hDeviceHandle, response, dwBytes);
            if (!status)
            {
                SetError(-1, "Error Receiving Data.");
                return false;
            }

            return true;
        }

        private bool ReadModel(out Byte[] response)
        {
            // Reads 256 bytes, which EEpromRead fetches as 32 blocks of two requests each. The
            // zeroing loop only clears bytes that a new array already holds as zero.
            response = new Byte[256];
            UInt32 iaddr = EE_MODEL_NUMBER_LOC;

            for (int i = 0; i < response.Length; i++)
                response[i] = 0;

            if ( !this.EEpromRead(TOKEN_MODEL, iaddr, (UInt32)response.Length, response) )
            {
                SetError(-1, "Error Receiving Data.");
                return false;
            }

            return true;
        }

        //
        // Status return POD
        //
        internal enum Status : int
        {
            /// <summary>
            /// GetStatus yields only Ready, Busy and ErrorReading.
            /// </summary>
            Ready = 0,
            Busy,
            Sleep,
            Awake,
            ErrorReading,
            Unknown,
        }

        /// <summary>
        /// Codes that the firmware returns in byte 1 of the status reply.
        /// </summary>
        private enum DeviceStatus : byte
        {
            Ready = 0x10,
            Busy  = 0x11,
            PowerState =  0x12
        }


        internal Status GetStatus()
        {
            Byte[] response;

            Status retVal = Status.ErrorReading;
            if (ReadUSBStatus(out response))
            {
                if (response != null)
                {
                    // PowerState and any unrecognised code fall to the default branch and are
                    // reported as Ready.
                    switch ((DeviceStatus)response[1])
                    {
                        case DeviceStatus.Ready:
                            retVal = Status.Ready;
                            break;
                        case DeviceStatus.Busy:
                            retVal = Status.Busy;
                            break;
                        default:
                            retVal = Status.Ready;
                            break;
                    }
                }
            }
            else
            {
                retVal = Status.ErrorReading;
            }
            return retVal;
        }

        public string GetModel()
        {
            // This array is replaced by the one ReadModel returns. A failed read throws
            // LEDControlException instead of returning an empty string.
            Byte[] response = new Byte[256];

            if (!this.ReadModel(out response) || response.Length == 0)
                throw new LEDControlException("The model could not be read.");

            string strModel = string.Empty;
            Encoding encoding = System.Text.Encoding.ASCII;

            // Drops the first byte of the EEPROM data and decodes the remaining 255 as ASCII.
            Byte[] buffer = new Byte[response.Length - 1];
            int i;
            for (i = 0; i < response.Length - 1; i++)
                buffer[i] = response[i + 1];

            strModel = encoding.GetString(buffer);

            // Not sure if I really want to do it this way but it seems as
            // though the xml file is easier to maintain than embedding
            // them in an array here.
            string[] value;
            // Splitting on NUL and joining pieces up to the first empty one drops single NULs and
            // stops at two in a row. For example, "AB\0CD\0\0x" gives "ABCD". A NUL in the first
            // position gives an empty code, and GetModelName then returns an empty string.
            value =  strModel.Split(new char[] { '\0' });
            i = 0;
            strModel = string.Empty;
            while (i < value.Length && value[i] != string.Empty)
                strModel += value[i++];

            return GetModelName(strModel);
        }

        /// <summary>
        /// Gets the name of the model from the XML file.
        /// </summary>
        /// <param name="modelCode"></param>
        /// <returns></returns>
        private string GetModelName(string modelCode)
        {
            // Looks up Models.xml in the current directory. It finds the first "code" element
            // whose text equals modelCode and returns the text of the next "name" element after
            // it, matching element names without regard to case. A missing file or no match gives
            // an empty string.
            if (modelCode == string.Empty)
                return string.Empty;

            if (!File.Exists("Models.xml"))
                return string.Empty;

            using XmlTextReader reader = new XmlTextReader("Models.xml");
            string strResult = string.Empty;


            // The loop stops as soon as a name has been found.
            while (reader.Read() && strResult == string.Empty)
            {
                // Find the corresponding model code.
                if (reader.Name.ToLower() == "code" && reader.ReadElementString() == modelCode)
                {
                    // Get the code's corresponding model name.
                    while (reader.Read() && strResult == string.Empty)
                        if (reader.Name.ToLower() == "name")
                        {
                            strResult = reader.ReadElementString();
                        }
                }
            }

            return strResult;
        }

        /// <summary>
        /// Gets the code of the model from the XML file.
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns></returns>
        private Byte[] GetModelCode(string modelName)
        {
            // Reverse lookup: after each "code" element, it reads ahead to the next "name"
            // element, and if that name equals modelName the code read just before it is returned.
            // A missing file or an empty name gives null.
            if (modelName == string.Empty)
                return null;

            if (!File.Exists("Models.xml"))
                return null;

            string strResult = string.Empty;
            string strCode = string.Empty;

            using XmlTextReader reader = new XmlTextReader("Models.xml");


            while (reader.Read() && strResult == string.Empty)
            {
                // Find the corresponding model code.
                if (reader.Name.ToLower() == "code")
                {
                    strCode = reader.ReadElementString();
                    
                    bool bgetname = false;
                    // Get the code's corresponding model name.
                    while (reader.Read() && !bgetname)
                    {
                        bgetname = reader.Name.ToLower() == "name";


                        if (reader.ReadElementString() == modelName)
                            strResult = modelName;
                    }
                }
            }

            // A null result means no code was found for the name, and SendModelPackages treats it
            // as a failure.
            if (strResult == string.Empty)
                return null;

            // Returns the code as ASCII bytes; SendModelPackages accepts only 1 to 8 of them.
            return System.Text.Encoding.ASCII.GetBytes(strCode);
        }

        /// <summary>
        /// Each successful send sets the error back to 0, so the last error describes only the most
        /// recent call that recorded one.
        /// </summary>
        public void SetError(int nError, string sError)
        {
            LastErrorCode = nError;
            LastErrorDescription = sError;
        }

        public int GetLastErrorCode()
        {
            return LastErrorCode;
        }

        public string GetLastErrorDescription()
        {
            return LastErrorDescription;
        }

        /// <summary>
        /// Sends 0x0B and polls one reply, whose bytes 1 to 8 are read as ASCII text. On any
        /// failure the placeholder "00000000" is left and the last error is not changed.
        /// </summary>
        public bool GetFirmwareVersion(out string versionNumber)
        {
            versionNumber = "00000000";

            USBaccess usbAccess = new USBaccess();

            if (!OpenDeviceIfNeeded())
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            buffer[1] = 0x0B;

            bool status = RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes);

            if (!status)
                return false;

            usbAccess.PollInput();

            status = usbAccess.status;
            if (status)
                versionNumber = Encoding.ASCII.GetString(usbAccess.buf, 1, 8);

            return status;
        }

        /// <summary>
        /// Sends 0x0D and formats the 8 reply bytes as spaced hex. For example, bytes 01 to 08
        /// become "01 02 03 04 05 06 07 08". On failure the unspaced placeholder "00000000" stays.
        /// </summary>
        public bool GetSerialNumber(out string serialNumber)
        {
            serialNumber = "00000000";

            USBaccess usbAccess = new USBaccess();

            if (!OpenDeviceIfNeeded())
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            buffer[1] = 0x0D;

            bool status = RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes);

            if (!status)
                return false;

            usbAccess.PollInput();

            status = usbAccess.status;
            if (status)
            {
                serialNumber = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}",
                    usbAccess.buf[1], usbAccess.buf[2], usbAccess.buf[3], usbAccess.buf[4],
                    usbAccess.buf[5], usbAccess.buf[6], usbAccess.buf[7], usbAccess.buf[8]);
            }

            return status;
        }

        /// <summary>
        /// Sends the 0x0C reboot command. Only the send is checked; no reply is read.
        /// </summary>
        public bool RebootRom()
        {
            if (!OpenDeviceIfNeeded())
                return false;

            UInt32 dwBytes = 9;
            Byte[] buffer = new Byte[dwBytes];

            buffer[0] = 0x00;
            buffer[1] = 0x0C;

            if (!RemoteServer.USBDevice.SendReport(this.m_hDeviceHandle, buffer, dwBytes))
            {
                SetError(-1, "Error Sending Data.");
                return false;
            }

            SetError(0, "No Errors.");
            return true;
        }
    }
}
