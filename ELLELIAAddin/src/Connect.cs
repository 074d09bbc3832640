/*
 * Adds three commands and their toolbar buttons to the IDE, hosts the job view control in a tool
 * window, and turns that control's events into IDE actions. OnConnection sets up the output pane,
 * the task list and window event subscriptions, the toolbar and the commands. OnStartupComplete
 * then creates the tool window, and Exec and the JobView handlers depend on the toolWindow and
 * JobView fields it sets. Sending a job records which editor window each ticket came from in
 * openCodeWindows. Compiler messages become task list items, kept in addedTaskItems beside their
 * CompilerOutputItem, so that navigating to one can find or reopen the job's code window.
 */
using System;
using Extensibility;
using System.Runtime.InteropServices;
using EnvDTE;
using System.Collections;
using SyroBex;
using System.Reflection;

namespace ELLELIAAddin
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	/// 
	[GuidAttribute("2C37088C-F420-4DCA-B3B4-4C54C4E63DB5"), ProgId("ELLELIAAddin.Connect")]
	public class Connect : Object, Extensibility.IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>
		/// The host names add-in commands "&lt;ProgId&gt;.&lt;short name&gt;", so the full names
		/// built from this prefix are the strings QueryStatus and Exec compare against.
		/// </summary>
		private const string PROG_ID = "ELLELIAAddin.Connect";
		/// <summary>
		/// This must stay declared above COMMAND_OPTIONS: static readonly fields are initialized in
		/// textual order, unlike the const short names, and declaring it later would leave
		/// COMMAND_OPTIONS as just the prefix and a dot.
		/// </summary>
		private static readonly string SHORT_COMMAND_OPTIONS = "ELLELIAAddInOptions";
		public static readonly string COMMAND_EXEC_JOB = PROG_ID + "." + SHORT_COMMAND_EXEC_JOB;
		public static readonly string COMMAND_SHOW_JOB_VIEW = PROG_ID + "." + SHORT_COMMAND_SHOW_JOB_VIEW;
		public static readonly string COMMAND_OPTIONS = PROG_ID + "." + SHORT_COMMAND_OPTIONS;
		private const string SHORT_COMMAND_EXEC_JOB = "ELLELIAAddInExecJob";
		private const string SHORT_COMMAND_SHOW_JOB_VIEW = "ELLELIAAddInShowJobView";
		private const string EXEC_JOB_CAPTION = "Send ELLELIA Job...";
		private const string SHOW_JOB_VIEW_CAPTION = "Show ELLELIA Job View";
		private const string OPTIONS_CAPTION = "ELLELIA Options...";

		private _DTE applicationObject;
		private AddIn addInInstance;
		private Microsoft.Office.Core.CommandBar elleliaToolBar = null;
		private OutputWindow outputWindow = null;
		private OutputWindowPane outputWindowPane = null;
		private TaskListEvents taskListEvents = null;
		private WindowEvents windowsEvents = null;
		/// <summary>
		/// Keys are the TaskItem objects this class added to the task list, and values are the
		/// CompilerOutputItem each one was built from; the whole table is replaced on every
		/// compiler result.
		/// </summary>
		private Hashtable addedTaskItems;
		/// <summary>
		/// Maps a job ticket string to the editor Window showing that job's code, which is either
		/// the window the job was sent from or a read-only copy opened later.
		/// </summary>
		private Hashtable openCodeWindows;
		private Window toolWindow;
		private SyroBex.JobViewControl JobView;

		/// <summary>Implements the constructor for the Add-in object.</summary>
		public Connect()
		{
			
		}
		/// <summary>
		/// Scans every IDE command for an exact full-name match and returns null for a null or
		/// empty name or when nothing matches; OnConnection uses it so a reload does not register a
		/// command twice.
		/// </summary>
		private Command getCommand(string commandName)
		{
			if ((null == commandName) || (commandName.Length == 0))
				return null;
			foreach (Command command in applicationObject.Commands)
			{
				if (commandName.Equals(command.Name))
				{
					return command;
				}
			}
			return null;
		} // end of method getCommand
		/// <summary>
		/// Matches by caption, which OnConnection uses to avoid putting a second button for the
		/// same command on the toolbar.
		/// </summary>
		private Microsoft.Office.Core.CommandBarControl getCommandBarControl(string caption, Microsoft.Office.Core.CommandBar commandBar)
		{
			if ((null == commandBar) || (null == caption) || (caption.Length == 0))
				return null;
			foreach (Microsoft.Office.Core.CommandBarControl commandBarControl in commandBar.Controls)
			{
				if (caption.Equals(commandBarControl.Caption))
				{
					return commandBarControl;
				}
			}
			return null;
		} // end of method getCommandBarControl
		private Microsoft.Office.Core.CommandBar getCommandBar(string name)
		{
			if ((null == name) || (name.Length == 0))
				return null;
			Microsoft.Office.Core._CommandBars commandBars = applicationObject.CommandBars;
			foreach (Microsoft.Office.Core.CommandBar commandBar in commandBars)
			{
				if (name.Equals(commandBar.Name))
				{
					return commandBar;
				}
			}
			return null;
		} // end of method getCommandBar
		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <param term='application'>Root object of the host application.</param>
		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param term='addInInst'>Object representing this Add-in.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			applicationObject = (_DTE)application;
			addInInstance = (AddIn)addInInst;
			addedTaskItems = new Hashtable();
			openCodeWindows = new Hashtable();

			outputWindow = (OutputWindow)applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Object;
			outputWindowPane = outputWindow.OutputWindowPanes.Add("ELLELIA");

			// The empty and null filters subscribe to events from all task list items and all
			// windows; the event objects are kept in fields so that the COM event sources, and
			// with them the handlers, stay alive.
			taskListEvents = applicationObject.Events.get_TaskListEvents("");
			taskListEvents.TaskNavigated += new _dispTaskListEvents_TaskNavigatedEventHandler(taskListEvents_TaskNavigated);
			windowsEvents = applicationObject.Events.get_WindowEvents(null);
			windowsEvents.WindowClosing += new _dispWindowEvents_WindowClosingEventHandler(windowsEvents_WindowClosing);
			windowsEvents.WindowActivated += new _dispWindowEvents_WindowActivatedEventHandler(windowsEvents_WindowActivated);

			// A toolbar left by an earlier load is reused, and it is created only if it is absent.
			elleliaToolBar = getCommandBar("Distributed Control Lab");
			if (elleliaToolBar == null)
				elleliaToolBar = (Microsoft.Office.Core.CommandBar)applicationObject.Commands.AddCommandBar("Distributed Control Lab", vsCommandBarType.vsCommandBarTypeToolbar, null, 1);
			// These arrays are parallel: index i gives a command's short name, its caption and its
			// toolbar position i+1, so Send Job is first and Options third.
			string[] shortNames = { SHORT_COMMAND_EXEC_JOB, SHORT_COMMAND_SHOW_JOB_VIEW, SHORT_COMMAND_OPTIONS };
			string[] captions = { EXEC_JOB_CAPTION, SHOW_JOB_VIEW_CAPTION, OPTIONS_CAPTION };
			object[] contextGUIDS = new object[] { };
			for (int i = 0; i < shortNames.Length; i++)
			{
				Command command = getCommand(PROG_ID + "." + shortNames[i]);
				if (command == null)
					command = applicationObject.Commands.AddNamedCommand(addInInstance, shortNames[i], captions[i], captions[i], true, 0, ref contextGUIDS,
						(int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
				// The button check is separate from the command check, so a command that already
				// exists but has lost its button still gets one.
				if (getCommandBarControl(captions[i], elleliaToolBar) == null)
					command.AddControl(elleliaToolBar, i + 1);
			}
		}

		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
		}

		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref System.Array custom){}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref System.Array custom)
		{
			// The tool window is created only here, so Exec and the control's event handlers
			// assume startup has completed.
			RegisterToolWindow();
		}
		
		private void RegisterToolWindow()
		{
			// MAGIC MAGIC code which increments a internal static counter of the
			// .NET framework. This avoids an Exception "registering a control BLA
			// while another process is still running"
			Type type=typeof(System.Windows.Forms.Control);
			type=type.GetNestedType("ActiveXImpl",BindingFlags.Static | BindingFlags.NonPublic);
			FieldInfo info=type == null ? null : type.GetField("globalActiveXCount",BindingFlags.Static | BindingFlags.NonPublic);
			// Reflection into a non-public framework field: this bumps the static ActiveXImpl
			// counter so that hosting the job view control as an ActiveX tool window does not
			// throw. A framework without that field (Mono hosts no ActiveX) is left as it is.
			if (info != null)
				info.SetValue(null,(int)info.GetValue(null)+1);

			// Now we create the SyroBex UI
			object controlObject = null;

			// If the first call throws NotImplementedException, the same call is made once more
			// and the message goes to the trace output; an exception from that second call
			// propagates.
			try
			{
				toolWindow = applicationObject.Windows.CreateToolWindow(addInInstance,"SyroBex.JobViewControl", "ELLELIA Job View", "{9AB4CE8C-CD6E-49b2-82E0-4D6F20E173AA}", ref controlObject);
			}
			catch(System.NotImplementedException ex)
			{
				toolWindow = applicationObject.Windows.CreateToolWindow(addInInstance, "SyroBex.JobViewControl", "ELLELIA Job View", "{9AB4CE8C-CD6E-49b2-82E0-4D6F20E173AA}", ref controlObject);
				System.Diagnostics.Trace.WriteLine(ex.Message);
			}

			// CreateToolWindow hands back the hosted control instance through the ref argument,
			// and the cast requires it to be a JobViewControl.
			JobView = (JobViewControl)controlObject;
			
			JobView.LogMessage                          += new LogMessageEventHandler(JobView_LogMessage);
			
			JobView.SendJobClicked						+= new EventHandler(JobView_SendJobClicked);
			JobView.ShowStringResultClicked				+= new StringResultEventHandler(JobView_ShowStringResultClicked);
			JobView.ShowWebResultClicked				+= new WebResultEventHandler(JobView_ShowWebResultClicked);
			JobView.ShowCompilerResultClicked			+= new CompilerResultEventHandler(JobView_ShowCompilerResultClicked);

			// load settings and experiments
				JobView.loadConfiguration();
		}

		public void OnBeginShutdown(ref System.Array custom)
		{
			// Dropping the reference and forcing a collection lets the hosted control be released
			// before the host shuts down.
			JobView = null;
			
			System.GC.Collect();
		}

		/// <summary>
		/// Status is set only for this add-in's three commands and only when no text is requested;
		/// for other commands, or for text queries, it is left unchanged.
		/// </summary>
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
			{
				if (commandName.Equals(COMMAND_EXEC_JOB) ||
					commandName.Equals(COMMAND_SHOW_JOB_VIEW) ||
					commandName.Equals(COMMAND_OPTIONS))
				{
					status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
				}
			}
		}
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			// Starting at false lets other command names and non-default execute options fall
			// through to the host.
			handled = false;
			if(executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				if(commandName == COMMAND_EXEC_JOB)
				{
					toolWindow.Visible = true;
					JobView.startUpdateProcess();
					// Passing this as the sender makes the handler call sendJob with false, while
					// a click inside the control passes the control as sender and sendJob gets
					// true.
					JobView_SendJobClicked(this, null);
					handled = true;
				}
				else if(commandName == COMMAND_SHOW_JOB_VIEW)
				{
					toolWindow.Visible = true;
					JobView.startUpdateProcess();
					handled = true;
				}
				else if(commandName == COMMAND_OPTIONS)
				{
					JobView.showOptions();
					handled = true;
				}
			}
		}

		private void JobView_LogMessage(object sender, SyroBex.Events.MessageEvent e)
		{
			LoggingManager.log(e.Message,outputWindowPane);
		}

		private void JobView_SendJobClicked(object sender, System.EventArgs e)
		{
			if(applicationObject.ActiveDocument !=null)  
			{
				Document doc = applicationObject.ActiveDocument;
				Window window = doc.ActiveWindow;
            
				if(window !=null)  
				{
					EnvDTE.TextDocument txtDoc = (EnvDTE.TextDocument)doc.Object("TextDocument");
					if(txtDoc !=null)  
					{
						// Selecting all and reading the selection yields the whole document text,
						// and the caret is then returned to the start of the document.
						txtDoc.Selection.SelectAll();
						String jobSource = txtDoc.Selection.Text;
						txtDoc.Selection.StartOfDocument(true);
						string ticket;
						if(sender == this)
							ticket = JobView.sendJob(jobSource, false);
						else
							ticket = JobView.sendJob(jobSource, true);
						// A null ticket records nothing; otherwise the ticket is mapped to the
						// source window so that compiler messages and "Code" results for this job
						// lead back to it.
						if(ticket != null)
							openCodeWindows.Add(ticket,window);
					}
				} // end if window != null
			} // end if applicationObject.ActiveDocument != null
		}

		private void JobView_ShowWebResultClicked(object sender, SyroBex.Events.WebResultEvent e)
		{
			applicationObject.ItemOperations.Navigate(e.Url,EnvDTE.vsNavigateOptions.vsNavigateOptionsDefault);
		}

		private void JobView_ShowBinaryResultClicked(object sender, SyroBex.Events.BinaryResultEvent e)
		{
			if (e.Type.Equals("Diagramm"))
			{
			}
			if (e.Type.Equals("Flash"))
			{
			}
		}

		private void JobView_ShowStringResultClicked(object sender, SyroBex.Events.StringResultEvent e)
		{
			Window window = null;
			string name;
			// Only "Code" results reuse the job's recorded window; other result names always open
			// a new document.
			if (e.Name.Equals("Code"))
			{
				name="Job";
				window = (Window)openCodeWindows[e.Ticket];
			}
			else
				name=e.Name;
			if (window == null)
			{
				name +=" " + JobView.getExperimentType(e.Ticket).Name + " "+JobView.getJob(e.Ticket).UsageStart.ToString();
				// The name is built from the result name, the experiment type name and the job
				// start value, and its colons become dots because Windows file names cannot
				// contain colons, so "10:15" turns into "10.15".
				name = name.Replace(":",".");
				window = openNewTextDocument(name,e.Result, true);
				// Only "Code" windows are tracked, so that later navigation and activation can
				// find them by ticket.
				if(window != null && e.Name.Equals("Code"))
					openCodeWindows.Add(e.Ticket,window);
			}
			else
				window.Activate();
		}

		private Window openNewTextDocument(string fileName, string text, bool readOnly)
		{
			Window window = null;
			// The text file template path is localized, so only the German (1031) and US English
			// (1033) locale IDs are handled; any other locale returns null, and callers check for
			// that.
			if (applicationObject.LocaleID == 1031)
			{
				window = applicationObject.ItemOperations.NewFile(@"Allgemein\Textdatei",fileName,"{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
			}
			else if (applicationObject.LocaleID == 1033)
			{
				window = applicationObject.ItemOperations.NewFile(@"General\Text File",fileName,"{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
			}
			else
				return null;
			TextDocument doc = (TextDocument) window.Document.Object("TextDocument");
			EditPoint editPoint = doc.StartPoint.CreateEditPoint();
			editPoint.Insert(text);
			// The text is inserted before the document is made read-only, because a read-only
			// document would refuse the insert.
			window.Document.ReadOnly = readOnly;
			return window;
		}

		/// <summary>
		/// The task item passed in is matched against the stored items by category, description,
		/// line and file name rather than by reference, and the first match wins.
		/// </summary>
		private void taskListEvents_TaskNavigated(EnvDTE.TaskItem TaskItem, ref bool NavigateHandled)
		{
			TaskItem nav = null;
			foreach (TaskItem task in addedTaskItems.Keys)
			{
				if (task.Category == TaskItem.Category &&
					task.Description == TaskItem.Description &&
					task.Line.Equals(TaskItem.Line) &&
					task.FileName == TaskItem.FileName)
				{
					nav = task;
					break;
				}
			}
			if (nav != null)
			{
				CompilerOutputItem coi = (CompilerOutputItem)addedTaskItems[nav];
				Window window = (Window)openCodeWindows[coi.Ticket];
				if (window != null)
				{
					// ok our destination document is already open
					// activate the window with window.Activate();
					// Then change the Selection property of the window
					window.Activate();
					EnvDTE.TextDocument doc = (EnvDTE.TextDocument) window.Document.Object("TextDocument");
					EnvDTE.TextSelection ts = doc.Selection;
					if (coi.Line > doc.EndPoint.Line)
				        ts.MoveToLineAndOffset(doc.EndPoint.Line,0,false);
				    else
				        ts.MoveToLineAndOffset(coi.Line,coi.Column,false); // change text in window
					NavigateHandled = true;
				}
				else
				{
					// destination document cannot be found
					// find the corresponding Result and
					// open a read-only editor window for it
					string txt = JobView.getStringResult(coi.Ticket,"Code");
					string name = "Job "+JobView.getExperimentType(coi.Ticket).Name+" ";
					name +=JobView.getJob(coi.Ticket).UsageStart;
					name = name.Replace(":",".");
					window = openNewTextDocument(name,txt,true);
					if (window != null)
					{
						openCodeWindows.Add(coi.Ticket,window);
						EnvDTE.TextDocument doc = (EnvDTE.TextDocument) window.Document.Object("TextDocument");
						EnvDTE.TextSelection ts = doc.Selection;
						if (coi.Line > doc.EndPoint.Line)
							ts.MoveToLineAndOffset(doc.EndPoint.Line,0,false);
						else
							ts.MoveToLineAndOffset(coi.Line,coi.Column,false); // change text in window
						NavigateHandled = true;
					}
				}
			}
		}

		private void windowsEvents_WindowClosing(EnvDTE.Window Window)
		{
			// Finds the ticket by its window value and removes that entry, so later navigation
			// opens a new copy instead of activating a closed window.
			if (openCodeWindows.ContainsValue(Window))
			{
				string key = null;
				foreach (string str in openCodeWindows.Keys)
					if ((Window)openCodeWindows[str] == Window)
					{
						key = str;
						break;
					}
				if (key != null)
					openCodeWindows.Remove(key);
			}
		}

		private void windowsEvents_WindowActivated(EnvDTE.Window GotFocus, EnvDTE.Window LostFocus)
		{
			// Activating a tracked code window selects that job's "Code" result node in the job
			// tree.
			if (openCodeWindows.ContainsValue(GotFocus))
			{
				foreach (string str in openCodeWindows.Keys)
				{
					if ((Window)openCodeWindows[str] == GotFocus)
					{
						SyroBex.TreeModel.Result res = JobView.getResult(str,"Code");
						if (res!=null)
							JobView.Tree.SelectedNode =res;
						break;
					}
				}
			}
		}

		private void JobView_ShowCompilerResultClicked(object sender, SyroBex.Events.CompilerResultEvent e)
		{
			TaskList taskList = (TaskList)applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindTaskList).Object;
			// Items added for the previous result are deleted first, and a NullReferenceException
			// from one deletion is ignored so that the remaining deletions still run.
			foreach (TaskItem task in addedTaskItems.Keys)
			{
				try 
				{
					if (task!=null)
						task.Delete();
				} 
				catch (System.NullReferenceException)
				{
				}
			}
			addedTaskItems.Clear();
			foreach (SyroBex.CompilerOutputItem coi in e.CompilerMessages)
			{
				// The caption joins the parts, so Message "x", ExtraMessage "y" and Column 5 give
				// "x - y (at column 5)"; a column of 0 adds no suffix.
				string caption = coi.Message;
				if(coi.ExtraMessage!=null)
					caption = caption + " - "+ coi.ExtraMessage;
				if (coi.Column != 0)
					caption = caption +" (at column "+coi.Column+")";
				vsTaskPriority priority;
				// Warnings get medium priority and every other kind gets high priority.
				if (coi.Kind == CompilerOutputItem.Type.Warning)
					priority = vsTaskPriority.vsTaskPriorityMedium;
				else
					priority = vsTaskPriority.vsTaskPriorityHigh;
				// The ticket goes in as the subcategory, and each new item is mapped to its
				// CompilerOutputItem so that TaskNavigated can locate the code.
				TaskItem item = taskList.TaskItems.Add("BuildCompile",e.Ticket,caption,priority,vsTaskIcon.vsTaskIconCompile,false,coi.Filename,coi.Line, true, true);
				addedTaskItems.Add(item,coi);
			}
			applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindTaskList).Visible = true;
		}
	}
}
