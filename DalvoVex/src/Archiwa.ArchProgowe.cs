/*
 * Exposes the decoded archive records of the Archiwa object as string arrays, closes the port,
 * reads the user configuration of a circuit and decodes threshold-archive response frames into the
 * shared rekord list. The decoders analizArchProgowe0 and analizArchProgowe1 fill rekord with
 * parametrOdczytowy entries, and sRekord, sjRekord and snRekord then read values, units and names
 * back out of it. OdczytKonfiguracjiUzytkownikaObiegu has to run before a threshold record is
 * decoded, because the unit of the threshold value comes from taryfa1 and taryfa2, which it sets.
 * Failures are reported through ostatniBlad together with a null or negative result. The instance
 * fields i, j, indeks, p and tablicaStringOdczyt serve as shared scratch space.
 */
using System;
using System.Collections.Generic;

namespace DalvoVex
{
    public partial class Archiwa : IArchiwa
    {
        /// <summary>
        /// Pobiera ostatni komunikat błędu
        /// </summary>
        /// <returns></returns>
        public string OstatniBlad
        {
            // Holds the message of the most recent caught exception or error condition, and it is
            // not cleared by later successful calls.
            get { return ostatniBlad; }
        }

        /// <summary>
        /// Pobiera ostatni wczytany rekord w postaci tablicy stringów
        /// </summary>
        /// <returns>Tablica stringów z wartościami bez jednostek</returns>
        public string[] sRekord()
        {
            // Any exception raised while copying, such as a null rekord list, is caught below and
            // turned into a null result with the message stored in ostatniBlad.
            try
            {
                // A new array is built on each call, so arrays returned earlier are not changed
                // when tablicaStringOdczyt is reassigned.
                tablicaStringOdczyt = new string[rekord.Count];
                // Copying stops at the first null entry, which leaves the remaining slots null,
                // while an entry whose sWartosc is null is shown as a single space.
                for (i = 0; (i < rekord.Count) && (rekord[i] != null); i++)
                    if (rekord[i].sWartosc == null)
                        tablicaStringOdczyt[i] = " ";
                    else
                        tablicaStringOdczyt[i] = rekord[i].sWartosc;
            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                return null;
            }
            return tablicaStringOdczyt;
        }

        /// <summary>
        /// Pobiera rekordy awarii w porządku, w którym były odczytane
        /// </summary>
        /// <param name="nrRekordu">Indeks z przedziału [0..(liczba rekordów do odczytania - 1)]. Do odczytania zawsze jest dostępnych 7 rekordów awarii</param>
        /// <returns>Tablica stringów z wartościami bez jednostek</returns>
        public string[] sRekordAwarii(int nrRekordu)
        {
            try
            {
                // An empty slot returns null without setting ostatniBlad, whereas an out-of-range
                // nrRekordu throws and is caught below with its message recorded.
                if (rekordyAwarii[nrRekordu][0] == null)
                {
                    return null;
                }
                // A failure record always has 27 entries, so the array size is fixed instead of
                // being taken from the list.
                tablicaStringOdczyt = new string[27];
                for (i = 0; (i < 27) && (rekordyAwarii[nrRekordu][i] != null); i++)
                    if (rekordyAwarii[nrRekordu][i].sWartosc == null)
                        tablicaStringOdczyt[i] = " ";
                    else
                        tablicaStringOdczyt[i] = rekordyAwarii[nrRekordu][i].sWartosc;
                
            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                return null;
            }
            return tablicaStringOdczyt;
        }

