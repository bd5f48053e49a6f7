/*
 * Turns a charger's binary event log into one summary per charge cycle and writes those summaries
 * to the SQLite ChargeCycleSummary table. ParseBinBufferToCycleSummary cuts the buffer into chunks
 * and parses them in parallel with EventLoggerParser. It then flattens the parsed column graphs
 * into time-ordered records, groups them into cycles by ChargeCycleCount and reduces each new
 * cycle to a Hashtable of scalar fields, curves and timestamps. The summaries wait in
 * ChargeCycleCountTocycleSummary until InsertCycleSummaryIntoDB gives them CycleIds and writes
 * them with batched multi-row INSERTs, so callers parse first and insert afterwards. Every query
 * shares the one SQLiteConnection and the charger CId that the constructor looks up once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Runtime.InteropServices;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Linq;

namespace EventLoggingDBLib
{
    /// <summary>
    /// Keeps per-charger state from a parse until the following insert. Only the thread-pool parse
    /// workers run concurrently, and they touch neither the connection nor the summary dictionary;
    /// everything else runs on the caller's thread.
    /// </summary>
    public class EventLogDBInterface
    {
        private String chargerSerialNum;
        /// <summary>
        /// The Charger table's CId for the serial number. It becomes ChargerId in every query,
        /// delete, update and summary this class produces.
        /// </summary>
        private int chargerCId;
        /// <summary>
        /// Gives each parser its record layout, translates raw column values into text, and decides
        /// which RecordIDs count as charge-cycle records when records are split into cycles.
        /// </summary>
        DataRecordMetaData metaData;
        SQLiteConnection cnn;

        /// <summary>
        /// Maps a cycle count to its summary, sorted ascending. A group with no parseable count is
        /// keyed int.MaxValue, so it always sorts last. Entries persist across parse calls on one
        /// instance, and a key already present is never rebuilt.
        /// </summary>
        SortedDictionary<int, Hashtable> ChargeCycleCountTocycleSummary;
        [DllImport("EventLoggingLib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ParseSMPBinIntoCSV(string inputFileStr, string outputFileStr);

        /// <summary>
        /// Requires an existing Charger row for the serial, because the lookup below reads the
        /// first row without checking that one was found. A null serial is looked up as the empty
        /// string.
        /// </summary>
        public EventLogDBInterface(String serialNum, DataRecordMetaData metaData, SQLiteConnection cnn)
        {
            chargerSerialNum = serialNum;
            this.metaData = metaData;
            this.cnn = cnn;
            ChargeCycleCountTocycleSummary = new SortedDictionary<int, Hashtable>();
            String queryStatement = "SELECT CId FROM Charger WHERE SerialNum=@SerialNum";
            SQLiteCommand sqliteCommand = new SQLiteCommand(cnn);
            sqliteCommand.CommandText = queryStatement;
            sqliteCommand.Parameters.Add("@SerialNum", System.Data.DbType.String).Value = serialNum ?? "";
            SQLiteDataReader sqliteReader = sqliteCommand.ExecuteReader();
            // The Read result is not checked, so GetInt32 assumes at least one matching row. If
            // several rows match, the first one the reader returns is used.
            sqliteReader.Read();
            chargerCId = sqliteReader.GetInt32(0);
            sqliteReader.Close();
        }

        /// <summary>
        /// Summary: break up a binary buffer and call EventLoggerParser to parse each chunk of binary buffer
        /// </summary>
        public String ParseBinBufferToCycleSummary(Byte[] fileBuffer)
        {
            // Gathers error text from every chunk, one piece per failing chunk, and is the
            // method's return value. It stays empty when all chunks parse cleanly or the buffer is
            // empty.
            string exceptionStr = "";
            // One event per chunk, in chunk order. The wait loop below blocks on each in turn, so
            // the method returns only after every worker has signalled.
            List<ManualResetEvent> tpRecords = new List<ManualResetEvent>();
            List<EventLoggerParser> eventParsers = new List<EventLoggerParser>();
            List<Dictionary<String, TimeValueGraph>> mTimeValueGraphVectorList = new List<Dictionary<String, TimeValueGraph>>();

            // The index advances inside the body by each chunk's size, so the chunks tile the
            // buffer with no gaps or overlaps. An empty buffer queues no work and converts an
            // empty list.
            for (int i = 0; i < fileBuffer.Length; )
            {
                // Chunks are at least 51200 bytes unless the remaining tail is shorter. A longer
                // chunk is extended byte by byte until the byte just past it is zero, so each
                // chunk after the first starts on a zero byte.
                int subBufferSize = 1024 * 50;
                if (i + subBufferSize > fileBuffer.Length)
                {
                    // The tail is shorter than the minimum, so it becomes the last chunk whole.
                    // For example, at i = 102400 in a 120000-byte buffer the chunk is 17600 bytes.
                    subBufferSize = fileBuffer.Length - i;
                }
                else
                {
                    // Example: if the bytes at offsets 51200 to 51202 are nonzero and the byte at
                    // 51203 is zero, the chunk is 51203 bytes and the next chunk begins at 51203.
                    // If no zero byte follows, the chunk runs to the end of the buffer.
                    while (i + subBufferSize < fileBuffer.Length &&
                        fileBuffer[i + subBufferSize] != 0)
                    {
                        subBufferSize++;
                    }
                }
                // Declared inside the loop, so each queued lambda captures its own array and not a
                // variable that later iterations overwrite.
                Byte[] subBuffer = new byte[subBufferSize];
                Array.Copy(fileBuffer, i, subBuffer, 0, subBufferSize);
                i += subBufferSize;

                // Each chunk gets its own parser, so concurrent workers share no parser state. The
                // parsers list also serves as the lock object for the shared error string.
                EventLoggerParser eventParser = new EventLoggerParser(metaData);
                eventParsers.Add(eventParser);

                tpRecords.Add(new ManualResetEvent(false));

                // The worker turns any exception into an error line instead of letting it escape.
                // A bad chunk therefore still sets its event, so the wait loop cannot hang, and
                // the other chunks' results are kept.
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    object[] data = obj as object[];
                    string parseErrors;
                    try
                    {
                        // The second argument, false, is passed through unchanged. Results go into
                        // the parser's own mTimeValueGraphVector, which the main thread reads only
                        // after the wait loop.
                        parseErrors = (data[0] as EventLoggerParser).ConvertSMPBinaryToTimeValueGraphVector(subBuffer, false);
                    }
                    catch (Exception e)
                    {
                        parseErrors = e.Message + Environment.NewLine;
                    }
                    // Workers append one at a time.
                    lock (eventParsers)
                    {
                        // A string += is a read-modify-write. Without the lock, two workers
                        // finishing together could lose one chunk's messages. Append order follows
                        // completion order, not chunk order.
                        exceptionStr += parseErrors;
                    }
                    (data[1] as ManualResetEvent).Set();
                },
                new object[] { eventParser, tpRecords.Last() });
                // The list holds each parser's graph dictionary in chunk order. Flattening relies
                // on this order, because record times and counter-overflow correction assume
                // chunks follow each other in time. The dictionaries are read only after every
                // worker has signalled.
                mTimeValueGraphVectorList.Add(eventParser.mTimeValueGraphVector);
            }

            // Waiting on the events one after another is enough, because each event is set exactly
            // once. Close releases each event's OS handle once it is no longer needed.
            foreach (var record in tpRecords)
            {
                record.WaitOne();
                record.Close();
            }

            // Runs on the calling thread after all parsing is finished. It fills
            // ChargeCycleCountTocycleSummary and also updates or deletes rows in the database.
            ConvertSMPParsedTimeValueGraphVectorListToCycleSummaryList(mTimeValueGraphVectorList);
            return exceptionStr;
        }

        /// <summary>
        /// Scans backwards and returns the last ChargeCycleCount in the group that parses as an
        /// int, or int.MaxValue when none does. Example: counts "", "41", "42", "" give 42. Later
        /// code treats int.MaxValue as the cycle without a count: it stores an empty
        /// ChargeCycleCount and marks that cycle's termination "In Progress".
        /// </summary>
        private static int getChargeCycleCount(List<Hashtable> records)
        {
            int ret = int.MaxValue;
            for (int i = records.Count - 1; i >= 0; i--)
            {
                Hashtable record = records[i];
                int temp;
                if (record["ChargeCycleCount"] != null
                    && (string)record["ChargeCycleCount"] != ""
                    && int.TryParse((string)record["ChargeCycleCount"], out temp))
                {
                    return temp;
                }
            }
            return ret;
        }

        /// <summary>
        /// Works in phases. It flattens the graphs into records, corrects time for counter wrap,
        /// splits records into cycles, reconciles those cycles with what the database already holds
        /// for this charger, and then builds a summary Hashtable for each new cycle.
        /// </summary>
        private void ConvertSMPParsedTimeValueGraphVectorListToCycleSummaryList(
            List<Dictionary<String, TimeValueGraph>> mTimeValueGraphVectorList)
        {
            // records and timeStamps are parallel lists, and index n of one always belongs to
            // index n of the other. The overflow pass depends on this.
            List<Hashtable> records = new List<Hashtable>();
            List<double> timeStamps = new List<double>();

            for (int ecuRecordIdx = 0; ecuRecordIdx < mTimeValueGraphVectorList.Count; ecuRecordIdx++)
            {
                Dictionary<String, TimeValueGraph> mECUTimeValueGraphVector = mTimeValueGraphVectorList[ecuRecordIdx];
                // The RecordID graph sets both the record count and each record's time. Other
                // columns add a key only where they have a value at the same index, so a record's
                // Hashtable may lack keys and lookups then return null.
                int recordSize = mECUTimeValueGraphVector["RecordID"].GetNumTimeValue();
                for (int recordIdx = 0; recordIdx < recordSize; recordIdx++)
                {
                    Hashtable record = new Hashtable();
                    // Time and ActualTime start with the same raw counter value. Only Time is
                    // rewritten later for overflow, so ActualTime always keeps what the device
                    // logged.
                    String time = mECUTimeValueGraphVector["RecordID"].GetTimeAtIdx(recordIdx).ToString();
                    record.Add("Time", time);
                    record.Add("ActualTime", time);

                    foreach (String columnKey in mECUTimeValueGraphVector.Keys)
                    {
                        if (mECUTimeValueGraphVector[columnKey].HasTimeValueAtIdx(recordIdx))
                        {
                            if (mECUTimeValueGraphVector[columnKey].IsInvalidValueAtIdx(recordIdx))
                            {
                                // An invalid sample is stored as the text "NaN" instead of being
                                // left out, so the key is present in the record.
                                record.Add(columnKey, "NaN");
                            }
                            else
                            {
                                String orgValue = mECUTimeValueGraphVector[columnKey].GetValueAtIdx(recordIdx);
                                String translateValue = "";
                                // When metaData knows a text for the raw value, the stored value
                                // is that text followed by the raw value in parentheses, for
                                // example a raw "3" with text "Idle" becomes "Idle(3)". Otherwise
                                // the raw value is stored alone.
                                if (metaData.GetTranslateValue(columnKey, orgValue, ref translateValue))
                                {
                                    record.Add(columnKey, translateValue + '(' + orgValue + ')');
                                }
                                else
                                {
                                    record.Add(columnKey, orgValue);
                                }
                            }
                        }
                    }
                    // The raw time must parse as a double. A non-numeric time stops the whole
                    // conversion with an exception here.
                    timeStamps.Add(Convert.ToDouble(time));
                    records.Add(record);
                }
            }
            //// change time values in records to compensate for time counter overflow
            double overflow = 0;
            // Starts at 1, so the first record keeps its raw time in Time.
            for (int i = 1; i < records.Count; i++)
            {
                double prevTimeDouble = timeStamps[i-1];
                double curTimeDouble = timeStamps[i];
                if (prevTimeDouble > curTimeDouble)
                {
                    // Adds the size of the drop plus one, so the wrapped record lands one unit
                    // after its predecessor. For example, with prev 200 and cur 5 the offset grows
                    // by 196, giving 201.
                    overflow += (prevTimeDouble - curTimeDouble + 1);
                }
                records[i]["Time"] = Convert.ToString(curTimeDouble + overflow);
            }

            // Groups the time-ordered records into cycles keyed by charge cycle count. A later
            // group with the same key replaces an earlier one, because the key is assigned, not
            // added.
            SortedDictionary<int, List<Hashtable>> chargeCycleCountToRecords = new SortedDictionary<int, List<Hashtable>>();
            List<Hashtable> recordsInCycle = new List<Hashtable>();
            for (int i = 0; i < records.Count; i++)
            {
                recordsInCycle.Add(records[i]);
                int curRecordId;
                int nextRecordId;
                // A cycle can end only after a record whose RecordID parses and that metaData
                // marks as a charge-cycle record. If either RecordID fails to parse, or this is
                // the last record, no split happens here.
                if (i + 1 < records.Count
                    && int.TryParse((string)records[i]["RecordID"], out curRecordId)
                    && int.TryParse((string)records[i + 1]["RecordID"], out nextRecordId)
                    && metaData.GetDataRecordDef(curRecordId).isChargeCycleRecord)
                {
                    // The cycle closes when the next record is not a charge-cycle record, or when
                    // both records carry a ChargeCycleCount and the two texts differ. Example:
                    // counts "7" then "8" close cycle 7; "7" then a missing count does not.
                    if (!metaData.GetDataRecordDef(nextRecordId).isChargeCycleRecord ||
                        records[i]["ChargeCycleCount"] != null && records[i + 1]["ChargeCycleCount"] != null &&
                        records[i]["ChargeCycleCount"].ToString() != records[i + 1]["ChargeCycleCount"].ToString())
                    {
                        // The group is keyed by its last parseable count, and a new list starts,
                        // so the next record begins the next cycle.
                        chargeCycleCountToRecords[getChargeCycleCount(recordsInCycle)] = recordsInCycle;
                        recordsInCycle = new List<Hashtable>();
                    }
                }
            }

            // Records after the last split form the final group. When no count parses in it, it is
            // keyed int.MaxValue.
            if (recordsInCycle.Count > 0)
            {
                chargeCycleCountToRecords[getChargeCycleCount(recordsInCycle)] = recordsInCycle;
            }
            // curRecordIds will hold this charger's ChargeCycleCount values already in the table,
            // in ascending order, so Last() is the largest stored count.
            List<int> curRecordIds = new List<int>();
            //// determine whether the same cycle are different and whether we need to delete old cycle records
            SQLiteCommand sqliteCommand = new SQLiteCommand(cnn);
            sqliteCommand.CommandText = " SELECT ChargeCycleCount " +
                                        " FROM ChargeCycleSummary " +
                                        " WHERE ChargerId = " + chargerCId +
                                        " Order by ChargeCycleCount ASC";
            SQLiteDataReader sqlReader = sqliteCommand.ExecuteReader();
            while (sqlReader.Read() && sqlReader.HasRows)
            {
                // Rows stored with a NULL ChargeCycleCount, which is how uncounted cycles end up
                // in the table, are left out of the list.
                if (!sqlReader.IsDBNull(0))
                {
                    curRecordIds.Add(sqlReader.GetInt32(0));
                }
            }
            sqlReader.Close();
            // Keys come from a SortedDictionary, so the list is ascending and any int.MaxValue key
            // is last.
            List<int> newRecordIds = chargeCycleCountToRecords.Keys.ToList();
            // Example: stored counts 5, 6, 7 and new keys 6, 7, 8, MaxValue. The smallest new key
            // 6 is at most 7, and the second-largest new key 8 is at least 7, so the new data
            // reaches past everything stored. This case needs at least one stored count and at
            // least two new groups.
            if (curRecordIds.Count > 0 && chargeCycleCountToRecords.Count > 1
                && chargeCycleCountToRecords.Keys.First() <= curRecordIds.Last()
                && chargeCycleCountToRecords.Keys.ElementAt(newRecordIds.Count - 2) >= curRecordIds.Last())
            {
                // Deletes this charger's rows that have a NULL ChargeCycleCount. Those are cycles
                // stored without a count, since an empty count becomes NULL when parameters are
                // bound.
                new SQLiteCommand(cnn) { CommandText = "DELETE FROM ChargeCycleSummary WHERE ChargeCycleCount is NULL AND  ChargerId = " + chargerCId }.ExecuteNonQuery();
            }
            // Any new group whose count is already stored is dropped from the insert set.
            // ccCountStr collects those counts as a comma-separated list with a trailing comma,
            // for example "6,7,".
            string ccCountStr = "";
            foreach (int recordId in curRecordIds)
            {
                if (chargeCycleCountToRecords.ContainsKey(recordId))
                {
                    chargeCycleCountToRecords.Remove(recordId);
                    ccCountStr += recordId + ",";
                }
            }
            // Recomputed after the removals, so the positions used below to find each cycle's
            // predecessor refer only to cycles that will be summarized.
            newRecordIds = chargeCycleCountToRecords.Keys.ToList();
            if (ccCountStr.Length > 0)
            {
                // Flags the rows for counts present in both this log and the table. The final
                // character is cut so the IN list has no trailing comma. It reuses the SELECT
                // command, whose reader was closed above.
                sqliteCommand.CommandText = " UPDATE ChargeCycleSummary " +
                    " SET LastAdded = 'True' " +
                    " WHERE ChargerId = " + chargerCId +
                    " AND ChargeCycleCount IN (" + ccCountStr.Substring(0, ccCountStr.Length - 1) + ")";
                sqliteCommand.ExecuteNonQuery();
            }

            // Builds summaries in ascending count order. Only groups that were not already stored
            // and not already summarized by this instance get a summary.
            foreach (int cycleCount in chargeCycleCountToRecords.Keys)
            {
                if (!this.ChargeCycleCountTocycleSummary.ContainsKey(cycleCount))
                {

                    // The cycle's position among the remaining groups. The previous group at
                    // position i - 1 supplies the indication state that GetBeginChargeTime starts
                    // from.
                    int i = newRecordIds.IndexOf(cycleCount);
                    Hashtable cycleSummary = new Hashtable();
                    List<Hashtable> cycleRecords = chargeCycleCountToRecords[cycleCount];
                    cycleSummary.Add("ChargerId", chargerCId);
                    // The uncounted cycle gets an empty count, which getUInt16 later turns into
                    // NULL in the table.
                    cycleSummary.Add("ChargeCycleCount", cycleCount == int.MaxValue ? "" : cycleCount + "");
                    // Each scalar field takes the last non-empty value for that column within the
                    // cycle, trimmed, or "" when no record has one.
                    cycleSummary.Add("SftMajor", GetFieldValueFromRecords(cycleRecords, "SftMajor"));
                    cycleSummary.Add("SftMinor", GetFieldValueFromRecords(cycleRecords, "SftMinor"));
                    cycleSummary.Add("SftBuild", GetFieldValueFromRecords(cycleRecords, "SftBuild"));
                    cycleSummary.Add("SftVariant", GetFieldValueFromRecords(cycleRecords, "SftVariant"));
                    cycleSummary.Add("AlgId", GetFieldValueFromRecords(cycleRecords, "AlgId"));
                    cycleSummary.Add("AlgVerMaj", GetFieldValueFromRecords(cycleRecords, "AlgVerMaj"));
                    cycleSummary.Add("AlgVerMin", GetFieldValueFromRecords(cycleRecords, "AlgVerMin"));
                    cycleSummary.Add("StatusCumulative", GetFieldValueFromRecords(cycleRecords, "StatusCumulative"));
                    cycleSummary.Add("FaultsCumulative", GetFieldValueFromRecords(cycleRecords, "FaultsCumulative"));
                    cycleSummary.Add("BattVoStart", GetFieldValueFromRecords(cycleRecords, "BattVoStart"));
                    cycleSummary.Add("BattVoMax", GetFieldValueFromRecords(cycleRecords, "BattVoMax"));
                    cycleSummary.Add("ChDur", GetFieldValueFromRecords(cycleRecords, "ChDur"));
                    cycleSummary.Add("AmpHrs", GetFieldValueFromRecords(cycleRecords, "AmpHrs"));
                    cycleSummary.Add("McuTmpMin", GetFieldValueFromRecords(cycleRecords, "McuTmpMin"));
                    cycleSummary.Add("McuTmpMax", GetFieldValueFromRecords(cycleRecords, "McuTmpMax"));
                    cycleSummary.Add("IntTmp1Min", GetFieldValueFromRecords(cycleRecords, "IntTmp1Min"));
                    cycleSummary.Add("IntTmp1Max", GetFieldValueFromRecords(cycleRecords, "IntTmp1Max"));
                    cycleSummary.Add("IntTmp2Min", GetFieldValueFromRecords(cycleRecords, "IntTmp2Min"));
                    cycleSummary.Add("IntTmp2Max", GetFieldValueFromRecords(cycleRecords, "IntTmp2Max"));
                    cycleSummary.Add("BattTmpMin", GetFieldValueFromRecords(cycleRecords, "BattTmpMin"));
                    cycleSummary.Add("BattTmpMax", GetFieldValueFromRecords(cycleRecords, "BattTmpMax"));
                    cycleSummary.Add("MinAcVolt", GetFieldValueFromRecords(cycleRecords, "MinAcVolt"));
                    cycleSummary.Add("MaxAcVolt", GetFieldValueFromRecords(cycleRecords, "MaxAcVolt"));
                    cycleSummary.Add("ChargeCycleType", GetFieldValueFromRecords(cycleRecords, "ChargeCycleType"));
                    cycleSummary.Add("IndicatingGreater80PctEndBattCurrent", GetFieldValueFromRecords(cycleRecords, "IndicatingGreater80PctEndBattCurrent"));
                    cycleSummary.Add("IndicatingGreater80PctEndBattTemp", GetFieldValueFromRecords(cycleRecords, "IndicatingGreater80PctEndBattTemp"));
                    cycleSummary.Add("IndicatingGreater80PctElapsedTime", GetFieldValueFromRecords(cycleRecords, "IndicatingGreater80PctElapsedTime"));
                    cycleSummary.Add("EnergyReturnedWhenIndicatingGreater80Pct", GetFieldValueFromRecords(cycleRecords, "EnergyReturnedWhenIndicatingGreater80Pct"));
                    cycleSummary.Add("IndicatingFinishElapsedTime", GetFieldValueFromRecords(cycleRecords, "IndicatingFinishElapsedTime"));
                    cycleSummary.Add("EnergyReturnedInIndicatedFinish", GetFieldValueFromRecords(cycleRecords, "EnergyReturnedInIndicatedFinish"));
                    cycleSummary.Add("EndOfChargeACVoltage", GetFieldValueFromRecords(cycleRecords, "EndOfChargeACVoltage"));
                    cycleSummary.Add("EndOfChargeBattVoltage", GetFieldValueFromRecords(cycleRecords, "EndOfChargeBattVoltage"));
                    cycleSummary.Add("EndOfChargeBattCurrent", GetFieldValueFromRecords(cycleRecords, "EndOfChargeBattCurrent"));
                    cycleSummary.Add("EndOfChargeBatteryTemp", GetFieldValueFromRecords(cycleRecords, "EndOfChargeBatteryTemp"));
                    cycleSummary.Add("EnergyReturned", GetFieldValueFromRecords(cycleRecords, "EnergyReturned"));
                    cycleSummary.Add("ExternalAHReturnTarget", GetFieldValueFromRecords(cycleRecords, "ExternalAHReturnTarget"));
                    cycleSummary.Add("NumMaintenanceChargesInStorage", GetFieldValueFromRecords(cycleRecords, "NumMaintenanceChargesInStorage"));
                    cycleSummary.Add("AveEnergyReturned", GetFieldValueFromRecords(cycleRecords, "AveEnergyReturned"));

                    // Returns four strings: corrected start, corrected end, raw start and raw end,
                    // in that order.
                    string[] startEndTimeStamp = GetStartEndTimeStamp(cycleRecords);
                    String startTimeStamp = startEndTimeStamp[0];
                    String endTimeStamp = startEndTimeStamp[1];
                    String actualStartTimeStamp = startEndTimeStamp[2];
                    String actualEndTimeStamp = startEndTimeStamp[3];
                    cycleSummary.Add("StartTimeStamp", startTimeStamp);
                    cycleSummary.Add("EndTimeStamp", endTimeStamp);
                    cycleSummary.Add("ActualStartTimeStamp", actualStartTimeStamp);
                    cycleSummary.Add("ActualEndTimeStamp", actualEndTimeStamp);
                    // Placeholder, overwritten further down once ChargeBeginTime is known and lies
                    // at or after the start time.
                    cycleSummary.Add("TimeBetweenCharges", "");

                    // True only for the group keyed int.MaxValue, which lets its termination be
                    // reported as "In Progress" instead of "Interrupted".
                    string[] terminations = GetTermination(cycleRecords, cycleCount == int.MaxValue);
                    cycleSummary.Add("TermStatus", terminations[0]);
                    cycleSummary.Add("TermReason", terminations[1]);

                    // State-like columns become "[time,value]" change-point strings. Numeric
                    // columns become flat time/value double arrays that are later stored as blobs.
                    cycleSummary.Add("AlgStateCurve", GetNonNumericalCurve(cycleRecords, "ChgAlgState"));
                    // Alarm and fault curves group Start/Stop events by their id, from the
                    // StartStop column paired with AlarmId or FaultId.
                    cycleSummary.Add("AlarmIdCurve", GetAlmFltCurve(cycleRecords, "StartStop", "AlarmId"));
                    cycleSummary.Add("FaultIdCurve", GetAlmFltCurve(cycleRecords, "StartStop", "FaultId"));
                    double[] currentCurve = GetNumericalCurve(cycleRecords, "Current");
                    cycleSummary.Add("CurrentCurve", currentCurve);
                    double[] vcorrCurve = GetNumericalCurve(cycleRecords, "Vcorr");
                    cycleSummary.Add("VcorrCurve", vcorrCurve);
                    double[] vfiltCurve = GetNumericalCurve(cycleRecords, "Vfilt");
                    cycleSummary.Add("VfiltCurve", vfiltCurve);
                    cycleSummary.Add("BatTempCurve", GetNumericalCurve(cycleRecords, "BatTemp"));
                    cycleSummary.Add("dVdtCurve", GetNumericalCurve(cycleRecords, "dV/dt"));
                    cycleSummary.Add("dIdtCurve", GetNumericalCurve(cycleRecords, "dI/dt"));

                    cycleSummary.Add("AhCumulCurve", GetNumericalCurve(cycleRecords, "AhCumul"));
                    cycleSummary.Add("CHGKWhCumulCurve", GetNumericalCurve(cycleRecords, "CHGKWhCumul"));

                    cycleSummary.Add("SystemStateCurve", GetNonNumericalCurve(cycleRecords, "SystemState"));
                    cycleSummary.Add("PowerElectronicsStateCurve", GetNonNumericalCurve(cycleRecords, "PowerElectronicsState"));
                    cycleSummary.Add("PowerDerateStatusCurve", GetNonNumericalCurve(cycleRecords, "PowerDerateStatus"));
                    cycleSummary.Add("DerateCurrentCurve", GetNumericalCurve(cycleRecords, "DeratingCurrent"));
                    cycleSummary.Add("InternalTemperatureForDerateCurve", GetNumericalCurve(cycleRecords, "InternalTemperatureForDerate"));
                    cycleSummary.Add("InternalTemperatureSourceCurve", GetNonNumericalCurve(cycleRecords, "InternalTemperatureSource"));

                    cycleSummary.Add("ACVCurve", GetNumericalCurve(cycleRecords, "AcVolt"));
                    cycleSummary.Add("MaintenanceTimeToRechargeCurve", GetNumericalCurve(cycleRecords, "MaintenanceTimeToRecharge"));
                    cycleSummary.Add("IndicationStateCurve", GetNonNumericalCurve(cycleRecords, "IndicationState"));

                    // Local time of the summary build, not of the logged data.
                    cycleSummary.Add("ImportDate", DateTime.Now);

                    // The first remaining cycle has no predecessor, so it starts from "". A
                    // predecessor whose last record lacks IndicationState gives null.
                    String prevCycleIndication = "";
                    if (i > 0)
                    {
                        int prevCycleCount = newRecordIds[i - 1];
                        List<Hashtable> prevCycleRecords = chargeCycleCountToRecords[prevCycleCount];
                        prevCycleIndication = (string)prevCycleRecords[prevCycleRecords.Count - 1]["IndicationState"];
                    }

                    // Returns the corrected and raw time of the first change into an indication
                    // state, or the times of the last record when no such change occurs.
                    string[] beginChargeTimes = GetBeginChargeTime(cycleRecords, prevCycleIndication);
                    string chargeBeginTime = beginChargeTimes[0];
                    string actualChargeBeginTime = beginChargeTimes[1];
                    // The empty fallback happens only for a one-record cycle. The begin time is
                    // then one unit after the start, for example start "500" gives "501". The
                    // start must parse as an unsigned int here.
                    cycleSummary.Add("ChargeBeginTime", chargeBeginTime == "" ? (Convert.ToUInt32(startTimeStamp) + 1).ToString() : chargeBeginTime);
                    cycleSummary.Add("ActualChargeBeginTime", actualChargeBeginTime == "" ? (Convert.ToInt32(actualStartTimeStamp) + 1).ToString() : actualChargeBeginTime);
                    // Time-weighted mean of the derate temperature curve from ChargeBeginTime
                    // onward. It is 0 when no interval of the curve starts at or after that time.
                    cycleSummary.Add("AveChargeTemperature", GetAverageValue(cycleSummary, "InternalTemperatureForDerateCurve", Convert.ToDouble(cycleSummary["ChargeBeginTime"])));
                    // TimeBetweenCharges is ChargeBeginTime minus StartTimeStamp, for example 501
                    // - 500 = 1. It stays "" when either value is empty or the difference would be
                    // negative.
                    String timeBetweenCharges = (string)cycleSummary["ChargeBeginTime"];
                    if (timeBetweenCharges != "" && startTimeStamp != ""
                        && Convert.ToDouble(timeBetweenCharges) >= Convert.ToDouble(startTimeStamp))
                    {
                        double timediff = Convert.ToDouble(timeBetweenCharges) - Convert.ToDouble(startTimeStamp);
                        cycleSummary["TimeBetweenCharges"] = timediff.ToString();
                    }
                    // Total corrected time during which PowerDerateStatus contains "AcActive",
                    // measured from the change-point string built above.
                    cycleSummary.Add("ACDerateElapsedTime", GetElaspedTimeFromNonNumericalCurve(cycleSummary, "PowerDerateStatusCurve", "AcActive"));
                    // Sums five separate totals. A period when two of these statuses are active
                    // together is counted once for each status.
                    cycleSummary.Add("TempDerateElapsedTime",
                        GetElaspedTimeFromNonNumericalCurve(cycleSummary, "PowerDerateStatusCurve", "T1HighActive")
                        + GetElaspedTimeFromNonNumericalCurve(cycleSummary, "PowerDerateStatusCurve", "T2HighActive")
                        + GetElaspedTimeFromNonNumericalCurve(cycleSummary, "PowerDerateStatusCurve", "T3HighActive")
                        + GetElaspedTimeFromNonNumericalCurve(cycleSummary, "PowerDerateStatusCurve", "T4HighActive")
                        + GetElaspedTimeFromNonNumericalCurve(cycleSummary, "PowerDerateStatusCurve", "McuHighActive"));

                    // Turns '|'-separated output names into per-output Start/Stop change points,
                    // closed at the cycle's latest time.
                    cycleSummary.Add("DioControlMaskCurve", GetDioCtrlMaskCurve(cycleRecords, "DioControlMask"));
                    cycleSummary.Add("HVccCurve", GetNumericalCurve(cycleRecords, "HVcc"));
                    cycleSummary.Add("PfcVoltCurve", GetNumericalCurve(cycleRecords, "PfcVolt"));
                    cycleSummary.Add("InStageTempSensor1Curve", GetNumericalCurve(cycleRecords, "InStageTempSensor1"));
                    cycleSummary.Add("OutStageTempSensor2Curve", GetNumericalCurve(cycleRecords, "OutStageTempSensor2"));
                    cycleSummary.Add("OutStageTempSensor3Curve", GetNumericalCurve(cycleRecords, "OutStageTempSensor3"));
                    cycleSummary.Add("OutStageTempSensor4Curve", GetNumericalCurve(cycleRecords, "OutStageTempSensor4"));
                    cycleSummary.Add("fanHours", GetFieldValueFromRecords(cycleRecords, "fanHours"));
                    cycleSummary.Add("FanEqFullVoltHrs", GetFieldValueFromRecords(cycleRecords, "FanEqFullVoltHrs"));
                    cycleSummary.Add("IntTmp3Min", GetFieldValueFromRecords(cycleRecords, "IntTmp3Min"));
                    cycleSummary.Add("IntTmp3Max", GetFieldValueFromRecords(cycleRecords, "IntTmp3Max"));
                    cycleSummary.Add("IntTmp4Min", GetFieldValueFromRecords(cycleRecords, "IntTmp4Min"));
                    cycleSummary.Add("IntTmp4Max", GetFieldValueFromRecords(cycleRecords, "IntTmp4Max"));
                    cycleSummary.Add("FanCurrCurve", GetNumericalCurve(cycleRecords, "FanCurr"));
                    cycleSummary.Add("FanTachCurve", GetNumericalCurve(cycleRecords, "FanTach"));
                    cycleSummary.Add("FanOutVCurve", GetNumericalCurve(cycleRecords, "FanOutV"));
                    cycleSummary.Add("PwrCmdCurve", GetNumericalCurve(cycleRecords, "PwrCmd"));
                    cycleSummary.Add("DCDCCCModeCurve", GetNumericalCurve(cycleRecords, "DCDCCCMode"));
                    cycleSummary.Add("IntCurrCurve", GetNumericalCurve(cycleRecords, "IntCurr"));
                    cycleSummary.Add("IntVoltCurve", GetNumericalCurve(cycleRecords, "IntVolt"));

                    // CAN error counters are taken like the other scalars, as the last non-empty
                    // value in the cycle.
                    cycleSummary.Add("CANErrActCnt", GetFieldValueFromRecords(cycleRecords, "CANErrActCnt"));
                    cycleSummary.Add("CANErrPsvCnt", GetFieldValueFromRecords(cycleRecords, "CANErrPsvCnt"));
                    cycleSummary.Add("CANErrBusOffCnt", GetFieldValueFromRecords(cycleRecords, "CANErrBusOffCnt"));
                    cycleSummary.Add("CANErrOvrFlwCnt", GetFieldValueFromRecords(cycleRecords, "CANErrOvrFlwCnt"));
                    cycleSummary.Add("CANErrRxOvrFlwCnt", GetFieldValueFromRecords(cycleRecords, "CANErrRxOvrFlwCnt"));
                    cycleSummary.Add("CANErrTxOvrFlwCnt", GetFieldValueFromRecords(cycleRecords, "CANErrTxOvrFlwCnt"));

                    // Stored under the cycle count. InsertCycleSummaryIntoDB later writes all
                    // entries in key order.
                    this.ChargeCycleCountTocycleSummary[cycleCount] = cycleSummary;
                }
            }
        }
        /// <summary>
        /// Convert a double array a byte array
        /// </summary>
        private static byte[] ToByteArray(double[] inputArray)
        {
            // Packs each double as the 8 bytes BitConverter.GetBytes gives, in the platform's byte
            // order, one after another. An array of n values yields 8n bytes and an empty array
            // yields zero bytes.
            int size = inputArray.Length * 8;
            byte[] convertedBytes = new byte[size];
            int index = 0;
            foreach (double val in inputArray)
            {
                byte[] bytes = BitConverter.GetBytes(val);
                Array.Copy(bytes, 0, convertedBytes, index, 8);
                index += 8;
            }
            return convertedBytes;
        }
        /// <summary>
        /// Finds when the charge moves into one of the states "LessThan80", "GreaterThan80" or
        /// "Finishing". The tracked state starts from the previous cycle's last indication, so a
        /// cycle that carries on the same state does not count as a change at its first records.
        /// </summary>
        private static string[] GetBeginChargeTime(List<Hashtable> cycleRecords, string prevCycleIndication)
        {
            string startTime = "";
            string actualTimeStamp = "";
            string curIndication = prevCycleIndication;
            // Starts at the second record, so the first record's time is never chosen. With fewer
            // than two records both results stay "".
            for (int recordIdx = 1; recordIdx < cycleRecords.Count; recordIdx++)
            {
                Hashtable record = cycleRecords[recordIdx];
                startTime = (string)record["Time"];
                actualTimeStamp = (string)record["ActualTime"];
                // Example: the previous cycle ended in "Finishing"; here record 1 is "Finishing"
                // and record 2 is "LessThan80". Record 1 matches the tracked state, so the search
                // goes on, and record 2 is returned.
                if ((string)record["IndicationState"] == "LessThan80"
                    || (string)record["IndicationState"] == "GreaterThan80"
                    || (string)record["IndicationState"] == "Finishing")
                {
                    if (curIndication != (string)record["IndicationState"])
                    {
                        return new string[] { startTime, actualTimeStamp };
                    }
                }
                // An empty state does not reset tracking. A missing key returns null, which is not
                // "", so the tracked state becomes null and the next listed state counts as a
                // change.
                if ((string)record["IndicationState"] != "")
                {
                    curIndication = (string)record["IndicationState"];
                }
            }
            // Without a qualifying change, the times of the last record are returned instead of
            // empty strings.
            return new string[] { startTime, actualTimeStamp };
        }
        /// <summary>
        /// Returns the last non-empty value of the column across the records, trimmed. Example: "",
        /// " 3", "4 " gives "4". Missing keys and empty values are skipped, and the result is ""
        /// when none qualify.
        /// </summary>
        private static string GetFieldValueFromRecords(List<Hashtable> cycleRecords, string colName)
        {
            string value = "";
            foreach (Hashtable record in cycleRecords)
            {
                string curValue = (string)record[colName];
                if (curValue != null && curValue != "")
                {
                    value = curValue.Trim();
                }
            }
            return value;
        }
        /// <summary>
        /// Start times come from the first record, so the list must not be empty. End times come
        /// from the last record whose RecordID is "6" or "11", or that metaData marks as a
        /// charge-cycle record; they stay "" when no record matches.
        /// </summary>
        private string[] GetStartEndTimeStamp(List<Hashtable> cycleRecords)
        {
            string startTime = (string)cycleRecords[0]["Time"];
            string endTime = "";
            string actualStartTimeStamp = (string)cycleRecords[0]["ActualTime"];
            string actualEndTimeStamp = "";
            foreach (Hashtable record in cycleRecords)
            {
                string recordID = (string)record["RecordID"];
                if (recordID == "6" ||
                    recordID == "11" ||
                    metaData.GetDataRecordDef(Convert.ToInt32(recordID)).isChargeCycleRecord)
                {
                    string actualEndTime = (string)record["ActualTime"];
                    // The end values go through double and back to text, so " 120 " becomes "120".
                    // A non-numeric time stops the build with an exception.
                    actualEndTimeStamp = (Convert.ToDouble(actualEndTime.Trim())).ToString();
                    string endTimeStr = (string)record["Time"];
                    endTime = (Convert.ToDouble(endTimeStr.Trim())).ToString();
                }
            }
            return new string[] { startTime, endTime, actualStartTimeStamp, actualEndTimeStamp };
        }
        /// <summary>
        /// Uses the cycle's last TermReason. "AlgDisable" without cumulative faults is a normal
        /// algorithm finish, and with faults it is an interruption whose reason is the fault text.
        /// Any other reason is "Interrupted", or "In Progress" for the uncounted cycle, and keeps
        /// the raw reason.
        /// </summary>
        private static string[] GetTermination(List<Hashtable> cycleRecords, bool latestCycle)
        {
            string[] termination = new string[2];
            termination[0] = "";
            termination[1] = "";
            string rawTerminationReason = GetFieldValueFromRecords(cycleRecords, "TermReason");
            if (rawTerminationReason == "AlgDisable")
            {
                string faults = GetFieldValueFromRecords(cycleRecords, "FaultsCumulative");
                if (faults == "")
                {
                    termination[0] = "Normal Finish";
                    termination[1] = "Algo Finish";
                }
                else
                {
                    termination[0] = "Interrupted";
                    termination[1] = faults;
                }
            }
            else if (!latestCycle)
            {
                termination[0] = "Interrupted";
                termination[1] = rawTerminationReason;
            }
            else
            {
                termination[0] = "In Progress";
                termination[1] = rawTerminationReason;
            }
            return termination;

        }
        /// <summary>
        /// Builds a flat array t0, v0, t1, v1, ... from records that have a non-empty value.
        /// Example: "2.5" at 10, missing at 20, "3" at 30 gives {10, 2.5, 30, 3}. Every value must
        /// parse as a double.
        /// </summary>
        private static double[] GetNumericalCurve(List<Hashtable> cycleRecords, string columnName)
        {
            List<List<double>> points = new List<List<double>>();
            for (int i = 0; i < cycleRecords.Count; i++)
            {
                string time = (string)cycleRecords[i]["Time"];
                string value = (string)cycleRecords[i][columnName];
                if (value != null && value != "" && time != "")
                {
                    double timeValue = Convert.ToDouble(time);
                    double curveValue = Convert.ToDouble(value);
                    List<double> point = new List<double>();
                    point.Add(timeValue);
                    point.Add(curveValue);
                    points.Add(point);
                }
            }
            // Two slots per point, so an empty curve is a zero-length array, not null.
            double[] res_points = new double[points.Count * 2];
            for (int i = 0; i < points.Count; i++)
            {
                List<double> point = points[i];
                res_points[i * 2] = point[0];
                res_points[i * 2 + 1] = point[1];

            }
            return res_points;
        }
        /// <summary>
        /// Summary: for alarm and faults, essentially they are very simpler form curves, so get its curve data.
        /// Each start and stop are shown by time,Start and time,Stop
        /// Each alarm or fault are represented by [alarmId:startstopcurve|faultId:startstopcurve]
        /// </summary>
        private static string GetAlmFltCurve(List<Hashtable> cycleRecords, string startStopColumnName, string columnName)
        {
            // Only the last record's time survives in this variable. Each point copies the time it
            // needs when it is created.
            string time = "";
            // Hashtable enumeration order is not sorted, so ids may appear in any order in the
            // output. Events within one id keep record order.
            Hashtable curveHT = new Hashtable();//key:AlarmID value: startStopTime List
            for (int i = 0; i < cycleRecords.Count; i++)
            {
                time = (string)cycleRecords[i]["Time"];
                string startStopValue = (string)cycleRecords[i][startStopColumnName];
                string value = (string)cycleRecords[i][columnName];
                // A record contributes only when both the start/stop column and the id column are
                // non-empty.
                if (startStopValue != null && startStopValue != "" && value != null && value != "")
                {
                    List<string> point = new List<string>();
                    point.Add(time);
                    point.Add(startStopValue);
                    if (!curveHT.ContainsKey(value))
                    {
                        curveHT.Add(value, new List<List<string>>());
                    }
                    ((List<List<string>>)curveHT[value]).Add(point);
                }
            }
            // Output form "id:[t,Start][t,Stop]|" for each id. Example: alarm "5" starting at 10
            // and stopping at 40 gives "5:[10,Start][40,Stop]|". No records give "".
            string ret = "";
            foreach (String key in curveHT.Keys)
            {
                List<List<string>> timeValuesList = (List<List<string>>)curveHT[key];
                ret += key + ":";
                for (int i = 0; i < timeValuesList.Count; i++)
                {
                    List<string> point = timeValuesList[i];
                    ret += '[' + point[0] + ',' + point[1] + ']';
                }
                ret += '|';
            }
            return ret;
        }
        /// <summary>
        /// Tracks each output name seen in the column as a Start/Stop series that records only
        /// changes. Example: "A|B" at 10, "A" at 20 and a record without the column at 30 give
        /// "A:[10,Start][30,Stop]|B:[10,Start][20,Stop]|".
        /// </summary>
        private static string GetDioCtrlMaskCurve(List<Hashtable> cycleRecords, string columnName)
        {
            string time = "";
            Hashtable curveHT = new Hashtable();//key:IO name value: startStopTime List
            // The largest corrected time among all records, including records without this column.
            // It closes any series still on Start at the end.
            String maxTime = "0";
            for (int i = 0; i < cycleRecords.Count; i++)
            {
                time = (string)cycleRecords[i]["Time"];
                if (double.Parse(time) > double.Parse(maxTime))
                {
                    maxTime = time;
                }
                string value = (string)cycleRecords[i][columnName];
                if (value != null && value != "")
                {
                    foreach (string token in value.Split('|'))
                    {
                        // Blank tokens are ignored. A name first seen at a later record starts its
                        // series at that record's time.
                        if (token.Trim().Length > 0 && !curveHT.ContainsKey(token))
                        {
                            curveHT.Add(token, new List<List<string>>());
                        }
                    }
                    // Every known name gets a state at each record that has the column, so a name
                    // absent from the value is marked Stop there.
                    foreach (string ioKey in curveHT.Keys)
                    {
                        List<string> point = new List<string>();
                        point.Add(time);
                        // Membership is a substring test on the whole mask text, not a comparison
                        // of tokens.
                        if (value.IndexOf(ioKey) > -1)
                        {
                            point.Add("Start");
                        }
                        else
                        {
                            point.Add("Stop");
                        }
                        List<string> lastPoint = null;
                        if (((List<List<string>>)curveHT[ioKey]).Capacity > 0)
                        {
                            lastPoint = ((List<List<string>>)curveHT[ioKey]).Last();
                        }
                        // A point is added only when the state differs from the name's last point,
                        // so repeated Starts or Stops collapse into one.
                        if (lastPoint == null || lastPoint[1] != point[1])
                        {
                            ((List<List<string>>)curveHT[ioKey]).Add(point);
                        }
                    }
                }
            }
            string ret = "";
            foreach (String ioKey in curveHT.Keys)
            {
                List<List<string>> timeValuesList = (List<List<string>>)curveHT[ioKey];
                List<string> point = null;
                ret += ioKey + ":";
                for (int i = 0; i < timeValuesList.Count; i++)
                {
                    point = timeValuesList[i];
                    ret += '[' + point[0] + ',' + point[1] + ']';
                }
                // A series whose last point is Start gets a closing Stop at maxTime, so every open
                // interval has an end.
                if (point[1] == "Start")
                {
                    ret += '[' + maxTime + ',' + "Stop" + ']';
                }
                ret += '|';
            }
            return ret;
        }
        /// <summary>
        /// Builds "[time,value]" change points, appending only when the value differs from the
        /// previous kept point. A terminator "[lastTime,]" always follows, using the last record's
        /// time. Example: "Idle" at 10 and 20, "Charge" at 30, last record at 40 gives
        /// "[10,Idle][30,Charge][40,]". No records give "[,]".
        /// </summary>
        private static string GetNonNumericalCurve(List<Hashtable> cycleRecords, string columnName)
        {
            List<List<string>> points = new List<List<string>>();
            string time = "";
            for (int i = 0; i < cycleRecords.Count; i++)
            {
                time = (string)cycleRecords[i]["Time"];
                string value = (string)cycleRecords[i][columnName];
                // An empty value, such as a bit field with no bit set, is a change too, so a
                // status that clears ends its interval there.
                if (value != null && time != "")
                {
                    // ensure the time is a number
                    Convert.ToDouble(time);
                    List<string> point = new List<string>();
                    point.Add(time);
                    point.Add(value);
                    // Comparing against the last kept point collapses runs. Records without the
                    // key give null and are skipped, so they neither break nor extend a run.
                    if (points.Count == 0 || points[points.Count - 1][1] != value)
                    {
                        points.Add(point);
                    }
                }
            }
            // The terminator lets GetElaspedTimeFromNonNumericalCurve close an interval that is
            // still open at the final record.
            List<string> lastPoint = new List<string>();
            lastPoint.Add(time);
            lastPoint.Add("");
            points.Add(lastPoint);
            string ret = "";
            for (int i = 0; i < points.Count; i++)
            {
                List<string> point = points[i];
                ret += '[' + point[0] + ',' + point[1] + ']';

            }
            return ret;
        }
        private static void BuildSQLCommandParameterFromCycleSummary(SQLiteCommand sqliteCommand, List<Hashtable> cycleSummaryList)
        {
            for (int i = 0; i < cycleSummaryList.Count; i++)
            {
                // CycleId is present only after InsertCycleSummaryIntoDB has assigned ids, so this
                // method must run after that step.
                sqliteCommand.Parameters.Add("@ChargerId" + i, System.Data.DbType.Int32).Value = getInt32(cycleSummaryList[i]["ChargerId"]);
                sqliteCommand.Parameters.Add("@CycleId" + i, System.Data.DbType.Int32).Value = getInt32(cycleSummaryList[i]["CycleId"]);
                // The uncounted cycle's "" fails to parse and becomes NULL. Counts outside 0 to
                // 65535 also fail to parse as UInt16 and become NULL.
                sqliteCommand.Parameters.Add("@ChargeCycleCount" + i, System.Data.DbType.UInt16).Value = getUInt16(cycleSummaryList[i]["ChargeCycleCount"]);
                sqliteCommand.Parameters.Add("@SftMajor" + i, System.Data.DbType.Int16).Value = getInt16(cycleSummaryList[i]["SftMajor"]);
                sqliteCommand.Parameters.Add("@SftMinor" + i, System.Data.DbType.Int16).Value = getInt16(cycleSummaryList[i]["SftMinor"]);
                sqliteCommand.Parameters.Add("@SftBuild" + i, System.Data.DbType.Int16).Value = getInt16(cycleSummaryList[i]["SftBuild"]);
                sqliteCommand.Parameters.Add("@SftVariant" + i, System.Data.DbType.Int16).Value = getInt16(cycleSummaryList[i]["SftVariant"]);
                sqliteCommand.Parameters.Add("@AlgId" + i, System.Data.DbType.UInt16).Value = getUInt16(cycleSummaryList[i]["AlgId"]);
                sqliteCommand.Parameters.Add("@AlgVerMaj" + i, System.Data.DbType.Int16).Value = getInt16(cycleSummaryList[i]["AlgVerMaj"]);
                sqliteCommand.Parameters.Add("@AlgVerMin" + i, System.Data.DbType.Int16).Value = getInt16(cycleSummaryList[i]["AlgVerMin"]);
                sqliteCommand.Parameters.Add("@BattVoStart" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["BattVoStart"]);
                sqliteCommand.Parameters.Add("@BattVoMax" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["BattVoMax"]);
                sqliteCommand.Parameters.Add("@ChDur" + i, System.Data.DbType.UInt32).Value = getUInt32(cycleSummaryList[i]["ChDur"]);
                sqliteCommand.Parameters.Add("@AmpHrs" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["AmpHrs"]);
                sqliteCommand.Parameters.Add("@McuTmpMin" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["McuTmpMin"]);
                sqliteCommand.Parameters.Add("@McuTmpMax" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["McuTmpMax"]);
                sqliteCommand.Parameters.Add("@IntTmp1Min" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IntTmp1Min"]);
                sqliteCommand.Parameters.Add("@IntTmp1Max" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IntTmp1Max"]);
                sqliteCommand.Parameters.Add("@IntTmp2Min" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IntTmp2Min"]);
                sqliteCommand.Parameters.Add("@IntTmp2Max" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IntTmp2Max"]);
                sqliteCommand.Parameters.Add("@BattTmpMin" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["BattTmpMin"]);
                sqliteCommand.Parameters.Add("@BattTmpMax" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["BattTmpMax"]);
                sqliteCommand.Parameters.Add("@MinAcVolt" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["MinAcVolt"]);
                sqliteCommand.Parameters.Add("@MaxAcVolt" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["MaxAcVolt"]);
                sqliteCommand.Parameters.Add("@ChargeCycleType" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["ChargeCycleType"]);
                sqliteCommand.Parameters.Add("@ACDerateElapsedTime" + i, System.Data.DbType.UInt16).Value = getUInt16(cycleSummaryList[i]["ACDerateElapsedTime"]);
                sqliteCommand.Parameters.Add("@TempDerateElapsedTime" + i, System.Data.DbType.UInt16).Value = getUInt16(cycleSummaryList[i]["TempDerateElapsedTime"]);
                sqliteCommand.Parameters.Add("@IndicatingGreater80PctEndBattCurrent" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IndicatingGreater80PctEndBattCurrent"]);
                sqliteCommand.Parameters.Add("@IndicatingGreater80PctEndBattTemp" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IndicatingGreater80PctEndBattTemp"]);
                sqliteCommand.Parameters.Add("@IndicatingGreater80PctElapsedTime" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IndicatingGreater80PctElapsedTime"]);
                sqliteCommand.Parameters.Add("@EnergyReturnedWhenIndicatingGreater80Pct" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["EnergyReturnedWhenIndicatingGreater80Pct"]);
                sqliteCommand.Parameters.Add("@IndicatingFinishElapsedTime" + i, System.Data.DbType.UInt16).Value = getUInt16(cycleSummaryList[i]["IndicatingFinishElapsedTime"]);
                sqliteCommand.Parameters.Add("@EnergyReturnedInIndicatedFinish" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["EnergyReturnedInIndicatedFinish"]);
                sqliteCommand.Parameters.Add("@EndOfChargeACVoltage" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["EndOfChargeACVoltage"]);
                sqliteCommand.Parameters.Add("@EndOfChargeBattVoltage" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["EndOfChargeBattVoltage"]);
                sqliteCommand.Parameters.Add("@EndOfChargeBattCurrent" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["EndOfChargeBattCurrent"]);
                sqliteCommand.Parameters.Add("@EndOfChargeBatteryTemp" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["EndOfChargeBatteryTemp"]);
                sqliteCommand.Parameters.Add("@EnergyReturned" + i, System.Data.DbType.UInt16).Value = getUInt16(cycleSummaryList[i]["EnergyReturned"]);
                sqliteCommand.Parameters.Add("@ExternalAHReturnTarget" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["ExternalAHReturnTarget"]);
                sqliteCommand.Parameters.Add("@NumMaintenanceChargesInStorage" + i, System.Data.DbType.Int16).Value = getInt16(cycleSummaryList[i]["NumMaintenanceChargesInStorage"]);
                sqliteCommand.Parameters.Add("@AveEnergyReturned" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["AveEnergyReturned"]);
                sqliteCommand.Parameters.Add("@AveChargeTemperature" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["AveChargeTemperature"]);

                sqliteCommand.Parameters.Add("@AlarmIdCurve" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["AlarmIdCurve"]);
                sqliteCommand.Parameters.Add("@FaultIdCurve" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["FaultIdCurve"]);
                sqliteCommand.Parameters.Add("@AlgStateCurve" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["AlgStateCurve"]);
                // Numeric curves are passed as double arrays and stored as blobs of 8 bytes per
                // value.
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["CurrentCurve"], "@CurrentCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["VcorrCurve"], "@VcorrCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["VfiltCurve"], "@VfiltCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["BatTempCurve"], "@BatTempCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["dVdtCurve"], "@dVdtCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["dIdtCurve"], "@dIdtCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["AhCumulCurve"], "@AhCumulCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["CHGKWhCumulCurve"], "@CHGKWhCumulCurve" + i));

                sqliteCommand.Parameters.Add("@SystemStateCurve" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["SystemStateCurve"]);
                sqliteCommand.Parameters.Add("@PowerElectronicsStateCurve" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["PowerElectronicsStateCurve"]);
                sqliteCommand.Parameters.Add("@PowerDerateStatusCurve" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["PowerDerateStatusCurve"]);
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["DerateCurrentCurve"], "@DerateCurrentCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["InternalTemperatureForDerateCurve"], "@InternalTemperatureForDerateCurve" + i));
                sqliteCommand.Parameters.Add("@InternalTemperatureSourceCurve" + i, System.Data.DbType.String).Value = cycleSummaryList[i]["InternalTemperatureSourceCurve"];

                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["ACVCurve"], "@ACVCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["MaintenanceTimeToRechargeCurve"], "@MaintenanceTimeToRechargeCurve" + i));
                sqliteCommand.Parameters.Add("@IndicationStateCurve" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["IndicationStateCurve"]);

                sqliteCommand.Parameters.Add("@TermStatus" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["TermStatus"]);
                sqliteCommand.Parameters.Add("@TermReason" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["TermReason"]);

                sqliteCommand.Parameters.Add("@StartTimeStamp" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["StartTimeStamp"]);
                sqliteCommand.Parameters.Add("@ActualStartTimeStamp" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["ActualStartTimeStamp"]);
                sqliteCommand.Parameters.Add("@EndTimeStamp" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["EndTimeStamp"]);
                sqliteCommand.Parameters.Add("@ActualEndTimeStamp" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["ActualEndTimeStamp"]);
                sqliteCommand.Parameters.Add("@StatusCumulative" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["StatusCumulative"]);
                sqliteCommand.Parameters.Add("@FaultsCumulative" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["FaultsCumulative"]);
                sqliteCommand.Parameters.Add("@TimeBetweenCharges" + i, System.Data.DbType.Double).Value = getString(cycleSummaryList[i]["TimeBetweenCharges"]);
                sqliteCommand.Parameters.Add("@ImportDate" + i, System.Data.DbType.DateTime).Value = getDataTime(cycleSummaryList[i]["ImportDate"]);
                sqliteCommand.Parameters.Add("@ChargeBeginTime" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["ChargeBeginTime"]);
                sqliteCommand.Parameters.Add("@ActualChargeBeginTime" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["ActualChargeBeginTime"]);
                sqliteCommand.Parameters.Add("@DioControlMaskCurve" + i, System.Data.DbType.String).Value = getString(cycleSummaryList[i]["DioControlMaskCurve"]);
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["HVccCurve"], "@HVccCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["PfcVoltCurve"], "@PfcVoltCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["InStageTempSensor1Curve"], "@InStageTempSensor1Curve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["OutStageTempSensor2Curve"], "@OutStageTempSensor2Curve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["OutStageTempSensor3Curve"], "@OutStageTempSensor3Curve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["OutStageTempSensor4Curve"], "@OutStageTempSensor4Curve" + i));
                sqliteCommand.Parameters.Add("@fanHours" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["fanHours"]);
                sqliteCommand.Parameters.Add("@FanEqFullVoltHrs" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["FanEqFullVoltHrs"]);
                sqliteCommand.Parameters.Add("@IntTmp3Min" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IntTmp3Min"]);
                sqliteCommand.Parameters.Add("@IntTmp3Max" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IntTmp3Max"]);
                sqliteCommand.Parameters.Add("@IntTmp4Min" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IntTmp4Min"]);
                sqliteCommand.Parameters.Add("@IntTmp4Max" + i, System.Data.DbType.Single).Value = getSingle(cycleSummaryList[i]["IntTmp4Max"]);
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["FanCurrCurve"], "@FanCurrCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["FanTachCurve"], "@FanTachCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["FanOutVCurve"], "@FanOutVCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["PwrCmdCurve"], "@PwrCmdCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["DCDCCCModeCurve"], "@DCDCCCModeCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["IntCurrCurve"], "@IntCurrCurve" + i));
                sqliteCommand.Parameters.Add(getBlobSQLParameter(cycleSummaryList[i]["IntVoltCurve"], "@IntVoltCurve" + i));

                sqliteCommand.Parameters.Add("@CANErrActCnt" + i, System.Data.DbType.UInt32).Value = getUInt32(cycleSummaryList[i]["CANErrActCnt"]);
                sqliteCommand.Parameters.Add("@CANErrPsvCnt" + i, System.Data.DbType.UInt32).Value = getUInt32(cycleSummaryList[i]["CANErrPsvCnt"]);
                sqliteCommand.Parameters.Add("@CANErrBusOffCnt" + i, System.Data.DbType.UInt32).Value = getUInt32(cycleSummaryList[i]["CANErrBusOffCnt"]);
                sqliteCommand.Parameters.Add("@CANErrOvrFlwCnt" + i, System.Data.DbType.UInt32).Value = getUInt32(cycleSummaryList[i]["CANErrOvrFlwCnt"]);
                sqliteCommand.Parameters.Add("@CANErrRxOvrFlwCnt" + i, System.Data.DbType.UInt32).Value = getUInt32(cycleSummaryList[i]["CANErrRxOvrFlwCnt"]);
                sqliteCommand.Parameters.Add("@CANErrTxOvrFlwCnt" + i, System.Data.DbType.UInt32).Value = getUInt32(cycleSummaryList[i]["CANErrTxOvrFlwCnt"]);

            }
        }
        /// <summary>
        /// Each numeric converter parses value.ToString() and returns DBNull.Value when the text
        /// does not parse, for example "" or "NaN" for integer types. The value must not be null,
        /// because ToString is called on it directly.
        /// </summary>
        private static Object getUInt32(Object value)
        {
            uint myValue;
            if (UInt32.TryParse(value.ToString(), out myValue))
            {
                return myValue;
            }
            else return System.DBNull.Value;
        }
        private static Object getInt32(Object value)
        {
            int myValue;
            if (Int32.TryParse(value.ToString(), out myValue))
            {
                return myValue;
            }
            else return System.DBNull.Value;
        }
        private static Object getUInt16(Object value)
        {
            ushort myValue;
            if (UInt16.TryParse(value.ToString(), out myValue))
            {
                return myValue;
            }
            else return System.DBNull.Value;
        }
        private static Object getInt16(Object value)
        {
            short myValue;
            if (Int16.TryParse(value.ToString(), out myValue))
            {
                return myValue;
            }
            else return System.DBNull.Value;
        }
        private static Object getSingle(Object value)
        {
            float myValue;
            if (Single.TryParse(value.ToString(), out myValue))
            {
                return myValue;
            }
            else return System.DBNull.Value;
        }
        /// <summary>
        /// Empty or null becomes NULL. Otherwise the value is cast to string, so only string values
        /// are expected.
        /// </summary>
        private static Object getString(Object value)
        {
            if (value != null && value.ToString() != "")
            {
                return (string)value;
            }
            else return System.DBNull.Value;
        }
        /// <summary>
        /// Empty or null becomes NULL. Otherwise the value must already be a DateTime, such as the
        /// ImportDate set during the summary build.
        /// </summary>
        private static Object getDataTime(Object value)
        {
            if (value != null && value.ToString() != "")
            {
                return (DateTime)value;
            }
            else return System.DBNull.Value;
        }

        /// <summary>
        /// A non-null value is cast to double[] and serialized. An empty array still yields a
        /// zero-length blob, because its ToString is not empty. Only null gives NULL with size 0.
        /// </summary>
        private static SQLiteParameter getBlobSQLParameter(Object blob, String name)
        {
            object blobData;
            int size;
            if (blob != null && blob.ToString() != "")
            {
                byte[] byteData = ToByteArray((double[])blob);
                blobData = byteData;
                size = byteData.Length;
            }
            else
            {
                blobData = System.DBNull.Value;
                size = 0;
            }
            return new SQLiteParameter(name, System.Data.DbType.Binary, size,
                    System.Data.ParameterDirection.Input, true, (byte)0, (byte)0,
                    null, System.Data.DataRowVersion.Current, blobData);
        }

        /// <summary>
        /// Writes every summary held by this instance, so it must follow
        /// ParseBinBufferToCycleSummary. The summaries stay in the dictionary after the insert.
        /// </summary>
        public void InsertCycleSummaryIntoDB()
        {
            // Continues numbering from the charger's highest stored CycleId. With no rows the
            // query gives 0, so ids start at 1.
            int latestCycleId = QueryForMaxCycleId(this.chargerCId);
            int curCycleId = latestCycleId + 1;
            // The keys ascend, so CycleIds follow the charge cycle count order, and the uncounted
            // cycle gets the highest id.
            foreach (int ccc in this.ChargeCycleCountTocycleSummary.Keys)
            {
                this.ChargeCycleCountTocycleSummary[ccc].Add("CycleId", curCycleId++);
            }
            #region Insert Data
            // Values come out in ascending key order, matching the CycleIds just assigned.
            List<Hashtable> cycleSummaryList = this.ChargeCycleCountTocycleSummary.Values.ToList();
            // 100 column names. The INSERT column list and each row's parameter names are both
            // built from this array, so a new column needs a matching key here, in the summary and
            // in the parameter builder.
            string[] cycleSummaryDBColumnList =
            {
                "ChargerId","CycleId","ChargeCycleCount",
                "SftMajor","SftMinor","SftBuild","SftVariant",
                "AlgId","AlgVerMaj","AlgVerMin",
                "BattVoStart","BattVoMax","ChDur","AmpHrs","McuTmpMin",
                "McuTmpMax","IntTmp1Min","IntTmp1Max","IntTmp2Min","IntTmp2Max",
                "BattTmpMin","BattTmpMax",
                "MinAcVolt","MaxAcVolt","ChargeCycleType","ACDerateElapsedTime","TempDerateElapsedTime",
                "IndicatingGreater80PctEndBattCurrent","IndicatingGreater80PctEndBattTemp","IndicatingGreater80PctElapsedTime",
                "EnergyReturnedWhenIndicatingGreater80Pct","IndicatingFinishElapsedTime","EnergyReturnedInIndicatedFinish","EndOfChargeACVoltage",
                "EndOfChargeBattVoltage","EndOfChargeBattCurrent","EndOfChargeBatteryTemp","EnergyReturned","ExternalAHReturnTarget",
                "NumMaintenanceChargesInStorage","AveEnergyReturned","AveChargeTemperature","TermStatus","TermReason",
                "AlgStateCurve","AlarmIdCurve","FaultIdCurve","CurrentCurve","VcorrCurve","VfiltCurve","BatTempCurve",
                "dVdtCurve","dIdtCurve","AhCumulCurve","CHGKWhCumulCurve",
                "SystemStateCurve","PowerElectronicsStateCurve","PowerDerateStatusCurve","DerateCurrentCurve",
                "InternalTemperatureForDerateCurve","InternalTemperatureSourceCurve","ACVCurve","MaintenanceTimeToRechargeCurve","IndicationStateCurve",
                "StartTimeStamp","ActualStartTimeStamp","EndTimeStamp","ActualEndTimeStamp","StatusCumulative","FaultsCumulative","TimeBetweenCharges","ImportDate",
                "ChargeBeginTime","ActualChargeBeginTime","DioControlMaskCurve","HVccCurve","PfcVoltCurve","InStageTempSensor1Curve","OutStageTempSensor2Curve","OutStageTempSensor3Curve","OutStageTempSensor4Curve",
                "fanHours","FanEqFullVoltHrs","IntTmp3Min","IntTmp3Max","IntTmp4Min","IntTmp4Max", "FanCurrCurve", "FanTachCurve", "FanOutVCurve",
                "PwrCmdCurve","DCDCCCModeCurve","IntCurrCurve","IntVoltCurve","CANErrActCnt", "CANErrPsvCnt", "CANErrBusOffCnt", "CANErrOvrFlwCnt", "CANErrRxOvrFlwCnt", "CANErrTxOvrFlwCnt"
            };
            // One command object serves every batch. Each batch sets its text, binds its
            // parameters and then executes.
            SQLiteCommand sqliteCommand = new SQLiteCommand(cnn);
            /// SQLite only allow up to 999 variables
            /// Ref(http://www.sqlite.org/limits.html#max_variable_number): 
            /// By default, SQLite "?" placeholders have a maximum value of 999. 
            int iTimeElementSize = 999 / cycleSummaryDBColumnList.Length;
            //INSERT INTO table_name (column_list) SELECT value_list1 UNION SELECT value_list2;
            StringBuilder stringBuilder = new StringBuilder();
            // Batch size is 999 / 100 = 9 rows, which is 900 parameters per statement. Example: 20
            // summaries run as rows 0 to 8, 9 to 17, then 18 to 19.
            for (int i = 0; i < cycleSummaryList.Count; i++)
            {
                // A new batch starts with a fresh INSERT header, and its first row follows
                // "SELECT".
                if (i % iTimeElementSize == 0)
                {
                    stringBuilder.Clear();
                    stringBuilder.Append("INSERT INTO ChargeCycleSummary (");
                    foreach (string column in cycleSummaryDBColumnList)
                    {
                        stringBuilder.Append(column + ",");
                    }
                    // Removes the trailing comma after the last column name.
                    stringBuilder.Length -= 1;
                    stringBuilder.Append(") SELECT ");
                }
                foreach (string column in cycleSummaryDBColumnList)
                {
                    // The suffix is the row's position within its batch, 0 to 8, and matches the
                    // index the parameter builder uses for the same row.
                    stringBuilder.Append('@').Append(column).Append((i % iTimeElementSize)).Append(',');
                }
                stringBuilder.Length -= 1;
                // Rows are joined with UNION. Since CycleIds are distinct, no two rows are
                // identical and none are merged away.
                stringBuilder.Append(" UNION SELECT ");
                // Flushes when a batch is full or when the last summary has been appended.
                if ((i + 1) % iTimeElementSize == 0 || i >= cycleSummaryList.Count - 1)
                {
                    // Cuts the 14 characters of the trailing " UNION SELECT ".
                    stringBuilder.Length -= 14;
                    sqliteCommand.CommandText = stringBuilder.ToString();
                    if ((i + 1) % iTimeElementSize == 0)
                    {
                        // For a full batch, binds the nine summaries ending at i. With i = 17 that
                        // is the range starting at 9 with 9 items.
                        BuildSQLCommandParameterFromCycleSummary(sqliteCommand, cycleSummaryList.GetRange(i - iTimeElementSize + 1, iTimeElementSize));
                    }
                    else
                    {
                        // The final partial batch holds the last Count % 9 summaries. With 20
                        // summaries that is 2 items starting at 18. A count divisible by 9 ends on
                        // the full-batch branch instead.
                        BuildSQLCommandParameterFromCycleSummary(sqliteCommand, cycleSummaryList.GetRange(cycleSummaryList.Count - (cycleSummaryList.Count % iTimeElementSize), (cycleSummaryList.Count % iTimeElementSize)));
                    }
                    sqliteCommand.ExecuteNonQuery();
                }
            }
            #endregion
        }
        /// <summary>
        /// Returns the charger's largest CycleId. MAX over no rows gives NULL, which maps to 0. The
        /// -1 default applies only if the query yields no row at all.
        /// </summary>
        private int QueryForMaxCycleId(int chargerID)
        {
            SQLiteCommand cmd = new SQLiteCommand(cnn);
            cmd.CommandText = "SELECT Max(CycleId) FROM ChargeCycleSummary WHERE ChargerId = " +
                            " @ChargerId ";
            int maxCycleIdFromDb = -1;
            cmd.Parameters.Add("@ChargerId", System.Data.DbType.Int32).Value = chargerID;

            SQLiteDataReader rdr = cmd.ExecuteReader();
            if (rdr.Read())
            {
                if (rdr.IsDBNull(0))
                {
                    maxCycleIdFromDb = 0;
                }
                else
                {
                    maxCycleIdFromDb = rdr.GetInt32(0);
                }
            }
            rdr.Close();
            return maxCycleIdFromDb;
        }
        /// <summary>
        /// Parses the "[t,v][t,v]" form from GetNonNumericalCurve. An interval opens at a point
        /// whose value contains valueToCount and closes at the next point whose value does not
        /// contain it. For example, "[10,AcActive|][20,AcActive|T2HighActive|][40,None][50,]" for
        /// AcActive gives 30.
        /// The trailing "[t,]" terminator closes an interval still open at the end.
        /// </summary>
        public static double GetElaspedTimeFromNonNumericalCurve(Hashtable cycleSummary, String curveColumn, string valueToCount)
        {
            bool inRequestStatus = false;
            String curve = (string)cycleSummary[curveColumn];
            // Splitting on both brackets leaves "time,value" pieces with empty strings between
            // them; the loop skips the empty ones. An empty curve string gives no pieces, so the
            // result is 0.
            String[] points = curve.Split(new char[] { ']' , '[' });
            double requestStatusStartTime = 0;
            double deratedElaspedTime = 0;
            foreach (String point in points)
            {
                if (point != "")
                {
                    if (inRequestStatus)
                    {
                        String[] valueTimes = point.Split(new char[] { ',' });
                        // The status is active while the value contains valueToCount as a
                        // substring. The first later point without it ends the interval and adds
                        // its length to the total.
                        if (valueTimes[1].IndexOf(valueToCount) < 0)
                        {
                            deratedElaspedTime += Convert.ToDouble(valueTimes[0]) - requestStatusStartTime;
                            inRequestStatus = false;
                        }
                    }
                    else
                    {
                        String[] valueTimes = point.Split(new char[] { ',' });
                        // The interval opens at this point's time. Later points that still contain
                        // the value do not move the start.
                        if (valueTimes[1].IndexOf(valueToCount) >= 0)
                        {
                            inRequestStatus = true;
                            requestStatusStartTime = Convert.ToDouble(valueTimes[0]);
                        }
                    }
                }
            }
            return deratedElaspedTime;
        }
        /// <summary>
        /// Time-weighted mean of a flat t, v, t, v curve, counting only points at or after
        /// beginTime. Each value is weighted by the gap to the next point, and the last point's
        /// value never counts.
        /// </summary>
        public static double GetAverageValue(Hashtable cycleSummary, String curveColumn, double beginTime)
        {
            double[] cycleCurve = (double[])cycleSummary[curveColumn];
            double totalValue = 0;
            double totalTime = 0;
            // Stops before the final pair, because each step reads the following point's time.
            for (int i = 0; i < cycleCurve.Length - 2; i += 2)
            {
                double time = cycleCurve[i];
                if (time >= beginTime)
                {
                    // Example: curve {10,20, 20,30, 40,35, 50,0} with beginTime 15 gives (30*20 +
                    // 35*10) / (20 + 10) = 950 / 30, about 31.67.
                    double timeInterval = cycleCurve[i + 2] - time;
                    double singleValue = cycleCurve[i + 1];
                    double nextValue = cycleCurve[i + 3];
                    // use current time's value to simulate trapezoidal area since it is easier
                    double value = singleValue * timeInterval;
                    totalValue += value;
                    totalTime += timeInterval;
                }
            }
            // Returns 0 rather than dividing by zero when no interval starts at or after
            // beginTime, including curves with fewer than two points.
            if (totalTime == 0)
                return 0;
            return totalValue / totalTime;
        }
    }
}
