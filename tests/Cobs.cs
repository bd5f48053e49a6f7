using System.Collections.Generic;

namespace Tests
{
    // Byte stuffing as the chargers write it: each code byte n is followed by n-1 non-zero bytes
    // and stands for a zero after them (0xFF: no zero); the frame itself holds no zero.
    static class Cobs
    {
        public static byte[] Encode(byte[] data) {
            List<byte> output = new List<byte>();
            List<byte> block = new List<byte>();
            foreach (byte b in data) {
                if (b != 0) {
                    block.Add(b);
                }
                if (b == 0 || block.Count == 254) {
                    output.Add((byte)(block.Count + 1));
                    output.AddRange(block);
                    block.Clear();
                }
            }
            output.Add((byte)(block.Count + 1));
            output.AddRange(block);
            return output.ToArray();
        }
    }
}
