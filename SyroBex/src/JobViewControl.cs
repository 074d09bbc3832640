/*
 * Shows experiment types, their jobs and each job's results as a three-level tree, and works
 * against two SOAP services: one for experiments and one for tickets. A background thread started
 * by startUpdateProcess polls both services every RefreshInterval seconds, matches the tree to the
 * server lists and moves every tree change onto the UI thread through Invoke. Toolbar clicks,
 * context-menu items and double-clicks act on the selected node. They either call the services
 * directly or raise events (log message, send job, show string, compiler, binary or web result)
 * for the host to handle. loadConfiguration runs from OnLoad and must come before any service
 * call, because it sets the service URLs and builds the compiler output parser. The thread is
 * controlled with Thread.Abort and an AbortType state: STOP and EXIT end it, while CONFIG_CHANGED
 * clears the tree and keeps it polling.
 */
namespace SyroBex {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.IO;
  using System.Net;
  using System.Threading;
  using System.Diagnostics;
  using System.Drawing;
  using System.Runtime.Remoting;
  using System.Web.Services.Protocols;
  using System.Windows.Forms;

  using SyroBex.Events;
  using SyroBex.TreeModel;

  using SyroBex.ELLELIAExperimentService;
  using SyroBex.ELLELIATicketServer;



  /// <summary>
  /// Signatures of the public events the control raises to its host; each handler receives this
  /// control as sender and an event object carrying the data.
  /// </summary>
  public delegate void LogMessageEventHandler(System.Object sender,
                                              SyroBex.Events.MessageEvent e);

  public delegate void StringResultEventHandler(System.Object sender,
                                                SyroBex.Events.StringResultEvent e);

  public delegate void CompilerResultEventHandler(System.Object sender,
                                                  SyroBex.Events.CompilerResultEvent e);

  public delegate void BinaryResultEventHandler(System.Object sender,
                                                SyroBex.Events.BinaryResultEvent e);

  public delegate void WebResultEventHandler(System.Object sender,
                                                SyroBex.Events.WebResultEvent e);

  /// <summary>
  /// Used with treeView1.Invoke so that log text produced on the update thread reaches the log
  /// event on the UI thread.
  /// </summary>
  public delegate void LogMessageCallbackHandler(string message);

  /// <summary>
  /// Used with Invoke to add a node to a parent collection on the UI thread; ClearNodesHandler
  /// below clears a collection the same way.
  /// </summary>
  public delegate void AddNodeHandler(TreeNode node, TreeNodeCollection childs);

  public delegate void ClearNodesHandler(TreeNodeCollection nodes);

  public delegate void SelectNodeHandler(TreeView tree, TreeNode node);

  /// <summary>
  /// Root nodes of treeView1 are treated as ExperimentType everywhere: getAllExperiments,
  /// getExistingExperiments, updateJobs and AdvancedConfigurationChanged cast each root node
  /// unchecked, so no other node kind may be added at the root.
  /// </summary>
  public class JobViewControl : System.Windows.Forms.UserControl {

    // ***** constants ****

    public static int RUN_JOB_IMAGE           = 0;
    /// <summary>
    /// These fields and RUN_JOB_IMAGE above are indices into imageList1; InitializeComponent sets
    /// the toolbar buttons' ImageIndex as the literal numbers 0 to 3 rather than through these
    /// fields.
    /// </summary>
    public static int CANCEL_JOB_IMAGE        = 1;
    public static int SHOW_OPTIONS_IMAGE      = 2;
    public static int SHOW_RESULTS_IMAGE      = 3;
    public static int EXPERIMENT_TYPE_IMAGE   = 4;
    public static int JOB_RUNNING_IMAGE       = 5;
    public static int JOB_FINISHED_IMAGE      = 6;
    public static int CODE_RESULT_IMAGE       = 7;
    public static int TEXT_RESULT_IMAGE       = 8;
    public static int BINARY_RESULT_IMAGE     = 9;
    public static int COMPILER_RESULT_IMAGE   = 10;
    public static int NON_EXISTING_EXPERIMENT_TYPE_IMAGE = 11;

    /// <summary>
    /// Background colour for the experiment node and job node of the most recently sent job;
    /// sendJob resets the previous pair to SystemColors.Window before marking a new one.
    /// </summary>
    public static Color LastSentHighlightColor = Color.FromArgb(0xFF, 0xFF, 0x40);

    // ***** controls ****

    private System.Windows.Forms.ToolBar toolBar1;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.TreeView treeView1;
    private System.Windows.Forms.ToolBarButton runAsJobButton;
    private System.Windows.Forms.ToolBarButton cancelJobButton;
    private System.Windows.Forms.ToolBarButton showResultsWebButton;
    private System.Windows.Forms.ToolBarButton separatorButton;
    private System.Windows.Forms.ToolBarButton optionsButton;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ContextMenu contextMenu1;

    // ***** members ****

    private Configuration config;
    /// <summary>
    /// The polling thread; startUpdateProcess replaces it only when it is null or no longer alive.
    /// </summary>
    private Thread updateThread;
    /// <summary>
    /// Rebuilt by each loadConfiguration from ErrorPatterns and CodeLinesOverhead; compiler output
    /// cannot be parsed before that.
    /// </summary>
    private CompilerOutputParser compilerOutputParser;

    private ELLELIAExperimentService.ELLELIAExperimentService experimentWebService;

    private ELLELIATicketServer.ELLELIATicketServer ticketWebService;


    /// <summary>
    /// Ticket returned by sendJob whose Job node the update thread has not created yet; "" means
    /// nothing is pending. The update thread compares each newly added ticket with it.
    /// </summary>
    public string LastSentJobTicket;
    /// <summary>
    /// Set by the update thread once the job node for LastSentJobTicket has been added, then
    /// highlighted on the UI thread.
    /// </summary>
    public Job LastSentJobNode;
    public ExperimentType LastSentExperimentNode;




    // ### Constructor

    public JobViewControl() {
      InitializeComponent();
      compilerOutputParser = null;
      LastSentJobTicket = "";
      LastSentJobNode = null;
      LastSentExperimentNode = null;

      // The proxies are created with no configured URL; setServiceURLs assigns them after the
      // configuration has loaded.
      experimentWebService = new ELLELIAExperimentService.ELLELIAExperimentService();
      ticketWebService = new ELLELIATicketServer.ELLELIATicketServer();

    }

