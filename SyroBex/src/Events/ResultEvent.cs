using System;

namespace SyroBex.Events
{
	/// <summary>
	/// the superclass of all ResultEvents send via a TicketServer method
	/// </summary>
	public abstract class ResultEvent : EventArgs {

		/// <summary>
		/// Name, type and ticket are fixed when the event is built; subclasses only add the result
		/// payload.
		/// </summary>
		private string name;
		private string type;
		private string ticket;

		public ResultEvent(string name, string type, string ticket)  {
			this.name = name;
			this.type = type;
			this.ticket = ticket;
		}		

		public string Name {get {return name;}}
		public string Type {get {return type;}}
        public string Ticket { get { return ticket; } }
	}


	/// <summary>
	/// represents a ResultEvent with a binary result
	/// </summary>
	public class BinaryResultEvent : ResultEvent {
		private byte[] result;
		public BinaryResultEvent(string name, string type, string ticket, byte[] result) : base(name,type,ticket) {
			this.result = result;
		}
		/// <summary>
		/// Returns the stored array itself, so changes made by a handler are seen by every other
		/// holder of this event.
		/// </summary>
		public byte[] Result {get {return result;}}
	}


	/// <summary>
	/// represents a ResultEvent with a text result
	/// </summary>
	public class StringResultEvent : ResultEvent {
		private string result;
		public StringResultEvent(string name, string type, string ticket, string result) : base(name,type,ticket) {
			this.result = result;
		}
		public string Result {get {return result;}}
	}


	/// <summary>
	/// represents a ResultEvent whose result is shown in a web page
	/// </summary>
	public class WebResultEvent : ResultEvent {
		private string url;
		public WebResultEvent(string name, string type, string ticket, string url) : base(name,type,ticket) {
			this.url = url;
		}
		public string Url {get {return url;}}
	}
}
