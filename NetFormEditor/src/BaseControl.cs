using System;
using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// What the editor keeps for a control built from a .resx entry: the entry's assembly, and the
	/// user's click on the control.
	/// </summary>
	public class BaseControl
	{
		public BaseControl(Control control)
		{
			control.MouseDown += delegate { Selected(control, new SelectedEventArgs(control)); };
		}

		public string AssemblyFullPath { get; set; }

		public event EventHandler<SelectedEventArgs> OnSelected;

		/// <summary>
		/// Raises OnSelected; a container also forwards its controls' selections here.
		/// </summary>
		public void Selected(object sender, SelectedEventArgs args)
		{
			if (OnSelected != null)
				OnSelected(sender, args);
		}
	}
}
