/*
 * Shows one grid row per charge cycle for the charger chosen by serial number, read from the
 * SQLite ChargeCycleSummary table joined to Charger. The constructor builds a DataTable bound to
 * the grid, and keeps a list that maps each table column to its ordinal in the SELECT. A refresh
 * re-queries only when the serial number, the new-charger flag or the row limit changes, formats
 * each raw value by column name, and then recolours the rows. Grid event handlers recolour after
 * sorting, clear the selection, resize columns and build fault and alarm tooltips from field
 * metadata; ExportcycleTable writes the visible columns to a CSV file.
 */
using System.Data.SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EventLoggingDBLib;

namespace DataAnalysis
{
    public partial class ChargerCycleControl : UserControl
    {

        /// <summary>
        /// Field definitions taken from MainForm when the control is built; they decide which
        /// columns appear, their header text, and the stage, fault and alarm names.
        /// </summary>
        private DataRecordMetaData sDataRecordMetaData;
        /// <summary>
        /// Open connection supplied by the caller and used for every query; this control does not
        /// open or close it.
        /// </summary>
        private SQLiteConnection cnn;
        /// <summary>
        /// The bound DataTable's columns, kept so the row loop can pick a formatter by each
        /// column's name at the same position.
        /// </summary>
        private System.Data.DataColumnCollection Columns;
        /// <summary>
        /// Developer mode; when false the AC Derate column is hidden.
        /// </summary>
        private bool dev;
        /// <summary>
        /// Grid column index of CId, found after the columns are built; the row loop writes the
        /// cycle key into that slot.
        /// </summary>
        private int CIdColIdx = 0;
        /// <summary>
        /// Grid column index of ChargeBeginTime, found after the columns are built.
        /// </summary>
        private int CycleBeginTimeColIdx = 0;
        /// <summary>
        /// For each table column in order, the SELECT ordinal that feeds it, e.g. [0,1,2,...] when
        /// every field is shown, or [0,1,3,...] if AlgoID were hidden by metadata.
        /// </summary>
        private List<int> queryToDisplayColumnLookup;
        /// <summary>
        /// Charger being shown; null until the first refresh with a serial number, and then the
        /// one-argument refresh does nothing.
        /// </summary>
        public string serialNum;
        /// <summary>
        /// When true the query keeps only rows whose LastAdded text is 'True'.
        /// </summary>
        private bool newCharger = false;
        /// <summary>
        /// Set here and not read by any code in this class.
        /// </summary>
        private bool firstRun = true;
        /// <summary>
        /// Otherwise appended as a SQL LIMIT; it starts at 0 until a refresh sets it.
        /// </summary>
        private int limit; // -1 = inf

        /// <summary>
        /// Builds the grid columns at once, so the metadata must already be loaded in MainForm
        /// before this control is created.
        /// </summary>
        public ChargerCycleControl(SQLiteConnection connection, bool isDevMode)
        {
            InitializeComponent();
            sDataRecordMetaData = MainForm.sDataRecordMetaData;
            cnn = connection;
            dev = isDevMode;
            serialNum = null;
            initializeGridViewTables();
        }

        /// <summary>
        /// Re-runs the query for the charger already shown, with new filter settings; does nothing
        /// if no charger has been set.
        /// </summary>
        public void refreshCycleData( bool newCharger, int limit)
        {

            if (this.serialNum != null)
            {
                refreshCycleData(this.serialNum, newCharger, limit);
            }
        }
        /// <summary>
        /// Updates index row list of the currently selected charger
        /// </summary>
        public void refreshCycleData(string serialNum, bool newCharger, int limit)
        {
            
            // Skips the query when all three values match the last call, so repeated calls with
            // the same selection cost nothing; the first call always differs because serialNum
            // starts null.
            if (this.serialNum != serialNum || this.newCharger != newCharger || this.limit != limit )
            {
                this.serialNum = serialNum;
                SerialNumLabel.Text = serialNum;
                this.newCharger = newCharger;
                this.limit = limit;
                // The list must be filled before it is coloured, because the colouring reads the
                // formatted cell values of the new rows.
                RefreshChargeCycleSummaryList();
                ChangeChargeCycleSummaryRowColor();
                // Leaves no row highlighted so the colours show after a refresh.
                mChargerCycleSummaryListDataGridView.ClearSelection();
                                
                        }
        }


