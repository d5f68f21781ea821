/*
 * Decodes one configuration-change archive record from a device response frame into an ordered
 * list of named readings in the shared `rekord` list. It walks the frame with the shared cursor
 * `indeks`, starting at a fixed offset past the user-data start. It reads little-endian 32-bit
 * counters, single bytes, bit fields packed into flag bytes and a 48-byte text identifier. The
 * energy and volume counters are stored raw first and scaled only once the unit byte further on
 * has been read. One counter is then named and scaled by position according to the change type.
 * The second method picks a record parser by the command version in `nrWersjiRozkazu`.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace DalvoVex
{
    /// <summary>
    /// Klasa obsługująca archiwa
    /// </summary>
    public partial class Archiwa : IArchiwa
    {
        // Analiza archiwum zmian konfiguracji
        int analizArchZmianKonfMetro1(List<byte> ramkaOdp)
        {
            // Clearing `rekord` makes each call leave exactly one record's fields. Entries are
            // appended in a fixed order, and later code reaches them by position (6, 7 and 13 to
            // 24), so the order of every Add call below is part of how this method works.
            rekord.Clear();
            // Counting from this start S, the method reads bytes up to S+123. The frame therefore
            // needs at least `daneUzytkownikaStart`+126 bytes; a shorter list makes the List
            // indexer throw ArgumentOutOfRangeException partway through filling `rekord`.
            indeks = daneUzytkownikaStart + 2;      // +2 ponieważ 1. bajt to command_ID, 2. bajt to przetwornik

            // A fresh object is needed for each entry because `rekord` stores references to them.
            // Reusing the shared field `p` without `new` would make every added entry the same
            // object.
            p = new parametrOdczytowy();

            p.nazwa = "Nr zmiany";
            // Four bytes are combined little-endian. For example, bytes 0x10 0x27 0x00 0x00 give
            // 0x2710 = 10000. A top byte of 0x80 or more is shifted into the int sign bit, so the
            // result is negative.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            indeks += 4; rekord.Add(p);

            p = new parametrOdczytowy();

            p.nazwa = "Data wystąpienia";
            // `indeks` is not advanced after this date, so the hour entry below reads the same
            // four bytes as one shared timestamp.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = czasObliczData(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;

            rekord.Add(p);

            p = new parametrOdczytowy();

            p.nazwa = "Godzina wystąpienia";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The hour text is formatted from the class field `dt`, not from this entry's
            // `iWartosc`. It shows whatever `dt` holds after the date conversion above.
            p.sWartosc = dt.ToString("HH:mm");
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;

            // This single advance steps past the four timestamp bytes shared by the date and hour
            // entries.
            indeks += 4; rekord.Add(p);

            // The 48-byte buffer is allocated once and reused across calls. The loop below
            // overwrites all 48 bytes each time, so nothing from an earlier record remains.
            if (hasp == null) hasp = new byte[48];
            // The copy reverses byte order: `hasp`[0] gets frame byte `indeks`+47, and `hasp`[47]
            // gets frame byte `indeks`. The loop does not move `indeks`.
            for (i = 47; i >= 0; i--)
                hasp[47 - i] = ramkaOdp[indeks + i] ;

            p = new parametrOdczytowy();

            p.nazwa = "Id klucza hasp";
            // Trailing NUL characters of the reversed text are removed; these are the zero bytes
            // that came first in the frame. Encoding.ASCII turns any byte above 0x7F into '?'.
            p.sWartosc = System.Text.Encoding.ASCII.GetString(hasp).TrimEnd(new Char[] { '\0' });
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;

            rekord.Add(p);
            // This advance is separate from the copy loop because the loop indexes with `i` and
            // leaves `indeks` unchanged.
            indeks += 48;

            p = new parametrOdczytowy();

            p.nazwa = "Czas pracy przelicznika";
            // The operating-time counter is read like the other 32-bit fields, shown as an
            // integer, and labelled with the unit "h".
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            p.jednostka = "h";

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Czas pracy z błędem";
            p.jednostka = "h";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Nr przetwornika";
            // The converter number is a single zero-based byte shown plus one, so 0 becomes
            // "Przetwornik 1". This entry sits at `rekord`[6], and later labels read it from
            // there.
            p.iWartosc = ramkaOdp[indeks++];
            p.sWartosc = "Przetwornik " + (p.iWartosc + 1).ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;

            rekord.Add(p);

            p = new parametrOdczytowy();

            p.nazwa = "Rodzaj zmiany";
            // The change-type byte becomes `rekord`[7]. Its value later decides how the unnamed
            // counter at `rekord`[24] is named and scaled.
            p.iWartosc = ramkaOdp[indeks++];

            // Values 0, 4 and anything above 22 match no case and get "Nieznana wartość".
            switch (p.iWartosc)
            {
                case 1: p.sWartosc = "Konf. przelicznika i przepływomierza"; break;
                case 2: p.sWartosc = "Kalibracja toru pomiarowego temp."; break;
                case 3: p.sWartosc = "Konf. czujników"; break;
                case 5: p.sWartosc = "Energia główna"; break;
                // `p` has not been added yet, so `rekord`[Count-1] is the converter-number entry.
                // A stored 1 gives "Objętość przetwornika 2".
                case 6: p.sWartosc = "Objętość przetwornika " + (rekord[rekord.Count-1].iWartosc+1).ToString(); break;
                case 7: p.sWartosc = "Energia rejestru chłodu"; break;
                case 8: p.sWartosc = "Objętość rejestru chłodu"; break;
                case 9: p.sWartosc = "Energia taryfa 1."; break;
                case 10: p.sWartosc = "Objętość taryfa 1."; break;
                case 11: p.sWartosc = "Energia taryfa 2."; break;
                case 12: p.sWartosc = "Objętość taryfa 2."; break;
                case 13: p.sWartosc = "Zerowanie czasu przekroczenia progu taryfa 1"; break;
                case 14: p.sWartosc = "Zerowanie czasu przekroczenia progu taryfa 2"; break;
                case 15: p.sWartosc = "Zerowanie licznika transmisji moduł 1"; break;
                case 16: p.sWartosc = "Zerowanie licznika transmisji moduł 2"; break;
                case 17: p.sWartosc = "Zerowanie licznika transmisji opto"; break;
                case 18: p.sWartosc = "Zerowanie czasu pracy"; break;
                case 19: p.sWartosc = "Zerowanie czasu pracy z błędem"; break;
                case 20: p.sWartosc = "Zerowanie czasu pracy na baterii w pokrywie"; break;
                case 21: p.sWartosc = "Objętość masowa przetwornika " + (rekord[rekord.Count-1].iWartosc + 1).ToString(); break;
                // The trailing space lets the archive-clearing branch further on append the
                // archive name directly to this text.
                case 22: p.sWartosc = "Kasowanie archiwum "; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;

            rekord.Add(p);
            p = new parametrOdczytowy();

            p.nazwa = "Aktywacja rejestru chłodu";
            // Four fields share one flag byte: bit 0, bit 1, bits 2-4 and bits 5-7. `indeks` is
            // advanced only on the last of these reads.
            p.iWartosc = ramkaOdp[indeks] & 0x01;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Nieaktywne"; break;
                case 1: p.sWartosc = "Aktywne"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();

            p.nazwa = "Aktywacja progu pomiaru chłodu";
            p.iWartosc = (ramkaOdp[indeks] & 0x02)>>1;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Nieaktywne"; break;
                case 1: p.sWartosc = "Aktywne"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);
            p = new parametrOdczytowy();

            p.nazwa = "Rodzaj taryfy 1.";
            // For example, with flag byte 0x2C, (0x2C & 0x1C)>>2 = 3 gives "Temp. zasilania" here.
            // For tariff 2, (0x2C & 0xE0)>>5 = 1 gives "Moc". The 3-bit values 6 and 7 match no
            // case and leave `sWartosc` as the new object set it.
            p.iWartosc = (ramkaOdp[indeks] & 0x1c)>>2;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 1: p.sWartosc = "Moc"; break;
                case 2: p.sWartosc = "Przepływ"; break;
                case 3: p.sWartosc = "Temp. zasilania"; break;
                case 4: p.sWartosc = "Temp. powrotu"; break;
                case 5: p.sWartosc = "Różnica temp."; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();

            p.nazwa = "Rodzaj taryfy 2.";
            p.iWartosc = (ramkaOdp[indeks++] & 0xe0)>>5;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 1: p.sWartosc = "Moc"; break;
                case 2: p.sWartosc = "Przepływ"; break;
                case 3: p.sWartosc = "Temp. zasilania"; break;
                case 4: p.sWartosc = "Temp. powrotu"; break;
                case 5: p.sWartosc = "Różnica temp."; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();

            p.nazwa = "Naliczanie wartości taryfy";
            // The next byte holds only the tariff accounting mode, in bit 0.
            p.iWartosc = ramkaOdp[indeks] & 0x01;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Proporcjonalnie"; break;
                case 1: p.sWartosc = "W całości"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);
            // This advance moves `indeks` from that byte to the first of the eleven 32-bit
            // counters.
            indeks += 1;

            p = new parametrOdczytowy();

            p.nazwa = "En główna";
            // The counters are stored with the INT flag only. Their scaled value, unit and text
            // are filled in later through `indeksLicznika`, once `jednostkiMnozniki` has been set
            // up.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            // indeksLicznika remembers the list position of "En główna". Unit conversion of this
            // entry and the ten counters after it must wait until the unit byte has been read
            // further on. They are then processed in the same order as they were added.
            int indeksLicznika = rekord.Count-1;

            p = new parametrOdczytowy();

            p.nazwa = "Obj główna";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Obj przetwonik 2";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Obj masowa przetwonik 1";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Obj masowa przetwornik 2";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "En rejestru chłodu";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Obj rejestru chłodu";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "En taryfa 1.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Objętość taryfa 1.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "En taryfa 2.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Obj taryfa 2.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            // This unnamed counter becomes `rekord`[24]. Its name, unit and text are assigned
            // later, depending on the change type in `rekord`[7].
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

            p.typWartosci = parametrOdczytowy.TypWartosci.INT;

            rekord.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Typ przelicznika";
            // The converter type byte holds three fields: bits 0-1, bit 2 and bits 3-4. Here a
            // value of 3 falls to "Nieznany".
            p.iWartosc = ramkaOdp[indeks] & 0x03;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Nieaktywny"; break;
                case 1: p.sWartosc = "Ciepłomierz"; break;
                case 2: p.sWartosc = "Chłodnomierz"; break;
                default: p.sWartosc = "Nieznany"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);
            p = new parametrOdczytowy();

            p.nazwa = "Miejsce montażu";
            p.iWartosc = (ramkaOdp[indeks] & 0x04)>>2;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Zasilanie"; break;
                case 1: p.sWartosc = "Powrót"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);
            p = new parametrOdczytowy();

            p.nazwa = "System pracy";
            // A 2-bit value of 3 matches no case and leaves `sWartosc` unset by this code.
            p.iWartosc = (ramkaOdp[indeks] & 0x18)>>3;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Nieaktywny"; break;
                case 1: p.sWartosc = "Zamknięty"; break;
                case 2: p.sWartosc = "Zamknięty z wykrywaniem nieszczelności"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            // This skips the type byte and the unit byte that follows it. The unit byte is read
            // later through indeksDynamiki-1.
            indeks+=2;

            // The position is saved because `indeks` moves on. Both the unit call and the
            // pulse-constant unit read this byte again later.
            int indeksDynamiki = indeks;

            p = new parametrOdczytowy();

            p.nazwa = "Dynamika przetwornika";
            // Dynamics uses bits 5-6 of byte indeksDynamiki. The index then moves on while
            // indeksDynamiki still points at this byte.
            p.iWartosc = (ramkaOdp[indeks++] & 0x60)>>5;

            switch (p.iWartosc)
            {
                // A 2-bit value of 3 matches no case, so only `iWartosc` carries the dynamics
                // setting.
                case 0: p.sWartosc = "1/50"; break;
                case 1: p.sWartosc = "1/100"; break;
                case 2: p.sWartosc = "1/250"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            // indeksDynamiki points just past the converter type byte. indeksDynamiki-1 is
            // therefore the byte between the type byte and the dynamics byte, and it is passed as
            // the unit selector. Bits 3-4 of byte indeksDynamiki are passed as the second argument.
            // indeksDynamiki is also kept for the pulse constant unit, which is read from bit 2 of
            // the same byte.
            jednostkiMnozniki.obliczJednostkiMnozniki(ramkaOdp[indeksDynamiki-1],(Byte)((ramkaOdp[indeksDynamiki] & 0x18) >> 3));

            // `obliczJednostkiMnozniki` must run before this point, because every scaled counter
            // reads the multiplier, format and unit fields of `jednostkiMnozniki`. The scaled
            // value is the raw value times the multiplier. For example, if `energiaMn` were 0.001,
            // a raw 12345 would become 12.345, formatted with `energiaZaokraglenie`.
            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.energiaMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.energiaJedn;
            // Using |= keeps the INT flag, so both the raw and the scaled value stay available.
            // The post-increment moves to the next entry in the order the counters were added.
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            // The entries alternate by kind. Entry 13 is scaled as energy and entries 14 and 15 as
            // volume. Entries 16 and 17 use the volume multiplier with the mass unit. Entries 18
            // to 23 alternate energy, volume, energy, volume, energy, volume.
            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            // The mass counters reuse `objetoscMn` and `objetoscZaokraglenie`; only their unit
            // text differs, coming from `objetoscMasowaJedn`.
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscMasowaJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscMasowaJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            // Entry 18 is the first of three energy counters in the second half of the sequence;
            // it is the cooling-register energy.
            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.energiaMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.energiaJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.energiaMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.energiaJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.energiaMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.energiaJedn;
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
            rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
            rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscJedn;
            // After this last increment, `indeksLicznika` is 24 and points at the unnamed counter.
            rekord[indeksLicznika++].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;

            // The branch on the change type reads rekord[7] and fills rekord[indeksLicznika], which
            // the index layout fixes at positions 7 and 24. rekord[7] is "Rodzaj zmiany", and
            // indeksLicznika ends at 24, the unnamed counter added just before the converter type.
            // Any field inserted or removed above either position shifts both indices and silently
            // relabels the wrong entries.
            if (rekord[7].iWartosc > 3 && (rekord[7].iWartosc == 5 || rekord[7].iWartosc == 7 || rekord[7].iWartosc == 9 || rekord[7].iWartosc == 11))
            {
                // Change types 5, 7, 9 and 11 treat the counter as energy. The extra "> 3" test
                // does not change which values match.
                rekord[indeksLicznika].nazwa = "Energia";
                rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.energiaMn;
                rekord[indeksLicznika].jednostka = jednostkiMnozniki.energiaJedn;
                rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                rekord[indeksLicznika].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            }
            else if (rekord[7].iWartosc > 3 && rekord[7].iWartosc < 13)
            {
                // Only 4, 6, 8, 10 and 12 reach this branch, since the odd values from 5 to 11
                // were taken by the energy branch. They scale the counter as volume.
                rekord[indeksLicznika].nazwa = "Objętość";
                rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
                rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscJedn;
                rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                rekord[indeksLicznika].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            }
            else if (rekord[7].iWartosc > 12 && rekord[7].iWartosc < 21)
            {
                // Types 13 to 20 are reset events. The raw integer is shown as text without any
                // unit scaling.
                rekord[indeksLicznika].nazwa = "Zerowanie licznika";
                rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].iWartosc.ToString();
                rekord[indeksLicznika].typWartosci |= parametrOdczytowy.TypWartosci.STRING;
            }
            else if (rekord[7].iWartosc == 21)
            {
                // The converter number is taken from `rekord`[6], so a stored 0 gives "Objętość
                // masowa przetwornika 1".
                rekord[indeksLicznika].nazwa = "Objętość masowa przetwornika " + (rekord[6].iWartosc + 1);
                rekord[indeksLicznika].dWartosc = rekord[indeksLicznika].iWartosc * jednostkiMnozniki.objetoscMn;
                rekord[indeksLicznika].jednostka = jednostkiMnozniki.objetoscMasowaJedn;
                rekord[indeksLicznika].sWartosc = rekord[indeksLicznika].dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                rekord[indeksLicznika].typWartosci |= parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            }
            else if (rekord[7].iWartosc == 22)
            {
                // The counter here selects an archive name that is appended to the change-type
                // text. For example, a value of 2 gives "Kasowanie archiwum zdarzeń". Any other
                // value leaves the text with its trailing space, and the counter entry gets a name
                // but no text.
                rekord[indeksLicznika].nazwa = "Kasowanie archiwum";
                switch (rekord[indeksLicznika].iWartosc)
                {
                    case 1: rekord[7].sWartosc += "awarii"; break;
                    case 2: rekord[7].sWartosc += "zdarzeń"; break;
                    case 3: rekord[7].sWartosc += "taryf"; break;
                }
            }
            else if (rekord[7].iWartosc < 5)
            {
                // Only types 0 to 3 reach here. The counter is given a single-space text and no
                // name. Types above 22 match no branch at all and keep the INT flag only.
                rekord[indeksLicznika].sWartosc = " ";
                rekord[indeksLicznika].typWartosci |= parametrOdczytowy.TypWartosci.STRING;
            }

            p = new parametrOdczytowy();

            p.nazwa = "Stała impulsu";
            // The raw value is scaled by the unit chosen in bit 2 of byte indeksDynamiki. A value
            // of 125 gives 12.5 dm3/imp when the bit is 0, or 1.25 imp/dm3 when the bit is 1.
            p.dWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // The 32-bit sum is stored in a double, so the division keeps the fraction: a raw 125
            // divided by 10 becomes 12.5, not 12.
            switch ((ramkaOdp[indeksDynamiki] & 0x04)>>2)
            {
                case 0: p.jednostka = "dm3/imp"; p.dWartosc /= 10; p.sWartosc = p.dWartosc.ToString("f1"); break;
                case 1: p.jednostka = "imp/dm3"; p.dWartosc /= 100; p.sWartosc = p.dWartosc.ToString("f2"); break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            // This advance moves `indeks` past the four pulse-constant bytes to the final byte,
            // which holds the temperature sensor settings.
            indeks += 4;

            p = new parametrOdczytowy();

            p.nazwa = "Rodzaj czujników temperatury";
            // The final byte holds the sensor type in bits 0-1 and the measuring method in bits
            // 2-3. Sensor values 2 and 3, and method values 2 and 3, match no case.
            p.iWartosc = ramkaOdp[indeks] & 0x03;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "PT100"; break;
                case 1: p.sWartosc = "PT500"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            p = new parametrOdczytowy();

            p.nazwa = "Sposób pomiaru";
            p.iWartosc = (ramkaOdp[indeks++] & 0x0c)>>2;

            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Dwuprzewodowo"; break;
                case 1: p.sWartosc = "Czteroprzewodowo"; break;
            }

            p.typWartosci = parametrOdczytowy.TypWartosci.INT | parametrOdczytowy.TypWartosci.STRING;
            rekord.Add(p);

            // This method only returns 0. A frame that is too short ends it with an exception
            // instead, leaving `rekord` partly filled.
            return 0;
        }

        // Analiza archiwum zmian konfiguracji
        int analizArchZmianKonfUzytk(List<byte> ramkaOdp)
        {
            // Versions 0 and 1 go to their own record parsers. Any other version returns 0 without
            // reading the frame or touching `rekord`.
            if (nrWersjiRozkazu == 0)
                return analizArchZmianKonfUzytk0(ramkaOdp);
            else if (nrWersjiRozkazu == 1)
                return analizArchZmianKonfUzytk1(ramkaOdp);
            else
                return 0;
        }
    }
}
