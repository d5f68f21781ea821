/*
 * Holds one value to be written, either as raw bytes in dane with their count in dlugosc or as
 * text in sDana. Each constructor fills one form and leaves the other null.
 */
namespace DalvoVex
{
    public struct parametrZapisowy
    {
        public byte[] dane;
        public string sDana;
        public byte dlugosc;

        public parametrZapisowy(byte b)
        {
            dane = new byte[] { b };
            dlugosc = 1;
            sDana = null;
        }
        public parametrZapisowy(string s)
        {
            dlugosc = 0;
            dane = null;
            sDana = s;
        }
        /// <summary>
        /// Copies the first dl bytes of d, using dlugosc as the loop counter so it ends equal to
        /// dl. A d shorter than dl throws IndexOutOfRangeException.
        /// </summary>
        public parametrZapisowy(byte[] d, byte dl)
        {
            dane = new byte[dl];
            dlugosc = 0;
            for (; dlugosc < (dl); dlugosc++)
                dane[dlugosc] = d[dlugosc];
            sDana = null;
        }
        /// <summary>
        /// Stores the int most significant byte first: 0x01020304 gives {0x01, 0x02, 0x03, 0x04},
        /// and -1 gives four 0xFF bytes.
        /// </summary>
        public parametrZapisowy(int d)
        {
            dane = new byte[4];
            dane[0] = (byte)((d & 0xff000000) >> 24);

            dane[1] = (byte)((d & 0x00ff0000) >> 16);

            dane[2] = (byte)((d & 0x0000ff00) >> 8);

            dane[3] = (byte)((d & 0x000000ff));
            dlugosc = 4;
            sDana = null;
        }
        /// <summary>
        /// Same order for eight bytes: 0x0102030405060708 gives bytes 0x01 through 0x08.
        /// </summary>
        public parametrZapisowy(ulong d)
        {
            dane = new byte[8];
            dane[0] = (byte)((d & 0xff00000000000000) >> 56);
            
            dane[1] = (byte)((d & 0x00ff000000000000) >> 48);

            dane[2] = (byte)((d & 0x0000ff0000000000) >> 40);

            dane[3] = (byte)((d & 0x000000ff00000000) >> 32);

            dane[4] = (byte)((d & 0x00000000ff000000) >> 24);

            dane[5] = (byte)((d & 0x0000000000ff0000) >> 16);

            dane[6] = (byte)((d & 0x000000000000ff00) >> 8);

            dane[7] = (byte)((d & 0x00000000000000ff));
            dlugosc = 8;
            sDana = null;
        }
    }
}
