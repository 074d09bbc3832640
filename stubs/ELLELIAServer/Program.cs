// Stand-in for the ELLELIA experiment service and ticket server, the two SOAP web services of the
// ELLELIA remote lab. It serves both over HTTP on 127.0.0.1 at the paths of the job view's default
// addresses, SOAP 1.1 document/literal, with errors sent back as SOAP faults.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace ELLELIAServer
{
	public class Program
	{
		const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
		const string ServiceNamespace = "http://tempuri.org/";
		const string ExperimentServicePath = "/dclv2/dclexperimentservice/dclexperimentservice.asmx";
		const string TicketServerPath = "/dclv2/dclticketserver/dclticketserver.asmx";

		/// <summary>
		/// ELLELIAServer.exe PORT [SETTINGS-FILE]; the settings default to ELLELIAServer.conf beside
		/// the program.
		/// </summary>
		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: ELLELIAServer.exe PORT [SETTINGS-FILE]");
				Environment.Exit(2);
			}
			string settings = args.Length > 1 ? args[1]
				: Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ELLELIAServer.conf");
			Lab lab = new Lab(settings);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
			listener.Start();
			Console.WriteLine("ELLELIA services stand-in listening on http://127.0.0.1:" + args[0] + "/dclv2/");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Serve(lab, context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
				}
			}
		}

		static void Serve(Lab lab, HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.ToLowerInvariant();
			if (context.Request.HttpMethod != "POST" || (path != ExperimentServicePath && path != TicketServerPath))
			{
				context.Response.StatusCode = 404;
				context.Response.Close();
				return;
			}
			string response;
			int status = 200;
			string method = "?";
			try
			{
				XmlDocument request = new XmlDocument();
				request.Load(context.Request.InputStream);
				XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
				ns.AddNamespace("soap", SoapNamespace);
				XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
				method = call.LocalName;
				response = Respond(method, Call(lab, path == ExperimentServicePath, call));
			}
			catch (LabException e)
			{
				status = 500;
				response = Fault(e.Message);
			}
			catch (Exception e)
			{
				status = 500;
				response = Fault("Server error in " + method + ": " + e.Message);
			}
			Console.WriteLine(method + " -> " + status);
			byte[] body = Encoding.UTF8.GetBytes(response);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		static string Arg(XmlElement call, string name)
		{
			foreach (XmlNode node in call.ChildNodes)
				if (node is XmlElement && node.LocalName == name)
					return node.InnerText;
			return null;
		}

		/// <summary>
		/// Calls the lab; returns the response's elements as name and value pairs.
		/// </summary>
		static object[] Call(Lab lab, bool experimentService, XmlElement call)
		{
			string m = call.LocalName;
			string result = m + "Result";
			if (experimentService)
				switch (m)
				{
					case "ListExperiments": return new object[] { result, lab.ListExperiments() };
					case "GetQueueofExperiment": return new object[] { result, lab.GetQueueofExperiment(Arg(call, "experiment")) };
					case "UseExperiment": lab.UseExperiment(Arg(call, "ticket"), Arg(call, "experiment"), Arg(call, "code")); return new object[0];
					case "GetExperimentStatus": return new object[] { result, lab.GetExperimentStatus(Arg(call, "ticket")) };
					case "GetQueueTime": return new object[] { result, lab.GetQueueTime(Arg(call, "ticket")) };
					case "GetExperimentTypeofTicket": return new object[] { result, lab.GetExperimentTypeofTicket(Arg(call, "ticket")) };
					case "CancelExperiment": lab.CancelExperiment(Arg(call, "ticket")); return new object[0];
					case "GetResultList": return new object[] { result, lab.GetResultList(Arg(call, "ticket")) };
					case "GetResultType": return new object[] { result, lab.GetResultType(Arg(call, "name")) };
					case "GetStringResult": return new object[] { result, lab.GetStringResult(Arg(call, "ticket"), Arg(call, "name")) };
					case "GetResult": return new object[] { result, lab.GetResult(Arg(call, "ticket"), Arg(call, "name")) };
				}
			else
				switch (m)
				{
					case "GetNewTicket": return new object[] { result, lab.GetNewTicket(Arg(call, "login"), Arg(call, "password")) };
					case "GetTicketList":
						bool jobFinished;
						string[] list = lab.GetTicketList(Arg(call, "login"), Arg(call, "password"), out jobFinished);
						return new object[] { result, list, "jobFinished", jobFinished };
					case "CheckTicket": return new object[] { result, lab.CheckTicket(Arg(call, "ticket")) };
					case "FreeTicket": lab.FreeTicket(Arg(call, "ticket")); return new object[0];
					case "GetUsageStart": return new object[] { result, lab.GetUsageStart(Arg(call, "ticket")) };
				}
			throw new LabException("Unknown method: " + m);
		}

		static string Envelope(string body)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace +
				"\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>" +
				body + "</soap:Body></soap:Envelope>";
		}

		static string Respond(string method, object[] parts)
		{
			StringBuilder body = new StringBuilder();
			body.Append('<').Append(method).Append("Response xmlns=\"").Append(ServiceNamespace).Append("\">");
			for (int i = 0; i < parts.Length; i += 2)
			{
				body.Append('<').Append(parts[i]).Append('>');
				object value = parts[i + 1];
				if (value is string[])
					foreach (string s in (string[])value)
						body.Append("<string>").Append(SecurityElement.Escape(s)).Append("</string>");
				else if (value is byte[])
					body.Append(Convert.ToBase64String((byte[])value));
				else if (value is bool)
					body.Append((bool)value ? "true" : "false");
				else
					body.Append(SecurityElement.Escape(Convert.ToString(value)));
				body.Append("</").Append(parts[i]).Append('>');
			}
			body.Append("</").Append(method).Append("Response>");
			return Envelope(body.ToString());
		}

		static string Fault(string message)
		{
			return Envelope("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" +
				SecurityElement.Escape(message) + "</faultstring></soap:Fault>");
		}
	}
}
