/*
 * Decodes one block of a meter response frame into a fixed run of 45 labelled readings. These are
 * error codes, operating time, energy and volume totals, cooling and tariff registers, and
 * instantaneous, average, maximum and minimum power, flow and temperatures with the times of the
 * extremes. daneObiegu1 walks the bytes from the shared cursor indeks, reads little-endian
 * integers, scales them by jednostkiMnozniki, appends to rekord and leaves indeks past the block.
 * archiwaTyp, the maska flags and a configuration word read ahead decide which fields carry data,
 * so the first two must be set before the call. czasOblicz and czasObliczData format second counts
 * and share dt and CzasAutoZmiana with the decoder.
 */
using System;
using System.Collections.Generic;
using DalvoVex;

namespace DalvoVex
{
    public partial class Archiwa : IArchiwa
    {
        #region deklaracjeZmiennychOkna Zmienne okna
        /// <summary>
        /// Shift amounts that place the second, third and fourth byte of a little-endian field, so
        /// bytes 0x78,0x56,0x34,0x12 assemble to 0x12345678.
        /// </summary>
        const int BAJTY8=8, BAJTY16=16 , BAJTY24=24;
        #endregion Zmienne okna

        #region FunkcjeOkna Funkcje okna
        /// <summary>
        /// Decodes the block starting at indeks and returns 0, or -1 with the exception message in
        /// ostatniBlad. Each field appends one entry to rekord whether or not it holds data, so on
        /// success every reading sits at a fixed position, while indeks moves by a varying amount.
        /// The order of the steps below must match the byte order of the frame, because each step
        /// reads at the cursor the previous steps left.
        /// </summary>
        int daneObiegu1(List<byte> ramkaOdp)
        {
            try
            {
                j = BAJTY8;
                // p is a shared field, and a new object is created for every entry, because adding
                // the same instance again would put several references to one object into rekord.
                p=new parametrOdczytowy();
                p.nazwa = "Kod błędu przetwornik 1";
                // Two bytes, low byte first: bytes 0x05,0x01 give 0x0105 = 261, which maska turns
                // into the error text and its description.
                p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc);
                p.opis = maska.KodyOpis;
                p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                rekord.Add(p);
                indeks += 2;

                // Reads ahead to the configuration word. It follows the second error code and,
                // outside Rozliczeniowe archives, also the 4-byte operating time. With the first
                // error code at X, indeksKonf is X+4 for Rozliczeniowe and X+8 otherwise, the same
                // position indeks reaches at the accumulation-mode field. It is read early because
                // its bits decide which of the fields before and after it hold data.
                if (archiwaTyp == ArchiwaTyp.Rozliczeniowe) indeksKonf = indeks + 2;
                else indeksKonf=indeks+6;
                
                // Bit 1 of the configuration word's high byte turns on automatic daylight-saving
                // shifting. When it is set and the shared dt is in summer time for the local zone,
                // dt moves forward an hour and entries 1 and 2 of rekord are rewritten with its
                // short date and short time. Those entries must already exist, or the index throws
                // and the method returns -1.
                if ((ramkaOdp[indeksKonf + 1] & 2) > 0)
                {
                    CzasAutoZmiana = true;
                    if (dt.IsDaylightSavingTime())
                    {
                        dt = dt.AddHours(1);
                        rekord[1].sWartosc = dt.ToShortDateString();
                        rekord[2].sWartosc = dt.ToShortTimeString();
                    }
                }
                else CzasAutoZmiana = false;

                // Bit 7 of the same byte marks a second transducer, and it gates the second error
                // code, the second volume and the second mass volume below.
                if ((ramkaOdp[indeksKonf + 1] & 128) > 0) przetwornik2 = true;
                else przetwornik2 = false;

                p = new parametrOdczytowy();
                p.nazwa = "Kod błędu przetwornik 2";
                // Without a second transducer the entry keeps only its name, yet indeks still
                // advances by 2 because the frame carries the two bytes either way.
                if (przetwornik2)
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = AnalizaMaskiKoduBledu(p.iWartosc);
                    p.sWartosc = maska.AnalizaMaskiKoduBledu(p.iWartosc); 
                    p.opis = KodyBledowOpis;
                    p.opis = maska.KodyOpis;
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                }
                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Czas pracy z błędem";
                // The 4-byte operating time exists in the frame only for non-Rozliczeniowe
                // archives, so indeks advances only inside this branch. This is the 4-byte
                // difference between the two indeksKonf offsets.
                if (archiwaTyp != ArchiwaTyp.Rozliczeniowe)
                {
                    // The sum is a signed int, here and in every 4-byte field below, so a top byte
                    // of 0x80 or more yields a negative value.
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString();
                    p.jednostka = "h";
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Naliczanie energii i objętości";
                // indeks equals indeksKonf here, so this reads bit 2 of the configuration word's
                // high byte, with 1 giving "Przyrostowe" and 0 "Sumaryczne". Example: high byte
                // 0x86 gives (0x86 & 4) >> 2 = 1. The word is consumed only at this point, so
                // indeks then moves past it.
                p.iWartosc = (ramkaOdp[indeks + 1] & 4) >> 2;
                if (p.iWartosc > 0) p.sWartosc = "Przyrostowe";
                else p.sWartosc = "Sumaryczne";
                p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                rekord.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Energia główna";
                // Energy fields take 6 bytes: a 4-byte count scaled into dWartosc and a following
                // 2-byte value held in the shared field i. The text is the formatted scaled value
                // with i appended as four zero-padded digits, so if the count formats as "1234"
                // and the next bytes are 0x38,0x00, the text is "12340056". dWartosc itself does
                // not include i.
                p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                i= (ramkaOdp[indeks + 5] << BAJTY8) + ramkaOdp[indeks + 4];
                p.dWartosc=p.iWartosc*jednostkiMnozniki.energiaMn ;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie) + i.ToString().PadLeft(4, '0'); 
                p.jednostka = jednostkiMnozniki.energiaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                rekord.Add(p);
                indeks += 6;

