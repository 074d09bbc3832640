/*
 * Result event that carries a compile job's raw output together with the CompilerOutputItems
 * parsed from it. Both values are fixed at construction.
 */
namespace SyroBex.Events
{
	using SyroBex;

	/// <summary>
	/// Represents a ResultEvent of the type 'CompilerResult'
	/// </summary>
	public class CompilerResultEvent : ResultEvent {
		private string fullText;
		private CompilerOutputItem[] compilerMessages;
		public CompilerResultEvent(string name, string type, string ticket, CompilerOutputItem[] compilerMessages, string fullText) : base(name,type,ticket) {
			this.compilerMessages = compilerMessages;
			this.fullText = fullText;
		}

        
		public string FullText {get{return fullText;}}
		public CompilerOutputItem[] CompilerMessages {get{return compilerMessages;}}
	}
}
