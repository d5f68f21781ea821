using System;
using System.Linq;

namespace DalvoVex.Tests
{
    /// <summary>Memory-file lines of archive records, built field by field (values little-endian).</summary>
    static class Rekordy
    {
        public static string Le(long wartosc, int bajty) =>
            string.Concat(Enumerable.Range(0, bajty).Select(i => ((wartosc >> (8 * i)) & 0xFF).ToString("X2")));

        public static string Czas(DateTime czas) => Le((long)(czas - new DateTime(1970, 1, 1)).TotalSeconds, 4);

        static string Zera(int bajty) => new string('0', 2 * bajty);

        /// <summary>A record with its CRC16 (low byte first), as the version 0 layouts end.</summary>
        public static string ZCrc(string hex)
        {
            byte[] b = Convert.FromHexString(hex);
            return hex + Le(CRC.crc16(b, 0, b.Length), 2);
        }

        /// <summary>
        /// A periodic record: number, time, 1000 h of work, no extra counters, energy 5000, volume 300,
        /// then the ten 2-byte fields of mask 0x3FF (instantaneous power, flow, supply, return, difference,
        /// then the five averages). Version 1: 94 bytes before the fields and 2 after; version 0: 72
        /// bytes before them and the record CRC16 after.
        /// </summary>
        public static string Okresowy(int nr, DateTime czas, int[] pola, bool wersja0 = false)
        {
            string poczatek = Le(nr, 4) + Czas(czas) + Le(1000, 4) + Zera(4) + Zera(16);
            string wartosci = string.Concat(pola.Select(p => Le(p, 2)));
            if (wersja0)
                return ZCrc(poczatek + Zera(2) + Zera(4) + Zera(2) + Le(5000, 4) + Le(300, 4) + Zera(24) + wartosci);
            return poczatek + Zera(10) + Le(5000, 6) + Le(300, 4) + Zera(12) + Zera(30) + wartosci + Zera(2);
        }

        /// <summary>A failure record (version 1): error codes before and after the failure.</summary>
        public static string Awaria(int nr, DateTime czas, int kodPo, int kodPrzed) =>
            Le(nr, 4) + Czas(czas) + Le(2000, 4) + Le(5, 4) + "00" + Le(kodPo, 2) + Le(kodPrzed, 2) + Zera(40);
    }
}
