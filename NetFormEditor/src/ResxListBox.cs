using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A list box of the edited form.
	/// </summary>
	public class ResxListBox : ListBox, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxListBox()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
