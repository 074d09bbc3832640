/*
 * Represents one submitted job as a tree node that polls web services for its state and keeps its
 * own display in step. Update runs first from the constructor and then each time HandleTicketList
 * finds the job's ticket. It fetches the usage start once, refreshes status and queue position
 * until the job is finished or canceled, and adds new result child nodes. Status is derived from
 * the string fullstatus: the part before the first "_" gives the basic state, and the part after
 * it gives the result code.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace SyroBex.TreeModel {
  public class Job : JobViewTreeNode {

    public enum StatusKind {Init, Queued, Compilation, Execution, Finished, Canceled, Unknown};
  
    public static Hashtable ResultCodeToColor;

    static Job() {
      ResultCodeToColor = new Hashtable();
      ResultCodeToColor.Add("Failed", Color.Red);
      ResultCodeToColor.Add("Experiment crashed", Color.Red);
      ResultCodeToColor.Add("Stop Call Failed", Color.Red);
      ResultCodeToColor.Add("StopSignal", Color.Green);
      ResultCodeToColor.Add("ready", Color.Green);
      ResultCodeToColor.Add("Successful", Color.Green);
      ResultCodeToColor.Add("", Color.Green);
    }

    string ticket;
    string fullstatus;
    int queueTime;
    DateTime usageStart;

    /// <summary>
    /// The node starts with the running image. It keeps that image until updateIconsAndColors sees
    /// a finished or canceled status.
    /// </summary>
    public Job(string ticket, JobViewControl jvc) {
      this.ticket = ticket;
      fullstatus = "init";
      queueTime = 0;
      usageStart = DateTime.MinValue;
      ImageIndex = JobViewControl.JOB_RUNNING_IMAGE;
      SelectedImageIndex = JobViewControl.JOB_RUNNING_IMAGE;
      Update(jvc);
    }

    /// <summary>
    /// Only the first entry equal to this ticket is removed from the list, so one entry is claimed
    /// by at most one job. If no entry matches, the node calls Remove instead of refreshing.
    /// </summary>
    public override void HandleTicketList(ArrayList ticketList, JobViewControl jvc) {
      bool found = false;
      for (int i=0; i<ticketList.Count; i++) {
	if (ticketList[i]!=null && ((string)ticketList[i]).Equals(ticket)) {
	  found = true;
          ticketList.RemoveAt(i);
	  Update(jvc);
          break;
	}
      }
      if (!found)
        Remove();
    }

    /**
     * Request status from server web service and update display.
     */
    void Update(JobViewControl jvc) {
      string usageStart_str;
      // The usage start is fetched only while it is unset. A failed or empty reply leaves it at
      // MinValue, so the next Update tries again. A non-empty reply that DateTime.Parse cannot
      // read is not caught here.
      if (usageStart == DateTime.MinValue) {
	usageStart_str = "";
        try {
	  usageStart_str = jvc.TicketService.GetUsageStart(ticket);
	} catch (System.Web.Services.Protocols.SoapException e) {
	  System.Diagnostics.Trace.WriteLine(e.Message);
	  jvc.DoLogMessage("Web Exception: "+e.Message, true);
	}
	if (!usageStart_str.Equals(""))
	  usageStart = DateTime.Parse(usageStart_str);
        else {
	  usageStart = DateTime.MinValue;
	  jvc.DoLogMessage("No usage start available for job "+ticket+".", true);
	}
      }

      // Once the status is finished or canceled, the status text and colors are no longer
      // refreshed.
      if (!Finished) {
	try {
	  fullstatus = jvc.ExpService.GetExperimentStatus(ticket);
	} catch (System.Web.Services.Protocols.SoapException e) {
	  System.Diagnostics.Trace.WriteLine(e.Message);
	  jvc.DoLogMessage("Web Exception: "+e.Message, true);
	  fullstatus = "unknown";
	}
      
	if (Status==StatusKind.Queued) {
	  try {
	    // For example, a server value of 3 is shown as "2 jobs in front".
	    queueTime = jvc.ExpService.GetQueueTime(ticket) - 1; // last TC does not have to wait!
	  } catch (System.Web.Services.Protocols.SoapException e) {
	    System.Diagnostics.Trace.WriteLine(e.Message);
	    jvc.DoLogMessage("Web Exception: "+e.Message, true);
	    queueTime = 0;
	  }
	}

	updateIconsAndColors(jvc);

	if (Status==StatusKind.Queued)
	  Text = ""+usageStart+": Queued ("+queueTime+" jobs in front)";
	else
	  Text = ""+usageStart+": "+BasicStatus+" ("+ExtendedResultCode+")";

      }

      // While the usage start is unset, this span is far over one day. In that case results are
      // fetched only when the node has no children yet.
      TimeSpan usedTime = DateTime.Now - UsageStart;
      if (Nodes.Count==0 || usedTime.Days < 1) {
	string[] resultIDList = null;
        try {
	  resultIDList = jvc.ExpService.GetResultList(ticket);
	} catch (System.Web.Services.Protocols.SoapException e) {
	  System.Diagnostics.Trace.WriteLine(e.Message);
	  jvc.DoLogMessage("Web Exception: "+e.Message, true);
	}
	if (resultIDList==null)
	  jvc.DoLogMessage("No results available for job "+ticket, true);
        else {
	  foreach (string ri in resultIDList) {
	    // The last character of each listed id is dropped, so "abc1" becomes "abc".
	    string resID = ri.Substring(0, ri.Length-1);
	    bool exists = false;
	    // Every child node is cast to Result, so any other child type would throw here.
	    foreach (Result r in Nodes) {
	      if (r.Name.Equals(resID)) {
		exists = true;
		break;
	      }
	    }
	    if (!exists) {
	      string resType = null;
	      try {
		resType = jvc.ExpService.GetResultType(resID);
	      } catch (System.Web.Services.Protocols.SoapException e) {
		System.Diagnostics.Trace.WriteLine(e.Message);
		jvc.DoLogMessage("Web Exception: "+e.Message, true);
	      }
	      if (resType!=null) {
		Result r = new Result(resID, resType);
		try {
		  // Invoke runs the add on the tree's UI thread and waits for it to finish. Only the job
		  // that was sent last has its compiler output shown and selected.
		  jvc.Tree.Invoke(new AddNodeHandler(addNodeCallback), 
				  new object[] { r, Nodes } );
		  if (resID == "Compiler Output")
		    if ((jvc.LastSentJobTicket != "" && jvc.LastSentJobTicket == ticket) || 
			(jvc.LastSentJobNode != null && jvc.LastSentJobNode == this)) {
		      jvc.showCompilerResult(this, r);
                      jvc.Tree.Invoke(new SelectNodeHandler(selectNodeCallback), new object[] { jvc.Tree, r });
		    }
		} catch (System.InvalidOperationException) {
		  // ignore exceptions for invisible JobViewControls
		}
	      }
	    }
	  }
	}
      }
    }

    public void updateIconsAndColors(JobViewControl jvc) {
      // only enable an icon for finished tickets
      if (Finished) {
	ImageIndex = JobViewControl.JOB_FINISHED_IMAGE;
	SelectedImageIndex = JobViewControl.JOB_FINISHED_IMAGE;
      }
      // adapt colors to ticket status
      if (Status==StatusKind.Finished)
	ForeColor = jvc.ResultCodeToColor(ExtendedResultCode);
      else if (Status==StatusKind.Canceled)
	ForeColor = Color.DarkGray;
      else if (Status==StatusKind.Queued || 
	       Status==StatusKind.Compilation ||
	       Status==StatusKind.Init)
	ForeColor = Color.OrangeRed;
      else if (Status==StatusKind.Execution)
	ForeColor = Color.Blue;
      else
	ForeColor = Color.Black;
    }

    void addNodeCallback(TreeNode node, TreeNodeCollection childs) {
      childs.Add(node);
    }

    void selectNodeCallback(TreeView tree, TreeNode node) {
      tree.SelectedNode = node;
    }

    public string Ticket {
      get { return ticket; }
    }

    public string FullStatus {
      get { return fullstatus; }
    }

    public string BasicStatus {
      // For example, "finished_Successful" gives "finished", and ExtendedResultCode gives
      // "Successful". A status with no "_" is returned whole, and its code is "".
      get { int i = fullstatus.IndexOf("_");
	if (i >= 0)
	  return fullstatus.Substring(0, i);
	else
	  return fullstatus;
      }
    }

    public string ExtendedResultCode {
      get { int i = fullstatus.IndexOf("_");
	if (i >= 0)
	  return fullstatus.Substring(i+1);
	else
	  return "";
      }
    }

    public StatusKind Status {
      get { string basicStatus = BasicStatus;
        // Both "finished" and "Finish" count as finished. Any unmatched string falls through to
        // Unknown.
        if (basicStatus.Equals("init"))
	  return StatusKind.Init;
	else if (basicStatus.Equals("queued"))
	  return StatusKind.Queued;
	else if (basicStatus.Equals("compilation"))
	  return StatusKind.Compilation;
        else if (basicStatus.Equals("execution"))
	  return StatusKind.Execution;
        else if (basicStatus.Equals("finished") || basicStatus.Equals("Finish"))
	  return StatusKind.Finished;
        else if (basicStatus.Equals("canceled"))
	  return StatusKind.Canceled;
        else if (basicStatus.Equals("unknown"))
	  return StatusKind.Unknown;
        else
	  return StatusKind.Unknown;
      }
    }

    public bool Finished {
      get { return Status==StatusKind.Finished || Status==StatusKind.Canceled; }
    }

    public int QueueTime {
      get { return queueTime; }
    }

    public DateTime UsageStart {
      get { return usageStart; }
    }
  }
}
