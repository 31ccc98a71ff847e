namespace ResxReader20
{
	/// <summary>
	/// One member of a form entry, such as "Text" of "button1.Text".
	/// </summary>
	public class ResxProperty
	{
		public string Name { get; set; }

		/// <summary>
		/// The data element's type attribute, or "preserve" for one without, which is written back
		/// as xml:space="preserve".
		/// </summary>
		public string PropertyType { get; set; }

		public string PropertyValue { get; set; }
	}
}
