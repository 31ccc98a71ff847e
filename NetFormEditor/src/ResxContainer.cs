using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ResxReader20;

namespace NetFormEditor
{
	/// <summary>
	/// MDI child that shows one form built from a .resx: the translation view, or the source view
	/// in ViewerMode.
	/// </summary>
	public class ResxContainer : Form, IResxControl
	{
		private readonly BaseControl baseControl;
		private bool viewerMode;

		public ResxContainer()
		{
			baseControl = new BaseControl(this);
		}

		public BaseControl BaseControl
		{
			get { return baseControl; }
		}

		public int OwnerHandle { get; set; }

		/// <summary>
		/// The source view: its controls take no input and it raises no selection.
		/// </summary>
		public bool ViewerMode
		{
			get { return viewerMode; }
			set
			{
				viewerMode = value;
				Enabled = !value;
			}
		}

		/// <summary>
		/// Raised by SelectControlByName.
		/// </summary>
		public event EventHandler<SelectedEventArgs> OnControlSelected;

		/// <summary>
		/// Builds the entity's control into its parent; returns null where the factory builds none.
		/// </summary>
		public Component CreateControl(ResxEntity entity, ResxControlFactory controlFactory, ResxLayouts resxLayouts)
		{
			Control control = controlFactory.CreateControl(entity);
			if (control == null)
				return null;

			SetProperties(control, entity);
			BaseControl controlBase = ((IResxControl) control).BaseControl;
			controlBase.AssemblyFullPath = entity.AssemblyFullPath;
			ResxProperty parent = entity.LstProperties.Find(p => p.Name == "Parent");
			resxLayouts.Add(entity.Key, parent == null ? null : parent.PropertyValue, control, this);
			if (!viewerMode)
				controlBase.OnSelected += baseControl.Selected;

			return control;
		}

		public void SetFormProperties(ResxEntity entity, ResxControlFactory controlFactory, ref string defaultKey, ref string formSize)
		{
			SetProperties(this, entity);
			baseControl.AssemblyFullPath = entity.AssemblyFullPath;
			defaultKey = entity.GetKey();
			ResxProperty clientSize = entity.LstProperties.Find(p => p.Name == "ClientSize");
			if (clientSize != null)
				formSize = clientSize.PropertyValue;
		}

		/// <summary>
		/// Sets the client size from "width, height"; an empty text leaves it.
		/// </summary>
		public void SetSize(string formSize)
		{
			if (!string.IsNullOrEmpty(formSize))
				ClientSize = (Size) new SizeConverter().ConvertFromInvariantString(formSize);
		}

		public void SetInitialPosition()
		{
			Location = Point.Empty;
		}

		public void SelectControlByName(string name)
		{
			Control[] found = Controls.Find(name, true);
			Control control = name == Name ? this : found.Length > 0 ? found[0] : null;
			if (control == null)
				return;

			control.Focus();
			if (OnControlSelected != null)
				OnControlSelected(this, new SelectedEventArgs(control));
		}

		/// <summary>
		/// Copies the window from the screen, as it looks now within the MDI area.
		/// </summary>
		public Bitmap CaptureScreen()
		{
			Bitmap bitmap = new Bitmap(Width, Height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				graphics.CopyFromScreen(Parent.PointToScreen(Location), Point.Empty, Size);

			return bitmap;
		}

		/// <summary>
		/// Sets each entity property that the control has from its invariant text, skipping a value
		/// that does not convert, then names the control after the entity.
		/// </summary>
		private static void SetProperties(Control control, ResxEntity entity)
		{
			PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(control);

			foreach (ResxProperty property in entity.LstProperties)
			{
				PropertyDescriptor descriptor = descriptors.Find(property.Name, false);
				if (descriptor == null || descriptor.IsReadOnly || !descriptor.Converter.CanConvertFrom(typeof(string)))
					continue;

				try
				{
					descriptor.SetValue(control, descriptor.Converter.ConvertFromInvariantString(property.PropertyValue));
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
				}
			}

			control.Name = entity.Key;
		}
	}
}
