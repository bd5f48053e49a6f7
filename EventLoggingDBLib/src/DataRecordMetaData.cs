/*
 * Loads four XML files into lookup tables and answers lookups from them. The constructor reads
 * formats first. Fields come next because each resolves its Format refID against the format list,
 * then records, which resolve their Field refIDs against the field map, so this order must be
 * kept. The translate map is read last and depends on nothing else. Each file is scanned for its
 * start element, and that element's own parser reads the rest of it. Lookups return null or false
 * for a missing key rather than throwing.
 */
using System.Collections.Generic;
using System.Xml;
using System.Data.SQLite;

namespace EventLoggingDBLib
{
  public class DataRecordMetaData
  {
    private List<DataFormat> mDataFormatDefVec;
    private Dictionary<string, DataField> mBriefNameToFieldDefVec;
    private Dictionary<string, DataField> mRefIDToFieldDefVec;
    private Dictionary<int, DataRecordDef> mDataRecordDefMap;
    private Dictionary<string, Dictionary<string, string>> mTranslateMap;

    public DataRecordMetaData(string dataFormatXMLFileName, string dataFieldXMLFileName, string dataRecordXMLFileName, string translateMapFileName)
    {
      mDataFormatDefVec = new List<DataFormat>();
      XmlTextReader dataFormatXMLFileDef = new XmlTextReader(dataFormatXMLFileName);

      while (dataFormatXMLFileDef.Read())
      {
        if (dataFormatXMLFileDef.NodeType == XmlNodeType.Element && dataFormatXMLFileDef.Name == "DataFormat")
        {
          DataFormat tempDataFormat = new DataFormat(dataFormatXMLFileDef);
          mDataFormatDefVec.Add(tempDataFormat);
        }
      }

      dataFormatXMLFileDef.Close();

      mBriefNameToFieldDefVec = new Dictionary<string, DataField>();
      mRefIDToFieldDefVec = new Dictionary<string, DataField>();

      XmlTextReader dataFieldFile = new XmlTextReader(dataFieldXMLFileName);
      while (dataFieldFile.Read())
      {
        if (dataFieldFile.NodeType == XmlNodeType.Element && dataFieldFile.Name == "DataField")
        {
          DataField tempFieldDef = new DataField(dataFieldFile, mDataFormatDefVec);
          // Brief names use the indexer, so a repeated brief name replaces the earlier field,
          // while ids use Add, so a repeated id throws ArgumentException.
          mBriefNameToFieldDefVec[tempFieldDef.briefName] = tempFieldDef;
          mRefIDToFieldDefVec.Add(tempFieldDef.id, tempFieldDef);
        }
      }

      dataFieldFile.Close();

      mDataRecordDefMap = new Dictionary<int, DataRecordDef>();
      XmlTextReader dataRecordXMLDef = new XmlTextReader(dataRecordXMLFileName);
      while (dataRecordXMLDef.Read())
      {
        if (dataRecordXMLDef.NodeType == XmlNodeType.Element && dataRecordXMLDef.Name == "DataRecord")
        {
          DataRecordDef tempDataRecordDef = new DataRecordDef(dataRecordXMLDef, mRefIDToFieldDefVec);
          // Keyed by the TypeID element, so a repeated TypeID throws ArgumentException.
          mDataRecordDefMap.Add(tempDataRecordDef.GetID(), tempDataRecordDef);
        }
      }

      dataRecordXMLDef.Close();

      mTranslateMap = new Dictionary<string, Dictionary<string, string>>();
      XmlTextReader tranlateMapXMLDef = new XmlTextReader(translateMapFileName);
      string curColName = "";
      while (tranlateMapXMLDef.Read())
      {
        if (tranlateMapXMLDef.NodeType == XmlNodeType.Element && tranlateMapXMLDef.Name == "Map")
        {
          tranlateMapXMLDef.MoveToAttribute("colName");
          string colName = tranlateMapXMLDef.Value;
          mTranslateMap.Add(colName, new Dictionary<string, string>());
          // Translate elements attach to the most recent Map, so each one must come after its Map
          // in the document.
          curColName = colName;
        }
        else if (tranlateMapXMLDef.NodeType == XmlNodeType.Element && tranlateMapXMLDef.Name == "Translate")
        {
          tranlateMapXMLDef.MoveToAttribute("OldValue");
          string oldValue = tranlateMapXMLDef.Value;
          tranlateMapXMLDef.MoveToAttribute("NewValue");
          string newValue = tranlateMapXMLDef.Value;

          // A repeated colName, or a repeated OldValue within one column, throws
          // ArgumentException.
          mTranslateMap[curColName].Add(oldValue, newValue);
        }
      }

      tranlateMapXMLDef.Close();
    }

    public bool GetTranslateValue(string colName, string oldValue, ref string newValue)
    {
      Dictionary<string, string> colTranslateMap = null;

      // If the column is missing, the second lookup is skipped and newValue keeps its incoming
      // value; if only the value is missing, newValue becomes null. Both cases return false.
      return (mTranslateMap.TryGetValue(colName, out colTranslateMap) && colTranslateMap.TryGetValue(oldValue, out newValue));
    }

    public DataRecordDef GetDataRecordDef(int id)
    {
      DataRecordDef dataRecordDef = null;
      mDataRecordDefMap.TryGetValue(id, out dataRecordDef);

      return dataRecordDef;
    }

    public DataField GetFieldDefWithBriefName(string fieldName)
    {
      DataField dataField = null;
      mBriefNameToFieldDefVec.TryGetValue(fieldName, out dataField);

      return dataField;
    }

    public DataField GetFieldDefWithFullName(string fieldName)
    {
      // Scans the brief-name map in order and returns the first field whose full name matches, so
      // a field replaced there by a duplicate brief name can't be found.
      foreach (KeyValuePair<string, DataField> kvp in mBriefNameToFieldDefVec)
      {
        if (kvp.Value.fullName == fieldName)
          return kvp.Value;
      }

      return null;
    }

    public Dictionary<int, DataRecordDef> GetDataRecordDefMap()
    {
      // Returns the internal dictionary itself, so any change made through it also changes what
      // GetDataRecordDef returns.
      return mDataRecordDefMap;
    }
  }
}
