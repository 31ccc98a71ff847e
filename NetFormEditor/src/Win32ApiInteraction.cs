using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NetFormEditor
{
	/// <summary>
	/// The user32 calls that keep the embedded editor over its host window.
	/// </summary>
	public static class Win32ApiInteraction
	{
		private const int GWL_EXSTYLE = -20;
		private const int WS_EX_TOOLWINDOW = 0x80;

		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[DllImport("user32.dll")]
		private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

		[DllImport("user32.dll")]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// The window's bounds on the screen; empty for a window that does not exist.
		/// </summary>
		public static Rectangle GetWindowRectangle(int handle)
		{
			RECT rect;
			if (!GetWindowRect(new IntPtr(handle), out rect))
				return Rectangle.Empty;

			return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
		}

		/// <summary>
		/// Makes the window a tool window, which the task bar and ALT+TAB leave out.
		/// </summary>
		public static void HideFromAltTab(IntPtr handle)
		{
			SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);
		}
	}
}
