/*
 * Decodes fields of a device response frame into parametrOdczytowy entries on the shared rekord
 * list, reading every multi-byte value low byte first. Each analysis method reads from the shared
 * cursor indeks and advances it by the bytes its layout takes, so callers must position indeks
 * before the methods that do not reset it and call them in the frame's field order. The
 * fault-detection, archive-capacity, archive-timing and counter-reset decoders catch any
 * exception, store its message in ostatniBlad and return -1. The event-archive decoders clear
 * rekord, start at daneUzytkownikaStart + 2 and let exceptions reach the caller. The version
 * dispatchers choose a decoder by nrWersjiRozkazu, and OdczytCzasu sends command 0x55 and reads
 * one flag from the reply.
 */
using System;
using System.Collections.Generic;

namespace DalvoVex
{
    public partial class Archiwa : IArchiwa
    {
        #region archWykrywaniaAwarii
        /// <summary>
        /// Decodes one circuit's 22-byte fault-detection block: two configuration bytes split into
        /// seven flag entries, then groups of 2, 6, 6, 4 and 2 bytes whose entries are added only
        /// when the matching flag is set. Skipped groups still move indeks by their full size, so
        /// on success the cursor ends 22 bytes later whichever options are active. On an exception
        /// the entries already appended stay in rekord and -1 is returned.
        /// </summary>
        private int aWykrywaniaAwarii1(string nrObiegu, List<byte> ramkaOdp)
        {
            try
            {
                // The first configuration byte stays at indeks for the four entries below and is
                // passed only at the indeks++ after the registration flag.
                p = new parametrOdczytowy();
                p.nazwa = "Wykrywanie błędu odwrotnej różnicy temp " + nrObiegu;
                p.iWartosc = ramkaOdp[indeks] & 0x1;
                p.sWartosc = p.iWartosc == 1 ? "tak" : "nie";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                // indeksKonf is taken after the reverse-temperature entry, so rekord[indeksKonf]
                // is the no-flow entry added next, and offsets +3, +4 and +5 reach the LED, leak
                // and fast-leak entries tested further down.
                indeksKonf = rekord.Count;

                p = new parametrOdczytowy();
                p.nazwa = "Wykrywanie błędu braku przepływu " + nrObiegu;
                // Bits 1-2 hold the no-flow mode; a raw 2 is folded into 1, so any nonzero mode
                // reads as enabled. For example, byte 0x8B gives (0x8B & 0x6) >> 1 = 1.
                p.iWartosc = (ramkaOdp[indeks] & 0x6) >> 1;
                if (p.iWartosc == 2) p.iWartosc = 1;
                p.sWartosc = p.iWartosc == 0 ? "nie" : "tak, na podstawie wartości średniej";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Wykrywanie błędu maksymalnego przepływu " + nrObiegu;
                // Bits 3-4 select the max-flow mode; byte 0x8B gives 0x08 >> 3 = 1, the
                // average-based mode.
                p.iWartosc = (ramkaOdp[indeks] & 0x18) >> 3;
                if (p.iWartosc == 0)
                    p.sWartosc = "nieaktywne";
                else if (p.iWartosc == 1)
                    p.sWartosc = "tak, na podstawie średniej wartości";
                else if (p.iWartosc == 2)
                    p.sWartosc = "tak, na podstawie wartości chwilowej";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Rejestracja awarii " + nrObiegu;
                // Bit 7 is inverted: 0 means registration is on, so 0x8B, which has bit 7 set,
                // shows wyłączone.
                p.iWartosc = (ramkaOdp[indeks] & 0x80) >> 7;
                p.sWartosc = p.iWartosc == 0 ? "włączone" : "wyłączone";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks++;

                p = new parametrOdczytowy();
                p.nazwa = "Sygnalizacja awarii na diodzie LED " + nrObiegu;
                // Second configuration byte: bits 0-1 hold LED signalling, bits 2-3 the leak mode
                // and bit 4 fast-leak detection. It is consumed at the indeks++ after the
                // fast-leak entry.
                p.iWartosc = ramkaOdp[indeks] & 0x3;
                if (p.iWartosc == 0)
                {
                    p.sWartosc = "nie";
                }
                else if (p.iWartosc == 1)
                {
                    p.sWartosc = "tak";
                }
                else if (p.iWartosc == 2)
                {
                    p.sWartosc = "niedostępna";
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Wykrywanie wycieków " + nrObiegu;
                // The leak mode read here (1 or 2) is checked again later to choose the unit of
                // the leak threshold.
                p.iWartosc = (ramkaOdp[indeks] & 0xC) >> 2;
                if (p.iWartosc == 0)
                {
                    p.sWartosc = "nie";
                }
                else if (p.iWartosc == 1)
                {
                    p.sWartosc = "tak, na podstawie różnicy objętości";
                }
                else if (p.iWartosc == 2)
                {
                    p.sWartosc = "tak, na podstawie różnicy objętości masowej";
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Wykrywanie szybkich wycieków " + nrObiegu;
                p.iWartosc = (ramkaOdp[indeks] & 0x10) >> 4;
                p.sWartosc = p.iWartosc == 0 ? "wyłączone" : "włączone";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks++;

                //aktualna konfiguracja jest przechowywana jako pierwsze parametry rekordu co ułatwia analizę
                if (rekord[rekord.Count - 5].iWartosc > 0)
                {
                    // Seven entries have been added since the method began, so rekord.Count - 5
                    // equals indeksKonf + 1, the max-flow entry. The 2-byte value is in tenths, so
                    // bytes 0x2C 0x01 give 300 and are shown as 30.0 m3/h.
                    p = new parametrOdczytowy();
                    p.nazwa = "Wartość przepływu do błędu " + nrObiegu;
                    p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * 0.1;
                    p.sWartosc = p.dWartosc.ToString("f1");
                    p.jednostka = "m3/h";
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    rekord.Add(p);
                }
                // Steps past the max-flow value whether or not it was decoded, which keeps the
                // following offsets fixed.
                indeks += 2;


                // The no-flow group is three 2-byte values: a time in hours, dT in tenths of a
                // degree and a flow in dm3/h. It is decoded only when no-flow detection is on;
                // otherwise its 6 bytes are skipped in one step.
                if (rekord[indeksKonf].iWartosc > 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "Czas do błędu braku przepływu " + nrObiegu;
                    p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString();
                    p.jednostka = "h";
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    rekord.Add(p);
                    indeks += 2;

                    p = new parametrOdczytowy();
                    p.nazwa = "Wartość dT do błędu braku przepływu " + nrObiegu;
                    p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                    // Raw tenths of a degree, so 253 is shown as 25.3.
                    p.dWartosc = p.iWartosc * 0.1;
                    p.sWartosc = p.dWartosc.ToString("f1");
                    p.jednostka = "C";
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    rekord.Add(p);
                    indeks += 2;

                    p = new parametrOdczytowy();
                    p.nazwa = "Wartość przepływu do błędu braku przepływu " + nrObiegu;
                    p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString();
                    p.jednostka = "dm3/h";
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    rekord.Add(p);
                    indeks += 2;
                }
                else
                {
                    indeks += 6;
                }

                // indeksKonf + 4 is the leak entry; its 6-byte group holds a 4-byte threshold
                // followed by a 2-byte reaction time.
                if (rekord[indeksKonf + 4].iWartosc > 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "Próg sygnalizacji wycieku " + nrObiegu;
                    // A 32-bit value in thousandths, so raw 1500 is shown as 1.500. A top byte of
                    // 0x80 or more makes the shifted int negative.
                    p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * 0.001;
                    p.sWartosc = p.dWartosc.ToString("f3");
                    // The unit follows the leak mode: 1 gives dm3 and 2 gives t.
                    if (rekord[indeksKonf + 4].iWartosc == 1)
                        p.jednostka = "dm3";
                    else if (rekord[indeksKonf + 4].iWartosc == 2)
                        p.jednostka = "t";
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    rekord.Add(p);
                    indeks += 4;

                    p = new parametrOdczytowy();
                    p.nazwa = "Czas reakcji na wyciek " + nrObiegu;
                    p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString();
                    p.jednostka = "h";
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    rekord.Add(p);
                    indeks += 2;
                }
                else
                    indeks += 6;

                // indeksKonf + 5 is the fast-leak flag; its 4-byte group is a percentage threshold
                // followed by a reaction time.
                if (rekord[indeksKonf + 5].iWartosc > 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "Próg sygnalizacji szybkiego wycieku " + nrObiegu;
                    p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString();
                    p.jednostka = "%";
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    rekord.Add(p);
                    indeks += 2;

                    p = new parametrOdczytowy();
                    p.nazwa = "Czas reakcji na szybki wyciek " + nrObiegu;
                    p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                    // The stored value counts tens of seconds, so raw 6 is shown as 60 s.
                    p.iWartosc *= 10;
                    p.sWartosc = p.iWartosc.ToString();
                    p.jednostka = "s";
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    rekord.Add(p);
                    indeks += 2;
                }
                else
                    indeks += 4;


                // Only LED mode 1 decodes the error-code mask. Other modes still consume its 2
                // bytes through the indeks += 2 after the block.
                if (rekord[indeksKonf + 3].iWartosc == 1)
                {
                    int iWartoscOdczytana = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];

                    // AnalizaMaskiKoduBledu turns the 16-bit mask into the text stored in a STRING
                    // entry.
                    string kodyBledow = AnalizaMaskiKoduBledu(iWartoscOdczytana);
                    p = new parametrOdczytowy();
                    p.nazwa = "Kody błędów sygnalizowanych diodą LED " + nrObiegu;
                    p.sWartosc = kodyBledow;
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    rekord.Add(p);
                }
                indeks += 2;
            }
            catch (Exception Wyjatek)
            {
                // Any failure, such as an index past the end of a short frame, is reported through
                // ostatniBlad, while indeks and rekord keep the state they had reached.
                ostatniBlad = Wyjatek.Message;
                return -1;
            }
            return 0;
        }
        #endregion

        #region aPojemnoscArch
        /// <summary>
        /// Decodes a 36-byte capacity block: seven 2-byte archive capacities, 2 reserved bytes,
        /// then five 4-byte values attached to five of those capacity entries. indeksKonf marks the
        /// first capacity entry added here.
        /// </summary>
        private int aPojemnoscArch(List<byte> ramkaOdp)
        {
            try
            {
                indeksKonf = rekord.Count;
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. rozliczeniowego";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. rocznego";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. miesiecznego";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. dobowego";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. godzinnego";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. o zmiennym okresie";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. taryfowego";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                indeks += 2;

                //rezerwa
                indeks += 2;

                // The 4-byte values are attached counting back from the end of the seven new
                // entries. The first goes to rekord.Count - 2 (variable period), then to the
                // hourly, daily, monthly and yearly entries in turn; the settlement and tariff
                // entries get none. These offsets hold only while nothing else is appended to
                // rekord in between.
                rekord[rekord.Count - 2].Wartosc = new Archiwa(ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks], archiwaTyp);
                // OR-ing keeps the INT flag and adds MASKA_ARCHIWUM, marking that Wartosc holds an
                // Archiwa built from the 32-bit value and archiwaTyp.
                rekord[rekord.Count - 2].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;


                rekord[rekord.Count - 3].Wartosc = new Archiwa(ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks], archiwaTyp);
                rekord[rekord.Count - 3].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;


                rekord[rekord.Count - 4].Wartosc = new Archiwa(ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks], archiwaTyp);
                rekord[rekord.Count - 4].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;

