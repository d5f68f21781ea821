/*
 * Bundles a boolean result, a text and a byte payload; the parameterless constructor defaults
 * Wartosc to true.
 */
namespace DalvoVex.Bootstrapper
{
    public class Status
    {
        public bool Wartosc;
        public string Opis;
        public byte[] Dane;

        public Status()
        {
            Wartosc = true;
        }
        public Status(bool status, string opis)
        {
            Wartosc = status;
            Opis = opis;
        }
    }
}
