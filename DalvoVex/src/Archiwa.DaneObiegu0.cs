/*
 * Decodes one data block of a response frame into a list of named readings, as one step of the
 * partial Archiwa class. It reads bytes low byte first, starting at the shared cursor indeks, and
 * moves that cursor past each field it consumes. For every field it appends one parametrOdczytowy
 * to the shared list rekord. Two sources decide which fields hold data: flag bytes inside the
 * frame for the archive counters, and the maska object for the instantaneous, average, maximum and
 * minimum values. Scaling and display formats come from jednostkiMnozniki, and a failure is
 * reported through ostatniBlad and a return of -1.
 */
using System;
using System.Collections.Generic;

namespace DalvoVex
{
    public partial class Archiwa : IArchiwa
    {
        #region dane dla obiegu nr 0
        /// <summary>
        /// Walks ramkaOdp from the current indeks in a fixed field order and leaves indeks just
        /// past the last field it consumed. The caller must place indeks at the start of this block
        /// beforehand and can keep parsing from where it ends. Returns 0 when every field was
        /// decoded and -1 when any step threw.
        /// </summary>
        private int daneObiegu0(List<byte> ramkaOdp)
        {
            // Any exception inside is caught below, including an index past the end of a short
            // frame. Records appended before the failure are not removed, so rekord can be partly
            // filled when -1 is returned.
            try
            {

                #region dane dla archiwum 
                j = 8;
                // A fresh object is created for every field because rekord stores references;
                // reusing one instance would make every appended entry show the last field's
                // values.
                p = new parametrOdczytowy();
                p.nazwa = "Kod błędu";
                // Two bytes, low byte first: bytes 0x34 then 0x12 give (0x12 << 8) + 0x34 = 0x1234
                // = 4660.
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                // The raw code stays in iWartosc while its text form comes from maska; opis is
                // read from maska.KodyOpis only after that call, so it reflects whatever state the
                // call left in maska.
                p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc);
                p.opis = maska.KodyOpis;
                // Opis entries carry their value only in sWartosc, while DOUBLE entries also fill
                // dWartosc and jednostka.
                p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                rekord.Add(p);
                indeks+=2;

                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas pracy z błędem";
                // The working-time counter is present in the frame only for archives other than
                // Rozliczeniowe. For Rozliczeniowe no bytes are consumed, yet the record is still
                // appended with only its name, so later record positions match for both archive
                // types.
                if (archiwaTyp != ArchiwaTyp.Rozliczeniowe)
                {
                    // Four bytes, low byte first, combined into a C# int: bytes 0x10, 0x27, 0x00,
                    // 0x00 give 0x2710 = 10000 hours. The result is a signed int, so a top byte of
                    // 0x80 or more makes the value negative.
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString();
                    p.jednostka = "h";
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);


                //-------------------
                int mask = indeks;
                // Bit 1 (value 2) of the second flag byte sets CzasAutoZmiana. When the bit is
                // clear the field is reset to false, so a previous frame's value never carries
                // over.
                if ((ramkaOdp[mask + 1] & 2) > 0)
                {
                    CzasAutoZmiana = true;
                    // The timestamp is shifted only when the bit is set and dt falls in daylight
                    // saving time.
                    if (dt.IsDaylightSavingTime())
                    {
                        // dt itself is changed, not just the strings, so any later reader of dt
                        // sees the shifted time.
                        dt = dt.AddHours(1);
                        // Entries 1 and 2 of rekord are overwritten in place, so those positions
                        // must already exist here. They receive the shifted date and time in the
                        // current culture's short formats.
                        rekord[1].sWartosc = dt.ToShortDateString();
                        rekord[2].sWartosc = dt.ToShortTimeString();
                    }
                }
                else CzasAutoZmiana = false;
                // Skips both flag bytes whether or not the bit was set, so the main counters
                // always start two bytes after mask.
                indeks += 2;

                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Energia główna";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];

                // The raw count is scaled by energiaMn; a raw value of 12345 with a multiplier of
                // 0.01 would give 123.45. The additional and tariff energies reuse the same
                // multiplier and format, so all energy entries share one unit.
                p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                // energiaZaokraglenie is used as a numeric format string, so it decides the
                // decimals shown in sWartosc while dWartosc keeps the full product.
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                p.jednostka = jednostkiMnozniki.energiaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                rekord.Add(p);
                indeks += 4;

                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Objętość główna";
                // Same four-byte layout as the main energy, but scaled with the volume multiplier
                // and format instead.
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                p.jednostka = jednostkiMnozniki.objetoscJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;

                rekord.Add(p);
                indeks += 4;

                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Energia dodatkowa";
                // Bit 0 of the low flag byte decides whether the additional energy is decoded;
                // when it is clear the record gets only its name.
                if ((ramkaOdp[mask] & 1) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                    p.jednostka = jednostkiMnozniki.energiaJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                // The cursor moves four bytes whether or not the flag bit is set. This slot is
                // therefore always present in the frame, and the flags only decide whether it is
                // decoded.
                indeks += 4;

                rekord.Add(p);

                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Objętość dodatkowa";
                // Tests the same bit 0 as the additional energy, so the additional energy and
                // volume are decoded or left empty together.
                if ((ramkaOdp[mask] & 1) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                    p.jednostka = jednostkiMnozniki.objetoscJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 4;

                rekord.Add(p);

                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Energia taryfa 1.";
                // Tariff 1 is decoded when any of bits 2 to 4 (mask 0x1C) is set. Example: a flag
                // byte of 0x21 gives 0x21 & 0x1C = 0, so tariff 1 stays empty. It also gives 0x21
                // & 0xE0 = 0x20, so tariff 2 below is decoded, and its bit 0 enables the
                // additional counters.
                if ((ramkaOdp[mask] & 0x1C) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                    p.jednostka = jednostkiMnozniki.energiaJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 4;

                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Objętość taryfa 1.";
                if ((ramkaOdp[mask] & 0x1C) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                    p.jednostka = jednostkiMnozniki.objetoscJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 4;

                rekord.Add(p);

                //-------------------

                p = new parametrOdczytowy();
                p.nazwa = "Energia taryfa 2.";
                // Tariff 2 uses the top three bits (mask 0xE0) of the same low flag byte. Like the
                // other fixed slots, it always consumes four bytes.
                if ((ramkaOdp[mask] & 0xE0) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie);
                    p.jednostka = jednostkiMnozniki.energiaJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 4;

                rekord.Add(p);

                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Objętość taryfa 2.";
                if ((ramkaOdp[mask] & 0xE0) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                    p.jednostka = jednostkiMnozniki.objetoscJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 4;
                // By here the archive part has consumed 40 bytes, or 36 for Rozliczeniowe,
                // whatever the flag bits were.
                rekord.Add(p);

                #endregion

                #region dane dla chwilowych

                // From here each value's presence comes from maska, not from the frame. A value
                // consumes bytes only when its flag is set, so the present values sit packed one
                // after another in the frame in this exact order.
                p = new parametrOdczytowy();
                p.nazwa = "Moc chwilowa";
                // Example: with only MocChwilowa and TempRozChwilowa set, power reads the two
                // bytes at indeks and the difference temperature reads the next two, because the
                // three skipped fields take no room.
                if (maska.MocChwilowa)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    // Two non-negative bytes give a raw value from 0 to 65535, which is then
                    // scaled by mocMn.
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie);
                    p.jednostka = jednostkiMnozniki.mocJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                // The record is appended even when the value is absent, so every call adds the
                // same number of entries and rekord positions stay fixed.
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Przeplyw chwilowy";
                if (maska.PrzeplywChwilowy)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie);
                    p.jednostka = jednostkiMnozniki.przeplywJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. zas. chwilowa";
                if (maska.TempZasChwilowa)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    // Supply, return and difference temperatures all share tempMn and
                    // tempZaokraglenie, so they are shown in one unit.
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. pow. chwilowa";
                if (maska.TempPowChwilowa)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. róż. chwilowa";
                if (maska.TempRozChwilowa)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                #endregion

                #region dane dla średnich
                // Averages follow the instantaneous layout: two bytes each, taken only for the
                // flags set in maska, in the order power, flow, supply, return, difference.
                p = new parametrOdczytowy();
                p.nazwa = "Moc średnia";
                if (maska.MocSr)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie);
                    p.jednostka = jednostkiMnozniki.mocJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Przepływ średnii";
                if (maska.PrzeplywSr)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie);
                    p.jednostka = jednostkiMnozniki.przeplywJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. zas. średnia";
                if (maska.TempZasSr)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. pow. średnia";
                if (maska.TempPowSr)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. róż. średnia";
                if (maska.TempRozSr)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                #endregion

                #region dane dla max.
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Moc maks.";
                // Each maximum is a pair: a two-byte value followed by its four-byte registration
                // time. Both parts are gated by the same maska flag, so an enabled pair takes six
                // bytes and a disabled one takes none.
                if (maska.MocMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie);
                    p.jednostka = jednostkiMnozniki.mocJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji mocy maks.";
                // Uses MocMaks again rather than a separate flag, so the time is read exactly when
                // its value was read and the two stay aligned in the frame.
                if (maska.MocMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    // czasOblicz turns the four-byte raw time into display text. Only the string
                    // is stored, typed Opis, with no dWartosc.
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Przepływ maks.";
                if (maska.PrzeplywMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    // Flow uses przeplywMn and przeplywZaokraglenie, matching the instantaneous
                    // and average flows.
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie);
                    p.jednostka = jednostkiMnozniki.przeplywJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji przepływu maks.";
                if (maska.PrzeplywMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. zas. maks.";
                if (maska.TempZasMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. zas. maks.";
                if (maska.TempZasMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. pow. maks.";
                if (maska.TempPowMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. pow. maks.";
                if (maska.TempPowMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. róż. maks.";
                if (maska.TempRozMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. róż. maks.";
                if (maska.TempRozMaks)
                {
                    // Last maximum pair; after it, indeks has advanced by six bytes for each Maks
                    // flag set in maska.
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                #endregion

                #region dane dla min.
                //-------------------
                p = new parametrOdczytowy();
                // Minimums repeat the maximum layout exactly, value then time for each quantity,
                // gated by the Min flags of maska.
                p.nazwa = "Moc min.";
                if (maska.MocMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie);
                    p.jednostka = jednostkiMnozniki.mocJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji mocy min.";
                if (maska.MocMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Przepływ min.";
                if (maska.PrzeplywMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie);
                    p.jednostka = jednostkiMnozniki.przeplywJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji przepływu min.";
                if (maska.PrzeplywMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. zas. min.";
                if (maska.TempZasMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. zas. min.";
                if (maska.TempZasMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. pow. min.";
                if (maska.TempPowMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. pow. min.";
                if (maska.TempPowMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Temp. róż. min.";
                if (maska.TempRozMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);
                //-------------------
                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. róż. min.";
                if (maska.TempRozMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.Opis;
                    indeks += 4;
                }
                // Last record of the block. A successful call appends 40 entries in all: ten
                // archive counters, five instantaneous, five average, ten maximum and ten minimum
                // entries.
                rekord.Add(p);
                #endregion


            }
            catch (Exception e)
            { ostatniBlad = e.Message; return -1; }

            // Reached only when every field decoded without an exception; indeks then points just
            // past the block.
            return 0;
        }
        #endregion
    }
}
