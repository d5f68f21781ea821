using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalvoVex;
using Xunit;

namespace DalvoVex.Tests
{
    /// <summary>The configuration reads and writes of FaunProtokol, one area a test, through the stand-in meter.</summary>
    public class FaunProtokolKonfiguracjaTests
    {
        // 0x5A, v1: capacities in sectors 2,1,2,8,16,4,1,1; masks of the minute, hourly and daily archives
        // 0x3FF (ten 2-byte fields: 116-byte records), monthly and yearly none; 64 sectors of 4096 B.
        internal const string Pojemnosci = "5A = 10 0200 0100 0200 0800 1000 0400 0100 0100 FF030000 FF030000 FF030000 00000000 00000000 40000000 00100000\n";
        /// <summary>
        /// This is the reply to the record-count request: eleven two-byte counts, 10, 20 and so on
        /// up to 110, each low byte first, then a zero.
        /// </summary>
        internal const string Ilosci = "61 = 00 0A00 1400 1E00 2800 3200 3C00 4600 5000 5A00 6400 6E00 0000\n";

        /// <summary>
        /// Builds the write list from mixed values. Strings and ints go to their own constructors,
        /// and any other value is unboxed as byte, so passing a short or a long here throws
        /// InvalidCastException.
        /// </summary>
        static List<parametrZapisowy> P(params object[] wartosci) =>
            wartosci.Select(w => w is string s ? new parametrZapisowy(s) : w is int i ? new parametrZapisowy(i) : new parametrZapisowy((byte)w)).ToList();

