/*
 * Shows a modal one-line text prompt and returns both the closing button and the typed text. Show
 * is the only way to create the dialog: it uses the private constructor, fills in title, prompt
 * and default text, blocks in ShowDialog, and reads the text box before the using block disposes
 * the form.
 */
using System.Windows.Forms;

namespace timeRemaining
{
    /// <summary>
    /// What InputBox.Show returns: the button that closed the dialog and the text typed.
    /// </summary>
    public class InputBoxResult
    {
        public DialogResult ReturnCode;
        public string Text;
    }

    /// <summary>
    /// Modal dialog asking for one line of text.
    /// </summary>
    public class InputBox : Form
    {
        private Label lPrompt;
        private TextBox tText;
        private Button bOK;
        private Button bCancel;

        private InputBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lPrompt = new System.Windows.Forms.Label();
            this.tText = new System.Windows.Forms.TextBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lPrompt
            // 
            this.lPrompt.AutoSize = true;
            this.lPrompt.Location = new System.Drawing.Point(12, 9);
            this.lPrompt.Name = "lPrompt";
            // 
            // tText
            // 
            this.tText.Location = new System.Drawing.Point(12, 30);
            this.tText.Name = "tText";
            this.tText.Size = new System.Drawing.Size(316, 20);
            this.tText.TabIndex = 0;
            // 
            // bOK
            // 
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Location = new System.Drawing.Point(172, 60);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 1;
            this.bOK.Text = "OK";
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(253, 60);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "Cancel";
            // 
            // InputBox
            // 
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(340, 95);
            this.Controls.Add(this.lPrompt);
            this.Controls.Add(this.tText);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public static InputBoxResult Show(string prompt, string title, string defaultText)
        {
            using (InputBox box = new InputBox())
            {
                box.Text = title;
                box.lPrompt.Text = prompt;
                box.tText.Text = defaultText;
                InputBoxResult result = new InputBoxResult();
                // Closing the dialog from its title bar gives Cancel.
                result.ReturnCode = box.ShowDialog();
                // The text is copied even after Cancel, so callers must check ReturnCode before
                // trusting Text.
                result.Text = box.tText.Text;
                return result;
            }
        }
    }
}
