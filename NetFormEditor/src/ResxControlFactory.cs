using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ResxReader20;

namespace NetFormEditor
{
	/// <summary>
	/// Builds the editor control for an entity's type and reports how the type was mapped.
	/// </summary>
	public class ResxControlFactory
	{
		/// <summary>
		/// The whitelist: each form control type with the class that shows it.
		/// </summary>
		public static readonly Dictionary<string, Type> WhiteList = new Dictionary<string, Type>
			{
				{ typeof(Button).FullName, typeof(ResxButton) },
				{ typeof(Label).FullName, typeof(ResxLabel) },
				{ typeof(TextBox).FullName, typeof(ResxTextBox) },
				{ typeof(CheckBox).FullName, typeof(ResxCheckBox) },
				{ typeof(RadioButton).FullName, typeof(ResxRadioButton) },
				{ typeof(GroupBox).FullName, typeof(ResxGroupBox) },
				{ typeof(Panel).FullName, typeof(ResxPanel) },
				{ typeof(ComboBox).FullName, typeof(ResxComboBox) },
				{ typeof(ListBox).FullName, typeof(ResxListBox) }
			};

		/// <summary>
		/// The whitelisted type that shows any other control; set in VisualEditorOptionsWindow and
		/// kept while the program runs.
		/// </summary>
		public static string SubstituteType = typeof(Panel).FullName;

		public event EventHandler<MappingEventArgs> OnMapped;

		/// <summary>
		/// Returns the new control, or null for an entity with no type or a type that is no control.
		/// </summary>
		public Control CreateControl(ResxEntity entity)
		{
			if (entity.TypeName.Length == 0)
				return null;

			Type controlType;
			if (WhiteList.TryGetValue(entity.TypeName, out controlType))
				Mapped(MappingType.MappedOk, entity.TypeName, entity.TypeName);
			else
			{
				// A type that does not resolve is taken for a custom or third-party control.
				Type type = Type.GetType(entity.TypeName + ", " + entity.AssemblyFullPath, false);
				if (type != null && !typeof(Control).IsAssignableFrom(type))
				{
					Mapped(MappingType.Unmapped, entity.TypeName, null);
					return null;
				}

				controlType = WhiteList[SubstituteType];
				Mapped(MappingType.ReMapped, entity.TypeName, SubstituteType);
			}

			return (Control) Activator.CreateInstance(controlType);
		}

		private void Mapped(MappingType mappingType, string sourceControlType, string destControlType)
		{
			if (OnMapped != null)
				OnMapped(this, new MappingEventArgs(mappingType, sourceControlType, destControlType));
		}
	}
}
