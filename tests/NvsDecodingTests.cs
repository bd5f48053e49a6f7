/*
 * Builds NVS dumps in memory and checks what the NVDataImporter reader makes of them. MakeNvsRead
 * lays out a fixed image of value-plus-CRC slots, and MakeNvsCobs a schema header followed by COBS
 * frames keyed by param number. MainFormTests also uses both to feed the main form. Decode writes
 * a dump to disk and loads a map, the shipped one unless another is given. It reads every param
 * the map knows and returns each one's text with its CRC flag, checking the schema version along
 * the way.
 */
using NVDataImporter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class NvsDecodingTests
    {
        static readonly string MapPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Support", "nvsmap_default.xml");
        /// <summary>
        /// Written at offset 4 by both builders and read back as the schema version "1_2_0_7".
        /// </summary>
        static readonly byte[] Schema = { 1, 2, 0, 7 };

        // The param values of one charger, by param number, as they stand in the dump.
        public static readonly Dictionary<int, byte[]> Values = new Dictionary<int, byte[]> {
            { 1, Encoding.ASCII.GetBytes("SN12345678") },          // SMPSERIALNUM
            { 2, new byte[] { 1, 2, 3, 4 } },                       // LASTAPPINFO
            { 3, new byte[] { 7, 0, 1, 0 } },                       // DEFAULTALGOVER
            { 4, BitConverter.GetBytes(1234.5f) },                  // CUMCHARGERAHRETURNED
            { 5, BitConverter.GetBytes(321u) },                     // CUMCHARGECYCLECOUNT
        };
        /// <summary>
        /// Start offset of each param's slot in the image, indexed by param number. Each slot holds
        /// the value and then its two CRC bytes. For example, param 1 takes 10 + 2 bytes from 32,
        /// so param 2 starts at 44, and param 5 ends at 62 + 4 + 2 = 68, the image's size.
        /// </summary>
        static readonly int[] Addresses = { 0, 32, 44, 50, 56, 62 };

        public static byte[] MakeNvsRead(int paramWithBadCrc) {
            // Bytes not written stay zero.
            byte[] image = new byte[68];
            Array.Copy(Schema, 0, image, 4, 4);
            foreach (int num in Values.Keys) {
                byte[] value = Values[num];
                Array.Copy(value, 0, image, Addresses[num], value.Length);
                ushort crc = new CCalcCRC().CRC_crc16_ccitt(value, (ushort)value.Length);
                if (num == paramWithBadCrc) {
                    // XOR with 0x0101 changes both CRC bytes, so the stored CRC cannot match the
                    // value's.
                    crc ^= 0x0101;
                }
                // The CRC is stored low byte first, right after the value.
                image[Addresses[num] + value.Length] = (byte)crc;
                image[Addresses[num] + value.Length + 1] = (byte)(crc >> 8);
            }
            return image;
        }

        public static byte[] MakeNvsCobs() {
            // A 32-byte header of zeros: the schema goes in at offset 4, and the four bytes pushed
            // past offset 32 are removed to keep the length at 32.
            List<byte> file = new List<byte>(new byte[32]);
            file.InsertRange(4, Schema);
            file.RemoveRange(32, 4);
            // A zero byte ends the header, and each COBS frame below is followed by a zero as its
            // delimiter.
            file.Add(0);
            foreach (int num in Values.Keys) {
                // A frame starts with the param number as two bytes, then the raw value. For param
                // 5 it is 5, 0 followed by the four bytes of 321.
                List<byte> frame = new List<byte>(BitConverter.GetBytes((ushort)num));
                frame.AddRange(Values[num]);
                file.AddRange(Cobs.Encode(frame.ToArray()));
                file.Add(0);
            }
            return file.ToArray();
        }

        // Formats, a record and an enum shared from their own Data block; the enum's values are empty.
        const string SharedDefinitionsMap = @"<Model>
  <Data id=""COMMON"">
    <Format id=""UINT8""><Ctype>uint8_t</Ctype><Size>1</Size><Type>integer</Type><Signed>false</Signed></Format>
    <Format id=""UINT32""><Ctype>uint32_t</Ctype><Size>4</Size><Type>integer</Type><Signed>false</Signed></Format>
    <Record id=""APPINFO"">
      <Size>4</Size>
      <Values>
        <Field><Name>Major</Name><Offset>0</Offset><Format id=""UINT8"" /></Field>
        <Field><Name>Build</Name><Offset>3</Offset><Format id=""UINT8"" /></Field>
      </Values>
    </Record>
    <Enum id=""RELEASE"">
      <Item><Name>Zero</Name><Value /><StringRep>Release 0</StringRep></Item>
      <Item><Name>One</Name><Value></Value><StringRep>Release 1</StringRep></Item>
    </Enum>
  </Data>
  <Data id=""NVSCFG"">
    <Param id=""LASTAPPINFO""><Id>2</Id><Record id=""APPINFO"" /></Param>
    <Param id=""RELEASE""><Id>6</Id><Format id=""UINT8"" /><Enum id=""RELEASE"" /></Param>
    <Param id=""CUMCHARGECYCLECOUNT""><Id>5</Id><Format id=""UINT32"" /></Param>
  </Data>
</Model>";

        static Dictionary<string, Tuple<string, bool>> Decode(string fileName, byte[] content, string mapPath = null) {
            // Each dump gets a fresh folder, so it keeps exactly the file name the test passes in.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
            CIDManageNVS map = new CIDManageNVS(mapPath ?? MapPath);
            CNVSBinFileMgt reader = new CNVSBinFileMgt(map);
            reader.ReadFile(path);
            Dictionary<string, Tuple<string, bool>> result = new Dictionary<string, Tuple<string, bool>>();
            foreach (string id in map.paramIdToNVSParamDict.Keys) {
                string value = null;
                bool goodCrc = false;
                // Every param the map defines is asked for, so the result has an entry even for
                // params the dump does not hold.
                reader.getFieldById(id, ref value, ref goodCrc);
                result[id] = Tuple.Create(value, goodCrc);
            }
            Assert.Equal("1_2_0_7", CNVSBinFileMgt.GetSchemaVersion(path));
            return result;
        }

        [Fact]
        public void NvsReadImageDecodesThroughTheShippedMapAndFlagsABadCrc() {
            var fields = Decode("NvsRead.bin", MakeNvsRead(4));
            // The serial number comes back as the decimal codes of its ASCII bytes joined by '|'.
            Assert.Equal(Tuple.Create("83|78|49|50|51|52|53|54|55|56", true), fields["SMPSERIALNUM"]);
            Assert.Equal(Tuple.Create("1,2,3,4,", true), fields["LASTAPPINFO"]);
            Assert.Equal(Tuple.Create("7,1,0,", true), fields["DEFAULTALGOVER"]);
            Assert.Equal(Tuple.Create("1234.5", false), fields["CUMCHARGERAHRETURNED"]);
            Assert.Equal(Tuple.Create("321", true), fields["CUMCHARGECYCLECOUNT"]);
            // A dump that ends inside the last value's CRC still gives that value, with a bad CRC.
            fields = Decode("NvsRead.bin", MakeNvsRead(0).Take(67).ToArray());
            Assert.Equal(Tuple.Create("321", false), fields["CUMCHARGECYCLECOUNT"]);
            // CRC16-CCITT with initial value 0 gives 0x31C3 for "123456789".
            Assert.Equal(0x31C3, new CCalcCRC().CRC_crc16_ccitt(Encoding.ASCII.GetBytes("123456789"), 9));
        }

        [Fact]
        public void NvsCobsFileDecodesByParamNumber() {
            var fields = Decode("NvsCobs.bin", MakeNvsCobs());
            Assert.Equal(Tuple.Create("83|78|49|50|51|52|53|54|55|56", true), fields["SMPSERIALNUM"]);
            Assert.Equal(Tuple.Create("1,2,3,4,", true), fields["LASTAPPINFO"]);
            Assert.Equal(Tuple.Create("1234.5", true), fields["CUMCHARGERAHRETURNED"]);
            Assert.Equal(Tuple.Create("321", true), fields["CUMCHARGECYCLECOUNT"]);
        }

        [Fact]
        public void SharedDefinitionsFromTheirOwnDataBlockDecodeTheParamsThatReferToThem() {
            string mapPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(mapPath, SharedDefinitionsMap);
            // Param 6 holds 1, the second item of the enum.
            byte[] nvsCobs = MakeNvsCobs().Concat(Cobs.Encode(new byte[] { 6, 0, 1 })).Concat(new byte[] { 0 }).ToArray();
            var fields = Decode("NvsCobs.bin", nvsCobs, mapPath);
            // The APPINFO record reads only the Major field at offset 0 and the Build field at
            // offset 3, so bytes 1, 2, 3, 4 give "1,4,".
            Assert.Equal(Tuple.Create("1,4,", true), fields["LASTAPPINFO"]);
            Assert.Equal(Tuple.Create("Release 1", true), fields["RELEASE"]);
            Assert.Equal(Tuple.Create("321", true), fields["CUMCHARGECYCLECOUNT"]);
        }
    }
}
