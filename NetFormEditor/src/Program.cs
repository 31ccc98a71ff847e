using System;
using System.Windows.Forms;

namespace NetFormEditor
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			MainForm mainForm = new MainForm(args);
			// In embedded mode the constructor has already shown the form modally, and it is
			// hidden again once that ends; a standalone form is shown and runs here.
			if (mainForm.Visible)
				Application.Run(mainForm);
		}
	}
}
