/*
 * Dialog for editing one CompilerErrorPattern. The constructor copies the given pattern, or starts
 * from an empty one, and fills the text boxes. The ErrorPattern getter writes the boxes back into
 * that copy and returns it, so the caller's own pattern is not changed by the dialog. OK and
 * Cancel close the dialog with the matching DialogResult.
 */
namespace SyroBex
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
       
    /// <summary>
    /// A form that allows to edit and create a new compiler error pattern
    /// </summary>
    public class ErrorPatternForm : System.Windows.Forms.Form
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxExtraLine;
        private System.Windows.Forms.TextBox textBoxWarning;
        private System.Windows.Forms.TextBox textBoxError;
        /// <summary>
        /// Read-only help text that lists the named groups the expressions should use.
        /// </summary>
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button okbutton;
        private System.Windows.Forms.Button cancelbutton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxName;
        /// <summary>
        /// Working copy owned by the dialog; it is never the instance that was passed in.
        /// </summary>
        private CompilerErrorPattern cep;

        private System.ComponentModel.Container components = null;

        public ErrorPatternForm(CompilerErrorPattern cep)
        {
            InitializeComponent();
            if (cep == null)
                this.cep = new CompilerErrorPattern("", "", "", "");
            else
            {
                this.cep = new CompilerErrorPattern(cep);
                textBoxName.Text = this.cep.Name;
                textBoxError.Text = this.cep.ErrorRegexp;
                textBoxWarning.Text = this.cep.WarningRegexp;
                textBoxExtraLine.Text = this.cep.ExtraLineRegexp;
            }
        }

        public CompilerErrorPattern ErrorPattern
        {
            get
            {
                // Each read reassigns all four strings. The regex setters clear the compiled
                // cache, so the next match uses the edited text, and an invalid expression throws
                // only at that point.
                cep.Name = textBoxName.Text;
                cep.ErrorRegexp = textBoxError.Text;
                cep.WarningRegexp = textBoxWarning.Text;
                cep.ExtraLineRegexp = textBoxExtraLine.Text;
                return cep;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxExtraLine = new System.Windows.Forms.TextBox();
            this.textBoxWarning = new System.Windows.Forms.TextBox();
            this.textBoxError = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.okbutton = new System.Windows.Forms.Button();
            this.cancelbutton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(0, 304);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 16);
            this.label5.TabIndex = 6;
            this.label5.Text = "Extra Line:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(14, 272);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(50, 16);
            this.label4.TabIndex = 4;
            this.label4.Text = "Warning:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(24, 240);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Error:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // textBoxExtraLine
            // 
            this.textBoxExtraLine.Location = new System.Drawing.Point(72, 304);
            this.textBoxExtraLine.Name = "textBoxExtraLine";
            this.textBoxExtraLine.Size = new System.Drawing.Size(296, 20);
            this.textBoxExtraLine.TabIndex = 7;
            this.textBoxExtraLine.Text = "";
            // 
            // textBoxWarning
            // 
            this.textBoxWarning.Location = new System.Drawing.Point(72, 272);
            this.textBoxWarning.Name = "textBoxWarning";
            this.textBoxWarning.Size = new System.Drawing.Size(296, 20);
            this.textBoxWarning.TabIndex = 5;
            this.textBoxWarning.Text = "";
            // 
            // textBoxError
            // 
            this.textBoxError.Location = new System.Drawing.Point(72, 240);
            this.textBoxError.Name = "textBoxError";
            this.textBoxError.Size = new System.Drawing.Size(296, 20);
            this.textBoxError.TabIndex = 3;
            this.textBoxError.Text = "";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(8, 44);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(370, 184);
            this.textBox1.TabIndex = 10;
            this.textBox1.Text = "Regular Expression Patterns for Compile Errors\r\n\r\nThe following named partial cap" +
                "tures are used after a successfull match.\r\nExample: \"(?<filename>.+)\"\r\n\r\nFor Erro" +
                "r and Warning regexps:\r\n  filename   The name of the file with the error (optio" +
                "nal).\r\n  line           The line number of the error.\r\n  column     The line co" +
                "lumn of the error (optional).\r\n  message  The description of the errror.\r\n\r\nF" +
                "or the Extra Line regexp:\r\n  extra       The extra message.";
            // 
            // okbutton
            // 
            this.okbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okbutton.Location = new System.Drawing.Point(96, 344);
            this.okbutton.Name = "okbutton";
            this.okbutton.Size = new System.Drawing.Size(88, 24);
            this.okbutton.TabIndex = 8;
            this.okbutton.Text = "OK";
            // 
            // cancelbutton
            // 
            this.cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelbutton.Location = new System.Drawing.Point(200, 344);
            this.cancelbutton.Name = "cancelbutton";
            this.cancelbutton.Size = new System.Drawing.Size(88, 24);
            this.cancelbutton.TabIndex = 9;
            this.cancelbutton.Text = "Cancel";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(72, 12);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(296, 20);
            this.textBoxName.TabIndex = 1;
            this.textBoxName.Text = "";
            // 
            // ErrorPatternForm
            // 
            this.AcceptButton = this.okbutton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelbutton;
            this.ClientSize = new System.Drawing.Size(386, 378);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.textBoxExtraLine);
            this.Controls.Add(this.textBoxWarning);
            this.Controls.Add(this.textBoxError);
            this.Controls.Add(this.cancelbutton);
            this.Controls.Add(this.okbutton);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.DockPadding.All = 8;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorPatternForm";
            this.ShowInTaskbar = false;
            this.Text = "Compiler Error Pattern";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
