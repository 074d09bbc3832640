/*
 * Describes one compiler error or warning: its kind, file, line, column and message.
 * CompilerOutputParser later sets Ticket, shifts Line by the experiment's overhead and may add an
 * ExtraMessage through the setters.
 */
using System;

namespace SyroBex
{
	/// <summary>
	/// represents an output item of the compilation process running on a compile server
	/// </summary>
	public class CompilerOutputItem
	{
		public enum Type {Error, Warning};
		private CompilerOutputItem.Type kind;
		private string ticket;
		private string filename;
		private int line;
		private int column;
		private string message;
		/// <summary>
		/// Stays null unless the next output line matched the pattern's extra-line expression.
		/// </summary>
		private string extraMessage = null;
		
		/// <summary>
		/// Leaves the ticket null; CompilerOutputParser assigns it after matching.
		/// </summary>
		public CompilerOutputItem(CompilerOutputItem.Type kind, string filename, int line, int column, string message) : this(kind, null, filename, line, column, message) {	}
		public CompilerOutputItem(CompilerOutputItem.Type kind, string ticket, string filename, int line, int column, string message)
		{
			this.kind = kind;
			this.ticket = ticket;
			this.filename = filename;
			this.line = line;
			this.column = column;
			this.message = message;
		}


		public Type Kind { get {return kind;} set {kind = value;}}
		public string Ticket { get {return ticket;} set {ticket = value;}}
		public string Filename { get {return filename;} set {filename = value;}}
		public int Line { get {return line;} set {line = value;}}
		public int Column { get {return column;} set {column = value;}}
		public string Message { get {return message;} set {message = value;}}

		/// <summary>
		/// extra message for this compiler output item
		/// </summary>
		public string ExtraMessage 
		{
			get 
			{
				return extraMessage;
			}
			set 
			{
				extraMessage = value;
			}
		}
	}
}
