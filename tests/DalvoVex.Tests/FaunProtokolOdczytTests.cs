/*
 * Reads the meter's factory data and clock through FaunProtokol. The meter is a LicznikNaPorcie
 * whose memory pairs request codes with hex replies, and the test checks the decoded parameters.
 * Each read fills faun.parametryOdczyt afresh, with error text at index 0 and values from index 1.
 * The meter lists every request code it gets in Zapytania. The command tests reuse Polacz and
 * Licznik.
 */
using System;
using System.IO.Ports;
using DalvoVex;
using Xunit;

namespace DalvoVex.Tests
{
    /// <summary>Factory data and clock reads through the stand-in meter.</summary>
    public class FaunProtokolOdczytTests
    {
        // 0x50: production date 2025-03-15, serial 0x12345678, "Mar 10 2025", "14:30:00", version 10203,
        // PCB 3, variant 0, uC id (its two low bytes are the FLASH size 0x8000), 1 MiB, 256 B pages.
        internal const string DaneFabryczne = "50 = 00 00C3D467 78563412 4D61722031302032303235 00 31343A33303A3030 00 DB27 03 00 0080010203040506 00001000 00010000\n";
        // 0x55: 2026-12-14 12:30:00, automatic DST 1.
        internal const string Czas = "55 = 00 48E11F6B 01\n";

        /// <summary>
        /// Fixes the session at 9600 baud and even parity, so only encryption differs between the
        /// tests.
        /// </summary>
        internal static FaunProtokol Polacz(LicznikNaPorcie licznik, bool szyfrowanie = false) =>
            new FaunProtokol(licznik.Port, 9600, Parity.Even, 1000, szyfrowanie, false);

        /// <summary>
        /// Returns the meter with the protocol so the caller can dispose the meter in a using
        /// block.
        /// </summary>
        internal static (LicznikNaPorcie, FaunProtokol) Licznik(string pamiec)
        {
            var licznik = new LicznikNaPorcie(pamiec);
            return (licznik, Polacz(licznik));
        }

        /// <summary>
        /// The plain and the encrypted test both use this check, so both must decode the same reply
        /// to the same values.
        /// </summary>
        static void SprawdzDaneFabryczne(FaunProtokol faun)
        {
            Assert.Equal(0, faun.OdczytDanychFabrycznych());
            var p = faun.parametryOdczyt;
            Assert.Equal("Data produkcji", p[1].nazwa);
            Assert.Equal(new DateTime(2025, 3, 15).ToShortDateString(), p[1].sWartosc);
            Assert.Equal("12345678", p[2].sWartosc);
            Assert.Equal("Mar 10 2025", p[3].sWartosc);
            Assert.Equal("14:30:00", p[4].sWartosc);
            // Version 10203 splits into 1, 02 and 03.
            Assert.Equal("1.02.03", p[5].sWartosc);
            Assert.Equal(3, p[6].iWartosc);
            Assert.Equal("standard", p[7].sWartosc);
            // The eight uC id bytes 00 80 01 through 06 come back as hex in reverse order.
            Assert.Equal("0605040302018000", p[8].sWartosc);
            Assert.Equal(("1048576", "B"), (p[9].sWartosc, p[9].jednostka));
            Assert.Equal(256, p[10].iWartosc);
            Assert.Equal(("Rozmiar FLASH", 0x8000), (p[11].nazwa, p[11].iWartosc));
        }

        [Fact]
        public void DaneFabryczneICzas()
        {
            // The factory data reply carries 256 data bytes or more, so its length takes two bytes.
            using var licznik = new LicznikNaPorcie(DaneFabryczne.TrimEnd() + new string('0', 460) + "\n" + Czas);
            var faun = Polacz(licznik);
            SprawdzDaneFabryczne(faun);
            Assert.Equal(0, faun.OdczytCzasu());
            Assert.Equal(new DateTime(2026, 12, 14, 12, 30, 0), faun.parametryOdczyt[1].Wartosc);
            Assert.Equal(1, faun.parametryOdczyt[2].iWartosc);
            Assert.Equal(new[] { "50", "55" }, licznik.Zapytania);
        }

        [Fact]
        public void DaneFabryczneSzyfrowaneIZAdresem4Bajtowym()
        {
            using var licznik = new LicznikNaPorcie(DaneFabryczne);
            var faun = Polacz(licznik, szyfrowanie: true);
            // The four-byte address is the serial 0x12345678 low byte first, as in the factory
            // data.
            faun.UstawAdresowanie(2, new byte[] { 0x78, 0x56, 0x34, 0x12 });
            SprawdzDaneFabryczne(faun);
            Assert.Equal(new[] { "50" }, licznik.Zapytania);
        }

        [Fact]
        public void NieznanyOdczytDajeKodBleduLicznika()
        {
            using var licznik = new LicznikNaPorcie(Czas);
            var faun = Polacz(licznik);
            // The memory holds no reply for 0x50, so the read gives -4 and puts its message at
            // index 0.
            Assert.Equal(-4, faun.OdczytDanychFabrycznych());
            Assert.Equal("Brak danych w odpowiedzi", faun.parametryOdczyt[0].sWartosc);
        }
    }
}
