using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A combo box of the edited form.
	/// </summary>
	public class ResxComboBox : ComboBox, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxComboBox()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
