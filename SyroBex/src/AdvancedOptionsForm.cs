/*
 * Lets the user edit a Configuration's refresh interval, ordered compiler error patterns,
 * per-experiment line counts and per-result-code colors in a modal dialog. The constructor copies
 * each config collection into a private working copy and fills the matching control from it. The
 * event handlers change only these copies, keeping them in step with the controls. Only the OK
 * handler writes them back to config, by clearing each config collection and refilling it, so
 * Cancel leaves config as it was. Selection handlers enable or disable the buttons that need a
 * selected item. Label edits rename keys using text captured just before the edit starts.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace SyroBex
{
	public class AdvancedOptionsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okbutton;
		private System.Windows.Forms.Button cancelbutton;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button buttonAddCLO;
		private System.Windows.Forms.Button buttonRemoveCLO;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button buttonAddRCC;
		private System.Windows.Forms.Button buttonRemoveRCC;
		/// <summary>
		/// Settings object this dialog reads in the constructor and writes only in okbutton_Click.
		/// </summary>
		private Configuration config;
		private System.Windows.Forms.ListBox listBoxPatterns;
		private System.Windows.Forms.Button buttonRemovePattern;
		private System.Windows.Forms.Button buttonAddPattern;
		private System.Windows.Forms.Button buttonEditPattern;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonMoveDown;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ListView listViewCLO;
		private System.Windows.Forms.ListView listViewRCC;
		private System.Windows.Forms.Button buttonEditCLO;
		private System.Windows.Forms.Button buttonEditRCC;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Working copy of the error patterns in match order; it is the list box's data source, so
		/// list box indices index this list directly.
		/// </summary>
		private ArrayList errorPatterns;
		/// <summary>
		/// Working copy mapping experiment name to a boxed int line count; each key equals the
		/// first-column text of a listViewCLO row.
		/// </summary>
		private Hashtable codeLinesOverhead;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Working copy mapping result code to Color; each key equals the first-column text of a
		/// listViewRCC row.
		/// </summary>
		private Hashtable resultCodeColors;
		/// <summary>
		/// Item text captured by either BeforeLabelEdit handler and read by the matching
		/// AfterLabelEdit handler to find the key being renamed.
		/// </summary>
		private string oldValue = null;
	
		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AdvancedOptionsForm(Configuration config)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Each section below runs its selection handler while nothing is selected, which
			// disables the buttons that need a selection. It then copies the config collection and
			// fills the control.
			this.config = config;
			// Refresh interval
			numericUpDown1.Value = this.config.RefreshInterval;

            // Error patterns
			listBoxPatterns_SelectedIndexChanged(this, null);
			errorPatterns = new ArrayList();
			foreach (CompilerErrorPattern cep in this.config.ErrorPatterns)
			{
				errorPatterns.Add(cep);
			}
			listBoxPatterns.DataSource = errorPatterns;
			listBoxPatterns.DisplayMember = "Name";

			listViewCLO_SelectedIndexChanged(this, null);
			codeLinesOverhead = new Hashtable();
			foreach (string key in this.config.CodeLinesOverhead.Keys)
			{
				codeLinesOverhead.Add(key, this.config.CodeLinesOverhead[key]);

				// The value is unboxed as int, so every CodeLinesOverhead value must be a boxed
				// int or this cast throws InvalidCastException.
				string[] itemstrings = { key, Convert.ToString((int)this.config.CodeLinesOverhead[key]) };
				ListViewItem item = new ListViewItem(itemstrings);
				listViewCLO.Items.Add(item);
			}

			listViewRCC_SelectedIndexChanged(this, null);
			resultCodeColors = new Hashtable();
			foreach (string key in this.config.ResultCodeColors.Keys)
			{
				Color c = (Color)this.config.ResultCodeColors[key];
				resultCodeColors.Add(key, c);

				// Color.Name gives a known color's name such as "Red" and a hex ARGB string for
				// other colors; the row text is also drawn in the color itself.
				string[] itemstrings = { key, c.Name };
				ListViewItem item = new ListViewItem(itemstrings);
				item.ForeColor = c;
				listViewRCC.Items.Add(item);
			}
		}

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelbutton = new System.Windows.Forms.Button();
			this.okbutton = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.listBoxPatterns = new System.Windows.Forms.ListBox();
			this.buttonRemovePattern = new System.Windows.Forms.Button();
			this.buttonAddPattern = new System.Windows.Forms.Button();
			this.buttonEditPattern = new System.Windows.Forms.Button();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.listViewCLO = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.panel2 = new System.Windows.Forms.Panel();
			this.buttonEditCLO = new System.Windows.Forms.Button();
			this.buttonRemoveCLO = new System.Windows.Forms.Button();
			this.buttonAddCLO = new System.Windows.Forms.Button();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.listViewRCC = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.panel3 = new System.Windows.Forms.Panel();
			this.buttonEditRCC = new System.Windows.Forms.Button();
			this.buttonRemoveRCC = new System.Windows.Forms.Button();
			this.buttonAddRCC = new System.Windows.Forms.Button();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelbutton
			// 
			this.cancelbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelbutton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelbutton.Location = new System.Drawing.Point(256, 376);
			this.cancelbutton.Name = "cancelbutton";
			this.cancelbutton.Size = new System.Drawing.Size(80, 23);
			this.cancelbutton.TabIndex = 21;
			this.cancelbutton.Text = "Cancel";
			this.cancelbutton.Click += new System.EventHandler(this.cancelbutton_Click);
			// 
			// okbutton
			// 
			this.okbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okbutton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okbutton.Location = new System.Drawing.Point(160, 376);
			this.okbutton.Name = "okbutton";
			this.okbutton.Size = new System.Drawing.Size(80, 23);
			this.okbutton.TabIndex = 20;
			this.okbutton.Text = "OK";
			this.okbutton.Click += new System.EventHandler(this.okbutton_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl1.Location = new System.Drawing.Point(4, 4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(338, 360);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.numericUpDown1);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.DockPadding.All = 8;
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(330, 334);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Polling";
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(152, 24);
			this.numericUpDown1.Maximum = new System.Decimal(new int[] {
																		   60,
																		   0,
																		   0,
																		   0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(80, 20);
			this.numericUpDown1.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 28);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Job View Refresh Interval:";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.label5);
			this.tabPage2.Controls.Add(this.buttonMoveDown);
			this.tabPage2.Controls.Add(this.buttonMoveUp);
			this.tabPage2.Controls.Add(this.label2);
			this.tabPage2.Controls.Add(this.listBoxPatterns);
			this.tabPage2.Controls.Add(this.buttonRemovePattern);
			this.tabPage2.Controls.Add(this.buttonAddPattern);
			this.tabPage2.Controls.Add(this.buttonEditPattern);
			this.tabPage2.DockPadding.All = 8;
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(330, 334);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Compiler Errors";
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.Location = new System.Drawing.Point(237, 264);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.Size = new System.Drawing.Size(80, 23);
			this.buttonMoveDown.TabIndex = 7;
			this.buttonMoveDown.Text = "Move Down";
			this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.Location = new System.Drawing.Point(237, 224);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Size = new System.Drawing.Size(80, 23);
			this.buttonMoveUp.TabIndex = 6;
			this.buttonMoveUp.Text = "Move Up";
			this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(13, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 16);
			this.label2.TabIndex = 16;
			this.label2.Text = "Compiler Error Patterns:";
			// 
			// listBoxPatterns
			// 
			this.listBoxPatterns.Location = new System.Drawing.Point(13, 40);
			this.listBoxPatterns.Name = "listBoxPatterns";
			this.listBoxPatterns.Size = new System.Drawing.Size(208, 251);
			this.listBoxPatterns.TabIndex = 2;
			this.listBoxPatterns.DoubleClick += new System.EventHandler(this.buttonEditPattern_Click);
			this.listBoxPatterns.SelectedIndexChanged += new System.EventHandler(this.listBoxPatterns_SelectedIndexChanged);
			// 
			// buttonRemovePattern
			// 
			this.buttonRemovePattern.Location = new System.Drawing.Point(237, 80);
			this.buttonRemovePattern.Name = "buttonRemovePattern";
			this.buttonRemovePattern.Size = new System.Drawing.Size(80, 23);
			this.buttonRemovePattern.TabIndex = 4;
			this.buttonRemovePattern.Text = "Remove";
			this.buttonRemovePattern.Click += new System.EventHandler(this.buttonRemovePattern_Click);
			// 
			// buttonAddPattern
			// 
			this.buttonAddPattern.Location = new System.Drawing.Point(237, 40);
			this.buttonAddPattern.Name = "buttonAddPattern";
			this.buttonAddPattern.Size = new System.Drawing.Size(80, 23);
			this.buttonAddPattern.TabIndex = 3;
			this.buttonAddPattern.Text = "Add...";
			this.buttonAddPattern.Click += new System.EventHandler(this.buttonAddPattern_Click);
			// 
			// buttonEditPattern
			// 
			this.buttonEditPattern.Location = new System.Drawing.Point(237, 120);
			this.buttonEditPattern.Name = "buttonEditPattern";
			this.buttonEditPattern.Size = new System.Drawing.Size(80, 23);
			this.buttonEditPattern.TabIndex = 5;
			this.buttonEditPattern.Text = "Edit...";
			this.buttonEditPattern.Click += new System.EventHandler(this.buttonEditPattern_Click);
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.listViewCLO);
			this.tabPage3.Controls.Add(this.panel2);
			this.tabPage3.DockPadding.Bottom = 8;
			this.tabPage3.DockPadding.Left = 8;
			this.tabPage3.DockPadding.Right = 8;
			this.tabPage3.DockPadding.Top = 14;
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(330, 334);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Code Lines Overhead";
			// 
			// listViewCLO
			// 
			this.listViewCLO.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.columnHeader1,
																						  this.columnHeader2});
			this.listViewCLO.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewCLO.FullRowSelect = true;
			this.listViewCLO.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewCLO.LabelEdit = true;
			this.listViewCLO.LabelWrap = false;
			this.listViewCLO.Location = new System.Drawing.Point(8, 14);
			this.listViewCLO.MultiSelect = false;
			this.listViewCLO.Name = "listViewCLO";
			this.listViewCLO.Size = new System.Drawing.Size(314, 248);
			this.listViewCLO.TabIndex = 8;
			this.listViewCLO.View = System.Windows.Forms.View.Details;
			this.listViewCLO.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewCLO_AfterLabelEdit);
			this.listViewCLO.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewCLO_BeforeLabelEdit);
			this.listViewCLO.SelectedIndexChanged += new System.EventHandler(this.listViewCLO_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Experiment Name";
			this.columnHeader1.Width = 172;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Additional Code Lines";
			this.columnHeader2.Width = 123;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label3);
			this.panel2.Controls.Add(this.buttonEditCLO);
			this.panel2.Controls.Add(this.buttonRemoveCLO);
			this.panel2.Controls.Add(this.buttonAddCLO);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(8, 262);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(314, 64);
			this.panel2.TabIndex = 0;
			// 
			// buttonEditCLO
			// 
			this.buttonEditCLO.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonEditCLO.Location = new System.Drawing.Point(184, 32);
			this.buttonEditCLO.Name = "buttonEditCLO";
			this.buttonEditCLO.TabIndex = 11;
			this.buttonEditCLO.Text = "Edit Line...";
			this.buttonEditCLO.Click += new System.EventHandler(this.buttonEditCLO_Click);
			// 
			// buttonRemoveCLO
			// 
			this.buttonRemoveCLO.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRemoveCLO.Location = new System.Drawing.Point(96, 32);
			this.buttonRemoveCLO.Name = "buttonRemoveCLO";
			this.buttonRemoveCLO.TabIndex = 10;
			this.buttonRemoveCLO.Text = "Remove";
			this.buttonRemoveCLO.Click += new System.EventHandler(this.buttonRemoveCLO_Click);
			// 
			// buttonAddCLO
			// 
			this.buttonAddCLO.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonAddCLO.Location = new System.Drawing.Point(8, 32);
			this.buttonAddCLO.Name = "buttonAddCLO";
			this.buttonAddCLO.TabIndex = 9;
			this.buttonAddCLO.Text = "Add";
			this.buttonAddCLO.Click += new System.EventHandler(this.buttonAddCLO_Click);
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.listViewRCC);
			this.tabPage4.Controls.Add(this.panel3);
			this.tabPage4.DockPadding.Bottom = 8;
			this.tabPage4.DockPadding.Left = 8;
			this.tabPage4.DockPadding.Right = 8;
			this.tabPage4.DockPadding.Top = 14;
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(330, 334);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "Result Codes";
			// 
			// listViewRCC
			// 
			this.listViewRCC.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.columnHeader3,
																						  this.columnHeader4});
			this.listViewRCC.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewRCC.FullRowSelect = true;
			this.listViewRCC.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewRCC.LabelEdit = true;
			this.listViewRCC.Location = new System.Drawing.Point(8, 14);
			this.listViewRCC.MultiSelect = false;
			this.listViewRCC.Name = "listViewRCC";
			this.listViewRCC.Size = new System.Drawing.Size(314, 248);
			this.listViewRCC.TabIndex = 11;
			this.listViewRCC.View = System.Windows.Forms.View.Details;
			this.listViewRCC.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewRCC_AfterLabelEdit);
			this.listViewRCC.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewRCC_BeforeLabelEdit);
			this.listViewRCC.SelectedIndexChanged += new System.EventHandler(this.listViewRCC_SelectedIndexChanged);
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Extended Result Code";
			this.columnHeader3.Width = 185;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Color";
			this.columnHeader4.Width = 111;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.label4);
			this.panel3.Controls.Add(this.buttonEditRCC);
			this.panel3.Controls.Add(this.buttonRemoveRCC);
			this.panel3.Controls.Add(this.buttonAddRCC);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(8, 262);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(314, 64);
			this.panel3.TabIndex = 1;
			// 
			// buttonEditRCC
			// 
			this.buttonEditRCC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonEditRCC.Location = new System.Drawing.Point(184, 32);
			this.buttonEditRCC.Name = "buttonEditRCC";
			this.buttonEditRCC.TabIndex = 14;
			this.buttonEditRCC.Text = "Edit Color...";
			this.buttonEditRCC.Click += new System.EventHandler(this.buttonEditRCC_Click);
			// 
			// buttonRemoveRCC
			// 
			this.buttonRemoveRCC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRemoveRCC.Location = new System.Drawing.Point(96, 32);
			this.buttonRemoveRCC.Name = "buttonRemoveRCC";
			this.buttonRemoveRCC.TabIndex = 13;
			this.buttonRemoveRCC.Text = "Remove";
			this.buttonRemoveRCC.Click += new System.EventHandler(this.buttonRemoveRCC_Click);
			// 
			// buttonAddRCC
			// 
			this.buttonAddRCC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonAddRCC.Location = new System.Drawing.Point(8, 32);
			this.buttonAddRCC.Name = "buttonAddRCC";
			this.buttonAddRCC.TabIndex = 12;
			this.buttonAddRCC.Text = "Add";
			this.buttonAddRCC.Click += new System.EventHandler(this.buttonAddRCC_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(280, 16);
			this.label3.TabIndex = 12;
			this.label3.Text = "Edit experiment names by clicking on the label.";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 8);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(280, 16);
			this.label4.TabIndex = 15;
			this.label4.Text = "Edit result code by clicking on the label.";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 304);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(296, 16);
			this.label5.TabIndex = 17;
			this.label5.Text = "The first matching pattern, starting from top, will be used.";
			// 
			// AdvancedOptionsForm
			// 
			this.AcceptButton = this.okbutton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelbutton;
			this.ClientSize = new System.Drawing.Size(346, 410);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.okbutton);
			this.Controls.Add(this.cancelbutton);
			this.DockPadding.All = 4;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdvancedOptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ELLELIA Add-In Advanced Options";
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void cancelbutton_Click(object sender, System.EventArgs e)
		{
			// Nothing needs undoing here, because all edits so far live only in the working
			// copies.
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Commits every working copy by clearing the config collection and refilling it, so config
		/// ends up holding exactly what the dialog showed. Patterns keep their list order.
		/// DialogResult is set after all writes; it closes the dialog because the OK button has no
		/// DialogResult of its own.
		/// </summary>
		private void okbutton_Click(object sender, System.EventArgs e)
		{
			// Refresh interval
			config.RefreshInterval = (int)numericUpDown1.Value;

			//  Error Patterns
			config.ErrorPatterns.Clear();
			foreach (CompilerErrorPattern cep in errorPatterns)
			{
				config.ErrorPatterns.Add(cep);
			}

			config.CodeLinesOverhead.Clear();
			foreach (string key in codeLinesOverhead.Keys)
				config.CodeLinesOverhead.Add(key, codeLinesOverhead[key]);

			config.ResultCodeColors.Clear();
			foreach (string key in resultCodeColors.Keys)
				config.ResultCodeColors.Add(key, resultCodeColors[key]);
		
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Reverse over a two-item range swaps the selected pattern with the one above. For
		/// example, with index 3 selected, items 2 and 3 swap and the selection follows to 2. The
		/// &gt;= 1 test leaves the first item in place.
		/// </summary>
		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			if (listBoxPatterns.SelectedIndex >= 1)
			{
				listBoxPatterns.BeginUpdate();
				errorPatterns.Reverse(listBoxPatterns.SelectedIndex-1, 2);
				// The list box is rebound because changes made to an ArrayList raise no
				// notification the binding can see.
				updateListbox();
				listBoxPatterns.SelectedIndex -= 1;
				listBoxPatterns.EndUpdate();
			}
		}

		/// <summary>
		/// Swaps the selected pattern with the one below. For example, with index 3 selected, items
		/// 3 and 4 swap and the selection moves to 4. The Count-1 test leaves the last item in
		/// place.
		/// </summary>
		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			if (listBoxPatterns.SelectedIndex < errorPatterns.Count-1)
			{
				listBoxPatterns.BeginUpdate();
				errorPatterns.Reverse(listBoxPatterns.SelectedIndex, 2);
				updateListbox();
				listBoxPatterns.SelectedIndex += 1;
				listBoxPatterns.EndUpdate();
			}
		}

		/// <summary>
		/// Begin and End are separate so that a removal can happen while the list box is unbound.
		/// </summary>
		private void updateListboxBegin()
		{
			listBoxPatterns.DataSource = null;
		}

		private void updateListboxEnd()
		{
			listBoxPatterns.DataSource = errorPatterns;
			listBoxPatterns.DisplayMember = "Name";
		}

		/// <summary>
		/// Dropping the data source and setting it again makes the list box re-read errorPatterns
		/// and their Name values.
		/// </summary>
		private void updateListbox()
		{
			updateListboxBegin();
			updateListboxEnd();
		}

		/// <summary>
		/// Also wired to the list box double-click. On OK, the entry at the selected index is
		/// replaced by the object the dialog returns and the list is rebound to show its name. Any
		/// other result changes nothing.
		/// </summary>
		private void buttonEditPattern_Click(object sender, System.EventArgs e)
		{
			if (listBoxPatterns.SelectedIndex >= 0)
			{
				ErrorPatternForm dlg = new ErrorPatternForm((CompilerErrorPattern)errorPatterns[listBoxPatterns.SelectedIndex]);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					listBoxPatterns.BeginUpdate();
					errorPatterns[listBoxPatterns.SelectedIndex] = dlg.ErrorPattern;
					updateListbox();
					listBoxPatterns.EndUpdate();
				}
			}
		}

		private void buttonRemovePattern_Click(object sender, System.EventArgs e)
		{
			// Needs a selection and at least two patterns, so this handler never empties the list.
			if (listBoxPatterns.SelectedIndex >= 0 && errorPatterns.Count > 1)
			{
				DialogResult res =  MessageBox.Show(
					"Do you really want to remove the error pattern '" + 
					listBoxPatterns.Text + "'?", 
					"Confirmation", 
					MessageBoxButtons.YesNo, 
					MessageBoxIcon.Question);

				if (res == DialogResult.Yes)
				{
					listBoxPatterns.BeginUpdate();
					int index = listBoxPatterns.SelectedIndex;
					// The selection and binding are dropped before RemoveAt, so the list box is
					// not bound while the list shrinks. The old index then selects the item above.
					// For example, removing index 2 selects index 1, and removing index 0 leaves
					// nothing selected.
					listBoxPatterns.SelectedIndex = -1;
					updateListboxBegin();
					errorPatterns.RemoveAt(index);
					updateListboxEnd();
					if (errorPatterns.Count > 0)
						listBoxPatterns.SelectedIndex = index-1;
					else
						listBoxPatterns.SelectedIndex = -1;
					listBoxPatterns.EndUpdate();
				}
			}
		}

		/// <summary>
		/// A new pattern is appended at the bottom, so it is checked last when the first matching
		/// pattern is used.
		/// </summary>
		private void buttonAddPattern_Click(object sender, System.EventArgs e)
		{
			ErrorPatternForm dlg = new ErrorPatternForm(null);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				listBoxPatterns.BeginUpdate();
				errorPatterns.Add(dlg.ErrorPattern);
				updateListbox();
				listBoxPatterns.EndUpdate();
			}
		}

		/// <summary>
		/// Move Up and Move Down use the same test as Edit and Remove, so their own index checks
		/// are what guard the first and last items.
		/// </summary>
		private void listBoxPatterns_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool enableButton = listBoxPatterns.SelectedIndex >= 0;

			this.buttonEditPattern.Enabled = enableButton;
			this.buttonRemovePattern.Enabled = enableButton;
			this.buttonMoveUp.Enabled = enableButton;
			this.buttonMoveDown.Enabled = enableButton;
		}

		/// <summary>
		/// Prompts for the name first and rejects it if it is already a key; the default Hashtable
		/// comparison is case-sensitive. A null return from the input box is treated as cancel at
		/// either prompt. Input Convert.ToInt32 rejects, such as "abc", "" or 99999999999, shows a
		/// warning and is stored as 0 instead of aborting.
		/// </summary>
		private void buttonAddCLO_Click(object sender, System.EventArgs e)
		{
			string name = InputBoxForm.ShowInputBox("Please enter experiment name", "Experiment:", "");
			if (name != null)
			{
				if (codeLinesOverhead.Contains(name))
				{
					MessageBox.Show("A setting for this experiment already exists.", "Error");
					return;
				}
				
				string linenr = InputBoxForm.ShowInputBox("Please enter line number", 
					"No. of lines added before the user code:", "0");
				if (linenr != null)
				{
					int iLineNr = 0;
					try
					{
						iLineNr = Convert.ToInt32(linenr);
					}
					catch (System.SystemException)
					{
						MessageBox.Show("Please enter a number!", "Warning");
						iLineNr = 0;
						linenr = "0";
					}

					codeLinesOverhead.Add(name, iLineNr);

					ListViewItem item = new ListViewItem(name);
					item.SubItems.Add(linenr);
					listViewCLO.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// Reads SelectedItems[0], relying on this button being enabled only while an item is
		/// selected. MultiSelect is off, so at most one item can be selected.
		/// </summary>
		private void buttonRemoveCLO_Click(object sender, System.EventArgs e)
		{
			DialogResult res =  MessageBox.Show(
				"Do you really want to remove the selected setting for '" + 
				listViewCLO.SelectedItems[0].SubItems[0].Text + "'?", 
				"Confirmation", 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question);

			if (res == DialogResult.Yes)
			{
				string name = listViewCLO.SelectedItems[0].SubItems[0].Text;
				listViewCLO.Items.RemoveAt(listViewCLO.SelectedIndices[0]);
				codeLinesOverhead.Remove(name);
			}
		}

		/// <summary>
		/// On bad input only the warning appears, and both the table and the cell keep their old
		/// value, whereas Add stores 0.
		/// </summary>
		private void buttonEditCLO_Click(object sender, System.EventArgs e)
		{
			if (listViewCLO.SelectedItems.Count > 0)
			{
				string name = listViewCLO.SelectedItems[0].Text;

				string linenr = InputBoxForm.ShowInputBox("Please enter line number", 
					"No. of lines added before the user code:", 
					Convert.ToString((int)codeLinesOverhead[name]));
				if (linenr != null)
				{
					try
					{
						int iLineNr = Convert.ToInt32(linenr);
						codeLinesOverhead[name] = iLineNr;
						listViewCLO.SelectedItems[0].SubItems[1].Text = linenr;
					}
					catch (System.SystemException)
					{
						MessageBox.Show("Please enter a number!", "Warning");
					}
				}
			}
		}

		/// <summary>
		/// Captures the current key, because AfterLabelEdit receives only the new text.
		/// </summary>
		private void listViewCLO_BeforeLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			oldValue = listViewCLO.Items[e.Item].SubItems[0].Text;
		}

		/// <summary>
		/// e.Label is null when the text is left unchanged or the edit is abandoned. Renaming to an
		/// existing key cancels the edit, which restores the item text so the row and its key stay
		/// matched. Otherwise the count moves to the new key.
		/// </summary>
		private void listViewCLO_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			if (!e.CancelEdit
				&& e.Label != null
				)
			{
				string newValue = e.Label;

				if (oldValue != null
					&& oldValue != newValue
					)
				{
					if (codeLinesOverhead.Contains(newValue))
					{
						MessageBox.Show("A setting for this experiment already exists.", "Error");
						e.CancelEdit = true;
						return;
					}
					int linenr = (int)codeLinesOverhead[oldValue];
					codeLinesOverhead.Remove(oldValue);
					codeLinesOverhead.Add(newValue, linenr);
				}
			}
		}

		/// <summary>
		/// Edit and Remove need a selected row.
		/// </summary>
		private void listViewCLO_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool enableButton = listViewCLO.SelectedIndices.Count > 0;

			this.buttonEditCLO.Enabled = enableButton;
			this.buttonRemoveCLO.Enabled = enableButton;
		}

		/// <summary>
		/// The code is checked before the color dialog opens. Cancelling the color dialog adds
		/// nothing, so a code is never stored without a color.
		/// </summary>
		private void buttonAddRCC_Click(object sender, System.EventArgs e)
		{
			string rc = InputBoxForm.ShowInputBox("Please enter result code", "Result Code:", "");
			if (rc != null)
			{
				if (resultCodeColors.Contains(rc))
				{
					MessageBox.Show("A setting for this result code already exists.", "Error");
					return;
				}

				if (colorDialog1.ShowDialog() == DialogResult.OK)
				{
					resultCodeColors.Add(rc, colorDialog1.Color);

					ListViewItem item = new ListViewItem(rc);
					item.ForeColor = colorDialog1.Color;
					item.SubItems.Add(colorDialog1.Color.Name);
					listViewRCC.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// Like buttonRemoveCLO_Click, this reads SelectedItems[0] and relies on the button being
		/// enabled only while an item is selected.
		/// </summary>
		private void buttonRemoveRCC_Click(object sender, System.EventArgs e)
		{
			DialogResult res =  MessageBox.Show(
				"Do you really want to remove the selected setting for '" + 
				listViewRCC.SelectedItems[0].SubItems[0].Text + "'?", 
				"Confirmation", 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question);

			if (res == DialogResult.Yes)
			{
				string rc = listViewRCC.SelectedItems[0].SubItems[0].Text;
				listViewRCC.Items.RemoveAt(listViewRCC.SelectedIndices[0]);
				resultCodeColors.Remove(rc);
			}
		}

		/// <summary>
		/// The color dialog opens on the stored color. On OK, the table, the row's text color and
		/// the color-name column change together.
		/// </summary>
		private void buttonEditRCC_Click(object sender, System.EventArgs e)
		{
			if (listViewRCC.SelectedItems.Count > 0)
			{
				string rc = listViewRCC.SelectedItems[0].Text;
				colorDialog1.Color = (Color)resultCodeColors[rc];
				if (colorDialog1.ShowDialog() == DialogResult.OK)
				{
					resultCodeColors[rc] = colorDialog1.Color;
					listViewRCC.SelectedItems[0].ForeColor = colorDialog1.Color;
					listViewRCC.SelectedItems[0].SubItems[1].Text = colorDialog1.Color.Name;
				}
			}
		}

		/// <summary>
		/// Same capture as listViewCLO_BeforeLabelEdit, into the same shared field.
		/// </summary>
		private void listViewRCC_BeforeLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			oldValue = listViewRCC.Items[e.Item].SubItems[0].Text;
		}

		/// <summary>
		/// Same rename rules as listViewCLO_AfterLabelEdit: a duplicate code cancels the edit, and
		/// otherwise the color moves to the new key.
		/// </summary>
		private void listViewRCC_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			if (!e.CancelEdit
				&& e.Label != null
				)
			{
				string newValue = e.Label;

				if (oldValue != null
					&& oldValue != newValue
					)
				{
					if (resultCodeColors.Contains(newValue))
					{
						MessageBox.Show("A setting for this result code already exists.", "Error");
						e.CancelEdit = true;
						return;
					}
					Color c = (Color)resultCodeColors[oldValue];
					resultCodeColors.Remove(oldValue);
					resultCodeColors.Add(newValue, c);
				}
			}
		}

		private void listViewRCC_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool enableButton = listViewRCC.SelectedIndices.Count > 0;

			this.buttonEditRCC.Enabled = enableButton;
			this.buttonRemoveRCC.Enabled = enableButton;
		}
	}
}