        /// <summary>
        /// Pobiera rekordy awarii w porządku chronologicznym
        /// </summary>
        /// <param name="indeks">Indeks z przedziału [0..(liczba rekordów do odczytania - 1)]. Do odczytania zawsze jest dostępnych 7 rekordów awarii</param>
        /// <returns>Tablica stringów z wartościami bez jednostek</returns>
        public string[] sRekordAwariiSort(int indeks)
        {
            // Only the upper bound is checked here, and a negative indeks throws inside the try
            // block and ends in the catch branch.
            if (indeks >= rekordyAwariiSort.Count)
            {
                ostatniBlad = "Indeks poza zakresem. Poprawny zakres to 0 - " + rekordyAwarii.Count;
                return null;
            }
            try
            {
                // rekordyAwariiSort holds positions in rekordyAwarii in chronological order, and a
                // value of -1 marks an empty slot, which is returned as the single-element array
                // "---".
                if (rekordyAwariiSort[indeks] > -1)
                    tablicaStringOdczyt = new string[27];
                else
                {
                    tablicaStringOdczyt = new string[1];
                    tablicaStringOdczyt[0] = "---";
                    return tablicaStringOdczyt;
                }
                // Unlike sRekordAwarii, this loop does not stop at null entries, so a null element
                // raises an exception that is caught below and produces a null result.
                for (i = 0; (i < 27); i++)
                    if (rekordyAwarii[rekordyAwariiSort[indeks]][i].sWartosc == null)
                        tablicaStringOdczyt[i] = " ";
                    else
                        tablicaStringOdczyt[i] = rekordyAwarii[rekordyAwariiSort[indeks]][i].sWartosc;

            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                return null;
            }
            return tablicaStringOdczyt;
        }

        /// <summary>
        /// Pobiera ostatni wczytany rekord w postaci tablicy z jednostkami w postaci stringów
        /// </summary>
        /// <returns></returns>
        public string[] sjRekord()
        {
            try
            {
                // The array is one longer than rekord because slot 0 carries the command version
                // number, so the unit of rekord[k] lands at index k+1, and with 12 entries the
                // result has 13 slots.
                tablicaStringOdczyt = new string[rekord.Count + 1];
                tablicaStringOdczyt[0] = nrWersjiRozkazu.ToString();
                for (i = 0; (i < rekord.Count) && (rekord[i] != null); i++)
                    if (rekord[i].jednostka != null)
                        tablicaStringOdczyt[i + 1] = rekord[i].jednostka;
                    else
                        tablicaStringOdczyt[i + 1] = " ";
            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                return null;
            }
            return tablicaStringOdczyt;
        }

        /// <summary>
        /// Pobiera rekord z jednostkami w postaci tablicy stringów
        /// </summary>
        /// <param name="nrRekordu">Indeks z przedziału [0..(liczba rekordów do odczytania - 1)]. Do odczytania zawsze jest dostępnych 7 rekordów awarii</param>
        /// <returns></returns>
        public string[] sjRekordAwarii(int nrRekordu)
        {
            try
            {
                if (rekordyAwarii[nrRekordu][0] == null)
                {
                    return null;
                }
                // 28 slots: the version number in slot 0, followed by the units of the 27
                // failure-record entries.
                tablicaStringOdczyt = new string[28];
                tablicaStringOdczyt[0] = nrWersjiRozkazu.ToString();

                for (i = 0; (i < 27) && (rekordyAwarii[nrRekordu][i] != null); i++)
                    if (rekordyAwarii[nrRekordu][i].jednostka != null)
                        tablicaStringOdczyt[i + 1] = rekordyAwarii[nrRekordu][i].jednostka;
                    else
                        tablicaStringOdczyt[i + 1] = " ";

            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                return null;
            }
            return tablicaStringOdczyt;
        }

        /// <summary>
        /// Pobiera ostatni wczytany rekord w postaci tablicy z nazwami w postaci stringów
        /// </summary>
        /// <returns></returns>
        public string[] snRekord()
        {
            try
            {
                // Same pattern as sRekord, but copies the display names; a null name becomes a
                // single space.
                tablicaStringOdczyt = new string[rekord.Count];
                for (i = 0; (i < rekord.Count) && (rekord[i] != null); i++)
                    if (rekord[i].nazwa == null)
                        tablicaStringOdczyt[i] = " ";
                    else
                        tablicaStringOdczyt[i] = rekord[i].nazwa;
            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                return null;
            }
            return tablicaStringOdczyt;
        }

