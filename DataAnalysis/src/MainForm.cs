/*
 * Main window of a charger data tool. It shows chargers stored in a local SQLite database in a
 * summary grid and imports new charge-cycle data from removable drives, chosen folders, dropped
 * files or CAN capture files. Each import path first builds a map from serial number to
 * name-sorted log buffers (CopyValidBinFilesFromFolder or CopyValidBinFilesFromCANFiles) and puts
 * NVS blobs straight into serialNumToNVSData and serialNumToIsCobs. USBImportAndRefresh then
 * writes the data on a background worker through ImportBinFilesFromBuffer, and on completion
 * reloads with GetAllChargers, QueryLastAddedChargers and RefreshChargerTable. The static
 * connection cnn is opened in MainForm_Load and shared by every query here and by the cycle view.
 * A timer-driven worker polls for removable drives and updates the import drop-down on the UI
 * thread.
 */
using EventLoggingDBLib;
using NVDataImporter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DataAnalysis
{
    public class MainForm : Form
    {
        //Constants
        public static string SupportFolderPath = Path.Combine(Application.StartupPath, "Support");
        /// <summary>
        /// Number of most recent cycles, ordered by CycleId descending, used to decide the alarm
        /// and fault columns and passed to the cycle view; -1 leaves out the LIMIT clause so all
        /// cycles count. cycleLimitTextBox_KeyDown sets it, and typing "all" maps to -1.
        /// </summary>
        public static int limit = 50;
        /// <summary>
        /// One open developer summary window per serial number; displayChargerSummary focuses an
        /// existing entry instead of creating a second window.
        /// </summary>
        public static Dictionary<string, DevChargerSummaryForm> SerialNumToDevChargerSummaryForm = new Dictionary<string, DevChargerSummaryForm>();
        /// <summary>
        /// Same per-serial reuse as the developer map, for the windows shown at the "user" access
        /// level.
        /// </summary>
        public static Dictionary<string, UserChargerSummaryForm> SerialNumToUserChargerSummaryForm = new Dictionary<string, UserChargerSummaryForm>();
        /// <summary>
        /// Serial numbers that have cycle rows still flagged LastAdded = 'True'.
        /// QueryLastAddedChargers refills it, and ApplyFilterToChargerSummary reads it when NEW
        /// DATA ONLY is checked.
        /// </summary>
        public static HashSet<string> newlyAddedChargers = new HashSet<string>();        

        //DataGridViw -> Query Results -> Charger Menu
        private struct ColumnAttribute {
            public string name;
            public string headerText;
            public Type type;
            public DataGridViewAutoSizeColumnMode autoSizeMode;
            /// <summary>
            /// A column with visibility false still exists in the DataTable and takes part in
            /// sorting and export filtering, but is hidden in the grid; Sort uses this.
            /// </summary>
            public bool visibility;

            public ColumnAttribute(string name, string headerText, Type type, 
                DataGridViewAutoSizeColumnMode autoSizeMode, bool visibility) { 
                this.name = name;
                this.headerText = headerText;
                this.type = type;
                this.autoSizeMode = autoSizeMode;
                this.visibility = visibility;
            }
        }
        /// <summary>
        /// Maps a serial number to the grid column indexes whose NVS field failed its checksum.
        /// RefreshChargerTable fills it and ChangeChargerSummaryRowColor paints those cells red. It
        /// is keyed by serial rather than by row index because sorting and filtering reorder rows.
        /// </summary>
        private Dictionary<string, List<int>> RowCellIdxCRCFailed = new Dictionary<string, List<int>>();
        /// <summary>
        /// Created in MainForm_Load once cnn is open and docked into Panel2. displayChargeCycles
        /// switches to it, and it is refreshed whenever the limit or the NEW DATA ONLY filter
        /// changes.
        /// </summary>
        private ChargerCycleControl chargerCycleControls;
      

        /// <summary>
        /// The single connection opened in MainForm_Load and kept open for the form's lifetime.
        /// ImportBinFilesFromBuffer also uses it from a worker thread while the toolbar is
        /// disabled.
        /// </summary>
        public static SQLiteConnection cnn = null;                       
        
        //Data
  
        public static DataRecordMetaData sDataRecordMetaData = new DataRecordMetaData(Path.Combine(SupportFolderPath, "DataFormats.xml"),
                                                                                      Path.Combine(SupportFolderPath, "DataFields.xml"),
                                                                                      Path.Combine(SupportFolderPath, "DataRecords.xml"),
                                                                                      Path.Combine(SupportFolderPath, "FieldValueMap.xml"));
        /// <summary>
        /// Error logs from imports are appended under this folder; MainForm_Load creates it when
        /// missing.
        /// </summary>
        public string loggingFolderPath;
        public string reportFolderPath;
        /// <summary>
        /// Database file under Program.dataFolder\Support. When it does not exist, MainForm_Load
        /// copies it from the empty template in the application's Support folder.
        /// </summary>
        public string DBFilePath;
        

        /// <summary>
        /// Raw NVS blob per serial. GetAllChargers rebuilds it from the database, and the import
        /// readers add to it before the database write, so it can briefly hold serials that are not
        /// yet stored.
        /// </summary>
        public Dictionary<string, byte[]> serialNumToNVSData;
        /// <summary>
        /// Charger table key per serial; ChargeCycleSummary rows refer to it through ChargerId.
        /// ImportBinFilesFromBuffer inserts a Charger row only for serials missing here.
        /// </summary>
        public Dictionary<string, int> serialNumToCId;
        /// <summary>
        /// Per serial, the flag passed as cobsEncoded when the NVS blob is decoded: true for
        /// NvsCobs.bin data, false for NvsRead.bin data.
        /// </summary>
        public Dictionary<string, bool> serialNumToIsCobs;
        /// <summary>
        /// Decoded NVS fields per serial. Each tuple holds the parameter definition, the value text
        /// and whether its checksum passed. RefreshChargerTable shows a value only when that flag
        /// is true.
        /// </summary>
        public Dictionary<string, Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>>> serialNumTofieldValueToDisplay;

        //Import CAN
        private Dictionary<string, byte[]> FileNameToCANTokens;

        /// <summary>
        /// The helper forms are created once in the constructor and reused; their click handlers
        /// focus the form when it is already visible instead of opening another.
        /// </summary>
        private BinParseFileSelectionForm binParseFileSelectionForm;
        private NvsParseFileSelectionForm nvsParseFileSelectionForm;
        private ProgressForm progressForm;
        /// <summary>
        /// "dev" enables CAN import, bin and NVS parsing, developer summary windows and parsing of
        /// dropped files; "user" gets the simpler summary window.
        /// </summary>
        public static string accessLevel = "dev";
        /// <summary>
        /// Counts imports in flight. The first push suspends layout and the last pop resumes it, so
        /// overlapping imports do not resume layout early.
        /// </summary>
        private Stack refreshStack = new Stack();

        /// <summary>
        /// Lets SetProgressPercentage re-invoke itself on the UI thread.
        /// </summary>
        private delegate void SetProgressPercentageCallback(int percentage);

        /// <summary>
        /// Builds the helper forms and the drive-polling worker and hides the toolbar buttons that
        /// depend on a selection; ChargerSummaryDataGridView_SelectionChanged shows them later. It
        /// also registers the byte markers used to split CAN files. The polling worker is only
        /// created here; timDriveUpdater_Tick starts it.
        /// </summary>
        public MainForm(string accessLevel) {            
            InitializeComponent();
            progressForm = new ProgressForm();
            binParseFileSelectionForm = new BinParseFileSelectionForm();
            nvsParseFileSelectionForm = new NvsParseFileSelectionForm(this);
            CheckForUSB = new System.ComponentModel.BackgroundWorker();
            CheckForUSB.DoWork += new System.ComponentModel.DoWorkEventHandler(checkingForUSB);
            string[] version = Application.ProductVersion.Split('.');
            this.Text += ": Version " + version[0] + "." + version[1] + "." + version[2];
            
            BackButton.Visible = false;   
            // Panel1 (the charger grid) starts visible and Panel2 (the cycle view) hidden.
            // displayChargeCycles and BackButton_Click swap the two.
            splitContainer1.Panel1Collapsed = false;
            splitContainer1.Panel2Collapsed = true;

            chargerSummaryButton.Visible = false;
            chargerSummarySeparator.Visible = false;

            ChargeCyclesButton.Visible = false;
            ChargeCyclesSeparator.Visible = false;

            DeleteChargerButton.Visible = false;
            DeleteChargerSeparator.Visible = false;
            MainForm.accessLevel = accessLevel;
            // Any level other than "dev" hides CAN import and both parsing tools. The drag-drop
            // handler and displayChargerSummary check the same value separately.
            if (accessLevel != "dev") {
                ImportCANButton.Visible = false;
                importCANSeparator.Visible = false;

                binFileParsingButton.Visible = false;
                binSeparator.Visible = false;

                nvsFileParsingButton.Visible = false;
                nvsSeparator.Visible = false;
            }

            // Each key names a piece embedded in a CAN capture, and its value is the marker that
            // comes just before that piece's bytes. CopyValidBinFilesFromCANFiles scans for every
            // marker. The key text matters: "NvsCobs.bin" supplies the serial number, and only
            // keys ending in ".bin" are kept as log buffers, so syslog.txt content is dropped.
            FileNameToCANTokens = new Dictionary<string, byte[]>();
            FileNameToCANTokens["datlog.bin"]   = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00 };
            FileNameToCANTokens["lifelog.bin"]  = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00 };
            FileNameToCANTokens["syslog.txt"]   = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x03, 0x00, 0x00, 0x00, 0x00 };
            FileNameToCANTokens["NvsCobs.bin"]  = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x04, 0x00, 0x00, 0x00, 0x00 };

            // Must run before MainForm_Load, because it binds the DataTable that
            // RefreshChargerTable clears and fills.
            initializeGridViewTables();
        }

        private void DataAnalysisMainForm_Shown(object sender, EventArgs e) {
            // Restarts the poll timer after every completed drive scan, so scans run one after
            // another with the timer interval between them and never overlap.
            CheckForUSB.RunWorkerCompleted += new RunWorkerCompletedEventHandler((s, arg) => { timDriveUpdater.Start(); });
            // Applied again here because MainForm_Load refreshes the table before
            // QueryLastAddedChargers fills newlyAddedChargers.
            ApplyFilterToChargerSummary();
            InitWarnDlg.CloseForm();
        }

        /// <summary>
        /// Resolves the data folders, creates any that are missing, seeds the database from the
        /// template when needed, opens the shared connection and loads the grid. The order matters:
        /// cnn must be open before ChargerCycleControl and GetAllChargers use it, and
        /// GetAllChargers must fill the dictionaries before RefreshChargerTable reads them.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e) {
            loggingFolderPath = Path.Combine(Program.dataFolder, "Logging");
            reportFolderPath = Path.Combine(Program.dataFolder, "Report");
            DBFilePath = Path.Combine(Program.dataFolder, "Support", "SMP_ChargeCycleDB.sqlite");

            if (!Directory.Exists(Path.Combine(Program.dataFolder, "Support")))
                Directory.CreateDirectory(Path.Combine(Program.dataFolder, "Support"));

            if (!Directory.Exists(loggingFolderPath))
                Directory.CreateDirectory(loggingFolderPath);

            if (!File.Exists(DBFilePath)) {
                File.Copy(Path.Combine(SupportFolderPath, "Empty_SMP_ChargeCycleDB.sqlite"), DBFilePath, true);
                // Setting attributes to Normal clears any read-only flag the copied template
                // carried, so SQLite can write to the new database.
                File.SetAttributes(DBFilePath, FileAttributes.Normal);
            }

            cnn = new SQLiteConnection("Data Source=" + DBFilePath);
            cnn.Open();

            chargerCycleControls = new ChargerCycleControl(cnn, accessLevel == "dev");
            chargerCycleControls.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.Panel2.Controls.Add(chargerCycleControls);

            // Loads every charger and decodes its NVS blob before the grid is built from these
            // dictionaries.
            GetAllChargers();
            RefreshChargerTable();
            // Runs after RefreshChargerTable here, so the filter applied inside that call sees the
            // previous set; DataAnalysisMainForm_Shown applies the filter again.
            QueryLastAddedChargers();
        }




        // Removable Drive Import
        // Detect if Removable drives connect or disconnect periodically
        private void checkingForUSB(System.Object sender, DoWorkEventArgs e) {
            // Maps each ready removable drive root to its menu text. An empty string means the
            // drive already has a menu item, so the item is kept but not added again. Drives
            // missing from this map lose their items below.
            Dictionary<string, string> driveNameToText = new Dictionary<string, string>();
            try {                
                foreach (DriveInfo drive in DriveInfo.GetDrives()) {
                    if (drive.IsReady && drive.DriveType == System.IO.DriveType.Removable) {
                        DirectoryInfo dir = new DirectoryInfo(drive.Name);
                        driveNameToText[drive.Name] = "";
                        if (!importChargerDropDownButton.DropDownItems.ContainsKey(drive.Name)) {
                            // Walks the whole drive tree on the worker thread, so large drives
                            // slow the scan, not the UI.
                            int numCharger = findNumCharger(dir);
                            // Example: a drive labelled DATA at E:\ holding 2 chargers gives "DATA
                            // (E:\) - 2 Chargers"; 1 or 0 chargers gives the singular "Charger".
                            driveNameToText[drive.Name] = drive.VolumeLabel + " (" + drive.Name + ") - " + numCharger + " Charger" + (numCharger > 1 ? "s" : "");
                        }
                    }
                }
            } catch (Exception) {
                // Sometimes there are issues during I/O bound tasks such as GetDrives
            }

            // Menu changes run on the UI thread. New drive items are added first and each is named
            // after its drive root, so ImportRemovableDrive_Click can pass button.Name as the
            // folder to search. Items whose drive is not in the map are then removed. If GetDrives
            // threw, the map holds only the drives reached before the error, and items for the
            // other drives are removed.
            MethodInvoker mi = () => {
                for (int i = 0; i < driveNameToText.Keys.Count; i++) {
                    string driveName = driveNameToText.Keys.ElementAt(i);
                    if (driveNameToText[driveName] != "") {
                        importChargerDropDownButton.DropDownItems.Add(driveNameToText[driveName]);
                        // The item just added is the last one, so its index is Count - 1.
                        int j = importChargerDropDownButton.DropDownItems.Count - 1;
                        importChargerDropDownButton.DropDownItems[j].Name = driveName;
                        importChargerDropDownButton.DropDownItems[j].Click += new EventHandler(ImportRemovableDrive_Click);
                    }
                }


                // Index 0 is the fixed "Browse Folder" item and is never removed. The walk runs
                // backwards so a removal does not skip the item after it.
                for (int i = importChargerDropDownButton.DropDownItems.Count - 1; i >= 1; i--) {
                    string driveName = importChargerDropDownButton.DropDownItems[i].Name;
                    if (!driveNameToText.Keys.Contains(driveName)) {
                        importChargerDropDownButton.DropDownItems.RemoveByKey(driveName);
                    }
                }

            };
            // On the worker thread the update is posted with BeginInvoke, which does not wait, so
            // the worker finishes without waiting for the menu to change.
            if (importChargerDropDownButton.GetCurrentParent().InvokeRequired) {
                this.BeginInvoke(mi);
            } else {
                mi();
            }
        }

        /// <summary>
        /// Rebuilds all four serial-number dictionaries from the Charger table. Replacing the
        /// earlier instances drops entries that an import added but the database does not hold.
        /// Each row's NVS blob is decoded once here, and RefreshChargerTable later reads the
        /// decoded fields without decoding again.
        /// </summary>
        private void GetAllChargers() {
            serialNumTofieldValueToDisplay = new Dictionary<string, Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>>>();
            serialNumToNVSData = new Dictionary<string, byte[]>();
            serialNumToIsCobs = new Dictionary<string, bool>();
            serialNumToCId = new Dictionary<string, int>();

            SQLiteCommand chargerselectcommand = new SQLiteCommand(cnn);
            chargerselectcommand.CommandText = "SELECT SerialNum, CId, NVSData, IsCobs FROM Charger";
            using (SQLiteDataReader chargerselectcommandReader = chargerselectcommand.ExecuteReader()) {
                while (chargerselectcommandReader.Read()) {
                    string serialNum = chargerselectcommandReader.GetString(0);
                    serialNumToCId[serialNum] = chargerselectcommandReader.GetInt32(1);
                    // The blob is read into a scratch buffer of 16,777,216 bytes and then copied
                    // into an array trimmed to the bytes actually returned; a longer blob is cut
                    // to the buffer size.
                    int bufferSize = 16777216;
                    byte[] buffer = new byte[bufferSize];

                    long bytesReceived = chargerselectcommandReader.GetBytes(2, 0, buffer, 0, buffer.Length);
                    byte[] dataBuffer = new byte[bytesReceived];
                    Array.Copy(buffer, dataBuffer, bytesReceived);
                    serialNumToNVSData[serialNum] = dataBuffer;

                    var isCobs = chargerselectcommandReader.GetBoolean(3);
                    serialNumToIsCobs[serialNum] = isCobs;
                    // Decoding loads the schema XML for every charger, so startup time grows with
                    // the number of chargers.
                    serialNumTofieldValueToDisplay[serialNum] = GetNVSFieldValueToDisplay(dataBuffer, isCobs);
                }
                chargerselectcommandReader.Close();
            }

        }

        /// <summary>
        /// Binds an empty DataTable to the grid and defines eight columns under keys 0 to 7. Adding
        /// them in key order keeps the grid's column order the same as the table's, and
        /// RefreshChargerTable depends on that when it adds a row as an array indexed by grid
        /// column. Sort is a hidden numeric priority, and the default view orders by it descending.
        /// </summary>
        private void initializeGridViewTables() {
            DataTable chargerQuery = new DataTable();
            ChargerSummaryDataGridView.DataSource = chargerQuery;

            Dictionary<int, ColumnAttribute> columnNames = new Dictionary<int, ColumnAttribute>();
            int i = 0;
            columnNames.Add(i++, new ColumnAttribute("SerialNum", "Serial Number",  typeof(string), DataGridViewAutoSizeColumnMode.AllCellsExceptHeader, true));
            columnNames.Add(i++, new ColumnAttribute("LASTAPPINFO", "SW Version", typeof(string), DataGridViewAutoSizeColumnMode.Fill, true));
            columnNames.Add(i++, new ColumnAttribute("AlgoID", "Active Algorithm", typeof(int), DataGridViewAutoSizeColumnMode.Fill, true));
            columnNames.Add(i++, new ColumnAttribute("FaultIdCurve", "Faults", typeof(string), DataGridViewAutoSizeColumnMode.Fill, true));
            columnNames.Add(i++, new ColumnAttribute("AlarmIdCurve", "Alarms/Errors", typeof(string), DataGridViewAutoSizeColumnMode.Fill, true));

            columnNames.Add(i++, new ColumnAttribute("CUMCHARGERAHRETURNED", "Lifetime Amp-Hr Returned", typeof(double), DataGridViewAutoSizeColumnMode.Fill, true));
            columnNames.Add(i++, new ColumnAttribute("CUMCHARGECYCLECOUNT", "Lifetime Cycles", typeof(double), DataGridViewAutoSizeColumnMode.Fill, true));

            columnNames.Add(i++, new ColumnAttribute("Sort", "Sorting", typeof(double), DataGridViewAutoSizeColumnMode.Fill, false));

            // Iterates keys 0 to Count-1, which works because the keys were assigned with i++ and
            // have no gaps.
            for (i = 0; i < columnNames.Keys.Count; i++) {
                ColumnAttribute attribute = columnNames[i];
                DataColumn nameColumn = new DataColumn(attribute.name, attribute.type);
                // Allowing nulls lets RefreshChargerTable pass null for a value whose checksum
                // failed, which shows as an empty cell.
                nameColumn.AllowDBNull = true;
                chargerQuery.Columns.Add(nameColumn);
                // Under Mono the grid makes no column for one added to the table it is bound to.
                if (!ChargerSummaryDataGridView.Columns.Contains(attribute.name)) {
                    ChargerSummaryDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = attribute.name, DataPropertyName = attribute.name, HeaderText = attribute.name, ValueType = attribute.type });
                }

                ChargerSummaryDataGridView.Columns[attribute.name].HeaderText = attribute.headerText;
                ChargerSummaryDataGridView.Columns[attribute.name].AutoSizeMode = attribute.autoSizeMode;
                ChargerSummaryDataGridView.Columns[attribute.name].Visible = attribute.visibility;
                ChargerSummaryDataGridView.Columns[attribute.name].ToolTipText = "Click to Sort a Column";
            }

            // ChangeChargerSummaryRowColor and unsort_Click depend on this "[name] DIR" form: the
            // colouring code reads the column name between the brackets.
            chargerQuery.DefaultView.Sort = "[Sort] DESC";

            ChargerSummaryDataGridView.Columns["AlgoID"].DefaultCellStyle.Font = new Font(Control.DefaultFont, FontStyle.Italic);
            // Freezing the first column, SerialNum, keeps the serial in view while scrolling
            // sideways.
            ChargerSummaryDataGridView.Columns[0].Frozen = true;
        }


        /// <summary>
        /// Returns the pixel width of the longest space-separated word of a header plus two spaces
        /// of padding, which is the narrowest width at which wrapped headers do not break a word.
        /// For example "Lifetime Amp-Hr Returned" measures "Returned  ". When two words are equally
        /// long, the first one wins.
        /// </summary>
        private int getColWidth(string colName) {
            string[] splits = colName.Split(' ');
            string max = "";
            if (splits.Length > 0) {
                max = splits.First();
            }
            foreach (string text in splits) {
                if (text.Length > max.Length) {
                    max = text;
                }
            }
            // Two spaces for padding
            return TextRenderer.MeasureText(max + "  ", Control.DefaultFont).Width;
        }

        /// <summary>
        /// Orders empty or DBNull cells after filled ones. The first cell is checked first, so two
        /// empty cells give 1. Filled cells are compared through IComparable, so both values must
        /// be of comparable types.
        /// </summary>
        private void DataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e) {
            if (DBNull.Value.Equals(e.CellValue1) || e.CellValue1.ToString() == "") {
                e.SortResult = 1;
            }
            else if (DBNull.Value.Equals(e.CellValue2) || e.CellValue2.ToString() == "") {
                e.SortResult = -1;
            }
            else {
                e.SortResult = (e.CellValue1 as System.IComparable).CompareTo(e.CellValue2 as System.IComparable);
            }
            e.Handled = true;
        }

        // This method invokes itself on the main thread when called from another thread
        public void SetProgressPercentage(int percentage) {
            if (this.InvokeRequired) {
                SetProgressPercentageCallback callback = new SetProgressPercentageCallback(SetProgressPercentage);
                try {
                    this.Invoke(callback, new object[] { percentage });
                } catch(ObjectDisposedException) {
                    // This is to catch the case when you close the window while the data is still importing
                }
                
            }
            else { // if being called from main thread
                progressForm.SetPercentage(percentage);
            }
        }

        // Refresh Table
        private void QueryLastAddedChargers() {
            newlyAddedChargers.Clear();
            SQLiteCommand reponsetablecommand = new SQLiteCommand(cnn);
            reponsetablecommand.CommandText = "  SELECT SerialNum" +
                                              "   FROM Charger" +
                                              "  WHERE Charger.CId IN" +
                                              "  (" +
                                              "   SELECT DISTINCT ChargeCycleSummary.chargerId" +
                                              "  FROM ChargeCycleSummary" +
                                              "   WHERE ChargeCycleSummary.LastAdded = 'True')";
            SQLiteDataReader reponsedatatable = reponsetablecommand.ExecuteReader();
            while (reponsedatatable.Read()) {
                if (!reponsedatatable.IsDBNull(0)) {
                    String serialNum = reponsedatatable.GetString(0);
                    // Add to the Query result to display bold and highlighted at first
                    newlyAddedChargers.Add(serialNum);
                }
            }
            reponsedatatable.Close();
        }

        // This function parses out point curves for AlarmFault and TerminationReason.
        // They are both actually saved in the database as point value strings which is 
        // essentially a massive varchar. They are indexed using the curve's column name
        // ex. AlarmIdCurve or TerminationReasonCurve. The string is pipe delimited with
        // the pipes indicating a change in point value. The point values are delimited by
        // single bracket pairs with a time and value seperated by a comma and the value 
        // enclosed by double quotes.
        // ex. Cid:AlarmIdCurve|[0,"ALMFLT_eStart"]|[116000,"ALMFLT_eStop"]
        public double getNonNumericalStartStopChargerCurvesFromDB(bool getIdle, string columnNameStartStop,
                                                                  string cycleSummaryCid,
                                                                  List<Tuple<double, string>> returnedGraph) {
            // Only the Cid is bound as a parameter. The curve column name is placed into the SQL
            // text, so it must name a real ChargeCycleSummary column.
            SQLiteCommand reponsetablecommand = new SQLiteCommand(cnn);
            reponsetablecommand.CommandText = "";
            // columnNameStartStop has the form "<curve>,<key>". For example "AlarmId,OverTemp"
            // selects column AlarmIdCurve and key OverTemp. A value without a comma makes
            // Substring throw.
            string curveVarName = columnNameStartStop.Substring(0, columnNameStartStop.IndexOf(",")) + "Curve";
            string columnName = columnNameStartStop.Substring(columnNameStartStop.IndexOf(",") + 1);

            reponsetablecommand.CommandText = "SELECT ChargeCycleSummary." + curveVarName + "," +
                                              "        ChargeCycleSummary.ChargeBeginTime" +
                                              "   FROM ChargeCycleSummary" +
                                              "   WHERE ChargeCycleSummary.Cid = @Cid  ";
            reponsetablecommand.Parameters.AddWithValue("@Cid", cycleSummaryCid);

            SQLiteDataReader reponsedatatable = reponsetablecommand.ExecuteReader();
            Dictionary<string, string> curveValueToColumKeyPairs = new Dictionary<string, string>();
            // Stays 0 when getIdle is true or the begin time is NULL, so then no point is dropped
            // by the time check below.
            double chargingBeginTime = 0.0;
            while (reponsedatatable.Read()) {
                // With several matching rows, the last row read sets the begin time and its key
                // segments overwrite earlier ones.
                if (!getIdle && !reponsedatatable.IsDBNull(1)) {
                    String reponseDBString = reponsedatatable.GetString(1);
                    chargingBeginTime = Convert.ToDouble(reponseDBString);
                }

                if (!reponsedatatable.IsDBNull(0)) {
                    string curveDBString = reponsedatatable.GetString(0);
                    // Each pipe-separated segment is "key:points". For example
                    // "K:[0,Start][500,Stop]" stores key K with value "[0,Start][500,Stop]". A
                    // repeated key keeps its last value, and a non-empty segment without ':' makes
                    // Substring throw.
                    string[] splits = curveDBString.Split('|');

                    foreach (string split in splits) {
                        // [0, 'start'], DB String. Pipes are seperators
                        if (split != "") {
                            string curveKeyString = split.Substring(0, split.IndexOf(":"));
                            string curveValueString = split.Substring(split.IndexOf(":") + 1);
                            curveValueToColumKeyPairs[curveKeyString] = curveValueString;
                        }
                    }
                }
            }
            reponsedatatable.Close();

            List<Tuple<double, string>> listOfColumKeyPairs = new List<Tuple<double, string>>();
            // When the key is absent, returnedGraph is left untouched and only the begin time is
            // returned.
            if (!curveValueToColumKeyPairs.ContainsKey(columnName))
                return chargingBeginTime;
            string curveValue = curveValueToColumKeyPairs[columnName];

            // [0,10, .] [10,20, p]
            string[] kvPair = curveValue.Split('[', ']');

            foreach (string splitData in kvPair) {
                if (splitData != "") {
                    string time = splitData.Split(',')[0];
                    string key = splitData.Split(',')[1];
                    // Points earlier than the charge begin time are dropped. A point exactly at
                    // the begin time is kept.
                    if (chargingBeginTime <= Convert.ToDouble(time)) {
                        Tuple<double, string> timeKeyPair = new Tuple<double, string>(Convert.ToDouble(time), key);
                        listOfColumKeyPairs.Add(timeKeyPair);
                    }
                }
            }

            foreach (Tuple<double, string> timeKeyPair in listOfColumKeyPairs) {
                double time = timeKeyPair.Item1;
                string key = timeKeyPair.Item2;

                // A start value adds a point labelled with the key and a stop value adds a point
                // with an empty label, so the graph shows the key only between a start and the
                // following stop. Other values add nothing. Points are appended; the caller owns
                // and clears the list.
                if (key == "ALMFLT_eStarted" || key == "Start") {
                    Tuple<double, string> graphPair = new Tuple<double, string>(time, columnName);
                    returnedGraph.Add(graphPair);
                }
                if (key == "ALMFLT_eStopped" || key == "Stop") {
                    Tuple<double, string> graphPair = new Tuple<double, string>(time, "");
                    returnedGraph.Add(graphPair);
                }
            }

            return chargingBeginTime;
        }

        // Tabts Non-numerical charger curves. Very similar to the above function but only
        // displays the key (strings).
        public double getNonNumericalChargerCurvesFromDB(bool getIdle, string columnName,
                                                         string cycleSummaryCid,
                                                         List<Tuple<double, string>> returnedGraph) {
            // Reads a curve stored as "[time,key][time,key]..." and appends every point at or
            // after the charge begin time. When the first kept point follows a dropped one, the
            // dropped point's key is also added at the begin time itself, so the graph starts with
            // the value in force then. Example with begin 100 and "[0,A][150,B][300,C]": the
            // result is (100,A), (150,B), (300,C).
            SQLiteCommand reponsetablecommand = new SQLiteCommand(cnn);
            reponsetablecommand.CommandText = "SELECT ChargeCycleSummary." + columnName + "," +
                                              "        ChargeCycleSummary.ChargeBeginTime" +
                                              "   FROM ChargeCycleSummary" +
                                              "   WHERE ChargeCycleSummary.Cid = @Cid  ";
            reponsetablecommand.Parameters.AddWithValue("@Cid", cycleSummaryCid);
            SQLiteDataReader reponsedatatable = reponsetablecommand.ExecuteReader();

            double chargingBeginTime = 0.0;
            while (reponsedatatable.Read()) {
                if (!getIdle && !reponsedatatable.IsDBNull(1)) {
                    String reponseDBString = reponsedatatable.GetString(1);
                    chargingBeginTime = Convert.ToDouble(reponseDBString);
                }

                if (!reponsedatatable.IsDBNull(0)) {

                    String reponseDBString = reponsedatatable.GetString(0);
                    string[] splits = reponseDBString.Split(new char[] { '[', ']' });

                    string prevSplitData = "";
                    foreach (string splitData in splits) {
                        if (splitData != "") {
                            string time = splitData.Split(',')[0];
                            string key = splitData.Split(',')[1];
                            if (chargingBeginTime <= Convert.ToDouble(time)) {
                                // check prevData, if it's before chargBeginTime, chagrBeginTime is that mapped value.
                                if (prevSplitData != "") {
                                    string prevTime = prevSplitData.Split(',')[0];
                                    string prevKey = prevSplitData.Split(',')[1];
                                    if (chargingBeginTime > Convert.ToDouble(prevTime)) {
                                        Tuple<double, string> prevTimeKeyPair = new Tuple<double, string>(chargingBeginTime, prevKey);
                                        returnedGraph.Add(prevTimeKeyPair);
                                    }
                                }

                                Tuple<double, string> timeKeyPair = new Tuple<double, string>(Convert.ToDouble(time), key);
                                returnedGraph.Add(timeKeyPair);
                            }
                            prevSplitData = splitData;
                        }
                    }
                }
            }
            reponsedatatable.Close();
            return chargingBeginTime;
        }

        /// <summary>
        /// Returns true when the value lies inside any inclusive [lower, upper] range of the field,
        /// and false when it lies in none or the list is empty.
        /// </summary>
        public static bool valueWithinLimitRange(DataField curveFieldMeta, double value) {
            for (int i = 0; i < curveFieldMeta.dataFieldRangeCheckList.Count; i++) {
                DataFieldRangeCheck range = curveFieldMeta.dataFieldRangeCheckList[i];
                if (range.getLowerRange() <= value && range.getUpperRange() >= value) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the parent folder name when the folder is datlog, lifelog or NVS (names compared
        /// exactly, case-sensitive), otherwise "". For example "E:\1234\datlog" gives "1234". It is
        /// used to label unreadable folders with their charger serial.
        /// </summary>
        private string FindSerialNumFromDirectory(string subDirStr) {
            string serialNum = "";
            DirectoryInfo subDir = new DirectoryInfo(subDirStr);
            if (subDir.Name == "datlog" || subDir.Name == "lifelog" || subDir.Name == "NVS") {
                serialNum = subDir.Parent.Name;
                return serialNum;
            }
            return serialNum;
        }

        /// <summary>
        /// Recursively collects files whose extension equals endWithStr, ignoring case. The pattern
        /// "*.bin" can also match longer extensions such as ".bin1", so the extension is compared
        /// again. A folder that throws is recorded in errorDirectory and its subfolders are not
        /// searched, but files already added from it stay in the list.
        /// </summary>
        private void subDirectoryParse(DirectoryInfo directory, string endWithStr, 
                                                  ref List<FileInfo> filePathRes,
                                                  ref List<DirectoryInfo> errorDirectory) {
            try {
                FileInfo[] files = directory.GetFiles("*" + endWithStr);
                foreach (FileInfo file in files) {
                    if (String.Compare(file.Extension, endWithStr, true) == 0) {
                        filePathRes.Add(file);
                    }
                }

                DirectoryInfo[] directories = directory.GetDirectories();
                foreach (DirectoryInfo subDir in directories) {
                    subDirectoryParse(subDir, endWithStr, ref filePathRes, ref errorDirectory);
                }

            }
            catch (Exception) {
                // in case there are folder access issues we should keep track of the folders so that it doesnt re-search those folders.
                errorDirectory.Add(directory);
            }
        }

        /// <summary>
        /// Splits each CAN capture at every registered marker, takes the serial number from the
        /// embedded NvsCobs.bin, stores that NVS buffer in the shared dictionaries, and returns the
        /// ".bin" log buffers per serial sorted by name. Files with no readable serial are skipped
        /// and listed in one warning at the end. A later file with the same serial replaces the
        /// earlier file's logs.
        /// </summary>
        private Dictionary<string, SortedDictionary<string, byte[]>> CopyValidBinFilesFromCANFiles(params string[] fileNames) {
            string errorMessage = "";    
            Dictionary<string, SortedDictionary<string, byte[]>> serialNumToSortedBins = new Dictionary<string, SortedDictionary<string, byte[]>>();

            foreach (string fileName in fileNames) {
                // The whole file is read into memory. A file that cannot be opened throws out of
                // this method and stops the remaining files.
                BinaryReader fileReader = new BinaryReader(File.Open(fileName, FileMode.Open));
                int bufferSize = (int)fileReader.BaseStream.Length;
                byte[] fileBuffer = new byte[bufferSize];
                fileReader.Read(fileBuffer, 0, bufferSize);
                fileReader.Close();

                SortedDictionary<int, string> tokenIndexSortedTokenNameDict = new SortedDictionary<int, string>();
                // Tries every marker at every byte offset. The sorted map then lists the pieces in
                // file order, keyed by the offset where each marker starts.
                for (int i = 0; i < fileBuffer.Length; ++i) {
                    Dictionary<string, int> tokenNameToIdx = match(fileBuffer, FileNameToCANTokens, i);
                    foreach (string tokenName in tokenNameToIdx.Keys) {
                        int tokenIndex = tokenNameToIdx[tokenName];
                        tokenIndexSortedTokenNameDict[tokenIndex] = tokenName;
                    }
                }

                // Use the sorted dictionary to extract content from the CAN file
                Dictionary<string, byte[]> fileNameToBinLogContent = new Dictionary<string, byte[]>();
                List<int> offsetList = tokenIndexSortedTokenNameDict.Keys.ToList();
                // Each piece runs from just after its marker to the start of the next marker, or
                // to the end of the file for the last one; bytes before the first marker are
                // ignored. With 9-byte markers at offsets 10 and 50, the first piece is bytes 19
                // to 49, length 50 - 10 - 9 = 31.
                for (int i = 0; i < offsetList.Count; ++i) {
                    int offset = offsetList[i];
                    string tokenFileName = tokenIndexSortedTokenNameDict[offset];
                    int tokenSize = FileNameToCANTokens[tokenFileName].Length;
                    int bufferLen;
                    if (i + 1 < offsetList.Count) {
                        bufferLen = offsetList[i + 1] - offsetList[i] - tokenSize;
                    } else {
                        bufferLen = fileBuffer.Length - offsetList[i] - tokenSize;
                    }
                    byte[] binLogContent = new byte[bufferLen];
                    Array.Copy(fileBuffer, offset + tokenSize, binLogContent, 0, bufferLen);

                    // A repeated name gets "1" appended, giving "datlog.bin1", "datlog.bin11" and
                    // so on. Those names no longer have the extension ".bin", so the filter below
                    // drops them.
                    while (fileNameToBinLogContent.ContainsKey(tokenFileName)) {
                        tokenFileName += "1";
                    }
                    fileNameToBinLogContent[tokenFileName] = binLogContent;
                }

                string serialNumber = "";
                try {
                    // SMPSERIALNUM is read as '|'-separated numbers, each taken as a character
                    // code; for example "49|50|51" gives "123". Parts that do not parse as short
                    // are skipped. A missing NvsCobs.bin piece or field throws, and the file is
                    // reported and skipped.
                    string[] strValues = GetNVSFieldValueToDisplay(fileNameToBinLogContent["NvsCobs.bin"], true)["SMPSERIALNUM"].Item2.Split('|');
                    foreach (string strValue in strValues) {
                        short shortValue;
                        if (short.TryParse(strValue, out shortValue)) {
                            serialNumber += (char)shortValue;
                        }
                    }
                } catch (Exception) {
                    // exception will be thrown if it cannot find serial number inside NVS
                    errorMessage += "Invalid CAN File: " + fileName + Environment.NewLine;
                    continue;
                }

                // The NVS piece goes into the shared dictionaries now, ahead of the database
                // write. The other ".bin" pieces, such as datlog.bin and lifelog.bin, are kept in
                // a name-sorted map for import.
                SortedDictionary<string, byte[]> sortedFileNameToBinLogContent = new SortedDictionary<string, byte[]>();
                foreach (string key in fileNameToBinLogContent.Keys) {
                    if (key == "NvsCobs.bin") {
                        serialNumToNVSData[serialNumber] = fileNameToBinLogContent[key];
                        serialNumToIsCobs[serialNumber] = true;
                    } else if (Path.GetExtension(key) == ".bin") {
                        sortedFileNameToBinLogContent[key] = fileNameToBinLogContent[key];
                    }
                }
                serialNumToSortedBins[serialNumber] = sortedFileNameToBinLogContent;
            }

            if (errorMessage.Length > 0) {
                MessageBox.Show(errorMessage, "Invalid File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return serialNumToSortedBins;
        }

        /// <summary>
        /// Returns every marker that occurs at idx, each mapped to idx, or an empty dictionary when
        /// none do. A marker that would run past the end of the buffer does not match.
        /// </summary>
        static private Dictionary<string, int> match(byte[] fileBuffer, Dictionary<string, byte[]> patterns, int idx) {
            Dictionary<string, int> tokenNameToIdx = new Dictionary<string, int>();
            foreach (string patternName in patterns.Keys) {
                bool match = true;
                for (int i = 0; i < patterns[patternName].Length; ++i) {
                    if (idx + i >= fileBuffer.Length || fileBuffer[idx + i] != patterns[patternName][i]) {
                        match = false;
                        break;
                    }
                }
                if (match) {
                    tokenNameToIdx[patternName] = idx;
                }
            }
            return tokenNameToIdx;
        }

        // Search for valid DataLog files from the selected folder
        private Dictionary<string, SortedDictionary<string, byte[]>> CopyValidBinFilesFromFolder(params string[] folderPaths) {
            // Searches each folder tree for ".bin" files. Any folder whose subfolders include both
            // datlog and nvs (compared in lower case) is treated as a charger whose serial number
            // is the folder's name, and its log buffers are returned keyed by file name. NVS files
            // go straight into serialNumToNVSData and serialNumToIsCobs. Unreadable folders from
            // all paths are reported together in one warning.
            Dictionary<string, SortedDictionary<string, byte[]>> serialNumToSortedBins = new Dictionary<string, SortedDictionary<string, byte[]>>();

            string errorDirsMessage = "";
            foreach (string folderPath in folderPaths) {
                DirectoryInfo directory = new DirectoryInfo(folderPath);
                if (directory.Exists) {
                    Dictionary<string, DirectoryInfo> serialNumToDataLogDirectory = new Dictionary<string, DirectoryInfo>();
                    List<FileInfo> binFileList = new List<FileInfo>();
                    List<DirectoryInfo> errorDirectory = new List<DirectoryInfo>();
                    subDirectoryParse(directory,
                                    ".bin",
                                    ref binFileList,
                                    ref errorDirectory);

                    // 1. Each folder that has a datlog and nvs subfolder is a charger to import.
                    foreach (FileInfo binFile in binFileList) {
                        // The candidate is the parent of the folder holding the .bin file. For
                        // example "E:\1234\datlog\0001.bin" gives candidate "1234". Candidates are
                        // keyed by name, so when two folders share a name only the first one found
                        // is used.
                        if (binFile.Directory.Parent != null) {
                            string serialNumFolderCandidate = binFile.Directory.Parent.Name;
                            if (!serialNumToDataLogDirectory.ContainsKey(serialNumFolderCandidate)) {
                                List<string> subSubDirNames = new List<string>();
                                foreach (DirectoryInfo subsubDir in binFile.Directory.Parent.GetDirectories()) {
                                    subSubDirNames.Add(subsubDir.Name.ToLower());
                                }
                                // only insert if both was found in the list
                                if (subSubDirNames.Contains("datlog") && subSubDirNames.Contains("nvs")) {
                                    serialNumToDataLogDirectory[serialNumFolderCandidate] = binFile.Directory.Parent;
                                }
                            }
                        }
                    }

                    // 2. For directories with errors, figure out serial num and collect serial num + path for the warning
                    // to the user. # dataLog | lifelog | NvsCobs | NvsRead
                    List<string> errorSerialNums = new List<string>();
                    foreach (DirectoryInfo subDir in errorDirectory) {
                        string subDirStr = subDir.FullName;
                        string serialNum = FindSerialNumFromDirectory(subDirStr);
                        // Each serial is reported once. Folders that are not datlog, lifelog or
                        // NVS give serial "", so only the first of them is listed, shown with
                        // empty parentheses.
                        if (!errorSerialNums.Contains(serialNum)) {
                            errorDirsMessage += subDir.FullName + "(" + serialNum + ")\n";
                            errorSerialNums.Add(serialNum);
                        }
                    }

                    // 3. Ready to read file and load.
                    foreach (DirectoryInfo logDirectory in serialNumToDataLogDirectory.Values) {
                        string serialNumber = logDirectory.Name;
                        if (serialNumber == "")
                            continue;
                        // A serial already taken from an earlier folder path keeps its first data;
                        // later copies are ignored.
                        if (serialNumToSortedBins.ContainsKey(serialNumber))
                            continue;

                        // Collects every .bin file below the charger folder, including the NVS
                        // subfolder. A name that appears in several subfolders keeps the last file
                        // read.
                        FileInfo[] dataLogFiles = logDirectory.GetFiles("*.bin", SearchOption.AllDirectories);
                        SortedDictionary<string, byte[]> fileNameToBinLogContent = new SortedDictionary<string, byte[]>();
                        foreach (FileInfo file in dataLogFiles) {
                            string fileName = file.Name;
                            // The pattern matches digits, any one character and "bin" anywhere in
                            // the name, so "0001.bin" is a log piece while "NvsCobs.bin" and
                            // "NvsRead.bin" are not. This test runs before the NVS checks.
                            if (Regex.Match(fileName, @"\d+.bin").Success || fileName == "datlog.bin" || fileName == "lifelog.bin") {
                                fileNameToBinLogContent[fileName] = File.ReadAllBytes(file.FullName);
                            } else if (fileName == "NvsCobs.bin") {
                                serialNumToNVSData[serialNumber] = File.ReadAllBytes(file.FullName);
                                serialNumToIsCobs[serialNumber] = true;
                            } else if (fileName == "NvsRead.bin" && !dataLogFiles.Any(f => f.Name == "NvsCobs.bin")) { // do not parse NVS READ file if there already exist NVSCOBS
                                serialNumToNVSData[serialNumber] = File.ReadAllBytes(file.FullName);
                                serialNumToIsCobs[serialNumber] = false;
                            }
                        }
                        serialNumToSortedBins[serialNumber] = fileNameToBinLogContent;
                    }
                }
            }

            // 4. After reading all dirs for each drive, show the invalid directories to the user.
            if (errorDirsMessage != "") {
                MessageBox.Show("The following directories contain corrupted data likely due to erroneous USB writes. " +
                                "Please return to the chargers with serial numbers indicated in the () to collect data again.\n" +
                                errorDirsMessage +
                                "\nThe rest of charge tracking data will be imported into the database.", 
                                "Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return serialNumToSortedBins;
        }

        // 1. converts selected binFile into cycle summary instances
        // 2. insert those cycle summary instances into current monolith db
        // return error message
        private string ImportBinFilesFromBuffer(Dictionary<string, SortedDictionary<string, byte[]>> serialNumToSortedBins) {
            // Runs on the background worker. For each serial it makes sure a Charger row exists
            // and stores the NVS blob. It merges the logs into at most two streams, lifelog.bin
            // and datlog.bin, with numbered pieces appended to datlog.bin in name order, then
            // parses each stream before inserting the cycle summaries. Parse failures are
            // collected per file instead of stopping the import; the returned text is empty when
            // nothing failed.
            string errorMessage = "";
            List<string> sortedSerialNumbers = serialNumToSortedBins.Keys.ToList();
            SQLiteCommand chargercommand = new SQLiteCommand(cnn);

            if (sortedSerialNumbers.Count > 0) {
                // The reset runs only when something will be imported, so an empty import keeps
                // the previous NEW DATA ONLY set.
                chargercommand.CommandText = "UPDATE ChargeCycleSummary SET LastAdded = 'False'";
                chargercommand.ExecuteNonQuery();
            }
            // NOTE: The new cid are not updated at this point
            foreach (string serialNumber in sortedSerialNumbers) {
                
                // Progress is the index times 100 divided by the count; for example the third of
                // four chargers gives 2*100/4 = 50. It never reaches 100 here; the completion
                // handler hides the progress form.
                int percentage = sortedSerialNumbers.IndexOf(serialNumber) * 100 / sortedSerialNumbers.Count;
                SetProgressPercentage(percentage);

                // Parameters are cleared on every pass because the NVS update adds @NVSData and
                // @IsCobs, which would otherwise carry over to the next serial.
                chargercommand.Parameters.Clear();
                chargercommand.Parameters.AddWithValue("@SerialNum", serialNumber);
                // serialNumToCId reflects the database as of the last GetAllChargers, so a serial
                // new to the database gets its row before the UPDATE below looks it up by
                // SerialNum.
                if (!serialNumToCId.ContainsKey(serialNumber)) {
                    chargercommand.CommandText = "INSERT INTO Charger(SerialNum) VALUES (@SerialNum)";
                    chargercommand.ExecuteNonQuery();
                }

                if (serialNumToNVSData.ContainsKey(serialNumber)) {
                    chargercommand.CommandText = "UPDATE Charger SET NVSData = @NVSData, IsCobs = @IsCobs WHERE SerialNum = @SerialNum ";
                    chargercommand.Parameters.Add("@NVSData", DbType.Binary).Value = serialNumToNVSData[serialNumber];
                    chargercommand.Parameters.Add("@IsCobs", DbType.Byte).Value = serialNumToIsCobs[serialNumber];
                    chargercommand.ExecuteNonQuery();
                }

                Dictionary<string, List<Byte>> fileNameToBinLogContent = new Dictionary<string, List<byte>>();
                SortedDictionary<string, byte[]> subFileNameToBinLogContent = serialNumToSortedBins[serialNumber];
                // The sorted map yields names in string order, so "0002.bin" follows "0001.bin"
                // but "10.bin" comes before "9.bin". Names with digits sort before "datlog.bin",
                // so if datlog.bin is also present, its assignment replaces the numbered pieces
                // gathered up to that point.
                foreach (String file in subFileNameToBinLogContent.Keys) {
                    if (file == "lifelog.bin" || file == "datlog.bin") {
                        fileNameToBinLogContent[file] = subFileNameToBinLogContent[file].ToList();
                    }
                    else if (Regex.Match(file, @"\d+.bin").Success) {
                        // If they are numbered
                        if (!fileNameToBinLogContent.ContainsKey("datlog.bin")) {
                            fileNameToBinLogContent["datlog.bin"] = new List<byte>();
                        }
                        fileNameToBinLogContent["datlog.bin"].AddRange(subFileNameToBinLogContent[file]);
                    }
                }

                String curErrorMessage = "";

                // One parser per charger collects summaries from all of its streams, and they are
                // inserted once at the end. The insert runs even when parsing reported errors. An
                // exception from the insert reaches the worker's catch, and the remaining chargers
                // are not imported.
                EventLogDBInterface eventLogDB = new EventLogDBInterface(serialNumber, sDataRecordMetaData, cnn);
                foreach (String binFile in fileNameToBinLogContent.Keys) {
                    String binFileError = "";
                    try {
                        binFileError += eventLogDB.ParseBinBufferToCycleSummary(fileNameToBinLogContent[binFile].ToArray());
                    }
                    catch (Exception ex) {
                        binFileError += ex.Message + Environment.NewLine;
                    }
                    if (binFileError != "") {
                        curErrorMessage += "File: " + binFile + Environment.NewLine + binFileError + Environment.NewLine;
                    }
                }
                eventLogDB.InsertCycleSummaryIntoDB();
                if (curErrorMessage != "") {
                    errorMessage += "Charger Serial Number: " + serialNumber + Environment.NewLine + curErrorMessage;
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// A file whose name contains "NvsRead.bin" is decoded as raw; any other name is decoded as
        /// COBS-encoded.
        /// </summary>
        private Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> GetNVSFieldValueToDisplay(string chargerNVSPath) {
            byte[] buffer = File.ReadAllBytes(chargerNVSPath);
            bool cobsEncoded = !Path.GetFileName(chargerNVSPath).Contains("NvsRead.bin");
            return GetNVSFieldValueToDisplay(buffer, cobsEncoded);
        }

        /// <summary>
        /// Chooses Support\nvsmap_&lt;version&gt;.xml for the schema version read from the buffer,
        /// falling back to nvsmap_default.xml when that file does not exist. It decodes the buffer
        /// with the chosen map. The result has one entry for every parameter id the map defines,
        /// each starting from value "" and a failed checksum before getFieldById fills it in. The
        /// map XML is parsed again on every call.
        /// </summary>
        public static Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> GetNVSFieldValueToDisplay(byte[] dataBuffer, bool cobsEncoded) {
            string fileSchemaName = SupportFolderPath + @"\nvsmap_";
            string curSchemaVersionFound = CNVSBinFileMgt.GetSchemaVersion(dataBuffer);

            if (File.Exists(fileSchemaName + curSchemaVersionFound + ".xml")) {
                fileSchemaName += curSchemaVersionFound + ".xml";
            } else {
                fileSchemaName += "default.xml";
            }

            CIDManageNVS manageNVS = new CIDManageNVS(fileSchemaName);

            CNVSBinFileMgt nvsContentReader = new CNVSBinFileMgt(manageNVS);
            nvsContentReader.ReadContent(dataBuffer, cobsEncoded);

            Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> fieldIdToNVSParamValueCrcPair = new Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>>();
            foreach (string Id in manageNVS.paramIdToNVSParamDict.Keys) {
                string value = "";
                bool checksum = false;
                nvsContentReader.getFieldById(Id, ref value, ref checksum);
                Tuple<CIDManageNVS.NewNVSParam_t, string, bool> nvsParamValueCrcPair = new Tuple<CIDManageNVS.NewNVSParam_t, string, bool>(manageNVS.paramIdToNVSParamDict[Id], value, checksum);
                fieldIdToNVSParamValueCrcPair.Add(Id, nvsParamValueCrcPair);
            }
            return fieldIdToNVSParamValueCrcPair;
        }
     
        /// <summary>
        /// Created in the constructor. timDriveUpdater_Tick starts it, and its completion handler,
        /// set in DataAnalysisMainForm_Shown, restarts the timer.
        /// </summary>
        private BackgroundWorker CheckForUSB;
    
        // Refresh the Charger Table after selecting a specific cell in a tab.
        private void RefreshChargerTable() {
            // Rebuilds the grid's DataTable from the cached dictionaries: one row per charger that
            // has NVS data. NVS-derived cells are shown only when their checksum passed, and the
            // alarm and fault Yes/No values come from the latest limit cycles in the database. The
            // method then records checksum failures, reapplies the row filter (which also
            // recolours) and refreshes the cycle view. GetAllChargers must run first so the
            // decoded fields match serialNumToCId.
            DataTable chargerTable = (DataTable)ChargerSummaryDataGridView.DataSource;
            chargerTable.Clear();
            RowCellIdxCRCFailed.Clear();
            SQLiteCommand nquery = new SQLiteCommand(cnn);

            foreach (string serialNum in serialNumToCId.Keys) {
                // A charger with no NVS entry gets no row.
                if (!serialNumToNVSData.ContainsKey(serialNum))
                    continue;
                Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> curFieldIdToParamValueDisplayed = serialNumTofieldValueToDisplay[serialNum];

                var columns = ChargerSummaryDataGridView.Columns;
                string[] columnValues = new string[columns.Count];
                for (int i = 0; i < columns.Count; ++i) {
                    string valueToDisplay = null;
                    switch (columns[i].Name) {
                        case "SerialNum":
                            columnValues[i] = serialNum;
                            break;
                        case "LASTAPPINFO":
                            // The indexer throws KeyNotFoundException when the chosen NVS map has
                            // no LASTAPPINFO id.
                            Tuple<CIDManageNVS.NewNVSParam_t, string, bool> valueToCrc = curFieldIdToParamValueDisplayed["LASTAPPINFO"];
                            if (valueToCrc != null && valueToCrc.Item3) {
                                string[] decimalString = valueToCrc.Item2.Split('|');
                                string[] split = decimalString[0].Split(',');
                                valueToDisplay = split[0] + "." + split[1] + "." + split[3] + "." + split[2];
                            }
                            columnValues[i] = valueToDisplay;
                            break;
                        case "AlgoID":
                            Tuple<CIDManageNVS.NewNVSParam_t, string, bool> algoValueToCrc = curFieldIdToParamValueDisplayed["DEFAULTALGOVER"];
                            if (algoValueToCrc != null && algoValueToCrc.Item3) {
                                string[] split = algoValueToCrc.Item2.Split(',');
                                // Shows the first comma field, for example "3,0" shows 3. It is
                                // stored in the int-typed AlgoID column.
                                valueToDisplay = split[0];
                            }
                            columnValues[i] = valueToDisplay;
                            break;
                        case "AlarmIdCurve":
                        case "FaultIdCurve":
                            // Becomes "Yes" when any of the latest limit cycles, ordered by
                            // CycleId descending, has a non-blank value in this column. With limit
                            // -1 all cycles are scanned, and with limit 0 none are, so the cell
                            // stays "No".
                            columnValues[i] = "No";
                            nquery.CommandText =
                                                " SELECT " + columns[i].Name + ", CycleId" +
                                                "  FROM ChargeCycleSummary" +
                                                "  WHERE ChargerId = " + serialNumToCId[serialNum] +
                                                " ORDER BY CycleId DESC ";
                            if (MainForm.limit != -1) {
                                nquery.CommandText = nquery.CommandText + " LIMIT " + MainForm.limit;
                            }
                            using (SQLiteDataReader ndr = nquery.ExecuteReader()) {
                                while (ndr.Read()) {
                                    if (!ndr.IsDBNull(0) && !String.IsNullOrWhiteSpace(ndr.GetString(0))) {
                                        if (columnValues[i] == "No") {
                                            columnValues[i] = "Yes";
                                        }
                                    }
                                }
                                ndr.Close();
                            }
                            break;
                        case "CUMCHARGERAHRETURNED":
                            Tuple <CIDManageNVS.NewNVSParam_t, string, bool> ampHrValueToCrc = curFieldIdToParamValueDisplayed["CUMCHARGERAHRETURNED"];
                            if (ampHrValueToCrc != null && ampHrValueToCrc.Item3) {
                                float fvalue = 0.0f;
                                if (float.TryParse(curFieldIdToParamValueDisplayed["CUMCHARGERAHRETURNED"].Item2, out fvalue)) {
                                    // "0.#" keeps at most one decimal: 1234.56 shows "1234.6" and
                                    // 12.0 shows "12".
                                    valueToDisplay = fvalue.ToString("0.#");
                                }
                            }
                            columnValues[i] = valueToDisplay;
                            break;
                        case "CUMCHARGECYCLECOUNT":
                            Tuple<CIDManageNVS.NewNVSParam_t, string, bool> cycleCountValueToCrc = curFieldIdToParamValueDisplayed["CUMCHARGECYCLECOUNT"];
                            if (cycleCountValueToCrc != null && cycleCountValueToCrc.Item3) {
                                float fvalue = 0.0f;
                                if (float.TryParse(curFieldIdToParamValueDisplayed["CUMCHARGECYCLECOUNT"].Item2, out fvalue)) {
                                    // "0" rounds to a whole number, for example 41.6 shows "42".
                                    valueToDisplay = fvalue.ToString("0");
                                }
                            }
                            columnValues[i] = valueToDisplay;
                            break;
                        // Depends on FaultIdCurve and AlarmIdCurve coming before Sort, which
                        // initializeGridViewTables guarantees. A fault adds 10 and an alarm adds
                        // 1, so fault-only (10) ranks above alarm-only (1), and both together give
                        // 11.
                        case "Sort":
                            int sortingPriority = 0;
                            if (columnValues[columns["FaultIdCurve"].Index] == "Yes") { // has faults
                                sortingPriority += 10;
                            }
                            
                            if (columnValues[columns["AlarmIdCurve"].Index] == "Yes") { // has faults and alarms
                                sortingPriority += 1;
                            }
                            columnValues[i] = sortingPriority.ToString();
                            break;
                        default:
                            // Any column not handled above gets "-1"; the current column set has
                            // none.
                            columnValues[i] = "-1";
                            break;
                    }
                }
                // The values are strings; the DataTable converts each one to its column type, and
                // null becomes DBNull.
                chargerTable.Rows.Add(columnValues);
                // Failures are matched by column name, so a cell is marked only when an NVS id has
                // the same name as its column. AlgoID reads DEFAULTALGOVER, so its checksum
                // failure leaves the cell empty but not red.
                for (int i = 0; i < columns.Count; ++i) {
                    if (curFieldIdToParamValueDisplayed.ContainsKey(columns[i].Name) && 
                        curFieldIdToParamValueDisplayed[columns[i].Name] != null && 
                        !curFieldIdToParamValueDisplayed[columns[i].Name].Item3) {
                        // columnValues[0] is the serial because SerialNum is column 0.
                        if (!RowCellIdxCRCFailed.ContainsKey(columnValues[0])) {
                            RowCellIdxCRCFailed.Add(columnValues[0], new List<int>());
                        }
                        RowCellIdxCRCFailed[columnValues[0]].Add(i);
                    }
                }
            }
            ApplyFilterToChargerSummary();
            chargerCycleControls.refreshCycleData(NewCheckBox.Checked, limit);
        }

        /// <summary>
        /// Writes the imported buffers to the database on a BackgroundWorker so the UI keeps
        /// responding, then reloads from the database on the UI thread in RunWorkerCompleted.
        /// Errors are appended to a log file in the Logging folder named after today's day, month
        /// and year.
        /// </summary>
        private void USBImportAndRefresh(Dictionary<string, SortedDictionary<string, byte[]>> serialNumToSortedBins) {
            if (refreshStack.Count == 0) {
                this.SuspendLayout();
            }
            refreshStack.Push("USBImport");
            
            Cursor.Current = Cursors.WaitCursor;
            // The menu and drops stay disabled until the worker completes, which prevents starting
            // another import or a delete during the write.
            chargerMenuToolStrip.Enabled = false;
            this.AllowDrop = false;

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler((s, arg) => {
                string errorMessage = "";
                try {
                    errorMessage = ImportBinFilesFromBuffer(serialNumToSortedBins);
                } catch (Exception ex) {
                    errorMessage += Environment.NewLine + ex.Message;
                }

                if (errorMessage != "") {
                    string logDirFilePath = Path.Combine(loggingFolderPath, DateTime.Today.ToString("ddMMyyyy") + ".txt");
                    errorMessage = DateTime.Now.ToString() + Environment.NewLine + errorMessage + Environment.NewLine;
                    File.AppendAllText(logDirFilePath, errorMessage);
                    MessageBox.Show("Error is stored in the file: " + logDirFilePath, "Import Errors", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });

            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler((s, arg) => {
                chargerMenuToolStrip.Enabled = true;
                this.AllowDrop = true;
                progressForm.Visible = false;

                // The reload order matters: the dictionaries first, then the new-charger set, then
                // the grid, whose filter reads that set.
                GetAllChargers();
                QueryLastAddedChargers();
                RefreshChargerTable();
                refreshStack.Pop();
                if (refreshStack.Count == 0) {
                    Cursor.Current = Cursors.Default;
                    this.ResumeLayout();
                }
            });

            bw.RunWorkerAsync();
        }


        /// <summary>
        /// Counts folders named exactly "datlog" that directly contain .bin files, at any depth
        /// below dir; dir itself is not counted. An unreadable folder throws, and the catch in
        /// checkingForUSB ends the whole scan.
        /// </summary>
        private int findNumCharger(DirectoryInfo dir) {
            int numCharger = 0;
            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (DirectoryInfo subdir in dirs) {
                numCharger += findNumCharger(subdir);
                if (subdir.Name == "datlog" && subdir.GetFiles("*.bin").Length > 0) {
                    numCharger++;
                }
            }
            return numCharger;
        }

        //Removable Drive Imports
        private void ImportRemovableDrive_Click(object sender, EventArgs e) {
            // The item's Name is the drive root set when the item was added, so the whole drive is
            // searched.
            ToolStripItem button = sender as ToolStripItem;
            progressForm.SetPercentage(0);
            Dictionary<string, SortedDictionary<string, byte[]>> serialNumToSortedBins = CopyValidBinFilesFromFolder(button.Name);
            USBImportAndRefresh(serialNumToSortedBins);
        }

        private void browseFolderToolStripMenuItem_Click(object sender, EventArgs e) {
            // Nothing happens when the dialog is cancelled or returns an empty path.
            if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK && folderBrowserDialog1.SelectedPath != "") {
                progressForm.SetPercentage(0);
                Dictionary<string, SortedDictionary<string, byte[]>> serialNumToSortedBins = CopyValidBinFilesFromFolder(folderBrowserDialog1.SelectedPath);
                USBImportAndRefresh(serialNumToSortedBins);
            }
        }

        private void chargerSummaryButton_Click(object sender, EventArgs e) {
            if (ChargerSummaryDataGridView.SelectedRows.Count > 0) {
                displayChargerSummary(ChargerSummaryDataGridView.SelectedRows[0].Cells["SerialNum"].FormattedValue.ToString());
            }
        }

        /// <summary>
        /// Opens one summary window per charger or brings the existing one forward. Developer
        /// windows show the full NVS fields with the schema version in the title. User windows are
        /// owned by this form and are centred over it again when reopened. NVS data is decoded
        /// again from the cached blob each time a window is created. Other access levels open
        /// nothing.
        /// </summary>
        public void displayChargerSummary(string serialNum) {
            if (!serialNumToNVSData.ContainsKey(serialNum))
                return;
            if (accessLevel == "dev") {
                if (SerialNumToDevChargerSummaryForm.ContainsKey(serialNum)) {
                    SerialNumToDevChargerSummaryForm[serialNum].Focus();
                } else {
                    Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> fieldValueToDisplay =
                        GetNVSFieldValueToDisplay(serialNumToNVSData[serialNum], serialNumToIsCobs[serialNum]);
                    DevChargerSummaryForm chargerSummaryForm = new DevChargerSummaryForm(serialNum, fieldValueToDisplay);
                    string curSchemaVersionFound = CNVSBinFileMgt.GetSchemaVersion(serialNumToNVSData[serialNum]);
                    chargerSummaryForm.Text += (" for " + serialNum + ", Schema: " + curSchemaVersionFound);
                    chargerSummaryForm.Show();
                    SerialNumToDevChargerSummaryForm[serialNum] = chargerSummaryForm;
                }
            } else if (accessLevel == "user") {
                int w, h;
                if (SerialNumToUserChargerSummaryForm.ContainsKey(serialNum)) {
                    SerialNumToUserChargerSummaryForm[serialNum].Focus();
                    // The offset is half the size difference. For example a form width of 900 and
                    // a window width of 500 place the window 200 pixels from this form's left
                    // edge.
                    w = (this.Width - SerialNumToUserChargerSummaryForm[serialNum].Width) / 2;
                    h = (this.Height - SerialNumToUserChargerSummaryForm[serialNum].Height) / 2;
                    SerialNumToUserChargerSummaryForm[serialNum].Location = new Point(this.Location.X + w, this.Location.Y + h);
                } else {
                    Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> fieldValueToDisplay =
                        GetNVSFieldValueToDisplay(serialNumToNVSData[serialNum], serialNumToIsCobs[serialNum]);
                    UserChargerSummaryForm chargerSummaryForm = new UserChargerSummaryForm(serialNum, fieldValueToDisplay);
                    chargerSummaryForm.Show(this);
                    chargerSummaryForm.TopMost = false;
                    SerialNumToUserChargerSummaryForm[serialNum] = chargerSummaryForm;
                }
            }
            
        }

        /// <summary>
        /// Recolours the rows in view: light blue on even rows, red or coral fault cells, orange or
        /// moccasin alarm cells, red text on cells whose checksum failed, and a white-to-green
        /// gradient on the sort column scaled between its lowest and highest visible values. Sort
        /// columns that are neither int nor an unsigned or floating numeric type fall back to Sort.
        /// </summary>
        private void ChangeChargerSummaryRowColor() {
            if (ChargerSummaryDataGridView.RowCount > 0) {
                string sorter = ((DataTable)ChargerSummaryDataGridView.DataSource).DefaultView.Sort;
                // Takes the name between the brackets. For "[CUMCHARGECYCLECOUNT] DESC", l = 1 and
                // r = 20 - 1 = 19, which gives the 19-character name.
                int l = sorter.IndexOf('[') + 1, r = sorter.IndexOf(']') - l;
                string colName = sorter.Substring(l, r);
                // if the sort is not a string nor a known numeric type, set it to the unsort type
                if (!ChargerSummaryDataGridView.Columns.Contains(colName) ||
                    (ChargerSummaryDataGridView.Columns[colName].ValueType != typeof(double) &&
                     ChargerSummaryDataGridView.Columns[colName].ValueType != typeof(int) &&
                     ChargerSummaryDataGridView.Columns[colName].ValueType != typeof(uint) &&
                     ChargerSummaryDataGridView.Columns[colName].ValueType != typeof(ulong))) { colName = "Sort"; }
                // Reading from the DefaultView makes min and max cover only rows that pass the
                // current filter.
                DataTable summaryTable = ((DataTable)ChargerSummaryDataGridView.DataSource).DefaultView.ToTable();
                
                double min = 0;
                // Compute on an empty table returns DBNull, whose text does not parse, so min
                // stays 0; the same applies to max below.
                double.TryParse(summaryTable.Compute("min(" + colName + ")", "").ToString(), out min);
                double max = 0;
                double.TryParse(summaryTable.Compute("max(" + colName + ")", "").ToString(), out max);
                double diff = max - min;

                // When all values are equal the range would be 0. Using 1 avoids dividing by zero
                // and gives every cell gradient 0, which is white.
                diff = diff == 0 ? 1 : diff;

                for (int i = 0; i < ChargerSummaryDataGridView.Rows.Count; ++i) {
                    DataGridViewRow row = ChargerSummaryDataGridView.Rows[i];
                    if (i % 2 == 0) {
                        row.DefaultCellStyle.BackColor = Color.FromArgb(209, 235, 245);
                    }
                    if (row.Cells["FaultIdCurve"].FormattedValue.ToString() != "No") {
                        row.Cells["FaultIdCurve"].Style.ForeColor = Color.White;
                        row.Cells["FaultIdCurve"].Style.BackColor = i % 2 == 0 ? Color.Red : Color.LightCoral;
                    }
                    if (row.Cells["AlarmIdCurve"].FormattedValue.ToString() != "No") {
                        row.Cells["AlarmIdCurve"].Style.BackColor = i % 2 == 0 ? Color.Orange : Color.Moccasin;
                    }
                    string serialNum = row.Cells["SerialNum"].FormattedValue.ToString();
                    if (RowCellIdxCRCFailed.ContainsKey(serialNum)) {
                        foreach (int idx in RowCellIdxCRCFailed[serialNum]) {
                            row.Cells[idx].Style.ForeColor = Color.Red;
                        }
                    }
                    double curVal = 0;
                    if (double.TryParse(row.Cells[colName].FormattedValue.ToString(), out curVal)) {
                        // Example: min 10, max 30 and value 20 give 10/20*255 = 127.5, which
                        // Math.Round takes to 128, giving colour (127,255,127). The minimum is
                        // white and the maximum pure green.
                        int gradient = (int)Math.Round(((curVal - min) / diff) * 255);
                        row.Cells[colName].Style.BackColor = Color.FromArgb(255 - gradient, 255, 255 - gradient);
                    }
                }
                ChargerSummaryDataGridView.ClearSelection();
            }
        }

        // the reason this is a hard then just using the data adapter is because we need the DataGridViewRows
        private void unsort_Click(object sender, EventArgs e) {
            // This is actually what the Query datatable should look like unsorted
            ((System.Data.DataTable)ChargerSummaryDataGridView.DataSource).DefaultView.Sort = "[Sort] DESC";
            ChangeChargerSummaryRowColor();
        }

        private void ChargerSummaryDataGridView_Sorted(object sender, EventArgs e) {
            ChangeChargerSummaryRowColor();
        }

        private void ChargerSummaryDataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e) {
            // Only a left double-click on a data row counts; RowIndex -1 is the header.
            if (e.Button == MouseButtons.Left && e.RowIndex >= 0) {
                DataGridView dataGridView = sender as DataGridView;
                string serialNum = dataGridView.Rows[e.RowIndex].Cells["SerialNum"].FormattedValue.ToString();
                displayChargeCycles(serialNum);
            }
        }

        //It is called from two locations, the double click event and the button click event
        private void displayChargeCycles(string serialNum) {          
            // Swaps to the cycle view. Cycle data is reloaded only when a different charger is
            // chosen; deleting the shown charger clears the serial, so reopening it reloads.
            BackButton.Visible = true;
            splitContainer1.Panel1Collapsed = true;
            splitContainer1.Panel2Collapsed = false;
            ChargerSummaryDataGridView.ClearSelection();
            if (chargerCycleControls.serialNum != serialNum) {
                chargerCycleControls.refreshCycleData(serialNum, NewCheckBox.Checked, limit);
            }
        }

        private void timDriveUpdater_Tick(object sender, EventArgs e) {
            // The timer is stopped before the worker starts because RunWorkerAsync throws when the
            // worker is still busy; the completion handler starts the timer again.
            timDriveUpdater.Stop();
            CheckForUSB.RunWorkerAsync();
        }

        private void binFileParsingToolStripMenuItem_Click(object sender, EventArgs e) {
            if (binParseFileSelectionForm.Visible) {
                binParseFileSelectionForm.Focus();
            } else {
                binParseFileSelectionForm.Show(this);
            }
        }

        /// <summary>
        /// After confirmation, deletes each selected charger's cycle summaries and then its Charger
        /// row, and removes it from serialNumToCId and the DataTable. The other dictionaries keep
        /// the serial until the next GetAllChargers. Rows are copied to a list first because
        /// deleting rows changes SelectedRows.
        /// </summary>
        private void OnDeleteSelectedChargerClick(object sender, EventArgs e) {
            if (ChargerSummaryDataGridView.SelectedRows.Count > 0) {
                string warnings = "";
                List<string> serialNums = new List<string>();
                List<DataGridViewRow> rows = new List<DataGridViewRow>();
                foreach (DataGridViewRow row in ChargerSummaryDataGridView.SelectedRows) {
                    rows.Add(row);
                    string serialNum = row.Cells["SerialNum"].FormattedValue.ToString();
                    warnings += serialNum + "\n";
                    serialNums.Add(serialNum);
                }
                DialogResult result = MessageBox.Show("The following charger" + (serialNums.Count > 1 ? "s are" : " is") + " about to be deleted.\n" + warnings + "\nPress the \'OK\' button to confirm.", "Delete Charger", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (result == DialogResult.OK) {
                    foreach (string serialNum in serialNums) {
                        if (serialNumToCId.ContainsKey(serialNum)) {
                            int cid = serialNumToCId[serialNum];
                            (new SQLiteCommand(cnn) { CommandText = "Delete FROM ChargeCycleSummary WHERE ChargerId = " + cid }).ExecuteNonQuery();
                            (new SQLiteCommand(cnn) { CommandText = "Delete FROM Charger WHERE CId = " + cid }).ExecuteNonQuery();
                            serialNumToCId.Remove(serialNum);
                        }
                    }
                    // Row.Delete marks each row as deleted, which removes it from the DefaultView
                    // the grid shows.
                    foreach (DataGridViewRow row in rows) {
                        ((DataRowView)row.DataBoundItem).Row.Delete();
                    }
                    if (serialNums.Contains(chargerCycleControls.serialNum)) {
                        chargerCycleControls.serialNum = null;
                    }
                }
            }
        }

        /// <summary>
        /// Exports whichever panel is visible: the charger table or the cycle table.
        /// </summary>
        private void OnExportAllChargerSummaryMenuItemClick(object sender, EventArgs e) {
            if (!splitContainer1.Panel1Collapsed) {
                ExportChargerTable();
            } else if (!splitContainer1.Panel2Collapsed) {
                chargerCycleControls.ExportcycleTable();
            }
        }

        /// <summary>
        /// Writes a header of the visible columns' header texts, then the rows of the current
        /// filtered and sorted view, comma-separated in grid column order. Nothing happens when the
        /// table has no rows or the dialog is cancelled.
        /// </summary>
        private void ExportChargerTable() {
            List<string> columnNames = new List<string>();
            // Check if the charger table isn't empty
            if (((DataTable)ChargerSummaryDataGridView.DataSource).Rows.Count > 0) {
                SaveFileDialog sfdFileName = new SaveFileDialog();
                sfdFileName.Title = "Export Charger Table";
                sfdFileName.Filter = "CSV (*.csv)|*.csv|All files (*.*)|*.*";

                if (sfdFileName.ShowDialog(this) == DialogResult.OK) {
                    try {
                        StringBuilder strFileString = new StringBuilder();

                        // Header
                        foreach (DataGridViewColumn column in ChargerSummaryDataGridView.Columns) {
                            if (column.Visible) {
                                columnNames.Add(column.Name);
                                strFileString.Append(column.HeaderText).Append(",");
                            }
                        }
                        // Removes the trailing comma. SerialNum is always visible, so the builder
                        // is never empty here.
                        strFileString.Length = strFileString.Length - 1;
                        strFileString.AppendLine();

                        // Data
                        DataTable summaryTable = ((DataTable)ChargerSummaryDataGridView.DataSource).DefaultView.ToTable();
                        foreach (DataRow row in summaryTable.Rows) {
                            foreach (String name in columnNames) {
                                strFileString.Append(row[name].ToString() + ',');
                            }
                            strFileString.Length = strFileString.Length - 1;
                            strFileString.AppendLine();
                        }
                        var strFileName = sfdFileName.FileName;
                        StreamWriter swFile = new StreamWriter(strFileName);
                        swFile.Write(strFileString.ToString());
                        swFile.Close();

                    }
                    catch (Exception ex) {
                        MessageBox.Show("Error: Could not write file from disk. Original error: " + ex.Message);
                    }
                }
            }
        }

        private void nvsFileParsingToolStripMenuItem_Click(object sender, EventArgs e) {
            if (nvsParseFileSelectionForm.Visible) {
                nvsParseFileSelectionForm.Focus();
            } else {
                nvsParseFileSelectionForm.Show(this);
            }
        }

        /// <summary>
        /// Writes "Schema Version &lt;v&gt;", then one line per NVS id with its value and "CRC
        /// Passed" or "CRC Failed". Whether the data is COBS-encoded comes from the file name, as
        /// in the string overload of GetNVSFieldValueToDisplay.
        /// </summary>
        public void ParseAndOutputNVSBinFile(string nvsInputBinFile, string nvsCSVOutputFile) {
            string curSchemaVersionFound = CNVSBinFileMgt.GetSchemaVersion(nvsInputBinFile);            
            Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> NVSIDToParamValueCrcPairDict = GetNVSFieldValueToDisplay(nvsInputBinFile);

            StreamWriter output = new StreamWriter(nvsCSVOutputFile);
            output.WriteLine("Schema Version " + curSchemaVersionFound);
            foreach (string id in NVSIDToParamValueCrcPairDict.Keys) {
                Tuple<CIDManageNVS.NewNVSParam_t, string, bool> paramValueCrcPair = NVSIDToParamValueCrcPairDict[id];
                string writeLine = id + "," + paramValueCrcPair.Item2 + ", CRC " + (paramValueCrcPair.Item3 ? "Passed" : "Failed");
                output.WriteLine(writeLine);   
            }
            output.Close();
        }

        private void ChargerSummaryDataGridView_SelectionChanged(object sender, EventArgs e) {
            DataGridView dataGridView = sender as DataGridView;
            // Exactly one selected row shows the summary and cycle buttons; one or more shows
            // Delete.
            bool singleRowSelected = dataGridView.SelectedRows.Count == 1;
            bool multipleRowsSelected = dataGridView.SelectedRows.Count >= 1;
            chargerSummaryButton.Visible = singleRowSelected;
            chargerSummarySeparator.Visible = singleRowSelected;

            ChargeCyclesButton.Visible = singleRowSelected;
            ChargeCyclesSeparator.Visible = singleRowSelected;

            DeleteChargerButton.Visible = multipleRowsSelected;
            DeleteChargerSeparator.Visible = multipleRowsSelected;
        }

        //Drag Drop Import Events
        private void DataAnalysisMainForm_DragEnter(object sender, DragEventArgs e) {
            // Only file drops are accepted; anything else shows the no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                e.Effect = DragDropEffects.Copy;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Sorts dropped items. Folders are imported as charger trees. NvsCobs.bin and NvsRead.bin
        /// files are converted to a CSV beside them, and log files are parsed to CSV on a worker,
        /// both only at the dev level. Any other file is treated as a CAN capture. Folder and CAN
        /// results are merged by serial, with CAN entries replacing folder entries for the same
        /// serial, and then one import runs.
        /// </summary>
        private void DataAnalysisMainForm_DragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                this.AllowDrop = false;
                string[] fileLocations = (string[])(e.Data.GetData(DataFormats.FileDrop));
                Dictionary<string, SortedDictionary<string, byte[]>> serialNumToSortedBins = new Dictionary<string, SortedDictionary<string, byte[]>>();
                List<string> binFilePaths = new List<string>();
                List<string> binDirectoryPaths = new List<string>();

                foreach (string fileLoc in fileLocations) {
                    string fileName = Path.GetFileName(fileLoc);
                    if (File.GetAttributes(fileLoc).HasFlag(FileAttributes.Directory)) {
                        binDirectoryPaths.Add(fileLoc);
                    } else if (fileName == "NvsCobs.bin" || fileName == "NvsRead.bin") {
                        if (accessLevel == "dev") {
                            ParseAndOutputNVSBinFile(fileLoc, fileLoc.Replace(".bin", ".csv"));
                        }
                    } else if (Regex.Match(fileName, @"[\d+].bin").Success || fileName == "datlog.bin" || fileName == "lifelog.bin") {
                        if (accessLevel == "dev") {
                            // Each file gets its own worker; parseBinFile shows its own completion
                            // message.
                            BackgroundWorker bw = new BackgroundWorker();
                            bw.DoWork += new DoWorkEventHandler((s, arg) => {
                                parseBinFile(fileLoc);
                            });
                            bw.RunWorkerAsync();
                        }
                    } else {
                        binFilePaths.Add(fileLoc);
                    }
                }
                if (binDirectoryPaths.Count > 0) {
                    progressForm.SetPercentage(0);
                    Dictionary<string, SortedDictionary<string, byte[]>> binDirDict = CopyValidBinFilesFromFolder(binDirectoryPaths.ToArray());
                    foreach (string serialNum in binDirDict.Keys) {
                        serialNumToSortedBins[serialNum] = binDirDict[serialNum];
                    }
                }
                if (binFilePaths.Count > 0) {
                    progressForm.SetPercentage(0);
                    var binFilePathDict = CopyValidBinFilesFromCANFiles(binFilePaths.ToArray());
                    foreach (string serialNum in binFilePathDict.Keys) {
                        serialNumToSortedBins[serialNum] = binFilePathDict[serialNum];
                    }
                }

                if (serialNumToSortedBins != null && serialNumToSortedBins.Keys.Count > 0) {
                    USBImportAndRefresh(serialNumToSortedBins);
                }

                this.progressForm.Visible = false;
                // An import started here allows drops again once it has finished.
                this.AllowDrop = chargerMenuToolStrip.Enabled;
            }
        }

        /// <summary>
        /// Converts one datalog file into a CSV beside it and writes an error text file beside it
        /// when there are errors. Every ".bin" in the path is replaced, so "datlog.bin" gives
        /// "datlog.csv" and "datlogError.txt". The CSV is written even when conversion threw, from
        /// whatever the parser holds by then.
        /// </summary>
        public static void parseBinFile(string fileLoc) {
            Byte[] fileBytes = File.ReadAllBytes(fileLoc);
            string errorLogPath = fileLoc.Replace(".bin", "Error.txt");
            string outputCSVPath = fileLoc.Replace(".bin", ".csv");

            // Do the heavyweight work of converting all the binary data to a collection of timevalue floating point vectors.
            String errorOutput = "";
            EventLoggerParser eventLoggerParser = new EventLoggerParser(sDataRecordMetaData);
            try {
                errorOutput = eventLoggerParser.ConvertSMPBinaryToTimeValueGraphVector(fileBytes, true);
            }
            catch (Exception ex) {
                errorOutput += ex.Message;
                // Written at once so the error survives a failure later in the method; the write
                // below overwrites it with the full error text.
                File.WriteAllText(errorLogPath, ex.Message);
            }

            eventLoggerParser.MakeCSVFile(outputCSVPath);

            string messageCaption = "Completed";
            string messageContents = "Your CSV File is ready and saved as " + outputCSVPath;
            if (errorOutput.Length != 0) {
                messageCaption += " with Errors";
                messageContents += Environment.NewLine + "Error is stored in the file: " + errorLogPath;
                MessageBox.Show(messageContents, messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                File.WriteAllText(errorLogPath, errorOutput);
            } else {
                MessageBox.Show(messageContents, messageCaption);
            }
        }

        private void ImportCANButton_Click(object sender, EventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK) {
                progressForm.SetPercentage(0);
                // Several CAN files can be chosen at once; they are combined into one import.
                Dictionary<string, SortedDictionary<string, byte[]>> serialNumToSortedBins = CopyValidBinFilesFromCANFiles(openFileDialog.FileNames);
                USBImportAndRefresh(serialNumToSortedBins);
            }
        }
        private void importChargerDropDownButton_MouseDown(object sender, MouseEventArgs e) {
            // When only the fixed Browse Folder item exists, a click opens the folder browser
            // directly instead of an almost empty menu.
            if (importChargerDropDownButton.DropDownItems.Count <= 1) {
                importChargerDropDownButton.HideDropDown();
                browseFolderMenuItem.PerformClick();
            }
        }

        private void ChargerSummaryDataGridView_MouseDown(object sender, MouseEventArgs e) {
            DataGridView dataGridView = sender as DataGridView;
            var hitTest = dataGridView.HitTest(e.X, e.Y);
            // Clicking empty space clears the selection, and SelectionChanged then hides the
            // buttons that need a selection.
            if (hitTest.Type == DataGridViewHitTestType.None) { //they're clicking on nothing
                dataGridView.ClearSelection();
            }
        }

        private void ChargeCyclesButton_Click(object sender, EventArgs e) {
            if (ChargerSummaryDataGridView.SelectedRows.Count > 0) {
                string serialNum = ChargerSummaryDataGridView.SelectedRows[0].Cells["SerialNum"].FormattedValue.ToString();
                displayChargeCycles(serialNum);
            }
        }

        /// <summary>
        /// The checkbox filters both the charger grid and the cycle view.
        /// </summary>
        private void NewChargerCheckBox_CheckedChanged(object sender, EventArgs e) {
            ApplyFilterToChargerSummary();
            chargerCycleControls.refreshCycleData(NewCheckBox.Checked, limit);
        }

        /// <summary>
        /// Builds a RowFilter such as "SerialNum ='A' OR SerialNum ='B'" from newlyAddedChargers,
        /// doubling single quotes, then cuts the 4-character trailing " OR ". When the box is
        /// checked but the set is empty, a filter on serial "Nothing" hides every row unless a
        /// charger has that name. When unchecked, the empty filter shows all rows.
        /// </summary>
        private void ApplyFilterToChargerSummary() {
            StringBuilder filter = new StringBuilder();
            if (NewCheckBox.Checked) {
                foreach (string serialNum in newlyAddedChargers) {
                    filter.Append("SerialNum ='").Append(serialNum.Replace("'", "''")).Append("'").Append(" OR ");
                }
                if (filter.Length == 0) {
                    filter.Append("SerialNum = 'Nothing'");
                } else {
                    filter.Length = filter.Length - 4;
                }
            }
            ((System.Data.DataTable)ChargerSummaryDataGridView.DataSource).DefaultView.RowFilter = filter.ToString();
            ChangeChargerSummaryRowColor();
        }

        /// <summary>
        /// Enter applies the limit: "all" in any case gives -1, and a non-negative integer is used
        /// as it is. TryParse writes MainForm.limit directly, so the old value is saved first and
        /// put back on invalid input. The views refresh only when the value changed.
        /// </summary>
        private void cycleLimitTextBox_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                int oldLimit = MainForm.limit;
                if (cycleLimitTextBox.Text.Trim().ToLower() == "all") {
                    MainForm.limit = -1;
                } else if (!int.TryParse(cycleLimitTextBox.Text.Trim(), out MainForm.limit) || MainForm.limit < 0) {
                    MessageBox.Show("Cycle limit must be a valid number.", "Invalid Cycle Limites", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MainForm.limit = oldLimit;
                    return;
                }

                if (MainForm.limit != oldLimit) {
                    RefreshChargerTable();
                    chargerCycleControls.refreshCycleData(NewCheckBox.Checked, limit);
                }
            }
        }

        /// <summary>
        /// Recomputes Yes/No and the Sort priority in each grid row's cells, using the same
        /// latest-limit query as RefreshChargerTable, then sorts by Sort descending. Every row's
        /// serial must be in serialNumToCId, or the indexer throws.
        /// </summary>
        private void updateAlarmFaultColumn() {
            // Update AlarmStatus
            for (int i = 0; i < ChargerSummaryDataGridView.Rows.Count; ++i) {
                bool hasAlarm = false;
                bool hasFault = false;

                DataGridViewRow row = ChargerSummaryDataGridView.Rows[i];

                SQLiteCommand nquery = new SQLiteCommand(cnn);
                nquery.CommandText =
                                  " SELECT AlarmIdCurve, FaultIdCurve, CycleId" +
                                  "  FROM ChargeCycleSummary" +
                                  "  WHERE ChargerId = " + serialNumToCId[row.Cells["SerialNum"].FormattedValue.ToString()] +
                                  " ORDER BY CycleId DESC ";

                if (limit != -1) {
                    nquery.CommandText = nquery.CommandText + " LIMIT " + limit;
                }                                  
                using (SQLiteDataReader ninnerdr = nquery.ExecuteReader()) {
                    while (ninnerdr.Read()) {
                        if (!ninnerdr.IsDBNull(0) && !String.IsNullOrWhiteSpace(ninnerdr.GetString(0)) && !hasAlarm) {
                            hasAlarm = true;
                        }
                        if (!ninnerdr.IsDBNull(1) && !String.IsNullOrWhiteSpace(ninnerdr.GetString(1)) && !hasFault) {
                            hasFault = true;
                        }
                    }

                    ninnerdr.Close();
                }
                row.Cells["AlarmIdCurve"].Value = hasAlarm ? "Yes" : "No";
                row.Cells["FaultIdCurve"].Value = hasFault ? "Yes" : "No";

                int sortingPriority = 0;
                if (hasAlarm) { // has faults and alarms
                    sortingPriority += 1;
                }

                if (hasFault) { // has faults
                    sortingPriority += 10;
                }

                row.Cells["Sort"].Value = sortingPriority.ToString();
            }
            ChargerSummaryDataGridView.Sort(ChargerSummaryDataGridView.Columns["Sort"], ListSortDirection.Descending);
        }

        private void BackButton_Click(object sender, EventArgs e) {
            // Returns to the charger grid; the cycle view keeps its loaded data for the next
            // visit.
            BackButton.Visible = false;
            splitContainer1.Panel1Collapsed = false;
            splitContainer1.Panel2Collapsed = true;
        }

        // Designer
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Enabled in InitializeComponent with a 1500 ms interval. Each tick stops it and runs
        /// CheckForUSB, and the worker's completion restarts it.
        /// </summary>
        private System.Windows.Forms.Timer timDriveUpdater;
        private System.Windows.Forms.DataGridView ChargerSummaryDataGridView;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.ToolStrip chargerMenuToolStrip;
        private System.Windows.Forms.ToolStripButton chargerSummaryButton;
        private System.Windows.Forms.ToolStripSeparator importSeparator;
        private System.Windows.Forms.ToolStripSeparator chargerSummarySeparator;
        private System.Windows.Forms.ToolStripSeparator exportSeparator;
        private System.Windows.Forms.ToolStripSeparator nvsSeparator;
        private System.Windows.Forms.ToolStripSeparator firstSeparator;
        private System.Windows.Forms.ToolStripButton binFileParsingButton;
        private System.Windows.Forms.ToolStripSeparator binSeparator;
        private System.Windows.Forms.ToolStripButton nvsFileParsingButton;
        private System.Windows.Forms.ToolStripDropDownButton importChargerDropDownButton;
        private System.Windows.Forms.ToolStripMenuItem browseFolderMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton cycleTypeDropDownButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripDropDownButton terminationReasonDropDownButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripDropDownButton algoIdDropDownButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripDropDownButton softwareVersionDropDownButton;
        private System.Windows.Forms.ToolStripDropDownButton cycleProgressDropDownButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripDropDownButton AlarmFaultDropDownButton;
        private System.Windows.Forms.ToolStripButton ImportCANButton;
        private System.Windows.Forms.ToolStripSeparator importCANSeparator;
        private System.Windows.Forms.ToolStripButton ChargeCyclesButton;
        private System.Windows.Forms.ToolStripSeparator ChargeCyclesSeparator;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox cycleLimitTextBox;
        private System.Windows.Forms.ToolStripButton ExportTableButton;
        internal System.Windows.Forms.ToolStripButton BackButton;
        internal System.Windows.Forms.SplitContainer splitContainer1;
        internal System.Windows.Forms.CheckBox NewCheckBox;
        private System.Windows.Forms.ToolStripButton DeleteChargerButton;
        private System.Windows.Forms.ToolStripSeparator DeleteChargerSeparator;

        protected override void Dispose(bool disposing) {
            // Disposes the designer-created components such as the timer and tooltip.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a top TableLayoutPanel holds the toolbar, the NEW DATA ONLY checkbox
        /// and the cycle limit box, above a SplitContainer whose Panel1 holds the charger grid and
        /// whose Panel2 receives the cycle control in MainForm_Load. It also connects the form's
        /// Load, Shown and drag-drop events and the grid's events to the handlers above.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.ChargerSummaryDataGridView = new System.Windows.Forms.DataGridView();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.softwareVersionDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.algoIdDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.terminationReasonDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.cycleProgressDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.AlarmFaultDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.cycleTypeDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.timDriveUpdater = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.NewCheckBox = new System.Windows.Forms.CheckBox();
            this.cycleLimitTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.chargerMenuToolStrip = new System.Windows.Forms.ToolStrip();
            this.BackButton = new System.Windows.Forms.ToolStripButton();
            this.firstSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.importChargerDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.browseFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.ImportCANButton = new System.Windows.Forms.ToolStripButton();
            this.importCANSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.binFileParsingButton = new System.Windows.Forms.ToolStripButton();
            this.binSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.nvsFileParsingButton = new System.Windows.Forms.ToolStripButton();
            this.nvsSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.ExportTableButton = new System.Windows.Forms.ToolStripButton();
            this.exportSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.chargerSummaryButton = new System.Windows.Forms.ToolStripButton();
            this.chargerSummarySeparator = new System.Windows.Forms.ToolStripSeparator();
            this.ChargeCyclesButton = new System.Windows.Forms.ToolStripButton();
            this.ChargeCyclesSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.DeleteChargerButton = new System.Windows.Forms.ToolStripButton();
            this.DeleteChargerSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.ChargerSummaryDataGridView)).BeginInit();
            this.chargerMenuToolStrip.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ChargerSummaryDataGridView
            // 
            this.ChargerSummaryDataGridView.AllowUserToAddRows = false;
            this.ChargerSummaryDataGridView.AllowUserToDeleteRows = false;
            this.ChargerSummaryDataGridView.AllowUserToOrderColumns = true;
            this.ChargerSummaryDataGridView.AllowUserToResizeRows = false;
            this.ChargerSummaryDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.ChargerSummaryDataGridView.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ChargerSummaryDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.ChargerSummaryDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ChargerSummaryDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.ChargerSummaryDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChargerSummaryDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.ChargerSummaryDataGridView.Location = new System.Drawing.Point(0, 0);
            this.ChargerSummaryDataGridView.Margin = new System.Windows.Forms.Padding(0);
            this.ChargerSummaryDataGridView.Name = "ChargerSummaryDataGridView";
            this.ChargerSummaryDataGridView.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ChargerSummaryDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.ChargerSummaryDataGridView.RowHeadersVisible = false;
            this.ChargerSummaryDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ChargerSummaryDataGridView.Size = new System.Drawing.Size(581, 684);
            this.ChargerSummaryDataGridView.TabIndex = 1;
            this.ChargerSummaryDataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.ChargerSummaryDataGridView_CellMouseDoubleClick);
            this.ChargerSummaryDataGridView.SelectionChanged += new System.EventHandler(this.ChargerSummaryDataGridView_SelectionChanged);
            this.ChargerSummaryDataGridView.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.DataGridView_SortCompare);
            this.ChargerSummaryDataGridView.Sorted += new System.EventHandler(this.ChargerSummaryDataGridView_Sorted);
            this.ChargerSummaryDataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChargerSummaryDataGridView_MouseDown);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 26);
            // 
            // softwareVersionDropDownButton
            // 
            this.softwareVersionDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.softwareVersionDropDownButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.softwareVersionDropDownButton.Name = "softwareVersionDropDownButton";
            this.softwareVersionDropDownButton.Size = new System.Drawing.Size(147, 23);
            this.softwareVersionDropDownButton.Text = "Software Version: All";
            this.softwareVersionDropDownButton.ToolTipText = "Filter by Software Version";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 26);
            // 
            // algoIdDropDownButton
            // 
            this.algoIdDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.algoIdDropDownButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.algoIdDropDownButton.Name = "algoIdDropDownButton";
            this.algoIdDropDownButton.Size = new System.Drawing.Size(90, 23);
            this.algoIdDropDownButton.Text = "Active Algorithm: All";
            this.algoIdDropDownButton.ToolTipText = "Filter by Active Algorithm";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 26);
            // 
            // terminationReasonDropDownButton
            // 
            this.terminationReasonDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.terminationReasonDropDownButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.terminationReasonDropDownButton.Name = "terminationReasonDropDownButton";
            this.terminationReasonDropDownButton.Size = new System.Drawing.Size(165, 23);
            this.terminationReasonDropDownButton.Text = "Termination Reason: All";
            this.terminationReasonDropDownButton.ToolTipText = "Filter by Termination Reason";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 26);
            // 
            // cycleProgressDropDownButton
            // 
            this.cycleProgressDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cycleProgressDropDownButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.cycleProgressDropDownButton.Name = "cycleProgressDropDownButton";
            this.cycleProgressDropDownButton.Size = new System.Drawing.Size(133, 23);
            this.cycleProgressDropDownButton.Text = "Cycle Progress: All";
            this.cycleProgressDropDownButton.ToolTipText = "Filter by Cycle Progress";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 26);
            // 
            // AlarmFaultDropDownButton
            // 
            this.AlarmFaultDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.AlarmFaultDropDownButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.AlarmFaultDropDownButton.Name = "AlarmFaultDropDownButton";
            this.AlarmFaultDropDownButton.Size = new System.Drawing.Size(156, 23);
            this.AlarmFaultDropDownButton.Text = "Alarm Fault Status: All";
            this.AlarmFaultDropDownButton.ToolTipText = "Filter for Alarm Fault Status";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 26);
            // 
            // cycleTypeDropDownButton
            // 
            this.cycleTypeDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cycleTypeDropDownButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.cycleTypeDropDownButton.Name = "cycleTypeDropDownButton";
            this.cycleTypeDropDownButton.Size = new System.Drawing.Size(109, 23);
            this.cycleTypeDropDownButton.Text = "Cycle Type: All";
            this.cycleTypeDropDownButton.ToolTipText = "Filter by Cycle Type";
            // 
            // timDriveUpdater
            // 
            this.timDriveUpdater.Enabled = true;
            this.timDriveUpdater.Interval = 1500;
            this.timDriveUpdater.Tick += new System.EventHandler(this.timDriveUpdater_Tick);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 10000;
            this.toolTip.InitialDelay = 1000;
            this.toolTip.ReshowDelay = 500;
            // 
            // NewCheckBox
            // 
            this.NewCheckBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.NewCheckBox.AutoSize = true;
            this.NewCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.NewCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NewCheckBox.Location = new System.Drawing.Point(671, 6);
            this.NewCheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.NewCheckBox.Name = "NewCheckBox";
            this.NewCheckBox.Size = new System.Drawing.Size(129, 17);
            this.NewCheckBox.TabIndex = 0;
            this.NewCheckBox.Text = "NEW DATA ONLY";
            this.toolTip.SetToolTip(this.NewCheckBox, "Display only newly added chargers and cycles");
            this.NewCheckBox.UseVisualStyleBackColor = true;
            this.NewCheckBox.CheckedChanged += new System.EventHandler(this.NewChargerCheckBox_CheckedChanged);
            // 
            // cycleLimitTextBox
            // 
            this.cycleLimitTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cycleLimitTextBox.Location = new System.Drawing.Point(49, 0);
            this.cycleLimitTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.cycleLimitTextBox.Name = "cycleLimitTextBox";
            this.cycleLimitTextBox.Size = new System.Drawing.Size(41, 20);
            this.cycleLimitTextBox.TabIndex = 1;
            this.cycleLimitTextBox.Text = "50";
            this.toolTip.SetToolTip(this.cycleLimitTextBox, "Type \"all\" to display everything");
            this.cycleLimitTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cycleLimitTextBox_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Cycles:";
            this.toolTip.SetToolTip(this.label1, "Number of Cycles to Display");
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.Description = "Please select a charger directory:";
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // chargerMenuToolStrip
            // 
            this.chargerMenuToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.chargerMenuToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.chargerMenuToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.BackButton,
            this.firstSeparator,
            this.importChargerDropDownButton,
            this.importSeparator,
            this.ImportCANButton,
            this.importCANSeparator,
            this.binFileParsingButton,
            this.binSeparator,
            this.nvsFileParsingButton,
            this.nvsSeparator,
            this.ExportTableButton,
            this.exportSeparator,
            this.chargerSummaryButton,
            this.chargerSummarySeparator,
            this.ChargeCyclesButton,
            this.ChargeCyclesSeparator,
            this.DeleteChargerButton,
            this.DeleteChargerSeparator});
            this.chargerMenuToolStrip.Location = new System.Drawing.Point(0, 0);
            this.chargerMenuToolStrip.Name = "chargerMenuToolStrip";
            this.chargerMenuToolStrip.Size = new System.Drawing.Size(666, 26);
            this.chargerMenuToolStrip.TabIndex = 5;
            this.chargerMenuToolStrip.Text = "toolStrip1";
            // 
            // BackButton
            // 
            this.BackButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BackButton.Image = ((System.Drawing.Image)(resources.GetObject("BackButton.Image")));
            this.BackButton.Name = "BackButton";
            this.BackButton.Size = new System.Drawing.Size(23, 23);
            this.BackButton.Text = "toolStripButton1";
            this.BackButton.ToolTipText = "Go Back to Charger View";
            this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
            // 
            // firstSeparator
            // 
            this.firstSeparator.Name = "firstSeparator";
            this.firstSeparator.Size = new System.Drawing.Size(6, 26);
            // 
            // importChargerDropDownButton
            // 
            this.importChargerDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.importChargerDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.browseFolderMenuItem});
            this.importChargerDropDownButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.importChargerDropDownButton.Name = "importChargerDropDownButton";
            this.importChargerDropDownButton.Size = new System.Drawing.Size(126, 23);
            this.importChargerDropDownButton.Text = "Import USB Data";
            this.importChargerDropDownButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.importChargerDropDownButton_MouseDown);
            // 
            // browseFolderMenuItem
            // 
            this.browseFolderMenuItem.Name = "browseFolderMenuItem";
            this.browseFolderMenuItem.Size = new System.Drawing.Size(164, 24);
            this.browseFolderMenuItem.Text = "Browse Folder";
            this.browseFolderMenuItem.Click += new System.EventHandler(this.browseFolderToolStripMenuItem_Click);
            // 
            // importSeparator
            // 
            this.importSeparator.Name = "importSeparator";
            this.importSeparator.Size = new System.Drawing.Size(6, 26);
            // 
            // ImportCANButton
            // 
            this.ImportCANButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ImportCANButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.ImportCANButton.Name = "ImportCANButton";
            this.ImportCANButton.Size = new System.Drawing.Size(120, 23);
            this.ImportCANButton.Text = "Import CAN Data";
            this.ImportCANButton.ToolTipText = "Import Data from CAN files";
            this.ImportCANButton.Click += new System.EventHandler(this.ImportCANButton_Click);
            // 
            // importCANSeparator
            // 
            this.importCANSeparator.Name = "importCANSeparator";
            this.importCANSeparator.Size = new System.Drawing.Size(6, 26);
            // 
            // binFileParsingButton
            // 
            this.binFileParsingButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.binFileParsingButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.binFileParsingButton.Name = "binFileParsingButton";
            this.binFileParsingButton.Size = new System.Drawing.Size(105, 23);
            this.binFileParsingButton.Text = "Bin File Parsing";
            this.binFileParsingButton.ToolTipText = "Parse Datlog Bin File";
            this.binFileParsingButton.Click += new System.EventHandler(this.binFileParsingToolStripMenuItem_Click);
            // 
            // binSeparator
            // 
            this.binSeparator.Name = "binSeparator";
            this.binSeparator.Size = new System.Drawing.Size(6, 26);
            // 
            // nvsFileParsingButton
            // 
            this.nvsFileParsingButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.nvsFileParsingButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.nvsFileParsingButton.Name = "nvsFileParsingButton";
            this.nvsFileParsingButton.Size = new System.Drawing.Size(112, 23);
            this.nvsFileParsingButton.Text = "NVS File Parsing";
            this.nvsFileParsingButton.ToolTipText = "Parse NVS File";
            this.nvsFileParsingButton.Click += new System.EventHandler(this.nvsFileParsingToolStripMenuItem_Click);
            // 
            // nvsSeparator
            // 
            this.nvsSeparator.Name = "nvsSeparator";
            this.nvsSeparator.Size = new System.Drawing.Size(6, 26);
            // 
            // ExportTableButton
            // 
            this.ExportTableButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ExportTableButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.ExportTableButton.Name = "ExportTableButton";
            this.ExportTableButton.Size = new System.Drawing.Size(88, 23);
            this.ExportTableButton.Text = "Export Table";
            this.ExportTableButton.Click += new System.EventHandler(this.OnExportAllChargerSummaryMenuItemClick);
            // 
            // exportSeparator
            // 
            this.exportSeparator.Name = "exportSeparator";
            this.exportSeparator.Size = new System.Drawing.Size(6, 26);
            // 
            // chargerSummaryButton
            // 
            this.chargerSummaryButton.BackColor = System.Drawing.Color.Wheat;
            this.chargerSummaryButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.chargerSummaryButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.chargerSummaryButton.Name = "chargerSummaryButton";
            this.chargerSummaryButton.Size = new System.Drawing.Size(124, 23);
            this.chargerSummaryButton.Text = "Charger Summary";
            this.chargerSummaryButton.Click += new System.EventHandler(this.chargerSummaryButton_Click);
            // 
            // chargerSummarySeparator
            // 
            this.chargerSummarySeparator.Name = "chargerSummarySeparator";
            this.chargerSummarySeparator.Size = new System.Drawing.Size(6, 26);
            // 
            // ChargeCyclesButton
            // 
            this.ChargeCyclesButton.BackColor = System.Drawing.Color.Wheat;
            this.ChargeCyclesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ChargeCyclesButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.ChargeCyclesButton.Name = "ChargeCyclesButton";
            this.ChargeCyclesButton.Size = new System.Drawing.Size(99, 23);
            this.ChargeCyclesButton.Text = "Charge Cycles";
            this.ChargeCyclesButton.Click += new System.EventHandler(this.ChargeCyclesButton_Click);
            // 
            // ChargeCyclesSeparator
            // 
            this.ChargeCyclesSeparator.Name = "ChargeCyclesSeparator";
            this.ChargeCyclesSeparator.Size = new System.Drawing.Size(6, 26);
            // 
            // DeleteChargerButton
            // 
            this.DeleteChargerButton.BackColor = System.Drawing.Color.Wheat;
            this.DeleteChargerButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.DeleteChargerButton.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.DeleteChargerButton.Name = "DeleteChargerButton";
            this.DeleteChargerButton.Size = new System.Drawing.Size(52, 23);
            this.DeleteChargerButton.Text = "Delete";
            this.DeleteChargerButton.Click += new System.EventHandler(this.OnDeleteSelectedChargerClick);
            // 
            // DeleteChargerSeparator
            // 
            this.DeleteChargerSeparator.Name = "DeleteChargerSeparator";
            this.DeleteChargerSeparator.Size = new System.Drawing.Size(6, 6);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel2.Controls.Add(this.NewCheckBox, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.chargerMenuToolStrip, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 3, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(906, 24);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.tableLayoutPanel3.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.cycleLimitTextBox, 1, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(816, 4);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(90, 26);
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.ChargerSummaryDataGridView);
            this.splitContainer1.Size = new System.Drawing.Size(906, 684);
            this.splitContainer1.SplitterDistance = 581;
            this.splitContainer1.TabIndex = 9;
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(906, 708);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Simple IDAT";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.DataAnalysisMainForm_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DataAnalysisMainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.DataAnalysisMainForm_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.ChargerSummaryDataGridView)).EndInit();
            this.chargerMenuToolStrip.ResumeLayout(false);
            this.chargerMenuToolStrip.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
