using System;

namespace NetFormEditor
{
	/// <summary>
	/// Parses the "name:value" options the host passes, matched case-insensitively; other
	/// arguments are left out.
	/// </summary>
	public class CommandLine
	{
		/// <summary>
		/// The array index is the index into values.
		/// </summary>
		private readonly string[] allcommands = { "handle:", "form:", "native:", "translated:", "properties:", "lang:", "data:" };
		private readonly string[] values = new string[7];

		public CommandLine(string[] args)
		{
			foreach (string opt in args)
			{
				// The key includes the colon, as the values may hold colons themselves.
				int idx = opt.IndexOf(':');
				if (idx < 0)
					continue;

				int option = Array.FindIndex(allcommands, command => string.Compare(command, opt.Substring(0, idx + 1), true) == 0);
				if (option >= 0)
					values[option] = opt.Substring(idx + 1);
			}
		}

		/// <summary>
		/// The host window and both .resx files must be given for the embedded mode.
		/// </summary>
		public bool HasRequiredParams()
		{
			return !string.IsNullOrEmpty(values[0]) && !string.IsNullOrEmpty(values[2]) && !string.IsNullOrEmpty(values[3]);
		}

		public int HandleParam()
		{
			return int.Parse(values[0]);
		}

		public int FormHandleParam()
		{
			return string.IsNullOrEmpty(values[1]) ? 0 : int.Parse(values[1]);
		}

		public string NativeResourceFileNameParam()
		{
			return values[2];
		}

		public string TranslatedResourceFileNameParam()
		{
			return values[3];
		}

		public string TranslatedPropertiesFileNameParam()
		{
			return values[4] ?? string.Empty;
		}

		public string TargetLanguageParam()
		{
			return values[5] ?? string.Empty;
		}

		public string TranslatedDataFileNameParam()
		{
			return values[6] ?? string.Empty;
		}
	}
}
