/*
 * Writes each log message to the given IDE output pane and appends it to a log file under the HOME
 * directory, creating the folder and the file first if they are missing.
 */
using System;
using System.IO;
using EnvDTE;

namespace ELLELIAAddin
{
	/// <summary>
	/// Summary description for LoggingManager.
	/// </summary>
	public class LoggingManager
	{
		public LoggingManager()
		{
		}

		/// <summary>
		/// Each call appends one line in the form "timestamp:message" and closes the file, so
		/// nothing stays open between calls.
		/// </summary>
		public static void log(string message, OutputWindowPane pane)
		{
			DirectoryInfo dir = new DirectoryInfo(Environment.GetEnvironmentVariable("HOME") + @"\.dcladdin");
			if (!dir.Exists)
				dir.Create();
			FileInfo file = new FileInfo(Environment.GetEnvironmentVariable("HOME") + @"\.dcladdin\dcladdin.log");
			if (!file.Exists)
				file.Create().Close();
			pane.OutputString(message+"\n");
			StreamWriter writer = new StreamWriter(file.FullName,true);
			writer.Write(DateTime.Now.ToString()+":"+message+"\n");
			writer.Flush();
			writer.Close();
		}
	}
}
