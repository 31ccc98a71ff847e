using System.Collections.Generic;
using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// The controls built so far by key, so that each new control goes into the one its entity's
	/// "Parent" names.
	/// </summary>
	public class ResxLayouts
	{
		private readonly Dictionary<string, Control> controls = new Dictionary<string, Control>();

		/// <summary>
		/// Adds the control to its parent, or to the container for "$this", no parent or a parent
		/// not built.
		/// </summary>
		public void Add(string key, string parentKey, Control control, Control container)
		{
			Control parent;
			if (parentKey == null || !controls.TryGetValue(parentKey, out parent))
				parent = container;

			parent.Controls.Add(control);
			controls[key] = control;
		}
	}
}
