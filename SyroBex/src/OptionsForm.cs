/*
 * A modal settings dialog: the constructor copies login, password and the three service addresses
 * from the shared Configuration into the text boxes, and OK copies them back, stores the
 * configuration in its own file and tells the job view to reconnect. Cancel closes through the
 * button's own DialogResult and writes nothing. Advanced opens a second dialog on the same
 * Configuration object and, when that dialog returns OK, tells the job view at once, however this
 * dialog is closed later.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace SyroBex
{
	/// <summary>
	/// Modal dialog for the user and service settings. OK writes the values back to the
	/// configuration, stores it and restarts the polling; Cancel leaves the values as they were.
	/// </summary>
	public class OptionsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelLogin;
		private System.Windows.Forms.TextBox textBoxLogin;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Label labelExperimentService;
		private System.Windows.Forms.TextBox textBoxExperimentService;
		private System.Windows.Forms.Label labelTicketService;
		private System.Windows.Forms.TextBox textBoxTicketService;
		private System.Windows.Forms.Label labelWebFrontEnd;
		private System.Windows.Forms.TextBox textBoxWebFrontEnd;
		private System.Windows.Forms.Button advancedbutton;
		private System.Windows.Forms.Button okbutton;
		private System.Windows.Forms.Button cancelbutton;
		private Configuration config;
		private JobViewControl jvc;

		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionsForm(Configuration config, JobViewControl jvc)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// InitializeComponent must run before these lines, since the text boxes are created
			// there and would still be null.
			this.config = config;
			this.jvc = jvc;
			textBoxLogin.Text = config.Login;
			textBoxPassword.Text = config.Password;
			textBoxExperimentService.Text = config.ELLELIAExperimentService;
			textBoxTicketService.Text = config.ELLELIATicketService;
			textBoxWebFrontEnd.Text = config.WebFrontEndURL;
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
			this.labelLogin = new System.Windows.Forms.Label();
			this.textBoxLogin = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.labelExperimentService = new System.Windows.Forms.Label();
			this.textBoxExperimentService = new System.Windows.Forms.TextBox();
			this.labelTicketService = new System.Windows.Forms.Label();
			this.textBoxTicketService = new System.Windows.Forms.TextBox();
			this.labelWebFrontEnd = new System.Windows.Forms.Label();
			this.textBoxWebFrontEnd = new System.Windows.Forms.TextBox();
			this.advancedbutton = new System.Windows.Forms.Button();
			this.okbutton = new System.Windows.Forms.Button();
			this.cancelbutton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelLogin
			// 
			this.labelLogin.Location = new System.Drawing.Point(8, 12);
			this.labelLogin.Name = "labelLogin";
			this.labelLogin.Size = new System.Drawing.Size(136, 16);
			this.labelLogin.TabIndex = 0;
			this.labelLogin.Text = "Login:";
			// 
			// textBoxLogin
			// 
			this.textBoxLogin.Location = new System.Drawing.Point(152, 8);
			this.textBoxLogin.Name = "textBoxLogin";
			this.textBoxLogin.Size = new System.Drawing.Size(320, 20);
			this.textBoxLogin.TabIndex = 1;
			this.textBoxLogin.Text = "";
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(8, 40);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(136, 16);
			this.labelPassword.TabIndex = 2;
			this.labelPassword.Text = "Password:";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(152, 36);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(320, 20);
			this.textBoxPassword.TabIndex = 3;
			this.textBoxPassword.Text = "";
			// 
			// labelExperimentService
			// 
			this.labelExperimentService.Location = new System.Drawing.Point(8, 68);
			this.labelExperimentService.Name = "labelExperimentService";
			this.labelExperimentService.Size = new System.Drawing.Size(136, 16);
			this.labelExperimentService.TabIndex = 4;
			this.labelExperimentService.Text = "Experiment Service URL:";
			// 
			// textBoxExperimentService
			// 
			this.textBoxExperimentService.Location = new System.Drawing.Point(152, 64);
			this.textBoxExperimentService.Name = "textBoxExperimentService";
			this.textBoxExperimentService.Size = new System.Drawing.Size(320, 20);
			this.textBoxExperimentService.TabIndex = 5;
			this.textBoxExperimentService.Text = "";
			// 
			// labelTicketService
			// 
			this.labelTicketService.Location = new System.Drawing.Point(8, 96);
			this.labelTicketService.Name = "labelTicketService";
			this.labelTicketService.Size = new System.Drawing.Size(136, 16);
			this.labelTicketService.TabIndex = 6;
			this.labelTicketService.Text = "Ticket Service URL:";
			// 
			// textBoxTicketService
			// 
			this.textBoxTicketService.Location = new System.Drawing.Point(152, 92);
			this.textBoxTicketService.Name = "textBoxTicketService";
			this.textBoxTicketService.Size = new System.Drawing.Size(320, 20);
			this.textBoxTicketService.TabIndex = 7;
			this.textBoxTicketService.Text = "";
			// 
			// labelWebFrontEnd
			// 
			this.labelWebFrontEnd.Location = new System.Drawing.Point(8, 124);
			this.labelWebFrontEnd.Name = "labelWebFrontEnd";
			this.labelWebFrontEnd.Size = new System.Drawing.Size(136, 16);
			this.labelWebFrontEnd.TabIndex = 8;
			this.labelWebFrontEnd.Text = "Web Front End URL:";
			// 
			// textBoxWebFrontEnd
			// 
			this.textBoxWebFrontEnd.Location = new System.Drawing.Point(152, 120);
			this.textBoxWebFrontEnd.Name = "textBoxWebFrontEnd";
			this.textBoxWebFrontEnd.Size = new System.Drawing.Size(320, 20);
			this.textBoxWebFrontEnd.TabIndex = 9;
			this.textBoxWebFrontEnd.Text = "";
			// 
			// advancedbutton
			// 
			this.advancedbutton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.advancedbutton.Location = new System.Drawing.Point(8, 160);
			this.advancedbutton.Name = "advancedbutton";
			this.advancedbutton.Size = new System.Drawing.Size(80, 23);
			this.advancedbutton.TabIndex = 10;
			this.advancedbutton.Text = "Advanced...";
			this.advancedbutton.Click += new System.EventHandler(this.advancedbutton_Click);
			// 
			// okbutton
			// 
			this.okbutton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okbutton.Location = new System.Drawing.Point(296, 160);
			this.okbutton.Name = "okbutton";
			this.okbutton.Size = new System.Drawing.Size(80, 23);
			this.okbutton.TabIndex = 11;
			this.okbutton.Text = "OK";
			this.okbutton.Click += new System.EventHandler(this.okbutton_Click);
			// 
			// cancelbutton
			// 
			this.cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelbutton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelbutton.Location = new System.Drawing.Point(392, 160);
			this.cancelbutton.Name = "cancelbutton";
			this.cancelbutton.Size = new System.Drawing.Size(80, 23);
			this.cancelbutton.TabIndex = 12;
			this.cancelbutton.Text = "Cancel";
			// 
			// OptionsForm
			// 
			this.AcceptButton = this.okbutton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelbutton;
			this.ClientSize = new System.Drawing.Size(482, 194);
			this.Controls.Add(this.cancelbutton);
			this.Controls.Add(this.okbutton);
			this.Controls.Add(this.advancedbutton);
			this.Controls.Add(this.textBoxWebFrontEnd);
			this.Controls.Add(this.labelWebFrontEnd);
			this.Controls.Add(this.textBoxTicketService);
			this.Controls.Add(this.labelTicketService);
			this.Controls.Add(this.textBoxExperimentService);
			this.Controls.Add(this.labelExperimentService);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.textBoxLogin);
			this.Controls.Add(this.labelLogin);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ELLELIA Options";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The job view is notified as soon as the advanced dialog is accepted, so Cancel on this
		/// form does not hold back that notification.
		/// </summary>
		private void advancedbutton_Click(object sender, System.EventArgs e)
		{
			AdvancedOptionsForm dlg = new AdvancedOptionsForm(config);
			if (dlg.ShowDialog() == DialogResult.OK)
				jvc.AdvancedConfigurationChanged();
		}

		private void okbutton_Click(object sender, System.EventArgs e)
		{
			// The fields are written into the shared object before store, so the file gets the new
			// values; if store throws, neither the job view notification nor the closing below
			// runs and the dialog stays open.
			config.Login = textBoxLogin.Text;
			config.Password = textBoxPassword.Text;
			config.ELLELIAExperimentService = textBoxExperimentService.Text;
			config.ELLELIATicketService = textBoxTicketService.Text;
			config.WebFrontEndURL = textBoxWebFrontEnd.Text;
			ConfigurationManager.store(config, new FileInfo(config.ConfigFile));
			jvc.NetConfigurationChanged();
			// The OK button has no DialogResult of its own, unlike the Cancel button, so the modal
			// dialog only closes here, after the settings are saved.
			this.DialogResult = DialogResult.OK;
		}
	}
}
