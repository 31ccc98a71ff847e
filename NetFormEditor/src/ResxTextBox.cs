using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A text box of the edited form.
	/// </summary>
	public class ResxTextBox : TextBox, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxTextBox()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
