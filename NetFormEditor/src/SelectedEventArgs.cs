using System;
using System.Windows.Forms;

namespace NetFormEditor
{
	public class SelectedEventArgs : EventArgs
	{
		/// <summary>
		/// The control the user selected.
		/// </summary>
		public readonly Control selectedControl;

		public SelectedEventArgs(Control selectedControl)
		{
			this.selectedControl = selectedControl;
		}
	}
}
