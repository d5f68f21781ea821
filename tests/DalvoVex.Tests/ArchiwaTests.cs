/*
 * Drives Archiwa against a scripted LicznikNaPorcie meter on COM7, checking both the parsed record
 * text and the exact order of requests the meter received. Shared scripts (Ilosci, Metrologia,
 * Dobowe, Pamiec) are built here and reused, and Polacz gives each test an Archiwa bound to the
 * same port. Configuration is read before records, because record analysis takes its sizes and
 * units from the capacity and metrology replies. The results are then inspected through the
 * parallel sRekord, snRekord and sjRekord arrays.
 */
using System;
using System.Linq;
using DalvoVex;
using Xunit;
using static DalvoVex.Tests.Rekordy;

namespace DalvoVex.Tests
{
    /// <summary>Reading the meter's archives with Archiwa, through the stand-in meter on port COM7.</summary>
    public class ArchiwaTests
    {
        /// <summary>
        /// Base day for every timestamp in the scripts. Daily record n is dated n days after it,
        /// and the failure and threshold records add hours to it.
        /// </summary>
        internal static readonly DateTime Dzien = new DateTime(2026, 12, 11);
        /// <summary>
        /// One row of ten values per daily record, row n for record n. The asserts read index 0 as
        /// instantaneous power, and index 7 divided by 100 as "Temp. zas. średnia", so 7012 in row
        /// 0 becomes 70.12 shown to one decimal.
        /// </summary>
        internal static readonly int[][] Pola = {
            new[] { 125, 250, 705, 452, 253, 120, 240, 7012, 4498, 2514 },
            new[] { 130, 260, 710, 450, 260, 128, 252, 7050, 4510, 2540 },
            new[] { 118, 236, 698, 455, 243, 122, 244, 6990, 4520, 2470 } };

        // Counts: 10 metrology changes, 20 user changes, 3 failures, 40 events, 12 settlement, 5 yearly,
        // 24 monthly, 3 daily, 90 hourly, 100 minute, 110 tariff.
        internal const string Ilosci = "61 = 00 0A00 1400 0300 2800 0C00 0500 1800 0300 5A00 6400 6E00\n";
        // Heat in Wh, multiplier 1: kWh and kW, flow and volume in hundredths, temperatures in tenths
        // (instantaneous) and hundredths (averages).
        internal const string Metrologia = "51 00 = 00 09 02 8A E803 19000000\n";

        /// <summary>
        /// Three daily-archive replies for records 0 to 2. wersja0 swaps the version byte from 10
        /// to 00 and is also passed on to Okresowy.
        /// </summary>
        internal static string Dobowe(bool wersja0 = false) => string.Concat(Enumerable.Range(0, 3).Select(n =>
            $"60 07 {Le(n, 2)} = {(wersja0 ? "00" : "10")} {Okresowy(n, Dzien.AddDays(n), Pola[n], wersja0)}\n"));

        /// <summary>
        /// The full reply script for a periodic read: counts, capacity configuration, circuit 0
        /// metrology and the daily records. With wersja0 the 5A reply's version byte also becomes
        /// 00; otherwise the Replace leaves the text unchanged.
        /// </summary>
        internal static string Pamiec(bool wersja0 = false) => Ilosci + FaunProtokolKonfiguracjaTests.Pojemnosci.Replace("5A = 10", wersja0 ? "5A = 00" : "5A = 10")
            + Metrologia + Dobowe(wersja0);

        /// <summary>
        /// Port 7 matches the COM7 that each test's LicznikNaPorcie uses, so every test must create
        /// its meter under that name.
        /// </summary>
        internal static Archiwa Polacz()
        {
            var archiwa = new Archiwa();
            archiwa.UstawPortCom(7, 5, 0, false, false);
            archiwa.UstawCzasCzekania(500);
            return archiwa;
        }

