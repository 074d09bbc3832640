using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ELLELIAAddin;
using EnvDTE;
using SyroBex;
using SyroBex.TreeModel;
using Xunit;

namespace ELLELIA.Tests
{
    /// <summary>
    /// Connect in the host stand-in, as the start joins them.
    /// </summary>
    public class ConnectTests
    {
        static vsCommandStatus Status(Connect addIn, string command)
        {
            // The status starts as Unsupported, so a command that QueryStatus leaves untouched
            // reads as unsupported, as "Other.Command" must.
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object text = null;
            addIn.QueryStatus(command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            return status;
        }

        [Fact]
        public void LoadAddsToolbarCommandsAndToolWindowAndLogsToPaneAndFile()
        {
            using (AddinHost host = new AddinHost(null))
            {
                // The order of the captions is part of the check.
                Assert.Equal(new string[] { "Send ELLELIA Job...", "Show ELLELIA Job View", "ELLELIA Options..." },
                    Captions(host.ToolBar));
                foreach (string command in new string[] { Connect.COMMAND_EXEC_JOB, Connect.COMMAND_SHOW_JOB_VIEW, Connect.COMMAND_OPTIONS })
                {
                    Assert.Equal(command, host.Dte.Commands.Item(command, -1).Name);
                    Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, Status(host.AddIn, command));
                }
                Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, Status(host.AddIn, "Other.Command"));

                // A second load finds the commands and controls it made before.
                Array custom = new object[0];
                // A second Connect is loaded into the same host; the counts staying at 3 show it
                // reused the existing commands and buttons instead of adding duplicates.
                new Connect().OnConnection(host.Dte, Extensibility.ext_ConnectMode.ext_cm_Startup, new AddIn("ELLELIAAddin.Connect", host.AddIn), ref custom);
                Assert.Equal(3, Captions(host.ToolBar).Length);
                Assert.Equal(3, AddinHost.List(host.Dte.Commands).Count);

                // The tool panel stays hidden until the show command runs, and showing it also
                // starts the job view's update process.
                Assert.False(host.Dte.window.tools.Visible);
                host.Click("Show ELLELIA Job View");
                Assert.True(host.Dte.window.tools.Visible);
                Assert.True(host.JobView.UpdateProcessRunning);

                // The first Output pane shows the log, and the same text goes to dcladdin.log
                // under the home folder, each entry after a ':' and ending with "\n".
                Assert.StartsWith("Loading configuration...", host.Dte.window.panes.TabPages[0].Controls[0].Text);
                string log = File.ReadAllText(Path.Combine(Path.Combine(host.Home, ".dcladdin"), "dcladdin.log"));
                Assert.Contains(":Loading configuration...\n", log);
            }
        }

        static string[] Captions(Microsoft.Office.Core.CommandBar bar)
        {
            ArrayList captions = new ArrayList();
            foreach (Microsoft.Office.Core.CommandBarControl control in bar.Controls)
                captions.Add(control.Caption);
            return (string[])captions.ToArray(typeof(string));
        }