        [Fact]
        public void MetrologiaObiegu()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("51 00 = 00 09 02 8A E803 19000000\n11 = 00\n");
            using (licznik)
            {
                // Values in the reply come low byte first. E803 is 1000, read as 100.0 m3/h, and
                // 19000000 is 25, shown as "2.5".
                Assert.Equal(0, faun.OdczytKonfiguracjiMetrologicznejObiegu(0, true));
                var p = faun.parametryOdczyt;
                Assert.Equal(("Ciepłomierz", "obieg zamknięty", "Wh"), (p[1].sWartosc, p[3].sWartosc, p[4].sWartosc));
                Assert.Equal(("Jednostka licznika (mnożnik)", 10.0), (p[7].nazwa, p[7].dWartosc));
                Assert.Equal(("Przepływ znamionowy", 100.0, "m3/h"), (p[10].nazwa, p[10].dWartosc, p[10].jednostka));
                Assert.Equal(("Stała impulsu", "2.5"), (p[11].nazwa, p[11].sWartosc));

                // Circuit 1, heat meter in the return, rated flow 12.5 m3/h (range 1), 2.5 dm3/imp.
                var zapis = P((byte)1, (byte)1, (byte)1, (byte)0, (byte)2, (byte)1, (byte)0, (byte)0, (byte)1, (byte)2, "12.5", "2.5");
                // The impulse constant 2.5 goes out at the end of the frame as 19 00 00 00, which
                // is 25.
                Assert.Equal(0, faun.zapisKonfiguracjiMetrologicznejObiegu(zapis, true, true));
                // Rated flow out of its range: refused before sending.
                zapis[10] = new parametrZapisowy("61");
                Assert.Equal(-3, faun.zapisKonfiguracjiMetrologicznejObiegu(zapis, true, true));
                // The refused write sent nothing, so only the read and the first write are
                // recorded.
                Assert.Equal(new[] { "51 00", "11 01 05 02 49 7D 00 19 00 00 00" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void KonfiguracjaUzytkownikaObiegu()
        {
            // dT 2.5 C; extra register and threshold on, tariff 1 flow, tariff 2 power; in whole; cold 3.0 C;
            // thresholds 1234 and 567; multiplier 3.
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("56 00 = 00 C4090000 2B 01 B80B0000 D2040000 37020000 03\n16 = 00\n");
            using (licznik)
            {
                // The reply holds 2500 (C4090000) for dT, read as 2.5 C, and 3000 (B80B0000) for
                // the cold value, read as 3.0.
                Assert.Equal(0, faun.OdczytKonfiguracjiUzytkownikaObiegu(0, true));
                var p = faun.parametryOdczyt;
                Assert.Equal((2.5, "C"), (p[1].dWartosc, p[1].jednostka));
                Assert.Equal(("Przepływ", "Moc", "W całości"), (p[4].sWartosc, p[5].sWartosc, p[6].sWartosc));
                Assert.Equal(3.0, p[7].dWartosc);
                // A flow threshold with multiplier 3 is a whole number of m3/h.
                Assert.Equal(("Próg dla 1. taryfy", "1234", "m3/h"), (p[8].nazwa, p[8].sWartosc, p[8].jednostka));
                // With multiplier 3, the second threshold of 567 is shown as 56.7 MW.
                Assert.Equal(("56.7", "MW"), (p[9].sWartosc, p[9].jednostka));
                Assert.Equal(3, p[10].iWartosc);

                // Interval 0.5 s; flags; tariff 1 energy (MWh with multiplier 3) and 2 temperature; cold 2.5;
                // thresholds 40 and 90.5.
                var zapis = P((byte)0, "0.5", (byte)1, (byte)0, (byte)2, (byte)3, (byte)1, "2.5", "40", "90.5");
                // A write first reads area 56 again, then sends its frame. The interval of 0.5 s
                // goes out as F4 01 00 00 (500), and 90.5 as 89 03 00 00 (905).
                Assert.Equal(0, faun.zapisKonfiguracjiUzytkownikaObiegu(zapis, true));
                zapis[1] = new parametrZapisowy("5");
                // The refused interval still causes the read. That is why the request list ends
                // with a third 56 00 and no second write frame.
                Assert.Equal(-6, faun.zapisKonfiguracjiUzytkownikaObiegu(zapis, true));
                Assert.Equal(new[] { "56 00", "56 00", "16 00 F4 01 00 00 69 01 C4 09 00 00 28 00 00 00 89 03 00 00", "56 00" },
                    licznik.Zapytania);
            }
        }

        [Fact]
        public void WejsciaImpulsowe()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("12 = 00\n");
            using (licznik)
            {
                // Input 5 is sent as input 0, one byte; debouncing 3, range 1, mode 0, enabled; 1.5; "1A2B".
                Assert.Equal(0, faun.zapisKonfiguracjiWejscImp(P((byte)5, (byte)3, (byte)1, (byte)0, (byte)1, "1.5", "1A2B"), true));
                // Input 2 keeps its own number in the frame, unlike input 5.
                Assert.Equal(0, faun.zapisKonfiguracjiWejscImp(P((byte)2, (byte)0, (byte)0, (byte)1, (byte)0, "2.5", "FF"), true));
                Assert.Equal(new[] { "12 00 8B DC 05 00 00 2B 1A 00 00", "12 02 20 19 00 00 00 FF 00 00 00" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void CzasyArchiwow()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("59 = 00 3C00 0F00 01 02 03 04 05 06 07\n19 = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.OdczytKonfiguracjiCzasuArchiwow(true));
                var p = faun.parametryOdczyt;
                // 3C00 and 0F00 are 60 and 15, low byte first.
                Assert.Equal(("Okres uśredniania", 60, "min"), (p[1].nazwa, p[1].iWartosc, p[1].jednostka));
                Assert.Equal(15, p[2].iWartosc);
                Assert.Equal(Enumerable.Range(1, 7), p.Skip(3).Select(x => x.iWartosc));

                var zapis = P("60", "1440", (byte)1, (byte)1, (byte)0, (byte)23, (byte)31, (byte)12, (byte)1);
                // 1440 goes out as A0 05, and the byte values 23, 31 and 12 go out as 17 1F 0C.
                Assert.Equal(0, faun.zapisKonfiguracjiCzasuArchiwow(zapis, true));
                zapis[0] = new parametrZapisowy("1441");
                // 1441 is refused with -1 and never sent.
                Assert.Equal(-1, faun.zapisKonfiguracjiCzasuArchiwow(zapis, true));
                Assert.Equal(new[] { "59", "19 3C 00 A0 05 01 01 00 17 1F 0C 01" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void PojemnosciIIlosciRekordowArchiwow()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik(Pojemnosci + Ilosci + "1A = 00\n");
            using (licznik)
            {
                // The capacities go into parametryPomocne only, so parametryOdczyt stays empty.
                Assert.Equal(0, faun.OdczytKonfiguracjiPojemnosciArchiwow(true));
                var p = faun.parametryPomocne;
                Assert.Empty(faun.parametryOdczyt);
                // Records: settlement 2*4096/102, yearly 4096/96, daily 8*4096/116, tariff 4096/49.
                Assert.Equal(new[] { 80, 42, 85, 282, 564, 141, 83, 83, 64, 4096 }, p.Skip(1).Select(x => x.iWartosc));
                // Each archive entry carries an Archiwa whose mask is taken from the reply.
                Assert.Equal(0x3FF, ((Archiwa)p[4].Wartosc).maska.PobierzMaske());

                Assert.Equal(0, faun.OdczytIlosciRekordowArch(true));
                Assert.Equal(("Zmian konfiguracji metrologicznej", 10), (faun.parametryOdczyt[1].nazwa, faun.parametryOdczyt[1].iWartosc));
                Assert.Equal(("Minutowego", 100), (faun.parametryOdczyt[10].nazwa, faun.parametryOdczyt[10].iWartosc));

                // The capacities back in sectors, rounded up, and the five masks.
                var zapis = P("80", "42", "85", "282", "564", "141", "83", "83", 0x3FF, 0x3FF, 0x3FF, 0, 0);
                // Going back, 80 records of 102 bytes need 8160 bytes, which rounds up to 2
                // sectors of 4096.
                Assert.Equal(0, faun.zapisKonfiguracjiPojArchiwow(zapis, true));
                // The write is at index 2 because the capacity and count reads come before it.
                Assert.Equal("1A 02 00 01 00 02 00 08 00 10 00 04 00 01 00 01 00 FF 03 00 00 FF 03 00 00 FF 03 00 00 00 00 00 00 00 00 00 00",
                    licznik.Zapytania[2]);
            }
        }

        [Fact]
        public void IloscRekordowGdyWymianaSieNieUdaDajeKodBledu()
        {
            // An empty script gives no reply, so the read must return a non-zero code.
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("");
            using (licznik)
                Assert.NotEqual(0, faun.OdczytIlosciRekordowArch(true));
        }

        [Fact]
        public void WykrywanieAwarii()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("5D 00 = 00 01 02 03 04 05 06 07 08 09\n5D 01 = 10 01 22 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F 10 11 12 13 14 15 16 17\n1D = 00\n");
            using (licznik)
            {
                // With argument 1 the longer reply is decoded into 19 parameters; with 0 the
                // shorter reply gives 9.
                Assert.Equal(0, faun.OdczytKonfWykrywaniaAwarii(1, true));
                var p = faun.parametryOdczyt;
                Assert.Equal(19, p.Count);
                Assert.Equal(("Wartość przepływu do błędu maks. przepływu", 102.7, "m3/h"), (p[5].nazwa, p[5].dWartosc, p[5].jednostka));
                Assert.Equal(("Czas reakcji na szybki wyciek", 51390), (p[16].nazwa, p[16].iWartosc));
                // Bits 4 and 5 of the second flags byte: fast-leak detection mode 2.
                Assert.Equal(2, p.Single(x => x.nazwa == "Wykrywanie szybkich wycieków").iWartosc);

                Assert.Equal(0, faun.OdczytKonfWykrywaniaAwarii(0, true));
                p = faun.parametryOdczyt;
                Assert.Equal(9, p.Count);
                Assert.Equal(("Rejestracja awarii", 77.0, 1284, 179.8, 2312), (p[4].nazwa, p[5].dWartosc, p[6].iWartosc, p[7].dWartosc, p[8].iWartosc));

                // The v0 layout, as the last read answered: flow 100 m3/h, 24 h, dT 3 C, 50 dm3/h.
                var zapis = P((byte)0, (byte)1, (byte)1, (byte)1, "100", "24", "3", "50");
                // The write follows the layout of the last read, here the v0 one.
                Assert.Equal(0, faun.ZapisKonfWykrywaniAwarii(zapis, true));
                zapis[5] = new parametrZapisowy("49");
                // The value 49 in place of 24 is refused with -2 and nothing is sent.
                Assert.Equal(-2, faun.ZapisKonfWykrywaniAwarii(zapis, true));
                // The maximum flow goes out in two bytes of 0.1 m3/h: 7000 m3/h does not fit.
                (zapis[4], zapis[5]) = (new parametrZapisowy("7000"), new parametrZapisowy("24"));
                Assert.Equal(-2, faun.ZapisKonfWykrywaniAwarii(zapis, true));
                // Four more bytes follow from the frame buffer.
                Assert.StartsWith("1D 00 0D E8 03 18 00 1E 00 32 00 ", licznik.Zapytania[2]);
                Assert.Equal(15, licznik.Zapytania[2].Split(' ').Length);
                Assert.Equal(3, licznik.Zapytania.Length);
            }
        }

        [Fact]
        public void ModulDodatkowy()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("54 00 = 00 0102 15 0120000000000000 02 02 01 6400 E803 0A 6400 E803 0102030405060708090A0B0C0D0E0F1011121314151617\n14 = 00\n");
            using (licznik)
            {
                // OdczytKonfModDod also sets faun.jednostki from the multiplier, as the last check
                // shows.
                Assert.Equal(0, faun.OdczytKonfModDod(0));
                var p = faun.parametryOdczyt;
                Assert.Equal(("MBUS", "MODBUS", "9600", "Parzyste"), (p[1].sWartosc, p[2].sWartosc, p[3].sWartosc, p[4].sWartosc));
                // The M-Bus content mask comes back as an Mbus object in Wartosc.
                var mbus = (Mbus)p[5].Wartosc;
                Assert.True(mbus.NrFabryczny && mbus.PrzeplChwil && !mbus.MoChwil);
                // Multiplier 2: power in MW with two decimals, flow in m3/h with one.
                Assert.Equal(("Moc chwilowa", "1.00", "MW"), (p[6].sWartosc, p[8].sWartosc, p[8].jednostka));
                Assert.Equal(("Obieg 2.", 100.0, "m3/h"), (p[11].sWartosc, p[13].dWartosc, p[13].jednostka));
                Assert.Equal(("MW", "m3/h"), (faun.jednostki.moc, faun.jednostki.przeplyw));

                // Module 1 as M-Bus: 9600 (5), even parity (2), address 0x21.
                var zapis = P(new object[] { (byte)0, (byte)1, (byte)0, (byte)5, (byte)2, (byte)0x21 }.Concat(Enumerable.Repeat((object)(byte)0, 28)).ToArray());
                // A write needs 34 values. With 33 it returns -1 and sends nothing.
                Assert.Equal(0, faun.ZapisKonfModDod(zapis));
                Assert.Equal(-1, faun.ZapisKonfModDod(zapis.Take(33).ToList()));
                Assert.Equal(new[] { "54 00", "14 00 01 00 15 21" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void SiecIOptozlacze()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("53 = 00 0102030405060708090A0B0C0D0E0F1011121314151617\n13 = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.OdczytKonfSiecOpto());
                var p = faun.parametryOdczyt;
                Assert.Equal((1, 2), (p[1].iWartosc, p[2].iWartosc));
                Assert.Equal(("Nr klienta obiegu 1.", "06050403"), (p[3].nazwa, p[3].sWartosc));
                Assert.Equal(("2400", "b/s"), (p[5].sWartosc, p[5].jednostka));
                Assert.Equal(("Adres Lumbus", 21, 22), (p[9].nazwa, p[9].iWartosc, p[10].iWartosc));

                // Only the network number of circuit 1 and the Modbus address are sent.
                var zapis = P((byte)1, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)1,
                    (byte)7, (byte)0, "0", "0", (byte)0, (byte)0, (byte)0, 0, (byte)0, (byte)17);
                // The Modbus address 17 goes out as 11, and the network number 7 as 07.
                Assert.Equal(0, faun.ZapisKonfSiecOpto(zapis));
                zapis[17] = new parametrZapisowy((byte)248);
                // An address of 248 is refused with -3 and not sent.
                Assert.Equal(-3, faun.ZapisKonfSiecOpto(zapis));
                Assert.Equal(new[] { "53", "13 81 07 11" }, licznik.Zapytania);
            }
        }

        [Fact]
        public void PomiarTemperaturyZBlokiemHasp()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("63 = 00 05\n23 = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.OdczytKonfPomiaruTemp());
                Assert.Equal(("PT500", "Czteroprzewodowo"), (faun.parametryOdczyt[1].sWartosc, faun.parametryOdczyt[2].sWartosc));

                faun.RamkaHaspID = Enumerable.Range(1, 48).Select(i => (byte)i).ToArray();
                faun.CzyWyslacHaspId = true;
                // The 48-byte HASP block is appended to this frame because CzyWyslacHaspId is set.
                Assert.Equal(0, faun.ZapisKonfPomiaruTemp(P((byte)1, (byte)1)));
                // The HASP block goes with one frame only.
                Assert.False(faun.CzyWyslacHaspId);
                // A single value is refused with -1, and nothing is sent.
                Assert.Equal(-1, faun.ZapisKonfPomiaruTemp(P((byte)1)));
                Assert.StartsWith("23 05 ", licznik.Zapytania[1]);
                Assert.Equal(2, licznik.Zapytania.Length);
            }
        }

        [Fact]
        public void KalibracjaTemperaturyDoPlikuIZPliku()
        {
            // These are the 24 calibration values, 1000 to 1023, as two-byte pairs with the low
            // byte first; for example, 1000 is E8 03.
            string dane = string.Concat(Enumerable.Range(1000, 24).Select(i => $" {i & 0xFF:X2} {i >> 8:X2}"));
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("67 =00" + dane + "\n27 = 00\n");
            string plik = Path.GetTempFileName();
            using (licznik)
            {
                // Each value is written to the file as one decimal line.
                Assert.Equal(0, faun.OdczytKalibracjiPomiaruTempDoPliku(plik));
                Assert.Equal(Enumerable.Range(1000, 24).Select(i => i.ToString()), File.ReadAllLines(plik));
                Assert.Equal(0, faun.ZapisKalibracjiPomiaruTempZPliku(plik));
                // Writing from the file sends the same bytes the meter sent.
                Assert.Equal("27" + dane, licznik.Zapytania[1]);
            }
            File.Delete(plik);
        }

        [Fact]
        public void Wyswietlanie()
        {
            // The capacity reply is scripted too, because this read requests 5A before 58.
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik(Pojemnosci + "58 = 10 FF0F00C0 0A00 1E 2C01 5802 0500 0A00 0300 0200 0F00 01 02 03 04 05 06 0102030405060708090A0B0C0D0E0F1011\n18 = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.OdczytKonfWyswietlania());
                var p = faun.parametryOdczyt;
                Assert.Equal(("Maska menu głównego", 0xFFF), (p[1].nazwa, p[1].iWartosc));
                Assert.Equal(("Nie wyświetlaj", "Tak"), (p[2].sWartosc, p[3].sWartosc));
                Assert.Equal((10, "s"), (p[4].iWartosc, p[4].jednostka));
                // As a side effect, the capacities land in parametryPomocne, including the 282
                // daily records.
                Assert.Equal(282, faun.parametryPomocne[4].iWartosc);

                var zapis = P(0xFFF, (byte)1, (byte)1, "10", (byte)30, "300", "600", "5", "10", "3", "2", "15",
                    (byte)1, (byte)2, (byte)3, (byte)4, (byte)5, (byte)6);
                // Two-byte values go out low byte first: 300 as 2C 01 and 600 as 58 02. The write
                // does not read the area again.
                Assert.Equal(0, faun.ZapisKonfWyswietlania(zapis));
                // Seventeen values are one short of the eighteen a write needs, so the call gives
                // -1.
                Assert.Equal(-1, faun.ZapisKonfWyswietlania(zapis.Take(17).ToList()));
                Assert.Equal(new[] { "5A", "58", "18 FF 0F 00 C0 0A 00 1E 2C 01 58 02 05 00 0A 00 03 00 02 00 0F 00 01 02 03 04 05 06" },
                    licznik.Zapytania);
            }
        }

        [Fact]
        public void Zasilanie()
        {
            var (licznik, faun) = FaunProtokolOdczytTests.Licznik("57 = 00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D\n17 = 00\n");
            using (licznik)
            {
                Assert.Equal(0, faun.OdczytZasilania());
                var p = faun.parametryOdczyt;
                Assert.Equal(("zasilacz", "bateria AA"), (p[1].sWartosc, p[2].sWartosc));
                Assert.Equal((28.26, "V"), (p[5].dWartosc, p[5].jednostka));

                // 43800 is 0xAB18, so it goes out as 18 AB 00 00.
                Assert.Equal(0, faun.ZapisZasilania(2, 43800));
                // A first argument of 18 is refused with -1 and not sent.
                Assert.Equal(-1, faun.ZapisZasilania(18, 43800));
                Assert.Equal(new[] { "57", "17 02 18 AB 00 00" }, licznik.Zapytania);
            }
        }
    }
}