        [Fact]
        public void OkresDobowyWJednejSesji()
        {
            // Record 1 is missing between present ones.
            using var licznik = new LicznikNaPorcie(string.Join("\n", Pamiec().Split('\n').Where(l => !l.StartsWith("60 07 01"))), "COM7");
            var archiwa = Polacz();
            // One call runs the whole session. The count of 3 below still includes the record
            // whose reply was removed.
            Assert.Equal(0, archiwa.OdczytArchiwumOkresowego(0, 3, 7));
            Assert.Equal(3, archiwa.IloscOdczytanychRekordow);
            // Requests go in this order: counts, capacities, circuit 0 metrology, then one request
            // per record, the missing record 1 included.
            Assert.Equal(new[] { "61", "5A", "51 00", "60 07 00 00", "60 07 01 00", "60 07 02 00" }, licznik.Zapytania);
            // The first record analysed is checked against the daily archive's capacity (3).
            for (int n = 2; n >= 0; n--)
            {
                // Record 1 had no reply, so its analysis returns -4 and the loop skips reading its
                // arrays; records 2 and 0 analyse to 0.
                Assert.Equal(n == 1 ? -4 : 0, archiwa.AnalizaRekorduArchiwumOkresowego(n, 7));
                if (n == 1)
                    continue;
                // The three arrays line up, except that each unit sits one index after its value:
                // s[12] pairs with jednostki[13], and s[23] with jednostki[24].
                string[] s = archiwa.sRekord(), nazwy = archiwa.snRekord(), jednostki = archiwa.sjRekord();
                Assert.Equal(n.ToString(), s[0]);
                Assert.Equal(Dzien.AddDays(n).ToShortDateString(), s[1]);
                // Six bytes of energy: the whole part, then four digits of the second part.
                Assert.Equal(("Energia główna", "50000000", "kWh"), (nazwy[12], s[12], jednostki[13]));
                Assert.Equal(("Moc chwilowa", Pola[n][0].ToString(), "kW"), (nazwy[23], s[23], jednostki[24]));
                Assert.Equal(("Temp. zas. średnia", (Pola[n][7] / 100.0).ToString("f1")), (nazwy[30], s[30]));
            }
            // iRekord holds the eleven counts from Ilosci, in the order its comment lists them.
            Assert.Equal(new[] { 10, 20, 3, 40, 12, 5, 24, 3, 90, 100, 110 }, archiwa.iRekord);
            Assert.Equal(-1, archiwa.AnalizaRekorduArchiwumOkresowego(0, 3));
        }

        [Fact]
        public void BrakRekorduDajeKodBleduIKolejnyRekordSieCzyta()
        {
            using var licznik = new LicznikNaPorcie(Pamiec(), "COM7");
            var archiwa = Polacz();
            // Typ selects the daily archive before the stepwise reads, which then run the capacity
            // and metrology reads before any record.
            archiwa.Typ(7);
            Assert.Equal(0, archiwa.OdczytKonfiguracjiPojemnosciArchiwow(false));
            Assert.Equal(0, archiwa.OdczytKonfiguracjiMetrologicznejObiegu(0, false));
            // Record 3 is past the three scripted records, so the read returns -1 and OstatniBlad
            // holds the Polish no-data text.
            Assert.Equal(-1, archiwa.OdczytRekorduArch(3, false));
            Assert.Contains("Brak danych", archiwa.OstatniBlad);
            // A failed read does not stop the next one: record 2 reads with 0, and its first field
            // is its number.
            Assert.Equal(0, archiwa.OdczytRekorduArch(2, true));
            Assert.Equal("2", archiwa.sRekord()[0]);
        }

