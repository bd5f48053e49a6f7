/*
 * Collects an input NVS file and an output CSV path, then calls ParseAndOutputNVSBinFile on the
 * MainForm given to the constructor. Choosing an input with Browse also proposes an output path
 * beside it with the extension changed to .csv; the second Browse can replace that path. Parse
 * checks both paths before the call and reports completion afterwards, and a close by the user
 * only hides the form.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace DataAnalysis
{
    /// <summary>
    /// Picks an NVS dump (NvsCobs.bin or NvsRead.bin) and the CSV to write, and has the main form
    /// decode it. The main form keeps one instance, so closing the window only hides it.
    /// </summary>
    public class NvsParseFileSelectionForm : Form
    {
        private MainForm mainForm;

        public NvsParseFileSelectionForm(MainForm mainForm) {
            this.mainForm = mainForm;
            InitializeComponent();
        }

        private void inputBrowseButton_Click(object sender, EventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select an NVS File";
            openFileDialog.Filter = "NVS files (NvsCobs.bin, NvsRead.bin)|NvsCobs.bin;NvsRead.bin|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog(this) == DialogResult.OK) {
                inputTextBox.Text = openFileDialog.FileName;
                // For example, D:\dump\NvsRead.bin proposes D:\dump\NvsRead.csv. Typing an input
                // path by hand sets no output path.
                outputTextBox.Text = Path.ChangeExtension(openFileDialog.FileName, ".csv");
            }
        }

        private void outputBrowseButton_Click(object sender, EventArgs e) {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Save NVS CSV File";
            saveFileDialog.Filter = "CSV (*.csv)|*.csv|All files (*.*)|*.*";
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK) {
                outputTextBox.Text = saveFileDialog.FileName;
            }
        }

        private void parseButton_Click(object sender, EventArgs e) {
            // The input must exist, but the output only has to be non-blank after trimming.
            // Whether it can be written is left to the parse call.
            if (!File.Exists(inputTextBox.Text) || outputTextBox.Text.Trim() == "") {
                MessageBox.Show("Please select an NVS file and the CSV file to write.", "NVS File Parsing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            mainForm.ParseAndOutputNVSBinFile(inputTextBox.Text, outputTextBox.Text);
            // This message follows the call directly, so it appears whenever
            // ParseAndOutputNVSBinFile returns without throwing.
            MessageBox.Show("Your CSV File is ready and saved as " + outputTextBox.Text, "Completed");
        }

        private void NvsParseFileSelectionForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (e.CloseReason == CloseReason.UserClosing) {
                e.Cancel = true;
                Hide();
            }
        }

        // Designer
        private System.Windows.Forms.Label inputLabel;
        private System.Windows.Forms.TextBox inputTextBox;
        private System.Windows.Forms.Button inputBrowseButton;
        private System.Windows.Forms.Label outputLabel;
        private System.Windows.Forms.TextBox outputTextBox;
        private System.Windows.Forms.Button outputBrowseButton;
        private System.Windows.Forms.Button parseButton;

        private void InitializeComponent() {
            this.inputLabel = new System.Windows.Forms.Label();
            this.inputTextBox = new System.Windows.Forms.TextBox();
            this.inputBrowseButton = new System.Windows.Forms.Button();
            this.outputLabel = new System.Windows.Forms.Label();
            this.outputTextBox = new System.Windows.Forms.TextBox();
            this.outputBrowseButton = new System.Windows.Forms.Button();
            this.parseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // inputLabel
            // 
            this.inputLabel.Location = new System.Drawing.Point(12, 15);
            this.inputLabel.Name = "inputLabel";
            this.inputLabel.Size = new System.Drawing.Size(60, 20);
            this.inputLabel.Text = "NVS file:";
            // 
            // inputTextBox
            // 
            this.inputTextBox.Location = new System.Drawing.Point(78, 12);
            this.inputTextBox.Name = "inputTextBox";
            this.inputTextBox.Size = new System.Drawing.Size(330, 20);
            this.inputTextBox.TabIndex = 0;
            // 
            // inputBrowseButton
            // 
            this.inputBrowseButton.Location = new System.Drawing.Point(414, 10);
            this.inputBrowseButton.Name = "inputBrowseButton";
            this.inputBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.inputBrowseButton.TabIndex = 1;
            this.inputBrowseButton.Text = "Browse...";
            this.inputBrowseButton.Click += new System.EventHandler(this.inputBrowseButton_Click);
            // 
            // outputLabel
            // 
            this.outputLabel.Location = new System.Drawing.Point(12, 45);
            this.outputLabel.Name = "outputLabel";
            this.outputLabel.Size = new System.Drawing.Size(60, 20);
            this.outputLabel.Text = "CSV file:";
            // 
            // outputTextBox
            // 
            this.outputTextBox.Location = new System.Drawing.Point(78, 42);
            this.outputTextBox.Name = "outputTextBox";
            this.outputTextBox.Size = new System.Drawing.Size(330, 20);
            this.outputTextBox.TabIndex = 2;
            // 
            // outputBrowseButton
            // 
            this.outputBrowseButton.Location = new System.Drawing.Point(414, 40);
            this.outputBrowseButton.Name = "outputBrowseButton";
            this.outputBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.outputBrowseButton.TabIndex = 3;
            this.outputBrowseButton.Text = "Browse...";
            this.outputBrowseButton.Click += new System.EventHandler(this.outputBrowseButton_Click);
            // 
            // parseButton
            // 
            this.parseButton.Location = new System.Drawing.Point(414, 75);
            this.parseButton.Name = "parseButton";
            this.parseButton.Size = new System.Drawing.Size(75, 23);
            this.parseButton.TabIndex = 4;
            this.parseButton.Text = "Parse";
            this.parseButton.Click += new System.EventHandler(this.parseButton_Click);
            // 
            // NvsParseFileSelectionForm
            // 
            this.ClientSize = new System.Drawing.Size(501, 110);
            this.Controls.Add(this.inputLabel);
            this.Controls.Add(this.inputTextBox);
            this.Controls.Add(this.inputBrowseButton);
            this.Controls.Add(this.outputLabel);
            this.Controls.Add(this.outputTextBox);
            this.Controls.Add(this.outputBrowseButton);
            this.Controls.Add(this.parseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "NvsParseFileSelectionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "NVS File Parsing";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NvsParseFileSelectionForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
