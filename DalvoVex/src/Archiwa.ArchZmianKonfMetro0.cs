/*
 * Decodes one configuration-change archive record from a meter response frame into the shared
 * rekord list of parametrOdczytowy entries, then checks the record's CRC. The shared cursor indeks
 * starts at daneUzytkownikaStart + 2 and walks a fixed layout of little-endian 32-bit counters,
 * single bytes and bit fields. Most entries get both a raw integer and a display text. Later steps
 * address entries by position (6, 12 to 20), so the order of the rekord.Add calls is part of the
 * contract. Once all raw values are read, jednostkiMnozniki is filled from two configuration
 * bytes, and its multipliers, units and format strings scale the energy and volume entries. The
 * method returns 0, or -1 with ostatniBlad set when the stored CRC does not match; rekord stays
 * filled in both cases.
 */
using System.Collections.Generic;

namespace DalvoVex {
    public partial class Archiwa : IArchiwa {
        /// <summary>
        /// Reads a fixed 112-byte layout starting two bytes after daneUzytkownikaStart, followed by
        /// a 2-byte CRC. ramkaOdp must therefore hold at least daneUzytkownikaStart + 116 bytes, or
        /// the List indexer throws before the CRC check is reached. The method overwrites the
        /// shared fields rekord, indeks, p, i and hasp and leaves them holding this record's state.
        /// </summary>
        private int analizArchZmianKonfMetro0(List<byte> ramkaOdp) {
            // Clearing first matters because later steps read entries by fixed position, from 0
            // for the change number to 27 for the measuring method. Those positions hold only if
            // this call's entries start at 0.
            rekord.Clear();
            indeks = daneUzytkownikaStart + 2; //przesunięcie na listę rekordów zdarzeń użytk.
            p = new parametrOdczytowy();
            p.nazwa = "Nr zmiany";
            // Little-endian 32-bit read: bytes 0x39, 0x30, 0x00, 0x00 give 0x3039 = 12345. The sum
            // is done in int, so a top byte of 0x80 or more yields a negative value. Every 4-byte
            // field below uses the same pattern.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Data wystąpienia";
            // indeks is not advanced here, so the date entry and the time entry below are built
            // from the same four bytes. Only the time read moves past them.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = czasObliczData(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Godzina wystąpienia";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            // The text comes from the shared dt field, not from iWartosc, so it shows whatever dt
            // holds once czasObliczData has run above.
            p.sWartosc = dt.ToString("HH:mm");
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            // Forty-eight bytes are copied into hasp and are not added to rekord. The array is
            // created on the first call and reused by later calls, which overwrite its contents.
            if (hasp == null) hasp = new byte[48];
            for (i = 0; i < 48; i++) hasp[i] = ramkaOdp[indeks + i];
            indeks += 48;

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy przelicznika";
            // The operating-hour counters here and below are kept as raw integers with the unit h
            // and no scaling.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING; p.jednostka = "h";
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Czas pracy z błędem"; p.jednostka = "h";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Nr przetwornika";
            // The transducer number is stored zero-based and shown one-based, so raw 0 displays as
            // Przetwornik 1.
            p.iWartosc = ramkaOdp[indeks++];
            p.sWartosc = "Przetwornik " + (p.iWartosc + 1);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj zmiany";
            // This change type byte, kept as entry 6, later decides how entry 20 is scaled. Value
            // 4 and any value above 21 fall to the default text.
            p.iWartosc = ramkaOdp[indeks++];
            switch (p.iWartosc) {
                case 1:
                    p.sWartosc = "Konf. przelicznika i przepływomierza"; break;
                case 2:
                    p.sWartosc = "Kalibracja toru pomiarowego temp."; break;
                case 3:
                    p.sWartosc = "Konf. czujników"; break;
                case 5:
                    p.sWartosc = "Energia główna"; break;
                case 6:
                    // rekord[rekord.Count - 1] is the transducer entry just added (entry 5),
                    // because the current p is not in the list yet. A raw 2 there gives
                    // Przetwornik 3.
                    p.sWartosc = "Przetwornik " + (rekord[rekord.Count - 1].iWartosc + 1); break;
                case 7:
                    p.sWartosc = "Energia dodatkowa"; break;
                case 8:
                    p.sWartosc = "Objętość dodatkowa"; break;
                case 9:
                    p.sWartosc = "Energia taryfa 1."; break;
                case 10:
                    p.sWartosc = "Objętość taryfa 1."; break;
                case 11:
                    p.sWartosc = "Energia taryfa 2."; break;
                case 12:
                    p.sWartosc = "Objętość taryfa 2."; break;
                case 13:
                    p.sWartosc = "Zerowanie czasu przekroczenia progu taryfa 1"; break;
                case 14:
                    p.sWartosc = "Zerowanie czasu przekroczenia progu taryfa 2"; break;
                case 15:
                    p.sWartosc = "Zerowanie licznika transmisji moduł 1"; break;
                case 16:
                    p.sWartosc = "Zerowanie licznika transmisji moduł 2"; break;
                case 17:
                    p.sWartosc = "Zerowanie licznika transmisji opto"; break;
                case 18:
                    p.sWartosc = "Zerowanie czasu pracy"; break;
                case 19:
                    p.sWartosc = "Zerowanie czasu pracy z błędem"; break;
                case 20:
                    p.sWartosc = "Zerowanie czasu pracy na baterii w pokrywie"; break;
                case 21:
                    // Uses the same previous entry, the transducer number, as case 6 does.
                    p.sWartosc = "Objętość przetwornika " + (rekord[rekord.Count - 1].iWartosc + 1); break;
                default:
                    p.sWartosc = "Nieznana wartość"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Aktywacja rejestru chłodu / ciepła";
            // One byte carries four settings: bit 0 register activation, bit 1 threshold
            // activation, bits 2 to 4 tariff 1 kind, bits 5 to 7 tariff 2 kind. indeks moves past
            // the byte only on the tariff 2 read, so the first three reads must stay before it.
            p.iWartosc = ramkaOdp[indeks] & 0x01;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Nieaktywne"; break;
                case 1:
                    p.sWartosc = "Aktywne"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Aktywacja progu pomiaru chłodu / ciepła";
            p.iWartosc = (ramkaOdp[indeks] & 0x02) >> 1;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Nieaktywne"; break;
                case 1:
                    p.sWartosc = "Aktywne"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj taryfy 1.";
            // Three bits allow 0 to 7, and values 6 and 7 match no case, so they get no text.
            // Example: byte 0x2C gives (0x2C & 0x1C) >> 2 = 3, Temp. zasilania.
            p.iWartosc = (ramkaOdp[indeks] & 0x1c) >> 2;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Brak"; break;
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
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj taryfy 2.";
            // With the same byte 0x2C, (0x2C & 0xE0) >> 5 = 1 gives Moc. The post-increment moves
            // indeks to the next byte.
            p.iWartosc = (ramkaOdp[indeks++] & 0xe0) >> 5;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Brak"; break;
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
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Naliczanie wartości taryfy";
            // Only bit 0 of this byte is decoded. indeks is advanced separately, after the entry
            // is added.
            p.iWartosc = ramkaOdp[indeks] & 0x01;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Proporcjonalnie"; break;
                case 1:
                    p.sWartosc = "W całości"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);
            indeks += 1;

            p = new parametrOdczytowy();
            p.nazwa = "En główna";
            // Entries 12 to 19 alternate energy and volume counters and get only the raw integer
            // here. Their scaled value, unit and text are filled in after obliczJednostkiMnozniki
            // runs, because the multipliers depend on bytes that come later in the frame.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Obj główna";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "En dodatkowa";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Obj dodatkowa";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "En taryfa 1.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Objętość taryfa 1.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "En taryfa 2.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Obj taryfa 2.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            // Entry 20 has no name. Its unit and text depend on the change type in entry 6 and are
            // set in the branch after the scaling block.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]; indeks += 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Typ przelicznika";
            // Bits 0 to 1 give the meter type, bit 2 the mounting place and bits 3 to 4 the
            // system, and indeks stays on this byte for all three reads. A system value of 3
            // matches no case and gets no text.
            p.iWartosc = ramkaOdp[indeks] & 0x03;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Nieaktywny"; break;
                case 1:
                    p.sWartosc = "Ciepłomierz"; break;
                case 2:
                    p.sWartosc = "Chłodnomierz"; break;
                default:
                    p.sWartosc = "Nieznany"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Miejsce montażu";
            p.iWartosc = (ramkaOdp[indeks] & 0x04) >> 2;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Zasilanie"; break;
                case 1:
                    p.sWartosc = "Powrót"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "System pracy";
            p.iWartosc = (ramkaOdp[indeks] & 0x18) >> 3;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Nieaktywny"; break;
                case 1:
                    p.sWartosc = "Zamknięty"; break;
                case 2:
                    p.sWartosc = "Otwarty"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);
            // Skips both the type/mounting/system byte and the following byte, which is used only
            // through indeksDynamiki - 1.
            indeks += 2;

