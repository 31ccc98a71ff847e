using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A panel of the edited form.
	/// </summary>
	public class ResxPanel : Panel, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxPanel()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
