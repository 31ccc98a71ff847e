namespace NetFormEditor
{
	public enum MappingType
	{
		/// <summary>
		/// Built as its own type, which is on the whitelist.
		/// </summary>
		MappedOk,
		/// <summary>
		/// Not built: a component that is no control, such as a ToolTip.
		/// </summary>
		Unmapped,
		/// <summary>
		/// Built as the substitute type.
		/// </summary>
		ReMapped
	}
}
