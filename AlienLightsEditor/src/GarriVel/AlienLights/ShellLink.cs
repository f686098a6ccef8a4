using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Reads a shortcut file (.lnk, the Shell Link binary format): the file it points to, the
	/// arguments it passes and its icon. A file that cannot be read gives an empty target.
	/// </summary>
	public class ShellLink : IDisposable
	{
		#region Link flags
		private const int HAS_LINK_TARGET_ID_LIST = 0x01;
		private const int HAS_LINK_INFO = 0x02;
		private const int HAS_NAME = 0x04;
		private const int HAS_RELATIVE_PATH = 0x08;
		private const int HAS_WORKING_DIR = 0x10;
		private const int HAS_ARGUMENTS = 0x20;
		private const int HAS_ICON_LOCATION = 0x40;
		private const int IS_UNICODE = 0x80;
		private const int HEADER_SIZE = 0x4C;
		#endregion

		private string _Target = string.Empty;
		private string _Arguments = string.Empty;
		private string _IconLocation = string.Empty;
		private Icon _SmallIcon = null;

		public ShellLink(string linkFile)
		{
			try
			{
				Read(File.ReadAllBytes(linkFile), Path.GetDirectoryName(linkFile));
			}
			catch
			{
				_Target = string.Empty;
			}
		}

		/// <summary>
		/// Full name of the file the shortcut points to; empty when unknown.
		/// </summary>
		public string Target
		{
			get { return _Target; }
		}

		/// <summary>
		/// The command line arguments of the shortcut; empty when it has none.
		/// </summary>
		public string Arguments
		{
			get { return _Arguments; }
		}

		/// <summary>
		/// The 16 x 16 icon of the shortcut (its own icon file, else the target's), or null.
		/// </summary>
		public Icon SmallIcon
		{
			get
			{
				if (_SmallIcon == null)
				{
					string iconFile = _IconLocation != string.Empty ? _IconLocation : _Target;
					try
					{
						if (File.Exists(iconFile))
							_SmallIcon = new Icon(Icon.ExtractAssociatedIcon(iconFile), 16, 16);
					}
					catch
					{
						_SmallIcon = null;
					}
				}
				return _SmallIcon;
			}
		}

		public void Dispose()
		{
			if (_SmallIcon != null)
				_SmallIcon.Dispose();
			_SmallIcon = null;
		}

		private void Read(byte[] data, string linkFolder)
		{
			if (data.Length < HEADER_SIZE || BitConverter.ToInt32(data, 0) != HEADER_SIZE)
				return;
			int flags = BitConverter.ToInt32(data, 0x14);
			int offset = HEADER_SIZE;

			if ((flags & HAS_LINK_TARGET_ID_LIST) != 0)
				offset += 2 + BitConverter.ToUInt16(data, offset);

			if ((flags & HAS_LINK_INFO) != 0)
			{
				int infoSize = BitConverter.ToInt32(data, offset);
				int infoFlags = BitConverter.ToInt32(data, offset + 8);
				// A local base path (flag 1) followed by the common path suffix make the target.
				if ((infoFlags & 1) != 0)
					_Target = ReadAnsi(data, offset + BitConverter.ToInt32(data, offset + 16))
						+ ReadAnsi(data, offset + BitConverter.ToInt32(data, offset + 24));
				offset += infoSize;
			}

			bool unicode = (flags & IS_UNICODE) != 0;
			string relativePath = string.Empty;
			if ((flags & HAS_NAME) != 0)
				ReadCounted(data, ref offset, unicode);
			if ((flags & HAS_RELATIVE_PATH) != 0)
				relativePath = ReadCounted(data, ref offset, unicode);
			if ((flags & HAS_WORKING_DIR) != 0)
				ReadCounted(data, ref offset, unicode);
			if ((flags & HAS_ARGUMENTS) != 0)
				_Arguments = ReadCounted(data, ref offset, unicode);
			if ((flags & HAS_ICON_LOCATION) != 0)
				_IconLocation = Environment.ExpandEnvironmentVariables(ReadCounted(data, ref offset, unicode));

			if (_Target == string.Empty && relativePath != string.Empty)
				_Target = Path.GetFullPath(Path.Combine(linkFolder, relativePath));
		}

		private static string ReadAnsi(byte[] data, int offset)
		{
			int end = Array.IndexOf(data, (byte)0, offset);
			return Encoding.Default.GetString(data, offset, end - offset);
		}

		/// <summary>
		/// Reads a string stored as its character count followed by its characters.
		/// </summary>
		private static string ReadCounted(byte[] data, ref int offset, bool unicode)
		{
			int count = BitConverter.ToUInt16(data, offset);
			offset += 2;
			int length = unicode ? count * 2 : count;
			string text = (unicode ? Encoding.Unicode : Encoding.Default).GetString(data, offset, length);
			offset += length;
			return text;
		}
	}
}
