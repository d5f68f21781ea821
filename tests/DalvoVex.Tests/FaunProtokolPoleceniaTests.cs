/*
 * Drives FaunProtokol's write, calibration, test and session commands against a LicznikNaPorcie.
 * It checks the decoded replies and the exact request frames that Zapytania records, as hex bytes
 * after the command code. Multi-byte numbers go out low byte first, and Le and Sekundy rebuild the
 * expected clock frame that way. A command with a refused argument returns -1 without sending, so
 * it never appears in Zapytania. Settings for addressing, encryption, the opto head, language and
 * logging hold for every later call on the same object.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DalvoVex;
using Xunit;

namespace DalvoVex.Tests
{
    /// <summary>Clock, calibration, service commands, tests of the meter and the session settings of FaunProtokol.</summary>
    public class FaunProtokolPoleceniaTests
    {
        /// <summary>
        /// Counts seconds since 1970-01-01 with no time zone shift, cut down to an int.
        /// </summary>
        static int Sekundy(DateTime t) => (int)(t - new DateTime(1970, 1, 1)).TotalSeconds;
        /// <summary>
        /// Writes an int as four hex bytes in BitConverter order; the expected frames read as low
        /// byte first.
        /// </summary>
        static string Le(int v) => string.Join(" ", BitConverter.GetBytes(v).Select(b => b.ToString("X2")));

        [Fact]
        public void ZapisDanychFabrycznych()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("10 = 00\n");
            using (licznik)
            {
                // The production date takes the hour and minute of now.
                DateTime teraz = DateTime.Now;
                // The serial text 12345678 goes out as 78 56 34 12, 0x11223344 as 44 33 22 11 and
                // 0x55667788 as 88 77 66 55.
                Assert.Equal(0, faun.ZapisDanychFabrycznych("2025-03-15", "12345678", 0x11223344, 0x55667788, 3, 1));
                string zapytanie = licznik.Zapytania.Single();
                Assert.EndsWith(" 78 56 34 12 44 33 22 11 88 77 66 55 03 01", zapytanie);
                // Bytes one to four after the command code hold the production date as seconds
                // since 1970, read low byte first.
                int data = BitConverter.ToInt32(zapytanie.Split(' ').Skip(1).Take(4).Select(h => Convert.ToByte(h, 16)).ToArray());
                // The one-minute tolerance covers the minute turning between taking now and the
                // call.
                Assert.Equal(new DateTime(2025, 3, 15, teraz.Hour, teraz.Minute, 0), new DateTime(1970, 1, 1).AddSeconds(data), TimeSpan.FromMinutes(1));
            }
        }

        [Fact]
        public void ZegarIJegoKorekta()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("15 = 00\n1E = 00\n1F = 00\n5F = 00 A8610080\n");
            using (licznik)
            {
                Assert.Equal(0, faun.ZapisCzasu(2026, 12, 14, 12, 30, 0, true));
                Assert.Equal(0, faun.KalibracjaZegara());
                // 25000 is 0x61A8, sent as A8 61 00, and true sets the top byte to 80. The read of
                // the same bytes gives ujemny and 25000.
                Assert.Equal(0, faun.ZapisKorektyZegara(25000, true));
                Assert.Equal(0, faun.OdczytKorektyZegara());
                Assert.Equal(("ujemny", 25000), (faun.parametryOdczyt[1].sWartosc, faun.parametryOdczyt[2].iWartosc));
                // A correction below 25000 is refused and not sent.
                Assert.Equal(-1, faun.ZapisKorektyZegara(24999, false));
                // The clock frame is the seconds low byte first followed by 01 for the true flag.
                // The refused 24999 adds no entry.
                Assert.Equal(new[] { "15 " + Le(Sekundy(new DateTime(2026, 12, 14, 12, 30, 0))) + " 01", "1E", "1F A8 61 00 80", "5F" },
                    licznik.Zapytania);
            }
        }

        [Fact]
        public void RejestrPrzelicznika()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("1B = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.ZapisRejestruPrzelicznika(3, 1, 123456));
                // 123456 is 0x0001E240, sent as 40 E2 01 00; the 3 and the 1 come out together as
                // 0x83.
                Assert.Equal("1B 83 40 E2 01 00", licznik.Zapytania.Single());
            }
        }

        [Fact]
        public void KalibracjaPomiaruTemperatury()
        {
            // Mode 0 gets an empty reply, and mode 1 reads five two-byte words.
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("25 00 = 00\n25 01 = 00 0000 FEFF FDFF E803 0100\n");
            using (licznik)
            {
                Assert.Equal(0, faun.KalibracjaPomiaruTemp(0));
                Assert.Equal(0, faun.KalibracjaPomiaruTemp(1));
                // E803 read low byte first is 1000, and 0100 is 1. The first three words come back
                // as text.
                Assert.Equal(new[] { "kalibracja trwa", "zwarty", "rozwarty", "1000", "1" }, (string[])faun.parametryOdczyt[1].Wartosc);
                // Mode 2 gives -1 and is not sent.
                Assert.Equal(-1, faun.KalibracjaPomiaruTemp(2));
                Assert.Equal(new[] { "25 00", "25 01" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void TestyLicznika()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("20 = 00 04\n24 00 = 00 3412 7856\n24 01 = 00\n68 = 00 05\n69 = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.TestPamieci());
                Assert.Equal(("Wynik testu", 4), (faun.parametryOdczyt[1].nazwa, faun.parametryOdczyt[1].iWartosc));
                Assert.Equal(0, faun.TestPrzyciskow(0));
                // 3412 and 7856 read low byte first are 0x1234 and 0x5678.
                Assert.Equal((0x1234, 0x5678), (faun.parametryOdczyt[1].iWartosc, faun.parametryOdczyt[2].iWartosc));
                Assert.Equal(0, faun.TestPrzyciskow(1));
                // Operation 1 has an empty reply, so only index 0 is left.
                Assert.Single(faun.parametryOdczyt);
                // An operation it does not know is refused and not sent.
                Assert.Equal(-1, faun.TestPrzyciskow(3));
                Assert.Equal(0, faun.OdczytStanuCzujnikow());
                Assert.Equal(new[] { "zwarta", "otwarta", "zamknieta" }, faun.parametryOdczyt.Skip(1).Select(p => p.sWartosc));
                Assert.Equal(0, faun.konfiguracjaTrybuTestowaniaMetrologii(1));
                // Mode 2 gives -4 and adds no request to the list.
                Assert.Equal(-4, faun.konfiguracjaTrybuTestowaniaMetrologii(2));
                Assert.Equal(new[] { "20", "24 00", "24 01", "68", "69 01" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void BezpieczenstwoIOprogramowanie()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("1C = 00\n65 01 = 00 CDAB\n21 = 00\n");
            using (licznik)
            {
                // The 16-byte key goes out in reverse byte order.
                Assert.Equal(0, faun.ZapisKluczaKrypto("000102030405060708090A0B0C0D0E0F"));
                Assert.Equal(0, faun.OdczytCRC16programu(1));
                // The reply CDAB read low byte first gives ABCD.
                Assert.Equal("ABCD", faun.parametryOdczyt[1].sWartosc);
                Assert.Equal(0, faun.uruchomienieTrybuBootowaniaUC(1, 2, 10111));
                Assert.Equal(new[] { "1C 0F 0E 0D 0C 0B 0A 09 08 07 06 05 04 03 02 01 00", "65 01", "21 01 00 00 00 02 00 00 00" },
                    licznik.Zapytania);
            }
        }

        [Fact]
        public void ObslugaAwariiIArchiwow()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("22 = 00\n26 = 00\n28 = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.konfiguracjaWykrywaniaAwarii(1));
                // Flags 0 and 9 of the sixteen pack into two bytes, lowest flag first, giving 01
                // and 02.
                Assert.Equal(0, faun.kasowanieKoduBledow(1, Enumerable.Range(0, 16).Select(i => i == 0 || i == 9).ToArray()));
                Assert.Equal(0, faun.kasowanieRekordowArchiwum(4));
                Assert.Equal(new[] { "22 01", "26 01 01 02", "28 04" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void EksportIOptozlacze()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("6A = 00 01\n2A = 00\n2B = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.OdczytEksportu());
                // A reply byte of 01 reads as enabled.
                Assert.Equal(("Tryb eksportowy", "Włączony"), (faun.parametryOdczyt[1].nazwa, faun.parametryOdczyt[1].sWartosc));
                // false goes out as 00.
                Assert.Equal(0, faun.ZapisEksportu(false));
                Assert.Equal(0, faun.AktywacjaOptoNaOkreslonyCzas());
                Assert.Equal(new[] { "6A", "2A 00", "2B" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void SurowaRamka()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("7E 4D 16 6E = 00\n");
            using (licznik)
            {
                // Mode 1, address 5, one length byte; the data needs stuffing.
                // The fixed test frame is not a frame the meter takes: nothing comes back before the timeout.
                Assert.StartsWith("\nPobieranie danych zakończone (", faun.test());
                Assert.Equal(0, faun.PolecenieWyslij(0x12, 5, 4, new byte[] { 0x7E, 0x4D, 0x16, 0x6E }));
                // A length of 5 over a three-byte array gives -1, while 3 over three bytes gives
                // 0.
                Assert.Equal(-1, faun.kodowanieRamki(new byte[3], 5));
                Assert.Equal(0, faun.kodowanieRamki(new byte[] { 0x4D, 0x02, 0x01 }, 3));
                // Only the PolecenieWyslij bytes are recorded as a request; test() and
                // kodowanieRamki add none.
                Assert.Equal(new[] { "7E 4D 16 6E" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void UstawieniaSesji()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik(FaunProtokolOdczytTests.Czas);
            using (licznik)
            {
                // Address mode 1 with 0x2A, and then encryption and the opto head, apply to the
                // next read.
                faun.UstawAdresowanie(1, 0x2A);
                faun.UstawSzyfrowanieiOpto(true, true);
                // The head is woken when the line has been idle for 260 characters.
                System.Threading.Thread.Sleep(100);
                var czas = Stopwatch.StartNew();
                Assert.Equal(0, faun.OdczytCzasu());
                // A wait of more than two seconds shows that the wake-up ran before the request.
                Assert.True(czas.ElapsedMilliseconds > 2000);
                Assert.Equal(new DateTime(2026, 12, 14, 12, 30, 0), faun.parametryOdczyt[1].Wartosc);

                faun.UstawSzyfrowanieiOpto(false, false);
                faun.UstawJezyk("en");
                // The log is deleted first so the Exists checks reflect only the calls that
                // follow.
                File.Delete("Log.txt");
                faun.Logi = false;
                // The memory has no 0x50 reply, and with English set the error text comes back in
                // English.
                Assert.Equal(-4, faun.OdczytDanychFabrycznych());
                Assert.Equal("Incorrect response format (frame with no data field)", faun.parametryOdczyt[0].sWartosc);
                Assert.False(File.Exists("Log.txt"));
                faun.Logi = true;
                Assert.Equal(0, faun.OdczytCzasu());
                Assert.True(File.Exists("Log.txt"));
                // A log file that cannot be written does not stop the read.
                File.Delete("Log.txt");
                // A directory named Log.txt keeps the log file from being written.
                Directory.CreateDirectory("Log.txt");
                Assert.Equal(0, faun.OdczytCzasu());
                Directory.Delete("Log.txt");
                // The failed 0x50 read is still recorded between the clock reads.
                Assert.Equal(new[] { "55", "50", "55", "55" }, licznik.Zapytania);
            }
        }
    }
}
