/*
 * Exposes entry points of a native library as static extern methods: initialisation with a window
 * handle, starting and stopping hooking, enabling and disabling it, and two calls that write a
 * module name into a caller-supplied buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GarriVel.AlienLights
{
	public class AlienLightsHK
	{
		[DllImport("CyberelAlienFXHK.dll")]
		public static extern int InitializeLibrary(IntPtr hWnd);

		[DllImport("CyberelAlienFXHK.dll")]
		public static extern int StartHooking();

		[DllImport("CyberelAlienFXHK.dll")]
		public static extern void StopHooking();

		[DllImport("CyberelAlienFXHK.dll")]
		public static extern bool DisableHook();

		[DllImport("CyberelAlienFXHK.dll")]
		public static extern bool EnableHook();

		/// <summary>
		/// LPStr marshals this buffer as ANSI whatever CharSet says; the caller sets its capacity
		/// beforehand.
		/// </summary>
		[DllImport("CyberelAlienFXHK.dll", CharSet=CharSet.Auto)]
		public static extern void GetFocusOffModuleName([MarshalAs(UnmanagedType.LPStr)]StringBuilder lpszModuleName);

		[DllImport("CyberelAlienFXHK.dll", CharSet=CharSet.Auto)]
		public static extern void GetFocusOnModuleName([MarshalAs(UnmanagedType.LPStr)]StringBuilder lpszModuleName);
	}
}