    // ***** methods ****

    protected override void OnLoad(EventArgs e) {
      // Loading before base.OnLoad means the configuration and service URLs are ready when the
      // Load event reaches any subscriber.
      loadConfiguration();
      base.OnLoad(e);
    }

    /// <summary>
    /// The update thread is stopped with AbortType.EXIT before the controls are disposed, so it
    /// does not keep invoking onto a disposed tree. Abort alone also wakes a sleeping thread; an
    /// Interrupt before it crashes Mono's runtime. Abort can throw ThreadStateException depending
    /// on thread state, so it is retried in the catch.
    /// </summary>
    protected override void Dispose(bool disposing){
      try {
        if (updateThread != null && updateThread.IsAlive) {
          updateThread.Abort(AbortType.EXIT);
        }
      }
      catch (ThreadStateException) {
        updateThread.Abort(AbortType.EXIT);
      }
      if( disposing ) {
        if (components != null) {
          components.Dispose();
        }
      }

      base.Dispose( disposing );

    }

    /// <summary>
    /// Copies the configured URLs into both proxies. A failure is logged with synchWithGUI false,
    /// so this must run on the UI thread; it is called from loadConfiguration and showOptions.
    /// </summary>
    private void setServiceURLs() {
      try
      {
        experimentWebService.Url = config.ELLELIAExperimentService;
        ticketWebService.Url = config.ELLELIATicketService;
      }
      catch(Exception e)
      {
        System.Diagnostics.Trace.WriteLine(e.Message);
        DoLogMessage("Configuration error: " + e.Message, false);
      }	
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof (JobViewControl));
      this.toolBar1 = new System.Windows.Forms.ToolBar();
      this.runAsJobButton = new System.Windows.Forms.ToolBarButton();
      this.cancelJobButton = new System.Windows.Forms.ToolBarButton();
      this.showResultsWebButton = new System.Windows.Forms.ToolBarButton();
      this.separatorButton = new System.Windows.Forms.ToolBarButton();
      this.optionsButton = new System.Windows.Forms.ToolBarButton();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.panel1 = new System.Windows.Forms.Panel();
      this.treeView1 = new System.Windows.Forms.TreeView();
      this.contextMenu1 = new System.Windows.Forms.ContextMenu();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolBar1
      // 
      this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
      this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                this.runAsJobButton,
                                                                                this.cancelJobButton,
                                                                                this.showResultsWebButton,
                                                                                this.separatorButton,
                                                                                this.optionsButton});
      this.toolBar1.DropDownArrows = true;
      this.toolBar1.ImageList = this.imageList1;
      this.toolBar1.Location = new System.Drawing.Point(0, 0);
      this.toolBar1.Name = "toolBar1";
      this.toolBar1.ShowToolTips = true;
      this.toolBar1.Size = new System.Drawing.Size(272, 28);
      this.toolBar1.TabIndex = 1;
      this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
      // 
      // runAsJobButton
      // 
      this.runAsJobButton.ImageIndex = 0;
      this.runAsJobButton.ToolTipText = "Sends a job to the ELLELIA to execute it.";
      // 
      // cancelJobButton
      // 
      this.cancelJobButton.Enabled = false;
      this.cancelJobButton.ImageIndex = 1;
      this.cancelJobButton.ToolTipText = "Cancels the selected job.";
      // 
      // showResultsWebButton
      // 
      this.showResultsWebButton.Enabled = false;
      this.showResultsWebButton.ImageIndex = 3;
      this.showResultsWebButton.ToolTipText = "Show ELLELIA Job results in webpage.";
      // 
      // separatorButton
      // 
      this.separatorButton.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // optionsButton
      // 
      this.optionsButton.ImageIndex = 2;
      this.optionsButton.ToolTipText = "Shows the options dialog for the ELLELIA extension add-in.";
      // 
      // imageList1
      // 
      this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.treeView1);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(0, 28);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(272, 404);
      this.panel1.TabIndex = 2;
      // 
      // treeView1
      // 
      this.treeView1.ContextMenu = this.contextMenu1;
      this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeView1.HideSelection = false;
      this.treeView1.ImageList = this.imageList1;
      this.treeView1.Location = new System.Drawing.Point(0, 0);
      this.treeView1.Name = "treeView1";
      this.treeView1.Size = new System.Drawing.Size(272, 404);
      this.treeView1.TabIndex = 1;
      this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
      this.treeView1.DoubleClick += new System.EventHandler(this.treeView1_DoubleClick);
      this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
      // 
      // contextMenu1
      // 
      this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
      // 
      // JobViewControl
      // 
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.toolBar1);
      this.Name = "JobViewControl";
      this.Size = new System.Drawing.Size(272, 432);
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// The cancel button doubles as a delete button: for a finished Job it deletes the ticket after
    /// confirmation, otherwise it cancels the job. It does nothing unless a Job is selected.
    /// </summary>
    private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
      if (e.Button.Equals(runAsJobButton))
        OnSendJobClicked(new EventArgs());
      if (e.Button.Equals(cancelJobButton) && treeView1.SelectedNode is Job)
        if (((Job)treeView1.SelectedNode).Finished)
          deleteJob();
        else
          cancelJob();
      if (e.Button.Equals(showResultsWebButton))
        ShowWebResult();
      if (e.Button.Equals(optionsButton))
        showOptions();
    }

    /// <summary>
    /// Rebuilds the menu from scratch on each popup according to the selected node's type. For an
    /// unfinished Job this gives "Show Results in Webpage", "Cancel Job", "Show Ticket ID", a
    /// separator and "Options...".
    /// </summary>
    private void contextMenu1_Popup(object sender, System.EventArgs e) {

      contextMenu1.MenuItems.Clear();

      if(treeView1.SelectedNode != null) {
        if (treeView1.SelectedNode is ExperimentType) {
          MenuItem startAsExperimentItem = new MenuItem("Send Job");
          startAsExperimentItem.Click += new System.EventHandler(this.startAsExperimentItem_Clicked);
          contextMenu1.MenuItems.Add(startAsExperimentItem);
        }
        if (treeView1.SelectedNode is Job)
        {
          MenuItem showResultWebItem = new MenuItem("Show Results in Webpage");
          showResultWebItem.Click += new System.EventHandler(this.showWebResultItem_Clicked);
          contextMenu1.MenuItems.Add(showResultWebItem);
          if(((Job)treeView1.SelectedNode).Finished)  {
            MenuItem deleteJobItem = new MenuItem("Delete Ticket");
            deleteJobItem.Click += new System.EventHandler(this.deleteJobItem_Clicked);
            contextMenu1.MenuItems.Add(deleteJobItem);
          }
          else
          {
            MenuItem cancelJobItem = new MenuItem("Cancel Job");
            cancelJobItem.Click += new System.EventHandler(this.cancelJobItem_Clicked);
            contextMenu1.MenuItems.Add(cancelJobItem);
          }
          MenuItem showTicketItem = new MenuItem("Show Ticket ID");
          showTicketItem.Click += new System.EventHandler(this.showTicketItem_Clicked);
          contextMenu1.MenuItems.Add(showTicketItem);
        }
        if (treeView1.SelectedNode is Result) {
          Result node = (Result)treeView1.SelectedNode;

          // "Show Result" is offered only when a handler for that kind of result (text or binary)
          // is subscribed, so the item never leads to an event nobody receives.
          if (!node.IsBinary) {
            if (showStringResultClickedFunction != null) {
              MenuItem showResultItem = new MenuItem("Show Result");
              showResultItem.Click += new System.EventHandler(this.showResultItem_Clicked);
              contextMenu1.MenuItems.Add(showResultItem);
            }
          } else {
            if (showBinaryResultClickedFunction != null) {
              MenuItem showResultItem = new MenuItem("Show Result");
              showResultItem.Click += new System.EventHandler(this.showResultItem_Clicked);
              contextMenu1.MenuItems.Add(showResultItem);
            }
          }
        }
      }

      // The separator is added only when items were added above it; "Options..." is always
      // present, even with nothing selected.
      if (contextMenu1.MenuItems.Count > 0) {
          MenuItem separatorItem = new MenuItem("-");
          contextMenu1.MenuItems.Add(separatorItem);
      }
      MenuItem optionItem = new MenuItem("Options...");
      optionItem.Click += new System.EventHandler(this.optionItem_Clicked);
      contextMenu1.MenuItems.Add(optionItem);
    }

    /// <summary>
    /// A binary result opens through the binary handler if one is subscribed, or falls back to the
    /// web page if not. A text result opens only when a string-result handler is subscribed.
    /// </summary>
    private void treeView1_DoubleClick(object sender, System.EventArgs e) {
      if (treeView1.SelectedNode != null)
	if (treeView1.SelectedNode is Result) {
	  if (((Result)treeView1.SelectedNode).IsBinary) {
	    if (showBinaryResultClickedFunction != null)
	      showResult();
	    else if (showWebResultClickedFunction != null)
	      ShowWebResult();
	  }
	  else
	    if (showStringResultClickedFunction != null)
	      showResult();
	}
    }

    private void startAsExperimentItem_Clicked(object sender, System.EventArgs e) {
      OnSendJobClicked(new EventArgs());
    }

    private void cancelJobItem_Clicked(object sender, System.EventArgs e) {
      cancelJob();
    }

    private void deleteJobItem_Clicked(object sender, System.EventArgs e) {
      deleteJob();
    }

    private void showTicketItem_Clicked(object sender, System.EventArgs e) {
      showTicket();
    }

    private void showResultItem_Clicked(object sender, System.EventArgs e) {
      showResult();
    }

    private void showWebResultItem_Clicked(object sender, System.EventArgs e) {
      ShowWebResult();
    }

    private void optionItem_Clicked(object sender, System.EventArgs e) {
      showOptions();
    }

    /// <summary>
    /// Clicking empty space clears the selection, and the AfterSelect handler is called directly so
    /// the toolbar buttons are disabled. A right-click first selects the node under the pointer so
    /// the context menu acts on it.
    /// </summary>
    private void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
      if (treeView1.GetNodeAt(e.X, e.Y) == null) {
        treeView1.SelectedNode = null;
        treeView1_AfterSelect(sender, new TreeViewEventArgs(null));
      }
      else if (e.Button == MouseButtons.Right) {
        treeView1.SelectedNode = treeView1.GetNodeAt(e.X, e.Y);
      }
    }

    /// <summary>
    /// Button states by selection: experiment type disables both; Job enables both and sets the
    /// cancel tooltip to delete or cancel from Finished; Result enables only the web button; no
    /// selection disables both.
    /// </summary>
    private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
      if (treeView1.SelectedNode != null) {
	if (treeView1.SelectedNode is ExperimentType) {
	  cancelJobButton.Enabled = false;
	  showResultsWebButton.Enabled = false;
	}
	else if (treeView1.SelectedNode is Job) {
	  cancelJobButton.Enabled = true;
	  showResultsWebButton.Enabled = true;
	  if (((Job)treeView1.SelectedNode).Finished)
	    cancelJobButton.ToolTipText = "Deletes the selected ticket.";
	  else
	    cancelJobButton.ToolTipText = "Cancels the selected job.";
	}
	else if (treeView1.SelectedNode is Result) {
	  cancelJobButton.Enabled = false;
	  showResultsWebButton.Enabled = true;
	}
      }
      else {
	cancelJobButton.Enabled = false;
	showResultsWebButton.Enabled = false;
      }
    }

    /// <summary>
    /// Fetches the selected result synchronously from the experiment service on the UI thread and
    /// raises the matching event. Binary content goes out as bytes; text goes out as a string,
    /// except a result named "Compiler Output", which is parsed into items first.
    /// </summary>
    private void showResult() {
      if (treeView1.SelectedNode is Result) {

	Result selectedResult = (Result)treeView1.SelectedNode;

	string resultType = selectedResult.ResultType;
	string resultName = selectedResult.Name;
	string ticket = selectedResult.Job.Ticket;

	if (selectedResult.IsBinary) {
	  try
	    {
	      byte[] content = experimentWebService.GetResult(ticket, resultName);
	      OnShowBinaryResultClicked(new BinaryResultEvent(resultName, resultType, ticket,
							      content));
	    }
	    catch(SoapException e)
	      {
		System.Diagnostics.Trace.WriteLine(e.Message);
		DoLogMessage("Web Exception: " + e.Message, false);
	      }
	}
	else
	  {
	    try
	      {
		string content = experimentWebService.GetStringResult(ticket, resultName);
		if (selectedResult.Name=="Compiler Output") {
		  // The experiment name comes from the tree node that holds the job with this ticket; the
		  // parser is the one built in loadConfiguration.
		  CompilerOutputItem[] items = compilerOutputParser.Parse(getExperimentType(ticket).Name,
									  ticket, content);
		  OnShowCompilerResultClicked(new CompilerResultEvent(resultName,
								      resultType, ticket, items, content));
		}
		else
		  OnShowStringResultClicked(new StringResultEvent(resultName, resultType, ticket,
								  content));
	      }
	    catch(SoapException e)
	      {
		System.Diagnostics.Trace.WriteLine(e.Message);
		DoLogMessage("Web Exception: " + e.Message, false);
	      }
	  }
      }
    }

    /// <summary>
    /// Works for a selected Job or a Result, using the Result's owning Job. With ticket T1 the URL
    /// is WebFrontEndURL followed by "/jobdetails.aspx?ticket=T1". The control only raises the
    /// event; the host decides how to open it.
    /// </summary>
    private void ShowWebResult()
    {
      if (treeView1.SelectedNode != null)
	if (treeView1.SelectedNode is Job  || treeView1.SelectedNode is Result)
	  {
	    Job job;
	    if (treeView1.SelectedNode is Job)
	      job = (Job)treeView1.SelectedNode;
	    else
	      job = ((Result)treeView1.SelectedNode).Job;

	    // show job in webpage
	    string jobURL = config.WebFrontEndURL + "/jobdetails.aspx?ticket=" + job.Ticket;

	    // The literals "all" and "web" fill the result name and result type fields of the event.
	    OnShowWebResultClicked(new WebResultEvent("all", "web", job.Ticket, jobURL));

	  }
    }

    /// <summary>
    /// Each On method raises its event only when a handler is subscribed; handlers run on the
    /// caller's thread, which for the log event is always the UI thread because DoLogMessage routes
    /// it there.
    /// </summary>
    protected virtual void OnLogMessage(MessageEvent e) {
      if (logMessageFunction != null) {
	logMessageFunction(this, e);
      }
    }

    protected virtual void OnSendJobClicked(EventArgs e) {
      if (sendJobClickedFunction != null) {
	sendJobClickedFunction(this, e);
      }
    }

    protected virtual void OnShowStringResultClicked(StringResultEvent e) {
      if (showStringResultClickedFunction != null) {
	showStringResultClickedFunction(this, e);
      }
    }

    protected virtual void OnShowCompilerResultClicked(CompilerResultEvent e) {
      if (showCompilerResultClickedFunction != null) {
	showCompilerResultClickedFunction(this, e);
      }
    }

    protected virtual void OnShowBinaryResultClicked(BinaryResultEvent e) {
      if (showBinaryResultClickedFunction != null) {
	showBinaryResultClickedFunction(this, e);
      }
    }

    protected virtual void OnShowWebResultClicked(WebResultEvent e) {
      if (showWebResultClickedFunction != null) {
	showWebResultClickedFunction(this, e);
      }
    }
  

    /// <summary>
    /// Runs on the update thread. It gets the server's experiment names, lets each existing
    /// ExperimentType node handle the list, and then adds a new node marked as existing (true) for
    /// every name still left in the list.
    /// </summary>
    private void updateExperiments() {

      string[] experiments = null;
      try {
	experiments = experimentWebService.ListExperiments();
      }
      catch(SoapException e) {
	System.Diagnostics.Trace.WriteLine(e.Message);
	// Logged with synchWithGUI true because this runs off the UI thread; the rest of this poll is
	// skipped.
	DoLogMessage("Web Exception: " + e.Message, true);
	return;
      }
      if (experiments == null)
	DoLogMessage("No experiment registered.", true);
      else {

	ArrayList currentExpList = new ArrayList(experiments);
	// The loop iterates over a copy of the root nodes rather than the live collection, so it stays
	// valid if the collection changes during the loop.
	TreeNode[] nodeArray = new TreeNode[treeView1.Nodes.Count];
	treeView1.Nodes.CopyTo(nodeArray, 0);
	foreach (TreeNode node in nodeArray)
	  if (node is ExperimentType)
	    ((ExperimentType)node).HandleExperimentList(currentExpList, this);

	ExperimentType experimentType;
	try
	  {
	    foreach (string experimentName in currentExpList)
	      {
		experimentType = new ExperimentType(experimentName, true, this);

		treeView1.Invoke(new AddNodeHandler(addNodeCallback), new Object[] { experimentType,
										     treeView1.Nodes });
	      }
	  }
	catch(InvalidOperationException)
	  {
	    // In case of exit: do nothing and return
	  }
      }
    }

    /// <summary>
    /// Runs on the update thread. It fetches the user's ticket list and lets existing experiment
    /// nodes handle it. For each ticket still left, it asks which experiment the ticket belongs to
    /// and adds a Job node under that experiment's node, creating the node if needed.
    /// </summary>
    private void updateJobs() {
      string[] tickets = null;
      try {
	bool job_finished;
	tickets = ticketWebService.GetTicketList(config.Login, config.Password, out job_finished);
      }
      catch(SoapException e) {
	System.Diagnostics.Trace.WriteLine(e.Message);
	DoLogMessage("Web Exception: " + e.Message, true);
	return;
      }
      // The first element of the list carries the server's error codes; any other value means the
      // array holds ticket ids.
      if (tickets[0].Equals("S_ERROR_INVALID_LOGIN"))
	DoLogMessage("Login error.", true);
      else if (tickets[0].Equals("S_ERROR_NOTHING_FOUND"))
	DoLogMessage("No tickets available.", true);
      else {

	ArrayList currentTicketList = new ArrayList(tickets);

	foreach (TreeNode node in treeView1.Nodes)
	  if (node is ExperimentType)
	    ((ExperimentType)node).HandleTicketList(currentTicketList, this);

	foreach (string ticket in currentTicketList) {

	  string experimentName=null;
	  try {
	    experimentName = experimentWebService.GetExperimentTypeofTicket(ticket);
	  }
	  catch(SoapException e) {
	    System.Diagnostics.Trace.WriteLine(e.Message);
	    DoLogMessage("Web Exception: " + e.Message, true);
	    continue;
	  }
	  // Empty names and the "not found" reply are skipped, so such a ticket gets no node on this
	  // poll.
	  if (experimentName!=null && !experimentName.Equals("") && 
	      !experimentName.Equals("S_ERROR_Ticket not found")) {

	    ExperimentType experimentType = null;
	    // This foreach casts every root node to ExperimentType, relying on the root-level rule
	    // stated on the class.
	    foreach (ExperimentType et in treeView1.Nodes)
	      if (et.Name.Equals(experimentName)) {
		experimentType = et;
		break;
	      }
	    if (experimentType != null) {

	      string result=null;
	      try {
		// For an experiment that already has a node, a job is added only when CheckTicket answers
		// S_OK; unknown or expired tickets are logged and skipped.
		result = ticketWebService.CheckTicket(ticket);
	      }
	      catch(SoapException e) {
		System.Diagnostics.Trace.WriteLine(e.Message);
		DoLogMessage("Web Exception: " + e.Message, true);
		continue;
	      }
	      if (result!=null) {
		if (result.Equals("S_ERROR_UNKNOWN_TICKET")) {
		  DoLogMessage("Unknown ticket.", true);
		}
		else if (result.Equals("S_ERROR_TICKET_EXPIRED")) {
		  DoLogMessage("Ticket expired.", true);
		}
		else if (result.Equals("S_OK")) {


		  Job jobForTicket = new Job(ticket, this);


		  // New job, add job node to experiment node.
		  try
		    {
		      treeView1.Invoke(new AddNodeHandler(addNodeCallback), new Object[] { jobForTicket,
											   experimentType.Nodes });
		      // If this is the ticket sendJob is waiting for, the pending ticket is cleared so it
		      // matches only once, and the highlight runs on the UI thread.
		      if (ticket == LastSentJobTicket) {
			LastSentJobNode = jobForTicket;
			LastSentJobTicket = "";
			treeView1.Invoke(new MethodInvoker(highlightLastSentJobCallback));
		      }
		    }
		    catch(InvalidOperationException)
		    {
		      // In case of exit: do nothing and return
		    }

		} // CheckTicket
	      } // CheckTicket

	    } else { // no exisiting node for this experiment
	      try
		{
		  // An experiment known only through a ticket gets a node created with false, and its job
		  // is added without calling CheckTicket.
		  ExperimentType newET = new ExperimentType(experimentName, false, this);
		  treeView1.Invoke(new AddNodeHandler(addNodeCallback), new Object[] { newET,
										       treeView1.Nodes });

		  Job jobForTicket = new Job(ticket, this);
		  treeView1.Invoke(new AddNodeHandler(addNodeCallback), new Object[] { jobForTicket,
										       newET.Nodes });
		  if (ticket == LastSentJobTicket) {
		    LastSentJobNode = jobForTicket;
		    LastSentJobTicket = "";
		    treeView1.Invoke(new MethodInvoker(highlightLastSentJobCallback));
		  }
		}
		catch(InvalidOperationException)
		{
		  // In case of exit: do nothing and return
		}
	    }
	  }
	}
      }
    }

    /// <summary>
    /// Experiments are refreshed before jobs so that jobs can attach to nodes built from the
    /// server's experiment list. A job whose experiment has no node yet gets a node created with
    /// false in updateJobs.
    /// </summary>
    private void updateJobViewControl() {
      updateExperiments();
      updateJobs();
    }

    /// <summary>
    /// Polling loop of the update thread. After a normal poll or a connection failure it sleeps
    /// RefreshInterval seconds; for example, 30 gives Sleep(30000). An interrupt is swallowed and
    /// the loop polls again at once.
    /// </summary>
    private void updateThreadRun() {
      while (true) {
	try {
	  try {
	    updateJobViewControl();
	    Thread.Sleep(config.RefreshInterval * 1000);
	  }
	  catch (WebException) {
	    DoLogMessage("Could not connect to ELLELIA WebService. Will try again in " +
			 config.RefreshInterval + " seconds.",
			 true);
	    Thread.Sleep(config.RefreshInterval * 1000);
	  }
	}
	catch (ThreadInterruptedException)
	{
	}
	catch (ThreadAbortException e) {
	  // For CONFIG_CHANGED, ResetAbort cancels the abort, the tree is cleared and the loop starts
	  // a fresh poll without sleeping. For STOP and EXIT the abort is raised again at the end of
	  // this catch block, which ends the thread.
	  if (e.ExceptionState is AbortType) {
	    if (((AbortType)e.ExceptionState) == AbortType.CONFIG_CHANGED) {
	      Thread.ResetAbort();
	      try
		{
		  treeView1.Invoke(new ClearNodesHandler(clearNodesCallback), new Object[] { treeView1.Nodes });
		}
	      catch(InvalidOperationException)
		{
		  // In case of exit: do nothing and return
		}
	    } else if (((AbortType)e.ExceptionState) == AbortType.STOP) {
	      // thread was stopped: return
	    } else if (((AbortType)e.ExceptionState) == AbortType.EXIT) {
	      // thread should exit: return
	    }
	  }
	}
      }
    }

    /// <summary>
    /// Node classes receive this control and reach the services and the tree through these
    /// properties.
    /// </summary>
    public ELLELIAExperimentService.ELLELIAExperimentService ExpService {
      get { return experimentWebService; }
    }
    public ELLELIATicketServer.ELLELIATicketServer TicketService {
      get { return ticketWebService; }
    }
    public TreeView Tree {
      get { return this.treeView1; }
    }

    /// <summary>
    /// Each public event keeps its handlers in a private event field; add and remove lock on the
    /// control, and the On methods call the private field.
    /// </summary>
    private event LogMessageEventHandler logMessageFunction;
    public event LogMessageEventHandler LogMessage {
      add {
	lock(this) {
	  logMessageFunction += value;
	}
      }
      remove {
	lock(this) {
	  logMessageFunction -= value;
	}
      }
    }
    
    private event EventHandler sendJobClickedFunction;
    public event EventHandler SendJobClicked {
      add {
	lock(this) {
	  sendJobClickedFunction += value;
	}
      }
      remove {
	lock(this) {
	  sendJobClickedFunction -= value;
	}
      }
    } 

    private event StringResultEventHandler showStringResultClickedFunction;
    public event StringResultEventHandler ShowStringResultClicked {
      add {
	lock(this) {
	  showStringResultClickedFunction += value;
	}
      }
      remove {
	lock(this) {
	  showStringResultClickedFunction -= value;
	}
      }
    }

    private event CompilerResultEventHandler showCompilerResultClickedFunction;
    public event CompilerResultEventHandler ShowCompilerResultClicked {
      add {
	lock(this) {
	  showCompilerResultClickedFunction += value;
	}
      }
      remove {
	lock(this) {
	  showCompilerResultClickedFunction -= value;
	}
      }
    }

    private event BinaryResultEventHandler showBinaryResultClickedFunction;
    public event BinaryResultEventHandler ShowBinaryResultClicked {
      add {
	lock(this) {
	  showBinaryResultClickedFunction += value;
	}
      }
      remove {
	lock(this) {
	  showBinaryResultClickedFunction -= value;
	}
      }
    }

    private event WebResultEventHandler showWebResultClickedFunction;
    public event WebResultEventHandler ShowWebResultClicked {
      add {
	lock(this) {
	  showWebResultClickedFunction += value;
	}
      }
      remove {
	lock(this) {
	  showWebResultClickedFunction -= value;
	}
      }
    }

    /// <remarks>
    /// Loads the configuration file and sets the URLs for the web services.
    /// This function should be called everytime the configuration changes.
    /// </remarks>
    public void loadConfiguration() {
      DoLogMessage("Loading configuration...", false);
      // With HOME set to C:\home this gives C:\home\.dcladdin; if HOME is unset, the null
      // concatenates as an empty string and the path becomes "\.dcladdin". The folder is created
      // when missing.
      DirectoryInfo dir = new DirectoryInfo(Environment.GetEnvironmentVariable("HOME") + "\\.dcladdin");
      if (!dir.Exists)
	dir.Create();
      FileInfo file = new FileInfo(dir.FullName + "\\dcladdin.config");
      if (file.Exists) {
	// When the file is missing or cannot be read, a new Configuration bound to the same path is
	// used instead, so config is never null after this method.
	config = (Configuration)ConfigurationManager.load(file);
	if (config!=null)
	  DoLogMessage("Configuration loaded.", false);
	else {
	  DoLogMessage("Configuration can not be loaded.", false);
	  config = new Configuration(file.FullName);
	}
      }
      else {
	config = new Configuration(file.FullName);
	DoLogMessage("Configuration can not be loaded.", false);
      }
      // The parser and URLs are rebuilt last so that they use whichever configuration was chosen
      // above.
      compilerOutputParser = new CompilerOutputParser(config.ErrorPatterns,
						      config.CodeLinesOverhead);
      setServiceURLs();
    }

    /// <summary>
    /// Shows the options dialog and sets the service URLs at the end.
    /// </summary>
    public void showOptions() {
      // The fallback path here matches the one built in loadConfiguration.
      if (config == null)
	config = new Configuration(Environment.GetEnvironmentVariable("HOME") + 
				   "\\.dcladdin\\dcladdin.config");
      OptionsForm optionsForm = new OptionsForm(config, this);
      // ShowDialog blocks until the form closes; afterwards the proxies take the possibly edited
      // URLs. The polling thread is not restarted here, which NetConfigurationChanged does.
      optionsForm.ShowDialog();
      setServiceURLs();
    }

    /// <remarks>
    /// Shows the ticket of the currently selected job, if a job is selected.
    /// </remarks>
    public void showTicket() {
      if (treeView1.SelectedNode != null)
	if (treeView1.SelectedNode is Job) {
	  MessageBox.Show(((Job)treeView1.SelectedNode).Ticket, "Ticket ID");
	}
    }

    /// <remarks>
    /// Cancels the currently selected job, if a job is selected.
    /// </remarks>
    public void cancelJob() {
      // Nothing happens with no selection; a non-Job selection asks the user to pick a job; a job
      // already marked Canceled is not sent again. The tree is not changed here.
      if (treeView1.SelectedNode != null)
      {
	if(treeView1.SelectedNode is Job)
	  {
	    Job job = (Job)treeView1.SelectedNode;
	    if (job.Status != Job.StatusKind.Canceled) {
	      try
		{
		  experimentWebService.CancelExperiment(job.Ticket);
		  DoLogMessage("Job canceled with ticket " + job.Ticket + ".", false);
		}
	      catch(SoapException e)
		{
		  System.Diagnostics.Trace.WriteLine(e.Message);
		  DoLogMessage("Web Exception: " + e.Message, false);
		}
	    }
	  }
	else
	  MessageBox.Show("Please select a job first.");
      }
    }

    /// <remarks>
    /// Deletes the currently selected job, if a job is selected.
    /// Should only be called for finished jobs.
    /// Afterwards the ticket is deleted too.
    /// </remarks>
    public void deleteJob() {
      // Asks for confirmation, frees the ticket on the server and removes the node only if that
      // call did not throw. The selection moves to the job's experiment node before the removal.
      if (treeView1.SelectedNode != null)
	if (treeView1.SelectedNode is Job)
	  if (MessageBox.Show("Are you sure you want to delete the selected ticket and its job?", "Confirmation",
			      MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
	    try
	      {
		string ticket = ((Job)treeView1.SelectedNode).Ticket;
		ticketWebService.FreeTicket(ticket);
		DoLogMessage("Job deleted with ticket " + ticket + ".", false);
		
		// parentNode holds the selected job node itself, captured before the selection moves to
		// its parent.
		TreeNode parentNode = treeView1.SelectedNode;
		treeView1.SelectedNode = treeView1.SelectedNode.Parent;
		parentNode.Remove();
	      } 
	    catch(SoapException e)
	      {
		System.Diagnostics.Trace.WriteLine(e.Message);
		DoLogMessage("Web Exception: " + e.Message, false);
	      }
	  }
    }

    /// <summary>
    /// With useSelectedNode and an experiment type selected, the job is sent only if that type
    /// exists; otherwise null is returned and no dialog appears. In every other case the user picks
    /// from the existing experiment types. The result is a ticket or null.
    /// </summary>
    public string sendJob(string jobCode, bool useSelectedNode) {
      if (treeView1.SelectedNode is ExperimentType && useSelectedNode) {
	if (((ExperimentType)treeView1.SelectedNode).Exists)
	  return sendJob(((ExperimentType)treeView1.SelectedNode).Name, jobCode);
      }
      else {
	string[] experiments = getExistingExperiments();
	// An empty list means no poll has brought experiments in yet, since the list comes from the
	// tree and not from the server.
	if (experiments.Length == 0)
	  MessageBox.Show("No experiments found. Please open up the ELLELIA Addin Tool Window and login to the ELLELIA " +
			  "webservice in order to receive a list of experiments.");
	else {
	  ExperimentSelectionForm dialog = new ExperimentSelectionForm(this, experiments);
	  if (dialog.ShowDialog() == DialogResult.OK)
	    if (dialog.SelectedExperiment != "")
	      return sendJob(dialog.SelectedExperiment, jobCode);
	}
      }
      return null;
    }

    /// <remarks>
    /// Sends the specified experiment type and job to the ELLELIA.
    /// Returns ticket for this experiment and job, or null if start on ELLELIA fails.
    /// </remarks>
    public string sendJob(string experimentType, string jobCode) {
      string ticket = null;
      try {
	ticket = ticketWebService.GetNewTicket(config.Login, config.Password);
      } catch (SoapException e) {
	System.Diagnostics.Trace.WriteLine(e.Message);
	DoLogMessage("Web Exception: " + e.Message, false);
	return null;
      }
      if (ticket != null) {
	try
	{
	  experimentWebService.UseExperiment(ticket, experimentType, jobCode);
	  DoLogMessage("New job started for experiment '" + experimentType +
		       "' (ticket is '" + ticket + "').", false);

	  // The previous highlight is cleared. The new ticket becomes pending, and the update thread
	  // will later find its Job node and highlight it.
	  if (LastSentJobNode != null) LastSentJobNode.BackColor = System.Drawing.SystemColors.Window;
	  if (LastSentExperimentNode != null) LastSentExperimentNode.BackColor = System.Drawing.SystemColors.Window;


	  LastSentJobNode = null;
	  LastSentJobTicket = ticket;
	  LastSentExperimentNode = getExperimentTypeByName(experimentType);
	  if (LastSentExperimentNode != null) LastSentExperimentNode.BackColor = LastSentHighlightColor;

	  // Clearing the selection keeps the highlight colour visible instead of covering it with the
	  // selection colour.
	  treeView1.SelectedNode = null;

	  return ticket;
	}
	catch(SoapException e)
	{
	  System.Diagnostics.Trace.WriteLine(e.Message);
	  DoLogMessage("Web Exception: " + e.Message, false);
	  return null;
	}
      }
      return null;
    }

    /// <remarks>
    /// Shows a message in the status box, can be called from different threads.
    /// </remarks>
    public void DoLogMessage(string message, bool synchWithGUI) {
      if (synchWithGUI) {
	if (treeView1!=null && treeView1.IsHandleCreated)
	  treeView1.Invoke(new LogMessageCallbackHandler(LogMessageCallback), new Object[] { message });
      }
      else {
	LogMessageCallback(message);
      }
    }

    /// <remarks>
    /// Starts a thread to update the experiments and jobs in the job view.
    /// </remarks>
    public void startUpdateProcess() {
      // Calling this while the thread runs does nothing, so at most one update thread is started
      // through this method.
      if (updateThread == null || !updateThread.IsAlive) {
	updateThread = new Thread(new ThreadStart(updateThreadRun));
	updateThread.Name = "UpdateThread";
	updateThread.Start();
      }
    }

    /// <remarks>
    /// Stop the thread which updates the experiments and jobs in the job view.
    /// </remarks>
    public void stopUpdateProcess() {
      if (updateThread != null && updateThread.IsAlive) {
	// STOP ends the thread after its catch block; the tree keeps its current nodes.
	updateThread.Abort(AbortType.STOP);
      }
    }    

    /// <remarks>
    /// Needs to be called whenever the URL configuration is changed by calling the setter for the configuration.
    /// </remarks>
    public void NetConfigurationChanged() {
      // Abort with CONFIG_CHANGED: the thread survives, clears the tree and refreshes against the
      // new URLs. Calling this when no thread runs does nothing.
      if (updateThread != null && updateThread.IsAlive) {
	updateThread.Abort(AbortType.CONFIG_CHANGED);
      }	 
    }

    /// <remarks>
    /// Needs to be called whenever the advanced configuration has changed.
    /// </remarks>
    public void AdvancedConfigurationChanged() {
      // Every child of a root node is cast to Job, and each job recomputes its icons and colours
      // from the current settings.
      foreach (TreeNode exptype_node in treeView1.Nodes)
	foreach (Job job_node in exptype_node.Nodes)
	  job_node.updateIconsAndColors(this);
    }

    /// <remarks>
    /// Returns true if the thread, which updates the experiments and jobs in the job view is running.
    /// </remarks>
    public bool UpdateProcessRunning {
      get {
	return updateThread != null && updateThread.IsAlive;
      }
    }

    /// <remarks>
    /// Returns an array of all available experiments.
    /// </remarks>
    public string[] getAllExperiments() {
      // Includes experiment types created as non-existing from tickets, unlike
      // getExistingExperiments.
      string[] experiments = new string[treeView1.Nodes.Count];
      for (int i=0; i < treeView1.Nodes.Count; i++)
	experiments[i] = ((ExperimentType)treeView1.Nodes[i]).Name;
      return experiments;
    }

    /// <remarks>
    /// Returns an array of all available experiment types which exist.
    /// </remarks>
    public string[] getExistingExperiments() {
      // Filters on Exists; this is the list offered by sendJob's selection dialog.
      ArrayList tmp = new ArrayList(treeView1.Nodes.Count);
      foreach (TreeNode node in treeView1.Nodes)
	if (((ExperimentType)node).Exists)
	  tmp.Add(((ExperimentType)node).Name);
      return (string[])tmp.ToArray(typeof(string));
    }

    /// <remarks>
    /// Returns the job of the given ticket.
    /// </remarks>
    public Job getJob(string ticket) {
      // Linear search through both tree levels; null or empty tickets return null at once.
      if (ticket == null || ticket.Equals(""))
	return null;
      foreach (TreeNode exptype_node in treeView1.Nodes)
	foreach (TreeNode n in exptype_node.Nodes)
	  if (n is Job && ((Job)n).Ticket == ticket)
	    return (Job)n;
      return null;
    }

    /// <remarks>
    /// Returns the experiment type of the given ticket.
    /// </remarks>
    public ExperimentType getExperimentType(string ticket) {
      // Returns the parent experiment node of the job with this ticket, or null if no job in the
      // tree has it.
      if (ticket == null || ticket.Equals(""))
	return null;
      foreach (TreeNode node in treeView1.Nodes)
	if (node is ExperimentType) {
	  foreach (TreeNode n in node.Nodes)
	    if (n is Job && ((Job)n).Ticket == ticket)
	      return (ExperimentType)node;
	}
      return null;
    }

    /// <remarks>
    /// Returns the requested result as a string for the given ticket (which should exist of course).
    /// </remarks>
    public string getStringResult(string ticket, string resultName) {
      // Returns null when the result is not in the tree, when it is binary, or when the service
      // call fails.
      Result rt = getResult(ticket, resultName);
      if (rt != null) {
	if (rt.IsBinary)
	  return null;
	else {
	  try
	    {
	      return experimentWebService.GetStringResult(ticket, rt.Name);
	    }
	  catch(SoapException e)
	    {
	      System.Diagnostics.Trace.WriteLine(e.Message);
	      DoLogMessage("Web Exception: " + e.Message, false);
	      return null;
	    }
	}
      }
      else
	return null;
    }

    /// <remarks>
    /// Returns the result with the given name of the job for the given ticket, or null when it has none.
    /// </remarks>
    public Result getResult(string ticket, string name) {
      Job job = getJob(ticket);
      if (job != null) {
	// Every child of the job is cast to Result.
	foreach (Result rt in job.Nodes) {
	  if (rt.Name == name)
	    return rt;
	}
      }
      return null;
    }

    /// <remarks>
    /// Returns the experiment type with the given name, if it exists, and null otherwise.
    /// </remarks>
    public ExperimentType getExperimentTypeByName(string name) {
      // Compares the name exactly against each root node; null or empty names return null.
      if (name == null || name.Equals(""))
	return null;
      foreach (TreeNode node in treeView1.Nodes)
	if (node is ExperimentType)
	  if (((ExperimentType)node).Name == name) {
	    return (ExperimentType)node;
	  }
      return null;
    }

    /// <summary>
    /// Does nothing unless the result is the one named "Compiler Output". The experiment name comes
    /// from the job's parent node, or from the service when the job has no parent.
    /// </summary>
    public void showCompilerResult(Job job, Result result) {
      if (job != null && result != null) {
	if (result.Name=="Compiler Output") {
	  try
	    {
	      string content = experimentWebService.GetStringResult(job.Ticket, result.Name);
	      string experimentName = "";
	      if (job.Parent != null)
		experimentName = ((ExperimentType)job.Parent).Name;
	      else {
		// If the service lookup fails, the name stays null and parsing still goes ahead with it.
		experimentName = null;
		try {
		  experimentName = experimentWebService.GetExperimentTypeofTicket(job.Ticket);
		}
		catch(SoapException e) {
		  System.Diagnostics.Trace.WriteLine(e.Message);
		  DoLogMessage("Web Exception: " + e.Message, true);
		}
	      }
	      CompilerOutputItem[] items = compilerOutputParser.Parse(experimentName, job.Ticket,
								      content);
	      OnShowCompilerResultClicked(new CompilerResultEvent(result.Name, result.ResultType,
								  job.Ticket, items, content));
	    }
	  catch(SoapException e)
	    {
	      System.Diagnostics.Trace.WriteLine(e.Message);
	      DoLogMessage("Web Exception: " + e.Message, false);
	    }
	}
      }
    }

    /// <remarks>
    /// Converts a result code to a color using the current preference settings.
    ///</remarks>
    public Color ResultCodeToColor(string resultCode) {
      // Looks the code up in the configured colour table; for example, a code with no entry gives
      // Color.Black.
      Object c = config.ResultCodeColors[resultCode];
      if (c==null)
	return Color.Black;
      else
	return (Color)c;
    }

    /// <summary>
    /// Target of the Invoke in DoLogMessage, so the log event is raised on the UI thread.
    /// </summary>
    private void LogMessageCallback(string message) {
      OnLogMessage(new MessageEvent(message));
    }

    private void addNodeCallback(TreeNode node, TreeNodeCollection childs) {
      childs.Add(node);
    }

    private void clearNodesCallback(TreeNodeCollection nodes) {
      nodes.Clear();
    }

    // Expanding scrolls the tree, which only its own thread may do.
    private void highlightLastSentJobCallback() {
      // Invoked only right after the update thread has set LastSentJobNode and added it under an
      // experiment node, so both the node and its parent are present here.
      LastSentJobNode.BackColor = LastSentHighlightColor;
      LastSentJobNode.Parent.Expand();
      LastSentJobNode.ExpandAll();
    }

    /// <summary>
    /// Passed as the state object of Thread.Abort and read back from
    /// ThreadAbortException.ExceptionState in updateThreadRun.
    /// </summary>
    private enum AbortType {
      EXIT,
      STOP,
      CONFIG_CHANGED
    }
  
  }

}