        [Fact]
        public void UninstallWithoutComActivationTracesAndCompletes()
        {
            StringWriter trace = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                // It gets an empty state table. The test expects the failure to be traced and the
                // call to return without throwing; the listener is removed in finally so later
                // tests do not collect trace output.
                new ELLELIAAddinInstallerClassLibrary.Installer().Uninstall(new Hashtable());
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("Uninstall exception:", trace.ToString());
        }
    }

    /// <summary>
    /// Connect in the host stand-in against the ELLELIA services stand-in.
    /// </summary>
    public class ConnectServicesTests : IDisposable
    {
        readonly ServicesHost services = new ServicesHost();
        readonly string file = Path.Combine(Path.GetTempPath(), "Job" + Guid.NewGuid().ToString("N") + ".cs");

        public void Dispose()
        {
            services.Dispose();
            File.Delete(file);
        }

        AddinHost Start(string code)
        {
            AddinHost host = new AddinHost(delegate(Configuration config) { services.Use(config, ServicesHost.Password); });
            File.WriteAllText(file, code);
            host.Dte.ItemOperations.OpenFile(file, null);
            host.Click("Show ELLELIA Job View");
            // Two experiments in the list show that the services answered.
            Assert.True(ViewHost.WaitFor(delegate { return host.JobView.getExistingExperiments().Length == 2; }, 20));
            return host;
        }

        static string Send(AddinHost host, string experiment)
        {
            // The handler is registered before the click that opens the form; it picks the
            // experiment and presses the first button.
            ViewHost.OnNextForm<ExperimentSelectionForm>(delegate(ExperimentSelectionForm f)
            {
                ListBox list = (ListBox)f.Controls["listBox1"];
                list.SelectedItem = experiment;
                ((Button)f.Controls["button1"]).PerformClick();
            });
            host.Click("Send ELLELIA Job...");
            // The send is done once the job view records the new job node, whose ticket is
            // returned.
            Assert.True(ViewHost.WaitFor(delegate { return host.JobView.LastSentJobNode != null; }, 20));
            return host.JobView.LastSentJobNode.Ticket;
        }

        static int Caret(AddinHost host)
        {
            return host.Dte.ActiveDocument.box.SelectionStart;
        }

        [Fact]
        public void CompilerErrorsGoToTheTaskListAndNavigateToTheCodeEvenWhenItsWindowWasClosed()
        {
            using (AddinHost host = Start("class Job {\n  void F() { y = 1; }\n}\n"))
            {
                Window code = host.Dte.ActiveDocument.ActiveWindow;
                string ticket = Send(host, "Pendulum");
                // The unknown name y gives exactly one compiler error task.
                Assert.True(ViewHost.WaitFor(delegate { return host.Tasks.Length == 1; }, 30));
                Assert.True(ViewHost.WaitFor(delegate { return host.JobView.Tree.SelectedNode == host.JobView.getResult(ticket, "Compiler Output"); }, 10));
                TaskItem task = host.Tasks[0];
                Assert.Equal(2, task.Line);
                Assert.Contains("CS0103", task.Description);
                Assert.EndsWith("(at column 14)", task.Description);

                // Navigated is raised directly, as a double click in the Task List does.
                host.Dte.Events.get_TaskListEvents("").RaiseNavigated(task);
                Assert.Same(code, host.Dte.ActiveDocument.ActiveWindow);
                Assert.Equal("class Job {\n".Length + 13, Caret(host));

                // Activating the sent code's window selects the job's "Code" result.
                host.Dte.ItemOperations.NewFile(@"General\Text File", "Other", null);
                code.Activate();
                Application.DoEvents();
                Assert.Same(host.JobView.getResult(ticket, "Code"), host.JobView.Tree.SelectedNode);

                // Once the code window is closed, navigation opens the job's stored code as a new
                // read-only document named after the job, with the caret at the same offset.
                host.Dte.window.CloseActiveDocument();
                host.Dte.Events.get_TaskListEvents("").RaiseNavigated(task);
                Document reopened = host.Dte.ActiveDocument;
                Assert.NotSame(code, reopened.ActiveWindow);
                Assert.StartsWith("Job Pendulum ", reopened.ActiveWindow.Caption);
                Assert.True(reopened.ReadOnly);
                Assert.Equal("class Job {\n".Length + 13, Caret(host));
            }
        }

        [Fact]
        public void TextResultOpensReadOnlyAndBinaryResultShowsTheWebPage()
        {
            using (AddinHost host = Start("class Job {\n}\n"))
            {
                string ticket = Send(host, "Lego Simulator");
                Assert.True(ViewHost.WaitFor(delegate { return host.JobView.getResult(ticket, "Program") != null; }, 30));
                // The sent file's window is closed so the result opens in a window of its own.
                host.Dte.window.CloseActiveDocument();

                DoubleClick(host.JobView.Tree, host.JobView.getResult(ticket, "Code"));
                Document shown = host.Dte.ActiveDocument;
                // The caption is "Job", the experiment and UsageStart as text with every colon
                // replaced by a dot.
                Assert.Equal("Job Lego Simulator " + host.JobView.getJob(ticket).UsageStart.ToString().Replace(":", "."), shown.ActiveWindow.Caption);
                Assert.True(shown.ReadOnly);
                // Line ends are compared after CRLF is turned into LF.
                Assert.Equal("class Job {\n}\n", shown.box.Text.Replace("\r\n", "\n"));

                DoubleClick(host.JobView.Tree, host.JobView.getResult(ticket, "Program"));
                // A binary result is not opened as text; the browser pane shows the job details
                // page for the ticket instead.
                Assert.Equal("http://127.0.0.1:" + services.Port + "/webfrontend/jobdetails.aspx?ticket=" + ticket, host.Dte.window.browser.Text);
            }
        }

        static void DoubleClick(TreeView tree, TreeNode node)
        {
            tree.SelectedNode = node;
            // OnDoubleClick is protected, so reflection raises the tree's DoubleClick without a
            // real mouse event.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { EventArgs.Empty });
        }
    }
}
