using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// A label of the edited form.
	/// </summary>
	public class ResxLabel : Label, IResxControl
	{
		private readonly BaseControl baseControl;

		public ResxLabel()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}
	}
}