        private void initializeGridViewTables()
        {
            // Order matters: it is also the order of the SELECT list, so position i here must
            // match result ordinal i. Adding a field means adding it to both places at the same
            // position.
            string[] dataTableCol = { "CId", "CycleId", "AlgoID", "TermStatus", "Termination Reason", "StatusCumulative", "AC Derate",
                               "Faults", "Alarms", "Temp. Derate", "ChDur", "AmpHrs", "BattVoStart", "EndOfChargeBattVoltage", "TimeBetweenCharges", "ChargeBeginTime","LastAdded"};

            // A fresh DataTable is bound, so the grid takes its columns from the table's columns.
            mChargerCycleSummaryListDataGridView.DataSource = new DataTable();

            DataColumn col = null;
            queryToDisplayColumnLookup = new List<int>();

            // Create a data table to map to the DataGridView.
            // Only include accessible fields
            for (int i = 0; i < dataTableCol.Length; ++i)
            {
                string briefName = dataTableCol[i];
                // A column is skipped only when metadata knows the field and marks it hidden;
                // fields unknown to the metadata stay in the table.
                if (sDataRecordMetaData.GetFieldDefWithBriefName(briefName) != null && !sDataRecordMetaData.GetFieldDefWithBriefName(briefName).showInTool)
                    continue;
                
                col = new DataColumn(briefName);
                // The type chooses how the table stores the strings later added: integer keys,
                // text for status and label fields, float for all other measurements.
                if (briefName == "CycleId" || briefName == "CId" || briefName == "ChargeCycleCount" || briefName == "NumMaintenanceChargesInStorage" || briefName=="AlgoID")
                    col.DataType = typeof(Int32);
                else if (briefName == "SerialNum" || briefName == "Software Version" || briefName == "TermStatus" || briefName == "Termination Reason" || briefName == "StatusCumulative" ||
                         briefName == "Temp. Derate" || briefName == "AC Derate" || briefName == "Faults" || briefName == "Alarms" ||
                         briefName == "Processor Temp (Min|Max)" ||
                         briefName == "DCDC Temp (Min|Max)" ||
                         briefName == "PFC Temp (Min|Max)" ||
                         briefName == "T3 (Min|Max)" ||
                         briefName == "T4 (Min|Max)" ||
                         briefName == "Battery Temp (Min|Max)" ||
                         briefName == "AC Voltage (Min|Max)" ||
                         briefName == "ChargeCycleType" ||
                         briefName == "ImportDate" ||
                         briefName == "Actual Time Reference  (Begin|Charging|End)" ||
                         briefName == "LastAdded")
                    col.DataType = typeof(String);
                else
                    col.DataType = typeof(float);
                // Lets a null cell, used for an empty query value, be stored in any column.
                col.AllowDBNull = true;
 
                ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).Columns.Add(col);
                // Under Mono the grid makes no column for one added to the table it is bound to.
                if (!mChargerCycleSummaryListDataGridView.Columns.Contains(briefName))
                    mChargerCycleSummaryListDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = briefName, DataPropertyName = briefName, HeaderText = briefName, ValueType = col.DataType });

                // A full name from the metadata replaces the brief header; the fixed headers below
                // then override some of these.
                if (sDataRecordMetaData.GetFieldDefWithBriefName(briefName) != null)
                {
                    String colName = sDataRecordMetaData.GetFieldDefWithBriefName(briefName).fullName;
                    mChargerCycleSummaryListDataGridView.Columns[briefName].HeaderText = colName;
                   
                }

