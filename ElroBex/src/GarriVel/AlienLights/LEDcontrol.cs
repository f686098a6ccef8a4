/*
 * Drives a USB LED controller with 9-byte reports, each sent through the USBDevice base after
 * OpenDeviceIfNeeded has found the device by vendor and product id, trying a second product id if
 * the first fails, and cached its path and handle. Every report built here has byte 0 zero;
 * command reports carry a command code in byte 1, while data reports use bytes 1 to 8 for payload.
 * EEPROM writes are cut into 8-byte packets, each a write-start report followed by a data report,
 * with a write-finished report at the end. Reads send a read command per chunk and take the answer
 * from a USBaccess poll, which opens its own LEDcontrol and fetches a status report. Most commands
 * record their outcome through SetError, and model names are mapped to device codes through
 * Models.xml beside the executable.
 */
using System;
using System.Text;
using Microsoft.Win32.SafeHandles;
using RemoteServer;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
	public class LEDcontrol : USBDevice
	{
		const uint EE_FIRMWARE_START_LOC	= 0x00000000;
		const uint EE_DEF_SCHEME_START_LOC  = 0x00000001;
		const uint EE_MODEL_NUMBER_LOC		= 0x00000003;
		const uint EE_SERIAL_NUMBER_LOC		= 0x00000004;

		/// <summary>
		/// Token bytes go into byte 2 of the write-start and read commands; SendModelPackages and
		/// ReadModel both use TOKEN_MODEL, and TOKEN_TEST changes how EEpromWriteStart fills the
		/// address bytes.
		/// </summary>
		const byte TOKEN_FIRMWARE = 0x00;
		const byte TOKEN_POWERON = 0x01;
		const byte TOKEN_STNDBY = 0x02;
		const byte TOKEN_MODEL = 0x03;
		const byte TOKEN_SN = 0x04;
		const byte TOKEN_TEST = 0x05;
	
		/// <summary>
		/// Public fields, so callers can retarget the device, but OpenDeviceIfNeeded resets
		/// ProductId to 0x0511, or to the id given to the constructor, before every search.
		/// </summary>
		public	int VendorId	= 0x187C;	//Cyberel USB Vendor ID (6268) UPDATED
		public int ProductId	= 0x0511;	//Cyberel USB Product ID(1297) UPDATED
		/// <summary>
		/// Fallback id, searched only when the search for ProductId finds nothing; if it matches,
		/// ProductId is set to it until the next search.
		/// </summary>
		private int m_OldProductId	= 0x3410;	//Cyberel USB Product ID (13328) 
		/// <summary>
		/// The product id searched first: 0x0511, or the one given to the constructor.
		/// </summary>
		private int m_NewProductId	= 0x0511;
		/// <summary>
		/// Handle returned by OpenDevice; IntPtr.Zero means no open device, and a returned -1 is
		/// stored as zero so the next call tries again.
		/// </summary>
		IntPtr m_hDeviceHandle	= IntPtr.Zero;
		
		/// <summary>
		/// Path filled by FindDevice; an empty string makes the next OpenDeviceIfNeeded search for
		/// the device again.
		/// </summary>
		internal string USBDevicePath	= "";
		int LastErrorCode = 0;

		string LastErrorDescription = "";
		/// <summary>
		/// Returned by GetModel whenever the model cannot be read, decoded or found in Models.xml.
		/// </summary>
		string DEFAULT_MODEL = "Predator";


		/// <summary>
		/// Raw values of byte 1 in the status report; GetStatus maps Busy to Busy and every other
		/// value, PowerState included, to Ready.
		/// </summary>
		private enum DeviceStatus : byte
		{
			Ready = 0x10,
			Busy = 0x11,
			PowerState = 0x12
		}

		/// <summary>
		/// GetStatus produces only Ready, Busy and ErrorReading from this set.
		/// </summary>
		internal enum Status : int
		{
			Ready = 0x00,
			Busy = 0x01,
			Sleep = 0x02,
			Awake = 0x03,
			ErrorReading = 0x04
		}

		public LEDcontrol()
		{
		}

		/// <summary>
		/// Sets both the current and the first-searched product id; the fallback id is not changed.
		/// </summary>
		public LEDcontrol(int nVendorId, int nProductId)
		{
			this.VendorId = nVendorId;
			this.ProductId = nProductId;
			this.m_NewProductId = nProductId;
		}

		/// <summary>
		/// Closes the cached handle only when one is open and clears it, so a second call does
		/// nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.m_hDeviceHandle != IntPtr.Zero)
			{
				CloseDevice(m_hDeviceHandle);
				m_hDeviceHandle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// opens device under some conditions 
		/// </summary>
		/// <returns></returns>
		public bool OpenDeviceIfNeeded()
		{ 	
			// Keeps the cached path and handle, searching and opening only when one of them is
			// missing.
			return OpenDeviceIfNeeded(false);
		}

		/// <summary>
		/// Returns true only when a non-zero handle is cached after the call; with bforceOpenNewOne
		/// the handle and path are dropped first, so the device is searched for and opened again.
		/// </summary>
		public bool OpenDeviceIfNeeded(bool bforceOpenNewOne)
		{ 
			bool result;
			if (bforceOpenNewOne) //if new device is requested we need this
			{
				CloseDevice(m_hDeviceHandle);
				m_hDeviceHandle = IntPtr.Zero;
				USBDevicePath = "";
			}

			if (USBDevicePath == "")  //no device - search device
			{
				// A zero vendor id stops the search, so every command that opens first fails
				// without sending.
				if (VendorId == 0)
					return false;

                // Undoes an earlier fallback, so the primary search always uses 0x0511 or the id
                // given to the constructor.
                this.ProductId = m_NewProductId;
				result = FindDevice(VendorId, ProductId, out USBDevicePath);
				if (!result)
				{
					result = FindDevice(VendorId, m_OldProductId, out USBDevicePath);
					if (!result)
						return false;
					// Records that only the fallback id matched; the next search starts from
					// m_NewProductId again.
					ProductId = m_OldProductId;
				}
			}

			// Opens only when no handle is cached; a -1 result is stored as zero so later calls
			// retry instead of using it.
			if (m_hDeviceHandle == IntPtr.Zero || m_hDeviceHandle.ToInt32() == -1)
			{
				m_hDeviceHandle = OpenDevice(USBDevicePath);
				if (m_hDeviceHandle.ToInt32() == -1)
					m_hDeviceHandle = IntPtr.Zero;
			}
			else
				if (bforceOpenNewOne)
				{//close silent current device anyway before opennig new one
					CloseDevice(m_hDeviceHandle);
					m_hDeviceHandle = OpenDevice(USBDevicePath);
					if (m_hDeviceHandle.ToInt32() == -1)
						m_hDeviceHandle = IntPtr.Zero;
				}
			
			return m_hDeviceHandle != IntPtr.Zero;
		}


        #region UI Command Generators

        /*
		 * 
		 * Send Command
		 *	Sends a 9 byte command report to the unit.
		 * 
		 */
        public bool SendCommand(byte[] Command)
        {

			// A missing device returns false here without calling SetError, so the last error
			// stays as it was.
			if (!OpenDeviceIfNeeded())
				return false;

			// The caller builds the whole report in the layout used elsewhere: byte 0 zero, byte 1
			// a command code, then payload; any other length returns false without sending.
			const uint MXR_SIZE = 9;
			if (Command.Length != MXR_SIZE)
				return false;
			
			bool bResult = SendReport(m_hDeviceHandle, Command, MXR_SIZE);
			if (!bResult)
			{
				SetError(-1, LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError(0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}
				
        }

        /*
            Send Start
            This command tells the unit to change the lights based on the settings the were sent.  
        */
        public bool SendStart()
        {
    		if (!OpenDeviceIfNeeded())
    			return false;

    		const uint MXR_SIZE = 9;
    		byte[] reportData = new byte[MXR_SIZE];
    		reportData[0] = 0x00;
    		// Bytes 2 to 8 stay zero from the array allocation.
    		reportData[1] = 0x05;

    		bool bResult;
    		bResult = SendReport(m_hDeviceHandle,reportData,MXR_SIZE);
    		if(!bResult)
    		{
    			SetError(-1,LocalizationManager.GetString("SendingDataError","Error Sending Data."));
    			return false;
    		}
    		else
    		{
    			SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
    			return true;
    		}

        }
	
        /*
            Send Reset
            This command resets the eeprom counters that are used when eeprom data is written.
        */
        public bool SendReset()
        {
    		if (!OpenDeviceIfNeeded())
    			return false;

    		const uint MXR_SIZE = 9;
    		byte[] reportData = new byte[MXR_SIZE];
    		reportData[0] = 0x00;
    		// SendModel sends this before writing the model code, and SendModelPackages sends it
    		// again after a failed step.
    		reportData[1] = 0x07;

    		bool bResult;
    		bResult = SendReport(m_hDeviceHandle,reportData,MXR_SIZE);
    		if(!bResult)
    		{
    			SetError(-1,LocalizationManager.GetString("SendingDataError","Error Sending Data."));
    			return false;
    		}
    		else
    		{
    			SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
    			return true;
    		}
        }
	
        public bool SendModel(string modelName)
        {
    		// A null name passes this check but still ends as a failure, because GetModelCode
    		// finds no match for it and SendModelPackages returns false.
    		if(modelName == string.Empty)
    			return false;
    		
    		if (!OpenDeviceIfNeeded())
    			return false;

    		bool bResult = true;

    		// Only the result of SendModelPackages decides the return value and the error set
    		// below; a failed reset does not stop the write.
    		bResult = SendReset();
    		bResult = SendModelPackages(modelName);
    	
    		if(!bResult)
    		{
    			SetError(-1,LocalizationManager.GetString("SendingModelError","Error Sending Model."));
    			return false;
    		}
    		else
    		{
    			SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
    			return true;
    		}
        }

        private bool SendModelPackages(string modelName)
        {
			if(modelName == string.Empty)
				return false;
			
			// The code must fit one 8-byte packet, so a code longer than 8 ASCII characters is
			// rejected before anything is sent.
			const int BUFFER_SIZE = 0x0008;

			byte[] data = GetModelCode(modelName);
			if (data == null || data.Length == 0 || data.Length > BUFFER_SIZE)
				return false;

			bool result = true;
			// Uses the same token and address that ReadModel reads back.
			result = EEpromWrite(TOKEN_MODEL, EE_MODEL_NUMBER_LOC, data.Length, data);
			if(!result)
			{
				// Sends a reset after a failed step and ignores its result; the return value
				// reflects only the failed step.
				SendReset();
				return false;
			}

			result = EEpromWriteFinished();	
			if(!result)
			{
				SendReset();
				return false;
			}

			return true;
        }
	
        /*
            EEpromWriteStart
            This USB command (command 8) starts writing data to an address on the EEPROM.  
        */
        private bool EEpromWriteStart(byte token, uint iaddr)
        {

    		if(!OpenDeviceIfNeeded())
    			return false;

    		const uint SIZE = 0x09;
    		byte[] reportData = new byte[SIZE];
    		reportData[ 0] = 0;
    		reportData[ 1] = 0x08;
    			
    		reportData[2] = token;
    		// Only TOKEN_TEST sends the address, as its high then low byte, so only the low 16
    		// bits reach the device; for example 0x0123 becomes 0x01, 0x23, and other tokens leave
    		// both bytes zero.
    		if(token == TOKEN_TEST)
    		{
    			reportData[ 3] = (byte)((iaddr & 0x0000FF00) >> 0x08);
    			reportData[ 4] = (byte)(iaddr & 0x000000FF);
    		}

    		bool bResult = SendReport(m_hDeviceHandle,reportData,SIZE);
    		if(!bResult)
    		{
    			SetError(-1,LocalizationManager.GetString("SendingDataError","Error Sending Data."));
    			return false;
    		}
    		else
    		{
    			SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
    			return true;
    		}

        }

          /*
            EEpromWriteFinished	
            This USB command (command 9) stops the data transfer.
        */
        public bool EEpromWriteFinished()
        {

    		if (!OpenDeviceIfNeeded())
    			return false;

    		const uint SIZE = 0x09;
    		byte[] reportData = new byte[SIZE];
    		reportData[ 0] = 0;
    		// Sent once after all packets of a write, as SendModelPackages does after EEpromWrite.
    		reportData[ 1] = 0x09;

    		bool bResult = SendReport(m_hDeviceHandle,reportData,SIZE);
    		if(!bResult)
    		{
    			SetError(-1,LocalizationManager.GetString("SendingDataError","Error Sending Data."));
    			return false;
    		}
    		else
    		{
    			SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
    			return true;
    		}
        }

        /*
            EEpromWrite	
            Write data to the eeprom needs to be packaged into packets of 8 bytes.  If 'len' is greater than 8
            then we need to break it up into packets into packets of 8 bytes.  We are using the SendEEpromData
            function to send the 8 byte packages to the UI.
        */
		
        public bool EEpromWrite(byte token, uint iaddr, int len, byte[] outbuf)
        {
			return EEpromWrite(token, iaddr, len, outbuf, null);
        }

		/// <summary>
		/// Sends ceil(len/8) packets and reports progress after each as a fraction from above 0 up
		/// to 1; a len of zero or less sends nothing and returns true.
		/// </summary>
		public bool EEpromWrite(byte token, uint iaddr, int len, byte[] outbuf , SetPercentValueDelegate SetPercentValue)
		{
			
			bool bResult = true;
			  uint bufIndex = 0;
			  int loopCnt = 0;
			  int remainder = 0;
  

			// Packet up the data into individual blocks of data that is 8 bytes or less
			  
			if(len > 0 && len <= 8 )
				loopCnt = 1;
			else if(len > 8 )
			{
				// Example: len 20 gives 2 full packets and a remainder of 4, so three packets are
				// sent and progress goes 1/3, 2/3, 1.
				loopCnt = len/8;
				remainder = len%8;
			}

			if(remainder > 0)
				loopCnt++;

			// Kept as decimal so the progress fraction is not cut to zero by integer division.
			decimal dLoop = loopCnt;
  
			  while(loopCnt > 0)
			  {
				// Send data to EEPROM
				bResult = EEpromWriteStart(token,iaddr);
				// The write stops at the first packet whose write-start or data fails.
				if(bResult)
					bResult = SendEEpromData(outbuf, bufIndex);
				if(!bResult)
					break;

				// The address moves with the buffer but only reaches the device for TOKEN_TEST;
				// the last packet carries outbuf bytes past len if outbuf is longer, or zeros past
				// its end.
				bufIndex += 8;
				iaddr += 8;
				loopCnt--;

				if (SetPercentValue != null)
					SetPercentValue((dLoop - loopCnt) / dLoop);

			  }
  

			  return bResult;

		}

        /*
            EEpromRead
        */
		public bool EEpromRead(byte token, uint iaddr, uint len,byte[] inbuf,SetPercentValueDelegate SetPercentValue	 )
		{
	
			// Reads len bytes in chunks: each chunk sends read commands for iaddr, then copies
			// bytes 1 to 8 of a status reply into inbuf, stopping as soon as len bytes are stored.
			bool bResult = true;
			uint bufIndex = 0;
			uint loopCnt = len/8;
			uint remainder = len%8;
  

			// Packet up the data into individual blocks of data that is 8 bytes or less
			USBaccess usbAccess = new USBaccess();
  
			// Example: len 5 gives one chunk, len 8 gives one, len 20 gives 2 plus 1 for the
			// remainder; len 0 gives none and returns true with inbuf untouched.
			if(len > 0 && len < 8 )
				loopCnt = 1;
			else if(remainder != 0)
				loopCnt++;
		
			decimal dLoop = loopCnt;
			
			while(loopCnt > 0)
			{
				// Send data to EEPROM
				bResult = EEpromReadBytes(token,iaddr);

				if(bResult)
					bResult = EEpromReadBytes(token,iaddr);
				if(!bResult)
					break;

				// PollInput builds a separate LEDcontrol with default ids and sends the status
				// command on its own handle, so the reply does not come through m_hDeviceHandle.
				usbAccess.PollInput();
				bResult = usbAccess.status;
				if(!bResult)
					break;

				// Byte 0 of the reply is skipped; a short final chunk breaks out of the loop once
				// len is reached, still returning true.
				if(bufIndex < len)
					inbuf[bufIndex++] = usbAccess.buf[1];
				else
					break;

				if(bufIndex < len)
					inbuf[bufIndex++] = usbAccess.buf[2];
				else
					break;

				if(bufIndex < len)
					inbuf[bufIndex++] = usbAccess.buf[3];
				else
					break;

				if(bufIndex < len)
					inbuf[bufIndex++] = usbAccess.buf[4];
				else
					break;

				if(bufIndex < len)
					inbuf[bufIndex++] = usbAccess.buf[5];
				else
					break;

				if(bufIndex < len)
					inbuf[bufIndex++] = usbAccess.buf[6];
				else
					break;

				if(bufIndex < len)
					inbuf[bufIndex++] = usbAccess.buf[7];
				else
					break;

				if(bufIndex < len)
					inbuf[bufIndex++] = usbAccess.buf[8];
				else
					break;

				// bufIndex already advanced during the copies, so only the address and counter
				// move here.
				iaddr += 8;
				loopCnt--;

				if (SetPercentValue != null)
					SetPercentValue((dLoop - loopCnt) / dLoop);
			}
  

			return bResult;
		}

		public bool EEpromRead(byte token, uint iaddr, uint len, byte[] inbuf)
		{
			return EEpromRead(token, iaddr, len, inbuf, null);
		}


		   /*
            SendEEpromData	- This command sends 8 bytes of data to the UI.  
		*/
        public bool SendEEpromData(byte[] buf, uint index)
        {

			// Make sure that data is valid
			if(!OpenDeviceIfNeeded())
				return false;

			// An index at or past the end of buf sends nothing and returns false, which ends
			// EEpromWrite's loop.
			if(buf.Length <= index)
				return false;

			const uint SIZE = 0x09;
			byte[] reportData = new byte[SIZE];
			reportData[0] = 0x00;
			// Fills bytes 1 to 8 with buf[index] onward and pads with zero past the end; for a
			// 10-byte buf at index 8 it sends buf[8], buf[9] and six zeros.
			for(int ii = 1; ii < SIZE; ii++)
			{
				if((index + ii - 1) >= buf.Length )
					reportData[ii] = 0x00;
				else
					reportData[ii] = buf[index + ii - 1];
			}
  
			bool bResult = SendReport(m_hDeviceHandle,reportData,SIZE);
			if(!bResult)
			{
				SetError(-1,LocalizationManager.GetString("SendingDataError","Error Sending Data."));
				return false;
			}
			else
			{
				SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
				return true;
			}

        }

		   /*
            EEpromReadBytes	- This command allows to read 8 bytes off from the EEprom after the ui sends it back a package.
								The next time you read, you have to use this new index.  
		*/
        private bool EEpromReadBytes(byte token, uint iaddr)
        {
    		if(!OpenDeviceIfNeeded())
    			return false;

    		const uint SIZE = 0x09;
    		byte[] reportData = new byte[SIZE];
    		reportData[ 0] = 0;
    		reportData[ 1] = 0x0A;
    		reportData[ 2] = token;

    		// The address always goes as the high then low byte of its low 16 bits, unlike the
    		// write start, which sends it only for TOKEN_TEST.
    		reportData[ 3] = (byte)((iaddr & 0x0000FF00) >> 8);
    		reportData[ 4] = (byte)(iaddr & 0x000000FF);

    		bool bResult = SendReport(m_hDeviceHandle,reportData,SIZE);
    		if(!bResult)
    		{
    			SetError(-1,LocalizationManager.GetString("SendingDataError","Error Sending Data."));
    			return false;
    		}
    		else
    		{
    			SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
    			return true;
    		}
        }

        #endregion

		#region UI Data Functions

		/// <summary>
		/// Sends command 0x06 and reads one 9-byte report into response; if the send fails it
		/// returns false with response still null and without calling SetError.
		/// </summary>
		internal bool ReadUSBStatus(out Byte[] response)
		{
			response = null;
			if (!OpenDeviceIfNeeded())
				return false;

			uint nReportSize = 0x09;
			Byte[] cmdBuf = new Byte[nReportSize];
			cmdBuf[0] = 0x00;
			cmdBuf[1] = 0x06;

			bool result = SendReport(m_hDeviceHandle, cmdBuf, nReportSize);
			if (!result)
				return result;

			response = new Byte[nReportSize];
			result = ReceiveReport(m_hDeviceHandle, response, nReportSize);

			if(!result)
			{
				SetError(-1,LocalizationManager.GetString("RecievingDataError","Error Receiving Data."));
				return false;
			}
			else
			{
				SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
				return true;
			}
				
		}

		private bool ReadModel(out byte[] response)
		{
			response = new byte[8];
            // Zero out the buffer
            for (int j = 0; j < response.Length; j++)
                response[j] = 0x00;

			// Reads the same 8-byte area under the same token that SendModelPackages writes.
			bool result = EEpromRead(TOKEN_MODEL,EE_MODEL_NUMBER_LOC,(uint)response.Length,response);
			if(!result)
			{
				SetError(-1,LocalizationManager.GetString("RecievingDataError","Error Receiving Data."));
				return false;
			}
			else
			{
				SetError(0,LocalizationManager.GetString("NoErrors","No Errors."));
				return true;
			}
		}
		#endregion

		#region Get Methods

		internal Status GetStatus()
		{
			byte[] usbStat;
			Status status = Status.ErrorReading;
			bool bResult = ReadUSBStatus(out usbStat);
			if(bResult)
			{
				if(usbStat != null)
				{
					// Byte 1 of the reply holds the device state; ErrorReading is returned only
					// when the report cannot be sent or received.
					switch(usbStat[1])
					{
						case (byte)DeviceStatus.Busy: 
							status = Status.Busy;
							break;
						case (byte)DeviceStatus.Ready:
							status = Status.Ready;
							break;
						default:
							status = Status.Ready;
							break;


					}
				}
			}
			else
				status = Status.ErrorReading;
			
			return status;
		}
		


		public string GetModel()
		{

			byte[] response;
			if(!ReadModel(out response)||response.Length == 0)
			{
				return DEFAULT_MODEL;
			}
			string modelName = string.Empty;
			// The bytes are decoded as ASCII and split on NUL, and pieces are joined until the
			// first empty one, which comes from a leading NUL or two NULs in a row; for example
			// 'A', 0, 'B', 0, 0 gives "AB", and a leading NUL gives an empty code and the default
			// model.
			modelName = System.Text.Encoding.ASCII.GetString(response);
			string modelCode = string.Empty;
			string[] modelNameTmp = modelName.Split('\0');
			int i = 0;
			modelCode = String.Empty; 
			while(i < modelNameTmp.Length && modelNameTmp[i]!= String.Empty)
			{
				modelCode = modelCode + modelNameTmp[i++];
			} 

			return GetModelName(modelCode);
		}

		private string GetModelName(string modelCode)
		{
			if(modelCode == string.Empty)
				return DEFAULT_MODEL;
			
			// Looked up beside the running executable; without the file every code maps to the
			// default model.
			string modelNamesFilePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Models.xml"; 
			if(!System.IO.File.Exists(modelNamesFilePath))
				return DEFAULT_MODEL;

			using System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(modelNamesFilePath);
			// With no resolver the reader does not fetch external resources such as DTDs
			// referenced by the file.
			reader.XmlResolver = null;
			string modelName = string.Empty;

			// Element names are compared in lower case; after a code element whose text equals
			// modelCode, the first name element that follows in document order supplies the
			// result, and both loops end once it is found.
			while(reader.Read() && modelName == string.Empty)
			{
				if(reader.Name.ToLower() == "code" && reader.ReadElementString() == modelCode)
				{
					while(reader.Read() && modelName == string.Empty)
					{
						if(reader.Name.ToLower() == "name")
							modelName = reader.ReadElementString();
					}
				}
			}

			return (modelName != string.Empty) ? modelName : DEFAULT_MODEL;
		}

		/// <summary>
		/// Returns the code of the "code" element paired with modelName, as ASCII bytes, or null if
		/// the name is empty, the file is missing or does not name that model.
		/// </summary>
		private byte[] GetModelCode(string modelName)
		{
			if(modelName == string.Empty)
				return null;

			string modelNamesFilePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Models.xml"; 
			if(!System.IO.File.Exists(modelNamesFilePath))
				return null;

			string modelCode = string.Empty;
			string modelNameTemp = string.Empty;
			using System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(modelNamesFilePath);
			reader.XmlResolver = null;
			
			// Each code element's text is kept, then the nodes read after it are checked against
			// modelName until a name element is passed; once a match is found the loop ends and
			// the last code read is returned as ASCII bytes.
			while(reader.Read() && modelNameTemp == string.Empty)
			{
				if(reader.Name.ToLower() == "code")
				{
					modelCode = reader.ReadElementString();
					bool gotName = false;
					while(reader.Read() && !gotName)
					{
						gotName = (reader.Name.ToLower() == "name");
						if(reader.ReadElementString() == modelName)
							modelNameTemp = modelName;
					}
				}
			}

			if(modelNameTemp == string.Empty)
				return null;

			return System.Text.Encoding.ASCII.GetBytes(modelCode);
		}

		#endregion

		#region Other Methods

		/// <summary>
		/// Only stores the pair for GetLastErrorCode and GetLastErrorDescription; the commands here
		/// use 0 for success and -1 for failure.
		/// </summary>
		public void SetError(int nError, string sError)
		{
			this.LastErrorCode			= nError;
			this.LastErrorDescription	= sError;
		}

		public int GetLastErrorCode()
		{
			return this.LastErrorCode;
		}

		public string GetLastErrorDescription()
		{
			return this.LastErrorDescription;
		}

		public bool GetFirmwareVersion(out string versionNumber)
		{
			// Stays at eight zeros when the device cannot be opened or no reply is read.
			versionNumber = "00000000";
			USBaccess usbAccess = new USBaccess(); 
			if (!OpenDeviceIfNeeded())
				return false;

			uint nReportSize = 9;
			Byte[] cmdBuf = new Byte[nReportSize];
			cmdBuf[0] = 0x00;
			cmdBuf[1] = 0x0B;

			bool result = SendReport(m_hDeviceHandle, cmdBuf, nReportSize);
			// A failed send returns false without calling SetError.
			if (!result)
				return false;

			// The reply comes from USBaccess's own status request, and its bytes 1 to 8 are taken
			// as eight ASCII characters.
			usbAccess.PollInput();
			result = usbAccess.status;
			if (result == true)
				versionNumber = System.Text.Encoding.ASCII.GetString(usbAccess.buf,1,8);
				
			return result;
		}

		/////////////////////////////////////////////////////////////////////////////
		///  GetSerialNumber
		///
		///   method that gets the serial number of the unit
		/////////////////////////////////////////////////////////////////////////////
		public bool GetSerialNumber(out string serialNumber)
		{
			serialNumber = "00000000";
			USBaccess usbAccess = new USBaccess(); 
			if (!OpenDeviceIfNeeded())
				return false;

			uint nReportSize = 9;
			byte[] cmdBuf = new Byte[nReportSize];
			cmdBuf[0] = 0x00;
			cmdBuf[1] = 0x0D;

			bool result = SendReport(m_hDeviceHandle, cmdBuf, nReportSize);
			if (!result)
				return false;

			usbAccess.PollInput();
			result = usbAccess.status;
			// Bytes 1 to 8 of the reply become eight space-separated two-digit hex values, so 0x0A
			// followed by 0x1B gives "0A 1B" at the start.
			if (result == true)
				serialNumber = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", usbAccess.buf[1], usbAccess.buf[2], usbAccess.buf[3],
					usbAccess.buf[4], usbAccess.buf[5], usbAccess.buf[6], usbAccess.buf[7], usbAccess.buf[8]);

			return result;
		}

		/////////////////////////////////////////////////////////////////////
		/// RebootRom
		///
		/// Reboots the USB Controller
		/////////////////////////////////////////////////////////////////////
		public bool RebootRom()
		{
			if (!OpenDeviceIfNeeded())
				return false;

			const uint SIZE = 0x09;
			byte[] reportData = new byte[SIZE];
			reportData[0] = 0x00;
			reportData[1] = 0x0C;
			bool bResult = SendReport(m_hDeviceHandle, reportData, SIZE);
			if (!bResult)
			{
				SetError(-1, LocalizationManager.GetString("SendingDataError", "Error Sending Data."));
				return false;
			}
			else
			{
				SetError(0, LocalizationManager.GetString("NoErrors", "No Errors."));
				return true;
			}

		}
		#endregion
	}
}
