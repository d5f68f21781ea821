/*
 * Holds one named read value, kept as text, integer, double or object, with a type tag that says
 * which form applies.
 */
namespace DalvoVex
{
    public class parametrOdczytowy
    {
        /// <summary>
        /// Each member but BRAK is a distinct power of two. CoCwU shares DOUBLE's value, so a field
        /// tagged DOUBLE also counts as CoCwU.
        /// </summary>
        public enum TypWartosci
        {
            BRAK = 0, INT = 1, DOUBLE = 2, STRING = 4, MASKA_ARCHIWUM = 8, DATE_TIME = 16, MBUS = 32,
            UINT16_TAB = 64, STRING_TAB = 128, MASKA_MENU_GL = 256,
            UINT = 512, BIN = 1024, FLOAT = 2048, UDOUBLE = 4096, DATA = 8192, DATAGODZINY = 16384,
            TIME = 32768, IDENT = 65536, Opis = 131072, TEKST = 262144, NAP = 524288, BIN5T = 1048576,
            INT_STRING = 2097152, MASKA_GRUPY = 4194304, ttLiczbaNAdSzerokosc = 8388608,
            ChwilowaDlaOdczytuArchiwum = 16777216,
            /// <summary>
            /// Marks the periodic record fields that go into the chart (Wykres.DodajDane).
            /// </summary>
            CoCwU = DOUBLE
        };
        public string nazwa;
        public string sWartosc;
        public string opis;
        public string jednostka ;//domyslnie nic
        public int iWartosc;
        public double dWartosc;
        public object Wartosc;
        public TypWartosci typWartosci;
        /// <summary>
        /// Lists and text output show only the name, or nothing when nazwa is null.
        /// </summary>
        public override string ToString()
        {
            return nazwa;
        }
    }
}