                rekord[rekord.Count - 5].Wartosc = new Archiwa(ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks], archiwaTyp);
                rekord[rekord.Count - 5].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;

                rekord[rekord.Count - 6].Wartosc = new Archiwa(ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks], archiwaTyp);
                rekord[rekord.Count - 6].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;
            }

            catch (Exception Wyjatek)
            {
                // If the frame ends partway through, capacity entries added before the failure
                // stay in rekord, some without their Archiwa value.
                ostatniBlad = Wyjatek.Message;
                return -1;
            }
            return 0;
        }
        #endregion

        #region aCzasArch
        //analiza rozkazu odczytu parametrów czasowych archiwizacji 
        private int aCzasArch(List<byte> ramkaOdp)
        {
            // Reads 11 bytes: two 2-byte periods in minutes, then seven single-byte calendar
            // settings, each shown as its plain number. typWartosci is not assigned, so these
            // entries keep the parametrOdczytowy default.
            try
            {
                p = new parametrOdczytowy();
                p.nazwa = "Okres uśredniania";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.jednostka = "min";

                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Okres zapisu danych minutowych";
                p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.jednostka = "min";

                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Miesiąc zapisu archiwum rocznego";
                // From here on each field is one byte, so indeks moves by 1 instead of 2.
                p.iWartosc = ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();

                rekord.Add(p);
                indeks++;

                p = new parametrOdczytowy();
                p.nazwa = "Dzień zapisu archiwum rocznego i miesięcznego";
                p.iWartosc = ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();

                rekord.Add(p);
                indeks++;

                p = new parametrOdczytowy();
                p.nazwa = "Godzina zapisu archiwum rocznego";
                p.iWartosc = ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();

                rekord.Add(p);
                indeks++;

                p = new parametrOdczytowy();
                p.nazwa = "Godzina zapisu archiwum rozliczeniowego";
                p.iWartosc = ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();

                rekord.Add(p);
                indeks++;

                p = new parametrOdczytowy();
                p.nazwa = "Dzień zapisu archiwum rozliczeniowego";
                p.iWartosc = ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();

                rekord.Add(p);
                indeks++;

                p = new parametrOdczytowy();
                p.nazwa = "Miesiąc zapisu archiwum rozliczeniowego";
                p.iWartosc = ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                rekord.Add(p);
                indeks++;

                p = new parametrOdczytowy();
                p.nazwa = "Cykle zapisu archiwum rozliczeniowego";
                // A settlement cycle of 0 means monthly and 1 means yearly.
                p.iWartosc = ramkaOdp[indeks];
                if (p.iWartosc == 0)
                    p.sWartosc = "Miesięczny";
                else if (p.iWartosc == 1)
                    p.sWartosc = "Roczny";
                rekord.Add(p);
                indeks++;
            }
            catch (Exception Wyjatek)
            {
                ostatniBlad = Wyjatek.Message;
                return -1;
            }
            return 0;
        }
        #endregion

        #region aZerowanieLicznika
        //analizuje rozkaz odczytu czasu zerowania licznika
        private int aZerowanieLicznika(string nazwa, string jedn, List<byte> ramkaOdp)
        {
            try
            {
                // Reads one 4-byte value tagged DATA. sWartosc is the raw number rather than
                // formatted text, and jednostka is set only when jedn is non-null.
                p = new parametrOdczytowy();
                p.nazwa = nazwa;
                p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
                if (jedn != null) p.jednostka = jedn;
                rekord.Add(p);
                indeks += 4;
            }
            catch (Exception Wyjatek)
            {
                ostatniBlad = Wyjatek.Message;
                return -1;
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Sends command 0x55 with no extra parameters through odczyt and passes zamknaCom on. A
        /// nonzero result clears CzasAutoZmiana and returns -1. On success, the byte at
        /// daneUzytkownikaStart + 6 of ramka.Odpowiedz sets CzasAutoZmiana, which is true only when
        /// that byte is exactly 1.
        /// </summary>
        public int OdczytCzasu(bool zamknaCom)
        {
            if (odczyt(0x55, null, zamknaCom) != 0) //dodatkowe parametry rozkazu
            {
                CzasAutoZmiana = false;
                return -1;
            }

            CzasAutoZmiana = ramka.Odpowiedz[daneUzytkownikaStart + 6] == 1;

            return 0;
        }

        //analiza archiwum zdarzeń w zależności od wersji rozkazu
        private int analizArchZdarzen(List<byte> ramkaOdp)
        {
            // Version 0 records end with a CRC check and version 1 records do not. Any other
            // version returns 0 without touching rekord or indeks.
            if (nrWersjiRozkazu == 0)
            {
                return analizArchZdarzen0(ramkaOdp);
            }
            else if (nrWersjiRozkazu == 1)
            {
                return analizArchZdarzen1(ramkaOdp);
            }
            else
                return 0;
        }

        /// <summary>
        /// Rebuilds rekord from one 18-byte event record at daneUzytkownikaStart + 2: a record
        /// number, date, working hours and event code of 4 bytes each, followed by a 2-byte CRC.
        /// There is no try block here, so a short frame throws to the caller.
        /// </summary>
        private int analizArchZdarzen0(List<byte> ramkaOdp)
        {
            rekord.Clear();
            indeks = daneUzytkownikaStart + 2;

            p = new parametrOdczytowy();
            p.nazwa = "Nr rekordu";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Data zapisu rekordu";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            // czasObliczData produces the date text; the time entry that follows reads dt and
            // consumes no bytes.
            p.sWartosc = czasObliczData(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Czas zapisu rekordu";
            // dt is not assigned in this method; whatever it holds after czasObliczData is shown
            // as the record time.
            p.sWartosc = dt.ToShortTimeString();
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy przelicznika";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            p.jednostka = "h";
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Kod zdarzeń";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            // The event code produces two entries from the same 4 bytes. This one holds the
            // AnalizaMaskiKodowZdarzen result, and the next reads maska.KodyOpis after that call,
            // so their order must be kept. indeks moves only after the second entry.
            p.sWartosc = maska.AnalizaMaskiKodowZdarzen(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Kod zdarzeń";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.sWartosc = maska.KodyOpis;
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "crc16 rekordu";
            p.iWartosc = ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            // The CRC is computed over the record bytes from daneUzytkownikaStart + 2 up to
            // indeks, a length of indeks - daneUzytkownikaStart - 2 = 16, and compared with the
            // stored little-endian value. A mismatch is shown only in sWartosc, and the method
            // still returns 0.
            if (p.iWartosc != CRC.crc16(ramkaOdp, daneUzytkownikaStart + 2, indeks - daneUzytkownikaStart - 2))
                p.sWartosc = "CRC Błąd";
            else
                p.sWartosc = "CRC OK";
            rekord.Add(p);

            // indeks is left at the CRC field, not past it.
            return 0;
        }


        /// <summary>
        /// Same entries and layout as version 0 but without the CRC field: 16 bytes, leaving indeks
        /// at daneUzytkownikaStart + 18.
        /// </summary>
        private int analizArchZdarzen1(List<byte> ramkaOdp)
        {
            rekord.Clear();
            indeks = daneUzytkownikaStart + 2;

            p = new parametrOdczytowy();
            p.nazwa = "Nr rekordu";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Data zapisu rekordu";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.sWartosc = czasObliczData(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Czas zapisu rekordu";
            p.sWartosc = dt.ToShortTimeString();
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy przelicznika";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            p.jednostka = "h";
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Kod zdarzeń";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.sWartosc = maska.AnalizaMaskiKodowZdarzen(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Kod zdarzeń";
            p.iWartosc = ramkaOdp[indeks + 3] << 24 | ramkaOdp[indeks + 2] << 16 | ramkaOdp[indeks + 1] << 8 | ramkaOdp[indeks];
            p.sWartosc = maska.KodyOpis;
            p.typWartosci = parametrOdczytowy.TypWartosci.DATA;
            rekord.Add(p);
            indeks += 4;

            return 0;
        }


        /// <summary>
        /// Chooses the fault-archive decoder by nrWersjiRozkazu and passes nrRekordu through.
        /// Versions other than 0 and 1 return 0 without calling either decoder.
        /// </summary>
        private int analizArchAwarii(List<byte> ramkaOdp, int nrRekordu)
        {
            if (nrWersjiRozkazu == 0)
            {
                return analizArchAwarii0(ramkaOdp, nrRekordu);
            }
            else if (nrWersjiRozkazu == 1)
            {
                return analizArchAwarii1(ramkaOdp, nrRekordu);
            }
            else
                return 0;
        }
    }
}
