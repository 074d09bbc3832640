using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using EnvDTE;
using Office = Microsoft.Office.Core;

namespace ELLELIAAddinInstallerClassLibrary
{
	
	[RunInstaller(true)]
	public class Installer : System.Configuration.Install.Installer
	{
		/// <summary>
		/// Full command names are the ProgID plus the short name, e.g.
		/// "ELLELIAAddin.Connect.ELLELIAAddInExecJob". The constants are compile-time values, so declaring
		/// them below these fields is fine.
		/// </summary>
		public static readonly String COMMAND_EXEC_JOB = PROG_ID + "." + SHORT_COMMAND_EXEC_JOB;
		public static readonly String COMMAND_SHOW_JOB_VIEW = PROG_ID + "." + SHORT_COMMAND_SHOW_JOB_VIEW;
		public static readonly String COMMAND_OPTIONS = PROG_ID + "." + SHORT_COMMAND_OPTIONS;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private const String PROG_ID = "ELLELIAAddin.Connect";
		private const String SHORT_COMMAND_EXEC_JOB = "ELLELIAAddInExecJob";
		private const String SHORT_COMMAND_SHOW_JOB_VIEW = "ELLELIAAddInShowJobView";
		private const String SHORT_COMMAND_OPTIONS = "ELLELIAAddInOptions";

		public Installer()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Starts a separate environment instance, removes the add-in's toolbar and commands, then
		/// closes it. Any failure is only traced, so uninstallation always continues.
		/// </summary>
		public override void Uninstall(IDictionary savedState)
		{
			EnvDTE.DTE applicationObject = null;
			Object globalObject = null;
			try
			{
				Type dteType = Type.GetTypeFromProgID("VisualStudio.DTE.7.1");
				// Passing true allows a non-public constructor. Both locals end up referring to
				// this one instance.
				globalObject = Activator.CreateInstance(dteType, true);
				applicationObject = (DTE)globalObject;

				Office.CommandBar elleliaCommandBar = ((Office.CommandBars)applicationObject.CommandBars)["Distributed Control Lab"];

				EnvDTE.Commands commands = applicationObject.Commands;
				// The toolbar may already be gone, so a missing bar is skipped rather than treated
				// as an error.
				if (elleliaCommandBar != null)
				{
					commands.RemoveCommandBar(elleliaCommandBar);
				}
				if (elleliaCommandBar != null)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(elleliaCommandBar);
				}

				// Each delete runs in turn. If one throws, the remaining commands are left and
				// control goes to the catch block.
				EnvDTE.Command command = commands.Item(COMMAND_EXEC_JOB, -1);
				command.Delete();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(command);

				command = commands.Item(COMMAND_OPTIONS, -1);
				command.Delete();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(command);

				command = commands.Item(COMMAND_SHOW_JOB_VIEW, -1);
				command.Delete();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(command);
				
				// Quit must come before the release, since the reference cannot be used
				// afterwards.
				applicationObject.Quit();

				System.Runtime.InteropServices.Marshal.ReleaseComObject(applicationObject);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(globalObject);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Uninstall exception: " + e.Message);
				// Still closes the environment, so a failed uninstall does not leave it running. An
				// environment that already quit or broke fails here too, and that is only traced.
				try
				{
					if (applicationObject != null)
					{
						applicationObject.Quit();
					}

					if (applicationObject != null)
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(applicationObject);
					}
					if (globalObject != null && System.Runtime.InteropServices.Marshal.IsComObject(globalObject))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(globalObject);
					}
				}
				catch (Exception closeException)
				{
					System.Diagnostics.Trace.WriteLine("Uninstall exception: " + closeException.Message);
				}
			}
			// Runs on both success and failure.
			base.Uninstall(savedState);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Close down our UI components.
			if (disposing && components != null)
			{
                components.Dispose();
			}
			base.Dispose(disposing);
		}

	}
}
