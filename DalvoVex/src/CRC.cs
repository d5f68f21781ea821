using System.Collections.Generic;

namespace DalvoVex
{
    /// <summary>
    /// Sumy kontrolne ramek licznika i bootloadera.
    /// crc8: CRC-8 (wielomian 0x07, start 0x00, bez odbicia, bez XOR na końcu) - nagłówek i dane ramki.
    /// crc16: CRC-16/MODBUS (wielomian 0x8005 odbity = 0xA001, start 0xFFFF, bez XOR na końcu) -
    /// rekordy archiwów i ramki bootloadera; wynik wysyłany młodszym bajtem naprzód.
    /// </summary>
    public static class CRC
    {
        /// <summary>
        /// CRC-8 z count bajtów bufora od indeksu start.
        /// </summary>
        public static byte crc8(byte[] buf, int start, int count)
        {
            byte crc = 0;
            for (int i = start; i < start + count; i++)
            {
                crc ^= buf[i];
                for (int b = 0; b < 8; b++)
                    crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            }
            return crc;
        }

        /// <summary>
        /// CRC-16/MODBUS z count bajtów bufora (tablicy lub listy) od indeksu start.
        /// </summary>
        public static ushort crc16(IList<byte> buf, int start, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = start; i < start + count; i++)
            {
                crc ^= buf[i];
                for (int b = 0; b < 8; b++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }
    }
}
