/*
 * Loads an XML map of non-volatile storage layout into lookup tables of parameters, formats, enums
 * and records. The constructor streams the file with one XmlTextReader and hands each Model
 * element to ParseXMLMapModel, which sends the Data block whose id is NVSCFG to the parameter
 * parser and every other Data block to the shared-definition parser. Every helper receives that
 * same reader by ref, starts on its own start element, and reads on until the matching end tag, so
 * a Record nested in a Field is consumed whole without ending the outer Record. A parameter looks
 * up its Format, Record and Enum by id in the dictionaries filled from earlier shared blocks, so
 * shared blocks must come first in the document; an id not found yet is parsed inline from the
 * parameter's own children. The resulting parameters are exposed by id and by numeric Id for
 * CNVSBinFileMgt.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace NVDataImporter
{
    public class CIDManageNVS
    {
        const String STR_NVSFILE_ROOT = "nvsFieldsInMemory";
        const String STR_NVSFILE_SCHEMA = "schema";
        const String STR_NVSFILE_REVISION = "revision";
        const String STR_NVSFILE_ELEMENT = "nvsField";
        const String STR_NVSFILE_ID = "id";
        const String STR_NVSFILE_ADDRESS = "addr";
        const String STR_NVSFILE_SIZE = "size";
        const String STR_NVSFILE_CRC = "crcOffset";
        const String STR_NVSFILE_NAME = "name";
        const String STR_NVSFILE_HASH = "hash";



        const String STR_PRESXML_ROOT = "NVSMemory";
        const String STR_PRESXML_SCHEMA = "schema";
        const String STR_PRESXML_REVISION = "revision";
        const String STR_PRESXML_FIELD="field";
        const String STR_PRESXML_ID="id";
        const String STR_PRESXML_NAME="name";
        const String STR_PRESXML_VALUE="value";
        const String STR_PRESXML_DATATYPE = "DataType";
        const String STR_PRESXML_DESCRIPTION = "Description";
        const String STR_PRESXML_TYPE = "type";
        const String STR_PRESXML_SIGNED = "signed";
        const String STR_PRESXML_UNITS = "units";
        const String STR_PRESXML_QVALUE = "qvalue";
        const String STR_PRESXML_DEFAULT = "default";
        const String STR_PRESXML_MINALLOWED = "minallowed";
        const String STR_PRESXML_MAXALLOWED = "maxallowed";
        /// <summary>
        /// Element name for enumeration definitions, matched both in shared Data blocks and inside
        /// a Param.
        /// </summary>
        const String STR_PRESXML_ENUMELEMENT = "Enum";
        const String STR_PRESXML_ENUMERATION = "Enumeration";

        private string strVerSchemaPresXML="0.0.0";
        private string strRevisionPresXML="0.0.0";
        private string strVerSchemaMapXML="0.0.0";
        private string strRevisionMapXML="0.0.0";

        /// <summary>
        /// Shared formats keyed by Format id; filled with Add, so a second Format with the same id
        /// throws ArgumentException and stops the load.
        /// </summary>
        Dictionary<String, NewNVSFormat_t> formatIdToNVSFormatDict = new Dictionary<String, NewNVSFormat_t>();
        /// <summary>
        /// Enum item lists keyed by Enum id, items kept in document order; duplicate ids throw as
        /// for formats.
        /// </summary>
        Dictionary<String, List<NewNVSEnumItem_t>> enumIdToNVSEnumListDict = new Dictionary<String, List<NewNVSEnumItem_t>>();
        /// <summary>
        /// Shared records keyed by Record id; duplicate ids throw as for formats.
        /// </summary>
        Dictionary<String, NewNVSRecord_t> recordIdToNVSRecordDict = new Dictionary<String, NewNVSRecord_t>();
        /// <summary>
        /// Parameters keyed by their id attribute; stored with the indexer, so a later Param with
        /// the same id replaces the earlier one.
        /// </summary>
        public Dictionary<String, NewNVSParam_t> paramIdToNVSParamDict = new Dictionary<String, NewNVSParam_t>();
        /// <summary>
        /// Parameters keyed by their numeric Id child, which CNVSBinFileMgt uses to match COBS
        /// packets; a Param without Id is stored under -1, so all such params share one entry and
        /// the last one wins.
        /// </summary>
        public Dictionary<Int32, NewNVSParam_t> paramNumToNVSParamDict = new Dictionary<Int32, NewNVSParam_t>();
        public struct EnumerationDef_t
        {
            public Int32 nID;
            public String strName;
            public Int32 nValue;
        }
        /// <summary>
        /// One Item of an Enum, holding the trimmed text of its Name, Value and StringRep children,
        /// each null when absent; CNVSBinFileMgt.ExtractData picks an item by its position in the
        /// list, not by value.
        /// </summary>
        public struct NewNVSEnumItem_t
        {
            public String name;
            public String value;
            public String stringRep;
        }
        /// <summary>
        /// A Field inside a record's Values: offset is its byte offset within the record, and
        /// either format is set or, when format.type is null, record holds a nested layout.
        /// </summary>
        public struct NewNVSField_t
        {
            public String name;
            public Int32 offset;
            public NewNVSFormat_t format;
            public NewNVSRecord_t record;
        }
        /// <summary>
        /// Layout of one scalar: size in bytes, type as one of the strings ExtractDataFromFormat
        /// switches on, and precision as the count of fraction bits for "Q" values; an id of null
        /// marks a format that was never filled.
        /// </summary>
        public struct NewNVSFormat_t
        {
            public String id;
            public String cType;
            public Int32 size;
            public String type;
            public Boolean signed;
            public Int32 precision;
        }
        /// <summary>
        /// One Param of the NVSCFG block; address is the byte offset of its value in a plain image,
        /// numOfElements its array length, and record.id or format.id, whichever is non-null first,
        /// decides how its bytes are read.
        /// </summary>
        public struct NewNVSParam_t
        {
            public Int32 num;
            public String id;
            public Int32 numOfElements;
            public NewNVSFormat_t format;
            public NewNVSRecord_t record;
            public List<NewNVSEnumItem_t> enumList;
            public Int32 address;
        }
        /// <summary>
        /// A record layout: size is the byte count of one element and fieldList lists its fields in
        /// document order, null when the Record has no Values child.
        /// </summary>
        public struct NewNVSRecord_t
        {
            public String id;
            public List<NewNVSField_t> fieldList;
            public Int32 size;
        }

        public CIDManageNVS(String nvsXMLPath)
        {
            XmlTextReader reader = new XmlTextReader(nvsXMLPath);
            // With no resolver the reader does not fetch external DTDs or entities the file refers
            // to.
            reader.XmlResolver = null;

            try
            {
                Boolean bRead = false;
                while (bRead == false)
                {
                    // Read returns false at end of input; the current node is still tested once
                    // more, which matches nothing since it is then not an element.
                    bRead = !reader.Read();
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Model")
                    {
                        ParseXMLMapModel(ref reader);
                    }

                }
            }
            finally
            {
                // Runs even when parsing throws, such as on a duplicate id or an unparsable
                // number, so the file handle is released.
                reader.Close();
            }
        }
        /// <summary>
        /// Copies the four version strings, initialised to "0.0.0", out through the ref parameters.
        /// </summary>
        public void GetXMLInfo(ref string strVerSchemaPresXML,
                        ref string strRevisionPresXML,
                        ref string strVerSchemaMapXML,
                        ref string strRevisionMapXML)
        {
            strVerSchemaPresXML = this.strVerSchemaPresXML;
            strRevisionPresXML = this.strRevisionPresXML;
            strVerSchemaMapXML = this.strVerSchemaMapXML;
            strRevisionMapXML = this.strRevisionMapXML;
        }

        /// <summary>
        /// Called with the reader on a Model start tag; returns with it on the matching end tag, or
        /// at end of input if there is none.
        /// </summary>
        private void ParseXMLMapModel(ref XmlTextReader xmlReader)
        {
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Model")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Data")
                {
                    // If the Data element has no id attribute, Value is that of the element itself
                    // and the NVSCFG test fails, so the block is read for shared definitions.
                    xmlReader.MoveToAttribute("id");
                    String dataId = xmlReader.Value;
                    // Only the NVSCFG data block supplies params; other Data blocks hold the shared
                    // formats, enums and records that params refer to by id.
                    if (dataId == "NVSCFG")
                    {
                        ParseXMLMapNVSCFGData(ref xmlReader);
                    }
                    else
                    {
                        ParseXMLMapCommonData(ref xmlReader);
                    }
                }
            }
        }
        /// <summary>
        /// Collects Formats, Enums and Records from one non-NVSCFG Data block until the first Data
        /// end tag; each definition's id is read from its start tag before its children are parsed.
        /// </summary>
        private void ParseXMLMapCommonData(ref XmlTextReader xmlReader)
        {
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Data")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Format")
                {
                    xmlReader.MoveToAttribute("id");
                    String id = xmlReader.Value;
                    NewNVSFormat_t format = ParseXMLMapFormat(ref xmlReader);
                    format.id = id;
                    this.formatIdToNVSFormatDict.Add(format.id, format);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == STR_PRESXML_ENUMELEMENT)
                {
                    xmlReader.MoveToAttribute("id");
                    String id = xmlReader.Value;
                    List<NewNVSEnumItem_t> enumItemList = ParseXMLMapEnum(ref xmlReader);
                    this.enumIdToNVSEnumListDict.Add(id, enumItemList);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Field")
                {
                    // A Field at block level is skipped up to its end tag; fields are only taken
                    // from within a record's Values.
                    Boolean bReadField = false;
                    while (bReadField == false)
                    {
                        xmlReader.Read();
                        if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Field")
                        {
                            bReadField = true;
                        }
                    }
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Record")
                {
                    xmlReader.MoveToAttribute("id");
                    String id = xmlReader.Value;
                    NewNVSRecord_t record = ParseXMLMapRecord(ref xmlReader);
                    record.id = id;
                    this.recordIdToNVSRecordDict.Add(record.id, record);
                }
            }
        }
        /// <summary>
        /// Returns the element's text, trimmed; an empty element, or end of input, gives an empty
        /// string.
        /// </summary>
        private String ParseXMLText(ref XmlTextReader xmlReader)
        {
            // Checked before reading, because for a self-closing element Read would move past it
            // and could return the next sibling's text instead.
            if (xmlReader.IsEmptyElement == true)
            {
                return "";
            }
            while (xmlReader.Read() == true)
            {
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    // Leaves the reader on the text node; the caller's next Read reaches this
                    // element's end tag, which the caller's loops ignore since they only stop on
                    // the enclosing element's end tag.
                    return xmlReader.Value.Trim();
                }
                if (xmlReader.NodeType == XmlNodeType.EndElement)
                {
                    return "";
                }
            }
            return "";
        }
        /// <summary>
        /// Called on a Format start tag; reads child elements until the end tag, leaving absent
        /// ones at their defaults (null strings, 0, false), and the caller assigns id afterwards.
        /// </summary>
        private NewNVSFormat_t ParseXMLMapFormat(ref XmlTextReader xmlReader)
        {
            NewNVSFormat_t format=new NewNVSFormat_t();
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Format")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Ctype")
                {
                    format.cType = ParseXMLText(ref xmlReader);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Size")
                {
                    // Convert.ToInt32 on the trimmed text, e.g. "<Size> 4 </Size>" gives 4; an
                    // empty element yields "" and throws FormatException.
                    format.size = Convert.ToInt32(ParseXMLText(ref xmlReader));
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Type")
                {
                    format.type = ParseXMLText(ref xmlReader);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Precision")
                {
                    // Number of fraction bits; ConvertToDouble divides the raw integer by 2 to
                    // this power.
                    format.precision = Convert.ToInt32(ParseXMLText(ref xmlReader));
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Signed")
                {
                    // Convert.ToBoolean accepts "true" or "false" in any letter case; "1" or empty
                    // text throws FormatException.
                    format.signed = Convert.ToBoolean(ParseXMLText(ref xmlReader));
                }
            }
            return format;
        }
        /// <summary>
        /// Gathers Items up to the Enum end tag, keeping document order because values are later
        /// mapped to items by index.
        /// </summary>
        private List<NewNVSEnumItem_t> ParseXMLMapEnum(ref XmlTextReader xmlReader)
        {
            List<NewNVSEnumItem_t> enums = new List<NewNVSEnumItem_t>();
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == STR_PRESXML_ENUMELEMENT)
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Item")
                {
                    NewNVSEnumItem_t item = ParseXMLMapEnumItem(ref xmlReader);
                    enums.Add(item);
                }
            }
            return enums;
        }
        /// <summary>
        /// Reads one Item's children up to its end tag; children missing from the Item stay null.
        /// </summary>
        private NewNVSEnumItem_t ParseXMLMapEnumItem(ref XmlTextReader xmlReader)
        {
            NewNVSEnumItem_t item=new NewNVSEnumItem_t();
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Item")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Name")
                {
                    item.name = ParseXMLText(ref xmlReader);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Value")
                {
                    item.value = ParseXMLText(ref xmlReader);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "StringRep")
                {
                    item.stringRep = ParseXMLText(ref xmlReader);
                }
            }
            return item;
        }
        /// <summary>
        /// Parses one Field of a record's Values; a nested Record is always parsed inline and keeps
        /// a null id, while a Format is looked up by id first.
        /// </summary>
        private NewNVSField_t ParseXMLMapField(ref XmlTextReader xmlReader)
        {
            NewNVSField_t field= new NewNVSField_t();
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Field")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Record")
                {
                    field.record = ParseXMLMapRecord(ref xmlReader);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Offset")
                {
                    field.offset = Convert.ToInt32(ParseXMLText(ref xmlReader));
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Name")
                {
                    field.name = ParseXMLText(ref xmlReader);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Format")
                {
                    xmlReader.MoveToAttribute("id");
                    String formatId = xmlReader.Value;
                    // Reuses the shared definition; the struct holds only value and string fields,
                    // so the field gets its own copy.
                    if (this.formatIdToNVSFormatDict.ContainsKey(formatId) == true)
                    {
                        field.format = this.formatIdToNVSFormatDict[formatId];
                    }
                    else
                    {
                        // An inline format is not added to the shared dictionary, so another
                        // reference to the same id must define it again.
                        NewNVSFormat_t format = ParseXMLMapFormat(ref xmlReader);
                        format.id = formatId;
                        field.format = format;
                    }
                }
            }
            return field;
        }
        /// <summary>
        /// Called on a Record start tag; the Values child gives the field list and Size the byte
        /// count of one element, and reading stops at the Record end tag.
        /// </summary>
        private NewNVSRecord_t ParseXMLMapRecord(ref XmlTextReader xmlReader)
        {
            NewNVSRecord_t record= new NewNVSRecord_t();
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Record")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Values")
                {
                    record.fieldList = new List<NewNVSField_t>();
                    // Passed by ref into the helper, which appends each parsed Field in document
                    // order.
                    ParseXMLRecordValues(ref xmlReader,ref record.fieldList);
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Size")
                {
                    record.size = Convert.ToInt32(ParseXMLText(ref xmlReader));
                }
            }
            return record;
        }
        /// <summary>
        /// Reads Field elements until the Values end tag, so a nested record's own Values are
        /// consumed inside ParseXMLMapField and do not end this loop.
        /// </summary>
        private void ParseXMLRecordValues(ref XmlTextReader xmlReader,ref List<NewNVSField_t> valueFieldList)
        {
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Values")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Field")
                {
                    valueFieldList.Add(ParseXMLMapField(ref xmlReader));
                }
            }
        }
        /// <summary>
        /// Parses every Param in the NVSCFG Data block until that block's end tag.
        /// </summary>
        private void ParseXMLMapNVSCFGData(ref XmlTextReader xmlReader)
        {
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Data")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Param")
                {
                    ParseXMLMapParam(ref xmlReader);
                }
            }
        }
        /// <summary>
        /// Builds one parameter from a Param element; defaults are num -1, one element and address
        /// -1, which GetField reports as having no address.
        /// </summary>
        private void ParseXMLMapParam(ref XmlTextReader xmlReader)
        {
            NewNVSParam_t param = new NewNVSParam_t();
            // Read before the first Read moves off the start tag; a Param without an id attribute
            // gets the element's empty value as its id.
            xmlReader.MoveToAttribute("id");
            param.num=-1;
            param.id = xmlReader.Value;
            param.numOfElements = 1;
            param.address = -1;
            Boolean bRead = false;
            while (bRead == false)
            {
                bRead = !xmlReader.Read();

                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "Param")
                {
                    bRead = true;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Format")
                {
                    xmlReader.MoveToAttribute("id");
                    String formatId = xmlReader.Value;
                    if (this.formatIdToNVSFormatDict.ContainsKey(formatId) == true)
                    {
                        param.format = this.formatIdToNVSFormatDict[formatId];
                    }
                    else
                    {
                        // Assigning into param.format works because param is a local variable
                        // rather than a dictionary entry.
                        param.format = ParseXMLMapFormat(ref xmlReader);
                        param.format.id = formatId;
                    }
                }
                else if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Array")
                {
                    // Array length; CNVSBinFileMgt reads that many consecutive elements and joins
                    // them with "|".
                    param.numOfElements = Convert.ToInt32(ParseXMLText(ref xmlReader));
                }
                else if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name =="Id")
                {
                    // Numeric Id, the key matched against the first two bytes of each COBS packet.
                    param.num = Convert.ToInt32(ParseXMLText(ref xmlReader));
                }
                else if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Record")
                {
                    xmlReader.MoveToAttribute("id");
                    String recordId = xmlReader.Value;
                    if (this.recordIdToNVSRecordDict.ContainsKey(recordId) == true)
                    {
                        param.record = this.recordIdToNVSRecordDict[recordId];
                    }
                    else
                    {
                        // Inline record, not cached, so other params cannot refer to it by id.
                        param.record = ParseXMLMapRecord(ref xmlReader);
                        param.record.id = recordId;
                    }
                }
                else if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Address")
                {
                    // Byte offset of the value in a plain binary image.
                    param.address = Convert.ToInt32(ParseXMLText(ref xmlReader));
                }
                else if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == STR_PRESXML_ENUMELEMENT)
                {
                    xmlReader.MoveToAttribute("id");
                    String enumId = xmlReader.Value;
                    if (this.enumIdToNVSEnumListDict.ContainsKey(enumId) == true)
                    {
                        param.enumList = this.enumIdToNVSEnumListDict[enumId];
                    }
                    else
                    {
                        // Inline enum items, not added to the shared dictionary.
                        param.enumList = ParseXMLMapEnum(ref xmlReader);
                    }
                }
            }
            // Stored under both keys only after the Param end tag, so a Param cut off by end of
            // input is still stored with whatever was read.
            this.paramIdToNVSParamDict[param.id] = param;
            this.paramNumToNVSParamDict[param.num] = param;
        }
    }
}
