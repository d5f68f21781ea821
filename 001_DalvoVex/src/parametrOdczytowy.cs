namespace DalvoVex
{
    public class parametrOdczytowy
    {
        public enum TypWartosci
        {
            /// <summary>
            /// Values are powers of two, so they can be combined as flags.
            /// </summary>
            BRAK = 0, INT = 1, DOUBLE = 2, STRING = 4, MASKA_ARCHIWUM = 8, DATE_TIME = 16, MBUS = 32,
            UINT16_TAB = 64, STRING_TAB = 128, MASKA_MENU_GL = 256
        };
        public string nazwa;
        public string sWartosc;
        public string opis;
        public string jednostka ;//domyslnie nic
        public int iWartosc;
        public double dWartosc;
        /// <summary>
        /// Holds the value for types that do not fit iWartosc, dWartosc or sWartosc.
        /// </summary>
        public object Wartosc;
        public TypWartosci typWartosci;
        public override string ToString()
        {
            return nazwa;
        }
    }
}
