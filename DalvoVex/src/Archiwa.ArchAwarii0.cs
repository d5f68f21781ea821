/*
 * Decodes one failure-archive record from a device response frame into a fixed row of 27 named,
 * formatted readings. analizArchAwarii0 walks the frame from daneUzytkownikaStart + 2 with the
 * class field indeks as a byte cursor, and fills slots through the shared counter j and object p.
 * Later slots read earlier ones by fixed index, so slot order is part of the logic. maska turns
 * error codes into text, and jednostkiMnozniki scales energy, volume and temperature. A record
 * whose code gained bits is queued in rekordyAwariiSort, and the record's own CRC16 over the
 * preceding bytes is checked last.
 */
using System;
using System.Collections.Generic;

namespace DalvoVex
{
    public partial class Archiwa : IArchiwa
    {
        #region Archiwum Awaryjne

        /// <summary>
        /// Parses one record and always returns 0, even when the CRC check fails; the outcome is
        /// reported only through the CRC slot's text. It works through class fields i, j, indeks, p
        /// and dt rather than locals, so it is not reentrant.
        /// </summary>
        private int analizArchAwarii0(List<byte> ramkaOdp, int nrRekordu)
        {

            // An index at or past the end appends rather than placing the row at nrRekordu. For
            // example, with 3 rows stored and nrRekordu 7, the row lands at index 3. A lower index
            // replaces that row with a fresh array.
            if (nrRekordu >= rekordyAwarii.Count)
            {
                // The 27 matches the number of slots filled below (0 to 26); adding a field means
                // growing this and rechecking every hard-coded slot index.
                rekordyAwarii.Add(new parametrOdczytowy[27]);
                i = rekordyAwarii.Count - 1;
            }
            else
            {
                i = nrRekordu;
                rekordyAwarii[i] = new parametrOdczytowy[27];
            }

            // The record starts two bytes past daneUzytkownikaStart. The CRC check at the end uses
            // the same start, so both must change together.
            indeks = (daneUzytkownikaStart + 2);
            j = 0;

            p = new parametrOdczytowy();
            p.nazwa = "Nr rekordu";
            // Multi-byte fields are little-endian. Bytes 10 27 00 00 (hex) give 10000. A top byte
            // of 0x80 or more yields a negative int.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            indeks = indeks + 4;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Data zapisu rekordu";
            // Reads the same four bytes as the hour slot below; indeks only advances after that
            // slot.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = czasObliczData(p.iWartosc);
            // dt is a class field read right after czasObliczData. The hour slot formats the same
            // dt, so both depend on it holding this record's timestamp.
            p.Wartosc = dt;
            p.typWartosci = parametrOdczytowy.TypWartosci.DATE_TIME;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Godzina zapisu rekordu";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = dt.ToString("HH:mm");
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 4;

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy przelicznika";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            p.jednostka = "h";
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 4;

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy z błędem";
            p.jednostka = "h";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 4;

            p = new parametrOdczytowy();
            p.nazwa = "Nr przetwornika";
            p.iWartosc = ramkaOdp[indeks++];
            // The raw byte is stored, but the display is one higher: raw 0 shows as "1".
            p.sWartosc = (p.iWartosc + 1).ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Kod błędu po awarii";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // maska.KodyOpis is read in the next slot right after this call on the same code, so
            // the two must stay adjacent and in this order.
            p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Opis kodu błędu po awarii";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = maska.KodyOpis;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 2;

            p = new parametrOdczytowy();
            p.nazwa = "Kod błędu przed awarią";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Opis kodu błędu przed awarią";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = maska.KodyOpis;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 2;

            p = new parametrOdczytowy();
            p.nazwa = "Kody błędów";
            // XOR of the code before (slot 8) and after (slot 6) keeps only the bits that changed.
            // For example, before 0x0005 and after 0x0006 give 0x0003.
            p.iWartosc = rekordyAwarii[i][8].iWartosc ^ rekordyAwarii[i][6].iWartosc;
            p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Pojawienie się/Ustąpienie błędu";
            p.iWartosc = rekordyAwarii[i][j - 1].iWartosc;
            p.sWartosc = maska.PojawienieUstapienieBleduAwarii(rekordyAwarii[i][6].iWartosc, p.iWartosc);
            // Narrowing to bits set after the failure leaves only errors that appeared. In the
            // example, 0x0003 & 0x0006 = 0x0002. A pure clearing, such as before 0x0004 and after
            // 0, gives 0.
            p.iWartosc = p.iWartosc & rekordyAwarii[i][6].iWartosc;
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Czas trwania";
            // Left without a value here; only the name and type are set.
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Opisy kodów błędów";
            // j - 3 is the changed-bits mask (slot 10) that KodyOpis describes. It is not the
            // narrowed value in slot 11.
            p.iWartosc = rekordyAwarii[i][j - 3].iWartosc;
            p.sWartosc = maska.KodyOpis;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            //Sortowanie rekordów awarii
            if (rekordyAwarii[i][11].iWartosc > 0) //jeżeli pojawił się błąd ( > 0 )
            {
                // Only records where some error bit appeared (slot 11 non-zero) are queued. Each
                // such record adds two entries: its row index, then -1.
                rekordyAwariiSort.Add(i);
                rekordyAwariiSort.Add(-1);

                // Called once for every bit of the 16-bit code, lowest first, with the same row
                // index each time.
                SortowanieArchAwariiSzukanieUstapienia(1, i);
                SortowanieArchAwariiSzukanieUstapienia(2, i);
                SortowanieArchAwariiSzukanieUstapienia(4, i);
                SortowanieArchAwariiSzukanieUstapienia(8, i);
                SortowanieArchAwariiSzukanieUstapienia(16, i);
                SortowanieArchAwariiSzukanieUstapienia(32, i);
                SortowanieArchAwariiSzukanieUstapienia(64, i);
                SortowanieArchAwariiSzukanieUstapienia(128, i);
                SortowanieArchAwariiSzukanieUstapienia(256, i);
                SortowanieArchAwariiSzukanieUstapienia(512, i);
                SortowanieArchAwariiSzukanieUstapienia(1024, i);
                SortowanieArchAwariiSzukanieUstapienia(2048, i);
                SortowanieArchAwariiSzukanieUstapienia(4096, i);
                SortowanieArchAwariiSzukanieUstapienia(8192, i);
                SortowanieArchAwariiSzukanieUstapienia(16384, i);
                SortowanieArchAwariiSzukanieUstapienia(32768, i);
            }

            // One status byte packs slots 14 to 17. For example, 0xA9 gives bit 0 = 1 (Aktywne),
            // bit 1 = 0 (Nieaktywne), bits 2–4 = 2 (Przepływ) and bits 5–7 = 5 (Różnica temp.).
            p = new parametrOdczytowy();
            p.nazwa = "Dodatkowy rejestr chłodu / ciepła";
            p.iWartosc = ((ramkaOdp[indeks] & 0x01));
            switch (p.iWartosc)
            {
                case 0x00: p.sWartosc = "Nieaktywne"; break;
                case 0x01: p.sWartosc = "Aktywne"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Próg pomiaru chłodu / ciepła";
            p.iWartosc = ((ramkaOdp[indeks] >> 1) & 0x01);
            switch (p.iWartosc)
            {
                case 0x00: p.sWartosc = "Nieaktywne"; break;
                case 0x01: p.sWartosc = "Aktywne"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Taryfa 1.";
            // Values 6 and 7 match no case, so sWartosc keeps whatever a new parametrOdczytowy
            // holds.
            p.iWartosc = ((ramkaOdp[indeks] >> 2) & 0x07);
            switch (p.iWartosc)
            {
                case 0x00: p.sWartosc = "Brak"; break;
                case 0x01: p.sWartosc = "Moc"; break;
                case 0x02: p.sWartosc = "Przepływ"; break;
                case 0x03: p.sWartosc = "Temp. zasilania"; break;
                case 0x04: p.sWartosc = "Temp. powrotu"; break;
                case 0x05: p.sWartosc = "Różnica temp."; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Taryfa 2.";
            // The post-increment moves indeks past the status byte only after the last of its four
            // fields is read.
            p.iWartosc = ((ramkaOdp[indeks++] >> 5) & 0x07);
            switch (p.iWartosc)
            {
                case 0x00: p.sWartosc = "Brak"; break;
                case 0x01: p.sWartosc = "Moc"; break;
                case 0x02: p.sWartosc = "Przepływ"; break;
                case 0x03: p.sWartosc = "Temp. zasilania"; break;
                case 0x04: p.sWartosc = "Temp. powrotu"; break;
                case 0x05: p.sWartosc = "Różnica temp."; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Naliczanie wartości taryfy";
            // Only bit 0 of this byte is used; the whole byte is consumed.
            p.iWartosc = ((ramkaOdp[indeks++] >> 0) & 0x01);
            switch (p.iWartosc)
            {
                case 0x00: p.sWartosc = "Proporcjonalnie"; break;
                case 0x01: p.sWartosc = "W całości"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekordyAwarii[i][j++] = p;

            p = new parametrOdczytowy();
            p.nazwa = "Energia rejestr główny";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The raw count is scaled and formatted with settings from jednostkiMnozniki, so the
            // displayed unit and precision follow that object's current state.
            p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            p.jednostka = jednostkiMnozniki.energiaJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.FLOAT;
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 4;

            p = new parametrOdczytowy();
            p.nazwa = "Objętość rejestr główny";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            p.jednostka = jednostkiMnozniki.objetoscJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.FLOAT;
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 4;

            p = new parametrOdczytowy();
            p.nazwa = "Energia rejestr dodatk.";
            // Slot 14 is bit 0 of the status byte. When it is clear, the register bytes are
            // skipped but indeks still advances by 4, so later fields keep fixed offsets.
            if (rekordyAwarii[i][14].iWartosc == 1) //jeżeli Dodatkowy rejestr chłodu / ciepła jest włączony.
            {
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                p.jednostka = jednostkiMnozniki.energiaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.FLOAT;
            }
            else
                p.sWartosc = " ";
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 4;

            p = new parametrOdczytowy();
            p.nazwa = "Energia rejestr taryfa 1.";
            // Slot 16 is the tariff 1 selector; any non-zero source enables the register. The four
            // bytes are consumed either way.
            if (rekordyAwarii[i][16].iWartosc > 0) //jeżeli Taryfa 1 jest ustawiona.
            {
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                p.jednostka = jednostkiMnozniki.energiaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.FLOAT;
            }
            else
                p.sWartosc = " ";
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 4;

            p = new parametrOdczytowy();
            p.nazwa = "Energia rejestr taryfa 2.";
            // Slot 17 is the tariff 2 selector, handled the same way as tariff 1.
            if (rekordyAwarii[i][17].iWartosc > 0) //jeżeli Taryfa 2 jest ustawiona.
            {
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                p.jednostka = jednostkiMnozniki.energiaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.FLOAT;
            }
            else
                p.sWartosc = " ";
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 4;

            p = new parametrOdczytowy();
            p.nazwa = "Temp. zas. chwilowa";
            // Two-byte little-endian value, scaled by tempMn. It is never negative, since only two
            // bytes are combined.
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
            p.jednostka = jednostkiMnozniki.tempJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.FLOAT;
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 2;

            p = new parametrOdczytowy();
            p.nazwa = "Temp. pow. chwilowa";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
            p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
            p.jednostka = jednostkiMnozniki.tempJedn;
            p.typWartosci = parametrOdczytowy.TypWartosci.FLOAT;
            rekordyAwarii[i][j++] = p;
            indeks = indeks + 2;

            p = new parametrOdczytowy();
            p.nazwa = "crc16 rekordu";
            // The stored CRC follows the last data field. Counting the widths above, the checksum
            // covers 47 bytes: from daneUzytkownikaStart + 2 up to, but not including, indeks.
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            // A mismatch only changes the text to "CRC Błąd". The record stays stored and already
            // queued for sorting above.
            if (p.iWartosc != CRC.crc16(ramkaOdp, daneUzytkownikaStart + 2, (indeks - daneUzytkownikaStart - 2)))
                p.sWartosc = "CRC Błąd";
            else
                p.sWartosc = "CRC OK";

            rekordyAwarii[i][j++] = p;

            // The caller gets no indication of the CRC result here; it must read slot 26.
            return 0;
        }
        #endregion
    }
}
