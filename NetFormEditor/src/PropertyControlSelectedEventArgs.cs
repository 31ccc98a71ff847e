/*
 * Carries the control name that PropertyWindow takes from a picked key line.
 */
using System;

namespace NetFormEditor
{
	public class PropertyControlSelectedEventArgs : EventArgs
	{
		public PropertyControlSelectedEventArgs(string controlName)
		{
			ControlName = controlName;
		}

		public string ControlName { get; private set; }
	}
}
