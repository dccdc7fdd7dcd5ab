/*
 * Computes CRC-32 checksums over a slice of a byte array, using the reflected polynomial
 * 0xEDB88320 and a 256-entry lookup table built on first use.
 */
using UnityEngine;

namespace DataStreamDemo
{
    static class Util
    {
        /// <summary>
        /// Stays null until the first CalculateCrc call fills it, and is then shared by all later
        /// calls.
        /// </summary>
        private static uint[] crcLookupTable;

        public static uint CalculateCrc(byte[] buffer, int offset, int length)
        {
            uint crc = 0xFFFFFFFF;
            uint polynomial = 0xedb88320;

            // Lazily initialize the CRC lookup table
            if (crcLookupTable == null)
            {
                crcLookupTable = InitializeTable(polynomial);
            }

            for (int i = 0; i < length; ++i)
            {
                // For each byte, the register's low 8 bits XOR the byte pick a table entry, which
                // is XORed with the register shifted right by 8; nothing inverts the result, so
                // length 0 returns 0xFFFFFFFF.
                crc = (crc >> 8) ^ crcLookupTable[(buffer[offset + i] ^ crc) & 0xff];
            }
            return crc;
        }

        private static uint[] InitializeTable(uint polynomial)
        {
            uint[] table = new uint[256];

            for (int i = 0; i < 256; i++)
            {
                uint entry = (uint)i;
                for (int j = 0; j < 8; j++)
                {
                    if ((entry & 1) == 1)
                    {
                        entry = (entry >> 1) ^ polynomial;
                    }
                    else
                    {
                        entry >>= 1;
                    }
                }
                table[i] = entry;
            }

            return table;
        }
    }
}
