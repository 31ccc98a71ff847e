using System.Collections.Generic;

namespace ResxReader20
{
	/// <summary>
	/// One form entry of a .resx: the form itself ("$this"), a control or a component.
	/// </summary>
	public class ResxEntity
	{
		private readonly List<ResxProperty> lstProperties = new List<ResxProperty>();

		public ResxEntity()
		{
			TypeName = string.Empty;
			AssemblyFullPath = string.Empty;
		}

		public string Key { get; set; }
		public string TypeName { get; set; }
		public string AssemblyFullPath { get; set; }

		/// <summary>
		/// The number of generations below the entity, counted through the "Parent" member, so a
		/// parent is always built before its children; 0 for an entity with no children.
		/// </summary>
		public int Level { get; set; }

		public List<ResxProperty> LstProperties
		{
			get { return lstProperties; }
		}

		/// <summary>
		/// The property window's line for this entity; an editor control builds the same text from
		/// its Name and BaseControl.AssemblyFullPath.
		/// </summary>
		public string GetKey()
		{
			return Key + " " + AssemblyFullPath;
		}

		public bool NotFormKey()
		{
			return Key != "$this";
		}
	}
}
