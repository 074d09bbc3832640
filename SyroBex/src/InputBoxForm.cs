/*
 * Shows a modal one-line text prompt. The static ShowInputBox builds the form, shows it, and reads
 * the typed text back before the form is disposed. The OK and Cancel buttons close the dialog
 * through their DialogResult values, and Enter and Escape trigger them as the form's accept and
 * cancel buttons.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SyroBex {
  public class InputBoxForm : System.Windows.Forms.Form {

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox inputTextBox;
    private System.Windows.Forms.Button okbutton;
    private System.Windows.Forms.Button cancelbutton;

    /// <summary>
    /// Returns the entered text only on OK, and null on Cancel or when the window is closed. The
    /// text is read inside the using block, before the form is disposed.
    /// </summary>
    public static string ShowInputBox(string caption, string labeltext, string definput) {
      using (InputBoxForm inputform = new InputBoxForm(caption,labeltext,definput)) {
	if (inputform.ShowDialog()==DialogResult.OK)
	  return inputform.InputText;
	else
	  return null;
      }
    }
    
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public InputBoxForm(string caption, string labeltext, string definput) {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // These run after InitializeComponent, so they replace the designer's default caption
      // "Input" and label "Please enter text:".
      this.Text = caption;
      this.label1.Text = labeltext;
      this.inputTextBox.Text = definput;
    }

    public string InputText {
      get { return inputTextBox.Text; }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      // InitializeComponent never assigns components, so it stays null here unless other code sets
      // it.
      if( disposing ) {
	if(components != null) {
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
    private void InitializeComponent() {
      this.label1 = new System.Windows.Forms.Label();
      this.inputTextBox = new System.Windows.Forms.TextBox();
      this.okbutton = new System.Windows.Forms.Button();
      this.cancelbutton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(264, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "Please enter text:";
      // 
      // inputTextBox
      // 
      this.inputTextBox.Location = new System.Drawing.Point(16, 32);
      this.inputTextBox.Name = "inputTextBox";
      this.inputTextBox.Size = new System.Drawing.Size(264, 20);
      this.inputTextBox.TabIndex = 1;
      this.inputTextBox.Text = "";
      // 
      // okbutton
      // 
      this.okbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okbutton.Location = new System.Drawing.Point(64, 72);
      this.okbutton.Name = "okbutton";
      this.okbutton.TabIndex = 2;
      this.okbutton.Text = "OK";
      // 
      // cancelbutton
      // 
      this.cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelbutton.Location = new System.Drawing.Point(153, 72);
      this.cancelbutton.Name = "cancelbutton";
      this.cancelbutton.TabIndex = 3;
      this.cancelbutton.Text = "Cancel";
      // 
      // InputBoxForm
      // 
      this.AcceptButton = this.okbutton;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.cancelbutton;
      this.ClientSize = new System.Drawing.Size(296, 109);
      this.Controls.Add(this.cancelbutton);
      this.Controls.Add(this.okbutton);
      this.Controls.Add(this.inputTextBox);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "InputBoxForm";
      this.Text = "Input";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