                // Stores the SELECT ordinal for this table position, so skipped fields leave gaps,
                // e.g. skipping index 2 makes the next entry 3 at position 2.
                queryToDisplayColumnLookup.Add(i);

            }
           
            // Set CId as the primary key
            ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).Columns["CId"].Unique = true;
            ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).PrimaryKey = new DataColumn[1] { ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).Columns["CId"] };

            // Outside developer mode the AC Derate flag is hidden; the begin time is hidden in
            // both modes by the line after this block.
            if (!dev)
            {
                mChargerCycleSummaryListDataGridView.Columns["AC Derate"].Visible = false;
                mChargerCycleSummaryListDataGridView.Columns["ChargeBeginTime"].Visible = false;
            }

            // These two stay in the table, and so in queries and lookups, while never shown in the
            // grid.
            mChargerCycleSummaryListDataGridView.Columns["ChargeBeginTime"].Visible = false;
            mChargerCycleSummaryListDataGridView.Columns["LastAdded"].Visible = false;
            mChargerCycleSummaryListDataGridView.Columns["CycleId"].HeaderText = "Cycle";
            mChargerCycleSummaryListDataGridView.Columns["AlgoID"].HeaderText = "Active Algorithm";
            mChargerCycleSummaryListDataGridView.Columns["TermStatus"].HeaderText = "Cycle Type";
            mChargerCycleSummaryListDataGridView.Columns["StatusCumulative"].HeaderText = "Cycle Progress";
            mChargerCycleSummaryListDataGridView.Columns["Alarms"].HeaderText = "Alarms/Errors";
 
            mChargerCycleSummaryListDataGridView.Columns["ChDur"].HeaderText = "Duration (hrs)";
            mChargerCycleSummaryListDataGridView.Columns["AmpHrs"].HeaderText = "Amp-Hours Returned";
            mChargerCycleSummaryListDataGridView.Columns["BattVoStart"].HeaderText = "Start Voltage";
            
            mChargerCycleSummaryListDataGridView.Columns["TimeBetweenCharges"].HeaderText = "Time Till Next Start (hrs)";

            // The designer sets grid-wide Fill; per-column None overrides it so widths come from
            // the explicit resizes and the SizeChanged handler.
            foreach (DataGridViewColumn column in mChargerCycleSummaryListDataGridView.Columns)              
            {
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

            }
            Columns = ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).Columns;
            
            // Keeps the cycle number in view and fixed in width while scrolling sideways; the
            // SizeChanged handler also leaves frozen columns alone.
            mChargerCycleSummaryListDataGridView.Columns["CycleId"].Frozen = true;
            mChargerCycleSummaryListDataGridView.Columns["CycleId"].Resizable = DataGridViewTriState.False;

            // Looked up by name because the position depends on which fields metadata hid.
            CIdColIdx = mChargerCycleSummaryListDataGridView.Columns["CId"].Index;
            CycleBeginTimeColIdx = mChargerCycleSummaryListDataGridView.Columns["ChargeBeginTime"].Index;
        }

        /// <summary>
        /// Returns the pixel width of the longest space-separated word in a header plus two spaces
        /// in the default font, e.g. "Amp-Hours Returned" is measured as "Returned  ".
        /// </summary>
        private int getColWidth(string colName)
        {
            string[] splitName = colName.Split(' ');
            string longestSubStr = "";
            if (splitName.Length > 0)
                longestSubStr = splitName.First();

            foreach (string str in splitName)
            {
                if (str.Length > longestSubStr.Length)
                    longestSubStr = str;
            }

            // Measuring one word gives a width at which the header wraps one word per line, since
            // header cells wrap.
            return TextRenderer.MeasureText(longestSubStr + "  ", Control.DefaultFont).Width;
        }
        /// <summary>
        /// Refresh List of all the specified charger's charge cycle
        /// </summary>
        private void RefreshChargeCycleSummaryList()
        {
            // Clear Stale Data
            ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).Clear();

            // The SELECT list below must keep the order of dataTableCol; each CASE yields one
            // display column.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT ");
            sb.Append("chargecyclesummary.cid, ");
            sb.Append("ChargeCycleSummary.CycleId,");
            sb.Append("ChargeCycleSummary.AlgId,");
            // Renames 'Normal Finish' to 'Complete', which is the text the row colouring tests for
            // green.
            sb.Append("REPLACE(ChargeCycleSummary.TermStatus, 'Normal Finish', 'Complete'),");
            sb.Append("ChargeCycleSummary.TermReason, ");
            sb.Append("ChargeCycleSummary.StatusCumulative, ");
            sb.Append("CASE ");
            // LIKE with % matches the flag anywhere in the derate curve text; the label is turned
            // into Yes or No later.
            sb.Append("  WHEN ChargeCycleSummary.PowerDerateStatusCurve LIKE '%AcActive%' THEN 'AC Derate' ");
            sb.Append("    ELSE 'None'");
            sb.Append("  END, ");
            sb.Append("CASE ");
            sb.Append("  WHEN ChargeCycleSummary.FaultIdCurve = '' THEN 'None' ");
            sb.Append("    ELSE ChargeCycleSummary.FaultIdCurve");
            sb.Append("  END, ");
            sb.Append("CASE ");
            sb.Append("  WHEN ChargeCycleSummary.AlarmIdCurve = '' THEN 'None' ");
            sb.Append("    ELSE ChargeCycleSummary.AlarmIdCurve");
            sb.Append("  END, ");
            // This unfortunately doesn't have enough info to know if the derate was due to temperature or not....
            // but using this to indicate temp derate for now
            sb.Append("CASE ");
            // Any of the five high-temperature flags gives the same label; the first match wins
            // and the rest are not checked.
            sb.Append("  WHEN ChargeCycleSummary.PowerDerateStatusCurve LIKE '%McuHighActive%' THEN 'Temp. Derate' ");
            sb.Append("  WHEN ChargeCycleSummary.PowerDerateStatusCurve LIKE '%T1HighActive%' THEN 'Temp. Derate' ");
            sb.Append("  WHEN ChargeCycleSummary.PowerDerateStatusCurve LIKE '%T2HighActive%' THEN 'Temp. Derate' ");
            sb.Append("  WHEN ChargeCycleSummary.PowerDerateStatusCurve LIKE '%T3HighActive%' THEN 'Temp. Derate' ");
            sb.Append("  WHEN ChargeCycleSummary.PowerDerateStatusCurve LIKE '%T4HighActive%' THEN 'Temp. Derate' ");
            sb.Append("    ELSE 'None'");
            sb.Append("  END, ");

            sb.Append("ChargeCycleSummary.ChDur,");
            sb.Append("ChargeCycleSummary.AmpHrs,");
            sb.Append("ChargeCycleSummary.BattVoStart,");
            sb.Append("ChargeCycleSummary.EndOfChargeBattVoltage,");
            sb.Append("ChargeCycleSummary.TimeBetweenCharges, ");
            sb.Append("ChargeCycleSummary.chargeBeginTime, ");
            sb.Append("ChargeCycleSummary.LastAdded ");
            sb.Append("   FROM   ChargeCycleSummary ");
            // Each summary row's ChargerId is joined to the charger's CId so the filter can use
            // the serial number.
            sb.Append("      INNER JOIN Charger ON Charger.CId = ChargerId ");
            sb.Append("   WHERE Charger.SerialNum = ");
            // The serial number goes in as a parameter, not as text joined into the SQL.
            sb.Append("@serialNum");

            // Compared as text, so only rows whose LastAdded holds exactly 'True' pass.
            if (newCharger)
                sb.Append(" AND LastAdded = 'True' ");
            // Newest cycle first, so a LIMIT keeps the most recent cycles, e.g. LIMIT 10 returns
            // the ten highest CycleIds.
            sb.Append(" ORDER BY CycleId DESC");

            // limit is an int, so the joined text is always a number; -1 means no LIMIT clause.
            if (limit != -1)
                sb.Append(" LIMIT " + limit);

            SQLiteCommand sqlCmdQuery = new SQLiteCommand(cnn);
            sqlCmdQuery.CommandText = sb.ToString();
            // A null serial is sent as an empty string rather than as SQL NULL.
            sqlCmdQuery.Parameters.AddWithValue("@serialNum", this.serialNum ?? "");

            // Execute Command
            System.Data.SQLite.SQLiteDataReader result = sqlCmdQuery.ExecuteReader();

            // Process every charge cycle
            // I tried a bit to see if we may be able to return this data with better SQLite code,
            // but I bailed... This is much easier.
            while (result.Read())
            {
                // Cells are built as strings and the DataTable converts them to each column's type
                // on add; since CId is the primary key, a repeated CId in the results makes the
                // add throw.
                string[] tableRow = new string[queryToDisplayColumnLookup.Count];

                // CId always comes from result ordinal 0, the first SELECT item.
                tableRow[CIdColIdx] = result.GetValue(queryToDisplayColumnLookup[0]).ToString();
                // The loop below writes this column again, like every other one.
                tableRow[CycleBeginTimeColIdx] = result.GetValue(queryToDisplayColumnLookup[CycleBeginTimeColIdx]).ToString();

                // Process all other columns found in query
                for (int queryCol = 0; queryCol < queryToDisplayColumnLookup.Count; queryCol++)
                {
                    // Reads by SELECT ordinal, not by table position, so hidden fields do not
                    // shift the data; an empty value becomes null so the typed column stores
                    // DBNull.
                    string value = result.GetValue(queryToDisplayColumnLookup[queryCol]).ToString();
                    if(value.Length == 0)
                        value = null;

                    // The table column at this position has the same brief name as dataTableCol,
                    // and that name picks the formatter.
                    DataColumn colInfo = Columns[queryCol];

                    // Case labels for names not in dataTableCol are never reached from this table.
                    switch (colInfo.ColumnName)
                    {
                        case "IndicatingGreater80PctEndBattTemp":
                        case "EnergyReturned":
                        case "NumMaintenanceChargesInStorage":
                        case "AveChargeTemperature":
                            float tempFloat = 0.0f;
                            // Whole-number rounding, e.g. "41.6" becomes "42"; values that do not
                            // parse are kept as they are.
                            if (float.TryParse(value, out tempFloat))
                                tableRow[queryCol] = String.Format("{0:0}", Math.Round(tempFloat, 0));
                            else
                                tableRow[queryCol] = value;
                            break;
                        case "McuTmpMin":
                        case "McuTmpMax":
                        case "IntTmp1Min":
                        case "IntTmp1Max":
                        case "IntTmp2Min":
                        case "IntTmp2Max":
                        case "BattTmpMin":
                        case "BattTmpMax":
                        case "MinAcVolt":
                        case "MaxAcVolt":
                            tableRow[queryCol] = value;
                            break;
                        case "BatteryVoltageStart":
                        case "BatteryVoltageMax":
                        case "AmpHrs":
                        case "IndicatingGreater80PctEndBattCurrent":
                        case "BattVoStart":
                        case "EndOfChargeBattVoltage":
                        case "EndOfChargeBattCurrent":
                        case "ExternalAHReturnTarget":
                            float tempVal = 0.0f;
                            // One decimal place, e.g. AmpHrs "12.34" becomes "12.3" and
                            // BattVoStart "25.96" becomes "26.0".
                            if(float.TryParse(value, out tempVal))
                                tableRow[queryCol] = String.Format("{0:0.0}", Math.Round(tempVal, 1));
                            else
                                tableRow[queryCol] = value;
                            break;
                        case "ChDur":
                        case "IndicatingFinishElapsedTime":
                        case "IndicatingGreater80PctElapsedTime":
                        case "TimeBetweenCharges":
                            float timeVal = 0.0f;
                            // Seconds become hours to two places, e.g. ChDur 5400 gives "1.50" and
                            // 9000 gives "2.50".
                            if (float.TryParse(value, out timeVal))
                                tableRow[queryCol] = String.Format("{0:0.00}", Math.Round(timeVal / 3600, 2));
                            else
                                tableRow[queryCol] = value;
                            break;
                        case "fanHours":
                        case "FanEqFullVoltHrs":
                            float floatVal = 0.0f;
                            // Two decimal places with no unit change.
                            if (float.TryParse(value, out floatVal))
                                tableRow[queryCol] = String.Format("{0:0.00}", Math.Round(floatVal, 2));
                            else
                                tableRow[queryCol] = value;
                            break;
                        case "Temp. Derate":
                            // The SQL CASE yields 'Temp. Derate' or 'None'; this turns them into
                            // Yes or No, which the colouring then tests.
                            tableRow[queryCol] = (value == "Temp. Derate" ? "Yes" : "No");
                            break;
                        case "AC Derate":
                            tableRow[queryCol] = (value == "AC Derate" ? "Yes" : "No");
                            break;
                        case "Faults":
                            // Reduces the fault curve to the ids that have a started event, joined
                            // with '|'.
                            tableRow[queryCol] = getAllFaultAlarms(true, value);
                            break;
                        case "Alarms":
                            tableRow[queryCol] = getAllFaultAlarms(false, value);
                            break;
                        case "StatusCumulative":
                            // Finds the last non-blank stage in the '|' list, e.g. "A|B||" splits
                            // to A, B, "", "" and gives "B"; a blank value gives "".
                            string lastStage = "";
                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                string[] list = value.Split('|');
                                int idx = list.Length - 1;
                                while (string.IsNullOrWhiteSpace(lastStage) && idx >= 0)
                                {
                                    lastStage = list[idx];
                                    idx--;
                                }
                            }

                            // These two codes are renamed to stage names before the metadata
                            // lookup.
                            if (lastStage == "LT80")
                                lastStage = "Bulk";
                            if (lastStage == "GT80")
                                lastStage = "Absorption";

                            Dictionary<string, string> bitFields = sDataRecordMetaData.GetFieldDefWithBriefName("StatusCumulative").mBitFieldFullNameToBitFieldBriefName;
                            // If a dictionary entry has this stage as its value, its key replaces
                            // it; otherwise the stage text stays as it is.
                            if (bitFields.ContainsValue(lastStage))
                            {
                                var tempStage = bitFields.FirstOrDefault(x => x.Value == lastStage);
                                lastStage = tempStage.Key;
                            }
                                

                            tableRow[queryCol] = lastStage;
                            break;
                        default:
                            // Other numbers are rounded to two places, e.g. "3.14159" becomes
                            // "3.14"; integer keys pass through as they are, and text stays as it
                            // is.
                            double val = 0.0;
                            if(double.TryParse(value, out val))
                                tableRow[queryCol] = Math.Round(val, 2).ToString();
                            else
                                tableRow[queryCol] = value;
                            break;
                    }
                }

                ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).Rows.Add(tableRow);
            }
            // The reader is closed before the next query runs on the same connection.
            result.Close();

            // Widens columns to fit their headers after the new rows are in.
            mChargerCycleSummaryListDataGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
        }


        /// <summary>
        /// Parses '|'-separated entries of the form phase:[time,state][time,state]; for each entry
        /// whose pieces include one with a non-empty time and state ALMFLT_eStarted, it outputs the
        /// phase with its id prefix removed plus '|'. E.g. "ALMFLT_eFaultIdX:[10,ALMFLT_eStarted]"
        /// gives "X|".
        /// </summary>
        private static string getAllFaultAlarms(bool isFault, string queryValue)
        {
            string retVal = "";
            if (!string.IsNullOrWhiteSpace(queryValue))
            {
                string[] tableColSplit = queryValue.Split('|');

                foreach (string tableColSpilt in tableColSplit)
                {
                    // Resets for each entry so an entry is listed at most once, however many
                    // started events it has.
                    bool alreadyOutput = false;
                    if (tableColSpilt != "")
                    {
                        string phase = tableColSpilt.Substring(0, tableColSpilt.IndexOf(":"));
                        // Splitting on both brackets turns "[10,a][20,b]" into "", "10,a", "",
                        // "20,b", "", so the empty pieces are skipped below.
                        string[] Condivalue = tableColSpilt.Substring(tableColSpilt.IndexOf(":") + 1).Split('[', ']');
                        foreach (string condi in Condivalue)
                        {
                            string[] faultalarmvalue = condi.Split(',');
                            if (!alreadyOutput && condi != "" && faultalarmvalue[0] != "" && faultalarmvalue[1] == "ALMFLT_eStarted")
                            {
                                string textToReplace = "ALMFLT_eAlarmId";
                                if (isFault)
                                    textToReplace = "ALMFLT_eFaultId";

                                // Removing the prefix leaves just the id; the tooltip handler adds
                                // "ALMFLT_e" and the field's brief name back to find the
                                // description.
                                retVal += phase.Replace(textToReplace, "") + "|";
                                alreadyOutput = true;
                            }
                        }
                    }
                }
            }

            // "None" is the text that the colouring and the tooltip treat as having nothing to
            // show.
            if (retVal == "")
                retVal = "None";

            return retVal;
        }

        /// <summary>
        /// Same parsing as getAllFaultAlarms, but an entry is listed only if its first started
        /// event is later than cycleBeginTime.
        /// </summary>
        private static string getChargingFaultAlarms(long cycleBeginTime, bool isFault, string queryValue)
        {
            string retVal = "";
            if (!string.IsNullOrWhiteSpace(queryValue))
            {
                string[] queryValueSplit = queryValue.Split('|');

                foreach (string tableColSpilt in queryValueSplit)
                {
                    bool alreadyOutput = false;
                    if (tableColSpilt != "")
                    {
                        string phase = tableColSpilt.Substring(0, tableColSpilt.IndexOf(":"));
                        string[] Condivalue = tableColSpilt.Substring(tableColSpilt.IndexOf(":") + 1).Split('[', ']');
                        foreach (string condi in Condivalue)
                        {
                            string[] faultalarmTime = condi.Split(',');
                            if (!alreadyOutput && condi != "" && faultalarmTime[0] != "" && faultalarmTime[1] == "ALMFLT_eStarted")
                            {
                                string textToReplace = "ALMFLT_eAlarmId";
                                if (isFault)
                                    textToReplace = "ALMFLT_eFaultId";

                                // The time must parse as a 64-bit integer; the comparison is
                                // strict, so an event at exactly the begin time is left out.
                                if (Convert.ToInt64(faultalarmTime[0]) > cycleBeginTime)
                                    retVal += phase.Replace(textToReplace, "") + "|";
                                // Set even when the event is too early, so a later started event
                                // in the same entry is not considered.
                                alreadyOutput = true;
                            }
                        }
                    }
                }
            }

            if (retVal == "")
                retVal = "None";

            return retVal;
        }

        private void mChargerCycleSummaryListDataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            // Get column ids
            int faultCol = this.mChargerCycleSummaryListDataGridView.Columns["Faults"].Index;
            // Looked up by name on each call because the user may reorder columns.
            int alarmCol = this.mChargerCycleSummaryListDataGridView.Columns["Alarms"].Index;
            string retVal = "";

            // Display tool tip on column headers informing the user how they should sort columns
            if (e.RowIndex == -1)
            {
                // RowIndex -1 is the header row.
                retVal = "Click to Sort a Column";
            }
            else if (e.ColumnIndex == faultCol || e.ColumnIndex == alarmCol)
            {
                // Get latest value from cell
                DataGridView senderGrid = sender as DataGridView;
                // Reads the displayed text, e.g. "X|Y|", which the SQL and getAllFaultAlarms
                // produced.
                string valueToParse = senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].FormattedValue.ToString();

                if (valueToParse != "None")
                {
                    DataField bitFieldDef;
                    if (e.ColumnIndex == faultCol)
                        bitFieldDef = sDataRecordMetaData.GetFieldDefWithBriefName("FaultId");
                    else
                        bitFieldDef = sDataRecordMetaData.GetFieldDefWithBriefName("AlarmId");
                    // Builds the enum prefix, e.g. "ALMFLT_eFaultId", so that "X" becomes the key
                    // "ALMFLT_eFaultIdX".
                    String alarmIdCat = "ALMFLT_e" + bitFieldDef.briefName;

                    string[] valueSplit = valueToParse.Split('|');
                    foreach (string valueStr in valueSplit)
                    {
                        // Skips the empty piece left by the trailing '|'.
                        if (valueStr.Trim() != "")
                        {
                            string alarmIdEnum = alarmIdCat + valueStr;

                            // An id with no description, or an empty one, gets a message asking
                            // for a newer tool instead of a description.
                            if (bitFieldDef.mEnumItemToDescription.ContainsKey(alarmIdEnum) && bitFieldDef.mEnumItemToDescription[alarmIdEnum] != "")
                                retVal += valueStr + ", " + bitFieldDef.mEnumItemToDescription[alarmIdEnum] + "\n";
                            else
                                retVal += valueStr + ", " + "The Data Analysis tool is out of date. Please update it.\n";
                        }
                    }
                }
            }

            // An empty string means no tooltip for other cells, or for "None".
            e.ToolTipText = retVal;
        }


        /// <summary>
        /// Changes the color of rows that are in progress or have faults
        /// </summary>
        private void ChangeChargeCycleSummaryRowColor()
        {
            // Chance the status text color
            foreach (DataGridViewRow row in mChargerCycleSummaryListDataGridView.Rows)
            {
                // The row colour comes from TermStatus: "Complete" is green, "In Progress" is
                // yellow-green with black text, and any other status is dark red.
                string termStatus = row.Cells["TermStatus"].FormattedValue.ToString();
                // White text is the default for the green and dark-red rows.
                row.DefaultCellStyle.ForeColor = Color.White;
                if (termStatus == "Complete")
                {
                    row.DefaultCellStyle.BackColor = Color.Green;
                }
                else if (termStatus == "In Progress")
                {
                    row.DefaultCellStyle.ForeColor = Color.Black;
                    row.DefaultCellStyle.BackColor = Color.GreenYellow;
                }
                else
                {
                    row.DefaultCellStyle.BackColor = Color.DarkRed;
                }

                // Set AC derate color
                string acDerateStr = row.Cells["AC Derate"].FormattedValue.ToString();
                // Cell styles override the row style, so each flagged cell shows orange over the
                // row colour.
                if(acDerateStr == "Yes")
                {
                    row.Cells["AC Derate"].Style.ForeColor = Color.Black;
                    row.Cells["AC Derate"].Style.BackColor = Color.Orange;
                }

                // Set Temp derate color
                string tempDerateStr = row.Cells["Temp. Derate"].FormattedValue.ToString();
                if (tempDerateStr == "Yes")
                {
                    row.Cells["Temp. Derate"].Style.ForeColor = Color.Black;
                    row.Cells["Temp. Derate"].Style.BackColor = Color.Orange;
                }

                // Set error color
                string faultsStr = row.Cells["Faults"].FormattedValue.ToString();
                // Anything other than "None" marks the cell as flagged.
                if (faultsStr != "None")
                {
                    row.Cells["Faults"].Style.ForeColor = Color.Black;
                    row.Cells["Faults"].Style.BackColor = Color.Orange;
                }

                // Set error color
                string alarmsStr = row.Cells["Alarms"].FormattedValue.ToString();
                if (alarmsStr != "None")
                {
                    row.Cells["Alarms"].Style.ForeColor = Color.Black;
                    row.Cells["Alarms"].Style.BackColor = Color.Orange;
                }
            }
        }

        /// <summary>
        /// Writes the visible columns in the table's column order, and the rows in the order of the
        /// table's default view.
        /// </summary>
        public void ExportcycleTable()
        {
            List<string> ColumnList = new List<string>();

            // Only the header names that are written are stored in ColumnList, so the data rows
            // use the same columns.
            if (mChargerCycleSummaryListDataGridView.DataSource != null)
            {
                SaveFileDialog cycleTableSaveFileDialog = new SaveFileDialog();
                cycleTableSaveFileDialog.Title = "Export Charge Cycle Table";
                // Set filter for file extension and default file extension 
                cycleTableSaveFileDialog.Filter = "CSV (*.csv)|*.csv|All files (*.*)|*.*";

                // Show save file dialog
                if (cycleTableSaveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        // Set title and path for export
                        string exportFilePath = cycleTableSaveFileDialog.FileName;
                        // Overwrites any file already at the chosen path.
                        System.IO.StreamWriter cycleTableSaveFileStream = new System.IO.StreamWriter(exportFilePath);
                        string rowValues = "";
                        // Get visible columns and add them ot the list
                        for (int columnIdx = 0; columnIdx < ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).Columns.Count; columnIdx++)
                        {
                            string columnName = ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).Columns[columnIdx].ColumnName;
                            // Visibility is read from the grid, so CId and the always-hidden
                            // columns are left out of the file.
                            if (mChargerCycleSummaryListDataGridView.Columns[columnName].Visible)
                            {
                                ColumnList.Add(columnName);
                                rowValues = rowValues + columnName + ",";
                            }
                        }

                        // Remove trailing comma and write the column headers to the the text file
                        rowValues = rowValues.Substring(0, rowValues.LastIndexOf(","));
                        cycleTableSaveFileStream.WriteLine(rowValues);

                        // Add the actual data to the table
                        DataTable dataTable = ((DataTable)mChargerCycleSummaryListDataGridView.DataSource).DefaultView.ToTable();
                        foreach (DataRow row in dataTable.Rows)
                        {
                            string dataToWrite = "";
                            foreach (string column_name in ColumnList)
                            {
                                // Values are written as their text, with no quoting; DBNull gives
                                // an empty field.
                                string cell = row[column_name].ToString();
                                dataToWrite += cell;
                                dataToWrite += ",";
                            }

                            // Drops the trailing comma after the last field.
                            dataToWrite = dataToWrite.Substring(0, dataToWrite.LastIndexOf(","));
                            cycleTableSaveFileStream.WriteLine(dataToWrite);
                        }

                        // Save data
                        cycleTableSaveFileStream.Close();


                    }
                    catch (Exception e)
                    {
                        // Any error while writing is shown in a message box and not passed on.
                        MessageBox.Show("Error: Could not write file from disk. Original error: " + e.Message);
                    }
                }

            }
        }

        /// <summary>
        /// Sorting reorders the bound rows, so the colours are applied again from each row's own
        /// cell values.
        /// </summary>
        private void mChargerCycleSummaryListDataGridView_Sorted(object sender, EventArgs e)
        {
            ChangeChargeCycleSummaryRowColor();
        }

        private void mChargerCycleSummaryListDataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            var hitTest = grid.HitTest(e.X, e.Y);
            // A click on empty grid space, outside any cell or header, clears the selection.
            if (hitTest.Type == DataGridViewHitTestType.None)
            {
                grid.ClearSelection();
            }
        } 

        /// <summary>
        /// Runs once the control loads; it hides the CId key and freezes CycleId again.
        /// </summary>
        private void ChargerCycleControl_Load(object sender, EventArgs e)
        {
            mChargerCycleSummaryListDataGridView.Columns["CId"].Visible =  false;
            mChargerCycleSummaryListDataGridView.Columns["CycleId"].Frozen = true;
        }

        /// <summary>
        /// Double-clicking a header fits that one column to its content.
        /// </summary>
        private void mChargerCycleSummaryListDataGridView_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            grid.AutoResizeColumn(e.ColumnIndex);
        }

        /// <summary>
        /// When the parent form is maximized, all non-frozen columns fill the width; otherwise they
        /// go back to fixed widths once, sized to their headers.
        /// </summary>
        private void mChargerCycleSummaryListDataGridView_SizeChanged(object sender, EventArgs e)
        {
            // See if we can enable column auto-grow at max size...
            if (ParentForm != null && ParentForm.WindowState == FormWindowState.Maximized)
            {
                foreach (DataGridViewColumn column in mChargerCycleSummaryListDataGridView.Columns)
                {
                    if (!column.Frozen)
                        column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }
            }
            else
            {
                // If columns are already in auto-size, then don't
                // keep doing autosize as it serves no purpose
                bool doReszie = true;
                foreach (DataGridViewColumn column in mChargerCycleSummaryListDataGridView.Columns)
                {
                    if (!column.Frozen)
                    {
                        // A column already at None means the switch back has happened, so the loop
                        // stops and no resize is done.
                        if (column.AutoSizeMode == DataGridViewAutoSizeColumnMode.None)
                        {
                            doReszie = false;
                            break;
                        }
                        // Columns before the first one found at None are switched to None here
                        // even when the loop stops early.
                        column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    }
                }

                // Do resize so we can label a bit bigger...
                if (doReszie)
                    mChargerCycleSummaryListDataGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
            }
        }


    }
}
