using System;
using System.IO;
using System.Windows.Forms;

namespace Tests
{
    static class SupportFiles
    {
        static readonly object copyLock = new object();
        static bool copied = false;

        // MainForm reads Support/ beside the process's executable, which under `dotnet test` is the
        // test host's folder, not this output folder; the build's Support/ is copied there first.
        public static void BesideHost() {
            lock (copyLock) {
                if (!copied) {
                    Copy();
                    copied = true;
                }
            }
        }

        static void Copy() {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Support");
            string target = Path.Combine(Application.StartupPath, "Support");
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source)) {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
        }
    }
}
