/*
 * Builds one field definition from a DataField element of an XML stream, then answers questions
 * about that field. The constructor reads nodes from the shared reader until the closing DataField
 * tag. It fills names, range limits, range checks, invalid byte patterns, bit-field names and enum
 * item maps, and picks its DataFormat from the list it is given, so formats must be parsed before
 * fields. The reader is left on that closing tag for the caller to continue from. Size, Q
 * precision, type and signedness all come from the chosen format, while IsValueInvalid compares
 * raw bytes against the stored invalid patterns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.IO;

namespace EventLoggingDBLib
{
  //! [DataFieldRange XML Configuration File]
  public class DataField
  {
    /// <summary>
    /// Both limits stay at -1 unless a LowerRange or UpperRange element supplies them, so a real
    /// limit of -1 looks the same as a missing one.
    /// </summary>
    public double min { get; private set;}
    public double max { get; private set;}
    public string id { get; private set; }
    public string briefName { get; private set; }
    public string fullName { get; private set; }
    public string description { get; private set; }
    public List<DataFieldRangeCheck> dataFieldRangeCheckList { get; private set; }
    public bool showInTool { get; private set; }
    public bool isBitField { get; private set; }
    /// <summary>
    /// Maps a bit number to the bit's brief name, and is filled only from BitField elements; a
    /// repeated bit number overwrites the earlier entry.
    /// </summary>
    public Dictionary<int, string> mBitFieldToBitFieldBriefName { get; private set; }
    /// <summary>
    /// Maps a bit's full name to the same brief name, so a bit can also be found by its longer
    /// name.
    /// </summary>
    public Dictionary<string, string> mBitFieldFullNameToBitFieldBriefName { get; private set; }
    public bool isEnum { get; private set; }
    /// <summary>
    /// Maps an enum's numeric value to its item name, and is kept in step with mEnumItemToEnum so
    /// lookups work in both directions.
    /// </summary>
    public Dictionary<int, string> mEnumToEnumItem { get; private set; }
    public Dictionary<string, int> mEnumItemToEnum { get; private set; }
    /// <summary>
    /// Maps an item name to its description, or to a fixed placeholder text when the Item has no
    /// Description child.
    /// </summary>
    public Dictionary<string, string> mEnumItemToDescription { get; private set; }
    /// <summary>
    /// Every getter below reads through this format, chosen by the refID of the Format element.
    /// </summary>
    private DataFormat pDataFormat;
    /// <summary>
    /// Holds the raw invalid-value strings as written in the XML; IsValueInvalid turns them into
    /// bytes on each call.
    /// </summary>
    private List<string> mInvalidHexValueVec;

    //! [DataFieldRange XML Configuration File]
    public DataField(XmlTextReader pDataFieldNode, List<DataFormat> pDataFormatVec)
    {
      // These are the defaults kept when the XML leaves out the matching element.
      min = -1;
      max = -1;
      showInTool = true;
      isBitField = false;
      isEnum = false;
      mInvalidHexValueVec = new List<string>();
      dataFieldRangeCheckList = new List<DataFieldRangeCheck>();
      mBitFieldToBitFieldBriefName = new Dictionary<int, string>();
      mBitFieldFullNameToBitFieldBriefName = new Dictionary<string, string>();
      mEnumToEnumItem = new Dictionary<int, string>();
      mEnumItemToEnum = new Dictionary<string, int>();
      mEnumItemToDescription = new Dictionary<string, string>();

      //We are assuming the file is already in the Field Start Node since it was found outside of this class
      pDataFieldNode.MoveToAttribute("id");
      // The caller has already placed the reader on this element, and DataRecordMetaData uses this
      // id as the key of its refID map.
      id = pDataFieldNode.Value;
      bool bRet = false;
      // Each pass reads one node and acts on it; any node that matches no branch, such as
      // whitespace or an unknown tag, is passed over until the closing DataField tag.
      while (!bRet)
      {
        pDataFieldNode.Read();
        if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Format")
        {
          pDataFieldNode.MoveToAttribute("refID");
          string formatRefID = pDataFieldNode.Value;
          // Moves past the Format start tag, since the lookup below does not depend on where the
          // reader is.
          pDataFieldNode.Read();
          // There is no break, so if several formats share an id the last one wins.
          for (int i = 0; i < pDataFormatVec.Count; i++)
          {
            if (pDataFormatVec[i].formatID == formatRefID)
            {
              pDataFormat = pDataFormatVec[i];
            }
          }
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.EndElement && pDataFieldNode.Name == "DataField")
        {
          bRet = true;
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "UpperRange")
        {
          // Simple value elements use the same pattern: Read onto the text node, take its Value,
          // then Read onto the end tag.
          pDataFieldNode.Read();
          // Invariant culture makes a value such as 12.5 parse the same on every machine, whatever
          // its locale.
          max = Convert.ToDouble(pDataFieldNode.Value, CultureInfo.InvariantCulture);
          pDataFieldNode.Read();
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "LowerRange")
        {
          pDataFieldNode.Read();
          min = Convert.ToDouble(pDataFieldNode.Value, CultureInfo.InvariantCulture);
          pDataFieldNode.Read();
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "BriefName")
        {
          pDataFieldNode.Read();
          briefName = pDataFieldNode.Value;
          pDataFieldNode.Read();
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "FullName")
        {
          pDataFieldNode.Read();
          fullName = pDataFieldNode.Value;
          pDataFieldNode.Read();
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Description")
        {
          pDataFieldNode.Read();
          description = pDataFieldNode.Value;
          pDataFieldNode.Read();
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "ShowInTool")
        {
          pDataFieldNode.Read();
          // Convert.ToBoolean accepts True or False in any letter case.
          showInTool = Convert.ToBoolean(pDataFieldNode.Value);
          pDataFieldNode.Read();
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "RangeCheck")
        {
          // A range check keeps all its data in attributes, so only the start tag is handled here.
          pDataFieldNode.MoveToAttribute("toolDisplayValue");
          string displayStr = pDataFieldNode.Value;
          pDataFieldNode.MoveToAttribute("lowerRange");
          string lowerRange = pDataFieldNode.Value;
          pDataFieldNode.MoveToAttribute("upperRange");
          string upperRange = pDataFieldNode.Value;

          float temLowerRange = 0, temUpperRange = 0;
          // TryParse means a malformed bound drops this check instead of throwing; with lowerRange
          // 0 and upperRange 3.5, a check with those two bounds is added.
          bool isLowerRangeParsed = float.TryParse(lowerRange, NumberStyles.Float, CultureInfo.InvariantCulture, out temLowerRange);
          bool isUpperRangeParsed = float.TryParse(upperRange, NumberStyles.Float, CultureInfo.InvariantCulture, out temUpperRange);

          if (isLowerRangeParsed && isUpperRangeParsed)
          {
            DataFieldRangeCheck dfrc = new DataFieldRangeCheck(displayStr, temLowerRange, temUpperRange);
            dataFieldRangeCheckList.Add(dfrc);
          }
          
          // Steps off the RangeCheck node before the outer loop reads again.
          pDataFieldNode.Read();
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Invalid")
        {
          // Every Value up to </Invalid> is stored.
          bool bInvalid = false;
          // Reads until the closing Invalid tag, adding the text of each Value child, so two Value
          // children give two entries.
          while (!bInvalid)
          {
            pDataFieldNode.Read();
            if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Value")
            {
              pDataFieldNode.Read();
              mInvalidHexValueVec.Add(pDataFieldNode.Value);
              pDataFieldNode.Read();
            }
            if (pDataFieldNode.NodeType == XmlNodeType.EndElement && pDataFieldNode.Name == "Invalid")
            {
              bInvalid = true;
            }
          }
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "BitField")
        {
          // Each BitField element describes one bit, and this loop collects its Bit, BriefName and
          // FullName children until the closing BitField tag.
          isBitField = true;
          // Stays -1 when the element has no Bit child, so such an entry is stored under key -1.
          int bit = -1;
          string briefName = "";
          string fullName = "";
          bool bRetBitField = false;
          while (!bRetBitField)
          {
            pDataFieldNode.Read();
            if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Bit")
            {
              pDataFieldNode.Read();
              // Convert.ToInt16 holds the bit number to the short range before it widens to int.
              bit = Convert.ToInt16(pDataFieldNode.Value);
              pDataFieldNode.Read();
            }
            else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "BriefName")
            {
              pDataFieldNode.Read();
              briefName = pDataFieldNode.Value;
              pDataFieldNode.Read();
            }
            else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "FullName")
            {
              pDataFieldNode.Read();
              fullName = pDataFieldNode.Value;
              pDataFieldNode.Read();
            }
            else if (pDataFieldNode.NodeType == XmlNodeType.EndElement && pDataFieldNode.Name == "BitField")
            {
              bRetBitField = true;
            }
          }

          // there can be more than one BitField nodes in DataField.xml (i.e. variable 4 in debugLogEventLog), so can't only remember one BitField
          mBitFieldToBitFieldBriefName[bit] = briefName;
          mBitFieldFullNameToBitFieldBriefName[fullName] = briefName;

          // Moves one node past the closing BitField tag, and the outer loop then reads the next
          // one.
          pDataFieldNode.Read();
        }
        else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Enum")
        {
          // An Enum holds Item children; for each Item, its Name, Description and Value are
          // gathered and then written into the three enum maps.
          isEnum = true;
          bool bRetEnum = false;
          while (!bRetEnum)
          {
            pDataFieldNode.Read();
            if (pDataFieldNode.NodeType == XmlNodeType.EndElement && pDataFieldNode.Name == "Enum")
            {
              bRetEnum = true;
            }
            else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Item")
            {
              bool bRetItem = false;
              string enumItemName = "";
              // This placeholder is kept when the Item has no Description child.
              string enumItemDescription = "There is no description in the XML file For this data. Please update you DataFields.XML file.";
              // Stays empty when there is no Value child, which makes the conversion below throw
              // and take the fallback path.
              string enumItemValueStr = "";
              while (!bRetItem)
              {
                pDataFieldNode.Read();
                if (pDataFieldNode.NodeType == XmlNodeType.EndElement && pDataFieldNode.Name == "Item")
                {
                  bRetItem = true;
                }
                else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Name")
                {
                  pDataFieldNode.Read();
                  enumItemName = pDataFieldNode.Value;
                  pDataFieldNode.Read();
                }
                else if (pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Description")
                {
                  pDataFieldNode.Read();
                  enumItemDescription = pDataFieldNode.Value;
                  pDataFieldNode.Read();
                }else if(pDataFieldNode.NodeType == XmlNodeType.Element && pDataFieldNode.Name == "Value"){
                  pDataFieldNode.Read();
                  enumItemValueStr = pDataFieldNode.Value;
                  // A trailing u is stripped, so that 5u converts as 5.
                  if (enumItemValueStr.EndsWith("u"))
                  {
                    enumItemValueStr = enumItemValueStr.Substring(0, enumItemValueStr.Length - 1);
                  }
                  pDataFieldNode.Read();
                }
              }

              // Keyed by name, so a repeated item name replaces the earlier description.
              mEnumItemToDescription[enumItemName] = enumItemDescription;
              
              try
              {
                // The conversion runs before either map is written, so if it throws, neither map
                // is touched and the catch gives the item a number instead.
                mEnumToEnumItem[Convert.ToInt32(enumItemValueStr)] = enumItemName;
                mEnumItemToEnum[enumItemName] = Convert.ToInt32(enumItemValueStr);
              }
              catch (Exception ex)
              {
                // The fallback number is one more than the largest value already in this enum, or
                // 0 if there is none; with existing values 0 and 3, the item gets 4.
                int[] existingValues = mEnumToEnumItem.Keys.ToArray();
                int maxIndex = 0;
                if(existingValues.Count()  == 0)
                {
                  maxIndex = 0;
                }
                else
                {
                  Array.Sort(existingValues);
                  maxIndex = existingValues.Max() + 1;
                }
                
                mEnumToEnumItem[maxIndex] = enumItemName;
                mEnumItemToEnum[enumItemName] = maxIndex;
              }
            }
          }
        }
      }
    }

    //!< This method returns the field size of this data field
    public int GetFieldSize()
    {
      return pDataFormat.numOfBytes; // returns the number of bytes in this field
    }

    //!< This method returns the q value for this data field
    public int GetQValue()
    {
      // Only Q formats carry a precision, so any other type gives -1.
      if (pDataFormat.typeStr == "Q")
        return pDataFormat.qPrecision; // the precision of this field

      // this should be an illegal q-precision
      return -1;
    }

    //!< This method returns the type for the field
    public string GetTypeStr()
    {
      return pDataFormat.typeStr; // returns the type as a string
    }

    //!< This method returns whether or not the field is numerical
    public bool IsNumerical()
    {
      // These comparisons are exact and case-sensitive, so a type written as Float or int is not
      // treated as numerical.
      return (pDataFormat.typeStr == "Q" || pDataFormat.typeStr == "float" || pDataFormat.typeStr == "double" || pDataFormat.typeStr == "byte" || pDataFormat.typeStr == "integer" || pDataFormat.typeStr == "long"); // this field is numerical
    }

    /// <summary>
    /// Returns the text InvalidVal when inputVal matches one stored pattern byte for byte, and an
    /// empty string when none matches or none are stored.
    /// </summary>
    public string IsValueInvalid(byte[] inputVal)
    {
      for (int invalidIndex = 0; invalidIndex < mInvalidHexValueVec.Count; invalidIndex++)
      {
        string invalidTestStr = mInvalidHexValueVec[invalidIndex];
        // The first two characters of each pattern are skipped and every following pair of hex
        // digits becomes one byte, so 0xFF00 gives a 2-byte array holding FF then 00.
        byte[] invalidTestValByte = new byte[Math.Max(0, (invalidTestStr.Length - 2) / 2)];

        for (int i = 2; i < invalidTestStr.Length; i += 2)
        {
          // The high digit is shifted into the upper four bits and then ORed with the low digit,
          // so F and 0 give 0xF0.
          Byte mostSigByte = Convert.ToByte(TranslateInvalidByte(invalidTestStr[i]) << 4);
          Byte leastSigByte = TranslateInvalidByte(invalidTestStr[i + 1]);

          Byte wholeByte = Convert.ToByte(mostSigByte | leastSigByte);

          invalidTestValByte[(i - 2) / 2] = wholeByte;
        }

        // Lengths must match first, so a 2-byte pattern never matches a 4-byte value even when it
        // shares the first bytes.
        if (invalidTestValByte.Length == inputVal.Length)
        {
          bool bEqual = true;
          // Stops at the first byte that differs.
          for (int invalidValIndex = 0; invalidValIndex < invalidTestValByte.Length && bEqual != false; invalidValIndex++)
          {
            if (inputVal[invalidValIndex] != invalidTestValByte[invalidValIndex])
            {
              bEqual = false;
            }
          }

          if (bEqual == true)
          {
            return "InvalidVal";
          }
        }
      }

      return "";
    }

    public bool IsSigned()
    {
      return pDataFormat.isSigned;
    }

    /// <summary>
    /// Turns one hex digit, in either letter case, into its value from 0 to 15; any other character
    /// gives 0.
    /// </summary>
    private Byte TranslateInvalidByte(Char invalidTestStr)
    {
      Byte retVal = 0;
      switch (invalidTestStr)
      {
        case '0':
          retVal = 0;
          break;
        case '1':
          retVal = 1;
          break;
        case '2':
          retVal = 2;
          break;
        case '3':
          retVal = 3;
          break;
        case '4':
          retVal = 4;
          break;
        case '5':
          retVal = 5;
          break;
        case '6':
          retVal = 6;
          break;
        case '7':
          retVal = 7;
          break;
        case '8':
          retVal = 8;
          break;
        case '9':
          retVal = 9;
          break;
        case 'a':
        case 'A':
          retVal = 10;
          break;
        case 'b':
        case 'B':
          retVal = 11;
          break;
        case 'c':
        case 'C':
          retVal = 12;
          break;
        case 'd':
        case 'D':
          retVal = 13;
          break;
        case 'e':
        case 'E':
          retVal = 14;
          break;
        case 'f':
        case 'F':
          retVal = 15;
          break;
      }

      return retVal;
    }
  }
}