        /// <summary>
        /// Zamyka port i zwalnia wszelkie zajęte zasoby
        /// </summary>
        /// <returns></returns>
        public int Zamknij()
        {
            // The frame and port are closed first, so chart parameters are saved even after
            // communication has ended.
            ramka.Zamknij();
            if (WykresParametry != null)
            {
               // The chart settings are written to Wykres.txt in a "dll" folder relative to the
               // current working directory; a non-zero result from Zapisz is reported as 1.
               if (WykresParametry.Zapisz(System.IO.Path.Combine("dll", "Wykres.txt")) != 0)
                {
                    ostatniBlad = WykresParametry.OstatniBlad;
                    return 1;
                }
               else
               {
                   // On a successful save ostatniBlad is still overwritten with
                   // WykresParametry.OstatniBlad, so a message left there replaces the previous
                   // one.
                   ostatniBlad = WykresParametry.OstatniBlad;
               }
               return 0;
            }
            return 0;
        }

        /// <summary>
        /// Sends command 86 with a one-byte circuit number and decodes the tariff threshold types
        /// from the reply. Returns -5 if the read fails and -3 if decoding fails, otherwise 0.
        /// zamknacCOM is passed through to odczyt.
        /// </summary>
        public int OdczytKonfiguracjiUzytkownikaObiegu(byte nrObiegu, bool zamknacCOM)
        {
            // Any circuit number above 1 is folded to 0, so only 0 and 1 reach the device.
            if (nrObiegu > 1)
                parametry[0] = 0;
            else
                parametry[0] = nrObiegu;
            // The parameter list is cleared first so that parameters from an earlier command are
            // not sent again with this one.
            parametryZapis.Clear();
            parametryZapis.Add(new parametrZapisowy(parametry, 1));
            if (odczyt((byte)86, parametryZapis, zamknacCOM) < 0)
                return -5;
            // The reply is taken from ramka.Odpowiedz, which odczyt is expected to have filled;
            // since the analysis only ever returns 0, -3 can only arise if it is changed to report
            // errors.
            if (analizaKonfiguracjiUzytkownikaObiegu(ramka.Odpowiedz) < 0)
                return -3;
            return 0;
        }

        private int analizaKonfiguracjiUzytkownikaObiegu(List<byte> ramkaOdp)
        {
            // The configuration byte sits 4 bytes past the first user-data byte after the two-byte
            // offset.
            indeks = daneUzytkownikaStart + 2 + 4;
            // Bits 2–4 give the threshold type of tariff 1 and bits 5–7 that of tariff 2; for
            // example, byte 0xA4 gives taryfa1 = (0xA4 & 0x1C) >> 2 = 1 and taryfa2 = (0xA4 &
            // 0xE0) >> 5 = 5.
            taryfa1 = (byte)((ramkaOdp[indeks] & 0x1C) >> 2);
            taryfa2 = (byte)((ramkaOdp[indeks] & 0xE0) >> 5);
            return 0;
        }

        private int analizArchProgowe(List<byte> ramkaOdp)
        {
            // Selects the frame layout by the version number of the command; any other version
            // returns 0 and leaves rekord with its previous contents.
            if (nrWersjiRozkazu == 0)
            {
                return analizArchProgowe0(ramkaOdp);
            }
            if (nrWersjiRozkazu == 1)
            {
                return analizArchProgowe1(ramkaOdp);
            }
            return 0;
        }

