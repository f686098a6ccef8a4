/*
 * Represents one USB LED controller, identified by vendor and product id, and manages its device
 * handle. OpenDeviceIfNeeded finds the device path and opens a handle only when needed, reusing
 * both on later calls, and Dispose closes the handle. GetLightZoneThemeBytes builds a 5-byte color
 * command from a theme command row and does not use the handle.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;//for Debug
using System.Threading; //for the threaded function in page header
using System.Drawing;

namespace GarriVel.AlienLights
{
    public class MasterLEDUnit : RemoteServer.USBDevice
    {
        /// <summary>
        /// An empty string means the device has not been found yet; once set, the path is reused
        /// without another search.
        /// </summary>
        public string USBDevicePath = "";
        public int VendorId = 0;
        public int ProductId = 0;
        /// <summary>
        /// IntPtr.Zero marks that no handle is open; a -1 from OpenDevice is turned into Zero.
        /// </summary>
        IntPtr m_hDeviceHandle = IntPtr.Zero;

        public MasterLEDUnit()
        {
        }

        public byte[] GetLightZoneThemeBytes(GarriVel.AlienLights.Data.ThemeDataset.CommandRow commandrow)
        {
            byte[] LightZoneCommand = new byte[5] { 0x00, // always 0
            0x00, // Color R
            0x00, // Color G
            0x00, // Color B
            0x00 }; // always 0

            // Alpha is dropped, so 0xFF102030 gives the bytes 00 10 20 30 00.
            Color color = Color.FromArgb(commandrow.Color);

            LightZoneCommand[1] = color.R;
            LightZoneCommand[2] = color.G;
            LightZoneCommand[3] = color.B;
            return LightZoneCommand;
        }

        public MasterLEDUnit(int nVendorId, int nProductId)
        {
            VendorId = nVendorId;
            ProductId = nProductId;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (m_hDeviceHandle != IntPtr.Zero)
            {
                RemoteServer.USBDevice.CloseDevice(m_hDeviceHandle);
                m_hDeviceHandle = IntPtr.Zero;
            }
        }

        public bool OpenDeviceIfNeeded()
        {
            // Without a vendor id there is nothing to search for, so the call fails before any
            // device lookup.
            if (USBDevicePath == "")
            {
                if (VendorId == 0)
                    return false;

                bool bFound = RemoteServer.USBDevice.FindDevice(VendorId, ProductId, out USBDevicePath);
                if (!bFound)
                    return false;
            }
            // Opens again whenever there is no valid handle, so a failed earlier open does not
            // stay stuck.
            if (m_hDeviceHandle == IntPtr.Zero || m_hDeviceHandle.ToInt32() == -1)
            {
                m_hDeviceHandle = RemoteServer.USBDevice.OpenDevice(USBDevicePath);
                if (m_hDeviceHandle.ToInt32() == -1)
                    m_hDeviceHandle = IntPtr.Zero;
            }
            return (m_hDeviceHandle != IntPtr.Zero);
        }

        public void ReadRegistry(int nBufferAddress, byte nRegistryNumber)
        {
        }

        public void WriteRegistry(int BufferAddress, byte nRegistryNumber, int nValue)
        {
            //not implemented
        }
    }
}