                p = new parametrOdczytowy();
                p.nazwa = "Objętość główna";
                p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks]; 
                p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                p.jednostka = jednostkiMnozniki.objetoscJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                rekord.Add(p);
                indeks += 4;

                // The second transducer volume and both mass volumes take 4 bytes each in the
                // frame, and indeks skips them whether or not they are decoded.
                p = new parametrOdczytowy();
                p.nazwa = "Objętość przetwornika 2";
                if (przetwornik2)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie); ;
                    p.jednostka = jednostkiMnozniki.objetoscJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                rekord.Add(p);
                indeks += 4;

                p = new parametrOdczytowy();
                // Mass volume uses the volume factor and rounding but its own unit
                // objetoscMasowaJedn.
                p.nazwa = "Objętość masowa przetwornika 1";
                p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie); ;
                p.jednostka = jednostkiMnozniki.objetoscMasowaJedn;
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                rekord.Add(p);
                indeks += 4;

                p = new parametrOdczytowy();
                p.nazwa = "Objętość masowa przetwornika 2";
                if (przetwornik2)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie); ;
                    p.jednostka = jednostkiMnozniki.objetoscMasowaJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                rekord.Add(p);
                indeks += 4;

                p = new parametrOdczytowy();
                p.nazwa = "Energia rejestru chłodu";
                // Bit 0 of the configuration word's low byte enables the cooling register, which
                // covers this 6-byte energy and the following 4-byte volume. indeks advances past
                // both either way, so the advance sits outside the branch.
                if ((ramkaOdp[indeksKonf] & 1) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks]; 
                    // Same 6-byte layout as the main energy, with i appended to the text as four
                    // digits.
                    i= (ramkaOdp[indeks + 5] << BAJTY8) + ramkaOdp[indeks + 4];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie) + i.ToString().PadLeft(4, '0');
                    p.jednostka = jednostkiMnozniki.energiaJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 6;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Objętość rejestru chłodu";
                if ((ramkaOdp[indeksKonf] & 1) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks]; 
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                    p.jednostka = jednostkiMnozniki.objetoscJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 4;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Energia taryfa 1.";
                // Mask 28 tests bits 2 to 4 and mask 224 below tests bits 5 to 7 of the low byte,
                // and any set bit in a group enables that tariff's energy and volume. Example:
                // 0x24 enables both tariffs, 0x04 only tariff 1, and 0x01 neither.
                if ((ramkaOdp[indeksKonf] & 28) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks]; 
                    i = (ramkaOdp[indeks + 5] << BAJTY8) + ramkaOdp[indeks + 4];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie) + i.ToString().PadLeft(4, '0');
                    p.jednostka = jednostkiMnozniki.energiaJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 6;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Objętość taryfa 1.";
                if ((ramkaOdp[indeksKonf] & 28) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks]; 
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                    p.jednostka = jednostkiMnozniki.objetoscJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 4;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Energia taryfa 2.";
                if ((ramkaOdp[indeksKonf] & 224) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    i = (ramkaOdp[indeks + 5] << BAJTY8) + ramkaOdp[indeks + 4];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.energiaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.energiaZaokraglenie) + i.ToString().PadLeft(4, '0');
                    p.jednostka = jednostkiMnozniki.energiaJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 6;
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Objętość taryfa 2.";
                if ((ramkaOdp[indeksKonf] & 224) > 0)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks]; 
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.objetoscMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.objetoscZaokraglenie);
                    p.jednostka = jednostkiMnozniki.objetoscJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                }
                indeks += 4;
                rekord.Add(p);



                p = new parametrOdczytowy();
                p.nazwa = "Moc chwilowa";
                // From here on, a field is present in the frame only when its maska flag is set,
                // so indeks advances only inside the branch and enabled fields are packed back to
                // back. Example: with only MocChwilowa and TempZasChwilowa set, the power takes
                // the first two bytes of this part and the supply temperature the next two.
                if(maska.MocChwilowa)  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    // Power, flow and temperature readings are unsigned 2-byte counts from 0 to
                    // 65535 before scaling.
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn ;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie);
                    p.jednostka = jednostkiMnozniki.mocJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Przeplyw chwilowy";
                if (maska.PrzeplywChwilowy)   
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc =p.iWartosc* jednostkiMnozniki.przeplywMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie);
                    p.jednostka = jednostkiMnozniki.przeplywJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. zas. chwilowa";
                if(maska.TempZasChwilowa )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    // Instantaneous temperatures use tempChwilowaMn, whereas the average, maximum
                    // and minimum temperatures below use tempMn. Both share tempZaokraglenie and
                    // tempJedn.
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempChwilowaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. pow. chwilowa";
                if(maska.TempPowChwilowa)   
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempChwilowaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. róż. chwilowa";
                if(maska.TempRozChwilowa )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempChwilowaMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Moc średnia";
                // Averages follow the instantaneous readings in the same order, each taking 2
                // bytes when its flag is set.
                if (maska.MocSr )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie);
                    p.jednostka = jednostkiMnozniki.mocJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Przepływ średnii";
                if (maska.PrzeplywSr )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie);
                    p.jednostka = jednostkiMnozniki.przeplywJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. zas. średnia";
                if (maska.TempZasSr )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. pow. średnia";
                if (maska.TempPowSr )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. róż. średnia";
                if (maska.TempRozSr )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);


                p = new parametrOdczytowy();
                p.nazwa = "Moc maks.";
                // Each maximum is a 2-byte value followed by a 4-byte registration time. Both are
                // gated by the same maska flag, so an enabled extreme occupies 6 bytes and a
                // disabled one none.
                if (maska.MocMaks )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie); 
                    p.jednostka = jednostkiMnozniki.mocJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji mocy maks.";
                if (maska.MocMaks )
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    // czasOblicz treats the count as seconds after 1970 and overwrites the shared
                    // dt, so once this method ends, dt holds the last decoded registration time.
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Przepływ maks.";
                if (maska.PrzeplywMaks )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie); 
                    p.jednostka = jednostkiMnozniki.przeplywJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji przepływu maks.";
                if (maska.PrzeplywMaks )
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. zas. maks.";
                if (maska.TempZasMaks )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie); 
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. zas. maks.";
                if (maska.TempZasMaks )
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. pow. maks.";
                if (maska.TempPowMaks )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie); 
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. pow. maks.";
                if (maska.TempPowMaks)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. róż. maks.";
                if (maska.TempRozMaks )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie); 
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. róż. maks.";
                if (maska.TempRozMaks )
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                // Minimums repeat the layout of the maximums: a 2-byte value, then a 4-byte time,
                // for each enabled flag.
                p = new parametrOdczytowy();
                p.nazwa = "Moc min.";
                if (maska.MocMin )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn;
                    p.sWartosc =  p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie);
                    p.jednostka = jednostkiMnozniki.mocJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji mocy min.";
                if (maska.MocMin )
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Przepływ min.";
                if (maska.PrzeplywMin )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn;
                    p.sWartosc =  p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie);
                    p.jednostka = jednostkiMnozniki.przeplywJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji przepływu min.";
                if (maska.PrzeplywMin )
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. zas. min.";
                if (maska.TempZasMin )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. zas. min.";
                if (maska.TempZasMin )
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. pow. min.";
                if (maska.TempPowMin )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie); 
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. pow. min.";
                if (maska.TempPowMin)
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Temp. róż. min.";
                if (maska.TempRozMin )  
                {
                    p.iWartosc = (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn;
                    p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie);
                    p.jednostka = jednostkiMnozniki.tempJedn;
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    indeks += 2;
                }
                rekord.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Czas rejestracji temp. róż. min.";
                if (maska.TempRozMin )
                {
                    p.iWartosc = (ramkaOdp[indeks + 3] << BAJTY24) + (ramkaOdp[indeks + 2] << BAJTY16) + (ramkaOdp[indeks + 1] << BAJTY8) + ramkaOdp[indeks];
                    p.sWartosc = czasOblicz(p.iWartosc);
                    p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                    indeks += 4;
                }
                rekord.Add(p);





            }
            catch(Exception e)
            {
                // An index beyond the end of ramkaOdp, or an exception from maska or
                // jednostkiMnozniki, ends decoding here. rekord keeps the entries already added
                // and indeks stays where it had moved, so after -1 both are partly updated.
                ostatniBlad = e.Message;
                return -1;
            }
            // 0 is returned only after all 45 entries have been added.
            return 0;
        }
        /// <summary>
        /// Turns a count of seconds after 1970-01-01 00:00 into text in the current culture's
        /// default DateTime format, so 86400 gives 1970-01-02 00:00:00 in that format. With
        /// CzasAutoZmiana set, a result that falls in summer time for the local zone moves forward
        /// an hour. Zero or a negative count, as from a top byte of 0x80 or more, returns "0". The
        /// computed time is also left in the shared dt.
        /// </summary>
        private string czasOblicz(int czas)
        {
            if (czas > 0)
            {
                dt = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(czas);
                if (CzasAutoZmiana && dt.IsDaylightSavingTime()) dt = dt.AddHours(1);
                return dt.ToString();
            }
            else return "0";
            
        }
        /// <summary>
        /// Same conversion and daylight-saving shift as czasOblicz, but it returns only the date as
        /// yyyy-MM-dd, so 86400 gives "1970-01-02". Zero or a negative count returns "0", and dt is
        /// overwritten in the same way.
        /// </summary>
        private string czasObliczData(int czas)
        {
            if (czas > 0)
            {
                dt = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(czas);
                if (CzasAutoZmiana && dt.IsDaylightSavingTime()) dt = dt.AddHours(1);
                return dt.ToString("yyyy-MM-dd");
            }
            else return "0";
            
        }
        /// <summary>
        /// Fills param from the configuration byte. Only the value 1 in the low 3 bits causes any
        /// change. Bits 5 and 6 give the scale step krokSkali (0 to 3). Bits 3 and 4 equal to 2
        /// mean energy, and any other value means volume. Otherwise param is left untouched. The
        /// method always returns 0.
        /// </summary>
        private int aWartoscWdx(byte konfiguracja, parametrOdczytowy param)
        {
            if ((konfiguracja & 7) == 1)
            {
                // The divisors shift the decimal point one place per scale step. Energy uses 10,
                // 1, 100 and 10 for steps 0 to 3, with steps 2 and 3 in MWh, and volume uses 1000,
                // 100, 10 and 1.
                switch ((konfiguracja & 0x60) >> 5)
                {
                    case 0:
                        // Example: konfiguracja 0x31 has low bits 1, krokSkali=1 and type 2. That
                        // is energy with dWartosc = iWartosc, shown with "f0" in kWh.
                        if (((konfiguracja & 0x18) >> 3) == 2) param.dWartosc = param.iWartosc /( 10.0);
                        else param.dWartosc = param.iWartosc /( 1000.0);
                        break;
                    // Example: volume with raw 12345 becomes 123.45 and prints with two decimals
                    // in m3.
                    case 1:
                        if (((konfiguracja & 0x18) >> 3) == 2) param.dWartosc = param.iWartosc ;
                        else param.dWartosc = param.iWartosc/ ( 100.0);
                        break;
                    // Example: energy with raw 12345 becomes 123.45 and prints with two decimals
                    // in MWh, while volume becomes 1234.5 with one decimal.
                    case 2:
                        if (((konfiguracja & 0x18) >> 3) == 2) param.dWartosc = param.iWartosc/ ( 100.0) ;
                        else param.dWartosc = param.iWartosc/ ( 10.0);
                        break;
                    // Example: energy with raw 12345 becomes 1234.5 with one decimal in MWh, while
                    // volume stays 12345 with no decimals.
                    case 3:
                        if (((konfiguracja & 0x18) >> 3) == 2) param.dWartosc = param.iWartosc /( 10.0) ;
                        else param.dWartosc = param.iWartosc;
                        break;
                }
                // Recomputed from the same bits the switch used, to pick the format and the unit.
                int krokSkali = (konfiguracja & 0x60) >> 5;
                // For energy, krokSkali 0 or 1 is shown in kWh with one or zero decimals, and
                // krokSkali 2 or 3 in MWh with two or one decimals.
                if (((konfiguracja & 0x18) >> 3) == 2)
                {
                    if (krokSkali<2)
                    {
                        // Example: step 0 energy with raw 12345 becomes 1234.5 and prints with one
                        // decimal in kWh.
                        if (krokSkali==0) param.sWartosc = param.dWartosc.ToString("f1");
                        else param.sWartosc = param.dWartosc.ToString("f0");
                        param.jednostka = "kWh";
                    }
                    else
                    {
                        if (krokSkali==2) param.sWartosc = param.dWartosc.ToString("f2");
                        else param.sWartosc = param.dWartosc.ToString("f1");
                        param.jednostka = "MWh";
                    }
 
                    
                }
                else
                {
                    // For volume, the number of decimals is 3 - krokSkali, matching the divisor.
                    // Example: krokSkali=0 divides by 1000 and prints "f3", so 12345 becomes
                    // 12.345 m3.
                    param.sWartosc = param.dWartosc.ToString("f" + (3 - krokSkali));
                    param.jednostka = "m3";
                }
                // Reached only when the low bits are 1, so the DOUBLE type is set together with
                // dWartosc, sWartosc and jednostka.
                param.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            }
     return 0;
        }
        /// <summary>
        /// Returns the tablicaIntOdczyt array itself rather than a copy, so a caller that writes
        /// into it changes the stored array.
        /// </summary>
        public int[] iRekord
        {
            get
            {
                return tablicaIntOdczyt;
            }
        }
        #endregion FunkcjeOkna Funkcje okna
    }
}
