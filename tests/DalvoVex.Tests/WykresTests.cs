/*
 * Runs archive reads through Archiwa against a LicznikNaPorcie given COM7, then reads
 * dll/Wykres.txt back with Wykres. It checks that each series matches the record fields, scaled.
 * Zbierz keeps the order the file needs: type and capacities first, then metrology and records in
 * each round, and Zamknij before the file is read. The expected values come column by column from
 * ArchiwaTests.Pola, times the scale each series uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalvoVex;
using Xunit;

namespace DalvoVex.Tests
{
    /// <summary>Periodic records into the chart file that the WPF viewer reads, as Archiwa joins it.</summary>
    public class WykresTests
    {
        /// <summary>
        /// The chart file sits under dll in the current directory, which Zbierz creates.
        /// </summary>
        static readonly string Plik = Path.Combine(Environment.CurrentDirectory, "dll", "Wykres.txt");

        /// <summary>Typ, capacities, metrology, records 0..2 of the daily archive, Zamknij; the file read back.</summary>
        static Wykres Zbierz(Archiwa archiwa, int razy = 1)
        {
            Directory.CreateDirectory("dll");
            // Deleting the old file keeps records from earlier runs out of the series.
            File.Delete(Plik);
            // Type 7 is what the file later reports as Dobowe.
            archiwa.Typ(7);
            Assert.Equal(0, archiwa.OdczytKonfiguracjiPojemnosciArchiwow(false));
            for (int raz = 0; raz < razy; raz++)
            {
                Assert.Equal(0, archiwa.OdczytKonfiguracjiMetrologicznejObiegu(0, false));
                for (int n = 0; n < 3; n++)
                    Assert.Equal(0, archiwa.OdczytRekorduArch(n, false));
            }
            // The file is read back only after Zamknij.
            Assert.Equal(0, archiwa.Zamknij());
            var wykres = new Wykres();
            Assert.Equal(0, wykres.Odczyt(Plik));
            return wykres;
        }

        /// <summary>
        /// Takes column k of every record in ArchiwaTests.Pola times the scale; for example, 0.01
        /// turns 2500 into 25.
        /// </summary>
        static IEnumerable<double> Pole(int k, double mnoznik) => ArchiwaTests.Pola.Select(p => p[k] * mnoznik);

        [Fact]
        public void RekordyDoboweWPlikuWykresu()
        {
            using var licznik = new LicznikNaPorcie(ArchiwaTests.Pamiec(), "COM7");
            // A second collection in the same object starts the series afresh.
            var wykres = Zbierz(ArchiwaTests.Polacz(), razy: 2);
            Assert.Equal("Dobowe", wykres.TypArchiwum);
            Assert.Equal(("C", "kW", "m3/h"), (wykres.TemperaturaJednostka, wykres.MocJednostka, wykres.PrzeplywJednostka));
            // Record n carries the time ArchiwaTests.Dzien plus n days.
            Assert.Equal(Enumerable.Range(0, 3).Select(n => ArchiwaTests.Dzien.AddDays(n)), wykres.CzasDT);
            Assert.Equal(Pole(0, 1.0), wykres.MocChwilowa);
            Assert.Equal(Pole(1, 0.01), wykres.PrzeplywChwilowy);
            // Instantaneous temperatures use a scale of 0.1 here, and the averages use 0.01.
            Assert.Equal(Pole(2, 0.1), wykres.TemperaturaZasilaniaChwilowa);
            Assert.Equal(Pole(3, 0.1), wykres.TemperaturaPowrotuChwilowa);
            Assert.Equal(Pole(4, 0.1), wykres.TemperaturaRoznicaChwilowa);
            Assert.Equal(Pole(5, 1.0), wykres.MocSrednia);
            Assert.Equal(Pole(6, 0.01), wykres.PrzeplywSredni);
            Assert.Equal(Pole(7, 0.01), wykres.TemperaturaZasilaniaSrednia);
            Assert.Equal(Pole(8, 0.01), wykres.TemperaturaPowrotuSrednia);
            Assert.Equal(Pole(9, 0.01), wykres.TemperaturaRoznicaSrednia);
            Assert.Equal((0, 130), (wykres.MocMinimalna, wykres.MocMaksymalna));
            Assert.Equal(Pole(2, 0.1).Max(), wykres.TemperaturaZasilaniaMaksymalna);
            Assert.Equal(Pole(1, 0.01).Max(), wykres.PrzeplywMaksymalny);
        }

        [Fact]
        public void RekordWersji0TrafiaDoTychSamychSerii()
        {
            // The version 0 record layout must fill the same series.
            using var licznik = new LicznikNaPorcie(ArchiwaTests.Pamiec(wersja0: true), "COM7");
            var wykres = Zbierz(ArchiwaTests.Polacz());
            Assert.Equal(Pole(0, 1.0), wykres.MocChwilowa);
            // The version 0 layout keeps instantaneous temperatures in hundredths too.
            Assert.Equal(Pole(2, 0.01), wykres.TemperaturaZasilaniaChwilowa);
            Assert.Equal(Pole(5, 1.0), wykres.MocSrednia);
            Assert.Equal(Pole(9, 0.01), wykres.TemperaturaRoznicaSrednia);
        }
    }
}
