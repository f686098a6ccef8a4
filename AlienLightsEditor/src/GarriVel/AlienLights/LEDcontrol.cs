/*
 * Drives a USB lights device through fixed 9-byte reports, with byte 0 always zero. Every public
 * operation first calls OpenDeviceIfNeeded. That method finds the device path by vendor and
 * product id, trying a fallback product id if needed, and keeps one handle open across calls.
 * Control commands put an opcode in byte 1. EEPROM transfers are split into 8-byte blocks: each
 * block is a start or read-request command followed by a data report, or a status poll through
 * USBaccess. Model names map to the codes stored in EEPROM through a Models.xml file next to the
 * executable. Most senders record their outcome with SetError, which GetLastErrorCode and
 * GetLastErrorDescription return.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace GarriVel.AlienLights
{
	public class LEDcontrol : RemoteServer.USBDevice
	{
		/// <summary>
		/// OpenDeviceIfNeeded gives up without searching when this is zero.
		/// </summary>
		public int VendorId = 0x187c;
        /// <summary>
        /// Each search overwrites this with the id actually found, so after a fallback it reads
        /// 0x3410.
        /// </summary>
        public int ProductId = 0x0511;
        /// <summary>
        /// Fallback product id, tried only when no device answers to the id searched first.
        /// </summary>
        private int m_OldProductId = 0x3410;
        /// <summary>
        /// The product id searched first: 0x0511, or the one given to the constructor.
        /// </summary>
        private int m_NewProductId = 0x0511;

        /// <summary>
        /// Zero means no handle is held. A value of -1 from OpenDevice is treated as failure and
        /// stored as zero.
        /// </summary>
        nint m_hDeviceHandle = System.IntPtr.Zero;
        /// <summary>
        /// An empty path means no device has been found yet; a forced reopen clears it so the
        /// search runs again.
        /// </summary>
        internal string USBDevicePath = "";
        /// <summary>
        /// Set to 0 after a successful send and to -1 after a failed one, so it reflects only the
        /// most recent call that calls SetError.
        /// </summary>
        private int	 LastErrorCode = 0;
		private string LastErrorDescription = "";

		//device status
		private enum DeviceStatus : byte
		{
            /// <summary>
            /// Raw values taken from byte 1 of a status reply; GetStatus translates them into
            /// Status.
            /// </summary>
            Ready					    = 0x10,
            Busy						= 0x11,
            PowerState					= 0x12
		}
		//device status (public format
		internal enum Status : int
		{
			/// <summary>
			/// GetStatus produces only Ready, Busy and ErrorReading from this set.
			/// </summary>
			Ready					= 0,
			Busy					= 1,
			Sleep					= 2,
			Awake					= 3,
			ErrorReading			= 4
		}
		//token types
		private const byte TOKEN_FIRMWARE	= 0x00;
		private const byte TOKEN_POWERON	= 0x01;
		private const byte TOKEN_STNDBY		= 0x02;
		/// <summary>
		/// TOKEN_MODEL selects the model area in EEPROM reads and writes. TOKEN_TEST doubles as the
		/// opcode byte sent by SendStart.
		/// </summary>
		private const byte TOKEN_MODEL		= 0x03;
		private const byte TOKEN_SN	        = 0x04;
        private const byte TOKEN_TEST	    = 0x05;

		//EEPROM addresses
		private const uint EE_FIRMWARE_START_LOC			= 0x00;
		private const uint EE_DEF_SCHEME_START_LOC		= 0x01;
		/// <summary>
		/// Start address of the model code, which fits in one 8-byte block.
		/// </summary>
		private const uint EE_MODEL_NUMBER_LOC			= 0x03;
		private const uint EE_SERIAL_NUMBER_LOC			= 0x04;

		/// <summary>
		/// Returned by GetModel and GetModelName whenever the model cannot be read or has no entry
		/// in Models.xml.
		/// </summary>
		private string DEFAULT_MODEL = "Predator";

		public LEDcontrol()
		{
		}
		/// <summary>
		/// The given product id becomes the id tried first on every search; 0x3410 stays the
		/// fallback.
		/// </summary>
		public LEDcontrol(int nVendorId,int nProductId)
		{
			VendorId = nVendorId;
			ProductId = nProductId;
			m_NewProductId = nProductId;
		}
		/// <summary>
		/// Zeroing the handle after closing it means a second call does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (m_hDeviceHandle != IntPtr.Zero)
			{
				CloseDevice(m_hDeviceHandle);
				m_hDeviceHandle = IntPtr.Zero;
			}

		}
		public bool OpenDeviceIfNeeded()
		{
			return OpenDeviceIfNeeded(false);
		}
		/// <summary>
		/// Searches only when no path is known. It then opens a handle only when none is held, or
		/// when a reopen is forced. It returns true exactly when a non-zero handle remains.
		/// </summary>
		public bool OpenDeviceIfNeeded(bool bforceOpenNewOne)
		{
			//close current handle before find and open new one, if forced
			if(bforceOpenNewOne)
			{
				// A forced reopen drops both the handle and the path, so the device is searched
				// for again below.
				CloseDevice(m_hDeviceHandle);
				m_hDeviceHandle = IntPtr.Zero;
				USBDevicePath = "";
			}
			//find device and set class path
			if(USBDevicePath==""){
                // Without a vendor id there is nothing to search for.
                if (VendorId == 0)
                    return false;
                // ProductId is reset here on every search to the id given to the constructor (else
                // 0x0511); the old id is used only if that one is not found.
                ProductId = m_NewProductId;
                if (!FindDevice(VendorId, ProductId, out USBDevicePath))
                {
                    if (!FindDevice(VendorId, m_OldProductId, out USBDevicePath))
                        return false;
                    ProductId = m_OldProductId;
                }
            }

			//and open a handle to device only if needed
			if (m_hDeviceHandle == IntPtr.Zero || ((int)m_hDeviceHandle)==(-1) )
			{
				// A failed open is stored as zero, so the next call retries instead of reusing -1.
				m_hDeviceHandle = OpenDevice(USBDevicePath);
				if ( ((int)m_hDeviceHandle )==(-1) )
					m_hDeviceHandle = IntPtr.Zero;
			}
			else //m_hDeviceHandle is not null, but the forcing is true so, need to close the device handle and to reopen
			{
				if (bforceOpenNewOne)
				{
					CloseDevice(m_hDeviceHandle);
					m_hDeviceHandle = OpenDevice(USBDevicePath );
					if (((int)m_hDeviceHandle) == (-1))
						m_hDeviceHandle = IntPtr.Zero;
				}
			}
			if(m_hDeviceHandle!=IntPtr.Zero)
				return true;
			else
				return false;
		}
		/// <summary>
		/// Sends a caller-built report unchanged. It must be exactly 9 bytes, and the device is
		/// opened before the length is checked.
		/// </summary>
		public bool SendCommand(byte[] Command)
		{
            uint BytesToWrite = 9;
            if (!OpenDeviceIfNeeded())
				return false;
			if(Command.Length!=BytesToWrite)
				return false;

			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// Opcode 0x05 (TOKEN_TEST), with bytes 2 to 8 zero.
		/// </summary>
		public bool SendStart()
		{
			if(!OpenDeviceIfNeeded())
				return false;

			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];

			Command[0] = TOKEN_FIRMWARE;
			Command[1] = TOKEN_TEST;

			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// Opcode 0x07 with no arguments; also sent to recover after a failed model write.
		/// </summary>
		public bool SendReset()
		{
			if(!OpenDeviceIfNeeded())
				return false;

			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];

			Command[0] = 0x00;
			Command[1] = 0x07;

			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// Resets the device, then writes the model code. The returned result and recorded error
		/// come from SendModelPackages alone.
		/// </summary>
		public bool SendModel(String modelName)
		{
			bool isOk = true;
			if(modelName==string.Empty)
				return false;
			if(!OpenDeviceIfNeeded())
				return false;

			isOk = SendReset();

			isOk = SendModelPackages(modelName);
			if (!isOk)
			{
				SetError(-1,LocalizationManager.GetString("SendingModelError", "Error Sending Model."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// The code looked up for the name must be 1 to 8 bytes long, so it fits one EEPROM block.
		/// A failure in either the write or the finish step sends a reset before returning false.
		/// </summary>
		private bool SendModelPackages(String modelName)
		{
			if(modelName==string.Empty)
				return false;
			byte[] modelCode = this.GetModelCode(modelName);
			int MAX_BYTES_TO_WRITE = 8;

			if (modelCode == null || modelCode.Length == 0 || modelCode.Length > MAX_BYTES_TO_WRITE)
				return false;

			uint addr = EE_MODEL_NUMBER_LOC;

			//Begin process
			bool isOk = true;
			isOk = this.EEpromWrite(TOKEN_MODEL, addr,modelCode.Length,modelCode);

			if (isOk==false)
			{
				this.SendReset();
				return false;
			}

			isOk = this.EEpromWriteFinished();
			if(isOk==false)
			{
				this.SendReset();
				return false;
			}
			else
				return true;
		}
		/// <summary>
		/// Opcode 0x08 with the token in byte 2; this opens the write of one 8-byte block.
		/// </summary>
		private bool EEpromWriteStart(byte token, uint iaddr)
		{
			if(!OpenDeviceIfNeeded())
				return false;

			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];

			Command[0] = TOKEN_FIRMWARE;
			Command[1] = 0x08;
			Command[2] = token;

			// Address
			if(token == TOKEN_TEST)
			{
				// Address bytes go high byte first and are filled only for TOKEN_TEST; for other
				// tokens bytes 3 and 4 stay zero. For example, 0x0103 gives 0x01 then 0x03.
				Command[3] = (byte)((iaddr & 0xFF00)>> 8);
				Command[4] = (byte)(iaddr & 0x00FF);
			}
			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// Opcode 0x09. It is sent once, after all blocks of a write, to close the sequence.
		/// </summary>
		public bool EEpromWriteFinished()
		{
			if(!OpenDeviceIfNeeded())
				return false;

			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];

			Command[0] = TOKEN_FIRMWARE;
			Command[1] = 0x09;
			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		public bool EEpromWrite(byte token, uint iaddr, int len, byte[] outbuf)
		{
			return EEpromWrite( token, iaddr, len, outbuf, null );
		}

		/// <summary>
		/// Writes len bytes of outbuf as 8-byte blocks, each sent as a start command followed by a
		/// data report. Address and index advance by 8 per block. The result is true only if every
		/// block is sent, and a len of 0 sends nothing and returns true.
		/// </summary>
		public bool EEpromWrite(byte token, uint iaddr, int len, byte[] outbuf, SetPercentValueDelegate SetPercentValue)
		{
			bool retval = true;
			uint index = 0;

			//find number of SubMessages for send
			int iFullSubMessage = 0;
			int iReminderSubMessage = 0;

			int BytesToWrite = 8;
			// Block count is len rounded up to a multiple of 8. For example, len 5 gives 1 block
			// and len 20 gives 2 full blocks plus 1 partial, so 3.
			if (len > 0 && len <= BytesToWrite)
				iFullSubMessage = 1;
			else
				if (len > BytesToWrite)
				{
					iFullSubMessage= len / BytesToWrite;
					iReminderSubMessage = len % BytesToWrite;
				}
			if (iReminderSubMessage > 0)
				iFullSubMessage++;

			decimal total = iFullSubMessage;
			while (iFullSubMessage > 0)
			{
				retval = EEpromWriteStart(token, iaddr);

				// The write stops at the first block whose start command or data fails.
				if (retval)
					retval = SendEEpromData(outbuf, index);
				if (!retval)
					break;

				index += 8;
				iaddr += 8;

				iFullSubMessage--;
				// Reports the done fraction after each block. With 3 blocks, the first call passes
				// (3 - 2) / 3, about 0.33.
				if( SetPercentValue != null )
					SetPercentValue( ( total - iFullSubMessage ) / total);
			}
			return retval;
		}

		/// <summary>
		/// Reads len bytes into inbuf, 8 per block. Each block sends a read request for the current
		/// address, then polls a status report and copies data bytes 1 to 8. inbuf must hold at
		/// least len bytes.
		/// </summary>
		public bool EEpromRead(byte token, uint iaddr, uint len, byte[] inbuf, SetPercentValueDelegate SetPercentValue)
		{
			bool retval = true;
			uint index = 0;

			uint iFullSubMessage = len / 8;
			uint iReminderSubMessage = len % 8;

			USBaccess u = new USBaccess();

			// Same rounding as the write: len 5 gives 1 block, len 20 gives 3, and len 0 reads
			// nothing and returns true.
			if( len > 0 && len < 8)
				iFullSubMessage = 1;
			else
				if (iReminderSubMessage != 0)
				iFullSubMessage++;

			decimal total = iFullSubMessage;
			while (iFullSubMessage > 0)
			{
                // The request is sent twice per block; the second send happens only if the first
                // succeeded.
                retval = EEpromReadBytes(token, iaddr);
				if (retval)
                    retval = EEpromReadBytes(token, iaddr);
				if (!retval)
					break;

				// Calculate output
				u.PollInput();
				// PollInput goes through its own LEDcontrol with the default ids, not this
				// instance's handle.
				retval = u.status;
				if (!retval)
					break;

				// Copying stops once len bytes are stored. A partial last block leaves through
				// break, so no progress call is made for it.
				if (index < len) inbuf[index++] = u.buf[1];
				else break;
				if (index < len) inbuf[index++] = u.buf[2];
				else break;
				if (index < len) inbuf[index++] = u.buf[3];
				else break;
				if (index < len) inbuf[index++] = u.buf[4];
				else break;
				if (index < len) inbuf[index++] = u.buf[5];
				else break;
				if (index < len) inbuf[index++] = u.buf[6];
				else break;
				if (index < len) inbuf[index++] = u.buf[7];
				else break;
				if (index < len) inbuf[index++] = u.buf[8];
				else break;

				iaddr += 8;
				iFullSubMessage--;
				if( SetPercentValue != null )
					SetPercentValue( ( total - iFullSubMessage ) / total );
			}
			return retval;
		}

		public bool EEpromRead(byte token, uint iaddr, uint len, byte[] inbuf)
		{
			return EEpromRead( token, iaddr, len, inbuf, null );
		}

		/// <summary>
		/// Fills bytes 1 to 8 with buf[index..index+7], padding with zeros past the end of buf. For
		/// example, with a buf length of 20 and index 16, bytes 1 to 4 get buf[16..19] and bytes 5
		/// to 8 are 0. An index at or past the end returns false without sending.
		/// </summary>
		public bool SendEEpromData(byte[] buf, uint index)
		{
			if(!OpenDeviceIfNeeded())
				return false;
			if(buf.Length<=index)
				return false;
			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];

			Command[0] = 0x00;
			for (long i = 1; i < BytesToWrite; i++)
				Command[i] = (buf.Length > index + i -1) ? buf[index + i -1] : (byte)0;

			bool isOk = SendReport( m_hDeviceHandle, Command, BytesToWrite );
			if (!isOk)
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// Opcode 0x0A with the token and a 16-bit address. Unlike the write start, the address is
		/// always sent here.
		/// </summary>
		private bool EEpromReadBytes(byte token, uint iaddr)
		{
			if(!OpenDeviceIfNeeded())
				return false;

			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];

			Command[0] = TOKEN_FIRMWARE;
			Command[1] = 0x0A;
			Command[2] = token;
			// Address
			Command[3] = (byte)((iaddr & 0xFF00)>> 8);
			Command[4] = (byte)(iaddr & 0x00FF);

			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// Sends opcode 0x06, then receives a 9-byte reply into response. If the send fails,
		/// response stays null and no error is recorded.
		/// </summary>
		internal bool ReadUSBStatus(out byte[] response)
		{
			response = null;
            if (!OpenDeviceIfNeeded())
                return false;

            uint BytesToWrite = 9;
            byte[] Command = new byte[ BytesToWrite ];
            Command[0] = 0;
			Command[1] = 0x06;
			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
				return false;
			response = new byte[ BytesToWrite ];

			if (!ReceiveReport( m_hDeviceHandle, response, BytesToWrite ))
			{
				SetError(-1,LocalizationManager.GetString("RecievingDataError", "Error Receiving Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// Reads the 8-byte model area; unused trailing bytes are expected to be zero.
		/// </summary>
		private bool ReadModel(out byte[] response)
		{
			response = new byte[8];
			int i=0;
			uint addr = EE_MODEL_NUMBER_LOC;

			for (i=0; i< response.Length; i++)
				response[i] = 0;

			bool isOk = EEpromRead(TOKEN_MODEL, addr, (uint) response.Length, response);
			if (!isOk)
			{
				SetError(-1,LocalizationManager.GetString("RecievingDataError", "Error Receiving Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
		/// <summary>
		/// Maps byte 1 of the status reply. Busy gives Busy, a failed read gives ErrorReading, and
		/// every other value gives Ready.
		/// </summary>
		internal Status GetStatus()
		{
			Status retVal = Status.ErrorReading;
			byte[] response;

			bool isOk = ReadUSBStatus(out response);
			
            if (isOk)
			{
				if (response != null )
				{
					switch ((DeviceStatus)response[1])
					{
						case DeviceStatus.Ready:
						{
							retVal = Status.Ready;
						}
						break;
						case DeviceStatus.Busy:
						{
							retVal = Status.Busy;
						}
						break;
						// This includes PowerState (0x12) and any unknown byte.
						default:
						{
							retVal =Status.Ready;
						}
						break;
					}
				}
			}
			else
				retVal = Status.ErrorReading;

			return retVal;
		}
		/// <summary>
		/// Decodes the model bytes as ASCII and keeps only the text before the first zero byte.
		/// That text is then resolved to a name through Models.xml.
		/// </summary>
		public string GetModel()
		{
			byte[] response;
			string retVal;
			bool isOk = ReadModel(out response);

			if ( !isOk || response.Length == 0 )
			{
				retVal = LocalizationManager.GetString("GetModel function", "The model could not be read.");
				return DEFAULT_MODEL;
			}
			retVal = string.Empty;
			retVal = Encoding.ASCII.GetString (response);
            // For example, "P1\0\0\0\0\0\0" splits into "P1" followed by empty pieces, so the loop
            // below keeps "P1". A leading zero byte yields an empty code, and therefore
            // DEFAULT_MODEL.
            string[] VALUES = retVal.Split((char)0x00);
			int index =0;
			retVal = string.Empty;
			while(index < VALUES.Length && VALUES[index]!=string.Empty)
				retVal += VALUES[index++];

			return GetModelName(retVal);
		}
		/// <summary>
		/// Scans Models.xml for the first "code" element whose text equals modelCode, then returns
		/// the text of the next "name" element after it. Element names match in any letter case.
		/// </summary>
		private string GetModelName(string modelCode)
		{
			if(modelCode == string.Empty)
				return DEFAULT_MODEL;

			String filename = Path.GetDirectoryName( Application.ExecutablePath )+"\\Models.xml";
			if(!File.Exists(filename))
				return DEFAULT_MODEL;

			using XmlTextReader reader = new XmlTextReader(filename);
			string modelName = string.Empty;

			while( reader.Read() && modelName == string.Empty)
			{
				if( reader.Name.ToLower()=="code" && reader.ReadElementString()==modelCode)
				{
					while( reader.Read() && modelName == string.Empty)
					{
						if( reader.Name.ToLower()=="name")
							modelName = reader.ReadElementString();
					}
					break;
				}
			}
			return modelName!=""?modelName:DEFAULT_MODEL;
		}
		/// <summary>
		/// Returns the ASCII bytes of the code of modelName from Models.xml, or null when the file
		/// is missing or does not name that model.
		/// </summary>
		private byte[] GetModelCode(String modelName)
		{
			if(modelName==string.Empty)
				return null;
			String filename = Path.GetDirectoryName( Application.ExecutablePath )+"\\Models.xml";
			if(!File.Exists(filename))
				return null;

			string modelCode = string.Empty;
			string auxName = string.Empty;

			using XmlTextReader reader = new XmlTextReader(filename);
			// modelCode holds the code element read most recently, so the bytes returned belong to
			// the code that precedes the matching name. The first match stops the scan.
			while( reader.Read() && auxName == string.Empty)
			{
				if( reader.Name.ToLower()=="code")
				{
					modelCode = reader.ReadElementString();
					bool hasName = false;
					while( reader.Read() && !hasName)
					{
						hasName = reader.Name.ToLower()=="name";
						if(reader.ReadElementString()==modelName)
							auxName = modelName;
					}
				}
			}
			if(auxName==string.Empty)
                return null;
            return Encoding.ASCII.GetBytes(modelCode);
		}
		/// <summary>
		/// Called by most senders after each attempt, so the stored error describes only the latest
		/// call.
		/// </summary>
		public void SetError(int nError, String sError)
		{
			this.LastErrorCode			= nError;
			this.LastErrorDescription	= sError;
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
		/// Sends opcode 0x0B, then reads the reply through USBaccess and decodes bytes 1 to 8 as
		/// ASCII. If the send fails, versionNumber stays "00000000".
		/// </summary>
		public bool GetFirmwareVersion(out string versionNumber)
		{
			versionNumber = "00000000";
			USBaccess u = new USBaccess();
			if (!OpenDeviceIfNeeded())
				return false;

			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];
			Command[0] = 0x00;
			Command[1] = 0x0b;

			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
				return false;

            u.PollInput();
			bool retval = u.status;

			if( retval ) 
                versionNumber = Encoding.ASCII.GetString(u.buf, 1, 8);

            return retval;
		}
		/// <summary>
		/// Sends opcode 0x0D and formats reply bytes 1 to 8 as space-separated two-digit hex. For
		/// example, 0x01 followed by 0xA2 starts as "01 A2".
		/// </summary>
		public bool GetSerialNumber(out string serialNumber)
		{
			serialNumber = "00000000";
			USBaccess u = new USBaccess();
			if(!OpenDeviceIfNeeded())
				return false;

			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];
			Command[0] = 0x00;
			Command[1] = 0x0D;

			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
				return false;

            u.PollInput();
			bool retval = u.status;

			if( retval )
				serialNumber = string.Format( "{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", u.buf[1], u.buf[2], u.buf[3], u.buf[4], u.buf[5], u.buf[6], u.buf[7], u.buf[8]);

			return retval;
		}
		/// <summary>
		/// Opcode 0x0C with no arguments.
		/// </summary>
		public bool RebootRom()
		{
			if(!OpenDeviceIfNeeded())
				return false;

			uint BytesToWrite = 9;
			byte[] Command = new byte[ BytesToWrite ];

			Command[0] = TOKEN_FIRMWARE;
			Command[1] = 0x0C;
			if (!SendReport( m_hDeviceHandle, Command, BytesToWrite ))
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError( 0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
		}
    }
}
