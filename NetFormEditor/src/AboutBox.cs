/*
 * Builds in code a fixed-size dialog that shows the product name and assembly version, taken by
 * reflection from this program's assembly. Its OK button closes it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// Shows the product name and version of this program.
	/// </summary>
	public class AboutBox : Form
	{
		public AboutBox()
		{
			Assembly assembly = GetType().Assembly;
			// The assembly must carry an AssemblyProductAttribute, because product is used below
			// without a null check.
			AssemblyProductAttribute product = (AssemblyProductAttribute) Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));

			Label lblProduct = new Label();
			lblProduct.AutoSize = true;
			lblProduct.Location = new Point(12, 12);
			lblProduct.Text = product.Product + " " + assembly.GetName().Version;

			Button btnOk = new Button();
			btnOk.Location = new Point(12, 40);
			btnOk.Text = "OK";
			btnOk.Click += delegate { Close(); };

			Text = product.Product;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(240, 75);
			// Enter presses OK, whose Click handler closes the dialog.
			AcceptButton = btnOk;
			Controls.Add(lblProduct);
			Controls.Add(btnOk);
		}
	}
}
