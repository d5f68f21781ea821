/*
 * Turns raw numbers into fixed-width, right-aligned display strings whose decimal places depend on
 * a range setting. UstawJednostki must be called first: it stores the range 0–3 in mnoznik and
 * picks the unit labels, the masks and the multipliers for that range. ObliczMoc, ObliczPrzeplyw
 * and ObliczTemp then format a value using the decimal count that matches the chosen mask, and
 * left-pad it with spaces to that mask's length. UstawStalaImp works separately from mnoznik and
 * uses the three fixed masks in stalaImp.
 */
using System;

namespace DalvoVex
{
    public class JednostkiMaski
    {
        public String moc;
        public String mocMaska;
        /// <summary>
        /// Each multiplier equals 10 raised to the number of decimal places in its mask. For
        /// example, "00000.00" pairs with 100, and the same pairing holds for objetoscMn and
        /// przeplywMn in every case.
        /// </summary>
        public Int32 mocMn;

        public String objetosc;
        public String objetoscMaska;
        public Int32 objetoscMn;

        public String przeplyw;
        public String przeplywMaska;
        public Int32 przeplywMn;

        public String temperatura;
        public String temperaturaMaska;
        public Int32 temperaturaMn;
        /// <summary>
        /// Indexed by the jednostka argument of UstawStalaImp; only the lengths of these masks are
        /// read, as pad widths of 7, 8 and 6.
        /// </summary>
        public String[] stalaImp;

        /// <summary>
        /// Holds 0 until UstawJednostki sets it; the Oblicz methods and Zakres read it.
        /// </summary>
        private int mnoznik;

        /// <summary>
        /// Konstruktor 
        /// </summary>
        public JednostkiMaski()
        {
            stalaImp = new String[3];

            stalaImp[0] = "00000.0";    //jednostka 0
            stalaImp[1] = "0000.000";   //jednostka 1
            stalaImp[2] = "0000.0";     //jednostka 2
        }

        internal void UstawJednostki(int mnoznik)
        {
            this.mnoznik = mnoznik;

            przeplyw = "m3/h";
            objetosc = "m3";
            temperatura = "C";
            temperaturaMaska = "000.0";

            // A range outside 0–3 matches no case and leaves the previous labels, masks and
            // multipliers unchanged (null or 0 on a first call). In that case the Oblicz methods
            // return "0".
            switch (mnoznik)
            {
                case 0:
                    moc = "kW";
                    mocMaska = "00000.0";
                    mocMn = 10;

                    objetoscMaska = "00000.000";
                    objetoscMn = 1000;

                    przeplywMaska = "00000.000";
                    przeplywMn = 1000;  
                    break;
                case 1:
                    mocMaska = "00000";
                    mocMn = 1;

                    objetoscMaska = "00000.00";
                    objetoscMn = 100;

                    przeplywMaska = "00000.00";
                    przeplywMn = 100;

                    moc = "kW";
                    break;
                case 2:
                    moc = "MW";
                    mocMaska = "00000.00";
                    mocMn = 100;

                    objetoscMaska = "00000.0";
                    objetoscMn = 10;

                    przeplywMaska = "00000.0";
                    przeplywMn = 10;
                    break;
                case 3:
                    moc = "MW";
                    mocMaska = "00000.0";
                    mocMn = 10;

                    objetoscMaska = "00000";
                    objetoscMn = 1;

                    przeplywMaska = "00000";
                    przeplywMn = 1;
                    break;
            }
        }
        /// <summary>
        /// Tworzenie string'u z odpowiednim formatem
        /// </summary>
        public string UstawStalaImp(double staraWartosc, int jednostka)
        {
            // For example, jednostka 1 with 2.5 gives "2.500" padded to 8 characters, "   2.500".
            // An index outside 0–2 gives an empty string.
            switch (jednostka)
            {
                case 0: case 2: 
                    // PadLeft only widens the text, so a value longer than the mask is returned at
                    // full length rather than cut.
                    return staraWartosc.ToString("f1").PadLeft(stalaImp[jednostka].Length, ' ');
                case 1:
                    return staraWartosc.ToString("f3").PadLeft(stalaImp[jednostka].Length, ' ');
                default:
                    return "";
            }
        }
        /// <summary>
        /// Zwraca string z zaokrąglonym wynikiem w poprawnej jednostce
        /// </summary>
        public String ObliczMoc(Double staraWartosc)
        {
            // If UstawJednostki has not run, mocMaska is still null when it is read here. For
            // example, with range 2, 12.345 becomes "12.35", padded to 8 characters as "   12.35".
            switch (mnoznik) 
            {
                case 0:
                    return staraWartosc.ToString("f1").PadLeft(mocMaska.Length, ' ');
                case 1:
                    return staraWartosc.ToString("f0").PadLeft(mocMaska.Length, ' ');
                case 2:
                    return staraWartosc.ToString("f2").PadLeft(mocMaska.Length, ' ');
                case 3:
                    return staraWartosc.ToString("f1").PadLeft(mocMaska.Length, ' ');
                default:
                    return "0";
            }
        }
        /// <summary>
        /// Zwraca string z zaokrąglonym wynikiem w poprawnej jednostce
        /// </summary>
        public String ObliczPrzeplyw(Double staraWartosc)
        {
            // For example, with range 0, 1.23456 becomes "1.235", padded to the 9 characters of
            // "00000.000".
            switch (mnoznik)
            {
                case 0:
                    return staraWartosc.ToString("f3").PadLeft(przeplywMaska.Length, ' ');
                case 1:
                    return staraWartosc.ToString("f2").PadLeft(przeplywMaska.Length, ' ');
                case 2:
                    return staraWartosc.ToString("f1").PadLeft(przeplywMaska.Length, ' ');
                case 3:
                    return staraWartosc.ToString("f0").PadLeft(przeplywMaska.Length, ' ');
                default:
                    return "0";
            }
        }
        /// <summary>
        /// Zwraca string z zaokrąglonym wynikiem w poprawnej jednostce
        /// </summary>
        public String ObliczTemp(Double staraWartosc)
        {
            switch (mnoznik)
            {
                // Every valid range uses one decimal and the 5-character "000.0" width, so 21.04
                // gives " 21.0".
                case 0: case 1: case 2: case 3:
                    return staraWartosc.ToString("f1").PadLeft(temperaturaMaska.Length, ' ');
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Returns the range last passed to UstawJednostki, or 0 if it was never called.
        /// </summary>
        public int Zakres
        {
            get
            {
                return mnoznik;
            }
        }
    }
}
