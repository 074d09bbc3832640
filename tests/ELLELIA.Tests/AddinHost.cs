using System;
using System.IO;
using System.Windows.Forms;
using ELLELIAAddin;
using EnvDTE;
using Extensibility;
using SyroBex;

namespace ELLELIA.Tests
{
    /// <summary>
    /// The host stand-in with Connect loaded as the start loads it, HOME pointed at a fresh folder.
    /// </summary>
    public class AddinHost : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "ellelia-host-" + Guid.NewGuid().ToString("N"));
        public readonly DTE Dte = new DTE();
        public readonly Connect AddIn = new Connect();
        Array custom = new object[0];

        public AddinHost(Action<Configuration> settings)
        {
            // This runs before OnConnection on purpose, so Connect loads against the fresh home
            // folder and settings.
            ViewHost.UseHome(Home, settings);
            AddIn.OnConnection(Dte, ext_ConnectMode.ext_cm_Startup, new AddIn("ELLELIAAddin.Connect", AddIn), ref custom);
            AddIn.OnStartupComplete(ref custom);
            Dte.MainWindow.Show();
            Application.DoEvents();
        }

        public Microsoft.Office.Core.CommandBar ToolBar
        {
            get { return ((Microsoft.Office.Core.CommandBars)Dte.CommandBars)["Distributed Control Lab"]; }
        }

        /// <summary>
        /// Clicks the toolbar button with that caption.
        /// </summary>
        public void Click(string caption)
        {
            // Every control with that caption is clicked, so duplicates fire once each; a caption
            // with no match does nothing.
            foreach (Microsoft.Office.Core.CommandBarControl control in ToolBar.Controls)
                if (control.Caption == caption)
                    control.button.PerformClick();
        }

        public JobViewControl JobView
        {
            // This assumes the job view is the first control added to the tool panel; before the
            // job view is shown, the index or the cast fails.
            get { return (JobViewControl)Dte.window.tools.Controls[0]; }
        }

        public TaskItem[] Tasks
        {
            // The task list's items are copied into an array through List.
            get { return (TaskItem[])List(((TaskList)Dte.Windows.Item(EnvDTE.Constants.vsWindowKindTaskList).Object).TaskItems).ToArray(typeof(TaskItem)); }
        }

        public static System.Collections.ArrayList List(System.Collections.IEnumerable items)
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            foreach (object item in items)
                list.Add(item);
            return list;
        }

        public void Dispose()
        {
            Dte.MainWindow.Close();
            Dte.MainWindow.Dispose();
            Application.DoEvents();
            // An IOException, as from a file still open in the folder, leaves the folder behind
            // instead of failing the test.
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
