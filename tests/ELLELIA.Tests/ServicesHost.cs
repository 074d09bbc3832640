/*
 * Starts the server program under mono, on a loopback port found by binding a listener to port 0
 * and releasing it, with a temporary settings file naming a step, one account and two experiments.
 * The constructor blocks until the server prints its first output line. Use writes that server's
 * URLs, its account and a 1-second refresh into a Configuration, and Dispose kills the process and
 * deletes the settings file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SyroBex;

namespace ELLELIA.Tests
{
    /// <summary>
    /// The ELLELIA services stand-in, started as its own program on a free loopback port.
    /// </summary>
    public class ServicesHost : IDisposable
    {
        public const string Login = "student";
        public const string Password = "ellelia";
        public readonly int Port;
        readonly Process process;
        /// <summary>
        /// GetTempFileName creates the file empty; the constructor then writes the server's
        /// settings into it.
        /// </summary>
        readonly string settings = Path.GetTempFileName();

        public ServicesHost()
        {
            File.WriteAllText(settings, "step 2\naccount " + Login + " " + Password + "\nexperiment 1 Lego Simulator\nexperiment 98 Pendulum\n");
            // Port 0 makes the system choose a free port, which is read back and released so the
            // server can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The settings path is quoted so a path with spaces stays one argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "ELLELIAServer.exe " + Port + " \"" + settings + "\"");
            // ELLELIAServer.exe is looked up next to the test assembly.
            start.WorkingDirectory = Path.GetDirectoryName(typeof(ServicesHost).Assembly.Location);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            // Blocks until the server writes its first line, so no test talks to it earlier.
            process.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Points a configuration at the stand-in and polls every second.
        /// </summary>
        public void Use(Configuration config, string password)
        {
            config.Login = Login;
            // The password comes from the caller, so a test can pass a wrong one while the login
            // stays the server's account.
            config.Password = password;
            config.ELLELIAExperimentService = "http://127.0.0.1:" + Port + "/dclv2/dclexperimentservice/dclexperimentservice.asmx";
            config.ELLELIATicketService = "http://127.0.0.1:" + Port + "/dclv2/dclticketserver/dclticketserver.asmx";
            config.WebFrontEndURL = "http://127.0.0.1:" + Port + "/webfrontend";
            config.RefreshInterval = 1;
        }

        public void Dispose()
        {
            process.Kill();
            // Waits for the process to end before deleting the settings file it was given.
            process.WaitForExit();
            File.Delete(settings);
        }
    }
}
