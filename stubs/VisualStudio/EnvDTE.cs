// Stand-in for the EnvDTE automation model of Visual Studio .NET: the members an add-in calls,
// working for real in one plain host window (HostWindow).
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Office = Microsoft.Office.Core;

namespace EnvDTE
{
	public enum vsCommandStatusTextWanted { vsCommandStatusTextWantedNone = 0, vsCommandStatusTextWantedName = 1, vsCommandStatusTextWantedStatus = 2 }

	[Flags]
	public enum vsCommandStatus { vsCommandStatusUnsupported = 0, vsCommandStatusSupported = 1, vsCommandStatusEnabled = 2, vsCommandStatusLatched = 4, vsCommandStatusNinched = 8, vsCommandStatusInvisible = 16 }

	public enum vsCommandExecOption { vsCommandExecOptionDoDefault = 0, vsCommandExecOptionPromptUser = 1, vsCommandExecOptionDoPromptUser = 2, vsCommandExecOptionShowHelp = 3 }

	public enum vsNavigateOptions { vsNavigateOptionsDefault = 0, vsNavigateOptionsNewWindow = 1 }

	public enum vsTaskPriority { vsTaskPriorityLow = 1, vsTaskPriorityMedium = 2, vsTaskPriorityHigh = 3 }

	public enum vsTaskIcon { vsTaskIconNone = 0, vsTaskIconCompile = 1, vsTaskIconSquiggle = 2, vsTaskIconComment = 3, vsTaskIconShortcut = 4, vsTaskIconUser = 5 }

	public enum vsCommandBarType { vsCommandBarTypePopup = 10, vsCommandBarTypeToolbar = 23, vsCommandBarTypeMenu = 24 }

	public class Constants
	{
		public const string vsWindowKindOutput = "{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}";
		public const string vsWindowKindTaskList = "{4A9B7E51-AA16-11D0-A8C5-00A0C921A4D2}";
	}

	public interface IDTCommandTarget
	{
		void QueryStatus(string CmdName, vsCommandStatusTextWanted NeededText, ref vsCommandStatus StatusOption, ref object CommandText);
		void Exec(string CmdName, vsCommandExecOption ExecuteOption, ref object VariantIn, ref object VariantOut, ref bool Handled);
	}

	public class _DTE
	{
		internal readonly HostWindow window;
		internal readonly Events events = new Events();
		readonly Commands commands;
		readonly Office.CommandBars commandBars = new Office.CommandBars();
		readonly Windows windows;
		readonly ItemOperations itemOperations;

		public _DTE()
		{
			window = new HostWindow(this);
			commands = new Commands(this);
			windows = new Windows(this);
			itemOperations = new ItemOperations(this);
		}

		/// <summary>
		/// The host window, which the start runs.
		/// </summary>
		public Form MainWindow { get { return window; } }

		public Commands Commands { get { return commands; } }
		public Office._CommandBars CommandBars { get { return commandBars; } }
		public Windows Windows { get { return windows; } }
		public ItemOperations ItemOperations { get { return itemOperations; } }
		public Events Events { get { return events; } }
		/// <summary>
		/// This is always 1033 here; Visual Studio reports the locale of its own user interface.
		/// </summary>
		public int LocaleID { get { return 1033; } }

		public Document ActiveDocument
		{
			get
			{
				Window active = (Window)window.Ui(delegate { return window.ActiveDocumentWindow; });
				return active == null ? null : active.document;
			}
		}

		public void Quit()
		{
			window.Ui(delegate { window.Close(); });
		}

		internal Office.CommandBars Bars { get { return commandBars; } }
	}

	public class DTE : _DTE
	{
	}

	public class AddIn
	{
		readonly string progID;
		readonly object addIn;

		public AddIn(string progID, object addIn)
		{
			this.progID = progID;
			this.addIn = addIn;
		}

		public string ProgID { get { return progID; } }
		public object Object { get { return addIn; } }
	}

	public class Commands : IEnumerable
	{
		readonly _DTE dte;
		readonly ArrayList list = new ArrayList();

		internal Commands(_DTE dte)
		{
			this.dte = dte;
		}