            // indeksDynamiki keeps the position of the dynamics byte. The multiplier step and the
            // pulse constant unit flag (bit 2) both read it again after indeks has moved on.
            int indeksDynamiki = indeks;
            p = new parametrOdczytowy();
            p.nazwa = "Dynamika przetwornika";
            // Bits 5 to 6 select the dynamics, and value 3 gets no text. The post-increment moves
            // indeks onto the pulse constant.
            p.iWartosc = (ramkaOdp[indeks++] & 0x60) >> 5;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "1/50"; break;
                case 1:
                    p.sWartosc = "1/100"; break;
                case 2:
                    p.sWartosc = "1/250"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);
            // indeksDynamiki - 1 is the byte after the meter type byte, which is skipped by indeks
            // += 2 and read only here. Bits 3 and 4 of the dynamics byte at indeksDynamiki are
            // passed as the second argument.
            jednostkiMnozniki.obliczJednostkiMnozniki(ramkaOdp[indeksDynamiki - 1], (byte)((ramkaOdp[indeksDynamiki] & 0x18) >> 3));
            // Each even entry from 12 to 18 is scaled with the energy multiplier, unit and format,
            // and each odd entry from 13 to 19 with the volume ones. For example, if energiaMn
            // were 0.01, a raw 12345 in entry 12 would become 123.45. The |= keeps the INT flag,
            // so both the raw and the scaled values stay marked as available.
            rekord[12].dWartosc = rekord[12].iWartosc * jednostkiMnozniki.energiaMn;
            rekord[12].sWartosc = rekord[12].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            rekord[12].jednostka = jednostkiMnozniki.energiaJedn;
            rekord[12].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord[13].dWartosc = rekord[13].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[13].sWartosc = rekord[13].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[13].jednostka = jednostkiMnozniki.objetoscJedn;
            rekord[13].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord[14].dWartosc = rekord[14].iWartosc * jednostkiMnozniki.energiaMn;
            rekord[14].sWartosc = rekord[14].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            rekord[14].jednostka = jednostkiMnozniki.energiaJedn;
            rekord[14].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord[15].dWartosc = rekord[15].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[15].sWartosc = rekord[15].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[15].jednostka = jednostkiMnozniki.objetoscJedn;
            rekord[15].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord[16].dWartosc = rekord[16].iWartosc * jednostkiMnozniki.energiaMn;
            rekord[16].sWartosc = rekord[16].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            rekord[16].jednostka = jednostkiMnozniki.energiaJedn;
            rekord[16].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord[17].dWartosc = rekord[17].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[17].sWartosc = rekord[17].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[17].jednostka = jednostkiMnozniki.objetoscJedn;
            rekord[17].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord[18].dWartosc = rekord[18].iWartosc * jednostkiMnozniki.energiaMn;
            rekord[18].sWartosc = rekord[18].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            rekord[18].jednostka = jednostkiMnozniki.energiaJedn;
            rekord[18].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord[19].dWartosc = rekord[19].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[19].sWartosc = rekord[19].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[19].jednostka = jednostkiMnozniki.objetoscJedn;
            rekord[19].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            // Korekta wyświetlania wartości właściwej tryfy zależnie od rodzaju danych
            if (rekord[6].iWartosc > 3 && (rekord[6].iWartosc == 5 || rekord[6].iWartosc == 7 || rekord[6].iWartosc == 9 || rekord[6].iWartosc == 11)) {
                rekord[20].dWartosc = rekord[20].iWartosc * jednostkiMnozniki.energiaMn;
                rekord[20].jednostka = jednostkiMnozniki.energiaJedn;
                rekord[20].sWartosc = rekord[20].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                rekord[20].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            } else if (rekord[6].iWartosc > 3 && rekord[6].iWartosc < 13 || rekord[6].iWartosc == 21) {
                rekord[20].dWartosc = rekord[20].iWartosc * jednostkiMnozniki.objetoscMn;
                rekord[20].jednostka = jednostkiMnozniki.objetoscJedn;
                rekord[20].sWartosc = rekord[20].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                rekord[20].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            } else if (rekord[6].iWartosc > 12 && rekord[6].iWartosc < 21) {
                rekord[20].sWartosc = rekord[20].iWartosc.ToString();
                rekord[20].typWartosci |= parametrOdczytowy.TypWartosci.STRING;
            } else if (rekord[6].iWartosc < 5) {
                rekord[20].sWartosc = " ";
                rekord[20].typWartosci |= parametrOdczytowy.TypWartosci.STRING;
            }

