using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A check box of the edited form.
	/// </summary>
	public class ResxCheckBox : CheckBox, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxCheckBox()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
