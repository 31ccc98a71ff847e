using System;
using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A window of another program, here the host's, as an owner for ShowDialog.
	/// </summary>
	public class WindowWrapper : IWin32Window
	{
		private readonly IntPtr handle;

		public WindowWrapper(IntPtr handle)
		{
			this.handle = handle;
		}

		public IntPtr Handle
		{
			get { return handle; }
		}
	}
}