        [Fact]
        public void RekordKazdegoTypuArchiwum()
        {
            // Metrology change (v1): HASP id, change kind 21, the mass volume of converter 2.
            string hasp = Convert.ToHexString("ABCDEFGH".Reverse().Select(c => (byte)c).ToArray()).PadLeft(96, '0');
            string zmianaMetro = Le(7, 4) + Czas(Dzien) + hasp + Le(1000, 4) + Le(0, 4) + "01" + "15" + new string('0', 2 * 60);
            // Metrology change (v0, with its record CRC16): change kind 21, 1.234 m3 of converter 1's volume.
            string zmianaMetro0 = ZCrc(Le(6, 4) + Czas(Dzien) + new string('0', 96) + Le(1000, 4) + Le(0, 4) + "00" + "15" + "0000"
                + new string('0', 64) + Le(1234, 4) + "0000" + "00" + Le(25, 4) + "00");
            // User change (v1) of communication module 1 (two pulse outputs): main energy, code 0.
            string zmianaUzytk = Le(8, 4) + Czas(Dzien) + "02" + "00" + "0C" + "5000" + new string('0', 38) + "01" + "45" + new string('0', 40);
            // Events (v0, with its record CRC16): codes 1 and 128.
            string zdarzenie = ZCrc(Le(9, 4) + Czas(Dzien) + Le(1000, 4) + Le(129, 4));
            // Threshold (v1): tariff 2 exceeded from 10:00 to 12:00.
            string progowe = Le(11, 4) + Czas(Dzien.AddHours(12)) + Czas(Dzien.AddHours(10)) + "01" + new string('0', 2 * 36);
            // Circuit 0 reports GJ with multiplier 0, circuit 1 GCAL with multiplier 2.
            using var licznik = new LicznikNaPorcie(FaunProtokolKonfiguracjaTests.Pojemnosci + "51 00 = 00 09 00 82 E803 19000000\n51 01 = 00 09 01 92 E803 19000000\n"
                + $"60 00 00 00 = 10 {zmianaMetro}\n60 00 01 00 = 00 {zmianaMetro0}\n60 01 00 00 = 10 {zmianaUzytk}\n60 03 00 00 = 00 {zdarzenie}\n"
                + $"60 0A 00 00 = 10 {progowe}\n60 0B 00 00 = 10 {progowe}\n", "COM7");
            var archiwa = Polacz();
            Assert.Equal(0, archiwa.OdczytKonfiguracjiMetrologicznejObiegu(0, false));

            // The pulse output units follow the energy unit and multiplier that the metrology read
            // set: GJ, then GCAL.
            archiwa.Typ(1);
            Assert.Equal(0, archiwa.OdczytRekorduArch(0, false));
            // With circuit 0 metrology loaded, module 1's pulse output reads 0,1 MJ/imp; after the
            // circuit 1 read, the same record gives 0,01 Gcal/imp.
            Assert.Equal(("Konf. modułu komunikacyjnego 1", "Energia główna", "0,1 MJ/imp"), (archiwa.sRekord()[5], archiwa.sRekord()[7], archiwa.sRekord()[8]));
            Assert.Equal(0, archiwa.OdczytKonfiguracjiMetrologicznejObiegu(1, false));
            Assert.Equal(0, archiwa.OdczytRekorduArch(0, false));
            Assert.Equal("0,01 Gcal/imp", archiwa.sRekord()[8]);

            // The change record sets the units from its own bytes.
            archiwa.Typ(0);
            Assert.Equal(0, archiwa.OdczytRekorduArch(0, false));
            Assert.Equal(("7", "ABCDEFGH", "Objętość masowa przetwornika 2"), (archiwa.sRekord()[0], archiwa.sRekord()[3], archiwa.sRekord()[7]));
            Assert.Equal("ton", archiwa.sjRekord()[25]);
            Assert.Equal(0, archiwa.OdczytRekorduArch(1, false));
            // The volume 1234 in the v0 record is shown as 1.234, with the unit m3.
            Assert.Equal(("Objętość przetwornika 1", "1.234", "m3"), (archiwa.sRekord()[6], archiwa.sRekord()[20], archiwa.sjRekord()[21]));

            archiwa.Typ(3);
            Assert.Equal(0, archiwa.OdczytRekorduArch(0, false));
            // The v0 event record lists both codes joined by a comma and reports its CRC16 as
            // valid.
            Assert.Equal(("1,128", "CRC OK"), (archiwa.sRekord()[4], archiwa.sRekord()[6]));
            // Filter 1 drops code 1, so only 128 remains in the same field.
            archiwa.UstawFiltrKodowZdarzen(1);
            Assert.Equal(0, archiwa.OdczytRekorduArch(0, false));
            Assert.Equal("128", archiwa.sRekord()[4]);

            archiwa.Typ(10);
            Assert.Equal(0, archiwa.OdczytRekorduArch(0, false));
            // s[2] is the 10:00 start, and s[3] shows tariff 2 although the record stores 01.
            Assert.Equal(("11", Dzien.AddHours(10).ToString(), "2"), (archiwa.sRekord()[0], archiwa.sRekord()[2], archiwa.sRekord()[3]));
            archiwa.Typ(11);
            Assert.Equal(0, archiwa.OdczytRekorduArch(0, true));
            // Archive 11 reads the same bytes; s[1] is the 12:00 end time.
            Assert.Equal(Dzien.AddHours(12).ToString(), archiwa.sRekord()[1]);
        }

