using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A button of the edited form.
	/// </summary>
	public class ResxButton : Button, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxButton()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
