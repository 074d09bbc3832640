using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SyroBex.TreeModel
{
    /// <summary>
    /// abstract superclass of all nodes in an expandable tree
    /// </summary>
    public abstract class JobViewTreeNode : TreeNode
    {
        /// <summary>
        /// if the tree node has sub nodes representing jobs, this method
        /// will cause them to handle the TicketList
        /// </summary>
        /// <param name="ticketList">the TicketList</param>
        /// <param name="jvc">a reference to the JobViewControl hosting the tree</param>
        public virtual void HandleTicketList(ArrayList ticketList, JobViewControl jvc)
        {
            // empty implementation
        }
    }
    /// <summary>
    /// Containing Class for the tree nodes for every experiment
    /// </summary>
    public class ExperimentType : JobViewTreeNode
    {

        private String name;
        private bool exists;
        private int queueCount;

        /// <summary>
        /// The constructor calls Update, so building a node makes a synchronous call to the
        /// experiment service.
        /// </summary>
        public ExperimentType(String name, bool exists, JobViewControl jvc)
        {
            this.name = name;
            this.exists = exists;
            this.queueCount = 0;
            if (this.exists)
            {
                ImageIndex = JobViewControl.EXPERIMENT_TYPE_IMAGE;
                SelectedImageIndex = JobViewControl.EXPERIMENT_TYPE_IMAGE;
            }
            else
            {
                ImageIndex = JobViewControl.NON_EXISTING_EXPERIMENT_TYPE_IMAGE;
                SelectedImageIndex = JobViewControl.NON_EXISTING_EXPERIMENT_TYPE_IMAGE;
            }
            Update(jvc);
        }

        public String Name
        {
            get
            {
                return name;
            }
        }

        public int QueueCount
        {
            get
            {
                return queueCount;
            }
        }

        /// <summary>
        /// see superclass
        /// </summary>
        /// <param name="ticketList"></param>
        /// <param name="jvc"></param>
        public override void HandleTicketList(ArrayList ticketList, JobViewControl jvc)
        {
            // Loops over a copy so that child nodes can be removed from Nodes during the loop
            // without breaking the enumeration.
            TreeNode[] nodes = new TreeNode[Nodes.Count];
            Nodes.CopyTo(nodes, 0);
            foreach (TreeNode nit in nodes)
            {
                if (nit is Job)
                    ((Job)nit).HandleTicketList(ticketList, jvc);
            }
        }

        /// <summary>
        /// takes a list of strings containing experiment names and checks if it contains the name of this
        /// experiment type. If yes, the entry is removed and the job node is refreshed.
        /// if not, the node gets deleted
        /// </summary>
        /// <param name="experimentList">represents the experiments registered with the ExperimentService</param>
        public void HandleExperimentList(ArrayList experimentList, JobViewControl jvc)
        {
            // Only the first equal entry is used, and it is removed from the list, so each name is
            // claimed by at most one node.
            bool found = false;
            for (int i = 0; i < experimentList.Count; i++)
            {
                if (experimentList[i] != null && ((String)experimentList[i]).Equals(name))
                {
                    found = true;
                    if (!exists)
                    {
                        exists = true;
                        ImageIndex = JobViewControl.EXPERIMENT_TYPE_IMAGE;
                        SelectedImageIndex = JobViewControl.EXPERIMENT_TYPE_IMAGE;
                    }
                    experimentList.RemoveAt(i);
                    Update(jvc);
                    break;
                }
            }
            // A node that existed but is no longer listed removes itself. A node marked as not
            // existing stays, and switches to the existing icon once its name appears.
            if (exists && !found)
                Remove();

        }

        private void Update(JobViewControl jvc)
        {
            try
            {
                // Only SoapException is handled here; any other failure of the web call reaches
                // the caller.
                queueCount = jvc.ExpService.GetQueueofExperiment(name);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                jvc.DoLogMessage("Web Exception: " + e.Message, true);
                queueCount = 0;
            }
            // Example: "Pendulum (queued jobs: 3)". When the call fails, the count shows 0.
            Text = name + " (queued jobs: " + queueCount + ")";
        }

        public bool Exists
        {
            get
            {
                return exists;
            }
        }
    }
}
