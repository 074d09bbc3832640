// Stand-in for the ELLELIA lab behind the experiment service and the ticket server: the real lab
// runs the sent jobs on lab machines. Here each experiment runs one job at a time, in order; a job
// is compiled for real with Mono's C# compiler (mcs) after the experiment's overhead lines.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace ELLELIAServer
{
	/// <summary>
	/// A fault that goes back to the client as a SOAP fault.
	/// </summary>
	public class LabException : Exception
	{
		public LabException(string message) : base(message) { }
	}

	/// <summary>
	/// One ticket and the job sent on it.
	/// </summary>
	class Ticket
	{
		public string Id;
		public string Login;
		public string Experiment;
		public string Code;
		public string Status = "init";
		public DateTime Sent = DateTime.MinValue;
		public ArrayList ResultNames = new ArrayList();
		public Hashtable Results = new Hashtable();
		public Hashtable ResultTypes = new Hashtable();

		public bool Finished
		{
			get { return Status.StartsWith("finished") || Status == "canceled"; }
		}

		public void AddResult(string name, string type, object value)
		{
			ResultNames.Add(name);
			Results[name] = value;
			ResultTypes[name] = type;
		}
	}

	public class Lab
	{
		readonly object sync = new object();
		readonly int stepSeconds = 3;
		readonly Hashtable accounts = new Hashtable();
		readonly ArrayList experiments = new ArrayList();
		readonly Hashtable overhead = new Hashtable();
		readonly Hashtable tickets = new Hashtable();
		readonly Hashtable queues = new Hashtable();
		int nextTicket = 1;

		/// <summary>
		/// Reads the settings file (see ELLELIAServer.conf) and starts one worker per experiment.
		/// </summary>
		public Lab(string settingsFile)
		{
			foreach (string raw in File.ReadAllLines(settingsFile))
			{
				string line = raw.Trim();
				if (line == "" || line.StartsWith("#"))
					continue;
				string[] parts = line.Split(new char[] { ' ' }, 3);
				if (parts[0] == "step")
					stepSeconds = int.Parse(parts[1]);
				else if (parts[0] == "account")
					accounts[parts[1]] = parts[2];
				else if (parts[0] == "experiment")
				{
					experiments.Add(parts[2]);
					overhead[parts[2]] = int.Parse(parts[1]);
					queues[parts[2]] = new ArrayList();
				}
				else
					throw new FormatException("Unknown setting: " + line);
			}
			foreach (string experiment in experiments)
			{
				Thread worker = new Thread(new ParameterizedThreadStart(Work));
				worker.IsBackground = true;
				worker.Start(experiment);
			}
		}

		// ***** ticket server *****

		public string GetNewTicket(string login, string password)
		{
			lock (sync)
			{
				if (!ValidLogin(login, password))
					throw new LabException("Invalid login.");
				Ticket t = new Ticket();
				t.Id = "T" + (nextTicket++).ToString("D4") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
				t.Login = login;
				tickets[t.Id] = t;
				return t.Id;
			}
		}

		public string[] GetTicketList(string login, string password, out bool jobFinished)
		{
			lock (sync)
			{
				jobFinished = false;
				if (!ValidLogin(login, password))
					return new string[] { "S_ERROR_INVALID_LOGIN" };
				ArrayList list = new ArrayList();
				foreach (Ticket t in tickets.Values)
					if (t.Login == login)
					{
						list.Add(t.Id);
						jobFinished |= t.Finished;
					}
				if (list.Count == 0)
					return new string[] { "S_ERROR_NOTHING_FOUND" };
				list.Sort();
				return (string[])list.ToArray(typeof(string));
			}
		}

		public string CheckTicket(string ticket)
		{
			lock (sync)
				return tickets.ContainsKey(ticket) ? "S_OK" : "S_ERROR_UNKNOWN_TICKET";
		}

		public void FreeTicket(string ticket)
		{
			lock (sync)
			{
				Cancel(Find(ticket));
				tickets.Remove(ticket);
			}
		}

		public string GetUsageStart(string ticket)
		{
			lock (sync)
			{
				Ticket t = Find(ticket);
				return t.Sent == DateTime.MinValue ? "" : t.Sent.ToString("yyyy-MM-dd HH:mm:ss");
			}
		}

		// ***** experiment service *****

		public string[] ListExperiments()
		{
			lock (sync)
				return (string[])experiments.ToArray(typeof(string));
		}

		public int GetQueueofExperiment(string experiment)
		{
			lock (sync)
				return Queue(experiment).Count;
		}

		public void UseExperiment(string ticket, string experiment, string code)
		{
			lock (sync)
			{
				Ticket t = Find(ticket);
				ArrayList queue = Queue(experiment);
				if (t.Experiment != null)
					throw new LabException("A job was already sent with ticket " + ticket + ".");
				t.Experiment = experiment;
				t.Code = code;
				t.Sent = DateTime.Now;
				t.Status = "queued";
				t.AddResult("Code", "String", code);
				queue.Add(t);
				Monitor.PulseAll(sync);
			}
		}

		public string GetExperimentStatus(string ticket)
		{
			lock (sync)
				return Find(ticket).Status;
		}

		public int GetQueueTime(string ticket)
		{
			lock (sync)
			{
				Ticket t = Find(ticket);
				return t.Experiment == null ? 0 : Queue(t.Experiment).IndexOf(t) + 1;
			}
		}

		public string GetExperimentTypeofTicket(string ticket)
		{
			lock (sync)
			{
				Ticket t = (Ticket)tickets[ticket];
				if (t == null)
					return "S_ERROR_Ticket not found";
				return t.Experiment ?? "";
			}
		}

		public void CancelExperiment(string ticket)
		{
			lock (sync)
				Cancel(Find(ticket));
		}

		/// <summary>
		/// The names of the results so far, each followed by one separator character.
		/// </summary>
		public string[] GetResultList(string ticket)
		{
			lock (sync)
			{
				ArrayList names = Find(ticket).ResultNames;
				string[] list = new string[names.Count];
				for (int i = 0; i < names.Count; i++)
					list[i] = names[i] + ";";
				return list;
			}
		}

		public string GetResultType(string name)
		{
			lock (sync)
			{
				foreach (Ticket t in tickets.Values)
					if (t.ResultTypes.ContainsKey(name))
						return (string)t.ResultTypes[name];
				throw new LabException("Unknown result: " + name);
			}
		}

		public string GetStringResult(string ticket, string name)
		{
			lock (sync)
			{
				string result = Result(ticket, name) as string;
				if (result == null)
					throw new LabException("Result " + name + " is not a text.");
				return result;
			}
		}

		public byte[] GetResult(string ticket, string name)
		{
			lock (sync)
			{
				object result = Result(ticket, name);
				return result as byte[] ?? Encoding.UTF8.GetBytes((string)result);
			}
		}

		// ***** the lab *****

		bool ValidLogin(string login, string password)
		{
			return login != null && accounts.ContainsKey(login) && (string)accounts[login] == password;
		}

		Ticket Find(string ticket)
		{
			Ticket t = ticket == null ? null : (Ticket)tickets[ticket];
			if (t == null)
				throw new LabException("Unknown ticket: " + ticket);
			return t;
		}

		void Cancel(Ticket t)
		{
			if (t.Finished)
				return;
			if (t.Experiment != null)
				Queue(t.Experiment).Remove(t);
			t.Status = "canceled";
		}

		ArrayList Queue(string experiment)
		{
			ArrayList queue = experiment == null ? null : (ArrayList)queues[experiment];
			if (queue == null)
				throw new LabException("Unknown experiment: " + experiment);
			return queue;
		}

		object Result(string ticket, string name)
		{
			Ticket t = Find(ticket);
			if (name == null || !t.Results.ContainsKey(name))
				throw new LabException("No result " + name + " for ticket " + ticket + ".");
			return t.Results[name];
		}

		/// <summary>
		/// Runs the jobs of one experiment, one at a time, in the order they were sent.
		/// </summary>
		void Work(object experimentName)
		{
			string experiment = (string)experimentName;
			ArrayList queue = (ArrayList)queues[experiment];
			while (true)
			{
				Ticket t;
				lock (sync)
				{
					while (queue.Count == 0)
						Monitor.Wait(sync);
					t = (Ticket)queue[0];
					queue.RemoveAt(0);
					t.Status = "compilation";
				}
				Thread.Sleep(stepSeconds * 1000);
				string output;
				byte[] program = Compile(experiment, t, out output);
				lock (sync)
				{
					if (t.Status == "canceled")
						continue;
					t.AddResult("Compiler Output", "String", output);
					t.Status = program == null ? "finished_Failed" : "execution";
				}
				if (program == null)
					continue;
				Thread.Sleep(stepSeconds * 1000);
				lock (sync)
				{
					if (t.Status == "canceled")
						continue;
					t.AddResult("Program", "Binary", program);
					t.Status = "finished_Successful";
				}
			}
		}

		/// <summary>
		/// Compiles the experiment's overhead lines and the sent code as Job.cs; returns the program,
		/// or null on a compile error, and the compiler's own output.
		/// </summary>
		byte[] Compile(string experiment, Ticket t, out string output)
		{
			string dir = Path.Combine(Path.GetTempPath(), "ellelia-job-" + t.Id);
			Directory.CreateDirectory(dir);
			try
			{
				StringBuilder source = new StringBuilder();
				for (int i = 0; i < (int)overhead[experiment]; i++)
					source.Append("// ").Append(experiment).Append(" line ").Append(i + 1).Append('\n');
				source.Append(t.Code);
				File.WriteAllText(Path.Combine(dir, "Job.cs"), source.ToString());

				ProcessStartInfo start = new ProcessStartInfo("mcs", "-target:library -out:Program.dll Job.cs");
				start.WorkingDirectory = dir;
				start.UseShellExecute = false;
				start.RedirectStandardOutput = true;
				start.RedirectStandardError = true;
				StringBuilder text = new StringBuilder();
				Process mcs = new Process();
				mcs.StartInfo = start;
				DataReceivedEventHandler collect = delegate(object sender, DataReceivedEventArgs e)
				{
					if (e.Data != null)
						lock (text)
							text.Append(e.Data).Append('\n');
				};
				mcs.OutputDataReceived += collect;
				mcs.ErrorDataReceived += collect;
				mcs.Start();
				mcs.BeginOutputReadLine();
				mcs.BeginErrorReadLine();
				mcs.WaitForExit();
				lock (text)
					output = text.ToString();
				return mcs.ExitCode == 0 ? File.ReadAllBytes(Path.Combine(dir, "Program.dll")) : null;
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
