using System;
using System.Diagnostics;

namespace NetFormEditor
{
	/// <summary>
	/// Hands the log to the user's mail program.
	/// </summary>
	public class LogSender
	{
		/// <summary>
		/// Opens a new message whose body is the log; the user picks the recipient.
		/// </summary>
		public void Send(string text)
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			processStartInfo.FileName = "mailto:?subject=" + Uri.EscapeDataString("NetFormEditor log") + "&body=" + Uri.EscapeDataString(text);
			processStartInfo.UseShellExecute = true;
			Process.Start(processStartInfo);
		}
	}
}
