using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using ResxReader20;

namespace NetFormEditor
{
	/// <summary>
	/// The list of form keys above a property grid in which the translation is edited.
	/// </summary>
	public class PropertyWindow : Form
	{
		private readonly ListBox lstKeys = new ListBox();
		private readonly PropertyGrid grdProperties = new PropertyGrid();
		/// <summary>
		/// Every property changed so far, "key.Property" to its text, for TranslatedFileName.
		/// </summary>
		private readonly Dictionary<string, string> changedProperties = new Dictionary<string, string>();
		/// <summary>
		/// The controls that already show the host's translations, so an edit is not overwritten
		/// when the control is selected again.
		/// </summary>
		private readonly List<Control> translatedControls = new List<Control>();

		public ResourceReader20 resourceReader20;

		public PropertyWindow()
		{
			FormBorderStyle = FormBorderStyle.None;
			lstKeys.Dock = DockStyle.Top;
			lstKeys.Height = 160;
			lstKeys.SelectedIndexChanged += lstKeys_SelectedIndexChanged;
			grdProperties.Dock = DockStyle.Fill;
			grdProperties.PropertyValueChanged += grdProperties_PropertyValueChanged;
			Controls.Add(grdProperties);
			Controls.Add(lstKeys);
		}

		public TranslatedStringsReader PropReader { get; set; }

		public string TranslatedFileName { get; set; }

		/// <summary>
		/// Raised when a line is picked, with the control name that starts it.
		/// </summary>
		public event EventHandler<PropertyControlSelectedEventArgs> OnControlSelected;

		public event EventHandler OnPropertyChanged;

		public string SelectedItem
		{
			get { return (string) lstKeys.SelectedItem; }
			set { lstKeys.SelectedItem = value; }
		}

		/// <summary>
		/// The object in the grid; a control shows the host's translations from PropReader the
		/// first time it is given.
		/// </summary>
		public object SelectedObject
		{
			get { return grdProperties.SelectedObject; }
			set
			{
				Control control = value as Control;
				if (control != null && PropReader != null && !translatedControls.Contains(control))
				{
					translatedControls.Add(control);
					foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(control))
					{
						string text = PropReader.GetString(control.Name + "." + descriptor.Name);
						if (text != null && descriptor.PropertyType == typeof(string) && !descriptor.IsReadOnly)
							descriptor.SetValue(control, text);
					}
				}

				grdProperties.SelectedObject = value;
			}
		}

		/// <summary>
		/// Lists the key once, however often it is added.
		/// </summary>
		public void AddItem(string key)
		{
			if (!lstKeys.Items.Contains(key))
				lstKeys.Items.Add(key);
		}

		public void EditorControlSelected(object sender, SelectedEventArgs args)
		{
			SelectedObject = args.selectedControl;
		}

		private void lstKeys_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (OnControlSelected != null && lstKeys.SelectedItem != null)
				OnControlSelected(this, new PropertyControlSelectedEventArgs(((string) lstKeys.SelectedItem).Split(' ')[0]));
		}

		private void grdProperties_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
			// A change to a part, such as the Width of Size, is kept as the whole property.
			GridItem item = e.ChangedItem;
			while (item.Parent != null && item.Parent.GridItemType == GridItemType.Property)
				item = item.Parent;

			Control control = (Control) grdProperties.SelectedObject;
			PropertyDescriptor descriptor = item.PropertyDescriptor;
			ResxEntity entity = resourceReader20.LstEntities.Find(x => x.Key == control.Name);
			ResxProperty property = entity.LstProperties.Find(p => p.Name == descriptor.Name);
			if (property == null)
			{
				property = new ResxProperty();
				property.Name = descriptor.Name;
				entity.LstProperties.Add(property);
			}

			Type type = descriptor.PropertyType;
			property.PropertyType = type == typeof(string) ? "preserve" : type.FullName + ", " + type.Assembly.GetName().Name;
			property.PropertyValue = descriptor.Converter.ConvertToInvariantString(descriptor.GetValue(control));
			changedProperties[entity.Key + "." + descriptor.Name] = property.PropertyValue;

			if (!string.IsNullOrEmpty(TranslatedFileName))
			{
				using (ResXResourceWriter writer = new ResXResourceWriter(TranslatedFileName))
				{
					foreach (KeyValuePair<string, string> changedProperty in changedProperties)
						writer.AddResource(changedProperty.Key, changedProperty.Value);
				}
			}

			if (OnPropertyChanged != null)
				OnPropertyChanged(this, EventArgs.Empty);
		}
	}
}
