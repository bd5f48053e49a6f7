/*
 * Keeps the splash window in a static field. ShowSplashScreen creates and draws it, and CloseForm
 * closes it and clears the field.
 */
using System.Windows.Forms;

namespace DataAnalysis
{
    /// <summary>
    /// Splash window shown while the main form loads its data.
    /// </summary>
    public class InitWarnDlg : Form
    {
        private static InitWarnDlg splashScreen = null;

        public InitWarnDlg() {
            InitializeComponent();
        }

        public static void ShowSplashScreen() {
            splashScreen = new InitWarnDlg();
            splashScreen.Show();
            // The message loop starts only with the main form, so the window is drawn now.
            Application.DoEvents();
        }

        public static void CloseForm() {
            // The null check makes a second CloseForm call, or a call before any show, do nothing.
            if (splashScreen != null) {
                splashScreen.Close();
                splashScreen = null;
            }
        }

        // Designer
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label loadingLabel;

        private void InitializeComponent() {
            this.titleLabel = new System.Windows.Forms.Label();
            this.loadingLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.titleLabel.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Text = "Simple IDAT";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // loadingLabel
            // 
            this.loadingLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.loadingLabel.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.loadingLabel.Name = "loadingLabel";
            this.loadingLabel.Size = new System.Drawing.Size(320, 40);
            this.loadingLabel.Text = "Loading charger data...";
            this.loadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // InitWarnDlg
            // 
            this.ClientSize = new System.Drawing.Size(320, 140);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.loadingLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "InitWarnDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Simple IDAT";
            this.ResumeLayout(false);
        }
    }
}
