// Stand-in for the main window of Visual Studio .NET: command bars on top, documents as editable
// text panes, tool windows on the right, the Output window, Task List and web browser below.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ELLELIA.Tests")]

namespace EnvDTE
{
	/// <summary>
	/// The web browser here is a read-only text box, so a page shown in it appears only as the text
	/// set on it, never rendered as in Visual Studio's browser.
	/// </summary>
	class HostWindow : Form
	{
		internal readonly ToolStripPanel bars = new ToolStripPanel();
		internal readonly TabControl documents = new TabControl();
		internal readonly Panel tools = new Panel();
		internal readonly TabControl bottom = new TabControl();
		internal readonly TabControl panes = new TabControl();
		internal readonly ListView tasks = new ListView();
		internal readonly TextBox browser = new TextBox();
		readonly _DTE dte;
		Window activeDocument;

		public HostWindow(_DTE dte)
		{
			this.dte = dte;
			Text = "Microsoft Development Environment (stand-in)";
			Size = new Size(1000, 700);

			documents.Dock = DockStyle.Fill;
			documents.SelectedIndexChanged += new EventHandler(documents_SelectedIndexChanged);
			tools.Dock = DockStyle.Right;
			tools.Width = 320;
			tools.Visible = false;
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 200;
			panes.Dock = DockStyle.Fill;
			AddPage(bottom, "Output", panes);
			tasks.Dock = DockStyle.Fill;
			tasks.View = View.Details;
			tasks.FullRowSelect = true;
			tasks.Columns.Add("Description", 500, HorizontalAlignment.Left);
			tasks.Columns.Add("File", 150, HorizontalAlignment.Left);
			tasks.Columns.Add("Line", 60, HorizontalAlignment.Left);
			tasks.DoubleClick += new EventHandler(tasks_DoubleClick);
			AddPage(bottom, "Task List", tasks);
			browser.Dock = DockStyle.Fill;
			browser.ReadOnly = true;
			AddPage(bottom, "Web Browser", browser);
			bars.Dock = DockStyle.Top;

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("File");
			file.DropDownItems.Add("Close Document", null, new EventHandler(closeDocument_Click));
			file.DropDownItems.Add("Exit", null, delegate { Close(); });
			menu.Items.Add(file);

			Controls.Add(documents);
			Controls.Add(new Splitter { Dock = DockStyle.Right });
			Controls.Add(tools);
			Controls.Add(new Splitter { Dock = DockStyle.Bottom });
			Controls.Add(bottom);
			Controls.Add(bars);
			Controls.Add(menu);
			MainMenuStrip = menu;
			CreateHandle();
		}

		internal static TabPage AddPage(TabControl tabs, string caption, Control content)
		{
			TabPage page = new TabPage(caption);
			content.Dock = DockStyle.Fill;
			page.Controls.Add(content);
			tabs.TabPages.Add(page);
			return page;
		}

		/// <summary>
		/// Runs the action on the window's thread, as COM marshals calls into the real host.
		/// </summary>
		internal object Ui(Func<object> action)
		{
			return InvokeRequired ? Invoke(action) : action();
		}

		internal void Ui(MethodInvoker action)
		{
			if (InvokeRequired)
				Invoke(action);
			else
				action();
		}

		internal Window ActiveDocumentWindow
		{
			get
			{
				int i = documents.SelectedIndex;
				return i < 0 || i >= documents.TabPages.Count ? null : (Window)documents.TabPages[i].Tag;
			}
		}

		internal Window OpenDocument(string caption, string text)
		{
			TextBox box = new TextBox();
			box.Multiline = true;
			box.WordWrap = false;
			box.AcceptsTab = true;
			box.AcceptsReturn = true;
			box.ScrollBars = ScrollBars.Both;
			box.HideSelection = false;
			box.Font = new Font(FontFamily.GenericMonospace, 10);
			box.Text = text;
			TabPage page = AddPage(documents, caption, box);
			Window window = new Window(dte, caption, page, documents);
			window.document = new Document(dte, window, box);
			page.Tag = window;
			window.Activate();
			documents_SelectedIndexChanged(this, EventArgs.Empty);
			return window;
		}

		void documents_SelectedIndexChanged(object sender, EventArgs e)
		{
			Window lost = activeDocument;
			activeDocument = ActiveDocumentWindow;
			if (activeDocument != null && activeDocument != lost)
				dte.events.windowEvents.RaiseActivated(activeDocument, lost);
		}

		void closeDocument_Click(object sender, EventArgs e)
		{
			CloseActiveDocument();
		}

		internal void CloseActiveDocument()
		{
			Window closing = ActiveDocumentWindow;
			if (closing == null)
				return;
			dte.events.windowEvents.RaiseClosing(closing);
			activeDocument = null;
			TabPage page = (TabPage)closing.page;
			// Mono's TabControl throws when the removed page still holds the focused editor, so the
			// editor is taken out first.
			page.Controls.Clear();
			documents.TabPages.Remove(page);
		}

		void tasks_DoubleClick(object sender, EventArgs e)
		{
			if (tasks.SelectedItems.Count == 1)
				dte.events.taskListEvents.RaiseNavigated((TaskItem)tasks.SelectedItems[0].Tag);
		}
	}
}
