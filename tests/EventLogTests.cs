/*
 * Builds byte-stuffed charger event logs in memory and checks the import from end to end. The
 * tests cover cycle summaries stored in a copy of the empty SQLite database, a second import into
 * the same database, metadata read from XML snippets, the ordering of circular buffer files, and
 * CSV output with its error lines. Record assembles raw records, Cobs.Encode stuffs them, and Log
 * closes each one with a zero. Each database test works on its own temporary copy, so tests share
 * no rows.
 */
using DataAnalysis;
using EventLoggingDBLib;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace Tests
{
    public class EventLogTests
    {
        /// <summary>
        /// Runs once, before any test of this class.
        /// </summary>
        static EventLogTests() {
            SupportFiles.BesideHost();
        }

        // One record: type, time, then each value little-endian in its own size.
        public static byte[] Record(ushort type, uint time, params object[] values) {
            List<byte> record = new List<byte>(BitConverter.GetBytes(type));
            record.AddRange(BitConverter.GetBytes(time));
            foreach (object value in values) {
                // The size follows the boxed type: byte is 1 byte, short and ushort 2, uint 4.
                // Anything else is unboxed as float (4 bytes), so a boxed int or double throws
                // InvalidCastException; callers therefore cast every literal.
                if (value is byte) record.Add((byte)value);
                else if (value is ushort) record.AddRange(BitConverter.GetBytes((ushort)value));
                else if (value is short) record.AddRange(BitConverter.GetBytes((short)value));
                else if (value is uint) record.AddRange(BitConverter.GetBytes((uint)value));
                else record.AddRange(BitConverter.GetBytes((float)value));
            }
            return record.ToArray();
        }

        // Current, Vcorr, Vfilt (Q8), BatTemp, AhCumul, ChgAlgState, IndicationState,
        // PowerDerateStatus bits, InternalTemperatureForDerate, AcVolt.
        public static byte[] Periodic(uint time, byte indication, byte derateBits) {
            // Scaled values are multiplied by 256: -2.5 gives -640, 26.5 gives 6784 and 26.25
            // gives 6720. The CSV test expects them back as -2.5, 26.5 and 26.25.
            return Record(1, time, (short)(-2.5 * 256), (ushort)(26.5 * 256), (ushort)(26.25 * 256), (short)25, 1.5f,
                          (byte)1, indication, derateBits, (short)40, (ushort)230);
        }

        // ChargeCycleCount, software version, AlgId and version, StatusCumulative and
        // FaultsCumulative bits, BattVoStart, BattVoMax (Q8), ChDur, AmpHrs, TermReason, end voltage.
        public static byte[] CycleSummary(uint time, ushort count, byte faultBits) {
            // StatusCumulative is 3 (bits 0 and 1), which the expected rows show as LT80|GT80|. In
            // ChargerLog, faultBits 0 is expected as Normal Finish with Algo Finish, and 2 as
            // Interrupted with ChargerOverTemp|.
            return Record(4, time, count, (byte)1, (byte)2, (byte)3, (byte)4, (ushort)7, (byte)1, (byte)0, (byte)3, faultBits,
                          (ushort)(24 * 256), (ushort)(28.5 * 256), (uint)7200, 50.5f, (byte)0, (ushort)(27 * 256));
        }

        public static byte[] Log(IEnumerable<byte[]> records) {
            List<byte> log = new List<byte>();
            foreach (byte[] record in records) {
                log.AddRange(Cobs.Encode(record));
                // Cobs.Encode output holds no zero byte, so this zero is the only separator the
                // parser splits on.
                log.Add(0);
            }
            return log.ToArray();
        }

        // Two finished cycles and one in progress; about 70 KB, so it is parsed in chunks. The first
        // cycle derates for AC from 1500 to 1600, and for temperature as well from 1550.
        public static byte[] ChargerLog() {
            List<byte[]> records = new List<byte[]> { Periodic(1000, 0, 0) };
            for (uint t = 1001; t < 2500; t++) {
                // Times below 1500 or from 1600 on give 0, 1500 to 1549 give 1, and 1550 to 1599
                // give 5 (bits 0 and 2). That is 100 seconds with bit 0 and 50 with bit 2, the 100
                // and 50 expected for cycle 1's AC and temperature derate times.
                records.Add(Periodic(t, 1, (byte)(t < 1500 || t >= 1600 ? 0 : t < 1550 ? 1 : 5)));
                // Type 2 records at 1200 (byte 1) and 1300 (byte 0) are expected as the
                // LowACVoltage alarm started and stopped in cycle 1's AlarmIdCurve.
                if (t == 1200 || t == 1300) records.Add(Record(2, t, (byte)(t == 1200 ? 1 : 0), (ushort)1));
            }
            records.Add(CycleSummary(2500, 1, 0));
            for (uint t = 2501; t < 3501; t++) {
                records.Add(Periodic(t, 1, 0));
                // Type 3 records at 3000 and 3100 are expected as the ChargerOverTemp fault curve
                // of cycle 2.
                if (t == 3000 || t == 3100) records.Add(Record(3, t, (byte)(t == 3000 ? 1 : 0), (ushort)2));
            }
            // The periodic records after this summary form the third cycle, which is expected with
            // no count and status In Progress.
            records.Add(CycleSummary(3501, 2, 2));
            for (uint t = 3502; t < 3511; t++) {
                records.Add(Periodic(t, 1, 0));
            }
            return Log(records);
        }

        public static SQLiteConnection OpenEmptyDatabase() {
            // A new name on each call gives every test its own copy, and File.Copy without
            // overwrite never meets an existing target.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sqlite");
            File.Copy(Path.Combine(MainForm.SupportFolderPath, "Empty_SMP_ChargeCycleDB.sqlite"), path);
            SQLiteConnection cnn = new SQLiteConnection("Data Source=" + path);
            cnn.Open();
            return cnn;
        }

        static List<string> Cycles(SQLiteConnection cnn) {
            List<string> cycles = new List<string>();
            SQLiteCommand query = new SQLiteCommand("SELECT CycleId, ChargeCycleCount, TermStatus, TermReason, ChargeBeginTime, AlarmIdCurve, FaultIdCurve, StatusCumulative, LastAdded, ACDerateElapsedTime, TempDerateElapsedTime FROM ChargeCycleSummary ORDER BY CycleId", cnn);
            using (SQLiteDataReader reader = query.ExecuteReader()) {
                while (reader.Read()) {
                    // Columns are joined with ';' in SELECT order, and NULL columns become empty
                    // fields because DBNull converts to an empty string.
                    cycles.Add(String.Join(";", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i).ToString())));
                }
            }
            return cycles;
        }

        [Fact]
        public void ChunkedLogImportsAsCycleSummariesAndAReimportAddsNoDuplicates() {
            byte[] log = ChargerLog();
            // The test depends on the log being longer than 51200 bytes; this check fails first if
            // the record layout ever shrinks it.
            Assert.True(log.Length > 51200);
            SQLiteConnection cnn = OpenEmptyDatabase();
            // Creates the SN1 row that the interface below is built for.
            new SQLiteCommand("INSERT INTO Charger(SerialNum) VALUES ('SN1')", cnn).ExecuteNonQuery();

            EventLogDBInterface eventLogDB = new EventLogDBInterface("SN1", MainForm.sDataRecordMetaData, cnn);
            Assert.Equal("", eventLogDB.ParseBinBufferToCycleSummary(log));
            eventLogDB.InsertCycleSummaryIntoDB();

            string[] expected = {
                "1;1;Normal Finish;Algo Finish;1001;ALMFLT_eAlarmIdLowACVoltage:[1200,ALMFLT_eStarted][1300,ALMFLT_eStopped]|;;LT80|GT80|;True;100;50",
                "2;2;Interrupted;ChargerOverTemp|;2502;;ALMFLT_eFaultIdChargerOverTemp:[3000,ALMFLT_eStarted][3100,ALMFLT_eStopped]|;LT80|GT80|;True;0;0",
                "3;;In Progress;;3503;;;;True;0;0",
            };
            Assert.Equal(expected, Cycles(cnn));

            // The counted cycles are stored already; the one in progress is replaced.
            eventLogDB = new EventLogDBInterface("SN1", MainForm.sDataRecordMetaData, cnn);
            Assert.Equal("", eventLogDB.ParseBinBufferToCycleSummary(log));
            eventLogDB.InsertCycleSummaryIntoDB();
            // The second import must leave exactly the same three rows, with the same ids and
            // values.
            Assert.Equal(expected, Cycles(cnn));
        }

        [Fact]
        public void MetadataKeepsEveryInvalidValueAndPassesAnEmptyValuesElement() {
            XmlTextReader fieldXml = new XmlTextReader(new StringReader("<DataField id=\"9\">\n <Invalid>\n  <Value>0xFFFF</Value>\n  <Value>0x8000</Value>\n </Invalid>\n</DataField>"));
            fieldXml.MoveToContent();
            DataField field = new DataField(fieldXml, new List<DataFormat>());
            // One assert for each listed value shows that both Value elements are kept.
            Assert.Equal("InvalidVal", field.IsValueInvalid(new byte[] { 0xFF, 0xFF }));
            Assert.Equal("InvalidVal", field.IsValueInvalid(new byte[] { 0x80, 0x00 }));

            XmlTextReader recordXml = new XmlTextReader(new StringReader("<DataRecord id=\"Empty\"><TypeID>42</TypeID><Values/></DataRecord>"));
            recordXml.MoveToContent();
            // Runs on a worker task, so a parse that never leaves the empty Values element fails
            // after 5 seconds instead of hanging the run.
            Task<DataRecordDef> record = Task.Run(() => new DataRecordDef(recordXml, new Dictionary<string, DataField>()));
            Assert.True(record.Wait(5000), "the record definition never ended");
            Assert.Equal(42, record.Result.GetID());
        }

        [Fact]
        public void CircularBufferFilesStartAtTheSmallestNonEmptyFile() {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The lengths are 0, 3, 5 and 4 bytes, so walking back from index 1 gives 1, 0, 3, 2
            // before the empty file is dropped.
            string[] contents = { "", "bbb", "ccccc", "dddd" };
            string[] files = new string[contents.Length];
            for (int i = 0; i < contents.Length; i++) {
                files[i] = Path.Combine(folder, "buffer" + i + ".bin");
                File.WriteAllText(files[i], contents[i]);
            }
            string oldDirectory = Environment.CurrentDirectory;
            // The previous directory is restored in finally, so a failed assert cannot leave it
            // changed for later tests.
            Environment.CurrentDirectory = folder;
            try {
                // Walking back from the smallest file, buffer1, the empty buffer0 is left out.
                Assert.Equal(new[] { "bbb", "dddd", "ccccc" }, CircularBufferFiles.OrderCircularBufferFiles(files).Select(File.ReadAllText));
            } finally {
                Environment.CurrentDirectory = oldDirectory;
            }
        }

        [Fact]
        public void CsvHasAColumnPerFieldAndUndecodableRecordsAreReported() {
            // Type 99 is unknown. The third record is type 1 with one 2-byte value, 8 bytes in
            // all, well short of the 25 bytes Periodic writes.
            byte[] log = Log(new[] {
                Periodic(5, 1, 5),
                Record(99, 6, (byte)1),
                Record(1, 7, (short)1),
            });
            // The two leading zeros check that a run of zeros before the first record is skipped.
            List<byte> withAlarm = new List<byte>(new byte[] { 0, 0 });
            withAlarm.AddRange(log);
            // The last record has no closing zero.
            withAlarm.AddRange(Cobs.Encode(Record(2, 8, (byte)1, (ushort)1)));

            string csvPath = Path.GetTempFileName();
            EventLoggerParser parser = new EventLoggerParser(MainForm.sDataRecordMetaData);
            // With csvOutput true, an invalid value would be written as its invalid text instead
            // of its decoded value.
            string errors = parser.ConvertSMPBinaryToTimeValueGraphVector(withAlarm.ToArray(), true);
            parser.MakeCSVFile(csvPath);

            string[] errorLines = errors.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, errorLines.Length);
            Assert.Contains("unknown record type 99", errorLines[0]);
            Assert.Contains("record type 1 has 8 bytes", errorLines[1]);
            // Only the two decoded records give rows, at time 5 with type 1 and at time 8 with
            // type 2. Indication 1 reads LessThan80, and derate bits 5 read
            // AcActive|T2HighActive|. Each row leaves the other record type's columns empty.
            Assert.Equal(new[] {
                "Time,RecordID,Current,Vcorr,Vfilt,BatTemp,AhCumul,ChgAlgState,IndicationState,PowerDerateStatus,InternalTemperatureForDerate,AcVolt,StartStop,AlarmId",
                "5,1,-2.5,26.5,26.25,25,1.5,Bulk,LessThan80,AcActive|T2HighActive|,40,230,,",
                "8,2,,,,,,,,,,,ALMFLT_eStarted,ALMFLT_eAlarmIdLowACVoltage",
            }, File.ReadAllLines(csvPath));
        }
    }
}
