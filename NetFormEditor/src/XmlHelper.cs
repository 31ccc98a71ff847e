using System.Xml;

namespace NetFormEditor
{
	/// <summary>
	/// Helpers for writing .resx nodes.
	/// </summary>
	public static class XmlHelper
	{
		/// <summary>
		/// Adds the attribute to the node; a prefixed name such as "xml:space" keeps its namespace.
		/// </summary>
		public static void CreateAttribute(XmlNode node, string name, string value)
		{
			XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
			attribute.Value = value;
			node.Attributes.Append(attribute);
		}
	}
}
