using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A group box of the edited form.
	/// </summary>
	public class ResxGroupBox : GroupBox, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxGroupBox()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
