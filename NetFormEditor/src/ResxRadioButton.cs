using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A radio button of the edited form.
	/// </summary>
	public class ResxRadioButton : RadioButton, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxRadioButton()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
