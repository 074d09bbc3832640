/*
 * Tests a JobViewControl hosted by ViewHost, which points HOME at a fresh temporary folder, so
 * each test starts with no settings file or with one written by the constructor's delegate. Option
 * dialogs are driven by OnNextForm callbacks registered before the call that opens them, because
 * showOptions blocks in a modal loop and the callback runs from a timer inside that loop.
 * Assertions check the collected LogMessage texts, the service URL and the settings file under
 * .dcladdin.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SyroBex;
using Xunit;

namespace ELLELIA.Tests
{
    public class JobViewControlTests
    {
        [Fact]
        public void ViewShowsTreeWithPlaceholderImagesAndLoadsDefaults()
        {
            using (ViewHost host = new ViewHost())
            {
                // Twelve images are expected in the tree's image list right after construction,
                // before any service data is loaded.
                Assert.Equal(12, host.View.Tree.ImageList.Images.Count);
                Assert.True(host.View.Tree.Visible);
                // With no settings file in the fresh home, loading logs exactly these two messages
                // and nothing else.
                Assert.Equal(new object[] { "Loading configuration...", "Configuration can not be loaded." }, host.Log.ToArray());
                // The .dcladdin folder is expected to exist even though loading failed.
                Assert.True(Directory.Exists(Path.Combine(host.Home, ".dcladdin")));
            }
        }

        [Fact]
        public void OptionsAndAdvancedOptionsOkStoreTheSettingsThatTheNextLoadReadsBack()
        {
            using (ViewHost host = new ViewHost())
            {
                // Registered before showOptions because that call blocks until the dialog closes;
                // the nested AdvancedOptionsForm callback is likewise registered before
                // advancedbutton opens its dialog.
                ViewHost.OnNextForm<OptionsForm>(delegate(OptionsForm f)
                {
                    f.Controls["textBoxLogin"].Text = "alice";
                    f.Controls["textBoxPassword"].Text = "secret";
                    f.Controls["textBoxExperimentService"].Text = "http://127.0.0.1:1/e.asmx";
                    ViewHost.OnNextForm<AdvancedOptionsForm>(delegate(AdvancedOptionsForm a)
                    {
                        ((NumericUpDown)a.Controls["tabControl1"].Controls["tabPage1"].Controls["numericUpDown1"]).Value = 9;
                        ((Button)a.Controls["okbutton"]).PerformClick();
                    });
                    ((Button)f.Controls["advancedbutton"]).PerformClick();
                    ((Button)f.Controls["okbutton"]).PerformClick();
                });
                host.View.showOptions();
                // OK applies the new URL to the live service proxy at once, not only to the file.
                Assert.Equal("http://127.0.0.1:1/e.asmx", host.View.ExpService.Url);

                // Reading the file back shows that OK stored the login, the password and the
                // refresh interval set in the advanced dialog.
                Configuration stored = (Configuration)ConfigurationManager.load(new FileInfo(host.ConfigFile));
                Assert.Equal("alice", stored.Login);
                Assert.Equal("secret", stored.Password);
                Assert.Equal(9, stored.RefreshInterval);

                // Now that a settings file exists, a second load succeeds and keeps the stored
                // URL.
                host.View.loadConfiguration();
                Assert.Equal("Configuration loaded.", host.Log[host.Log.Count - 1]);
                Assert.Equal("http://127.0.0.1:1/e.asmx", host.View.ExpService.Url);
            }
        }

        [Fact]
        public void DeadServiceIsLoggedAndTriedAgain()
        {
            // The delegate stores a settings file before the view is built, so the view starts
            // with this loopback URL and a 1-second refresh.
            using (ViewHost host = new ViewHost(delegate(Configuration config)
            {
                config.ELLELIAExperimentService = "http://127.0.0.1:1/dclv2/dclexperimentservice/dclexperimentservice.asmx";
                config.RefreshInterval = 1;
            }))
            {
                host.View.startUpdateProcess();
                // The retry message quotes the refresh interval, here 1 second; up to 20 seconds
                // of pumping are allowed.
                Assert.True(ViewHost.WaitFor(delegate { return host.Log.Contains("Could not connect to ELLELIA WebService. Will try again in 1 seconds."); }, 20));
            }
        }

        [Fact]
        public void OptionsCancelKeepsTheOldValues()
        {
            using (ViewHost host = new ViewHost())
            {
                // Captures the URL the view holds from its defaults before the dialog opens.
                string url = host.View.ExpService.Url;
                ViewHost.OnNextForm<OptionsForm>(delegate(OptionsForm f)
                {
                    f.Controls["textBoxExperimentService"].Text = "http://127.0.0.1:1/e.asmx";
                    ((Button)f.Controls["cancelbutton"]).PerformClick();
                });
                host.View.showOptions();
                Assert.Equal(url, host.View.ExpService.Url);
                // Cancel writes no settings file at all.
                Assert.False(File.Exists(host.ConfigFile));
            }
        }
    }
}
