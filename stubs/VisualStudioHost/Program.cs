// Stand-in for the start of Visual Studio .NET: creates the host, loads the add-in registered as
// "ELLELIAAddin.Connect" from the assemblies beside it, opens the files named on the command line
// as documents and runs the window.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;

namespace VisualStudioHost
{
	public class Program
	{
		const string AddInProgID = "ELLELIAAddin.Connect";

		[STAThread]
		public static void Main(string[] args)
		{
			foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
				Assembly.LoadFrom(dll);
			DTE dte = new DTE();
			IDTExtensibility2 addIn = (IDTExtensibility2)Activator.CreateInstance(Windows.FindType(AddInProgID));
			Array custom = new object[0];
			addIn.OnConnection(dte, ext_ConnectMode.ext_cm_Startup, new AddIn(AddInProgID, addIn), ref custom);
			addIn.OnStartupComplete(ref custom);
			foreach (string file in args)
				dte.ItemOperations.OpenFile(Path.GetFullPath(file), null);
			dte.MainWindow.FormClosing += delegate
			{
				addIn.OnBeginShutdown(ref custom);
				addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			};
			Application.Run(dte.MainWindow);
		}
	}
}
