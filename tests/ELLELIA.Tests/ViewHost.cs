using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SyroBex;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ELLELIA.Tests
{
    /// <summary>
    /// A JobViewControl in a shown form, with HOME pointed at a fresh folder and its log collected.
    /// </summary>
    public class ViewHost : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "ellelia-home-" + Guid.NewGuid().ToString("N"));
        public readonly Form Form = new Form();
        public readonly JobViewControl View;
        public readonly ArrayList Log = ArrayList.Synchronized(new ArrayList());

        public ViewHost() : this(null) { }

        /// <param name="settings">changes made to the settings file before the view loads it</param>
        public ViewHost(Action<Configuration> settings)
        {
            UseHome(Home, settings);
            View = new JobViewControl();
            View.LogMessage += delegate(object sender, SyroBex.Events.MessageEvent e) { Log.Add(e.Message); };
            View.Dock = DockStyle.Fill;
            Form.Controls.Add(View);
            Form.Show();
            Application.DoEvents();
        }

        public string ConfigFile
        {
            get { return Path.Combine(Path.Combine(Home, ".dcladdin"), "dcladdin.config"); }
        }

        /// <summary>
        /// Points HOME at a fresh folder; settings, when given, change the settings file stored there first.
        /// </summary>
        public static void UseHome(string home, Action<Configuration> settings)
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            if (settings != null)
            {
                FileInfo file = new FileInfo(Path.Combine(Path.Combine(home, ".dcladdin"), "dcladdin.config"));
                file.Directory.Create();
                Configuration config = new Configuration(file.FullName);
                settings(config);
                ConfigurationManager.store(config, file);
            }
        }

        /// <summary>
        /// Pumps the message loop until the condition holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs act on the next modal form of type T, from the modal loop that shows it.
        /// </summary>
        public static void OnNextForm<T>(Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f is T && f.Visible && f.Modal)
                    {
                        timer.Stop();
                        act((T)f);
                        return;
                    }
            };
            timer.Start();
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
