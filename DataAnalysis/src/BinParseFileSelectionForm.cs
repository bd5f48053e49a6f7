/*
 * Lets the user choose a .bin log and passes its path to the static MainForm.parseBinFile. Browse
 * fills the text box from an open-file dialog, and Parse checks only that the typed path names an
 * existing file before calling the converter. A close by the user becomes a hide, so the same
 * instance and its text keep their state between uses.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace DataAnalysis
{
    /// <summary>
    /// Picks a log .bin file and converts it to CSV with MainForm.parseBinFile. The main form keeps
    /// one instance, so closing the window only hides it.
    /// </summary>
    public class BinParseFileSelectionForm : Form
    {
        public BinParseFileSelectionForm() {
            InitializeComponent();
        }

        private void browseButton_Click(object sender, EventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select a Log File";
            openFileDialog.Filter = "Log files (datlog.bin, lifelog.bin, numbered .bin)|*.bin|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog(this) == DialogResult.OK) {
                binFileTextBox.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// File.Exists is false for an empty path and for a directory, so both show the warning and
        /// nothing is parsed.
        /// </summary>
        private void parseButton_Click(object sender, EventArgs e) {
            if (!File.Exists(binFileTextBox.Text)) {
                MessageBox.Show("Please select a log file.", "Bin File Parsing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            MainForm.parseBinFile(binFileTextBox.Text);
        }

        private void BinParseFileSelectionForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Only a close by the user is cancelled; other close reasons, such as the application
            // exiting, let the form close normally.
            if (e.CloseReason == CloseReason.UserClosing) {
                e.Cancel = true;
                Hide();
            }
        }

        // Designer
        private System.Windows.Forms.Label binFileLabel;
        private System.Windows.Forms.TextBox binFileTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button parseButton;

        private void InitializeComponent() {
            this.binFileLabel = new System.Windows.Forms.Label();
            this.binFileTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.parseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // binFileLabel
            // 
            this.binFileLabel.Location = new System.Drawing.Point(12, 15);
            this.binFileLabel.Name = "binFileLabel";
            this.binFileLabel.Size = new System.Drawing.Size(60, 20);
            this.binFileLabel.Text = "Log file:";
            // 
            // binFileTextBox
            // 
            this.binFileTextBox.Location = new System.Drawing.Point(78, 12);
            this.binFileTextBox.Name = "binFileTextBox";
            this.binFileTextBox.Size = new System.Drawing.Size(330, 20);
            this.binFileTextBox.TabIndex = 0;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(414, 10);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 1;
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // parseButton
            // 
            this.parseButton.Location = new System.Drawing.Point(414, 45);
            this.parseButton.Name = "parseButton";
            this.parseButton.Size = new System.Drawing.Size(75, 23);
            this.parseButton.TabIndex = 2;
            this.parseButton.Text = "Parse";
            this.parseButton.Click += new System.EventHandler(this.parseButton_Click);
            // 
            // BinParseFileSelectionForm
            // 
            this.ClientSize = new System.Drawing.Size(501, 80);
            this.Controls.Add(this.binFileLabel);
            this.Controls.Add(this.binFileTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.parseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "BinParseFileSelectionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Bin File Parsing";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BinParseFileSelectionForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
