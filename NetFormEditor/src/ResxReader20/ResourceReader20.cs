using System;
using System.Collections.Generic;
using System.Xml;

namespace ResxReader20
{
	/// <summary>
	/// Reads the form entries of a .resx: each "key.Member" data element becomes a member of the
	/// entity "key".
	/// </summary>
	public class ResourceReader20
	{
		private readonly List<ResxEntity> lstEntities = new List<ResxEntity>();

		public List<ResxEntity> LstEntities
		{
			get { return lstEntities; }
		}

		public void HandleResxEntities(string fileName)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(fileName);

			foreach (XmlElement dataNode in xmlDocument.GetElementsByTagName("data"))
			{
				// ">>key.Member" holds designer data such as the type and the parent.
				string name = dataNode.GetAttribute("name");
				if (name.StartsWith(">>"))
					name = name.Substring(2);

				// A name with no '.' is no form entry.
				int dot = name.LastIndexOf('.');
				if (dot < 0)
					continue;

				string key = name.Substring(0, dot);
				string member = name.Substring(dot + 1);
				ResxEntity entity = lstEntities.Find(e => e.Key == key);
				if (entity == null)
				{
					entity = new ResxEntity();
					entity.Key = key;
					lstEntities.Add(entity);
				}

				XmlNode valueNode = dataNode.SelectSingleNode("value");
				string value = valueNode == null ? string.Empty : valueNode.InnerText;

				// "Type" is written by Visual Studio, "type" by MainForm.SaveResource; both hold
				// "TypeName, AssemblyFullPath".
				if (member == "Type" || member == "type")
				{
					int comma = value.IndexOf(", ");
					entity.TypeName = comma < 0 ? value : value.Substring(0, comma);
					entity.AssemblyFullPath = comma < 0 ? string.Empty : value.Substring(comma + 2);
				}
				else
				{
					ResxProperty property = new ResxProperty();
					property.Name = member;
					property.PropertyType = dataNode.HasAttribute("type") ? dataNode.GetAttribute("type") : "preserve";
					property.PropertyValue = value;
					entity.LstProperties.Add(property);
				}
			}

			SetLevels();
		}

		public int GetMaxLevel()
		{
			int maxLevel = 0;
			foreach (ResxEntity entity in lstEntities)
				maxLevel = Math.Max(maxLevel, entity.Level);

			return maxLevel;
		}

		private void SetLevels()
		{
			// Each entity lifts every ancestor to at least its distance from it; the walk is
			// bounded by the entity count, so a parent loop cannot hang it.
			foreach (ResxEntity entity in lstEntities)
			{
				ResxEntity parent = entity;
				for (int distance = 1; distance <= lstEntities.Count; distance++)
				{
					ResxProperty parentProperty = parent.LstProperties.Find(p => p.Name == "Parent");
					parent = parentProperty == null ? null : lstEntities.Find(e => e.Key == parentProperty.PropertyValue);
					if (parent == null)
						break;

					parent.Level = Math.Max(parent.Level, distance);
				}
			}
		}
	}
}
