/*
 * Decodes parameter values from a stored NVS binary image using the layout loaded by a
 * CIDManageNVS. ReadFile or ReadContent copies the bytes and then either reads each parameter at
 * its fixed address and checks the two CRC bytes stored after it, or, for a COBS-encoded image,
 * decodes zero-delimited packets keyed by parameter number. Values are turned into strings by
 * ExtractData and ExtractDataFromFormat and cached per parameter id with a CRC flag, which
 * getFieldById then returns, so a read must come first. The dictionaries are not cleared between
 * reads, so entries from an earlier read stay until overwritten. The static GetSchemaVersion
 * methods read the schema version from bytes 4 to 7.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;

namespace NVDataImporter
{
    public class CNVSBinFileMgt
    {
        /// <summary>
        /// Copy of the image being decoded; COBSDecoding and GetField read it directly.
        /// </summary>
        Byte[] dataBuffer=new Byte[0];
        CIDManageNVS parseMgt;
        /// <summary>
        /// Decoded value string per parameter id.
        /// </summary>
        Dictionary<String, String> idToValue;
        /// <summary>
        /// Whether the stored CRC matched, per parameter id; the COBS path always sets true.
        /// </summary>
        Dictionary<String, Boolean> idTobGoodCRC;
        private Int32 m_hWndCRC;
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern int LoadLibrary(string libraryName);
        public CNVSBinFileMgt(CIDManageNVS inMgt)
        {
            this.parseMgt = inMgt;
            this.idToValue = new Dictionary<string, string>();
            this.idTobGoodCRC = new Dictionary<string, bool>();
        }
        /// <summary>
        /// Exceptions from File.ReadAllBytes propagate; only a file named exactly "NvsCobs.bin",
        /// compared case-sensitively, takes the COBS path.
        /// </summary>
        public void ReadFile(string strFilePath)
        {
           this.dataBuffer = File.ReadAllBytes(strFilePath);
           ReadContent(this.dataBuffer, Path.GetFileName(strFilePath) == "NvsCobs.bin");
        }
        /// <summary>
        /// Copies data so later changes to the caller's array do not affect decoding.
        /// </summary>
        public void ReadContent(Byte[] data,Boolean cobsEncoded)
        {
            this.dataBuffer = new Byte[data.Length];
            Array.Copy(data, this.dataBuffer, data.Length);
            if (cobsEncoded == true)
            {
                COBSDecoding();
            }
            else
            {
                String strError = "";
                String strParseResult;
                UInt16 usCRC;
                Boolean bGoodCRC;
                // Every parameter in the map is attempted, and each gets an entry even on failure:
                // "" as value and false as CRC flag.
                foreach(String id in this.parseMgt.paramIdToNVSParamDict.Keys)
                {
                    strParseResult = "";
                    usCRC = 0xffff;
                    bGoodCRC = false;
                    // GetField returns "" on success, so with no errors strError holds only
                    // newlines, which the IsNullOrWhiteSpace test below treats as no error.
                    strError += GetField(this.parseMgt.paramIdToNVSParamDict[id], ref strParseResult,ref usCRC, ref bGoodCRC)+Environment.NewLine;
                    this.idToValue[id] = strParseResult;
                    this.idTobGoodCRC[id] = bGoodCRC;
                }
                if (String.IsNullOrWhiteSpace(strError) == false)
                {
                    Byte[] buffer = new Byte[4];
                    // Schema bytes 4 to 7 appear in the dialog title as hex, e.g. 01-02-00-03;
                    // data shorter than 8 bytes makes Array.Copy throw.
                    Array.Copy(data,4, buffer, 0, 4);
                    MessageBox.Show(strError, "Error parsing NVS schema "+BitConverter.ToString(buffer), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// A failed read is traced and leaves dataBuffer null; the byte overload then throws on
        /// data.Length, catches it and returns "".
        /// </summary>
        public static String GetSchemaVersion(string strFilePath)
        {
            Byte[] dataBuffer = null;
            try
            {
                dataBuffer = File.ReadAllBytes(strFilePath);
            }
            catch(Exception e)
            {
                Trace.WriteLine(e.Message.ToString());
            }

            return CNVSBinFileMgt.GetSchemaVersion(dataBuffer);
        }
        /// <summary>
        /// E.g. bytes 4 to 7 equal to 1, 2, 0, 3 give "1_2_0_3"; empty data, or data shorter than 8
        /// bytes whose copy throws and is caught, gives "".
        /// </summary>
        public static String GetSchemaVersion(Byte[] data)
        {
            try
            {
                if (data.Length > 0)
                {
                    Byte[] buffer = new Byte[4];
                    Array.Copy(data, 4, buffer, 0, 4);
                    return buffer[0] + "_" + buffer[1] + "_" + buffer[2] + "_" + buffer[3];
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message.ToString());
            }

            return "";
        }
        /// <summary>
        /// Ids never decoded give "" and false.
        /// </summary>
        public void getFieldById(String id, ref String strValue,ref Boolean bGoodCRC)
        {
            if (this.idToValue.TryGetValue(id, out strValue) == false)
            {
                strValue = "";
            }
            if (this.idTobGoodCRC.TryGetValue(id, out bGoodCRC) == false)
            {
                bGoodCRC = false;
            }
        }
        /// <summary>
        /// Reads one parameter from the plain image at its address, returning an error message or
        /// "", with the value, computed CRC and match flag passed back by ref. Size is record.size,
        /// or else format.size, times numOfElements: e.g. a 2-byte format with Array 3 reads 6
        /// bytes at the address and compares with the CRC in the next 2 bytes. Address 0 counts as
        /// missing, and a value running past the buffer end returns "" with strValue untouched and
        /// bGoodCRC false.
        /// </summary>
        public String GetField(CIDManageNVS.NewNVSParam_t paramInfo, ref String strValue,ref UInt16 usCRC,ref Boolean bGoodCRC)
        {
            bGoodCRC = false;
            usCRC = 0xffff;

            Int32 nFieldOffset = paramInfo.address;

            Int32 nFieldSize = -1;

            if (paramInfo.record.id != null)
            {
                nFieldSize = paramInfo.record.size * paramInfo.numOfElements;
            }
            else if (paramInfo.format.id != null)
            {
                nFieldSize = paramInfo.format.size * paramInfo.numOfElements;
            }
            if (nFieldOffset <= 0)
            {
                return paramInfo.id + " does not have an address!!!";
            }
            if (nFieldSize <= 0)
            {
                return paramInfo.id + " has no Data Size!!!";
            }
            // Only the value has to fit; CRC bytes cut off by the end of the buffer leave a short
            // CRC, which GetCRC counts as bad.
            if (nFieldOffset + nFieldSize <= this.dataBuffer.GetLength(0))
            {
                Byte[] tmpBuffer = new Byte[nFieldSize];
                Array.Clear(tmpBuffer, 0, nFieldSize);
                Array.Copy(this.dataBuffer, nFieldOffset, tmpBuffer, 0, nFieldSize);
                if (ExtractData(paramInfo, tmpBuffer, ref strValue) == true)
                {
                    // Single-byte values are checked differently in GetCRC, which pads them to two
                    // bytes.
                    Boolean bIsSingleByte = (tmpBuffer.GetLength(0) == 1 ? true : false);

                    Int32 nCRCSize = Math.Min(2, this.dataBuffer.GetLength(0) - nFieldOffset - nFieldSize);
                    Byte[] tmpCrcBuffer = new Byte[nCRCSize];
                    Array.Clear(tmpCrcBuffer, 0, nCRCSize);
                    Array.Copy(dataBuffer, nFieldOffset + nFieldSize, tmpCrcBuffer, 0, nCRCSize);
                    bGoodCRC = GetCRC(tmpBuffer, tmpCrcBuffer,bIsSingleByte, ref usCRC);
                }
            }
            return "";
        }
        /// <summary>
        /// Decodes the COBS image: each zero-delimited packet, once unstuffed, holds a 2-byte
        /// parameter number in machine byte order, little-endian on x86 and x64, followed by the
        /// value bytes, which are decoded and cached with the CRC flag set true without any CRC
        /// check.
        /// </summary>
        private void COBSDecoding()
        {
            // Scratch buffers reused for every packet; bytes left from a longer earlier packet
            // stay past the current length.
            Byte[] bytes=new Byte[32769];
            Byte[] unstuffedBytes = new Byte[32769];
            Int32 length=0;
            Int32 nCurInd = 32; // First 32 bytes consist of the header and schema which were removed from encoding. An extra zero delimiter remains, so index[32] points to the 1st zero.
            while (nCurInd < this.dataBuffer.Length)
            {
                while (nCurInd < this.dataBuffer.Length && this.dataBuffer[nCurInd] == 0)
                {
                    //skip zero delimiters
                    ++nCurInd;
                }
                if (nCurInd < this.dataBuffer.Length)
                {
                    length = 0;
                    while (nCurInd + length < this.dataBuffer.Length && this.dataBuffer[nCurInd + length] != 0)
                    {
                        bytes[length] = this.dataBuffer[nCurInd + length];
                        length++;
                    }
                    // A packet is decoded only if a zero byte follows it, so trailing bytes at the
                    // end of the buffer without a delimiter are skipped.
                    if(nCurInd+length<this.dataBuffer.Length)
                    {
                        UnStuffData(bytes, length, unstuffedBytes);
                        Byte[] paramNumBytes = new Byte[2];
                        Array.Copy(unstuffedBytes, 0, paramNumBytes, 0, 2);
                        Int32 paramNum = BitConverter.ToUInt16(paramNumBytes,0);
                        CIDManageNVS.NewNVSParam_t curParam;
                        // Packets whose number is not in the map are ignored.
                        if (this.parseMgt.paramNumToNVSParamDict.TryGetValue(paramNum, out curParam) == true)
                        {
                            String strValue = "";
                            Int32 tmpSize = -1;
                            if (curParam.record.id != null)
                            {
                                tmpSize = curParam.record.size * curParam.numOfElements;
                            }
                            else if (curParam.format.id != null)
                            {
                                tmpSize = curParam.format.size * curParam.numOfElements;
                            }
                            Byte[] tmpBuffer = new Byte[tmpSize];
                            System.Array.Copy(unstuffedBytes, 2, tmpBuffer, 0, tmpSize);
                            if (ExtractData(curParam, tmpBuffer, ref strValue) == true)
                            {
                                this.idToValue[curParam.id] = strValue;
                                this.idTobGoodCRC[curParam.id] = true;
                            }
                        }
                    }
                    // Moves onto the delimiter that ended the packet, which the skip loop above
                    // then passes over.
                    nCurInd += length;
                }
            }
        }
        /// <summary>
        /// Reverses COBS stuffing: each code byte n is followed by n-1 data bytes, then a zero is
        /// implied unless n is 0xFF or the input has ended. E.g. 03 11 22 02 33 becomes 11 22 00
        /// 33: code 3 copies 11 22 and adds 00, then code 2 copies 33 and, at the end, adds
        /// nothing. Returns the decoded length, 4 here.
        /// </summary>
        private Int64 UnStuffData(Byte[] srcBuffer, Int64 srcSize, Byte[] outBuffer)
        {
            Int32 srcInd = 0;
            Int32 code;
            Int32 outBufferInd = 0;
            while (srcInd < srcSize)
            {
                code = srcBuffer[srcInd];
                srcInd++;
                for(Int32 nInd=0;nInd<code-1;nInd++)
                {
                    outBuffer[outBufferInd + nInd] = srcBuffer[srcInd + nInd];
                }
                outBufferInd += code - 1;
                srcInd += code - 1;
                if (code < 0xff && srcInd < srcSize)
                {
                    outBuffer[outBufferInd] = 0;
                    ++outBufferInd;
                }
            }
            return outBufferInd;
        }
        /// <summary>
        /// Runs the CRC over all of tmpBuf, with its length cast to UInt16.
        /// </summary>
        private UInt16 CalcCRC(Byte[] tmpBuf, Byte[] tmpCRCBuf)
        {
            CCalcCRC crcMgt = new CCalcCRC();
            UInt16 usCalcCRC = crcMgt.CRC_crc16_ccitt(tmpBuf, (UInt16)tmpBuf.GetLength(0));

            return usCalcCRC;
        }
        /// <summary>
        /// Compares the CRC computed over the value with the stored one, read little-endian, e.g.
        /// stored bytes 0x34 0x12 mean 0x1234. With fewer than two CRC bytes it returns false and
        /// leaves usCalcCRC as the caller set it.
        /// </summary>
        private Boolean GetCRC(Byte[] tmpBuf, Byte[] tmpCRCBuf,Boolean bIsSingleByte,ref UInt16 usCalcCRC)
        {
            Boolean bCRCMatched = false;
            if (tmpCRCBuf.GetLength(0) == 2)
            {
                UInt16 byte1 = tmpCRCBuf[0];
                UInt16 byte2 = (UInt16)(tmpCRCBuf[1] * 256);
                UInt16 nCRCByte1 = (UInt16)(byte2 + byte1);
                // A one-byte value v is checked as the two bytes 00 v.
                if (bIsSingleByte == true)
                {
                    Byte[] tmpBuffer = new Byte[2];
                    tmpBuffer[0] = 0x00;
                    tmpBuffer[1] = tmpBuf[0];
                    usCalcCRC = CalcCRC(tmpBuffer, tmpCRCBuf);
                }
                else
                {
                    usCalcCRC = CalcCRC(tmpBuf, tmpCRCBuf);
                }

                if (usCalcCRC == nCRCByte1)
                {
                    bCRCMatched = true;
                }
            }
            return bCRCMatched;
        }
        /// <summary>
        /// Builds the display string for every element of a parameter: elements are joined by "|",
        /// each record field is followed by ",", and a nested record's subfields are each followed
        /// by "," before the field's own ",". E.g. two elements of a record with fields 1 and 2,
        /// then 3 and 4, give "1,2,|3,4,". Always returns true.
        /// </summary>
        private Boolean ExtractData(CIDManageNVS.NewNVSParam_t info, Byte[] tmpBuf, ref String strRetValue)
        {
            Boolean bRetValue = true;
            strRetValue = "";

            for (Int32 nInd = 0; nInd < info.numOfElements; nInd++)
            {
                if (nInd > 0)
                {
                    strRetValue += "|";
                }

                if (info.record.id != null)
                {
                    Byte[] tmpRecBuffer = new Byte[info.record.size];
                    // Slices element nInd out of the parameter's bytes; the field offsets below
                    // are relative to this slice.
                    System.Array.Copy(tmpBuf, info.record.size * nInd, tmpRecBuffer, 0, info.record.size);
                    for (Int32 nFieldInd = 0; nFieldInd < info.record.fieldList.Count; nFieldInd++)
                    {
                        String strFieldValue = "";
                        CIDManageNVS.NewNVSField_t field = info.record.fieldList[nFieldInd];
                        // A field with no format type holds a nested record, whose subfield
                        // offsets add to the field's own offset.
                        if (field.format.type != null)
                        {
                            Byte[] tmpElmntBuffer = new Byte[field.format.size];
                            System.Array.Copy(tmpRecBuffer, field.offset, tmpElmntBuffer, 0, tmpElmntBuffer.Length);
                            ExtractDataFromFormat(field.format, tmpElmntBuffer, ref strFieldValue);
                        }
                        else
                        {
                            for (Int32 nRecInd = 0; nRecInd < field.record.fieldList.Count; nRecInd++)
                            {
                                CIDManageNVS.NewNVSField_t recField = field.record.fieldList[nRecInd];
                                Byte[] tmpSubBuffer = new Byte[recField.format.size];
                                System.Array.Copy(tmpRecBuffer, field.offset + recField.offset, tmpSubBuffer, 0, tmpSubBuffer.Length);
                                String strSubValue = "";
                                ExtractDataFromFormat(recField.format, tmpSubBuffer, ref strSubValue);
                                strFieldValue += strSubValue + ",";
                            }
                        }
                        strRetValue += strFieldValue + ",";
                    }
                }
                else
                {
                    Int32 nSize = info.format.size;

                    Byte[] tmpBuffer = new Byte[nSize];
                    System.Array.Copy(tmpBuf, info.format.size * nInd, tmpBuffer, 0, nSize);

                    String strElementValue = "";
                    ExtractDataFromFormat(info.format, tmpBuffer, ref strElementValue);
                    // An integer with an enum list shows the item at the index equal to its value,
                    // preferring StringRep over Name; a value not below the list count is shown as
                    // the number.
                    if (info.format.type == "integer" && info.enumList != null && info.enumList.Count>0)
                    {
                        Int32 tmpVal = Convert.ToInt32(strElementValue);
                        if (info.enumList.Count > tmpVal)
                        {
                            if (info.enumList[tmpVal].stringRep != null)
                            {
                                strRetValue += info.enumList[tmpVal].stringRep;
                            }
                            else
                            {
                                strRetValue += info.enumList[tmpVal].name;
                            }
                        }
                        else
                        {
                            strRetValue += strElementValue;
                        }
                    }
                    else
                    {
                        strRetValue += strElementValue;
                    }
                    bRetValue = true;
                }
            }

            return bRetValue;
        }
        /// <summary>
        /// Converts one scalar by format type: "char" as ASCII text, "integer" and "Q" from 1, 2 or
        /// 4 bytes, and "float" from the first 4 bytes; other types or sizes leave strRetValue
        /// unchanged, and true is returned in every case.
        /// </summary>
        private Boolean ExtractDataFromFormat(CIDManageNVS.NewNVSFormat_t formatInfo, Byte[] tmpBuf, ref String strRetValue)
        {
            Boolean bRetValue = true;

            switch (formatInfo.type)
            {
                case "char":
                    strRetValue = System.Text.Encoding.ASCII.GetString(tmpBuf);
                    bRetValue = true;
                    break;
                case "integer":
                    Int64 _lValue = 0;
                    if (ConvertToInt(tmpBuf, tmpBuf.Length, formatInfo.signed, ref _lValue) == true)
                    {
                        strRetValue = _lValue.ToString();
                        bRetValue = true;
                    }
                    break;
                case "float":
                    float _tmpValue = BitConverter.ToSingle(tmpBuf, 0);

                    // Formatted with the current culture, so the decimal separator follows the
                    // machine's settings.
                    strRetValue = _tmpValue.ToString();
                    bRetValue = true;
                    break;
                case "Q":
                    Double _dValue = 0;
                    if (ConvertToDouble(tmpBuf, tmpBuf.Length, formatInfo.precision, formatInfo.signed,ref _dValue ) == true)
                    {
                        strRetValue = _dValue.ToString();
                        bRetValue = true;
                    }
                    break;
                default:
                    break;
            }

            return bRetValue;
        }
        /// <summary>
        /// Reads a fixed-point value: the raw 1-, 2- or 4-byte integer divided by 2 to the power
        /// nQSize. E.g. unsigned bytes 80 01 give 384, which with nQSize 8 is 384/256 = 1.5; signed
        /// bytes 80 FF give -128, which gives -0.5. Other sizes return false with 0.
        /// </summary>
        private Boolean ConvertToDouble(Byte[] tmpBuf, Int32 nDataSize, Int32 nQSize, Boolean bIsSigned,ref Double dRetValue)
        {
            dRetValue = 0;
            Int64 ivalue = 0;
            Boolean bRetValue = false;
            double dDen = Math.Pow(2, nQSize);
            if (nDataSize == 1)
            {
                if (bIsSigned == true)
                {
                    SByte chTmp = (SByte)tmpBuf[0];
                    ivalue = chTmp;
                    dRetValue = ivalue / dDen;
                    bRetValue = true;
                }
                else
                {
                    ivalue = tmpBuf[0];
                    dRetValue = ivalue / dDen;
                    bRetValue = true;
                }
            }
            else if (nDataSize == 2)
            {
                if (bIsSigned == true)
                {
                    ivalue = BitConverter.ToInt16(tmpBuf, 0);
                    dRetValue = ivalue / dDen;
                    bRetValue = true;
                }
                else
                {
                    ivalue = BitConverter.ToUInt16(tmpBuf, 0);
                    dRetValue = ivalue / dDen;
                    bRetValue = true;
                }
            }
            else if (nDataSize == 4)
            {
                if (bIsSigned == true)
                {
                    ivalue = BitConverter.ToInt32(tmpBuf, 0);
                    dRetValue = ivalue / dDen;
                    bRetValue = true;
                }
                else
                {
                    ivalue = BitConverter.ToUInt32(tmpBuf, 0);
                    dRetValue = ivalue / dDen;
                    bRetValue = true;
                }
            }

            return bRetValue;
        }
        /// <summary>
        /// Reads a 1-, 2- or 4-byte integer in machine byte order, widened to Int64 so unsigned
        /// 4-byte values keep their full range; other sizes return false with 0.
        /// </summary>
        private Boolean ConvertToInt(Byte[] tmpBuf, Int32 nDataSize, Boolean bIsSigned,ref Int64 lRetValue)
        {
            lRetValue = 0;
            Boolean bRetValue = false;

            if (nDataSize == 1)
            {
                if (bIsSigned == true)
                {
                    SByte chTmp = (SByte)tmpBuf[0];//value if sensor id would be negative for single byte but intuitively it shouldn't be signed

                    lRetValue = chTmp;
                    bRetValue = true;
                }
                else
                {
                    lRetValue = tmpBuf[0];
                    bRetValue = true;
                }
            }
            else if (nDataSize == 2)
            {
                if (bIsSigned == true)
                {
                    lRetValue = BitConverter.ToInt16(tmpBuf, 0);
                    bRetValue = true;
                }
                else
                {
                    lRetValue = BitConverter.ToUInt16(tmpBuf, 0);
                    bRetValue = true;
                }
            }
            else if (nDataSize == 4)
            {
                if (bIsSigned == true)
                {
                    lRetValue = BitConverter.ToInt32(tmpBuf, 0);
                    bRetValue = true;
                }
                else
                {
                    lRetValue = BitConverter.ToUInt32(tmpBuf, 0);
                    bRetValue = true;
                }
            }

            return bRetValue;
        }
    }
}
