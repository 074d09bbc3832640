/*
 * Runs a JobViewControl against a ServicesHost server process, which each test class instance
 * starts and Dispose stops after the test. StartView writes the server's URLs and the chosen
 * password into the settings before the view loads, then starts polling. Send waits until polling
 * has listed the named experiment, selects it and sends code; WaitForStatus pumps messages until
 * the job node reaches a status. Dialogs the view opens are answered through OnNextForm callbacks
 * registered before the call that shows them.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using SyroBex;
using SyroBex.Events;
using SyroBex.TreeModel;
using Xunit;

namespace ELLELIA.Tests
{
    /// <summary>
    /// The job view polling and commanding the ELLELIA services stand-in.
    /// </summary>
    public class JobViewServicesTests : IDisposable
    {
        /// <summary>
        /// Compiles cleanly; jobs sent with it are expected to finish as "Successful" with three
        /// results.
        /// </summary>
        const string GoodCode = "class Job {\n  public int Answer() { return 42; }\n}\n";
        /// <summary>
        /// A field initializer, so every test class instance, and with it every test, gets its own
        /// server process.
        /// </summary>
        readonly ServicesHost services = new ServicesHost();

        public void Dispose()
        {
            services.Dispose();
        }

        /// <summary>
        /// Polling starts right away, so experiments and jobs appear only after later poll cycles,
        /// which every caller waits for.
        /// </summary>
        ViewHost StartView(string password)
        {
            ViewHost host = new ViewHost(delegate(Configuration config) { services.Use(config, password); });
            host.View.startUpdateProcess();
            return host;
        }

        static string Send(ViewHost host, string experiment, string code)
        {
            // The experiment node exists only after a poll has fetched the experiment list, and
            // sendJob acts on the selected node, so it is selected first.
            Assert.True(ViewHost.WaitFor(delegate { return host.View.getExperimentTypeByName(experiment) != null; }, 20));
            host.View.Tree.SelectedNode = host.View.getExperimentTypeByName(experiment);
            // The returned ticket is the key later calls use to find the job and its results.
            return host.View.sendJob(code, true);
        }

        static Job WaitForStatus(ViewHost host, string ticket, Job.StatusKind status)
        {
            // The failure message includes the whole log, so a timeout shows what the view
            // reported; up to 30 seconds are allowed.
            Assert.True(ViewHost.WaitFor(delegate { Job j = host.View.getJob(ticket); return j != null && j.Status == status; }, 30),
                "status " + status + " of " + ticket + "; log: " + string.Join(" | ", (string[])host.Log.ToArray(typeof(string))));
            return host.View.getJob(ticket);
        }

        /// <summary>
        /// Clicks the named button of the next message box; the array gets the box's caption and text.
        /// </summary>
        static string[] AnswerMessageBox(string button)
        {
            // Filled later by the timer callback, so the caller reads it only after the blocking
            // call that shows the box has returned.
            string[] shown = new string[2];
            ViewHost.OnNextForm<Form>(delegate(Form box)
            {
                shown[0] = box.Text;
                // Mono's message box draws its text itself and hands it out only to accessibility clients.
                shown[1] = (string)box.GetType().GetProperty("UIAMessage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box, null);
                // Buttons are matched by their visible text, such as "Yes", "No" or "OK".
                Button answer = null;
                foreach (Control c in box.Controls)
                    if (c.Text == button)
                        answer = (Button)c;
                answer.PerformClick();
            });
            return shown;
        }

        [Fact]
        public void JobSentToTheSelectedExperimentFinishesWithItsResults()
        {
            using (ViewHost host = StartView(ServicesHost.Password))
            {
                string ticket = Send(host, "Lego Simulator", GoodCode);
                Assert.NotNull(ticket);
                // Sending highlights the chosen experiment node with the view's last-sent color.
                Assert.Equal(JobViewControl.LastSentHighlightColor, host.View.getExperimentTypeByName("Lego Simulator").BackColor);

                Job job = WaitForStatus(host, ticket, Job.StatusKind.Finished);
                Assert.Equal("Successful", job.ExtendedResultCode);
                // The finished job is also the node the view remembers as the last one sent.
                Assert.Same(job, host.View.LastSentJobNode);
                // Result nodes may arrive after the status changes, so their count is awaited
                // separately.
                Assert.True(ViewHost.WaitFor(delegate { return job.Nodes.Count == 3; }, 10));
                Assert.Equal(new string[] { "Code", "Compiler Output", "Program" },
                    new string[] { ((Result)job.Nodes[0]).Name, ((Result)job.Nodes[1]).Name, ((Result)job.Nodes[2]).Name });
                Assert.True(((Result)job.Nodes[2]).IsBinary);
                Assert.Same(job.Nodes[1], host.View.getResult(ticket, "Compiler Output"));
                Assert.Null(host.View.getResult(ticket, "No such result"));
                // The Code result comes back as the exact text sent, while the binary Program
                // result gives null from getStringResult.
                Assert.Equal(GoodCode, host.View.getStringResult(ticket, "Code"));
                Assert.Null(host.View.getStringResult(ticket, "Program"));
                // The experiment text shows its queue length, zero once the only job has finished.
                Assert.StartsWith("Lego Simulator (queued jobs: 0)", host.View.getExperimentTypeByName("Lego Simulator").Text);
            }
        }

        [Fact]
        public void QueuedJobIsCanceled()
        {
            using (ViewHost host = StartView(ServicesHost.Password))
            {
                // The first job keeps Pendulum busy, which lets the second one be seen in the
                // Queued state.
                Send(host, "Pendulum", GoodCode);
                string second = Send(host, "Pendulum", GoodCode);
                Job job = WaitForStatus(host, second, Job.StatusKind.Queued);
                // "0 jobs in front" means the running first job is not counted as in front.
                Assert.StartsWith(job.UsageStart + ": Queued (0 jobs in front)", job.Text);
                host.View.Tree.SelectedNode = job;
                // cancelJob acts on the selected tree node, set on the line before.
                host.View.cancelJob();
                WaitForStatus(host, second, Job.StatusKind.Canceled);
                Assert.Contains("Job canceled with ticket " + second + ".", host.Log.ToArray());
            }
        }

        [Fact]
        public void FinishedJobIsDeletedWithItsTicketOnlyWhenConfirmed()
        {
            using (ViewHost host = StartView(ServicesHost.Password))
            {
                string ticket = Send(host, "Lego Simulator", GoodCode);
                Job job = WaitForStatus(host, ticket, Job.StatusKind.Finished);
                TreeNode experiment = job.Parent;
                host.View.Tree.SelectedNode = job;
                // Registered before deleteJob, which blocks in the message box; after No the job
                // must stay, so the 3-second wait for a change is expected to time out.
                string[] asked = AnswerMessageBox("No");
                host.View.deleteJob();
                Assert.Equal(new string[] { "Confirmation", "Are you sure you want to delete the selected ticket and its job?" }, asked);
                Assert.False(ViewHost.WaitFor(delegate { return host.View.getJob(ticket) != job; }, 3));

                host.View.Tree.SelectedNode = job;
                AnswerMessageBox("Yes");
                host.View.deleteJob();
                Assert.Contains("Job deleted with ticket " + ticket + ".", host.Log.ToArray());
                Assert.False(experiment.Nodes.Contains(job));
                // Clearing the log means only a poll after the deletion can satisfy the next wait.
                host.Log.Clear();
                // With its only ticket deleted, the next poll reports no tickets, and the job is
                // no longer found.
                Assert.True(ViewHost.WaitFor(delegate { return host.Log.Contains("No tickets available."); }, 10));
                Assert.Null(host.View.getJob(ticket));
            }
        }

        [Fact]
        public void ShowTicketShowsTheSelectedJobsTicket()
        {
            using (ViewHost host = StartView(ServicesHost.Password))
            {
                string ticket = Send(host, "Pendulum", GoodCode);
                Assert.True(ViewHost.WaitFor(delegate { return host.View.getJob(ticket) != null; }, 20));
                host.View.Tree.SelectedNode = host.View.getJob(ticket);
                // showTicket shows a message box with caption "Ticket ID" and the ticket as its
                // text.
                string[] shown = AnswerMessageBox("OK");
                host.View.showTicket();
                Assert.Equal(new string[] { "Ticket ID", ticket }, shown);
            }
        }

        [Fact]
        public void CompileErrorComesBackAsParsedCompilerMessage()
        {
            using (ViewHost host = StartView(ServicesHost.Password))
            {
                CompilerResultEvent shown = null;
                // The event carries the ticket and the compiler messages parsed into line, column
                // and text.
                host.View.ShowCompilerResultClicked += delegate(object sender, CompilerResultEvent e) { shown = e; };
                string ticket = Send(host, "Pendulum", "class Job {\n  void F() { y = 1; }\n}\n");
                Job job = WaitForStatus(host, ticket, Job.StatusKind.Finished);
                Assert.Equal("Failed", job.ExtendedResultCode);
                Assert.True(ViewHost.WaitFor(delegate { return shown != null; }, 10));
                Assert.Equal(ticket, shown.Ticket);
                CompilerOutputItem item = Assert.Single(shown.CompilerMessages);
                Assert.Equal(2, item.Line);
                Assert.Equal(14, item.Column);
                Assert.Contains("CS0103", item.Message);
            }
        }

        [Fact]
        public void WrongPasswordLogsLoginErrorUntilOptionsChangeIt()
        {
            // With the wrong password each poll logs a login error, and sending returns null
            // instead of a ticket.
            using (ViewHost host = StartView("wrong"))
            {
                Assert.True(ViewHost.WaitFor(delegate { return host.Log.Contains("Login error."); }, 20));
                Assert.Null(host.View.sendJob("Lego Simulator", GoodCode));

                // Correcting the password through the options dialog lets polling log in again
                // without restarting the update process.
                ViewHost.OnNextForm<OptionsForm>(delegate(OptionsForm f)
                {
                    f.Controls["textBoxPassword"].Text = ServicesHost.Password;
                    ((Button)f.Controls["okbutton"]).PerformClick();
                });
                host.View.showOptions();
                Assert.True(ViewHost.WaitFor(delegate { return host.Log.Contains("No tickets available."); }, 20));
                Assert.True(host.View.UpdateProcessRunning);
            }
        }
    }
}
