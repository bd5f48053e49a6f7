/*
 * Reads one DataFormat element from a shared XML reader into public fields for byte count, type
 * name, Q precision and signedness, keyed by its id attribute. The constructor starts on the
 * DataFormat start tag, reads node by node and stops on the closing DataFormat tag, leaving the
 * reader there. The checks are independent ifs, so after a child's Read, text, Read sequence, the
 * child's end tag is tested by the remaining checks too. A child that is absent leaves its field
 * at the default.
 */
using System;
using System.Xml;
using System.Data.SQLite;

namespace EventLoggingDBLib
{
  public class DataFormat
  {
    public string formatID;
    public int numOfBytes;
    public string typeStr;
    public int qPrecision;
    public bool isSigned;

    public DataFormat(XmlTextReader pDataFormatNode)
    {
      //We are assuming the file is already in the Field Start Node since it was found outside of this class
      pDataFormatNode.MoveToAttribute("id");
      formatID = pDataFormatNode.Value;
      bool bRet = false;
      while (!bRet)
      {
        pDataFormatNode.Read();

        if (pDataFormatNode.NodeType == XmlNodeType.Element && pDataFormatNode.Name == "NumBytes")
        {
          pDataFormatNode.Read();
          numOfBytes = Convert.ToInt16(pDataFormatNode.Value);
          pDataFormatNode.Read();
        }

        if (pDataFormatNode.NodeType == XmlNodeType.Element && pDataFormatNode.Name == "Type")
        {
          pDataFormatNode.Read();
          typeStr = pDataFormatNode.Value;
          pDataFormatNode.Read();
        }

        if (pDataFormatNode.NodeType == XmlNodeType.Element && pDataFormatNode.Name == "Precision")
        {
          pDataFormatNode.Read();
          qPrecision = Convert.ToInt16(pDataFormatNode.Value);
          pDataFormatNode.Read();
        }

        if (pDataFormatNode.NodeType == XmlNodeType.Element && pDataFormatNode.Name == "Signed")
        {
          pDataFormatNode.Read();
          isSigned = Convert.ToBoolean(pDataFormatNode.Value);
          pDataFormatNode.Read();
        }

        if (pDataFormatNode.NodeType == XmlNodeType.EndElement && pDataFormatNode.Name == "DataFormat")
        {
          bRet = true;
        }
      }
    }
  }
}
