/*
 * Builds one record definition from a DataRecord element: its numeric type id, a charge-cycle flag
 * and the ordered list of DataField objects named in its Values section. Field references are
 * resolved through the refID map that DataRecordMetaData fills before any record is parsed, and
 * the reader is left on the closing DataRecord tag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.SQLite;

namespace EventLoggingDBLib
{
  public class DataRecordDef
  {
    private int mId;
    private string mName; 
    public bool isChargeCycleRecord;

    public List<DataField> mDataFieldMap;

    public DataRecordDef(XmlTextReader pDataRecordNode, Dictionary<string, DataField> refIDToFieldDefVec)
    {
      mDataFieldMap = new List<DataField>();
      pDataRecordNode.MoveToAttribute("id");
      mName = pDataRecordNode.Value;

      // The flag is true only when the attribute is exactly True; a missing attribute or a
      // lower-case true gives false.
      isChargeCycleRecord = ((pDataRecordNode.GetAttribute("chargeCycleRecord") == "True") ? true : false);

      bool bRet = false;
      while (!bRet)
      {
        pDataRecordNode.Read();
       
        if (pDataRecordNode.NodeType == XmlNodeType.EndElement && pDataRecordNode.Name == "DataRecord")
        {
          bRet = true;
          continue;
        }
        else if (pDataRecordNode.NodeType == XmlNodeType.Element && pDataRecordNode.Name == "TypeID")
        {
          pDataRecordNode.Read();
          // DataRecordMetaData stores the record under this number, not under the id attribute.
          mId = Convert.ToInt32(pDataRecordNode.Value);
          pDataRecordNode.Read();
        }
        else if (pDataRecordNode.NodeType == XmlNodeType.Element && pDataRecordNode.Name == "Values")
        {
          // A self-closing <Values/> has no end tag to wait for.
          bool fieldLoop = pDataRecordNode.IsEmptyElement;
          while (!fieldLoop)
          {
            pDataRecordNode.Read();
            if (pDataRecordNode.NodeType == XmlNodeType.EndElement && pDataRecordNode.Name == "Values")
            {
              fieldLoop = true;
              continue;
            }
            else if (pDataRecordNode.NodeType == XmlNodeType.Element && pDataRecordNode.Name == "Field")
            {
              pDataRecordNode.MoveToAttribute("refID");
              String refID = pDataRecordNode.Value;

              DataField currentDataField;
              // An unknown refID is skipped without error, and fields keep the order of their
              // Field elements, with repeats kept.
              if (refIDToFieldDefVec.TryGetValue(refID, out currentDataField))
              {
                mDataFieldMap.Add(currentDataField);
              }
            }
          }
        }
      }
    }

    public int GetID()
    {
      return mId;
    }
  }
}
