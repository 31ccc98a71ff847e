namespace NetFormEditor
{
	/// <summary>
	/// A control built from a .resx entry.
	/// </summary>
	public interface IResxControl
	{
		BaseControl BaseControl { get; }
	}
}
