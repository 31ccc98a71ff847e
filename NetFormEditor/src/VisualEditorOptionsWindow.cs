/*
 * A small fixed-size modal dialog that lets the user pick the substitute control type from the
 * keys of ResxControlFactory.WhiteList. The drop-down opens with the current
 * ResxControlFactory.SubstituteType selected. Pressing OK writes the chosen key back to that
 * static property, and Cancel leaves it alone. The label, the title and the Cancel caption come
 * from the NetFormEditor.Properties.Resources resource set.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace NetFormEditor
{
	/// <summary>
	/// Edits the substitute control type of ResxControlFactory.
	/// </summary>
	public class VisualEditorOptionsWindow : Form
	{
		private readonly ComboBox cmbSubstituteType = new ComboBox();

		public VisualEditorOptionsWindow()
		{
			ResourceManager res = new ResourceManager("NetFormEditor.Properties.Resources", GetType().Assembly);

			Label lblSubstituteType = new Label();
			lblSubstituteType.AutoSize = true;
			lblSubstituteType.Location = new Point(12, 15);
			lblSubstituteType.Text = res.GetString("SubstituteType");

			// DropDownList allows no typed text, so the choice is always one of the white-list
			// keys added below.
			cmbSubstituteType.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbSubstituteType.Location = new Point(12, 35);
			cmbSubstituteType.Width = 260;
			foreach (string type in ResxControlFactory.WhiteList.Keys)
				cmbSubstituteType.Items.Add(type);
			// The current setting is preselected, so pressing OK without a change writes the same
			// value back.
			cmbSubstituteType.SelectedItem = ResxControlFactory.SubstituteType;

			Button btnOk = new Button();
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new Point(116, 70);
			btnOk.Text = "OK";
			btnOk.Click += btnOk_Click;

			Button btnCancel = new Button();
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(197, 70);
			btnCancel.Text = res.GetString("Cancel");

			Text = res.GetString("OptionsTitle");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(284, 105);
			// Enter presses OK and so runs btnOk_Click, and Escape maps to Cancel.
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { lblSubstituteType, cmbSubstituteType, btnOk, btnCancel });
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Only the OK click reaches this assignment, so Cancel or closing the window keeps the
			// previous substitute.
			ResxControlFactory.SubstituteType = (string) cmbSubstituteType.SelectedItem;
		}
	}
}