		public IEnumerator GetEnumerator()
		{
			return ((ArrayList)list.Clone()).GetEnumerator();
		}

		/// <summary>
		/// Only the full name (ProgID.Name) and the button text are kept; the tooltip, bitmap, MSO
		/// flag, context GUIDs and disabled flags are ignored, while Visual Studio uses them.
		/// </summary>
		public Command AddNamedCommand(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, int Bitmap, ref object[] ContextUIGUIDs, int vsCommandDisabledFlagsValue)
		{
			Command command = new Command(dte, this, AddInInstance, AddInInstance.ProgID + "." + Name, ButtonText);
			list.Add(command);
			return command;
		}

		/// <summary>
		/// Only a full command name matches here and ID is ignored; Visual Studio also accepts a
		/// numeric index.
		/// </summary>
		public Command Item(object index, int ID)
		{
			foreach (Command command in list)
				if (command.Name.Equals(index))
					return command;
			throw new ArgumentException("No command " + index);
		}

		/// <summary>
		/// Type, parent bar and position are ignored here: each bar joins the host window's bars
		/// after the earlier ones, where Visual Studio places it under CommandBarParent.
		/// </summary>
		public object AddCommandBar(string Name, vsCommandBarType Type, Office.CommandBar CommandBarParent, int Position)
		{
			return dte.window.Ui(delegate
			{
				Office.CommandBar bar = new Office.CommandBar(Name);
				dte.Bars.bars.Add(bar);
				dte.window.bars.Join(bar.strip, dte.Bars.bars.Count - 1);
				return bar;
			});
		}

		public void RemoveCommandBar(object CommandBar)
		{
			Office.CommandBar bar = (Office.CommandBar)CommandBar;
			dte.window.Ui(delegate { dte.window.bars.Controls.Remove(bar.strip); });
			dte.Bars.bars.Remove(bar);
		}

		internal void Remove(Command command)
		{
			list.Remove(command);
		}
	}

	public class Command
	{
		readonly _DTE dte;
		readonly Commands commands;
		readonly AddIn addIn;
		readonly string name;
		readonly string buttonText;

		internal Command(_DTE dte, Commands commands, AddIn addIn, string name, string buttonText)
		{
			this.dte = dte;
			this.commands = commands;
			this.addIn = addIn;
			this.name = name;
			this.buttonText = buttonText;
		}

		public string Name { get { return name; } }

		public void Delete()
		{
			commands.Remove(this);
		}

		/// <summary>
		/// A button on the bar that asks the add-in's QueryStatus, then calls its Exec.
		/// </summary>
		public object AddControl(object Owner, int Position)
		{
			return dte.window.Ui(delegate { return ((Office.CommandBar)Owner).Add(buttonText, Position, new EventHandler(Run)); });
		}

