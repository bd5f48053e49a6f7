/*
 * A progress window with a bar from 0 to 100 and no control box. SetPercentage moves the bar and
 * shows the window whenever it is hidden, including the first time.
 */
using System.Windows.Forms;

namespace DataAnalysis
{
    /// <summary>
    /// Shows how far an import has got. It is made once and reused, so it has no close box; the
    /// main form hides it when the import ends.
    /// </summary>
    public class ProgressForm : Form
    {
        public ProgressForm() {
            InitializeComponent();
        }

        public void SetPercentage(int percentage) {
            // A value outside 0 to 100 makes ProgressBar throw ArgumentOutOfRangeException.
            importProgressBar.Value = percentage;
            if (!Visible) {
                Show();
            }
        }

        // Designer
        private System.Windows.Forms.ProgressBar importProgressBar;
        private System.Windows.Forms.Label progressLabel;

        private void InitializeComponent() {
            this.importProgressBar = new System.Windows.Forms.ProgressBar();
            this.progressLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressLabel
            // 
            this.progressLabel.Location = new System.Drawing.Point(12, 6);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(296, 20);
            this.progressLabel.Text = "Importing charger data...";
            // 
            // importProgressBar
            // 
            this.importProgressBar.Location = new System.Drawing.Point(12, 26);
            this.importProgressBar.Maximum = 100;
            this.importProgressBar.Name = "importProgressBar";
            this.importProgressBar.Size = new System.Drawing.Size(296, 18);
            // 
            // ProgressForm
            // 
            this.ClientSize = new System.Drawing.Size(320, 70);
            this.ControlBox = false;
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.importProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Import";
            this.ResumeLayout(false);
        }
    }
}
