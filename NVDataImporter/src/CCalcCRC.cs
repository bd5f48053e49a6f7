/*
 * Computes a 16-bit CRC over the first uLen bytes of dataBuf, most significant bit first, using
 * polynomial 0x1021, a zero starting value and no final XOR, so uLen 0 returns 0.
 */
using System;

namespace NVDataImporter
{
    public class CCalcCRC
    {
        public CCalcCRC()
        {
        }

        public UInt16 CRC_crc16_ccitt(byte[] dataBuf, UInt16 uLen)
        {
            UInt16 wCRC = 0x0000;
            int i = 0;
            while (uLen-- > 0)
            {
                wCRC ^= (ushort)(dataBuf[i++] << 8);
                for (UInt16 j = 0; j < 8; j++)
                {
                    if ((wCRC & 0x8000) > 0)
                        wCRC = (ushort)((wCRC << 1) ^ 0x1021);
                    else
                        wCRC = (ushort)(wCRC << 1);
                }
            }

            return wCRC;
        }
    }
}
