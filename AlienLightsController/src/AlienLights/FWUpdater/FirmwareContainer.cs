using System;
using System.IO;

namespace AlienLights.FWUpdater
{
    /// <summary>
    /// One piece of the firmware image, written to the controller with one EEPROM write.
    /// </summary>
    public class FWPackage
    {
        public byte[] Content;

        public FWPackage(byte[] content)
        {
            Content = content;
        }
    }

    /// <summary>
    /// The firmware image file (TUSB3410.BIN), handed out in order as packages. A package is a
    /// whole number of the controller's 8-byte EEPROM blocks, so that the packages are stored back
    /// to back; only the last one may be shorter.
    /// </summary>
    public class FirmwareContainer
    {
        private const int PACKAGE_SIZE = 64;

        private byte[] m_Image;
        private int m_Position = 0;

        /// <summary>
        /// Reads the whole image; throws when the file can't be read.
        /// </summary>
        public FirmwareContainer(string path)
        {
            m_Image = File.ReadAllBytes(path);
        }

        /// <summary>
        /// The next package of the image, or null when the whole image has been handed out.
        /// </summary>
        public FWPackage GetNextPackage()
        {
            if (m_Position >= m_Image.Length)
                return null;

            int length = Math.Min(PACKAGE_SIZE, m_Image.Length - m_Position);
            byte[] content = new byte[length];
            Array.Copy(m_Image, m_Position, content, 0, length);
            m_Position += length;
            return new FWPackage(content);
        }
    }
}
