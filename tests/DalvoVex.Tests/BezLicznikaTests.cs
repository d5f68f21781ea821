/*
 * Checks the parts of the library that need no meter: turning error and event bit masks into text,
 * turning archive and M-Bus content masks into flags and record sizes, and reading a chart file
 * back. The archive test changes the shared Archiwa.nrWersjiRozkazu and restores it in finally.
 * That shared field is why parallel runs are switched off below.
 */
using System;
using System.IO;
using DalvoVex;
using Xunit;

// Archiwa.nrWersjiRozkazu is shared by every parser, and the stand-in meter serves one port at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalvoVex.Tests
{
    /// <summary>Jobs of the library that need no meter.</summary>
    public class BezLicznikaTests
    {
        [Fact]
        public void KodyBledowIZdarzenNaTekst()
        {
            // Set bits are listed by value, lowest first, and joined by slashes: 5 is 1 + 4, so
            // the result is "1/4". A mask with no set bit gives "0".
            Assert.Equal("1/4", Archiwa.AnalizaMaskiKoduBledu(5));
            Assert.Equal("0", Archiwa.AnalizaMaskiKoduBledu(0));
            // With a second argument of 1, bit 1 of 129 is left out and only 128 remains. For the
            // same reason, 1 alone then gives "0".
            Assert.Equal("1,128", Archiwa.AnalizaMaskiKodowZdarzen(129, 0));
            Assert.Equal("128", Archiwa.AnalizaMaskiKodowZdarzen(129, 1));
            Assert.Equal("0", Archiwa.AnalizaMaskiKodowZdarzen(1, 1));
            Assert.Equal("U/P", Archiwa.PojawienieUstapienieBleduAwarii(4, 5));

            var maska = new Maska();
            // The instance form also fills KodyOpis with a description for each listed code. Here
            // 0x12 is 2 + 16.
            Assert.Equal("2/16", maska.AnalizaMaskiKoduBledu(0x12));
            Assert.StartsWith("2- Brak przepływu; ", maska.KodyOpis);
            // Setting KodyZdarzenFiltr to 1 drops bit 1 in the same way, so 5 gives "4". KodyOpis
            // then holds only the text for that code.
            maska.KodyZdarzenFiltr = 1;
            Assert.Equal("4", maska.AnalizaMaskiKodowZdarzen(5));
            Assert.Equal("4- Zablokowanie zapisu do FLASH", maska.KodyOpis);
            Assert.Equal("P/U", maska.PojawienieUstapienieBleduAwarii(1, 5));
            // With a second argument of 0 the result is empty, while 5 gives "P/U".
            Assert.Equal("", maska.PojawienieUstapienieBleduAwarii(1, 0));
        }

        [Fact]
        public void MaskaRekorduArchiwumWPolaIRozmiar()
        {
            // The version is saved first and put back in finally, because every parser reads this
            // shared field and later tests expect it unchanged.
            int wersja = Archiwa.nrWersjiRozkazu;
            try
            {
                Archiwa.nrWersjiRozkazu = 1;
                // Instantaneous power (2 B), maximum power (6 B), energy increase (14 B).
                var maska = new Maska(0x0001 | 0x0400 | 0x100000, ArchiwaTyp.Dobowe);
                Assert.True(maska.MocChwilowa && maska.MocMaks && maska.PrzyrostEnergii);
                Assert.False(maska.PrzeplywChwilowy || maska.MocSr);
                // The record size is a base for the archive type and version plus the bytes of
                // each enabled field: 96 + 2 + 6 + 14 = 118.
                Assert.Equal(96 + 2 + 6 + 14, maska.RozmiaRekordu);
                maska.MocChwilowa = false;
                maska.TempZasSr = true;
                // PobierzMaske rebuilds the mask from the flag properties, so clearing MocChwilowa
                // removes 0x0001 and setting TempZasSr adds 0x0080.
                Assert.Equal(0x0080 | 0x0400 | 0x100000, maska.PobierzMaske());

                Archiwa.nrWersjiRozkazu = 0;
                // UstawMaske replaces every flag and the size. MocMaks, set earlier, is therefore
                // false afterwards, and the settlement base at version 0 is 70.
                maska.UstawMaske(0x0002, ArchiwaTyp.Rozliczeniowe);
                Assert.Equal(70 + 2, maska.RozmiaRekordu);
                Assert.False(maska.MocMaks);
            }
            finally { Archiwa.nrWersjiRozkazu = wersja; }
        }

        [Fact]
        public void MaskaZawartosciMbusWPolaIRozmiar()
        {
            // Version 1, energy in Wh: base 11 + 8; serial number 6, instantaneous flow 5.
            var mbus = new Mbus(0x1 | 0x2000, "Wh", 1, false);
            Assert.True(mbus.NrFabryczny && mbus.PrzeplChwil);
            Assert.False(mbus.MoChwil);
            Assert.Equal(19 + 6 + 5, mbus.Rozmiar);
            // Energy in cal takes the longer base.
            Assert.Equal(25 + 6 + 5, new Mbus(0x1 | 0x2000, "cal", 1, false).Rozmiar);
            mbus.MoChwil = true;
            // PobierzMaske takes the version and rebuilds the mask from the flags, so enabling
            // MoChwil adds bit 0x4000.
            Assert.Equal(0x1UL | 0x2000 | 0x4000, mbus.PobierzMaske(1));
            // Version 5 without the error-code bit has the short base.
            Assert.Equal(6 + 8 + 6, new Mbus(0x1, "Wh", 5, false).Rozmiar);
        }

        [Fact]
        public void WykresOdczytujePlikZapisany()
        {
            // The temporary file is deleted in finally, even when an assertion fails.
            string plik = Path.GetTempFileName();
            try
            {
                // Zapisz writes times and numbers in the current culture, and Odczyt reads them so.
                DateTime t1 = new DateTime(2026, 12, 1), t2 = new DateTime(2026, 12, 2);
                double a = 52.5, b = 1.25;
                // This is the layout Odczyt expects: the archive name, the units joined by ';',
                // four two-field lines (the first giving the maximum supply temperature), then one
                // ';'-separated line per record that starts with the time.
                File.WriteAllLines(plik, new[] {
                    "Archiwum dobowe", "°C;kW;m3/h", "0;60", "0;45", "0;12", "0;" + 1.5,
                    t1 + ";" + a + ";40;" + 12.5 + ";3;" + b + ";;;;;" + 0.5,
                    t2 + ";55;41;14;4;1;;;;;" + 0.75 });
                var wykres = new Wykres();
                Assert.Equal(0, wykres.Odczyt(plik));
                Assert.Equal("Archiwum dobowe", wykres.TypArchiwum);
                Assert.Equal("kW", wykres.MocJednostka);
                Assert.Equal(60, wykres.TemperaturaZasilaniaMaksymalna);
                Assert.Equal(new[] { t1, t2 }, wykres.CzasDT);
                Assert.Equal(new[] { a, 55 }, wykres.TemperaturaZasilaniaChwilowa);
                Assert.Equal(new[] { b, 1 }, wykres.PrzeplywChwilowy);
                // Empty columns add nothing, so MocSrednia stays empty while PrzeplywSredni holds
                // one value per record.
                Assert.Empty(wykres.MocSrednia);
                Assert.Equal(2, wykres.PrzeplywSredni.Count);

                File.WriteAllLines(plik, new[] { "Archiwum dobowe", "°C;kW;m3/h", "0;60" });
                // A file with only the header lines returns 1 and leaves the lists from the
                // previous read as they were, so Czas still has two entries.
                Assert.Equal(1, wykres.Odczyt(plik));
                Assert.Equal(2, wykres.Czas.Count);
                // A missing file also returns 1 instead of throwing.
                Assert.Equal(1, wykres.Odczyt(plik + ".brak"));
            }
            finally { File.Delete(plik); }
        }
    }
}
