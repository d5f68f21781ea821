/*
 * Builds, sends and receives frames for a meter over a serial port. ZlozRozkaz lays out a raw
 * frame in pytanie: start byte 0x4D, info byte, optional address, length, header CRC, command,
 * parameters, optional encryption and data CRC. Kodowanie then escapes it into pytanieKodowane,
 * which Wyslij writes; UstawPortCom must run first to create the port and set the encryption and
 * optical flags. Odbierz and OdbierzNormal read until a 0x16 terminator or the read timeout, find
 * the response frame, and undo the escaping in place. MaskaMenuGlowne converts a version-dependent
 * bit mask to named flags and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Security.Cryptography;



namespace DalvoVex
{
    /// <summary>
    /// Maskowana zmienna logiczna ramki wysyłanej do licznika
    /// </summary>
    public class MaskaMenuGlowne
    {
        /// <summary>
        /// Last mask assigned or computed. The Maska getter rebuilds it from the flags, so changing
        /// a flag after assigning Maska changes the value read back.
        /// </summary>
        int mask;
         /// <summary>
        /// Pole interpretująca zmienną maskowaną jako zbiór zmiennych typu bool.
        /// </summary>
        #region
        public bool EnDod;
        public bool EnTar1;
        public bool EnTar2;
        public bool ObjDod;
        public bool ObjTar1;
        public bool ObjTar2;
        public bool TempZas;
        public bool TempPow;
        public bool TempRoz;
        public bool PrzeplChwil;
        public bool MoChwil;
        public bool KodBledu;
        public bool Wd1;
        public bool Wd2;
        public bool Wd3;
        public bool Wd4;
        public bool TestMetr;
        public bool TestWysw;
        public bool ObjMas;
        public bool PrzeplChwil2;
        public bool RozPrzepChwil;
        public bool KodBleduPrzet1Przel1;
        public bool KodBleduPrzet2;
        #endregion
        /// <summary>
        /// Selects the bit layout. Value 1 uses the extended layout with ObjMas, PrzeplChwil2,
        /// RozPrzepChwil and two error-code flags; any other value uses the shorter layout with
        /// KodBledu.
        /// </summary>
        int wersjaRozkazu = 0;
        /// <summary>
        /// wersjaRozkazu must be stored before Maska is assigned, because the setter decodes the
        /// mask with the selected layout.
        /// </summary>
        internal MaskaMenuGlowne(int maska, int wersjaRozkazu)
        {
            this.wersjaRozkazu = wersjaRozkazu;
            Maska = maska;
        }
        /// <summary>
        /// Pole przechowująca zmienną interpretowana poprzez pola logiczne
        /// </summary>
        public int Maska
        {
            get
            {
                return GetMask(wersjaRozkazu);
            }
            set
            {
                mask = value;
                SetMask(wersjaRozkazu, mask);
            }
        }
        /// <summary>
        /// Tworzy zmienną, która odkłada na mapie bitowej informację zawartą w polach logicznych
        /// </summary>
        /// <returns> Maska bitowa odpowiadająca ustawionym polom
        /// </returns>
        private int GetMask(int wersjaRozkazu)
        {
            // Bits worth 1, 2 and 32 are never produced in either layout. In version 1, EnDod and
            // TempZas give 4 + 1024 = 1028; in the other layout the same flags give 4 + 512 = 516.
            if (wersjaRozkazu == 1)
            {
                mask = 0;
                if (EnDod) mask += 4;
                if (EnTar1) mask += 8;
                if (EnTar2) mask += 16;
                if (ObjDod) mask += 64;
                if (ObjTar1) mask += 128;
                if (ObjTar2) mask += 256;
                if (ObjMas) mask += 512;
                if (TempZas) mask += 1024;
                if (TempPow) mask += 2048;
                if (TempRoz) mask += 4096;
                if (PrzeplChwil) mask += 8192;
                if (PrzeplChwil2) mask += 16384;
                if (RozPrzepChwil) mask += 32768;
                if (MoChwil) mask += 65536;
                if (KodBleduPrzet1Przel1) mask += 131072;
                if (KodBleduPrzet2) mask += 262144;
                if (Wd1) mask += 524288;
                if (Wd2) mask += 1048576;
                if (Wd3) mask += 2097152;
                if (Wd4) mask += 4194304;
                if (TestMetr) mask += 8388608;
                if (TestWysw) mask += 16777216;
                return mask;
            }
            else
            {
                mask = 0;
                if (EnDod) mask += 4;
                if (EnTar1) mask += 8;
                if (EnTar2) mask += 16;
                if (ObjDod) mask += 64;
                if (ObjTar1) mask += 128;
                if (ObjTar2) mask += 256;
                if (TempZas) mask += 512;
                if (TempPow) mask += 1024;
                if (TempRoz) mask += 2048;
                if (PrzeplChwil) mask += 4096;
                if (MoChwil) mask += 8192;
                if (KodBledu) mask += 16384;
                if (Wd1) mask += 32768;
                if (Wd2) mask += 65536;
                if (Wd3) mask += 131072;
                if (Wd4) mask += 262144;
                if (TestMetr) mask += 524288;
                if (TestWysw) mask += 1048576;
                return mask;
            }
        }
        /// <summary>
        /// Na podstawie przekazanej maski wyszczególnij poszczególne informację.
        /// Informacja składa się z tego co zwraca metoda GetMask lub maski otrzymanej od licznika
        /// </summary>
        /// <param name="mask">Maska bitowa z zaznaczonymi pozycjami
        /// </param>
        private void SetMask(int wersjaRozkazu, int mask)
        {
            // Flags absent from the selected layout keep their old values and are ignored by
            // GetMask. So KodBledu is untouched in version 1, and the five extended flags are
            // untouched otherwise. Example: 516 in the other layout sets EnDod and TempZas.
            if (wersjaRozkazu == 1)
            {
                EnDod = (mask & 4) > 0;
                EnTar1 = (mask & 8) > 0;
                EnTar2 = (mask & 16) > 0;
                ObjDod = (mask & 64) > 0;
                ObjTar1 = (mask & 128) > 0;
                ObjTar2 = (mask & 256) > 0;
                ObjMas = (mask & 512) > 0;
                TempZas = (mask & 1024) > 0;
                TempPow = (mask & 2048) > 0;
                TempRoz = (mask & 4096) > 0;
                PrzeplChwil = (mask & 8192) > 0;
                PrzeplChwil2 = (mask & 16384) > 0;
                RozPrzepChwil = (mask & 32768) > 0;
                MoChwil = (mask & 65536) > 0;
                KodBleduPrzet1Przel1 = (mask & 131072) > 0;
                KodBleduPrzet2 = (mask & 262144) > 0;
                Wd1 = (mask & 524288) > 0;
                Wd2 = (mask & 1048576) > 0;
                Wd3 = (mask & 2097152) > 0;
                Wd4 = (mask & 4194304) > 0;
                TestMetr = (mask & 8388608) > 0;
                TestWysw = (mask & 16777216) > 0;
            }
            else
            {
                EnDod = (mask & 4) > 0;
                EnTar1 = (mask & 8) > 0;
                EnTar2 = (mask & 16) > 0;
                ObjDod = (mask & 64) > 0;
                ObjTar1 = (mask & 128) > 0;
                ObjTar2 = (mask & 256) > 0;
                TempZas = (mask & 512) > 0;
                TempPow = (mask & 1024) > 0;
                TempRoz = (mask & 2048) > 0;
                PrzeplChwil = (mask & 4096) > 0;
                MoChwil = (mask & 8192) > 0;
                KodBledu = (mask & 16384) > 0;
                Wd1 = (mask & 32768) > 0;
                Wd2 = (mask & 65536) > 0;
                Wd3 = (mask & 131072) > 0;
                Wd4 = (mask & 262144) > 0;
                TestMetr = (mask & 524288) > 0;
                TestWysw = (mask & 1048576) > 0;
            }
        }
    }

    /// <summary>
    /// Umożliwia komunikację z licznikiem poprzez port szeregowy
    /// </summary>
    internal class Ramka
    {
        #region zmienne prywatne
        /// <summary>
        /// Raw frame before escaping. ZlozRozkaz writes the header, command, parameters and CRCs
        /// here without a length check, so the total must stay within 50 bytes.
        /// </summary>
        byte[] pytanie = new byte[50];
        /// <summary>
        /// Escaped frame as sent. Index 0 holds 0x4D and Kodowanie fills from index 1, so escaping
        /// all 49 raw bytes plus the terminator needs 1 + 98 + 1 = 100 bytes.
        /// </summary>
        byte[] pytanieKodowane = new byte[100];

        /// <summary>
        /// Counters and write position shared by all methods; UstawPortCom even uses i and j for
        /// baud rate and parity. Any call therefore overwrites another's values, and calls must not
        /// overlap.
        /// </summary>
        int i, j, indeks, daneDlugosc, dlugoscOdp;
        internal byte Rozkaz;
        bool szyfrowanie;
        /// <summary>
        /// Set by OdbierzNormal from the info byte after each 0x4D. It is true while the bytes are
        /// an echoed query (bit 0 clear), so that query's 0x16 does not end reading; the value
        /// persists between calls.
        /// </summary>
        bool echo;

        /// <summary>
        /// One received frame per archive record, sized by InicjujBuforArchiwum and filled by
        /// Odbierz(nrRekordu).
        /// </summary>
        internal List<List<byte>> rekordy;
        /// <summary>
        /// Buffer of OdbierzNormal. After decoding it holds only the frame from 0x4D through the
        /// terminator.
        /// </summary>
        List<byte> odpowiedz;

        string wyslana;
        string odebrana;

        byte bajt;

        /// <summary>
        /// Addressing mode 0 to 3 from UstawAdresowanie. It sets bits 5-4 of the info byte and the
        /// number of address bytes after it.
        /// </summary>
        byte adresowanie;
        byte[] adres = new byte[4];
        Logi log;
        StringBuilder sb = new StringBuilder();
        string ostatniBlad;
        /// <summary>
        /// Length of the escaped frame in pytanieKodowane, set by Kodowanie and used by Wyslij.
        /// </summary>
        int dlugoscPyt;

        System.IO.Ports.SerialPort portCom=null;
        bool opto;

        /// <summary>
        /// Starts three seconds in the past so the first ObudzOptozlacze passes its idle check even
        /// at 300 baud, where the threshold is 1066 ms.
        /// </summary>
        DateTime ostatniaTransmisja = DateTime.Now.AddSeconds(-3);
        /// <summary>
        /// Text such as "COM3 9600 E", built by UstawPortCom.
        /// </summary>
        string polaczenie;
        #endregion
        #region konstruktory
        /// <summary>
        /// Konstruktor ramki.
        /// </summary>
        internal Ramka()
        {
            // The start byte is written once here; Kodowanie writes from index 1 and never
            // overwrites it.
            pytanieKodowane[0] = 0x4D;
            log = new Logi("Ramka.Logi.txt");
            //Odpowiedzi z kolejnych rozkazów (jest to możliwe gdyż nie zostanie utracona kolejność)
            rekordy = new List<List<byte>>();
            odpowiedz = new List<byte>(100);
        }
        #endregion

        public List<byte> Odpowiedz
        {
            get { return odpowiedz; }
        }

        internal bool Opto { get { return opto; } }

        internal byte Adresowanie { get { return adresowanie; } }

        internal byte[] Adres { get { return adres; } }

        internal string OstatniBlad { get { return ostatniBlad; } }
        
        #region metody prywatne
        #region składowanie ramki

        /// <summary>
        /// Builds the info byte. It adds 0x01 for a response, 0x02 for a one-byte length or 0x04
        /// for two, 0x10/0x20/0x30 for addressing modes 1 to 3, and 0x40 for encryption. Example:
        /// an encrypted query of length 3 with addressing 2 gives 0x02 + 0x20 + 0x40 = 0x62.
        /// </summary>
        internal byte UstawBajtInformacyjny(bool CzyOdpowiedz, short dlugoscDanychUzytkownika, byte adresowanie, bool CzySzyfrowanie)
        {
            /*
             * Poszczególne bity oznaczają:
             * 
             *  5-4 = 00 - Funkcja wykonywana bez adresowania dedykowanego: rozkazy GET, SOM, SET oraz rozkazy z wyjątkami: RESET, RSETALL, GO, POW, RSETIND
                        01 - Funkcja wykonywana z adresowaniem 1-bajtowym (ostatni bajt adresu) dla rozkazów: RESET, RSETALL, GO, POW, RSETIND
                        10 - Funkcja wykonywana z adresowaniem 4-bajtowym dla rozkazów: RESET, RSETALL, GO, POW, RSETIND
                        11 – zastrzeżone
             *  0. = 0 - Ramka pytania
             *       1 - Ramka odpowiedzi
             */
            bajt = 0x00;
            if (CzyOdpowiedz) bajt += 0x01;
            if (dlugoscDanychUzytkownika < 256) bajt += 0x02;
            else bajt += 0x04;
            if (adresowanie == 1) bajt += 0x10;
            else if (adresowanie == 2) bajt += 0x20;
            else if (adresowanie == 3) bajt += 0x30;
            if (CzySzyfrowanie) bajt += 0x40;
            return bajt;
        }
        /// <summary>
        /// Metoda koduje daną ramkę tj.dopełnianie przez dublowanie bajtu lub odwrotnienie przy dublowaniu
        /// </summary>
        /// <param name="ramka">Tablica bajtów ramki przed kodowaniem</param>
        /// <returns>wartość 0, jak nie wystąpił błąd</returns>
        internal int Kodowanie(byte[] ramka, int stop)
        {
            // When stop exceeds the array, it returns -1 and leaves pytanieKodowane and dlugoscPyt
            // unchanged.
            if (ramka.Length < stop)
            {
                ostatniBlad="kodowanieRamki():\n Przekroczone indeksy";
                return -1;
            }
            i = 1;
            j = 1;
            //kontrola ramki i jej kodowanie na bajtach 0x4D, 0x16, 0x6E
            for (; i < stop; i++)
            {
                // Each start, terminator or escape byte inside the frame becomes 0x6E followed by
                // its bitwise complement: 0x16 → 6E E9, 0x4D → 6E B2, 0x6E → 6E 91. This keeps
                // 0x4D and 0x16 unique on the line, which the receive scans rely on.
                if ((ramka[i] == 0x4D) || (ramka[i] == 0x16) || (ramka[i] == 0x6E))
                {
                    pytanieKodowane[j++] = 0x6E;
                    pytanieKodowane[j++] = (byte)~ramka[i];
                }
                else
                    pytanieKodowane[j++] = ramka[i];
            }
            //wpisanie znaku zakończenia do zakodowanych danych, to już w transmisji się nie będzie kodować
            pytanieKodowane[j++] = 0x16;
            // dlugoscPyt counts the preset start byte, the escaped bytes and the terminator.
            dlugoscPyt = j;
            return 0;
        }
        
        #endregion

        /// <summary>
        /// Metoda zapisuje rozkaz pobierania dany z licznika w zmiennej typu array (pytanie)
        /// </summary>
        /// <param name="rozkaz"> deklaracja typu zapisywanej wiadomości
        ///	Dostęp informacji na podstawie typu rozkazu GET informacje aktualne
        ///							          SOM informacje chwilowe
        ///							          SET rozkaz od uUzytkownika
        ///							          RESET rozkaz w celu wydania polecenia do licznika
        /// </param>
        /// <param name="parametry">Zawiera tablice informacji wysyłanych do licznika w zależności o oczekiwanej odpowiedzi</param>

        internal void ZlozRozkaz(byte rozkaz, List<parametrZapisowy> parametry)
        {
            Rozkaz = rozkaz;
            // The data length counts the command byte, each parameter's dlugosc and, with
            // encryption, two random bytes. Example: no encryption and one 2-byte parameter give
            // 3.
            daneDlugosc = 1;

            //Obliczenie ilości bajtów 
            for (i = 0; i < parametry.Count; i++)
                daneDlugosc += parametry[i].dlugosc;
            if (szyfrowanie) daneDlugosc += 2;

            // Example without addressing or encryption, with one 2-byte parameter: 4D, info 02,
            // length 03, header CRC, command, two parameter bytes, data CRC. indeks ends at 8.
            pytanie[0] = 0x4D;

            //Ustawienie pierwszego bajtu mowiącego jakim rozkazem mamy doczynienia:
            pytanie[1] = UstawBajtInformacyjny(false, (short)daneDlugosc, adresowanie, szyfrowanie);

            //Poniższe instrukcje ustawiają adresowanie licznika
            if (adresowanie == 0)           //standardowa wersja licznika
                indeks = 2;
            else if (adresowanie == 1)      //licznik z ostatnim bajtem adresu
            {
                // Mode 1 sends only adres[0], which UstawAdresowanie fills from adres1.
                pytanie[2] = adres[0];
                indeks = 3;
            }
            else if (adresowanie > 1)       //licznik z całym adresem co najmniej 2-bajty
            {
                // Modes 2 and 3 send all four address bytes in reverse order, adres4 first and
                // adres1 last.
                pytanie[2] = adres[3];
                pytanie[3] = adres[2];
                pytanie[4] = adres[1];
                pytanie[5] = adres[0];
                indeks = 6;
            }
            if (daneDlugosc < 256)      //Jeżeli jest krótsza niż 256 bajtów to ustaw 8 bitów
                pytanie[indeks++] = (byte)daneDlugosc;
            else                        //Jeżeli jest dłuższa niż 256 bajtów to ustaw 16 bitów
            {
                // A two-byte length goes low byte first; 300 is sent as 2C 01.
                pytanie[indeks++] = (byte)daneDlugosc;
                pytanie[indeks++] = (byte)((daneDlugosc & 0xFF00) >> 8);
            }

            //Obliczenie CRC ramki HEADER, poczynając od 1 bajtu do poprzedzającego znaku CRC
            pytanie[indeks++] = CRC.crc8(pytanie, 1, indeks - 2);


            //Do przyszłerzego przesunięcia
            var pom = indeks;
            // pom marks the command byte, where the data section and its CRC begin. Parameters
            // follow, each written from dane[dlugosc - 1] down to dane[0], so dane {0x34, 0x12} is
            // sent as 12 34.
            pytanie[indeks++] = rozkaz;

            //Wpisanie parametrów rozkazu
            for (i = 0; i < parametry.Count; i++)
                for (j = parametry[i].dlugosc - 1; j >= 0; j--)             // zapis od najbardziej znaczącego bajtu
                    pytanie[indeks++] = parametry[i].dane[j];

            //Obsługa szyfrowania transmisji
            if (szyfrowanie)
            {
                // Of the 16 random bytes, only the first two are sent. They go in clear right
                // after the header, after the command and parameters are shifted up two places.
                byte[] p1 = new byte[16];
                using (RandomNumberGenerator r = RandomNumberGenerator.Create())
                    r.GetBytes(p1);

                for (i = indeks - 1; i >= (pom ); i--)
                {
                    // The shift runs from the top down so no byte is overwritten before it moves.
                    pytanie[i + 2] = pytanie[i];
                }
                pytanie[pom] = p1[0];
                pytanie[pom + 1] = p1[1];

                // Bytes 2 to 15 of p1 are replaced with fixed computed values. Only p1[0] and
                // p1[1] vary between frames, and they are the two bytes sent in clear.
                for (i = 2; i < 16; i++) p1[i] = (byte)(199 - i * 3);



                // Encryption starts after the two clear bytes and covers indeks - przesuniecie
                // bytes. After indeks += 2, that count equals the command plus the parameters.
                int przesuniecie = pom + 2;
                indeks += 2;
                List<byte> szyfrowane = new List<byte>(pytanie);
                szyfrowane.RemoveRange(0, przesuniecie);
                byte[] szyfrowaneArray = szyfrowane.ToArray();
                byte[] zaszyfrowaneArray = new byte[indeks - przesuniecie];
                apVmpc vmpc = new apVmpc();
                byte[] stala = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                vmpc.setupKSA(stala, p1);
                vmpc.crypt(szyfrowaneArray, ref zaszyfrowaneArray, (short)(indeks - przesuniecie));

                // Ciphertext overwrites the plaintext in place, so the data CRC below is taken
                // over the encrypted bytes.
                for (i = 0; i < zaszyfrowaneArray.Length; i++)
                {
                    pytanie[przesuniecie + i] = zaszyfrowaneArray[i];
                }
            }
            //Obliczenie CRC danych, poczynając od bajtu rozkazu
            pytanie[indeks++] = (CRC.crc8(pytanie, pom, daneDlugosc));


            // Appending the int 16 adds the text "16", standing for the terminator that Kodowanie
            // appends. In this overload wyslana is the unescaped frame and is set only when
            // logging is active.
            if (log.Aktywne)
            {
                sb.Remove(0, sb.Length);
                for (i = 0; i < indeks; i++)
                    sb.Append(pytanie[i].ToString("X2") + " ");
                wyslana = sb.ToString() + 16;
                log.dodajLinie("Ramka pytania: " + wyslana);
            }
            // Escaping runs after both CRCs, so the CRCs cover unescaped bytes.
            Kodowanie(pytanie, indeks);
        }
        /// <summary>
        /// Metoda zapisuje rozkaz pobierania dany z licznika w zmiennej typu array (pytanie)
        /// </summary>
        /// <param name="rozkaz"> deklaracja typu zapisywanej wiadomości
        ///	Dostęp informacji na podstawie typu rozkazu GET informacje aktualne
        ///							          SOM informacje chwilowe
        ///							          SET rozkaz od uUzytkownika
        ///							          RESET rozkaz w celu wydania polecenia do licznika
        /// </param>

        internal void ZlozRozkaz(byte rozkaz)
        {
            // Same layout as the overload with parameters, for a command with none. It logs the
            // raw frame unconditionally and sets wyslana to the escaped frame.
            Rozkaz = rozkaz;
            pytanie[0] = 0x4D;

            //Ustawienie pierwszego bajtu mowiącego jakim rozkazem mamy doczynienia:
            pytanie[1] = UstawBajtInformacyjny(false, (short)daneDlugosc, adresowanie, szyfrowanie);

            //Poniższe instrukcje ustawiają adresowanie licznika
            if (adresowanie == 0)           //standardowa wersja licznika
                indeks = 2;
            else if (adresowanie == 1)      //licznik z ostatnim bajtem adresu
            {
                pytanie[2] = adres[0];
                indeks = 3;
            }
            else if (adresowanie > 1)       //licznik z całym adresem co najmniej 2-bajty
            {
                pytanie[2] = adres[3];
                pytanie[3] = adres[2];
                pytanie[4] = adres[1];
                pytanie[5] = adres[0];
                indeks = 6;
            }

            daneDlugosc = 1;


            //Przy szyfrowaniu długość danych zwiększona o 2 bajty losowe
            if (szyfrowanie)
            {
                // The length byte is written directly, matching daneDlugosc: 3 for the command
                // plus two random bytes, or 1 for the command alone.
                pytanie[indeks++] = 3;
                daneDlugosc += 2;
            }
            else
                pytanie[indeks++] = 1;


            //Obliczenie CRC ramki HEADER, poczynając od 1 bajtu do poprzedzającego znaku CRC
            pytanie[indeks++] = CRC.crc8(pytanie, 1, indeks - 2);

            //Do przyszłerzego przesunięcia
            var pom = indeks;
            // pom marks the command byte; the encryption shift and the data CRC both start here.
            pytanie[indeks++] = rozkaz;

            //Obsługa szyfrowania transmisji
            if (szyfrowanie)
            {
                byte[] p1 = new byte[16];
                using (RandomNumberGenerator r = RandomNumberGenerator.Create())
                    r.GetBytes(p1);

                for (i = indeks - 1; i >= pom; i--)
                {
                    pytanie[i + 2] = pytanie[i];
                }
                pytanie[pom] = p1[0];
                pytanie[pom + 1] = p1[1];

                for (i = 2; i < 16; i++) p1[i] = (byte)(199 - i * 3);



                int przesuniecie = pom + 2;
                indeks += 2;
                List<byte> szyfrowane = new List<byte>(pytanie);
                szyfrowane.RemoveRange(0, przesuniecie);
                byte[] szyfrowaneArray = szyfrowane.ToArray();
                byte[] zaszyfrowaneArray = new byte[indeks - przesuniecie];
                apVmpc vmpc = new apVmpc();
                byte[] stala = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                vmpc.setupKSA(stala, p1);
                vmpc.crypt(szyfrowaneArray, ref zaszyfrowaneArray, (short)(indeks - przesuniecie));

                for (i = 0; i < zaszyfrowaneArray.Length; i++)
                    pytanie[przesuniecie + i] = zaszyfrowaneArray[i];
            }
            //Obliczenie CRC danych, poczynając od bajtu rozkazu
            pytanie[indeks++] = (CRC.crc8(pytanie, pom, daneDlugosc));

            sb.Remove(0, sb.Length);
            for (i = 0; i < indeks; i++)
                sb.Append(pytanie[i].ToString("X2") + " ");
            log.dodajLinie("Ramka pytania: " + sb.ToString() + 16);

            Kodowanie(pytanie, indeks);

            // wyslana here holds the escaped bytes, including the 0x16 terminator, exactly as
            // Wyslij sends them.
            sb.Remove(0, sb.Length);
            for (i = 0; i < dlugoscPyt; i++)
                sb.Append(pytanieKodowane[i].ToString("X2") + " ");
            wyslana = sb.ToString();
        }
        /// <summary>
        /// Metoda obsługuje optozłącze.
        /// </summary>
        internal void ObudzOptozlacze()
        {
            //Zapisanie obecnej parzystości
            Parity parzystoscTmp = portCom.Parity;
            // portCom must already exist from UstawPortCom, since its parity is read before the
            // try. At 9600 baud the burst is 2016 bytes of 0x55, sent only if the idle time
            // exceeds 33 ms.
            try
            {
                //Obliczenie długości ciągu budzącego wynikającej z max. czas reakcji na sygnały dostarczone poprzez opto złącze
                int dlugoscOpto = (int)(2.1 / (10.0 / portCom.BaudRate));
                //Zainicjowanie odpowiedniej ilości bajtów
                byte[] budzik = new byte[dlugoscOpto];
                //Powielenie znaku budzącego
                for (i = 0; i < dlugoscOpto; i++)
                    budzik[i] = 0x55;
                //Jeżeli złącze nie jest otwarte to je otwórz
                if (!portCom.IsOpen)
                    portCom.Open();
                //Jeżeli od ostatniej transmisji minął czas 320 znaków, ustaw odpowiednią parzystość i wyślij ciąg
                if ((DateTime.Now - ostatniaTransmisja).TotalMilliseconds > (int)(1000.0 / portCom.BaudRate * 320))
                {
                    portCom.Parity = Parity.None;
                    DateTime poczatekBudzenia = DateTime.Now;
                    portCom.Write(budzik, 0, dlugoscOpto);
                    DateTime koniecBudzenia = DateTime.Now;
                    // Pads the wake-up to 2100 ms measured from the start of Write, then waits
                    // (int)(1000 / BaudRate * 33) + 1 ms more, which is 4 ms at 9600 baud.
                    System.Threading.Thread.Sleep(2100 - (int)(koniecBudzenia - poczatekBudzenia).TotalMilliseconds);
                    System.Threading.Thread.Sleep((int)(1000.0 / portCom.BaudRate * 33) + 1);
                    //Przywrócenie parzystości do stanu poprzedniego po opto budzeniu
                    portCom.Parity = parzystoscTmp;
                }
            }
            catch (Exception ex)
            {
                // On failure the port is closed and its parity restored. The refreshed timestamp
                // makes a call within the idle threshold skip the burst.
                ostatniBlad = ex.Message;
                log.dodajLinie(ostatniBlad);
                portCom.Close();
                portCom.Parity = parzystoscTmp;
                ostatniaTransmisja = DateTime.Now;
            }
        }
        /// <summary>
        /// Metoda wysyła zakodowane dane poprzez port szeregowy.
        /// </summary>
        /// <returns>0 - wysłano, -1 - błąd</returns>

        internal int Wyslij()
        {
            // Sends the frame last built by ZlozRozkaz, opening the port on demand. Waking the
            // optical interface is left to ObudzOptozlacze.
            try
            {
                if (!portCom.IsOpen)
                    portCom.Open();
                portCom.Write(pytanieKodowane, 0, dlugoscPyt);
            }
            catch (Exception ex)
            {
                ostatniBlad = ex.Message;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Metoda inicjuje bufor do odbioru archiwum
        /// </summary>
        /// <param name="iloscRekordow">
        /// Wskazuje na ilość rekordów, jaką trzeba odebrać
        /// </param>
        internal void InicjujBuforArchiwum(int iloscRekordow)
        {
            // Either branch ends with iloscRekordow empty lists, which bounds the nrRekordu that
            // Odbierz accepts. An existing list is cleared before Capacity is lowered, because
            // Capacity below Count would throw.
            if (rekordy == null) 
                rekordy = new List<List<byte>>(iloscRekordow + 3);
            else
            {
                rekordy.Clear();
                rekordy.Capacity = iloscRekordow;
            }
            for (i = 0; i < iloscRekordow; i++)
                rekordy.Add(new List<byte>());
        }

        /// <summary>
        /// Returns 0 with the record reduced to the decoded frame, -1 on a read error other than
        /// timeout, -2 when no response start is found, and -3 when no terminator follows it. On -2
        /// and -3 the record is cleared.
        /// </summary>
        internal int Odbierz(int nrRekordu)
        {
            try
            {
                sb.Remove(0, sb.Length);

                // Appends to the record until the first 0x16 or a TimeoutException. A timeout is
                // not an error: the bytes read so far are still examined.
                while ((i = portCom.ReadByte()) > -1)
                {
                    sb.AppendFormat("{0:X2} ", i);
                    rekordy[nrRekordu].Add((byte)i);
                    if (i == 0x16)
                    {
                        break;
                    }
                }
            }
            catch (TimeoutException ex)
            {
                ostatniBlad = ex.Message;
            }
            catch (Exception ex)
            {
                ostatniBlad = ex.Message;
                return -1;
            }

            if (rekordy[nrRekordu].Count > 0)
                ostatniaTransmisja = DateTime.Now;
            // A response start is 0x4D followed by an info byte with bit 0 set. A 0x4D with bit 0
            // clear belongs to a query, such as an echoed one, and is skipped.
            for (i = 0; i < rekordy[nrRekordu].Count; i++)
                if ((rekordy[nrRekordu][i] == 0x4D) && (i + 1 < rekordy[nrRekordu].Count) && ((rekordy[nrRekordu][i + 1] & 0x01) > 0))
                {
                    break;
                }
            if (i >= rekordy[nrRekordu].Count)
            {
                ostatniBlad = "Problem !!!  Brak odpowiedzi z licznika";
                log.zapisz(ostatniBlad + "\r\nDane odebrane:\r\n" + sb.ToString());
                rekordy[nrRekordu].Clear();
                return -2;
            }
            // Escaping guarantees no raw 0x16 inside a frame, so the first 0x16 after the start
            // ends it.
            dlugoscOdp = i + 1;
            while (dlugoscOdp < rekordy[nrRekordu].Count)
            {
                if (rekordy[nrRekordu][dlugoscOdp] == 0x16)
                    break;
                dlugoscOdp++;
            }
            if (dlugoscOdp >= rekordy[nrRekordu].Count)
            {
                ostatniBlad = "Problem !!!  Brak odpowiedzi z licznika";
                log.zapisz(ostatniBlad + "\r\nDane odebrane:\r\n" + sb.ToString());
                rekordy[nrRekordu].Clear();
                return -3;
            }
            // stop is one past the terminator, so the 0x16 is kept in the decoded record.
            dekodowanie(nrRekordu,i, dlugoscOdp + 1);

            // odebrana holds every byte read, including any before the frame start.
            odebrana = sb.ToString();
            log.zapisz("Ramka odebrana: " + odebrana);
            return 0;
        }

        /// <summary>
        /// Same return codes as Odbierz, but uses odpowiedz, which is cleared first, and can read
        /// past an echo of the query.
        /// </summary>
        internal int OdbierzNormal()
        {
            try
            {
                sb.Remove(0, sb.Length);
                odpowiedz.Clear();
                while ((i = portCom.ReadByte()) > -1)
                {
                    sb.AppendFormat("{0:X2} ", i);
                    odpowiedz.Add((byte)i);
                    // The info byte is read at once so bit 0 can be tested; a clear bit marks the
                    // echoed query, whose terminator must not end the loop. Example: 4D 02 … 16 4D
                    // 03 … 16 keeps reading past the first 16 and stops at the second.
                    if (i == 0x4D)
                    {
                        if ((i = portCom.ReadByte()) > -1)
                        {
                            sb.AppendFormat("{0:X2} ", i);
                            odpowiedz.Add((byte)i);
                            if ((i & 0x01) > 0) echo = false;
                            else echo = true;
                        }
                    }
                    else if ((i == 0x16) && (!echo))
                    {
                        break;
                    }
                }
            }
            catch (TimeoutException ex)
            {
                ostatniBlad = ex.Message;
            }
            catch (Exception ex)
            {
                ostatniBlad = ex.Message;
                return -1;
            }

            if (odpowiedz.Count > 0)
                ostatniaTransmisja = DateTime.Now;
            // Scanning again from index 0 skips the echo, because its info byte has bit 0 clear.
            for (i = 0; i < odpowiedz.Count; i++)
                if ((odpowiedz[i] == 0x4D) && (i + 1 < odpowiedz.Count) && ((odpowiedz[i + 1] & 0x01) > 0))
                {
                    break;
                }
            if (i >= odpowiedz.Count)
            {
                ostatniBlad = "Problem !!!  Brak odpowiedzi z licznika";
                log.zapisz(ostatniBlad + "\r\nDane odebrane:\r\n" + sb.ToString());
                odpowiedz.Clear();
                return -2;
            }
            dlugoscOdp = i + 1;
            while (dlugoscOdp < odpowiedz.Count)
            {
                if (odpowiedz[dlugoscOdp] == 0x16)
                    break;
                dlugoscOdp++;
            }
            if (dlugoscOdp >= odpowiedz.Count)
            {
                ostatniBlad = "Problem !!!  Brak odpowiedzi z licznika";
                log.zapisz(ostatniBlad + "\r\nDane odebrane:\r\n" + sb.ToString());
                odpowiedz.Clear();
                return -3;
            }
            dekodowanieNormal(i, dlugoscOdp + 1);

            odebrana = sb.ToString();
            log.zapisz("Ramka odebrana: " + odebrana);
            return 0;
        }

        /// <summary>
        /// Stores the encryption and optical flags used by ZlozRozkaz and Opto, then creates or
        /// reconfigures the port without opening it.
        /// </summary>
        public void UstawPortCom(byte nrPortu, int predkosc, byte parzystosc, bool szyfrowanie, bool opto)
        {
            this.szyfrowanie = szyfrowanie;
            this.opto = opto;

            // Speed codes 6 and 7 both give 19200, and any unknown code gives 4800. Example: code
            // 5 gives 9600.
            switch (predkosc)
            {
                case 0: i = 300; break;
                case 1: i = 600; break;
                case 2: i = 1200; break;
                case 3: i = 2400; break;
                case 4: i = 4800; break;
                case 5: i = 9600; break;
                case 6: i = 19200; break;
                case 7: i = 19200; break;
                case 8: i = 38400; break;
                case 9: i = 57600; break;
                case 10: i = 115200; break;
                default: i = 4800; break;
            }
            polaczenie = string.Format("COM{0} {1} ", nrPortu, i);
            // Parity codes become System.IO.Ports.Parity values: 0 Even, 1 Mark, 2 None, 3 Odd, 4
            // Space, unknown Even. Port 3 with speed 5 and parity 0 gives "COM3 9600 E".
            switch (parzystosc)
            {
                case 0:
                    j = 2;
                    polaczenie += "E";
                    break;
                case 1:
                    j = 3;
                    polaczenie += "M";
                    break;
                case 2:
                    j = 0;
                    polaczenie += "N";
                    break;
                case 3:
                    j = 1;
                    polaczenie += "O";
                    break;
                case 4:
                    j = 4;
                    polaczenie += "S";
                    break;
                default:
                    j = 2;
                    polaczenie += "E";
                    break;
            }
            if (portCom == null)
            {
                // A new port uses 8 data bits, one stop bit and a 1000 ms read timeout, which is
                // how long every receive loop waits for each byte.
                portCom = new System.IO.Ports.SerialPort("COM" + nrPortu, i, (Parity)j, 8, System.IO.Ports.StopBits.One);
                portCom.ReadTimeout = 1000;
            }
            else
            {
                // SerialPort throws when PortName is set on an open port, so the port must be
                // closed before reconfiguring.
                portCom.PortName = "COM" + nrPortu;
                portCom.BaudRate = i;
                portCom.Parity = (Parity)j;
                portCom.ReadTimeout = 1000;
            }
            portCom.DtrEnable = true;
        }
        /// <summary>
        /// Changes the per-byte read timeout. UstawPortCom must run first, because portCom starts
        /// null.
        /// </summary>
        public int UstawCzasCzekania
        {
            set
            {
                portCom.ReadTimeout = value;
            }
        }
        public void UstawAdresowanie(byte adresowanie, byte adres1, byte adres2, byte adres3, byte adres4)
        {
            //Jeżeli transmisja dedykowana ustaw bajty adresu
            this.adresowanie = adresowanie;
            // Modes 0 and 1 store only adres1 in adres[0] and leave the other bytes unchanged;
            // modes 2 and 3 store all four.
            if (adresowanie < 2)
                adres[0] = adres1;
            else
            {
                adres[0] = adres1;
                adres[1] = adres2;
                adres[2] = adres3;
                adres[3] = adres4;
            }
        }

        /// <summary>
        /// Closes the port if it is open, then closes the log; portCom must already exist.
        /// </summary>
        public void Zamknij()
        {
            if (portCom.IsOpen)
                portCom.Close();
            log.zamknij();
        }

        /// <summary>
        /// Removes escaping in place between start and stop. The write index j never passes the
        /// read index i, so each byte is read before it is overwritten. The record then starts at
        /// 0x4D and ends with 0x16, with surrounding bytes removed. Example: 4D 81 6E E9 16 becomes
        /// 4D 81 16 16.
        /// </summary>
        private int dekodowanie(int nrRamki, int start, int stop)
        {
            if (rekordy[nrRamki].Count < stop)
            {
                ostatniBlad ="dekodowanieRamki():\n Przekroczone indeksy";
                log.dodajLinie(ostatniBlad);
                return -1;
            }
            for (i = start, j = 0; i < stop; i++, j++)
            {
                if (rekordy[nrRamki][i] == 0x6E)
                    rekordy[nrRamki][j] = (byte)~rekordy[nrRamki][++i];
                else
                    rekordy[nrRamki][j] = rekordy[nrRamki][i];
            }
            rekordy[nrRamki].RemoveRange(j,rekordy[nrRamki].Count - j);
            return 0;
        }

        /// <summary>
        /// The same in-place unescaping, applied to odpowiedz for OdbierzNormal.
        /// </summary>
        private int dekodowanieNormal(int start, int stop)
        {
            if (odpowiedz.Count < stop)
            {
                ostatniBlad = "dekodowanieRamki():\n Przekroczone indeksy";
                log.dodajLinie(ostatniBlad);
                return -1;
            }
            for (i = start, j = 0; i < stop; i++, j++)
            {
                if (odpowiedz[i] == 0x6E)
                    odpowiedz[j] = (byte)~odpowiedz[++i];
                else
                    odpowiedz[j] = odpowiedz[i];
            }
            odpowiedz.RemoveRange(j, odpowiedz.Count - j);
            return 0;
        }
    }
    #endregion
}