        [Fact]
        public void ArchiwumAwariiIKolejnoscPojawieniaUstapienia()
        {
            // Record 0 is the newest: code 2 appeared at 8:00 and cleared at 10:00; code 4 appeared later.
            using var licznik = new LicznikNaPorcie(Metrologia
                + $"60 02 02 00 = 10 {Awaria(1, Dzien.AddHours(8), 0x0002, 0)}\n"
                + $"60 02 01 00 = 10 {Awaria(2, Dzien.AddHours(10), 0, 0x0002)}\n"
                + $"60 02 00 00 = 10 {Awaria(3, Dzien.AddHours(30), 0x0004, 0)}\n", "COM7");
            var archiwa = Polacz();
            Assert.Equal(0, archiwa.OdczytKonfiguracjiMetrologicznejObiegu(0, false));
            archiwa.Typ(2);
            // Clears the collected failure records before the three reads fill indexes 0 to 2 of
            // sRekordAwarii.
            archiwa.CzyscRekordyAwarii();
            for (int n = 0; n < 3; n++)
                Assert.Equal(0, archiwa.OdczytRekorduArch(n, n == 2));
            // Record 0 holds the newest entry, number 3 with code 4 and P; record 1 clears code 2
            // and is marked U.
            Assert.Equal(("3", "4", "P"), (archiwa.sRekordAwarii(0)[0], archiwa.sRekordAwarii(0)[10], archiwa.sRekordAwarii(0)[11]));
            Assert.Equal(("2", "U"), (archiwa.sRekordAwarii(1)[10], archiwa.sRekordAwarii(1)[11]));
            Assert.Equal("1", archiwa.sjRekordAwarii(1)[0]);

            for (int raz = 0; raz < 2; raz++)
            {
                // Sorting twice gives the same five rows, so repeating the sort does not add to
                // the earlier result.
                Assert.Equal(5, archiwa.SortowanieArchAwarii());
                Assert.Equal(5, archiwa.IloscRekordowAwariiSort);
                Assert.Equal(new[] { "---" }, archiwa.sRekordAwariiSort(0));
                // Row 0 holds only "---", and row 1 is record 3, still active, with "---" as its
                // duration.
                Assert.Equal(("3", "---"), (archiwa.sRekordAwariiSort(1)[0], archiwa.sRekordAwariiSort(1)[12]));
                Assert.Equal("2", archiwa.sRekordAwariiSort(3)[0]);
                // Row 4 is record 1: code 2 appeared at 8:00 and cleared at 10:00, which gives a
                // two-hour duration.
                Assert.Equal(("1", TimeSpan.FromHours(2).ToString()), (archiwa.sRekordAwariiSort(4)[0], archiwa.sRekordAwariiSort(4)[12]));
            }
            // Past the last sorted row the accessor returns null rather than throwing.
            Assert.Null(archiwa.sRekordAwariiSort(5));
        }

        [Fact]
        public void OdczytyKonfiguracjiPoStronieArchiwow()
        {
            using var licznik = new LicznikNaPorcie(Pamiec() + "56 01 = 00 C4090000 AB 01 B80B0000 D2040000 37020000 03\n" + FaunProtokolOdczytTests.Czas, "COM7");
            var archiwa = Polacz();
            archiwa.UstawAdresowanie(2, 0x78, 0x56, 0x34, 0x12);
            // Fills iRekord from the counts reply; index 7 is the daily archive's 3.
            Assert.Equal(0, archiwa.OdczytIlosciRekordowArch(false));
            Assert.Equal(3, archiwa.iRekord[7]);
            archiwa.Typ(7);
            Assert.Equal(0, archiwa.OdczytKonfiguracjiPojemnosciArchiwow(false));
            // After the capacity read, the mask reports a 116-byte daily record.
            Assert.Equal(116, archiwa.maska.RozmiaRekordu);
            Assert.Equal(0, archiwa.OdczytKonfiguracjiMetrologicznejObiegu(0, false));
            // Reads the user configuration of circuit 1 from the 56 01 reply added to the script.
            Assert.Equal(0, archiwa.OdczytKonfiguracjiUzytkownikaObiegu(1, false));
            Assert.Equal(0, archiwa.OdczytCzasu(true));
            // OdczytCzasu(true) has closed the port: this process holds no descriptor of the pty.
            string pty = new System.IO.FileInfo(licznik.Port).LinkTarget;
            Assert.DoesNotContain(System.IO.Directory.GetFiles("/proc/self/fd"), fd => new System.IO.FileInfo(fd).LinkTarget == pty);
            // No record requests appear here: 56 01 comes from the user configuration read and 55
            // from the time read.
            Assert.Equal(new[] { "61", "5A", "51 00", "56 01", "55" }, licznik.Zapytania);
            System.IO.Directory.CreateDirectory("dll");
            // Zamknij returns 0 even though OdczytCzasu(true) has already closed the port.
            Assert.Equal(0, archiwa.Zamknij());
        }
    }
}