        private int analizArchProgowe0(List<byte> ramkaOdp)
        {
            // The record starts two bytes after daneUzytkownikaStart, and every multi-byte field
            // is little-endian; the layout is number 4, two times 4+4, tariff 1, two hour counters
            // 4+4, energy 4, volume 4, threshold 2, tariff energy 4, tariff volume 4, total time
            // 4, CRC 2.
            rekord.Clear(); //Bo inaczej na sumę byłyby elementy poprzedniej analizy
            //Indeksowanie w zmiennej pomocniczej
            indeks = daneUzytkownikaStart + 2;
            
            p = new parametrOdczytowy();
            p.nazwa = "Nr rekordu";
            // Little-endian assembly: bytes 0x10 0x27 0x00 0x00 give 0x2710 = 10000. A top byte of
            // 0x80 or more makes the int negative because the shift reaches the sign bit.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            indeks += 4;
            rekord.Add(p);

            // indeks now points at the first time field, so indeks+8 is the tariff byte that
            // follows both time fields, and its bit 7 is the automatic-change flag that the tariff
            // number masks out below.
            CzasAutoZmiana = (ramkaOdp[indeks+8] & 0x80) > 0;
            

            p = new parametrOdczytowy();
            p.nazwa = "Czas ustąpienia przekroczenia progu taryfy";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The raw 32-bit time value is turned into display text by czasOblicz, while iWartosc
            // keeps the raw number.
            p.sWartosc = czasOblicz(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Czas wystąpienia przekroczenia progu taryfy";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = czasOblicz(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Nr taryfy";
            // The post-increment consumes the single tariff byte, and the low 7 bits are numbered
            // from 1; for example, byte 0x82 gives tariff 3 with CzasAutoZmiana true.
            p.iWartosc = (ramkaOdp[indeks++] & 0x7f) + 1;
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy przelicznika";
            p.jednostka = "h";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy z błędem";
            p.jednostka = "h";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Energia główna";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The raw counter is scaled by the configured energy multiplier and formatted with its
            // rounding pattern, and iWartosc keeps the unscaled count.
            p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            p.jednostka = jednostkiMnozniki.energiaJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Objętość główna";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            p.jednostka = "m3";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Wartość progu";
            // The threshold is a 16-bit little-endian value, and in this layout it is shown
            // unscaled.
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            // rekord[3] is the tariff number decoded above, so tariff 1 takes its threshold type
            // from taryfa1 and every other tariff from taryfa2; types 6 and 7, which fit in 3
            // bits, match no case and leave jednostka null.
            j = ((rekord[3].iWartosc == 1) ? taryfa1 : taryfa2);
            switch (j)
            {
                case 0:
                    p.jednostka = " ";
                    break;
                case 1:
                    p.jednostka = "kW";
                    break;
                case 2:
                    p.jednostka = "m3/h";
                    break;
                case 3:
                case 4:
                case 5:
                    p.jednostka = "C";
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 2;

            p = new parametrOdczytowy();
            p.nazwa = "Energia taryfy";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            p.jednostka = jednostkiMnozniki.energiaJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Objętość taryfy";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            p.jednostka = "m3";
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Sumaryczny czas trwania przekroczenia progu ";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            p.jednostka = "h";
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "crc16 rekordu";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            // The CRC covers every record byte from daneUzytkownikaStart+2 up to the CRC field,
            // which is 43 bytes in this layout, and the outcome is reported only as text, while
            // the decoder still returns 0.
            if (p.iWartosc != CRC.crc16(ramkaOdp, daneUzytkownikaStart + 2, indeks - daneUzytkownikaStart - 2))
                p.sWartosc = "CRC Błąd";
            else
                p.sWartosc = "CRC OK";
            rekord.Add(p);

            // A version-0 record yields 13 entries in rekord, with the CRC entry last.
            return 0;
        }
        
        

        /// <summary>
        /// Różnice z analizArchProgowe0: energia, przepływ i temperatura
        /// </summary>
        /// <param name="ramkaOdp"></param>
        /// <returns></returns>
        private int analizArchProgowe1(List<byte> ramkaOdp)
        {
            // Clearing prevents entries from an earlier frame from being appended after the new
            // ones.
            rekord.Clear(); //Bo inaczej na sumę byłyby elementy poprzedniej analizy
            //Indeksowanie w zmiennej pomocniczej
            indeks = daneUzytkownikaStart + 2;

            p = new parametrOdczytowy();
            p.nazwa = "Nr rekordu";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            indeks += 4;
            rekord.Add(p);

            // As in version 0, indeks+8 reaches the tariff byte past the two time fields, and its
            // bit 7 is read as CzasAutoZmiana.
            CzasAutoZmiana = (ramkaOdp[indeks + 8] & 0x80) > 0;


            p = new parametrOdczytowy();
            p.nazwa = "Czas ustąpienia przekroczenia progu taryfy";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = czasOblicz(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Czas wystąpienia przekroczenia progu taryfy";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = czasOblicz(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Nr taryfy";
            p.iWartosc = (ramkaOdp[indeks++] & 0x7f) + 1;
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy przelicznika";
            p.jednostka = "h";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy z błędem";
            p.jednostka = "h";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Energia główna";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // Energy takes 6 bytes here: a 32-bit counter followed by a 16-bit part that is
            // appended as at least four digits; for example, i = 56 adds "0056" after the
            // formatted value, and values above 9999 add five digits. This reuses the field i,
            // which is free because no loop is running.
            i = (ramkaOdp[indeks + 5] << 8) + ramkaOdp[indeks + 4];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie) + i.ToString().PadLeft(4, '0');
            p.jednostka = jednostkiMnozniki.energiaJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            rekord.Add(p);
            // The 6-byte energy field moves every later offset 2 bytes beyond the version-0
            // layout.
            indeks += 6;

            p = new parametrOdczytowy();
            p.nazwa = "Objętość główna";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            // The volume unit comes from jednostkiMnozniki rather than a fixed "m3" string.
            p.jednostka = jednostkiMnozniki.objetoscJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Wartość progu";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The threshold type is chosen from the tariff number as in version 0, but here it
            // also picks the multiplier. Type 0, or a type with no case, leaves sWartosc null,
            // which sRekord shows as a single space.
            j = ((rekord[3].iWartosc == 1) ? taryfa1 : taryfa2);
            switch (j)
            {
                case 0:
                    p.jednostka = " ";
                    break;
                case 1:
                    p.jednostka = "kW";
                    // A power threshold is scaled by mocMn and rounded with mocZaokraglenie, and
                    // the flow and temperature cases below follow the same pattern with their own
                    // multipliers.
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie);
                    break;
                case 2:
                    p.jednostka = "m3/h";
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie);
                    break;
                case 3:
                case 4:
                case 5:
                    p.jednostka = "C";
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 2;

            p = new parametrOdczytowy();
            p.nazwa = "Energia taryfy";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // Tariff energy uses the same 6-byte form as main energy, with its trailing 16-bit
            // part padded to four digits.
            i = (ramkaOdp[indeks + 5] << 8) + ramkaOdp[indeks + 4];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie) + i.ToString().PadLeft(4, '0');
            p.jednostka = jednostkiMnozniki.energiaJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            rekord.Add(p);
            indeks += 6;

            p = new parametrOdczytowy();
            p.nazwa = "Objętość taryfy";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            p.jednostka = jednostkiMnozniki.objetoscJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Sumaryczny czas trwania przekroczenia progu ";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The total time is divided by 60 and shown with two decimals; for example, a raw
            // value of 90 gives 1.5 formatted as "1.50", using the current culture's decimal
            // separator.
            p.dWartosc = p.iWartosc/60.0;
            p.sWartosc = p.dWartosc.ToString("f2");
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            p.jednostka = "h";
            rekord.Add(p);
            indeks += 4;

            // A version-1 record yields 12 entries, and no CRC field is decoded from the frame.
            return 0;
        }

        private int analizArchZmianKonfMetro(List<byte> ramkaOdp)
        {
            // Dispatches the decoding of configuration-change archive frames by command version in
            // the same way as analizArchProgowe, and returns 0 for versions other than 0 and 1.
            if (nrWersjiRozkazu == 0)
            {
                return analizArchZmianKonfMetro0(ramkaOdp);
            }
            if (nrWersjiRozkazu == 1)
            {
                return analizArchZmianKonfMetro1(ramkaOdp);
            }
            return 0;
        }
    }
}
