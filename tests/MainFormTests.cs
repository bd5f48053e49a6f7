/*
 * Drives the application's main window end to end. The tests write charger folders, CAN captures
 * or NVS files under a fresh temp folder and hand them to the form's drop handler or buttons. They
 * then check the grids, the SQLite database behind MainForm.cnn and any files written. Private
 * controls and handlers are reached by reflection through Get and Call. Work a drop starts can
 * still be running after the handler returns, so Drop and PumpUntil pump the message loop, while a
 * UI timer answers modal dialogs. MainForm keeps static state, including the connection, so tests
 * run one at a time and Dispose closes it.
 */
using DataAnalysis;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The program's jobs, run through MainForm as a user starts them; needs a display (Xvfb).
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so the data folder, the usb tree and any
        /// exported files never collide between tests.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        MainForm mainForm;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread. It keeps ticking inside the message loop a
        /// modal dialog runs, so it can answer that dialog while the test's call is still blocked
        /// in it.
        /// </summary>
        readonly System.Windows.Forms.Timer dialogAnswerer = new System.Windows.Forms.Timer { Interval = 200 };
        /// <summary>
        /// Set before a test clicks a button that opens a file dialog; AnswerDialogs types it into
        /// the dialog's file-name box.
        /// </summary>
        string fileToAnswer;

        public MainFormTests() {
            // The Support files must sit beside the host before anything touches MainForm's
            // statics, which Start does.
            SupportFiles.BesideHost();
            Start();
        }

        // Kept apart from the constructor: Mono may load MainForm's statics, which read Support/,
        // as soon as it compiles a method that uses them.
        void Start() {
            Directory.CreateDirectory(folder);
            // The data folder is redirected before the form is built so the database and Logging/
            // land in this test's folder rather than a shared one.
            typeof(MainForm).Assembly.GetType("DataAnalysis.Program").GetField("dataFolder").SetValue(null, Path.Combine(folder, "data"));
            // Starts every test from a limit of 50. The limit is static, and the cycle-limit test
            // changes it to -1.
            MainForm.limit = 50;
            MainForm.accessLevel = "dev";
            mainForm = new MainForm("dev");
            mainForm.Show();
            // Lets the form finish showing and handle its pending messages before the test drives
            // it.
            Application.DoEvents();
            dialogAnswerer.Tick += AnswerDialogs;
            dialogAnswerer.Start();
        }

        public void Dispose() {
            dialogAnswerer.Stop();
            // The open-forms collection is copied first, because disposing a form removes it from
            // that collection while it is being walked.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) {
                form.Dispose();
            }
            // The connection is static on MainForm and outlives the form, so it is closed here to
            // free the database before the next test builds a new form.
            MainForm.cnn.Close();
        }

        // Confirms message boxes with OK, and answers a file dialog with fileToAnswer.
        void AnswerDialogs(object sender, EventArgs e) {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) {
                // Only modal forms are answered; summary forms and the bin-parse form are modeless
                // and are left for the test to handle.
                if (!form.Modal) continue;
                List<Control> controls = Controls(form).ToList();
                // A combo box that can be typed into is taken as the file-name box of a save or
                // open dialog. Message boxes have none, so they fall through to the OK branch.
                ComboBox fileName = controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (fileName != null) {
                    fileName.Text = fileToAnswer;
                    // First throws if the dialog has neither a Save nor an Open button, which
                    // makes the timer tick fail.
                    controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                } else if (controls.OfType<Button>().Any(b => b.Text == "OK")) {
                    // Setting DialogResult on a modal form ends its dialog loop, just as pressing
                    // OK would.
                    form.DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Depth-first walk that yields each control before its own children, so nested panels of a
        /// dialog are searched too.
        /// </summary>
        static IEnumerable<Control> Controls(Control parent) {
            foreach (Control child in parent.Controls) {
                yield return child;
                foreach (Control grandChild in Controls(child)) yield return grandChild;
            }
        }

        /// <summary>
        /// Reads an instance field, public or private, by name. The cast fixes the type the test
        /// expects.
        /// </summary>
        static T Get<T>(object owner, string name) {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        static void Call(object owner, string name, params object[] args) {
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        /// <summary>
        /// Keeps the message loop running so UI callbacks and the dialog timer can proceed. The
        /// condition is checked every 20 ms, and the test fails once 60 seconds pass without it
        /// holding.
        /// </summary>
        static void PumpUntil(Func<bool> done) {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done()) {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        DataGridView ChargerGrid { get { return Get<DataGridView>(mainForm, "ChargerSummaryDataGridView"); } }

        DataGridViewRow ChargerRow(string serialNum) {
            // Matches by the displayed serial number. It returns null when the charger is not
            // listed, which the delete test relies on.
            return ChargerGrid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["SerialNum"].FormattedValue.ToString() == serialNum);
        }

        string Cells(string serialNum) {
            return String.Join(";", ChargerRow(serialNum).Cells.Cast<DataGridViewCell>().Where(c => c.OwningColumn.Visible).Select(c => c.FormattedValue));
        }

        void Drop(params string[] paths) {
            // Calls the form's drop handler directly with a file-drop data object, as a real drag
            // of these paths would.
            Call(mainForm, "DataAnalysisMainForm_DragDrop", mainForm, new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            // While an import that the drop started runs, further drops are blocked.
            Assert.Equal(Get<ToolStrip>(mainForm, "chargerMenuToolStrip").Enabled, mainForm.AllowDrop);
            // Waits until both the tool strip and dropping are enabled again, which marks the
            // import as finished.
            PumpUntil(() => Get<ToolStrip>(mainForm, "chargerMenuToolStrip").Enabled && mainForm.AllowDrop);
        }

        // A charger folder: <serial>/datlog/datlog.bin beside <serial>/NVS/NvsRead.bin, whose
        // lifetime amp-hours fail their CRC unless another NvsRead.bin is given.
        string ImportChargerFolder(string serialNum, byte[] log = null, byte[] nvsRead = null) {
            // All chargers go under one usb folder, and that folder is what gets dropped. Every
            // drop therefore also carries the chargers written earlier in the same test.
            string charger = Path.Combine(folder, "usb", serialNum);
            Directory.CreateDirectory(Path.Combine(charger, "datlog"));
            Directory.CreateDirectory(Path.Combine(charger, "NVS"));
            File.WriteAllBytes(Path.Combine(charger, "datlog", "datlog.bin"), log ?? EventLogTests.ChargerLog());
            // The default image flips the CRC of param 4, the lifetime amp-hours, which is why
            // those cells are blank and red after a plain import.
            File.WriteAllBytes(Path.Combine(charger, "NVS", "NvsRead.bin"), nvsRead ?? NvsDecodingTests.MakeNvsRead(4));
            Drop(Path.Combine(folder, "usb"));
            return charger;
        }

        /// <summary>
        /// Covers import from a charger folder and from a CAN capture, the new-charger filter,
        /// error logging, the cycle limit box and re-import of a known charger.
        /// </summary>
        [Fact]
        public void DroppedChargerFolderAndCanCaptureFillTheTableAndTheFilters() {
            ImportChargerFolder("SNFOLDER01");
            Assert.Equal("SNFOLDER01;1.2.4.3;7;Yes;Yes;;321", Cells("SNFOLDER01"));
            Assert.Equal(Color.Red, ChargerRow("SNFOLDER01").Cells["CUMCHARGERAHRETURNED"].Style.ForeColor);

            // A CAN capture: each 9-byte marker is followed by a file; the serial comes from the NVS.
            byte[] datlogMarker = { 0, 0, 0, 0, 1, 0, 0, 0, 0 }, nvsMarker = { 0, 0, 0, 0, 4, 0, 0, 0, 0 };
            string capture = Path.Combine(folder, "capture.can");
            File.WriteAllBytes(capture, datlogMarker.Concat(EventLogTests.Log(new[] { EventLogTests.CycleSummary(10, 1, 0) }))
                                        .Concat(nvsMarker).Concat(NvsDecodingTests.MakeNvsCobs()).ToArray());
            Drop(capture);
            // The capture's amp-hours show as 1234.5 because a COBS file carries no CRC failure.
            // The serial SN12345678 is the one stored in the NVS values.
            Assert.Equal("SN12345678;1.2.4.3;7;No;No;1234.5;321", Cells("SN12345678"));

            Get<CheckBox>(mainForm, "NewCheckBox").Checked = true;
            Assert.Equal(new[] { "SN12345678" }, ChargerGrid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["SerialNum"].FormattedValue));
            Get<CheckBox>(mainForm, "NewCheckBox").Checked = false;

            // A record that does not decode is logged, and the rest is imported.
            ImportChargerFolder("SNFOLDER06", EventLogTests.Log(new[] { EventLogTests.Record(99, 5), EventLogTests.CycleSummary(10, 1, 0) }));
            // The error log is named by today's date as day, month and year, for example
            // 05032024.txt.
            string errorLog = Path.Combine(folder, "data", "Logging", DateTime.Today.ToString("ddMMyyyy") + ".txt");
            // The log is written after the message box about the bad record has been answered by
            // the timer.
            PumpUntil(() => File.Exists(errorLog) && !Application.OpenForms.Cast<Form>().Any(f => f.Modal));
            Assert.Contains("Record at byte 0: unknown record type 99", File.ReadAllText(errorLog));
            Assert.NotNull(ChargerRow("SNFOLDER06"));

            // Only the newest cycle, which is still in progress and has no faults or alarms.
            TextBox cycleLimit = Get<TextBox>(mainForm, "cycleLimitTextBox");
            cycleLimit.Text = "1";
            Call(mainForm, "cycleLimitTextBox_KeyDown", cycleLimit, new KeyEventArgs(Keys.Return));
            // With a limit of 1, only cycle 3 counts, and it has neither faults nor alarms, so
            // both columns read No.
            Assert.Equal("SNFOLDER01;1.2.4.3;7;No;No;;321", Cells("SNFOLDER01"));
            cycleLimit.Text = "all";
            Call(mainForm, "cycleLimitTextBox_KeyDown", cycleLimit, new KeyEventArgs(Keys.Return));
            // "all" is stored as -1, meaning no limit, and the older cycles' faults and alarms
            // count again.
            Assert.Equal(-1, MainForm.limit);
            Assert.Equal("SNFOLDER01;1.2.4.3;7;Yes;Yes;;321", Cells("SNFOLDER01"));

            // A rejected entry leaves the limit as it was, also for the next refresh.
            foreach (string rejected in new[] { "abc", "-5" }) {
                cycleLimit.Text = rejected;
                Call(mainForm, "cycleLimitTextBox_KeyDown", cycleLimit, new KeyEventArgs(Keys.Return));
                Assert.Equal(-1, MainForm.limit);
            }
            // A forced refresh shows that the rejected entries did not reach the limit the table
            // is built with.
            Call(mainForm, "RefreshChargerTable");
            Assert.Equal("SNFOLDER01;1.2.4.3;7;Yes;Yes;;321", Cells("SNFOLDER01"));

            // A known charger's new NvsRead.bin replaces the stored one; its amp-hours now pass.
            ImportChargerFolder("SNFOLDER01", null, NvsDecodingTests.MakeNvsRead(0));
            Assert.Equal("SNFOLDER01;1.2.4.3;7;Yes;Yes;1234.5;321", Cells("SNFOLDER01"));
        }

        /// <summary>
        /// Summary forms are tracked per serial number in static dictionaries, one for each access
        /// level.
        /// </summary>
        [Fact]
        public void ChargerSummaryOpensOnceAndCanOpenAgainAfterClosing() {
            ImportChargerFolder("SNFOLDER02");
            mainForm.displayChargerSummary("SNFOLDER02");
            // The second call for an open summary must not create another form, as the single-form
            // assertion below checks.
            mainForm.displayChargerSummary("SNFOLDER02");
            DevChargerSummaryForm devSummary = MainForm.SerialNumToDevChargerSummaryForm["SNFOLDER02"];
            // The schema in the title comes from bytes 1, 2, 0, 7 of the NVS image, joined with
            // underscores.
            Assert.Equal("Charger Summary for SNFOLDER02, Schema: 1_2_0_7", devSummary.Text);
            Assert.Single(Application.OpenForms.OfType<DevChargerSummaryForm>());
            DataGridView devGrid = Get<DataGridView>(devSummary, "summaryDataGridView");
            // The dev view shows the amp-hours value even though its CRC failed, and marks it
            // Failed.
            Assert.Equal("CUMCHARGERAHRETURNED;1234.5;Failed", String.Join(";", devGrid.Rows[3].Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue)));
            devSummary.Close();
            Assert.False(MainForm.SerialNumToDevChargerSummaryForm.ContainsKey("SNFOLDER02"));

            // With user access, the same call opens the user summary form and its dictionary is
            // used instead of the dev one.
            MainForm.accessLevel = "user";
            mainForm.displayChargerSummary("SNFOLDER02");
            UserChargerSummaryForm userSummary = MainForm.SerialNumToUserChargerSummaryForm["SNFOLDER02"];
            DataGridView userGrid = Get<DataGridView>(userSummary, "summaryDataGridView");
            Assert.Equal("LASTAPPINFO;1,2,3,4,", String.Join(";", userGrid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue)));
            // The user view leaves the failed amp-hours value empty instead of showing it.
            Assert.Equal("CUMCHARGERAHRETURNED;", String.Join(";", userGrid.Rows[3].Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue)));
            userSummary.Close();
            Assert.False(MainForm.SerialNumToUserChargerSummaryForm.ContainsKey("SNFOLDER02"));
        }

        /// <summary>
        /// Uses the three cycles from the default charger log, listed newest first with one colour
        /// per termination status.
        /// </summary>
        [Fact]
        public void ChargeCyclesShowStatusColoursAndAlarmDescriptionsAndBackReturns() {
            ImportChargerFolder("SNFOLDER03");
            // A cycle stored without a begin time is listed all the same.
            new System.Data.SQLite.SQLiteCommand("UPDATE ChargeCycleSummary SET ChargeBeginTime = NULL WHERE CycleId = 2", MainForm.cnn).ExecuteNonQuery();
            Call(mainForm, "displayChargeCycles", "SNFOLDER03");
            // The charger table's panel is collapsed while the cycle view is shown; Back expands
            // it again.
            Assert.True(Get<SplitContainer>(mainForm, "splitContainer1").Panel1Collapsed);
            ChargerCycleControl cycles = Get<ChargerCycleControl>(mainForm, "chargerCycleControls");
            DataGridView grid = Get<DataGridView>(cycles, "mChargerCycleSummaryListDataGridView");
            Assert.Equal(new[] { "3;In Progress;None;None", "2;Interrupted;ChargerOverTemp|;None", "1;Complete;None;LowACVoltage|" },
                         grid.Rows.Cast<DataGridViewRow>().Select(r => String.Join(";", new[] { "CycleId", "TermStatus", "Faults", "Alarms" }.Select(c => r.Cells[c].FormattedValue))));
            Assert.Equal(new[] { Color.GreenYellow, Color.DarkRed, Color.Green }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.DefaultCellStyle.BackColor));

            // Mono's grid never asks for cell tooltips, so the handler is called as the grid would.
            DataGridViewCellToolTipTextNeededEventArgs toolTip = (DataGridViewCellToolTipTextNeededEventArgs)typeof(DataGridViewCellToolTipTextNeededEventArgs)
                .GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0].Invoke(new object[] { "", 2, grid.Columns["Alarms"].Index });
            Call(cycles, "mChargerCycleSummaryListDataGridView_CellToolTipTextNeeded", grid, toolTip);
            // The tooltip lists each alarm as its name, a comma and its description, ending with a
            // newline.
            Assert.Equal("LowACVoltage, AC input voltage is below the operating range.\n", toolTip.ToolTipText);

            Get<ToolStripButton>(mainForm, "BackButton").PerformClick();
            Assert.False(Get<SplitContainer>(mainForm, "splitContainer1").Panel1Collapsed);
        }

        [Fact]
        public void ExportWritesTheTableShownAndDeleteRemovesTheChargerAfterConfirmation() {
            ImportChargerFolder("SNFOLDER04");
            // Set before the click so the timer can type this path into the save dialog the export
            // opens.
            fileToAnswer = Path.Combine(folder, "chargers.csv");
            Get<ToolStripButton>(mainForm, "ExportTableButton").PerformClick();
            // The header uses the column captions and the row matches the grid's visible cells,
            // blank amp-hours included.
            Assert.Equal(new[] {
                "Serial Number,SW Version,Active Algorithm,Faults,Alarms/Errors,Lifetime Amp-Hr Returned,Lifetime Cycles",
                "SNFOLDER04,1.2.4.3,7,Yes,Yes,,321",
            }, File.ReadAllLines(fileToAnswer));

            // The charger deleted is not the table's last row; the other one stays listed and stored.
            ImportChargerFolder("SNFOLDER07");
            // Checks that SNFOLDER07 is last, so deleting SNFOLDER04 removes a row that is not at
            // the end of the table.
            Assert.Equal(ChargerGrid.Rows.Count - 1, ChargerRow("SNFOLDER07").Index);
            ChargerRow("SNFOLDER04").Selected = true;
            // The confirmation message box is answered OK by the timer before the deletion goes
            // ahead.
            Get<ToolStripButton>(mainForm, "DeleteChargerButton").PerformClick();
            Assert.Null(ChargerRow("SNFOLDER04"));
            Assert.NotNull(ChargerRow("SNFOLDER07"));
            Assert.Equal("SNFOLDER07", new System.Data.SQLite.SQLiteCommand("SELECT group_concat(SerialNum) FROM Charger", MainForm.cnn).ExecuteScalar());
            // Three cycle summaries remain, those of SNFOLDER07, so the deleted charger's cycles
            // were removed with it.
            Assert.Equal(3L, new System.Data.SQLite.SQLiteCommand("SELECT COUNT(*) FROM ChargeCycleSummary", MainForm.cnn).ExecuteScalar());
        }

        [Fact]
        public void DevConvertersWriteCsvBesideTheLogAndNvsFiles() {
            string charger = ImportChargerFolder("SNFOLDER05");
            string nvsRead = Path.Combine(charger, "NVS", "NvsRead.bin");
            // Dropping an NvsRead.bin on its own converts it to a CSV beside it, without importing
            // it.
            Drop(nvsRead);
            // Line index 4 is the amp-hours row, where the CRC failure from the default image
            // shows.
            Assert.Equal("CUMCHARGERAHRETURNED,1234.5, CRC Failed", File.ReadAllLines(Path.ChangeExtension(nvsRead, ".csv"))[4]);

            BinParseFileSelectionForm binForm = Get<BinParseFileSelectionForm>(mainForm, "binParseFileSelectionForm");
            // The button shows the form held in binParseFileSelectionForm, and the test fills in
            // its path and parses.
            Get<ToolStripButton>(mainForm, "binFileParsingButton").PerformClick();
            string datlog = Path.Combine(charger, "datlog", "datlog.bin");
            Get<TextBox>(binForm, "binFileTextBox").Text = datlog;
            Get<Button>(binForm, "parseButton").PerformClick();
            string[] csv = File.ReadAllLines(Path.ChangeExtension(datlog, ".csv"));
            Assert.Equal("1001,1,-2.5,26.5,26.25,25,1.5,Bulk,LessThan80,,40,230", String.Join(",", csv[2].Split(',').Take(12)));
            binForm.Close();
            // Closing the parse form leaves it undisposed, so the field still holds a form the
            // button can show again.
            Assert.False(binForm.IsDisposed);

            // A dropped log is converted on a worker; its message box is answered from here.
            File.Delete(Path.ChangeExtension(datlog, ".csv"));
            Drop(datlog);
            // Conversion ends with a message box, so the wait lasts until the CSV exists and no
            // modal form remains open.
            PumpUntil(() => File.Exists(Path.ChangeExtension(datlog, ".csv")) && !Application.OpenForms.Cast<Form>().Any(f => f.Modal));
        }
    }
}
