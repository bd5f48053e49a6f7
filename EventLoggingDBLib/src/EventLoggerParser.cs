using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EventLoggingDBLib
{
  /// <summary>
  /// Decodes a charger event log into one TimeValueGraph per field. Records are byte-stuffed and
  /// each ends with a zero byte. Unstuffed, a record is its type (UInt16), its time in seconds
  /// (UInt32) and then the values of that type's fields, all little-endian.
  /// </summary>
  public class EventLoggerParser
  {
    private DataRecordMetaData mMetaData;
    private int mRecordCount;
    private List<String> mColumnOrder;
    public Dictionary<String, TimeValueGraph> mTimeValueGraphVector;

    public EventLoggerParser(DataRecordMetaData metaData)
    {
      mMetaData = metaData;
      mRecordCount = 0;
      mColumnOrder = new List<String>();
      // The merge reads "RecordID" of every parser, so it exists even when nothing decodes.
      mTimeValueGraphVector = new Dictionary<String, TimeValueGraph>();
      mTimeValueGraphVector["RecordID"] = new TimeValueGraph(true);
    }

    /// <summary>
    /// Returns one line for each record that could not be decoded, or "" when all decoded. Runs of
    /// zeros are skipped, and a last record without its closing zero is still decoded.
    /// </summary>
    public String ConvertSMPBinaryToTimeValueGraphVector(Byte[] buffer, bool csvOutput)
    {
      StringBuilder errors = new StringBuilder();
      int index = 0;
      while (index < buffer.Length)
      {
        if (buffer[index] == 0)
        {
          index++;
          continue;
        }
        int start = index;
        while (index < buffer.Length && buffer[index] != 0)
        {
          index++;
        }
        String error = AddRecord(UnStuffRecord(buffer, start, index), csvOutput);
        if (error != "")
        {
          errors.Append("Record at byte " + start + ": " + error + Environment.NewLine);
        }
      }
      return errors.ToString();
    }

    /// <summary>
    /// Writes a header "Time,RecordID" and the other graphs in the order first met, then a line
    /// per record with an empty cell where the record has no such field.
    /// </summary>
    public void MakeCSVFile(string path)
    {
      using (StreamWriter writer = new StreamWriter(path))
      {
        writer.WriteLine("Time,RecordID," + String.Join(",", mColumnOrder));
        TimeValueGraph recordIds = mTimeValueGraphVector["RecordID"];
        for (int recordIdx = 0; recordIdx < recordIds.GetNumTimeValue(); recordIdx++)
        {
          StringBuilder line = new StringBuilder();
          line.Append(recordIds.GetTimeAtIdx(recordIdx)).Append(',').Append(recordIds.GetValueAtIdx(recordIdx));
          foreach (String column in mColumnOrder)
          {
            line.Append(',');
            if (mTimeValueGraphVector[column].HasTimeValueAtIdx(recordIdx))
            {
              line.Append(mTimeValueGraphVector[column].GetValueAtIdx(recordIdx));
            }
          }
          writer.WriteLine(line.ToString());
        }
      }
    }

    /// <summary>
    /// Each code byte n is followed by n-1 data bytes and stands for a zero after them, unless n is
    /// 0xFF or the record ends there.
    /// </summary>
    private static Byte[] UnStuffRecord(Byte[] buffer, int start, int end)
    {
      List<Byte> record = new List<Byte>();
      int index = start;
      while (index < end)
      {
        int code = buffer[index++];
        int dataEnd = Math.Min(index + code - 1, end);
        for (; index < dataEnd; index++)
        {
          record.Add(buffer[index]);
        }
        if (code < 0xFF && index < end)
        {
          record.Add(0);
        }
      }
      return record.ToArray();
    }

    /// <summary>
    /// Adds a decoded record under the next record number and returns "", or returns why the
    /// record was left out without using a number.
    /// </summary>
    private String AddRecord(Byte[] record, bool csvOutput)
    {
      if (record.Length < 6)
      {
        return "only " + record.Length + " bytes, too short for a type and a time";
      }
      int typeId = BitConverter.ToUInt16(record, 0);
      DataRecordDef recordDef = mMetaData.GetDataRecordDef(typeId);
      if (recordDef == null)
      {
        return "unknown record type " + typeId;
      }
      int recordSize = 6 + recordDef.mDataFieldMap.Sum(field => field.GetFieldSize());
      if (record.Length < recordSize)
      {
        return "record type " + typeId + " has " + record.Length + " bytes, its fields need " + recordSize;
      }

      double time = BitConverter.ToUInt32(record, 2);
      mTimeValueGraphVector["RecordID"].AddTimeValue(mRecordCount, time, typeId.ToString());
      int offset = 6;
      foreach (DataField field in recordDef.mDataFieldMap)
      {
        Byte[] rawValue = new Byte[field.GetFieldSize()];
        Array.Copy(record, offset, rawValue, 0, rawValue.Length);
        offset += rawValue.Length;

        String invalid = field.IsValueInvalid(rawValue);
        TimeValueGraph graph;
        if (!mTimeValueGraphVector.TryGetValue(field.briefName, out graph))
        {
          graph = new TimeValueGraph(field.IsNumerical() && !field.isEnum && !field.isBitField);
          mTimeValueGraphVector[field.briefName] = graph;
          mColumnOrder.Add(field.briefName);
        }
        graph.AddTimeValue(mRecordCount, time, (invalid != "" && csvOutput) ? invalid : GetValueText(field, rawValue), invalid != "");
      }
      mRecordCount++;
      return "";
    }

    private static String GetValueText(DataField field, Byte[] rawValue)
    {
      if (field.isEnum)
      {
        long enumValue = ToInteger(rawValue, field.IsSigned());
        String enumItem;
        return field.mEnumToEnumItem.TryGetValue((int)enumValue, out enumItem) ? enumItem : enumValue.ToString();
      }
      if (field.isBitField)
      {
        // Set bits in ascending order, each brief name followed by '|', e.g. "LT80|GT80|".
        long bits = ToInteger(rawValue, false);
        StringBuilder bitNames = new StringBuilder();
        foreach (int bit in field.mBitFieldToBitFieldBriefName.Keys.OrderBy(bit => bit))
        {
          if (((bits >> bit) & 1) != 0)
          {
            bitNames.Append(field.mBitFieldToBitFieldBriefName[bit]).Append('|');
          }
        }
        return bitNames.ToString();
      }
      switch (field.GetTypeStr())
      {
        case "Q":
          return (ToInteger(rawValue, field.IsSigned()) / Math.Pow(2, field.GetQValue())).ToString();
        case "float":
          return BitConverter.ToSingle(rawValue, 0).ToString();
        case "double":
          return BitConverter.ToDouble(rawValue, 0).ToString();
      }
      if (field.IsNumerical())
      {
        return ToInteger(rawValue, field.IsSigned()).ToString();
      }
      return Encoding.ASCII.GetString(rawValue).TrimEnd('\0');
    }

    private static long ToInteger(Byte[] rawValue, bool isSigned)
    {
      long value = 0;
      for (int i = rawValue.Length - 1; i >= 0; i--)
      {
        value = (value << 8) | rawValue[i];
      }
      if (isSigned && rawValue.Length > 0 && rawValue.Length < 8 && (rawValue[rawValue.Length - 1] & 0x80) != 0)
      {
        value -= 1L << (8 * rawValue.Length);
      }
      return value;
    }
  }
}