		void Run(object sender, EventArgs e)
		{
			IDTCommandTarget target = (IDTCommandTarget)addIn.Object;
			vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
			object text = null;
			target.QueryStatus(name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
			if ((status & vsCommandStatus.vsCommandStatusEnabled) == 0)
				return;
			object varIn = null, varOut = null;
			bool handled = false;
			target.Exec(name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
		}
	}

	public class Windows
	{
		readonly _DTE dte;
		readonly Window output;
		readonly Window taskList;

		internal Windows(_DTE dte)
		{
			this.dte = dte;
			HostWindow w = dte.window;
			output = new Window(dte, "Output", w.bottom.TabPages[0], w.bottom);
			output.obj = new OutputWindow(dte);
			taskList = new Window(dte, "Task List", w.bottom.TabPages[1], w.bottom);
			taskList.obj = new TaskList(dte);
		}

		/// <summary>
		/// Only the Output and Task List kinds are known here and anything else throws
		/// ArgumentException; Visual Studio accepts other window kinds and numeric indexes too.
		/// </summary>
		public Window Item(object index)
		{
			if (Constants.vsWindowKindOutput.Equals(index))
				return output;
			if (Constants.vsWindowKindTaskList.Equals(index))
				return taskList;
			throw new ArgumentException("No window " + index);
		}

		/// <summary>
		/// Creates the control class named by ProgID (its ProgId attribute or full name) in a hidden
		/// tool window.
		/// </summary>
		public Window CreateToolWindow(AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj)
		{
			Type type = FindType(ProgID);
			if (type == null)
				throw new ArgumentException("No class " + ProgID);
			object[] created = new object[1];
			Window window = (Window)dte.window.Ui(delegate
			{
				Control control = (Control)Activator.CreateInstance(type);
				created[0] = control;
				Panel panel = dte.window.tools;
				Label title = new Label();
				title.Text = Caption;
				title.Dock = DockStyle.Top;
				control.Dock = DockStyle.Fill;
				panel.Controls.Add(control);
				panel.Controls.Add(title);
				return new Window(dte, Caption, panel, null);
			});
			DocObj = created[0];
			return window;
		}

		public static Type FindType(string progID)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type == null)
						continue;
					ProgIdAttribute id = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
					if (type.FullName == progID || (id != null && id.Value == progID))
						return type;
				}
			}
			return null;
		}
	}

	public class Window
	{
		readonly _DTE dte;
		readonly string caption;
		internal readonly Control page;
		readonly TabControl tabs;
		internal Document document;
		internal object obj;

		internal Window(_DTE dte, string caption, Control page, TabControl tabs)
		{
			this.dte = dte;
			this.caption = caption;
			this.page = page;
			this.tabs = tabs;
		}

		public string Caption { get { return caption; } }
		public Document Document { get { return document; } }
		public object Object { get { return obj; } }

		public bool Visible
		{
			get { return (bool)dte.window.Ui(delegate { return tabs == null ? page.Visible : tabs.SelectedTab == page; }); }
			// Setting false on a tabbed window does nothing here, whereas Visual Studio hides the
			// window.
			set { dte.window.Ui(delegate { if (tabs == null) page.Visible = value; else if (value) tabs.SelectedTab = (TabPage)page; }); }
		}

		public void Activate()
		{
			Visible = true;
		}
	}

	public class Document
	{
		readonly _DTE dte;
		readonly Window window;
		internal readonly TextBox box;

		internal Document(_DTE dte, Window window, TextBox box)
		{
			this.dte = dte;
			this.window = window;
			this.box = box;
		}

		public Window ActiveWindow { get { return window; } }

		public object Object(string ModelKind)
		{
			return ModelKind == "TextDocument" ? new TextDocument(this) : null;
		}

		public bool ReadOnly
		{
			get { return (bool)Ui(delegate { return box.ReadOnly; }); }
			set { Ui(delegate { box.ReadOnly = value; return null; }); }
		}

		internal object Ui(Func<object> action)
		{
			return dte.window.Ui(action);
		}

		/// <summary>
		/// The index in the text of a 1-based line and character offset.
		/// </summary>
		internal int IndexOf(int line, int offset)
		{
			string text = box.Text;
			int index = 0;
			for (int i = 1; i < line; i++)
			{
				int next = text.IndexOf('\n', index);
				if (next < 0)
					break;
				index = next + 1;
			}
			int end = text.IndexOf('\n', index);
			if (end < 0)
				end = text.Length;
			else if (end > index && text[end - 1] == '\r')
				end--;
			return Math.Min(index + Math.Max(offset, 1) - 1, end);
		}

		internal int LineCount
		{
			get { return box.Text.Split('\n').Length; }
		}
	}

	public class TextDocument
	{
		readonly Document document;

		internal TextDocument(Document document)
		{
			this.document = document;
		}

		public TextSelection Selection { get { return new TextSelection(document); } }
		public TextPoint StartPoint { get { return new TextPoint(document, 1); } }
		/// <summary>
		/// This end point keeps only the last line's number, so Insert on its edit point goes
		/// before that line's first character: for "a\nb", Insert("x") gives "a\nxb", where Visual
		/// Studio would append after all the text.
		/// </summary>
		public TextPoint EndPoint { get { return new TextPoint(document, (int)document.Ui(delegate { return document.LineCount; })); } }
	}

	public class TextPoint
	{
		readonly Document document;
		readonly int line;

		internal TextPoint(Document document, int line)
		{
			this.document = document;
			this.line = line;
		}

		public int Line { get { return line; } }

		public EditPoint CreateEditPoint()
		{
			return new EditPoint(document, line);
		}
	}

	public class EditPoint
	{
		readonly Document document;
		readonly int line;

		internal EditPoint(Document document, int line)
		{
			this.document = document;
			this.line = line;
		}

		public void Insert(string Text)
		{
			document.Ui(delegate
			{
				TextBox box = document.box;
				box.Text = box.Text.Insert(document.IndexOf(line, 1), Text);
				return null;
			});
		}
	}

	public class TextSelection
	{
		readonly Document document;

		internal TextSelection(Document document)
		{
			this.document = document;
		}

		public string Text
		{
			get { return (string)document.Ui(delegate { return document.box.SelectedText; }); }
		}

		public void SelectAll()
		{
			// Mono's SelectAll selects nothing while the box has the focus; Select over the whole text does.
			document.Ui(delegate { document.box.Select(0, document.box.Text.Length); return null; });
		}

		/// <summary>
		/// Extend is ignored here and in MoveToLineAndOffset, so the caret just moves; Visual
		/// Studio extends the selection when it is true.
		/// </summary>
		public void StartOfDocument(bool Extend)
		{
			document.Ui(delegate { document.box.Select(0, 0); return null; });
		}

		/// <summary>
		/// Moves the caret to a 1-based line and character offset.
		/// </summary>
		public void MoveToLineAndOffset(int Line, int Offset, bool Extend)
		{
			document.Ui(delegate
			{
				TextBox box = document.box;
				box.Select(document.IndexOf(Line, Offset), 0);
				box.ScrollToCaret();
				box.Focus();
				return null;
			});
		}
	}

	public class ItemOperations
	{
		readonly _DTE dte;

		internal ItemOperations(_DTE dte)
		{
			this.dte = dte;
		}

		/// <summary>
		/// Shows the address in the Web Browser pane; no page is drawn.
		/// </summary>
		public Window Navigate(string URL, vsNavigateOptions Options)
		{
			HostWindow w = dte.window;
			Window browser = new Window(dte, "Web Browser", w.bottom.TabPages[2], w.bottom);
			w.Ui(delegate { w.browser.Text = URL; });
			browser.Visible = true;
			return browser;
		}

		/// <summary>
		/// Opens the file as a text document.
		/// </summary>
		public Window OpenFile(string FileName, string ViewKind)
		{
			string text = System.IO.File.ReadAllText(FileName);
			return (Window)dte.window.Ui(delegate { return dte.window.OpenDocument(System.IO.Path.GetFileName(FileName), text); });
		}

		/// <summary>
		/// Opens an empty text document of that name; "General\Text File" is the only template.
		/// </summary>
		public Window NewFile(string Item, string Name, string ViewKind)
		{
			if (Item != @"General\Text File")
				throw new ArgumentException("No template " + Item);
			return (Window)dte.window.Ui(delegate { return dte.window.OpenDocument(Name, ""); });
		}
	}

	public class OutputWindow
	{
		readonly OutputWindowPanes panes;

		internal OutputWindow(_DTE dte)
		{
			panes = new OutputWindowPanes(dte);
		}

		public OutputWindowPanes OutputWindowPanes { get { return panes; } }
	}

	public class OutputWindowPanes
	{
		readonly _DTE dte;

		internal OutputWindowPanes(_DTE dte)
		{
			this.dte = dte;
		}

		public OutputWindowPane Add(string Name)
		{
			return (OutputWindowPane)dte.window.Ui(delegate
			{
				TextBox box = new TextBox();
				box.Multiline = true;
				box.ReadOnly = true;
				box.ScrollBars = ScrollBars.Both;
				HostWindow.AddPage(dte.window.panes, Name, box);
				return new OutputWindowPane(dte, box);
			});
		}
	}

	public class OutputWindowPane
	{
		readonly _DTE dte;
		readonly TextBox box;

		internal OutputWindowPane(_DTE dte, TextBox box)
		{
			this.dte = dte;
			this.box = box;
		}

		public void OutputString(string Text)
		{
			dte.window.Ui(delegate { box.AppendText(Text.Replace("\n", Environment.NewLine)); });
		}
	}

	public class TaskList
	{
		readonly TaskItems items;

		internal TaskList(_DTE dte)
		{
			items = new TaskItems(dte);
		}

		public TaskItems TaskItems { get { return items; } }
	}

	public class TaskItems : IEnumerable
	{
		readonly _DTE dte;

		internal TaskItems(_DTE dte)
		{
			this.dte = dte;
		}

		/// <summary>
		/// Subcategory, priority, icon and the checkable, user-delete and flush flags are ignored
		/// here; Visual Studio uses them in its Task List.
		/// </summary>
		public TaskItem Add(string Category, string SubCategory, string Description, vsTaskPriority Priority, object Icon, bool Checkable, string File, int Line, bool CanUserDelete, bool FlushItem)
		{
			return (TaskItem)dte.window.Ui(delegate
			{
				ListViewItem row = new ListViewItem(new string[] { Description, File, Line.ToString() });
				TaskItem item = new TaskItem(dte, row, Category, Description, File, Line);
				row.Tag = item;
				dte.window.tasks.Items.Add(row);
				return item;
			});
		}

		public IEnumerator GetEnumerator()
		{
			return ((ArrayList)dte.window.Ui(delegate
			{
				ArrayList list = new ArrayList();
				foreach (ListViewItem row in dte.window.tasks.Items)
					list.Add(row.Tag);
				return list;
			})).GetEnumerator();
		}
	}

	public class TaskItem
	{
		readonly _DTE dte;
		readonly ListViewItem row;
		readonly string category;
		readonly string description;
		readonly string fileName;
		readonly int line;

		internal TaskItem(_DTE dte, ListViewItem row, string category, string description, string fileName, int line)
		{
			this.dte = dte;
			this.row = row;
			this.category = category;
			this.description = description;
			this.fileName = fileName;
			this.line = line;
		}

		public string Category { get { return category; } }
		public string Description { get { return description; } }
		public string FileName { get { return fileName; } }
		public int Line { get { return line; } }

		public void Delete()
		{
			dte.window.Ui(delegate { row.Remove(); });
		}
	}

	public delegate void _dispTaskListEvents_TaskNavigatedEventHandler(TaskItem TaskItem, ref bool NavigateHandled);
	public delegate void _dispWindowEvents_WindowClosingEventHandler(Window Window);
	public delegate void _dispWindowEvents_WindowActivatedEventHandler(Window GotFocus, Window LostFocus);

	public class Events
	{
		internal readonly TaskListEvents taskListEvents = new TaskListEvents();
		internal readonly WindowEvents windowEvents = new WindowEvents();

		/// <summary>
		/// The filter is ignored here, and get_WindowEvents ignores WindowFilter, so each handler
		/// gets the events of every item or window.
		/// </summary>
		public TaskListEvents get_TaskListEvents(string Filter)
		{
			return taskListEvents;
		}

		public WindowEvents get_WindowEvents(Window WindowFilter)
		{
			return windowEvents;
		}
	}

	public class TaskListEvents
	{
		public event _dispTaskListEvents_TaskNavigatedEventHandler TaskNavigated;

		internal void RaiseNavigated(TaskItem item)
		{
			// The handled flag is dropped: in Visual Studio an unhandled navigation opens the
			// item's file at its line, which this method does not do.
			bool handled = false;
			if (TaskNavigated != null)
				TaskNavigated(item, ref handled);
		}
	}

	public class WindowEvents
	{
		public event _dispWindowEvents_WindowClosingEventHandler WindowClosing;
		public event _dispWindowEvents_WindowActivatedEventHandler WindowActivated;

		internal void RaiseClosing(Window window)
		{
			if (WindowClosing != null)
				WindowClosing(window);
		}

		internal void RaiseActivated(Window gotFocus, Window lostFocus)
		{
			if (WindowActivated != null)
				WindowActivated(gotFocus, lostFocus);
		}
	}
}
