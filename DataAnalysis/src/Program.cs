using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace DataAnalysis {
    static class Program {
        public static string dataFolder;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // User data folder will be common application data - '...:\programdata\torvano\simple idat' for computer installation (not portable)
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string programFilesNative = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // ProgramFilesX86 comes back empty on 32-bit Windows, so fall back to the plain
            // Program Files folder.
            if(programFiles == "") {
                programFiles = programFilesNative;
            }
            // A start path under either Program Files folder, in any letter case, counts as an
            // installed copy; any other location is treated as portable.
            if(Application.StartupPath.IndexOf(programFiles, StringComparison.OrdinalIgnoreCase) >= 0 ||
               Application.StartupPath.IndexOf(programFilesNative, StringComparison.OrdinalIgnoreCase) >= 0) {
                dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                dataFolder = Path.Combine(dataFolder, "TorvaNo", "Simple IDAT");
            }

            // User data folder will be the app root for 'portable'
            else {
                dataFolder = Application.StartupPath;
            }

            // If the arguments contain devMode, in the start up, it will create a different config
            string configType = "user";
            // Only an argument exactly equal to "-devMode" switches mode; the match is
            // case-sensitive.
            if(args.Contains("-devMode")) {
                configType = "dev";
            }

            try {
                // Failures in the splash screen, the main form's constructor and its message loop
                // all reach the catch below.
                InitWarnDlg.ShowSplashScreen();
                MainForm mainForm = new MainForm(configType);
                Application.Run(mainForm);

            } catch(Exception ex) {
                string crashPath = dataFolder + @"\CrashReport.txt";
                string message = DateTime.Now + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine;
                // Appends rather than overwrites, so earlier crash reports are kept. The start may
                // fail before the data folder exists, and the message below is shown even when the
                // report can't be written.
                try {
                    Directory.CreateDirectory(dataFolder);
                    File.AppendAllText(crashPath, message);
                } catch(Exception) {
                }

                string error = String.Format("Error in launching application - Error message is stored at location {0}\n{1}", crashPath, ex.Message);
                MessageBox.Show(error, "Error Launching Application", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