            p = new parametrOdczytowy();
            p.nazwa = "Stała impulsu";
            // The raw value is read without moving indeks, which advances by 4 only after the
            // record is added. Bit 2 of byte indeksDynamiki selects the unit and the scale.
            // Example: a raw value of 25 gives 2.5 dm3/imp with the bit at 0, or 0.25 imp/dm3 with
            // the bit at 1.
            p.dWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            switch ((ramkaOdp[indeksDynamiki] & 0x04) >> 2) {
                case 0:
                    p.jednostka = "dm3/imp";
                    p.dWartosc = p.dWartosc / 10;
                    p.sWartosc = p.dWartosc.ToString("f1");
                    break;
                case 1:
                    p.jednostka = "imp/dm3";
                    p.dWartosc = p.dWartosc / 100;
                    p.sWartosc = p.dWartosc.ToString("f2");
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj czujników temperatury";
            // Bits 0 to 1 give the sensor type and bits 2 to 3 the measuring method. Values 2 and
            // 3 get no text in either field.
            p.iWartosc = ramkaOdp[indeks] & 0x03;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "PT100"; break;
                case 1:
                    p.sWartosc = "PT500"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Sposób pomiaru";
            // The post-increment leaves indeks on the first CRC byte, 112 bytes after
            // daneUzytkownikaStart + 2.
            p.iWartosc = (ramkaOdp[indeks++] & 0x0c) >> 2;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Dwuprzewodowo"; break;
                case 1:
                    p.sWartosc = "Czteroprzewodowo"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            // Analiza sumy kontrolnej
            i = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The check runs after parsing, so on a mismatch rekord already holds the decoded
            // entries. Callers must go by the -1 result and ostatniBlad, not by rekord being
            // empty.
            if (i != CRC.crc16(ramkaOdp, daneUzytkownikaStart + 2, indeks - (daneUzytkownikaStart + 2))) {
                ostatniBlad = "Błąd crc danych!";
                return -1;
            }
            return 0;
        }
    }
}
