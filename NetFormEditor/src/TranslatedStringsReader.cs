using System.Collections;
using System.Collections.Generic;
using System.Resources;

namespace NetFormEditor
{
	/// <summary>
	/// The host's translated strings: a .resx of "control.Property" names and texts.
	/// </summary>
	public class TranslatedStringsReader
	{
		private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

		/// <summary>
		/// Throws for a missing file or one that is no .resx.
		/// </summary>
		public void LoadStrings(string fileName)
		{
			using (ResXResourceReader reader = new ResXResourceReader(fileName))
			{
				foreach (DictionaryEntry entry in reader)
					strings[(string) entry.Key] = entry.Value as string;
			}
		}

		/// <summary>
		/// Returns the translated text, or null where there is none.
		/// </summary>
		public string GetString(string name)
		{
			string text;
			return strings.TryGetValue(name, out text) ? text : null;
		}
	}
}
