/*
 * Decodes one failure-archive record from a reply frame into a fixed array of 27 display
 * parameters, and builds an index of error appearances and clearances across the stored records.
 * analizArchAwarii1 fills the slots from the frame. For every error bit that newly appeared in a
 * record, ArchAwariiSzukajUstapienia searches lower record indices for a record where that bit
 * cleared. SortowanieArchAwariiSzukanieUstapienia writes the time between the two records into
 * slot 12 and records the match in rekordyAwariiSort. SortowanieArchAwarii rebuilds that list for
 * all records and reverses it. The methods share the instance fields i, j, k, p, indeks and dt, so
 * their calls must not interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalvoVex
{
    public partial class Archiwa : IArchiwa
    {
        public static int nrWersjiRozkazu = 0;

        /// <summary>
        /// Reads the record from ramkaOdp, starting two bytes after daneUzytkownikaStart, into
        /// slots 0 to 26. The record takes 51 bytes, and slot positions are fixed because later
        /// code reads slots 1, 6, 8, 10, 11, 12, 14, 16 and 17 by number. If the record is a new
        /// one and slot 11 is non-zero, the method also appends its group to rekordyAwariiSort, so
        /// that list must already exist. The method always returns 0.
        /// </summary>
        private int analizArchAwarii1(List<byte> ramkaOdp, int nrRekordu)
        {
            //rekord dla bieżącego archiwum awarii - rekord ze zdarzeniem
            if(nrRekordu >= rekordyAwarii.Count)
            {
                // A number past the end of the list appends a record, whatever the gap, and i then
                // points at the new last element rather than at nrRekordu.
                rekordyAwarii.Add(new parametrOdczytowy[27]);
                i = rekordyAwarii.Count - 1;
            }
            else
            {
                i = nrRekordu;
                // An existing record is replaced by a fresh array, so nothing from its earlier
                // reading survives.
                rekordyAwarii[i] = new parametrOdczytowy[27];
            }

            // The shared cursor indeks moves on through every field below. Fields that are read
            // twice skip the advance on their first read.
            indeks = daneUzytkownikaStart + 2;              //2B - kod archiwum i wersja rozkazu
            j = 0;

            //nr rekordu
            p = new parametrOdczytowy();
            p.nazwa = "Nr rekordu";
            // 4-byte little-endian value. For example, bytes 0x10 0x27 0x00 0x00 give 0x2710,
            // which is 10000.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            indeks += 4;
            rekordyAwarii[i][j++] = p;

            //data
            p = new parametrOdczytowy();
            // indeks is not advanced here, so the hour slot reads the same 4 bytes again.
            p.nazwa = "Data zapisu rekordu";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // Slot 1's Wartosc takes the field dt right after czasObliczData runs. The duration
            // calculation later casts this value to DateTime.
            p.sWartosc = czasObliczData(p.iWartosc);
            p.Wartosc = dt;
            p.typWartosci = parametrOdczytowy.TypWartosci.DATAGODZINY;
            rekordyAwarii[i][j++] = p;

            //godzina
            p = new parametrOdczytowy();
            p.nazwa = "Godzina zapisu rekordu";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The time of day is formatted from the same dt as the date, and only then does the
            // cursor skip the 4 bytes.
            p.sWartosc = dt.ToString("HH:mm");
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;
            indeks += 4;

            //czas pracy
            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy przelicznika";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            p.jednostka = "h";
            indeks += 4;
            rekordyAwarii[i][j++] = p;

            //czas do błędu
            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy z błędem";
            p.jednostka = "h";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            indeks += 4;
            rekordyAwarii[i][j++] = p;

            //nr przetwornika
            p = new parametrOdczytowy();
            p.nazwa = "Nr przetwornika";
            p.iWartosc = ramkaOdp[indeks++];
            // The wire value starts at 0 and is shown starting at 1, so a byte of 0 displays as
            // "1".
            p.sWartosc = (p.iWartosc + 1).ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //kod błędu po awarii
            p = new parametrOdczytowy();
            p.nazwa = "Kod błędu po awarii";
            // The 2-byte code is not consumed here, because the description slot below reads the
            // same bytes.
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //opis kodu błędu po awarii

            p = new parametrOdczytowy();
            p.nazwa = "Opis kodu błędu po awarii";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // KodyOpis is taken right after AnalizaMaskiKoduBledu has been called on this code, so
            // these two steps must stay in this order.
            p.sWartosc = maska.KodyOpis;
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;
            indeks += 2;

            //kod błędu przed awarią
            p = new parametrOdczytowy();
            p.nazwa = "Kod błędu przed awarią";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //opis kodu błędu przed awarią
            p = new parametrOdczytowy();
            p.nazwa = "Opis kodu błędu przed awarią";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = maska.KodyOpis;
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;
            indeks += 2;

            //kody błędów - po i przed 
            p = new parametrOdczytowy();
            p.nazwa = "Kody błędów";
            // Bits that differ between the code before (slot 8) and the code after (slot 6). For
            // example, before 0x0005 and after 0x0006 give 0x0003.
            p.iWartosc = rekordyAwarii[i][8].iWartosc ^ rekordyAwarii[i][6].iWartosc;
            p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //pojawienie/ustąpienie błędu
            p = new parametrOdczytowy();
            p.nazwa = "Pojawienie się/Ustąpienie błędu";
            // Starts from slot 10's changed bits, and the text is built from those bits. The AND
            // with slot 6 then keeps only the bits that are set after the event. Continuing the
            // example, 0x0003 & 0x0006 gives 0x0002: bit 0x0002 appeared, while bit 0x0001, which
            // cleared, is left out.
            p.iWartosc = rekordyAwarii[i][j - 1].iWartosc;
            p.sWartosc = maska.PojawienieUstapienieBleduAwarii(rekordyAwarii[i][6].iWartosc, p.iWartosc);
            p.iWartosc &= rekordyAwarii[i][6].iWartosc;
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            rekordyAwarii[i][j++] = p;

            //czas trwania
            p = new parametrOdczytowy();
            // Left empty here. The bit search fills sWartosc with durations or "---".
            p.nazwa = "Czas trwania";
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //opisy kodów błędów - po i przed
            p = new parametrOdczytowy();
            p.nazwa = "Opisy kodów błędów";
            // With j at 13, j - 2 is slot 11, so this slot carries the appeared bits.
            p.iWartosc = rekordyAwarii[i][j - 2].iWartosc;
            p.sWartosc = maska.KodyOpis;
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT; ;
            rekordyAwarii[i][j++] = p;

            // Only records in which at least one bit appeared take part in the search.
            if (rekordyAwarii[i][11].iWartosc > 0)                  //pozostały błędy lub było coś co teraz ustąpiło
            {
                // The pair is the record index followed by a placeholder. Each bit search
                // overwrites the last list element.
                rekordyAwariiSort.Add(i);
                rekordyAwariiSort.Add(-1);

                // One search per bit of the 16-bit code, lowest bit first. Bits above 0x8000 are
                // never searched.
                SortowanieArchAwariiSzukanieUstapienia(0x0001, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0002, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0004, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0008, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0010, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0020, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0040, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0080, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0100, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0200, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0400, i);
                SortowanieArchAwariiSzukanieUstapienia(0x0800, i);
                SortowanieArchAwariiSzukanieUstapienia(0x1000, i);
                SortowanieArchAwariiSzukanieUstapienia(0x2000, i);
                SortowanieArchAwariiSzukanieUstapienia(0x4000, i);
                SortowanieArchAwariiSzukanieUstapienia(0x8000, i);
            }

            //dodatkowy rejestr chłodu / ciepła
            p = new parametrOdczytowy();
            p.nazwa = "Dodatkowy rejestr chłodu / ciepła";
            // Bit 0 of a flags byte that the next three slots share. For example, 0x2D gives bit 0
            // = 1, bit 1 = 0, bits 2 to 4 = 3 and bits 5 to 7 = 1.
            p.iWartosc = ramkaOdp[indeks] & 0x01;
            switch (p.iWartosc)
            {
                case 0:
                    p.sWartosc = "Nieaktywne"; break;
                case 1:
                    p.sWartosc = "Aktywne"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //próg pomiaru chłodu / ciepła
            p = new parametrOdczytowy();
            p.nazwa = "Próg pomiaru chłodu / ciepła";
            p.iWartosc = (ramkaOdp[indeks] & 0x02) >> 1;
            switch (p.iWartosc)
            {
                case 0:
                    p.sWartosc = "Nieaktywne"; break;
                case 1:
                    p.sWartosc = "Aktywne"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //taryfa 1
            p = new parametrOdczytowy();
            p.nazwa = "Taryfa 1.";
            // The 3-bit field can hold 0 to 7. Values 6 and 7 leave sWartosc unset.
            p.iWartosc = (ramkaOdp[indeks] & 0x1C) >> 2;
            switch (p.iWartosc)
            {
                case 0:
                    p.sWartosc = "Brak";
                    break;
                case 1:
                    p.sWartosc = "Moc"; break;
                case 2:
                    p.sWartosc = "Przepływ"; break;
                case 3:
                    p.sWartosc = "Temp. zasilania"; break;
                case 4:
                    p.sWartosc = "Temp. powrotu"; break;
                case 5:
                    p.sWartosc = "Różnica temp."; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //taryfa 2
            p = new parametrOdczytowy();
            p.nazwa = "Taryfa 2.";
            // Only the last field from the flags byte moves the cursor on.
            p.iWartosc = (ramkaOdp[indeks++] & 0xE0) >> 5;
            switch (p.iWartosc)
            {
                case 0:
                    p.sWartosc = "Brak";
                    break;
                case 1:
                    p.sWartosc = "Moc"; break;
                case 2:
                    p.sWartosc = "Przepływ"; break;
                case 3:
                    p.sWartosc = "Temp. zasilania"; break;
                case 4:
                    p.sWartosc = "Temp. powrotu"; break;
                case 5:
                    p.sWartosc = "Różnica temp."; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //sposób naliczania taryfy
            p = new parametrOdczytowy();
            p.nazwa = "Naliczanie wartości taryfy";
            // The tariff-mode flag takes a byte of its own.
            p.iWartosc = ramkaOdp[indeks++] & 0x01;
            switch (p.iWartosc)
            {
                case 0:
                    p.sWartosc = "Proporcjonalnie"; break;
                case 1:
                    p.sWartosc = "W całości"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.UINT;
            rekordyAwarii[i][j++] = p;

            //rejestr główny energii
            p = new parametrOdczytowy();
            p.nazwa = "Energia rejestr główny";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The raw count is scaled by the unit multiplier and formatted with the configured
            // rounding.
            p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            p.jednostka = jednostkiMnozniki.energiaJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.UDOUBLE;
            rekordyAwarii[i][j++] = p;
            indeks += 4;

            //rejestr główny objętości
            p = new parametrOdczytowy();
            p.nazwa = "Objętość rejestr główny";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            p.jednostka = jednostkiMnozniki.objetoscJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.UDOUBLE;
            rekordyAwarii[i][j++] = p;
            indeks += 4;

            //rejestr Przetwornik 2 objętości
            p = new parametrOdczytowy();
            p.nazwa = "Objętość rejestr przetwornik 2";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            p.jednostka = jednostkiMnozniki.objetoscJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.UDOUBLE;
            rekordyAwarii[i][j++] = p;
            indeks += 4;

            //rejestr dodatkowy energii
            p = new parametrOdczytowy();
            p.nazwa = "Energia rejestr dodatk.";
            // The register is shown only when slot 14's flag is 1. The 4 bytes are skipped in
            // either case, so the fields after it stay aligned.
            if (rekordyAwarii[i][14].iWartosc == 1)
            {
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                    (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                p.jednostka = jednostkiMnozniki.energiaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.UDOUBLE;
            }
            else
                p.sWartosc = " ";
            rekordyAwarii[i][j++] = p;
            indeks += 4;

            //rejestr taryfy 1 energii
            p = new parametrOdczytowy();
            p.nazwa = "Energia rejestr taryfa 1.";
            // Shown only when slot 16 selected a tariff source. The cursor still advances by 4.
            if (rekordyAwarii[i][16].iWartosc > 0)                                  //informacje o rejestrze taryf w liczniku
            {
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                    (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                p.jednostka = jednostkiMnozniki.energiaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.UDOUBLE;
            }
            else
                p.sWartosc = " ";
            rekordyAwarii[i][j++] = p;
            indeks += 4;

            //rejestr taryfy 2 energii
            p = new parametrOdczytowy();
            p.nazwa = "Energia rejestr taryfa 2.";
            if (rekordyAwarii[i][17].iWartosc > 0)                                  //informacje o rejestrze taryf w liczniku
            {
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) +
                    (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                p.jednostka = jednostkiMnozniki.energiaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.UDOUBLE;
            }
            else
                p.sWartosc = " ";
            rekordyAwarii[i][j++] = p;
            indeks += 4;

            //temperatura zasilania - chwilowa
            p = new parametrOdczytowy();
            p.nazwa = "Temp. zas. chwilowa";
            // The temperatures are 2-byte little-endian values scaled by tempChwilowaMn.
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.tempChwilowaMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
            p.jednostka = jednostkiMnozniki.tempJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.UDOUBLE;
            rekordyAwarii[i][j++] = p;
            indeks += 2;

            //temperatura powrotu - chwilowa
            p = new parametrOdczytowy();
            p.nazwa = "Temp. pow. chwilowa";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.tempChwilowaMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
            p.jednostka = jednostkiMnozniki.tempJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.UDOUBLE;
            rekordyAwarii[i][j++] = p;
            indeks += 2;


            return 0;
        }

        /// <summary>
        /// metoda wyszukuje błąd o zadanej wartości od startIndeks w kierunku starszych rekordów
        /// </summary>
        /// <param name="blad"></param>
        /// <param name="startIndeks"></param>
        /// <returns>-1 jeżeli nie znaleziono poprzedzającego błąd wystąpienia, w innym przypadku indeks rekordu z poprzedzającym wystąpieniem</returns>
        private int ArchAwariiSzukajUstapienia(int blad, int startIndeks)
        {
            parametrOdczytowy[] pOdz;
            // Walks from startIndeks down to 0 using the shared field k. A startIndeks of -1 skips
            // the loop and returns -1.
            k = startIndeks;

            while (k >= 0)
            {
                pOdz = rekordyAwarii[k];
                // Records whose slot 0 is null count as invalid and are skipped.
                if (pOdz[0] == null)
                {
                    k--;
                    continue;
                }

                // The bit is among the changed bits in slot 10 but not among the appeared bits in
                // slot 11, which means it cleared in that record. The first such record found
                // going down is returned.
                if ((pOdz[10].iWartosc & blad) > 0 &&
                    (pOdz[11].iWartosc & blad) == 0)                //najpierw było, potem nie ma
                    return k;

                k--;
            }

            return -1;
        }

        /// <summary>
        /// Rebuilds the appearance/clearance map for every record, from the newest index down to row
        /// 0. Slot 12 is cleared before its durations are written again, so a rebuild gives the same
        /// text. Returns the number of list entries.
        /// </summary>
        public int SortowanieArchAwarii()
        {
            // Rebuilds the list from scratch, so any groups appended while records were being read
            // are dropped.
            if (rekordyAwariiSort == null)
                rekordyAwariiSort = new List<int>();
            else
                rekordyAwariiSort.Clear();

            // Goes from the highest record index down to 0, reusing the shared field i.
            for (i = rekordyAwarii.Count - 1; i >= 0; --i)
            {
                if (rekordyAwarii[i][0] == null)                //błędny rekord
                {
                    continue;
                }
                if (rekordyAwarii[i][11].iWartosc > 0)                  //pozostały błędy lub było coś co teraz ustąpiło
                {
                    // Resetting slot 12 stops the duration text from being appended a second time
                    // on a rebuild.
                    rekordyAwarii[i][12].sWartosc = null;
                    rekordyAwariiSort.Add(i);
                    rekordyAwariiSort.Add(-1);

                    SortowanieArchAwariiSzukanieUstapienia(0x0001, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0002, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0004, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0008, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0010, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0020, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0040, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0080, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0100, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0200, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0400, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x0800, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x1000, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x2000, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x4000, i);
                    SortowanieArchAwariiSzukanieUstapienia(0x8000, i);
                }
            }

            //lista ma się idnieksować od najnowszego zdarzenia - rosnącym indeksem
            rekordyAwariiSort.Reverse();

            // After the Reverse call, groups follow rising record index, and each group reads as
            // its marker, then the found indices, then the record's own index. For example, record
            // 5 with bit 0x0001 cleared at record 3, and record 2 with no clearance found, build
            // [5,3,-2,2,-1]. That becomes [-1,2,-2,3,5], and the method returns 5.
            return rekordyAwariiSort.Count;
        }

        /// <summary>
        /// Handles one error bit of one record. It does nothing unless the bit is set in slot 11.
        /// </summary>
        private void SortowanieArchAwariiSzukanieUstapienia(int kodBledu, int nrRekordu)
        {
            if (rekordyAwarii[nrRekordu][0] == null)                //błędny rekord
                return;

            if ((rekordyAwarii[nrRekordu][11].iWartosc & kodBledu) > 0)
            {
                // The result overwrites the trailing placeholder. A found index stays in the list
                // and gets a new -2 placeholder after it. A miss leaves -1 in its place, which the
                // next found bit overwrites.
                rekordyAwariiSort[rekordyAwariiSort.Count - 1] =
                    ArchAwariiSzukajUstapienia(kodBledu,
                                                     nrRekordu - 1);
                //jeżeli znaleziono wystąpienie, to piszę parametr na mapie daty i kolejności wystąpień, jeżeli nie znaleziono to piszę ---
                if (rekordyAwariiSort[rekordyAwariiSort.Count - 1] > -1)
                {
                    // Each duration is the clearance record's slot 1 DateTime minus this record's
                    // slot 1 DateTime, in TimeSpan text. Several bits are joined with "/".
                    if (rekordyAwarii[nrRekordu][12].sWartosc != null)
                        rekordyAwarii[nrRekordu][12].sWartosc += "/" +
                            ((DateTime)rekordyAwarii[rekordyAwariiSort[rekordyAwariiSort.Count - 1]][1].Wartosc - (DateTime)rekordyAwarii[nrRekordu][1].Wartosc).ToString();
                    else
                        rekordyAwarii[nrRekordu][12].sWartosc =
                            ((DateTime)rekordyAwarii[rekordyAwariiSort[rekordyAwariiSort.Count - 1]][1].Wartosc - (DateTime)rekordyAwarii[nrRekordu][1].Wartosc).ToString();
                    // The new placeholder keeps the found index from being overwritten by the next
                    // bit's search.
                    rekordyAwariiSort.Add(-2);
                }
                else
                {
                    // A bit with no clearance found gets "---" in its place in the "/"-separated
                    // text.
                    if (rekordyAwarii[nrRekordu][12].sWartosc != null)
                        rekordyAwarii[nrRekordu][12].sWartosc += "/---";
                    else
                        rekordyAwarii[nrRekordu][12].sWartosc = "---";
                }
            }
        }
    }
}
