/*
 * Each test instance gets its own temporary folder, made in the constructor and deleted
 * recursively in Dispose. xUnit creates a new instance for every test, so tests never share files.
 * The tests write a Configuration with ConfigurationManager.store and read it back with load, then
 * check the values that come back and the failure results.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using SyroBex;
using Xunit;

namespace ELLELIA.Tests
{
    public class ConfigurationTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ellelia-config-" + Guid.NewGuid().ToString("N"));

        public ConfigurationTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void StoredSettingsLoadBackWithPatternsThatStillMatch()
        {
            FileInfo file = new FileInfo(Path.Combine(dir, "dcladdin.config"));
            Configuration config = new Configuration(file.FullName);
            config.Login = "alice";
            config.Password = "secret";
            config.RefreshInterval = 7;
            config.CodeLinesOverhead["Pendulum"] = 3;
            config.ResultCodeColors["Failed"] = Color.Orange;
            // With the defaults this makes four patterns, the count checked after loading.
            config.ErrorPatterns.Insert(0, new CompilerErrorPattern("Mine", "^(?<filename>\\w+)!(?<line>\\d+)$", "", ""));
            Assert.True(ConfigurationManager.store(config, file));

            Configuration loaded = (Configuration)ConfigurationManager.load(file);
            Assert.Equal("alice", loaded.Login);
            Assert.Equal("secret", loaded.Password);
            Assert.Equal(7, loaded.RefreshInterval);
            // The loaded settings report the file they were read from.
            Assert.Equal(file.FullName, loaded.ConfigFile);
            Assert.Equal(config.ELLELIATicketService, loaded.ELLELIATicketService);
            Assert.Equal(Color.Orange, (Color)loaded.ResultCodeColors["Failed"]);
            Assert.Equal(4, loaded.ErrorPatterns.Count);
            CompilerOutputItem[] items = new CompilerOutputParser(loaded.ErrorPatterns, loaded.CodeLinesOverhead).Parse("Pendulum", "T", "main!9");
            Assert.Equal(6, items[0].Line);
        }

        [Fact]
        public void MissingOrBrokenFileLoadsAsNullAndUnwritablePathStoresFalse()
        {
            Assert.Null(ConfigurationManager.load(new FileInfo(Path.Combine(dir, "missing.config"))));
            string broken = Path.Combine(dir, "broken.config");
            File.WriteAllText(broken, "<not soap");
            Assert.Null(ConfigurationManager.load(new FileInfo(broken)));
            // The folder does not exist, so store gives false rather than throwing.
            Assert.False(ConfigurationManager.store(new Configuration("x"), new FileInfo(Path.Combine(dir, "no/such/dir/x.config"))));
        }
    }
}
