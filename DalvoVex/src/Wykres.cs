/*
 * Builds time series of power, flow and supply, return and difference temperatures from archive
 * records, tracks value ranges, and saves or loads them as semicolon-separated text. Inicjuj
 * resets the ranges and lists, DodajDane appends one record's values per call, and Zapisz writes
 * the header and rows. Odczyt reads a file in the same layout back into the same lists, and also
 * fills CzasDT and the three unit strings. The public lists, the index field i and the buffers
 * dane and linia are shared by all four methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using typWartosci = DalvoVex.parametrOdczytowy.TypWartosci;

namespace DalvoVex {
    /// <summary>
    /// Klasa do wygenerowania wykresów
    /// </summary>
    public class Wykres {
        /// <summary>
        /// One time text per row: fields 1 and 2 joined by a space in DodajDane, or the first
        /// column in Odczyt.
        /// </summary>
        public List<string> Czas;

        /// <summary>
        /// Filled only by Odczyt, which parses each row's time text.
        /// </summary>
        public List<DateTime> CzasDT;

        /// <summary>
        /// Written as the first line by Zapisz and read back from it by Odczyt; this class never
        /// sets it otherwise.
        /// </summary>
        public string TypArchiwum;


        public List<double> MocChwilowa;

        public List<double> MocSrednia;

        public List<double> PrzeplywChwilowy;

        public List<double> PrzeplywSredni;


        public List<double> TemperaturaZasilaniaChwilowa;
        public List<double> TemperaturaZasilaniaSrednia;
        public List<double> TemperaturaPowrotuChwilowa;
        public List<double> TemperaturaPowrotuSrednia;
        public List<double> TemperaturaRoznicaChwilowa;
        public List<double> TemperaturaRoznicaSrednia;


        /// <summary>
        /// The ranges start at 0 and are compared against that start. Power readings 5 and 7 leave
        /// MocMinimalna at 0 and set MocMaksymalna to 7.
        /// </summary>
        public double MocMinimalna = 0;
        public double MocMaksymalna = 0;

        public double PrzeplywMinimalny = 0;
        public double PrzeplywMaksymalny = 0;

        public double TemperaturaZasilaniaMinimalna = 0;
        public double TemperaturaZasilaniaMaksymalna = 0;
        public double TemperaturaPowrotuMinimalna = 0;
        public double TemperaturaPowrotuMaksymalna = 0;

        /// <summary>
        /// Set only by Inicjuj, and Zapisz reads its unit fields, so Inicjuj has to run before
        /// Zapisz.
        /// </summary>
        private JednostkiMnozniki jednostki;
        /// <summary>
        /// Filled by Odczyt from the second header line; Zapisz takes its units from jednostki
        /// instead.
        /// </summary>
        public string EnergiaJednostka;
        public string MocJednostka;
        public string PrzeplywJednostka;
        public string TemperaturaJednostka;

        /// <summary>
        /// DodajDane reads one flag per series from it, and nothing in this class assigns it.
        /// </summary>
        internal Maska maska;

        /// <summary>
        /// Used as the record index in DodajDane and as the row counter in Zapisz.
        /// </summary>
        private int i;

        /// <summary>
        /// Holds the split fields of the current line in Odczyt; each Split replaces the array, so
        /// its starting size of 11 only matches the 11 columns of a data row.
        /// </summary>
        private string[] linia;
        /// <summary>
        /// Reused for every row in Zapisz and emptied before each one.
        /// </summary>
        private StringBuilder dane;
        private string ostatniBlad;

        /// <summary>
        /// Each list starts with a capacity of 5 and grows as values are added.
        /// </summary>
        public Wykres() {
            Czas = new List<string>(5);
            CzasDT = new List<DateTime>(5);

            TemperaturaZasilaniaChwilowa = new List<double>(5);
            TemperaturaZasilaniaSrednia = new List<double>(5);
            TemperaturaPowrotuChwilowa = new List<double>(5);
            TemperaturaPowrotuSrednia = new List<double>(5);
            TemperaturaRoznicaChwilowa = new List<double>(5);
            TemperaturaRoznicaSrednia = new List<double>(5);

            MocChwilowa = new List<double>(5);
            MocSrednia = new List<double>(5);

            PrzeplywChwilowy = new List<double>(5);
            PrzeplywSredni = new List<double>(5);

            linia = new string[11];
            dane = new StringBuilder();
        }

        /// <summary>
        /// Resets ranges and clears Czas and every value series, so a second collection starts
        /// afresh.
        /// </summary>
        internal void Inicjuj(JednostkiMnozniki jedn) {
            jednostki = jedn;
            // Zeroing the ranges makes 0 the seed that every later min and max comparison starts
            // from.
            MocMinimalna=MocMaksymalna=PrzeplywMinimalny=PrzeplywMaksymalny=TemperaturaPowrotuMinimalna=TemperaturaPowrotuMaksymalna=TemperaturaZasilaniaMinimalna=TemperaturaZasilaniaMaksymalna=0;
            Czas.Clear();
            TemperaturaZasilaniaChwilowa.Clear(); TemperaturaZasilaniaSrednia.Clear(); TemperaturaPowrotuChwilowa.Clear(); TemperaturaPowrotuSrednia.Clear();
            TemperaturaRoznicaChwilowa.Clear(); TemperaturaRoznicaSrednia.Clear();
            MocChwilowa.Clear(); MocSrednia.Clear(); PrzeplywChwilowy.Clear(); PrzeplywSredni.Clear();
        }

        internal string OstatniBlad { get { return ostatniBlad; } }

        /// <summary>
        /// Ten fields of the record are read in a fixed order: instantaneous power, flow, supply,
        /// return and difference, then the same five as averages; they start at field 23 in the
        /// version 1 layout and at field 18 in the version 0 layout. A value is kept only when the
        /// mask allows it and its type has a CoCwU bit.
        /// </summary>
        internal void DodajDane(List<parametrOdczytowy> rekord) {
            // Czas grows on every call, but each series grows only when its own check passes.
            Czas.Add(rekord[1].sWartosc + " " + rekord[2].sWartosc);
            // The ten fields run from i to i+9. In version 1 that is 23 to 32, so the record needs
            // at least 33 entries; in version 0 it is 18 to 27, so it needs 28.
            i = Archiwa.nrWersjiRozkazu == 0 ? 18 : 23;
            // The value type is a set of flags, and any overlap with CoCwU counts. Ranges are kept
            // only for the four instantaneous series handled up to the difference temperature.
            if (maska.MocChwilowa && (rekord[i].typWartosci & typWartosci.CoCwU) > 0) {
                MocChwilowa.Add(rekord[i].dWartosc);
                if (MocMinimalna > rekord[i].dWartosc)
                    MocMinimalna = rekord[i].dWartosc;
                if (MocMaksymalna < rekord[i].dWartosc)
                    MocMaksymalna = rekord[i].dWartosc;
            }

            i++;
            if (maska.PrzeplywChwilowy && (rekord[i].typWartosci & typWartosci.CoCwU) > 0) {
                PrzeplywChwilowy.Add(rekord[i].dWartosc);
                if (PrzeplywMinimalny > rekord[i].dWartosc)
                    PrzeplywMinimalny = rekord[i].dWartosc;
                if (PrzeplywMaksymalny < rekord[i].dWartosc)
                    PrzeplywMaksymalny = rekord[i].dWartosc;
            }

            i++;
            if (maska.TempZasChwilowa && (rekord[i].typWartosci & typWartosci.CoCwU) > 0) {
                TemperaturaZasilaniaChwilowa.Add(rekord[i].dWartosc);
                if (TemperaturaZasilaniaMinimalna > rekord[i].dWartosc)
                    TemperaturaZasilaniaMinimalna = rekord[i].dWartosc;
                if (TemperaturaZasilaniaMaksymalna < rekord[i].dWartosc)
                    TemperaturaZasilaniaMaksymalna = rekord[i].dWartosc;
            }

            i++;
            if (maska.TempPowChwilowa && (rekord[i].typWartosci & typWartosci.CoCwU) > 0) {
                TemperaturaPowrotuChwilowa.Add(rekord[i].dWartosc);
                if (TemperaturaPowrotuMinimalna > rekord[i].dWartosc)
                    TemperaturaPowrotuMinimalna = rekord[i].dWartosc;
                if (TemperaturaPowrotuMaksymalna < rekord[i].dWartosc)
                    TemperaturaPowrotuMaksymalna = rekord[i].dWartosc;
            }

            i++;
            // No range is kept for the difference temperature or for any of the averages.
            if (maska.TempRozChwilowa && (rekord[i].typWartosci & typWartosci.CoCwU) > 0)
                TemperaturaRoznicaChwilowa.Add(rekord[i].dWartosc);


            i++;
            if (maska.MocSr && (rekord[i].typWartosci & typWartosci.CoCwU) > 0)
                MocSrednia.Add(rekord[i].dWartosc);


            i++;
            if (maska.PrzeplywSr && (rekord[i].typWartosci & typWartosci.CoCwU) > 0)
                PrzeplywSredni.Add(rekord[i].dWartosc);


            i++;
            if (maska.TempZasSr && (rekord[i].typWartosci & typWartosci.CoCwU) > 0)
                TemperaturaZasilaniaSrednia.Add(rekord[i].dWartosc);


            i++;
            if (maska.TempPowSr && (rekord[i].typWartosci & typWartosci.CoCwU) > 0)
                TemperaturaPowrotuSrednia.Add(rekord[i].dWartosc);


            i++;
            if (maska.TempRozSr && (rekord[i].typWartosci & typWartosci.CoCwU) > 0)
                TemperaturaRoznicaSrednia.Add(rekord[i].dWartosc);
        }

        /// <summary>
        /// Writes six header lines, then one line per Czas entry. A series is written by index
        /// whenever it holds any value, so a series shorter than Czas throws here and the method
        /// reports failure with 1; the file is closed either way.
        /// </summary>
        internal int Zapisz(string nazwaPliku) {
            try {
                // The current directory is kept in ostatniBlad as the base of the path, so after a
                // successful write OstatniBlad returns that directory.
                ostatniBlad = Environment.CurrentDirectory;
                // The name is joined to the current directory with the platform's separator and
                // any existing file is overwritten.
                using StreamWriter sw = new StreamWriter(Path.Combine(ostatniBlad, nazwaPliku), false);
                sw.WriteLine(TypArchiwum);
                // The units are written in the order temperature, power, flow, which is the order
                // Odczyt reads them back in.
                sw.WriteLine(jednostki.tempJedn + ";" + jednostki.mocJedn + ";" + jednostki.przeplywJedn);
                sw.WriteLine(TemperaturaZasilaniaMinimalna.ToString() + ";" + TemperaturaZasilaniaMaksymalna.ToString());
                sw.WriteLine(TemperaturaPowrotuMinimalna.ToString() + ";" + TemperaturaPowrotuMaksymalna.ToString());
                sw.WriteLine(MocMinimalna.ToString() + ";" + MocMaksymalna.ToString());
                sw.WriteLine(PrzeplywMinimalny.ToString() + ";" + PrzeplywMaksymalny.ToString());
                // Columns per row: time, then instantaneous supply, return, difference, power and
                // flow, then the same five averages. This differs from the field order of
                // DodajDane. Numbers use the current culture's format, the same one that
                // Double.Parse uses in Odczyt.
                for (i = 0; i < Czas.Count; i++) {
                    dane.Remove(0, dane.Length);
                    dane.Append(Czas[i].ToString() + ";");
                    if (TemperaturaZasilaniaChwilowa.Count > 0) dane.Append(TemperaturaZasilaniaChwilowa[i] + ";"); else dane.Append(";");
                    if (TemperaturaPowrotuChwilowa.Count > 0) dane.Append(TemperaturaPowrotuChwilowa[i] + ";"); else dane.Append(";");
                    if (TemperaturaRoznicaChwilowa.Count > 0) dane.Append(TemperaturaRoznicaChwilowa[i] + ";"); else dane.Append(";");
                    if (MocChwilowa.Count > 0) dane.Append(MocChwilowa[i] + ";"); else dane.Append(";");
                    if (PrzeplywChwilowy.Count > 0) dane.Append(PrzeplywChwilowy[i] + ";"); else dane.Append(";");
                    if (TemperaturaZasilaniaSrednia.Count > 0) dane.Append(TemperaturaZasilaniaSrednia[i] + ";"); else dane.Append(";");
                    if (TemperaturaPowrotuSrednia.Count > 0) dane.Append(TemperaturaPowrotuSrednia[i] + ";"); else dane.Append(";");
                    if (TemperaturaRoznicaSrednia.Count > 0) dane.Append(TemperaturaRoznicaSrednia[i] + ";"); else dane.Append(";");
                    if (MocSrednia.Count > 0) dane.Append(MocSrednia[i] + ";"); else dane.Append(";");
                    // The last column gets no trailing separator. Every row therefore has 10
                    // separators and splits into the 11 fields that Odczyt indexes, even when a
                    // series is empty.
                    if (PrzeplywSredni.Count > 0) dane.Append(PrzeplywSredni[i]);
                    sw.WriteLine(dane.ToString());
                }
                // On an exception the using declaration closes the writer.
                sw.Close();
            } catch (Exception e) {
                ostatniBlad = e.Message;
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Loads a file written by Zapisz. It returns 0 on success, or 1 with the exception message
        /// in OstatniBlad. The path is used as given, not joined to a directory.
        /// </summary>
        public int Odczyt(string nazwaPliku) {
            try {
                ostatniBlad = "";
                using StreamReader sr = new StreamReader(nazwaPliku);
                TypArchiwum = sr.ReadLine();
                // At end of file ReadLine returns null, so a file with fewer than six header lines
                // throws here and the method returns 1.
                linia = sr.ReadLine().Split(';');
                TemperaturaJednostka = linia[0]; MocJednostka = linia[1]; PrzeplywJednostka = linia[2];
                linia = sr.ReadLine().Split(';');
                TemperaturaZasilaniaMinimalna = Double.Parse(linia[0]); TemperaturaZasilaniaMaksymalna = Double.Parse(linia[1]);
                linia = sr.ReadLine().Split(';');
                TemperaturaPowrotuMinimalna = Double.Parse(linia[0]); TemperaturaPowrotuMaksymalna = Double.Parse(linia[1]);
                linia = sr.ReadLine().Split(';');
                MocMinimalna = Double.Parse(linia[0]); MocMaksymalna = Double.Parse(linia[1]);
                linia = sr.ReadLine().Split(';');
                PrzeplywMinimalny = Double.Parse(linia[0]); PrzeplywMaksymalny = Double.Parse(linia[1]);
                // The lists are cleared only after all six header lines have parsed. A header
                // failure leaves the old lists, but the fields already read have been overwritten.
                Czas.Clear();
                CzasDT.Clear();
                TemperaturaZasilaniaChwilowa.Clear(); TemperaturaZasilaniaSrednia.Clear(); TemperaturaPowrotuChwilowa.Clear(); TemperaturaPowrotuSrednia.Clear();
                TemperaturaRoznicaChwilowa.Clear(); TemperaturaRoznicaSrednia.Clear();
                MocChwilowa.Clear(); MocSrednia.Clear(); PrzeplywChwilowy.Clear(); PrzeplywSredni.Clear();
                // A data row with fewer than 11 fields throws IndexOutOfRangeException, and a time
                // text that cannot be parsed throws FormatException; either one returns 1.
                while (!sr.EndOfStream) {
                    linia = sr.ReadLine().Split(';');
                    Czas.Add(linia[0]);
                    CzasDT.Add(Convert.ToDateTime(linia[0]));
                    // An empty field adds nothing, so a series can end up shorter than Czas, and
                    // its indexes then no longer line up with the rows.
                    if (linia[1] != "") TemperaturaZasilaniaChwilowa.Add(Double.Parse(linia[1]));
                    if (linia[2] != "") TemperaturaPowrotuChwilowa.Add(Double.Parse(linia[2]));
                    if (linia[3] != "") TemperaturaRoznicaChwilowa.Add(Double.Parse(linia[3]));
                    if (linia[4] != "") MocChwilowa.Add(Double.Parse(linia[4]));
                    if (linia[5] != "") PrzeplywChwilowy.Add(Double.Parse(linia[5]));
                    if (linia[6] != "") TemperaturaZasilaniaSrednia.Add(Double.Parse(linia[6]));
                    if (linia[7] != "") TemperaturaPowrotuSrednia.Add(Double.Parse(linia[7]));
                    if (linia[8] != "") TemperaturaRoznicaSrednia.Add(Double.Parse(linia[8]));
                    if (linia[9] != "") MocSrednia.Add(Double.Parse(linia[9]));
                    if (linia[10] != "") PrzeplywSredni.Add(Double.Parse(linia[10]));
                }
                sr.Close();
            } catch (Exception e) {
                ostatniBlad = e.Message;
                // Rows read before the failure stay in the lists.
                return 1;
            }
            return 0;
        }

    }
}
