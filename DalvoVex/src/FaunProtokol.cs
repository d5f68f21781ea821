/*
 * Builds, sends and checks request/response frames for a meter over a serial port, with optional
 * addressing and optional encryption of the data part. A request goes through ZlozRamkeRozkazu
 * (header, header CRC, command and parameters, data CRC) and then kodowanieRamki, which escapes
 * reserved bytes into ramkaPytKodowana. zapisDanych wakes the optical head if needed, writes the
 * frame, and collects the reply with OdbierzRamke. It then checks the reply with analizaWspolna,
 * and callers such as analizaDanychFabrycznych read fields from ramkaOdp. The frame buffers,
 * counters and positions are fields, so each step depends on the values the previous one left
 * behind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Security.Cryptography;

namespace DalvoVex
{
    public partial class FaunProtokol
    {
        /// <summary>
        /// Parameters for writes; built elsewhere and passed to ZlozRamkeRozkazu as a list.
        /// </summary>
        private List<parametrZapisowy> parametryZapis;
        public List<parametrOdczytowy> parametryPomocne;
        
        private SerialPort portCom;

        /// <summary>
        /// Received frame; after OdbierzRamke it holds the unescaped frame starting at its 0x4D
        /// marker, and analizaWspolna decrypts its data part in place.
        /// </summary>
        private List<byte> ramkaOdp;
        /// <summary>
        /// Request frame before escaping; indeks marks its used length while a frame is built.
        /// </summary>
        private byte[] ramkaPyt;
        /// <summary>
        /// Escaped request actually written to the port; dlugoscPyt is its length including the
        /// closing 0x16.
        /// </summary>
        private byte[] ramkaPytKodowana;

        private string ramkaWyslana,
            ramkaOdebrana;

        /// <summary>
        /// Addressing mode 0 (none), 1 (one-byte address) or 2/3 (four-byte address); it selects
        /// the header layout both when sending and when checking a reply.
        /// </summary>
        private byte bajt,
            adresowanie,
            adresowanieOdp,
            rozkaz;

        /// <summary>
        /// szyfrowanie is overwritten from the reply's info byte in analizaWspolna, so the reply
        /// decides whether the next request is encrypted.
        /// </summary>
        private bool szyfrowanie,
            opto,
            zamknaCom,
            czyWyslacHaspId;

        /// <summary>
        /// Counters and positions shared by the methods below; each method resets the ones it uses,
        /// and their values carry no meaning between calls.
        /// </summary>
        private int k,
            j,
            i,
            indeks,
            dlugoscPyt,
            dlugoscOdp,
            daneUzytkownikaStart,
            daneDlugosc;

        private double wartosc;

        private double koniecZakresu;

        private string tekstHex;

        /// <summary>
        /// Error text that accumulates with += across failures; it is overwritten only in
        /// OdbierzRamke's receive path and in ObudzOptozlacze.
        /// </summary>
        private string ostatniBlad;

        private StringBuilder sb;

        private parametrOdczytowy p;

        private DateTime dt;

        private ArchiwaTyp archiwaTyp;

        private double mnoznikEn;
        private string jednostkaEn;
        private string jednostkaMocy;
        private string zaokraglenieEn;

        private double mnoznikObj;
        private string zaokraglenieObj;
        private double mnoznikMocy;
        private string zaokraglenieMocy;

        private double mnoznikTemp;

        #region Obsługa logów
        private Logi log;
        #endregion

        private ushort[] kal;
        private string[] tabStr;
        private string polaczenie;
        /// <summary>
        /// Four-byte address; headers carry it highest byte first (adres[3] at frame byte 2), and
        /// mode 1 uses only adres[0].
        /// </summary>
        private byte[] adres;
        /// <summary>
        /// When false, analizaWspolna skips comparing the reply's address bytes with adres.
        /// </summary>
        private bool adresSprawdzac;
        private JednostkiMaski jedn;
        /// <summary>
        /// Holds the HaspId bytes; requests use czyWyslacHaspId instead, which ZlozRamkeRozkazu
        /// with parameters clears after building one frame.
        /// </summary>
        private byte[] ramkaHaspID;

        public int HaspPoziomBezpieczenstwa;
        private bool drugiModulKomunikacyjnyAktywny;
        private bool drugiModulKomunikacyjnyPredkoscWiekszaOd9600;
        private bool dodatkoweWyjscieImpulsoweNaModuleKomunikacyjnymDrugimAktywne;


        public SerialPort PortCom
        {
            get
            {
                return portCom;
            }
        }
        public JednostkiMaski jednostki
        {
            get
            {
                return jedn;
            }
        }

        private int wynikMetody;
        private string uwagi;

        public List<parametrOdczytowy> parametryOdczyt;
        private Jezyk jezyk;

        public bool OptoZlacze
        {
            get
            {
                return opto;
            }
        }
        /// <summary>
        /// Set by analizaWspolna from the high four bits of the reply's status byte.
        /// </summary>
        public int NumerWersjiRozkazu
        {
            get
            {
                return numerWersjiRozkazu;
            }

            set
            {
                numerWersjiRozkazu = value;
            }
        }

        public bool CzyWyslacHaspId
        {
            get
            {
                return czyWyslacHaspId;
            }

            set
            {
                czyWyslacHaspId = value;
            }
        }

        public byte[] RamkaHaspID
        {
            get
            {
                return ramkaHaspID;
            }

            set
            {
                ramkaHaspID = value;
            }
        }

        /// <summary>
        /// Allocates buffers and helpers once; it must run before any frame is built, since the
        /// builders write into ramkaPyt and ramkaPytKodowana without checks.
        /// </summary>
        private void inicjuj()
        {
            // The largest frame: a 9-byte header, the 65535 data bytes a two-byte length allows and the
            // data CRC; coding may double every byte after the marker.
            ramkaPyt = new byte[65545];
            ramkaPytKodowana = new byte[2 * 65545];
            // kodowanieRamki starts writing at index 1, so the start marker in byte 0 is written
            // only here and is never escaped.
            ramkaPytKodowana[0] = 0x4D;

            ramkaOdp = new List<byte>(60);
            parametryOdczyt = new List<parametrOdczytowy>(5);
            parametryZapis = new List<parametrZapisowy>(14);
            adres = new byte[4];
            zamknaCom = true;
            sb = new StringBuilder();
            log = new Logi("Log.txt");

            kal = new ushort[24];
            jedn = new JednostkiMaski();
            jezyk = new Jezyk();
            adresSprawdzac = true;
        }
        /// <summary>
        /// Builds a request with no parameters: marker, info byte, optional address, a length of 1
        /// (3 when encrypted, for the two nonce bytes), header CRC, command, data CRC. It then
        /// escapes the frame and keeps its hex dump in ramkaWyslana.
        /// </summary>
        private void ZlozRamkeRozkazu(byte rozkaz)
        {
            this.rozkaz = rozkaz;
            ramkaPyt[0] = 0x4D;
            // The length is passed as 1 here, so the info byte always uses the one-byte length
            // flag.
            ramkaPyt[1] = UstawBajtInformacyjny(false, 1, adresowanie, szyfrowanie, czyWyslacHaspId);
            if (adresowanie == 0)
                indeks = 2;
            else if (adresowanie == 1)
            {
                ramkaPyt[2] = adres[0];
                indeks = 3;
            }
            else if (adresowanie > 1)
            {
                ramkaPyt[2] = adres[3];
                ramkaPyt[3] = adres[2];
                ramkaPyt[4] = adres[1];
                ramkaPyt[5] = adres[0];
                indeks = 6;
            }

            daneDlugosc = 1;

            if (szyfrowanie)
            {
                ramkaPyt[indeks++] = 3;
                daneDlugosc += 2;
            }
            else
                ramkaPyt[indeks++] = 1;

            // indeks++ on the left is evaluated before the right side, so the count is taken after
            // the increment. Example: without an address, the length sits at 2, the CRC goes to 3,
            // and indeks - 2 = 2 covers the info and length bytes from byte 1.
            ramkaPyt[indeks++] = CRC.crc8(ramkaPyt, 1, indeks - 2);

            // k marks the start of the data part: command, parameters and, when encrypted, the
            // nonce; the data CRC is computed from here.
            int k = indeks;

            ramkaPyt[indeks++] = rozkaz;
            if (szyfrowanie)
            {
                byte[] szyfr = new byte[16];
                RandomNumberGenerator generator = RandomNumberGenerator.Create();
                generator.GetBytes(szyfr);
                // Moves the data part up two places to make room for the nonce; it copies from the
                // top down so no byte is overwritten before it is moved.
                for (int i = indeks - 1; i >= k; i--)
                {
                    ramkaPyt[i + 2] = ramkaPyt[i];
                }

                // Only the first two nonce bytes are random and go into the frame; the receiver
                // reads them back from the same place in analizaWspolna.
                ramkaPyt[k] = szyfr[0];
                ramkaPyt[k + 1] = szyfr[1];

                // The remaining 14 nonce bytes follow 199 - 3*i on both sides, e.g. byte 2 = 193
                // and byte 15 = 154, so only two bytes need to travel.
                for (int i = 2; i < 16; i++)
                    szyfr[i] = (byte)(199 - i * 3);

                // Encryption covers the data after the two plain nonce bytes, i.e. from k + 2 up
                // to the new indeks.
                int przesuniecie = k + 2;
                indeks += 2;

                List<byte> shortFrame = new List<byte>(ramkaPyt);
                shortFrame.RemoveRange(0, przesuniecie);

                byte[] dane = shortFrame.ToArray();

                byte[] buforCrypt = new byte[indeks - przesuniecie];

                apVmpc vmpc = new apVmpc();
                byte[] stala = new byte[16]; // placeholder klucza

                vmpc.setupKSA(stala, szyfr);
                vmpc.crypt(dane, ref buforCrypt, (short)(indeks - przesuniecie));

                for (int i = 0; i < buforCrypt.Length; i++)
                {
                    ramkaPyt[przesuniecie + i] = buforCrypt[i];
                }
            }

            // The data CRC is computed over the stored (encrypted) bytes from k, with daneDlugosc
            // bytes; the receiver checks it before decrypting.
            ramkaPyt[indeks++] = CRC.crc8(ramkaPyt, k, daneDlugosc);

            log.dodajLinie(jezyk.RamkaPytaniaWyslana);

            kodowanieRamki(ramkaPyt, indeks);

            sb.Remove(0, sb.Length);
            for (i = 0; i < dlugoscPyt; i++)
                sb.Append(ramkaPytKodowana[i].ToString("X2") + " ");
            ramkaWyslana = sb.ToString();
        }

        /// <summary>
        /// Packs the info byte: 0x01 marks a response, 0x02 a one-byte length and 0x04 a two-byte
        /// length, 0x10/0x20/0x30 the addressing mode, 0x40 encryption, 0x80 the HaspId flag.
        /// Example: a request with addressing 1, encrypted, short length gives 0x02 + 0x10 + 0x40 =
        /// 0x52.
        /// </summary>
        private byte UstawBajtInformacyjny(bool CzyOdpowiedz, short dlugosc, byte adresowanie, bool CzySzyfrowanie,bool CzyWyslacHaspId)
        {
            bajt = 0;

            if (CzyOdpowiedz)
                bajt = 0x01;

            if (dlugosc < 256)
                bajt += 0x02;
            else
                bajt += 0x04;

            if (adresowanie == 1)
                bajt += 0x10;
            else if (adresowanie == 2)
                bajt += 0x20;
            else if (adresowanie == 3)
                bajt += 0x30;

            if (CzySzyfrowanie)
                bajt += 0x40;
            if (CzyWyslacHaspId)
                bajt += 0x80;

            return bajt;
        }

        /// <summary>
        /// Builds a request with parameters. The length counts the command, every parameter's
        /// dlugosc and 2 nonce bytes if encrypted; e.g. two parameters of 4 and 2 bytes, encrypted,
        /// give 1 + 6 + 2 = 9.
        /// </summary>
        private void ZlozRamkeRozkazu(byte rozkaz, List<parametrZapisowy> parametry)
        {
            this.rozkaz = rozkaz;
            daneDlugosc = 1;

            for (int i = 0; i < parametry.Count; i++)
                daneDlugosc += parametry[i].dlugosc;
            if (szyfrowanie)
                daneDlugosc += 2;

            ramkaPyt[0] = 0x4D;
            ramkaPyt[1] = UstawBajtInformacyjny(false, (short)daneDlugosc, adresowanie, szyfrowanie, czyWyslacHaspId);
            if (adresowanie == 0)
            {
                indeks = 2;
            }
            else if (adresowanie == 1)
            {
                
                ramkaPyt[2] = adres[0];
                indeks = 3;
            }
            else if (adresowanie > 1)
            {
                ramkaPyt[2] = adres[3];
                ramkaPyt[3] = adres[2];
                ramkaPyt[4] = adres[1];
                ramkaPyt[5] = adres[0];
                indeks = 6;
            }

            // Lengths of 256 and above take two bytes, low byte first, matching the 0x04 flag that
            // UstawBajtInformacyjny sets for the same value.
            if (daneDlugosc < 256)
                ramkaPyt[indeks++] = (byte)daneDlugosc;
            else
            {
                ramkaPyt[indeks++] = (byte)daneDlugosc;
                ramkaPyt[indeks++] = (byte)((daneDlugosc & 0xFF00) >> 8);
            }

            ramkaPyt[indeks++] = CRC.crc8(ramkaPyt, 1, indeks - 2);

            int k = indeks;

            // With the HaspId flag, the first parameter goes before the command byte and the rest
            // follow it; otherwise the command comes first. Each parameter's bytes are copied from
            // its last byte to its first.
            if (czyWyslacHaspId)
            {
                for (j = parametry[0].dlugosc - 1; j >= 0; j--)
                    ramkaPyt[indeks++] = parametry[0].dane[j];

                ramkaPyt[indeks++] = rozkaz;

                for (int i = 1; i < parametry.Count; i++)
                    for (j = parametry[i].dlugosc - 1; j >= 0; j--)
                        ramkaPyt[indeks++] = parametry[i].dane[j];
            }
            else
            {
                ramkaPyt[indeks++] = rozkaz;

                for (int i = 0; i < parametry.Count; i++)
                    for (j = parametry[i].dlugosc - 1; j >= 0; j--)
                        ramkaPyt[indeks++] = parametry[i].dane[j];
            }
            // The flag applies to one frame only; the next request is sent without HaspId unless
            // the property is set again.
            czyWyslacHaspId = false;
            if (szyfrowanie)
            {
                byte[] szyfr = new byte[16];
                RandomNumberGenerator generator = RandomNumberGenerator.Create();
                generator.GetBytes(szyfr);
                // Same nonce insertion as in the parameterless builder: the data part moves up two
                // places, copied from the top down.
                for (int i = indeks - 1; i >= k; i--)
                {
                    ramkaPyt[i + 2] = ramkaPyt[i];
                }

                ramkaPyt[k] = szyfr[0];
                ramkaPyt[k + 1] = szyfr[1];

                for (int i = 2; i < 16; i++)
                    szyfr[i] = (byte)(199 - i * 3);

                int przesuniecie = k + 2;
                indeks += 2;

                List<byte> shortFrame = new List<byte>(ramkaPyt);
                shortFrame.RemoveRange(0, przesuniecie);

                byte[] dane = shortFrame.ToArray();

                byte[] buforCrypt = new byte[indeks - przesuniecie];

                apVmpc vmpc = new apVmpc();
                byte[] stala = new byte[16]; // placeholder klucza

                vmpc.setupKSA(stala, szyfr);
                vmpc.crypt(dane, ref buforCrypt, (short)(indeks - przesuniecie));

                for (int i = 0; i < buforCrypt.Length; i++)
                {
                    ramkaPyt[przesuniecie + i] = buforCrypt[i];
                }
            }

            ramkaPyt[indeks++] = CRC.crc8(ramkaPyt, k, daneDlugosc);


            // This dump is made from the unescaped frame with "16" added; zapisDanych replaces it
            // with the escaped bytes after writing.
            sb.Remove(0, sb.Length);
            for (i = 0; i < indeks; i++)
                sb.Append(ramkaPyt[i].ToString("X2") + " ");
            ramkaWyslana = sb.ToString() + "16";

            log.dodajLinie(jezyk.RamkaPytaniaWyslana);

            kodowanieRamki(ramkaPyt, indeks);
        }

        /// <summary>
        /// Escapes bytes 1 to stop-1 of ramka into ramkaPytKodowana: any 0x4D, 0x16 or 0x6E becomes
        /// 0x6E followed by its complement, e.g. 0x16 becomes 6E E9. A closing 0x16 is then
        /// appended. The output can grow to twice the input. Returns -1 without writing if stop is
        /// past the buffer, 0 otherwise.
        /// </summary>
        public int kodowanieRamki(byte[] ramka, int stop)
        {
            if (ramka.Length < stop)
            {
                ostatniBlad = jezyk.Blad(jezyk.KodowanieRamki, jezyk.PrzekroczoneIndeksy);
                return -1;// "Błąd kodowania ramki - zbyt mały bufor Ramki";
            }

            i = 1;
            j = 1;

            while (i < stop)
            {
                if ((ramka[i] == 0x4D) || (ramka[i] == 0x16) || (ramka[i] == 0x6E))
                {
                    ramkaPytKodowana[j++] = 0x6E;
                    ramkaPytKodowana[j++] = (byte)~ramka[i];
                }
                else
                {
                    ramkaPytKodowana[j++] = ramka[i];
                }
                i++;
            }
            ramkaPytKodowana[j++] = 0x16;

            dlugoscPyt = j;
            return 0;
        }

        /// <summary>
        /// Reverses the escaping in place: reads from start to stop-1, writes from index 0, turns
        /// each 0x6E pair back into the complement of the following byte, then trims the list to
        /// the decoded length. stop must include the closing 0x16, which is copied unchanged.
        /// </summary>
        private int dekodowanieRamki(List<byte> ramka, int start, int stop)
        {
            if (ramka.Count < stop)
            {
                ostatniBlad = jezyk.Blad(jezyk.DekodowanieRamki, jezyk.PrzekroczoneIndeksy);
                log.dodajLinie(ostatniBlad);
                return -1;
            }
            i = start;
            j = 0;
            while (i < stop)
            {
                if (ramka[i] == 0x6E)
                {
                    ramka[j] = (byte)~ramka[++i];
                }
                else
                    ramka[j] = ramka[i];
                i++;
                j++;
            }
            ramka.RemoveRange(j, ramka.Count - j);
            return 0;
        }

        /// <summary>
        /// Collects reply bytes and cuts out one response frame. Returns 0 when a frame is decoded
        /// into ramkaOdp, -1 on a port error other than a timeout, -2 if no marker with the
        /// response bit is found, and -3 if no closing 0x16 follows it.
        /// </summary>
        private int OdbierzRamke()
        {
            try
            {
                dlugoscOdp = 0;
                ramkaOdp.Clear();

                // The loop ends through the break or through an exception such as a read timeout.
                // Because escaping removes 0x16 from inside frames, a 0x16 always ends a frame;
                // frames that are not responses (bit 0x01 of byte 1 clear), such as an echo of the
                // request, are dropped.
                while ((i = portCom.ReadByte()) > -1)
                {
                    sb.AppendFormat("{0:x} ", i);
                    ramkaOdp.Add((byte)i);
                    if (i == 0x16)
                    {
                        ostatniaTransmisja = DateTime.Now;
                        if (ramkaOdp[0] == 0x4D)
                            if ((ramkaOdp[1] & 0x01) > 0)
                                break;
                        ramkaOdp.Clear();
                    }
                }
            }
            catch (TimeoutException err)
            {
                // A timeout is not fatal: the bytes read so far are still searched for a complete
                // response below.
                ostatniBlad = ostatniBlad + " " + err.Message;
            }
            catch (Exception err)
            {
                ostatniBlad = ostatniBlad + " " + err.Message;
                ostatniaTransmisja = DateTime.Now;
                return -1;
            }

            j = ramkaOdp.Count - 1;
            if (j > 0)
                optoLast = DateTime.Now;
            // Searches again for marker plus response bit, because after a timeout the list may
            // hold a partial frame or noise before it.
            for (i = 0; i < j; i++)
                if (ramkaOdp[i] == 0x4d)
                    if ((ramkaOdp[i + 1] & 0x01) > 0)
                        break;

            if (!(i < j))
            {
                ostatniBlad = ostatniBlad + " " + jezyk.brakOdpowiedzi;
                log.dodajLinie(jezyk.brakOdpowiedzi);
                return -2;
            }
            dlugoscOdp = i + 1;
            while (dlugoscOdp < ramkaOdp.Count)
            {
                if (ramkaOdp[dlugoscOdp] == 0x16)
                {
                    break;
                }
                dlugoscOdp++;
            }
            if (!(dlugoscOdp < ramkaOdp.Count))
            {//brak znacznika końca ramki 
                ostatniBlad = ostatniBlad + " " + jezyk.brakOdpowiedzi;
                log.dodajLinie(jezyk.brakOdpowiedzi);
                return -3;
            }

            // stop is one past the terminator, so the closing 0x16 takes part in decoding;
            // afterwards ramkaOdp starts at the marker.
            dekodowanieRamki(ramkaOdp, i, dlugoscOdp + 1);
            sb.Remove(0, sb.Length);
            for (i = 0; i < ramkaOdp.Count; i++)
                sb.Append(ramkaOdp[i].ToString("X2") + " ");
            ramkaOdebrana = sb.ToString();

            log.dodajLinie(jezyk.RamkaOdebranaOk);
            return 0;
        }

        /// <summary>
        /// Checks a decoded reply and reads its status. The info byte gives the data start and
        /// length: without an address, data starts at 4; with a one-byte address, at 5; with a
        /// four-byte address, at 8; one more each with a two-byte length. It then checks the header
        /// CRC, addressing mode, address, data CRC and command. Returns 0 or a negative code for
        /// the first failed check.
        /// </summary>
        private int analizaWspolna()
        {
            bajt = (byte)(ramkaOdp[1] & 0x30);
            // bajt > 0x10 in the later branches matches modes 0x20 and 0x30, which share the
            // four-byte address layout.
            if (bajt == 0x10 && (ramkaOdp[1] & 0x0E) == 0x02)
            {
                daneUzytkownikaStart = 5;
                daneDlugosc = ramkaOdp[3];
            }
            else if (bajt == 0x10 && (ramkaOdp[1] & 0x0E) == 0x04)
            {
                daneUzytkownikaStart = 6;
                daneDlugosc = ramkaOdp[3] + (ramkaOdp[4] << 8);
            }
            else if (bajt == 0x00 && (ramkaOdp[1] & 0x0E) == 0x02)
            {
                daneUzytkownikaStart = 4;
                daneDlugosc = ramkaOdp[2];
            }
            else if (bajt == 0x00 && (ramkaOdp[1] & 0x0E) == 0x04)
            {
                daneUzytkownikaStart = 5;
                daneDlugosc = ramkaOdp[2] + (ramkaOdp[3] << 8);
            }
            else if (bajt > 0x10 && (ramkaOdp[1] & 0x0E) == 0x02)
            {
                daneUzytkownikaStart = 8;
                daneDlugosc = ramkaOdp[6];
            }
            else if (bajt > 0x10 && (ramkaOdp[1] & 0x0E) == 0x04)
            {
                daneUzytkownikaStart = 9;
                daneDlugosc = ramkaOdp[6] + (ramkaOdp[7] << 8);
            }
            else
            {
                ostatniBlad += jezyk.BladPolaInformacyjnego; //"Błąd pola informacyjnego ramki";
                log.dodajLinie(jezyk.BladPolaInformacyjnego);
                return -1;
            }

            // The header CRC sits just before the data and covers the bytes from the info byte up
            // to it; e.g. with data at 4 the count is 2 (info and length).
            if (ramkaOdp[daneUzytkownikaStart - 1] != CRC.crc8(ramkaOdp.ToArray(), 1, daneUzytkownikaStart - 2))
            {
                ostatniBlad += jezyk.BladCrcNaglowka;   //"Błąd CRC nagłówka ramki";
                log.dodajLinie(jezyk.BladCrcNaglowka);
                return -3;
            }

            adresowanieOdp = (byte)(bajt >> 4);

            if (adresowanie != adresowanieOdp)
            {
                ostatniBlad += jezyk.BladAdresowania;
                log.dodajLinie(jezyk.BladAdresowania);
                return -4;
            }
            if (adresSprawdzac)
            {
                switch (adresowanie)
                {
                    case (0):
                        if (adres[0] != 0)
                        {
                            ostatniBlad += jezyk.BladAdresuRozgloszenia;// "Błąd adresu rozgłoszenia. Odpowiedź nie jest dostępna";
                            log.dodajLinie(jezyk.BladAdresuRozgloszenia);
                            return -7;
                        }
                        break;
                    case (1):
                        // For the one-byte mode, the reply's address byte at index 2 must equal
                        // adres[0].
                        if (adres[0] != ramkaOdp[2])
                        {
                            ostatniBlad += jezyk.BladAdresuPierwotnego;// "Błąd adresu pierwotnego";
                            log.dodajLinie(jezyk.BladAdresuPierwotnego);
                            return -5;
                        }
                        break;
                    case (2):
                    case (3):
                        // Four-byte addresses arrive highest byte first, the same order
                        // ZlozRamkeRozkazu writes them.
                        if (adres[3] != ramkaOdp[2] ||
                            adres[2] != ramkaOdp[3] ||
                            adres[1] != ramkaOdp[4] ||
                            adres[0] != ramkaOdp[5])
                        {
                            ostatniBlad += jezyk.BladAdresuWtornego;//"Błąd adresu wtórnego";
                            log.dodajLinie(jezyk.BladAdresuWtornego);
                            return -6;
                        }
                        break;
                    default: break;
                }
            }
            // Taken from the reply, so a later request follows whatever encryption the meter
            // answered with.
            szyfrowanie = ((ramkaOdp[1] & 0x40) > 0);

            // The data CRC is checked over the bytes as received, before decryption, at position
            // data start plus length.
            if (ramkaOdp[daneUzytkownikaStart + daneDlugosc] != CRC.crc8(ramkaOdp.ToArray(), daneUzytkownikaStart, daneDlugosc))
            {
                ostatniBlad += jezyk.BladCrcDanych;   //"Błąd CRC danych ramki";
                log.dodajLinie(jezyk.BladCrcDanych);
                return -8;
            }

            if (szyfrowanie)
            {
                byte[] szyfr = new byte[16];
                szyfr[0] = ramkaOdp[daneUzytkownikaStart];
                szyfr[1] = ramkaOdp[daneUzytkownikaStart + 1];

                for (int i = 2; i < 16; i++)
                    szyfr[i] = (byte)(199 - i * 3);

                // Drops the CRC and the closing 0x16 at the end and everything up to the two nonce
                // bytes, leaving only the ciphertext.
                List<byte> frame = new List<byte>(ramkaOdp);
                frame.RemoveRange(ramkaOdp.Count - 2, 2);
                frame.RemoveRange(0, daneUzytkownikaStart + 2);

                byte[] dane = frame.ToArray();

                byte[] buforCrypt = new byte[dane.Length];

                apVmpc vmpc = new apVmpc();
                byte[] stala = new byte[16]; // placeholder klucza

                vmpc.setupKSA(stala, szyfr);
                vmpc.crypt(dane, ref buforCrypt, (short)dane.Length);

                // Plaintext is written back from the data start over the nonce, so the command
                // byte ends up at daneUzytkownikaStart just as in an unencrypted reply.
                for (int i = 0; i < buforCrypt.Length; i++)
                {
                    ramkaOdp[daneUzytkownikaStart + i] = buforCrypt[i];
                }
            }

            if (ramkaOdp[daneUzytkownikaStart] != rozkaz)
            {
                ostatniBlad += jezyk.BladRozkazu;   //"Błąd odebranego rozkazu";
                log.dodajLinie(jezyk.BladRozkazu);
                return -2;
            }

            parametryOdczyt.Clear();
            // The byte after the command holds the status: the low four bits are the error code
            // turned into text, and the high four bits are the command version.
            indeks = daneUzytkownikaStart + 1;
            p = new parametrOdczytowy();
            int temp = ramkaOdp[indeks] & 0x0F;
            p.iWartosc = temp;
            p.nazwa = "Kod błędu";

            switch (temp)
            {
                case 0x00:
                    p.sWartosc = jezyk.BladBrak;//"Brak błędu";
                    break;
                case 0x01:
                    p.sWartosc = jezyk.BladUprawnien;//"Brak uprawnień do wykonania rozkazu";
                    break;
                case 0x02:
                    p.sWartosc = jezyk.BladFlash;//"Bład Flash";
                    break;
                case 0x03:
                    p.sWartosc = jezyk.BladParametrWejsciowy;//"Błędny parametr wejściowy";
                    break;
                case 0x04:
                    p.sWartosc = jezyk.BladCzesciowySukces;
                    break;
                case 0x05:
                    p.sWartosc = jezyk.brakDanych;//"Brak żądanych danych";
                    break;
                case 0x06:
                    p.sWartosc = jezyk.BladCrcRekordu;//"Błąd CRC Rekordu";
                    break;
                case 0x07:
                    p.sWartosc = jezyk.BladZapisZablokowany;//"Błąd zapisu - nośnik zablokowany";
                    break;
                default:
                    p.sWartosc = jezyk.BladNieznanyBlad;
                    break;
            }
            parametryOdczyt.Add(p);
            // A non-zero error code is appended to ostatniBlad, but the method still returns 0;
            // callers read the code from the first entry of parametryOdczyt.
            if (temp > 0)
            {
                ostatniBlad += p.sWartosc;
                log.dodajLinie(p.sWartosc);
            }
            UstawWersjeRozkazu(ramkaOdp[indeks]);
            return 0;
        }

        /// <summary>
        /// Keeps the high four bits; e.g. a status byte 0x23 gives version 2, while its low bits
        /// (3) were the error code.
        /// </summary>
        private void UstawWersjeRozkazu(int wartosc)
        {
            try
            {
                numerWersjiRozkazu = wartosc >> 4;
            }
            catch
            {
                numerWersjiRozkazu = 0;
            }
        }

        /// <summary>
        /// Decodes the reply to a factory-data command into parametryOdczyt, after the status entry
        /// left by analizaWspolna. Fields are read in fixed order from two bytes past the command:
        /// production date, serial, build date and time, software and PCB versions, variant, chip
        /// ID and memory sizes. Multi-byte numbers are little-endian.
        /// </summary>
        private int analizaDanychFabrycznych()
        {
            indeks = daneUzytkownikaStart + 2;
            p = new parametrOdczytowy();
            p.nazwa = "Data produkcji";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The four bytes are counted as seconds from 1970-01-01; e.g. 86400 gives 1970-01-02.
            dt = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(p.iWartosc);
            p.sWartosc = dt.ToShortDateString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT_STRING;
            parametryOdczyt.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Nr fabryczny";
            // Printed as hex with the highest byte first, so bytes 78 56 34 12 give "12345678".
            p.sWartosc = String.Format("{0:x2}{1:x2}{2:x2}{3:x2}", ramkaOdp[indeks + 3], ramkaOdp[indeks + 2],
                ramkaOdp[indeks + 1], ramkaOdp[indeks]);
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Data kompilacji oprogramowania";
            p.sWartosc = String.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}",
                (char)ramkaOdp[indeks], (char)ramkaOdp[indeks + 1], (char)ramkaOdp[indeks + 2],
                (char)ramkaOdp[indeks + 3], (char)ramkaOdp[indeks + 4], (char)ramkaOdp[indeks + 5],
                (char)ramkaOdp[indeks + 6], (char)ramkaOdp[indeks + 7], (char)ramkaOdp[indeks + 8],
                (char)ramkaOdp[indeks + 9], (char)ramkaOdp[indeks + 10]);
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            // 11 characters are read but the position moves 12, skipping one byte after the text;
            // the time field below also skips one byte after its 8 characters.
            indeks += 12;

            p = new parametrOdczytowy();
            p.nazwa = "Czas kompilacji oprogramowania";
            p.sWartosc = String.Format("{0}{1}{2}{3}{4}{5}{6}{7}",
                (char)ramkaOdp[indeks], (char)ramkaOdp[indeks + 1], (char)ramkaOdp[indeks + 2],
                (char)ramkaOdp[indeks + 3], (char)ramkaOdp[indeks + 4], (char)ramkaOdp[indeks + 5],
                (char)ramkaOdp[indeks + 6], (char)ramkaOdp[indeks + 7]);
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            indeks += 9;

            p = new parametrOdczytowy();
            p.nazwa = "Nr wersji oprogramowania";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // Dots go after the first and third digits; e.g. 10203 becomes "1.02.03".
            p.sWartosc = p.iWartosc.ToString().Insert(1, ".").Insert(4, ".");
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            indeks += 2;

            p = new parametrOdczytowy();
            p.nazwa = "Nr wersji PCB";
            p.iWartosc = ramkaOdp[indeks];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            indeks++;


            p = new parametrOdczytowy();
            p.nazwa = "Nr wykonania FAUN";
            p.iWartosc = ramkaOdp[indeks];

            // Known codes 0-4 get a description; any other value gets the unknown-value text.
            switch (p.iWartosc)
            {
                case 0:
                    p.sWartosc = "standard";
                    break;
                case 1:
                    p.sWartosc = "Honeywell";
                    break;
                case 2:
                    p.sWartosc = "wykonanie bez stałej impulsu na tabliczce (polska)";
                    break;
                case 3:
                    p.sWartosc = "wykonanie bez stałej impulsu na tabliczce (angielska)";
                    break;
                case 4:
                    p.sWartosc = "wykoananie PEC Quabetec";
                    break;
                default:
                    p.sWartosc = "Nieznana wartość";
                    break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT_STRING;
            parametryOdczyt.Add(p);
            indeks++;

            p = new parametrOdczytowy();
            p.nazwa = "Identyfikacja uC";
            p.sWartosc = String.Format("{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}{6:x2}{7:x2}",
                ramkaOdp[indeks + 7], ramkaOdp[indeks + 6], ramkaOdp[indeks + 5], ramkaOdp[indeks + 4],
                ramkaOdp[indeks + 3], ramkaOdp[indeks + 2], ramkaOdp[indeks + 1], ramkaOdp[indeks]);
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            indeks += 8;

            p = new parametrOdczytowy();
            p.nazwa = "Rozmiar pamięci zewnętrznej";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT_STRING;
            p.jednostka = "B";
            parametryOdczyt.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Rozmiar strony pamięci zewnętrznej";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT_STRING;
            p.jednostka = "B";
            // indeks is not advanced past the page-size field, since nothing is read after it by
            // position.
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Rozmiar FLASH";
            // indeks - 12 points back to the start of the 8-byte chip identification (8 bytes of
            // ID plus 4 of memory size), so the flash size is its first two bytes, low byte first.
            p.iWartosc = (ramkaOdp[indeks - 11] << 8) + ramkaOdp[indeks - 12];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            return 0;
        }
        /// <summary>
        /// Sends one command and checks the reply. A null parameter list selects the parameterless
        /// frame. Returns 0 on success, -1 if no valid frame arrived, -2 if analizaWspolna rejected
        /// it, and -3 on an exception. The port is closed on every failure and on success only when
        /// zamknacCOM is true.
        /// </summary>
        private int zapisDanych(byte rozkaz, List<parametrZapisowy> parametry, bool zamknacCOM)
        {
            try
            {
                if (parametry != null)
                    ZlozRamkeRozkazu(rozkaz, parametry);
                else
                    ZlozRamkeRozkazu(rozkaz); 

                // Waking the optical head comes after the frame is built and before the write, so
                // the wake-up time is not spent building the frame.
                if (opto)
                    ObudzOptozlacze();
                if (!portCom.IsOpen)
                    portCom.Open();
                portCom.Write(ramkaPytKodowana, 0, dlugoscPyt);
                sb.Remove(0, sb.Length);
                for (i = 0; i < dlugoscPyt; i++)
                    sb.Append(ramkaPytKodowana[i].ToString("X2") + " ");
                ramkaWyslana = sb.ToString();
                if (OdbierzRamke() < 0)
                {
                    portCom.Close();
                    return -1;
                }
                if (zamknacCOM)
                    portCom.Close();

                // Runs after the port may have been closed, since it only reads the buffered
                // ramkaOdp.
                if (analizaWspolna() < 0)
                {
                    portCom.Close();
                    return -2;
                }
            }
            catch (Exception err)
            {
                ostatniBlad += err.Message;
                log.dodajLinie(err.Message);
                portCom.Close();
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Sends a burst of 0x55 bytes to wake the optical head, but only when the line has been
        /// idle longer than 260 bit times. Parity is switched off during the burst and restored
        /// afterwards, also after an exception.
        /// </summary>
        private void ObudzOptozlacze()
        {
            Parity parzystoscTmp = portCom.Parity;
            try
            {
                // Burst size and idle limit scale with the baud rate; e.g. at 9600 baud that is
                // 2112 bytes and a limit of 27 ms (1000/9600 ms per bit times 260).
                int czasNaBudzenie = (int)(0.22d * portCom.BaudRate);
                int czasMinNiemaRuchu = (int)((1000d / portCom.BaudRate) * 260d);
                byte[] budzik = new byte[czasNaBudzenie];
                for (int n = 0; n < czasNaBudzenie; n++)
                    budzik[n] = 0x55;
                if (!portCom.IsOpen)
                    portCom.Open();

                if ((DateTime.Now - ostatniaTransmisja).TotalMilliseconds > czasMinNiemaRuchu)
                {
                    // A pause of 70 bit times plus 10 ms before the burst; at 9600 baud about 17
                    // ms.
                    Thread.Sleep((int)((1000d / portCom.BaudRate) * 70d) + 10);

                    portCom.Parity = Parity.None;

                    DateTime poczatekBudzenia = DateTime.Now;
                    portCom.Write(budzik, 0, czasNaBudzenie);

                    DateTime koniecBudzenia = DateTime.Now;
                    // Tops the burst up with sleep so that writing and waiting together last at
                    // least 2200 ms; a longer write adds no sleep.
                    k = 2200 - (int)(koniecBudzenia - poczatekBudzenia).TotalMilliseconds;
                    if (k > 0)
                        Thread.Sleep(k);

                    // A further pause of 33 bit times plus 1 ms (4 ms at 9600 baud) before the
                    // original parity returns for the real frame.
                    Thread.Sleep((int)((1000d / portCom.BaudRate) * 33d) + 1);
                    portCom.Parity = parzystoscTmp;
                }
            }
            catch (Exception err)
            {
                // Replaces rather than appends the error text, closes the port and stamps
                // ostatniaTransmisja, so the next call measures idle time from this failure.
                ostatniBlad = err.Message;
                log.dodajLinie(ostatniBlad);
                portCom.Close();
                portCom.Parity = parzystoscTmp;
                ostatniaTransmisja = DateTime.Now;
            }
          
        }
    }
}
