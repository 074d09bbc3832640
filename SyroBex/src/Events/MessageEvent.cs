using System;

namespace SyroBex.Events
{
	/// <summary>
	/// represents a log message of the job view
	/// </summary>
	public class MessageEvent : EventArgs {
		private string message;
		public MessageEvent(string message) {
			this.message = message;
		}
		public string Message {get {return message;}}
	}
}
