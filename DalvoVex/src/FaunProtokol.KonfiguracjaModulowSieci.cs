/*
 * Checks, packs and sends configuration and read requests for a device over the serial port
 * portCom, as part of FaunProtokol. The write methods read a list of parametrZapisowy items by
 * fixed position, check ranges, and pack the items into the shared parametryZapis list. They hand
 * that list with a command code to zapisDanych and treat a nonzero parametryOdczyt[0].iWartosc in
 * the reply as a rejection. The read methods send a command with no data and pass a zero-status
 * reply to an analysis method, while PolecenieWyslij assembles, encodes and writes a raw frame
 * itself and then waits on OdbierzRamke. The methods share instance scratch fields such as
 * ramkaPyt, indeks, i, bajt, parametryZapis, ostatniBlad and log, so calls on one instance must
 * not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalvoVex
{
    public partial class FaunProtokol
    {
        #region Metody

        //Metoda przetwarzająca parametry konfiguracyjne modułu
        public int ZapisKonfModDod(List<parametrZapisowy> parametry)
        {            
            // Returns 0 on success and 1 when the write went through with only the low-speed
            // warning left in uwagi. It returns -1 for fewer than 34 items, -2 for a failed check
            // or exchange, -3 for a nonzero reply status, -4 on any exception such as a malformed
            // number or hex string, and -5 for a speed conflict. Items are read by fixed position
            // 0 to 33, so the caller's list must keep that order.
            try
            {
                // Reset here because later steps can only raise it to 1, and it is returned only
                // if every step after it passes.
                wynikMetody = 0;
                log.czysc();

                // Every position up to 33 is read below, so a shorter list would throw; this check
                // turns that into -1 with its own message.
                if (parametry.Count < 34)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.maloParametrow);
                    log.dodajLinie(jezyk.zapisModulow + ": " + jezyk.maloParametrow);
                    log.zapisz();
                    return -1;
                }

                // The speed checks run only with command version 2 or later and an active second
                // communication module; items 1 and 3 are weighed against the module's above-9600
                // flag.
                if (numerWersjiRozkazu >= 2 && drugiModulKomunikacyjnyAktywny)
                {
                    //przypadek kiedy jedna prędkość jest wieksza niż odpowiednie value 10 i 11
                    if (drugiModulKomunikacyjnyPredkoscWiekszaOd9600 &&
                        parametry[1].dane[0] > 0 && parametry[3].dane[0] < 6)
                    {
                        // A hard conflict: nothing is sent and the log is saved before returning.
                        ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.BladPredkoscDrugiegoModuluWiekszaOd9600);
                        log.dodajLinie(ostatniBlad);
                        log.zapisz();
                        return -5;
                    }

                    if (!drugiModulKomunikacyjnyPredkoscWiekszaOd9600 && 
                        parametry[3].dane[0] > 5)
                    {
                        // Only a warning, so the write still goes ahead and the method ends with
                        // 1. The two numbers are the other module and this one, counted from 1:
                        // item 0 equal to 0 gives 2 and 1, and equal to 1 gives 1 and 2.
                        uwagi = jezyk.Blad(jezyk.zapisModulow, String.Format(jezyk.BladPredkoscDrugiegoMOduluMniejszaOd9600,
                            1 - parametry[0].dane[0] + 1, parametry[0].dane[0] + 1));
                        log.dodajLinie(uwagi);
                        wynikMetody = 1;
                    }
                }                

                // For type 8, items 20 and 27 must differ unless item 20 is 255; for example 3 and
                // 3 is refused, while 255 and 255 passes.
                if (parametry[1].dane[0] == 8 &&
                    parametry[20].dane[0] < 255 && parametry[20].dane[0] == parametry[27].dane[0])
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.BladRozneNrWejscDodatkowychImpulsowych);
                    log.dodajLinie(ostatniBlad);
                    log.zapisz();
                    return -2;
                }

                // Range checks run only for type 7. Items 6 and 10 hold the modes of channels 1
                // and 2, and items 8/9 and 12/13 hold each channel's start and end as text.
                if (parametry[1].dane[0] == 7)
                {

                    //sprawdzenie zakresu pomiarowego kanału 1
                    wartosc = double.Parse(parametry[8].sDana);
                    // double.Parse follows the current culture, so the text must use its decimal
                    // separator; a parse failure lands in the catch and gives -4.
                    koniecZakresu = double.Parse(parametry[9].sDana);

                    // A start not below its end is refused only when the mode is nonzero; mode 0
                    // also matches none of the window checks below, so it skips them all.
                    if (wartosc >= koniecZakresu && parametry[6].dane[0] > 0)
                    {
                        ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.BladPoczatekZakresuMniejszyNizKoniecZakresu + " 1.");
                        log.dodajLinie(ostatniBlad);
                        log.zapisz();
                        return -2;
                    }

                    // Modes 3 and 4 share the 1 to 180 window, so a start of 1 with an end of 180
                    // passes and a start of 0 fails.
                    if (parametry[6].dane[0] == 3 || parametry[6].dane[0] == 4)
                    {
                        if (wartosc < 1 || koniecZakresu < 1 || wartosc > 180 || koniecZakresu > 180)
                        {
                            ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.ZakresTempWyjsciaAnalogowego);
                            log.dodajLinie(ostatniBlad);
                            log.zapisz();
                            return -2;
                        }
                    }

                    if (parametry[6].dane[0] == 5)
                    {
                        // Mode 5 has a slightly narrower window, 1 to 175.
                        if (wartosc < 1 || koniecZakresu < 1 || wartosc > 175 || koniecZakresu > 175)
                        {
                            ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.ZakresRoznicyTempWyjsciaAnalogowego);
                            log.dodajLinie(ostatniBlad);
                            log.zapisz();
                            return -2;
                        }
                    }

                    if (parametry[6].dane[0] == 1)
                    {
                        // Mode 1 allows 0 to 6553.5 at both ends.
                        if (wartosc < 0 || koniecZakresu < 0 || wartosc > 6553.5 || koniecZakresu > 6553.5)
                        {
                            ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.ZakresMocyWyjsciaAnalogowego);
                            log.dodajLinie(ostatniBlad);
                            log.zapisz();
                            return -2;
                        }
                    }

                    if (parametry[6].dane[0] == 2)
                    {
                        // Only the end has an upper limit here, but mode 2 is nonzero, so the
                        // earlier start-below-end test already keeps the start under 7500.
                        if (wartosc < 0 || koniecZakresu < 0 || koniecZakresu > 7500)
                        {
                            ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.ZakresPrzeplywuWyjsciaAnalogowego);
                            log.dodajLinie(ostatniBlad);
                            log.zapisz();
                            return -2;
                        }
                    }


                    //sprawdzenie zakresu pomiarowego kanału 2
                    wartosc = double.Parse(parametry[12].sDana);
                    koniecZakresu = double.Parse(parametry[13].sDana);

                    // Channel 2 repeats the same tests on items 12 and 13 with mode item 10, and
                    // its message ends with 2.
                    if (wartosc >= koniecZakresu && parametry[10].dane[0] > 0)
                    {
                        ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.BladPoczatekZakresuMniejszyNizKoniecZakresu + " 2.");
                        log.dodajLinie(ostatniBlad);
                        log.zapisz();
                        return -2;
                    }

                    if (parametry[10].dane[0] == 3 || parametry[10].dane[0] == 4)
                    {
                        if (wartosc < 1 || koniecZakresu < 1 || wartosc > 180 || koniecZakresu > 180)
                        {
                            ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.ZakresTempWyjsciaAnalogowego);
                            log.dodajLinie(ostatniBlad);
                            log.zapisz();
                            return -2;
                        }
                    }

                    if (parametry[10].dane[0] == 5)
                    {
                        if (wartosc < 1 || koniecZakresu < 1 || wartosc > 175 || koniecZakresu > 175)
                        {
                            ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.ZakresRoznicyTempWyjsciaAnalogowego);
                            log.dodajLinie(ostatniBlad);
                            log.zapisz();
                            return -2;
                        }
                    }

                    if (parametry[10].dane[0] == 1)
                    {
                        if (wartosc < 0 || koniecZakresu < 0 || wartosc > 6553.5 || koniecZakresu > 6553.5)
                        {
                            ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.ZakresMocyWyjsciaAnalogowego);
                            log.dodajLinie(ostatniBlad);
                            log.zapisz();
                            return -2;
                        }
                    }

                    if (parametry[10].dane[0] == 2)
                    {
                        if (wartosc < 0 || koniecZakresu < 0 || koniecZakresu > 7500)
                        {
                            ostatniBlad = jezyk.Blad(jezyk.zapisModulow, jezyk.ZakresPrzeplywuWyjsciaAnalogowego);
                            log.dodajLinie(ostatniBlad);
                            log.zapisz();
                            return -2;
                        }
                    }
                }

                // From here the list is rebuilt in device order. indeks walks the input while each
                // block either takes its items or skips them, so indeks reaches positions 3, 6, 14
                // and 20 whatever the type.
                parametryZapis.Clear();
                indeks = 0;

                // Item 0 goes first unchanged; the log shows it plus 1 as the module number.
                parametryZapis.Add(parametry[indeks++]);

                //zapis typu archiwum
                ramkaPyt[0] = (byte)(parametry[indeks + 1].dane[0] << 1);

                // Item 2 shifted left by one fills the first byte. Item 1 maps to the second byte:
                // 0 to 5 pass through, 6 gives 16, 8 gives 80, 9 gives 6 and 10 gives 35. Type 7
                // gives 0 and sets bit 0 of the first byte, so with item 2 equal to 1 the bytes
                // are 03 00.
                if (parametry[indeks].dane[0] < 6)
                {
                    ramkaPyt[1] = parametry[indeks].dane[0];
                }
                else if (parametry[indeks].dane[0] == 6)
                {
                    ramkaPyt[1] = 16;
                }
                else if (parametry[indeks].dane[0] == 7)
                {
                    ramkaPyt[0] = (byte)(1 + (byte)(parametry[indeks + 1].dane[0] << 1));
                    ramkaPyt[1] = 0;
                }
                else if (parametry[indeks].dane[0] == 8)
                {
                    ramkaPyt[1] = 80;
                }
                else if (parametry[indeks].dane[0] == 9)
                {
                    ramkaPyt[1] = 6;
                }
                else if (parametry[indeks].dane[0] == 10)
                {
                    ramkaPyt[1] = 35;
                }

                // The low four bits of the mapped byte decide which optional fields follow. Type 9
                // maps to 6 and type 10 to 0x23, so i becomes 1, while types 6 and 8 map to 0x10
                // and 0x50, so i stays 0. j also needs item 2 to be 0, and k keeps the position of
                // the type item for the tests further down.
                i = (ramkaPyt[1] & 0x0F) > 0 ? 1 : 0;
                j = ((ramkaPyt[1] & 0x0F) > 0 && parametry[indeks + 1].dane[0] == 0) ? 1 : 0;
                k = indeks;

                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                // Steps past items 1 and 2, leaving indeks at 3.
                indeks += 2;

                //rodzaj archiwum
                if (i > 0)
                {
                    // Items 3 and 4 pack into one byte, with item 4 from bit 3 up.
                    bajt = parametry[indeks++].dane[0];

                    // With command version 2 or later, a value above 7 keeps its low three bits
                    // and gains 0x20; for example 9 becomes 0x21 before item 4 is added.
                    if (numerWersjiRozkazu >= 2 && bajt > 7)
                    {
                        bajt %= 8;
                        bajt += 0x20;
                    }

                    bajt += (byte)(parametry[indeks++].dane[0] << 3);

                    parametryZapis.Add(new parametrZapisowy(bajt));

                }
                else
                {
                    // Both items are skipped, so later positions stay fixed.
                    indeks += 2;
                }

                //okresowość archiwizacji
                if (j > 0)
                {
                    // Item 5 is copied unchanged only when j is set.
                    parametryZapis.Add(parametry[indeks++]);
                }
                else
                    indeks++;

                // Type 7 first sends a byte from items 6 and 7, with item 7 from bit 3. Next come
                // the start and end from items 8 and 9, each converted by
                // obliczWartoscMocPrzeplywTempDoZapisu with the mode from item 6 and mnoznikEn.
                // Items 10 to 13 repeat this for channel 2.
                if (parametry[k].dane[0] == 7)
                {
                    bajt = parametry[indeks++].dane[0];
                    bajt += (byte)(parametry[indeks++].dane[0] << 3);

                    parametryZapis.Add(new parametrZapisowy(bajt));

                    // indeks minus 2 points back at the mode item, which the conversion needs for
                    // both values.
                    bajt = parametry[indeks - 2].dane[0];
                    i = obliczWartoscMocPrzeplywTempDoZapisu(double.Parse(parametry[indeks++].sDana), bajt, (int)mnoznikEn);
                    // Only the low 16 bits of the converted value are sent, high byte first, so
                    // 0x1234 goes out as 12 34.
                    ramkaPyt[0] = (byte)((i & 0xFF00) >> 8); ;
                    ramkaPyt[1] = (byte)(i & 0xFF);
                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2));

                    i = obliczWartoscMocPrzeplywTempDoZapisu(double.Parse(parametry[indeks++].sDana), bajt, (int)mnoznikEn);
                    ramkaPyt[0] = (byte)((i & 0xFF00) >> 8); ;
                    ramkaPyt[1] = (byte)(i & 0xFF);
                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2));

                    bajt = parametry[indeks++].dane[0];
                    bajt += (byte)(parametry[indeks++].dane[0] << 3);

                    parametryZapis.Add(new parametrZapisowy(bajt));

                    bajt = parametry[indeks - 2].dane[0];
                    i = obliczWartoscMocPrzeplywTempDoZapisu(double.Parse(parametry[indeks++].sDana), bajt, (int)mnoznikEn);
                    ramkaPyt[0] = (byte)((i & 0xFF00) >> 8); ;
                    ramkaPyt[1] = (byte)(i & 0xFF);
                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2));

                    i = obliczWartoscMocPrzeplywTempDoZapisu(double.Parse(parametry[indeks++].sDana), bajt, (int)mnoznikEn);
                    ramkaPyt[0] = (byte)((i & 0xFF00) >> 8); ;
                    ramkaPyt[1] = (byte)(i & 0xFF);
                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2));
                }
                else
                    indeks += 8;

                // Types 6, 8 and 10 send a byte packed from items 14 to 16, with item 15 at bit 4
                // and item 16 at bit 5. Except for type 10, a second byte follows from items 17 to
                // 19. Other types skip all six items to reach position 20.
                if (parametry[k].dane[0] == 6 || parametry[k].dane[0] == 8 || parametry[k].dane[0] == 10)
                {
                    bajt = parametry[indeks++].dane[0];
                    bajt += (byte)(parametry[indeks++].dane[0] << 4);
                    bajt += (byte)(parametry[indeks++].dane[0] << 5);

                    parametryZapis.Add(new parametrZapisowy(bajt));

                    if (parametry[k].dane[0] != 10)
                    {
                        bajt = parametry[indeks++].dane[0];
                        bajt += (byte)(parametry[indeks++].dane[0] << 4);
                        bajt += (byte)(parametry[indeks++].dane[0] << 5);

                        parametryZapis.Add(new parametrZapisowy(bajt));
                    }
                    else
                        indeks += 3;
                }
                else
                    indeks += 6;

                // Type 8 sends two matching blocks, items 20 to 26 and 27 to 33. Each holds an
                // item copied as is, a byte packed from the next four items at bits 0, 3, 5 and 7,
                // a four-byte number and a four-byte hex value.
                if (parametry[k].dane[0] == 8)
                {
                    parametryZapis.Add(parametry[indeks++]);

                    bajt = parametry[indeks++].dane[0];
                    bajt += (byte)(parametry[indeks++].dane[0] << 3);
                    bajt += (byte)(parametry[indeks++].dane[0] << 5);
                    bajt += (byte)(parametry[indeks++].dane[0] << 7);

                    parametryZapis.Add(new parametrZapisowy(bajt));
                    // indeks minus 3 points at the second of the four packed items, 22 or 29. When
                    // it is 1 the number is scaled by 1000, otherwise by 10, so 12.5 gives 12500
                    // (00 00 30 D4) or 125 (00 00 00 7D).
                    if (parametry[indeks - 3].dane[0] == 1)
                        i = (int)(double.Parse(parametry[indeks].sDana) * 1000);
                    else
                        i = (int)(double.Parse(parametry[indeks].sDana) * 10);

                    // All four bytes are sent, high byte first.
                    ramkaPyt[0] = (byte)((i & 0xFF000000) >> 24);
                    ramkaPyt[1] = (byte)((i & 0xFF0000) >> 16);
                    ramkaPyt[2] = (byte)((i & 0xFF00) >> 8);
                    ramkaPyt[3] = (byte)(i & 0xFF);

                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));

                    indeks++;

                    // Items 26 and 33 must be hex strings of at least eight characters. They are
                    // not padded here, so a shorter string throws and gives -4, while "0A1B2C3D"
                    // becomes 0A 1B 2C 3D.
                    ramkaPyt[0] = byte.Parse(parametry[indeks].sDana.Substring(0, 2),
                        System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[1] = byte.Parse(parametry[indeks].sDana.Substring(2, 2),
                        System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[2] = byte.Parse(parametry[indeks].sDana.Substring(4, 2),
                        System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[3] = byte.Parse(parametry[indeks++].sDana.Substring(6, 2),
                        System.Globalization.NumberStyles.HexNumber);

                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));

                    // The second block's first item is copied as is, like item 20.
                    parametryZapis.Add(parametry[indeks++]);

                    bajt = parametry[indeks++].dane[0];
                    bajt += (byte)(parametry[indeks++].dane[0] << 3);
                    bajt += (byte)(parametry[indeks++].dane[0] << 5);
                    bajt += (byte)(parametry[indeks++].dane[0] << 7);

                    parametryZapis.Add(new parametrZapisowy(bajt));
                    if (parametry[indeks - 3].dane[0] == 1)
                        i = (int)(double.Parse(parametry[indeks].sDana) * 1000);
                    else
                        i = (int)(double.Parse(parametry[indeks].sDana) * 10);

                    ramkaPyt[0] = (byte)((i & 0xFF000000) >> 24);
                    ramkaPyt[1] = (byte)((i & 0xFF0000) >> 16);
                    ramkaPyt[2] = (byte)((i & 0xFF00) >> 8);
                    ramkaPyt[3] = (byte)(i & 0xFF);

                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));

                    indeks++;

                    ramkaPyt[0] = byte.Parse(parametry[indeks].sDana.Substring(0, 2),
                        System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[1] = byte.Parse(parametry[indeks].sDana.Substring(2, 2),
                        System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[2] = byte.Parse(parametry[indeks].sDana.Substring(4, 2),
                        System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[3] = byte.Parse(parametry[indeks].sDana.Substring(6, 2),
                        System.Globalization.NumberStyles.HexNumber);

                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));
                }

                // Item 0 equal to 0 is logged as module 1.
                i = parametry[0].dane[0] + 1;
                ostatniBlad = jezyk.zapisModulow + " " + i + ":\n";
                log.dodajLinie(jezyk.zapisModulow + " " + i);
                
                // Command 0x14 carries the packed list. A failed exchange gives -2, and a reply
                // whose first value is nonzero gives -3 even though the exchange itself worked.
                if (zapisDanych(0x14, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return -2;
                }

                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return -3;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, indexing and the exchange all end here. The message is
                // appended to ostatniBlad and saved to the log, and the port is closed.
                ostatniBlad += ex.Message;
                log.zapisz(ex.Message);
                portCom.Close();
                return -4;
            }
            log.zapisz();

            // 0, or 1 when only the low-speed warning was raised.
            return wynikMetody;
        }
        /// <summary>
        /// Returns 0 after a reply is received and -1 when OdbierzRamke fails, in which case the
        /// port is closed. There is no catch, so port exceptions reach the caller. The frame is
        /// 0x4D, poleInfo, address, length, header checksum, dlugosc data bytes and a data
        /// checksum.
        /// </summary>
        public int PolecenieWyslij(byte poleInfo, int adres, int dlugosc, byte[] dane)
        {            
            
            indeks = 0;

            ramkaPyt[indeks++] = 0x4D;
            ramkaPyt[indeks++] = poleInfo;
            // The address takes one byte up to 0xFF and four bytes, low byte first, above that;
            // 0x1234 is sent as 34 12 00 00.
            ramkaPyt[indeks++] = (byte)adres;

            if (adres > 0xFF)
            {
                ramkaPyt[indeks++] = (byte)((adres & 0xFF00) >> 8);
                ramkaPyt[indeks++] = (byte)((adres & 0xFF0000) >> 16);
                ramkaPyt[indeks++] = (byte)((adres & 0xFF000000) >> 24);
            }

            // The length takes one byte below 256 and two bytes, low byte first, from 256 up; 300
            // is sent as 2C 01.
            if (dlugosc < 256)
            {
                ramkaPyt[indeks++] = (byte)dlugosc;
            }
            else
            {
                ramkaPyt[indeks++] = (byte)dlugosc;
                ramkaPyt[indeks++] = (byte)((dlugosc & 0xFF00) >> 8);
            }

            // The header checksum starts at offset 1, after the 0x4D marker, and sits between the
            // length and the data.
            ramkaPyt[indeks++] = CRC.crc8(ramkaPyt, 0x01, indeks - 2);

            // dane must hold at least dlugosc bytes.
            for (i = 0; i < dlugosc; i++)
                ramkaPyt[indeks++] = dane[i];

            // A second checksum over the data closes the frame before encoding.
            ramkaPyt[indeks++] = CRC.crc8(ramkaPyt, indeks - dlugosc - 1, dlugosc);
            // The write below sends ramkaPytKodowana, dlugoscPyt bytes long, not the raw frame, so
            // encoding must come first.
            kodowanieRamki(ramkaPyt, indeks);

            // The port is opened on demand and stays open after a successful exchange.
            if (!portCom.IsOpen)
                portCom.Open();

            portCom.Write(ramkaPytKodowana, 0, dlugoscPyt);

            // The bytes sent are kept as space-separated hex pairs in ramkaWyslana.
            for (i = 0; i < dlugoscPyt; i++)
                sb.Append(ramkaPytKodowana[i].ToString("X2") + ' ');
            ramkaWyslana = sb.ToString();           
            
            if (OdbierzRamke() < 0)
            {
                portCom.Close();
                return -1;
            }

            return 0;
        }

        //Metoda odczytująca konfigurację sieci opto
        public int OdczytKonfSiecOpto()
        {
            // Sends command 0x53 with no data. Returns 0 when the reply status is 0 and
            // analizaKonfSiecOpto accepts it, -2 when the exchange fails, -3 when analysis fails,
            // -4 for a nonzero status and -5 on an exception, which also closes the port.
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.OdczytSieciOpto);
                // ostatniBlad starts with this header so that an exception message appended in the
                // catch follows it.
                ostatniBlad = jezyk.OdczytSieciOpto + ":\n";

                if (zapisDanych(0x53, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return -2;
                }

                if (parametryOdczyt[0].iWartosc == 0)
                {
                    if (analizaKonfSiecOpto() < 0)
                    {
                        log.zapisz();
                        return -3;
                    }
                }
                else
                {
                    log.zapisz();
                    return -4;
                }
            }
            catch (Exception ex)
            {
                ostatniBlad += ex.Message;
                portCom.Close();
                log.zapisz(ex.Message);
                return -5;
            }
            log.zapisz();
            return 0;
        }
        public int ZapisKonfSiecOpto(List<parametrZapisowy> parametry)
        {
            // Returns 0 on success, -1 for fewer than 18 items, -2 or -3 for an address out of
            // range, -4 for a failed exchange, -5 for a nonzero reply status and -6 on an
            // exception.
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.ZapisSieciOpto);

                if (parametry.Count < 18)
                {
                    ostatniBlad = jezyk.Blad(jezyk.ZapisSieciOpto, jezyk.maloParametrow);
                    log.zapisz(jezyk.maloParametrow);
                    return -1;
                }

                parametryZapis.Clear();

                // Items 0 to 7 are flags, and each one equal to 1 sets one bit, from item 0 at bit
                // 0 to item 7 at bit 7. Flags 1,0,1,0,0,0,0,0 give 0x05, and this mask is sent
                // first.
                indeks = 0;
                bajt = 0;
                if (parametry[indeks++].dane[0] == 1) bajt += 0x01;
                if (parametry[indeks++].dane[0] == 1) bajt += 0x02;
                if (parametry[indeks++].dane[0] == 1) bajt += 0x04;
                if (parametry[indeks++].dane[0] == 1) bajt += 0x08;
                if (parametry[indeks++].dane[0] == 1) bajt += 0x10;
                if (parametry[indeks++].dane[0] == 1) bajt += 0x20;
                if (parametry[indeks++].dane[0] == 1) bajt += 0x40;
                if (parametry[indeks++].dane[0] == 1) bajt += 0x80;

                parametryZapis.Add(new parametrZapisowy(bajt));

                // i walks the same eight flags again to pick which fields from item 8 on are sent,
                // and here a flag counts when it is above 0. indeks moves past each field whether
                // or not it is sent, so items 8 to 17 keep fixed positions.
                i = 0;
                if (parametry[i++].dane[0] > 0)
                    parametryZapis.Add(parametry[indeks]);
                indeks++;

                if (parametry[i++].dane[0] > 0)
                    parametryZapis.Add(parametry[indeks]);
                indeks++;

                if (parametry[i++].dane[0] > 0)
                {
                    // The hex text is padded on the left to eight digits, and its first eight
                    // characters become four bytes, high first, so "1A2B" becomes 00 00 1A 2B.
                    tekstHex = parametry[indeks].sDana.PadLeft(8, '0');
                    ramkaPyt[0] = byte.Parse(tekstHex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[1] = byte.Parse(tekstHex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[2] = byte.Parse(tekstHex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[3] = byte.Parse(tekstHex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));
                }
                indeks++;

                if (parametry[i++].dane[0] > 0)
                {
                    tekstHex = parametry[indeks].sDana.PadLeft(8, '0');
                    ramkaPyt[0] = byte.Parse(tekstHex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[1] = byte.Parse(tekstHex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[2] = byte.Parse(tekstHex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                    ramkaPyt[3] = byte.Parse(tekstHex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));
                }
                indeks++;

                if (parametry[i++].dane[0] > 0)
                {
                    // Flag 4 covers three items: items 12 and 13 packed into one byte, with item
                    // 13 from bit 3, and item 14 copied as is.
                    bajt = parametry[indeks].dane[0];
                    bajt += (byte)(parametry[indeks + 1].dane[0] << 3);
                    parametryZapis.Add(new parametrZapisowy(bajt));

                    parametryZapis.Add(parametry[indeks + 2]);
                }
                indeks += 3;

                if (parametry[i++].dane[0] > 0)
                {
                    // Item 15 must carry at least eight bytes in dane, and all eight are copied in
                    // order.
                    ramkaPyt[0] = parametry[indeks].dane[0];
                    ramkaPyt[1] = parametry[indeks].dane[1];
                    ramkaPyt[2] = parametry[indeks].dane[2];
                    ramkaPyt[3] = parametry[indeks].dane[3];
                    ramkaPyt[4] = parametry[indeks].dane[4];
                    ramkaPyt[5] = parametry[indeks].dane[5];
                    ramkaPyt[6] = parametry[indeks].dane[6];
                    ramkaPyt[7] = parametry[indeks].dane[7];
                    parametryZapis.Add(new parametrZapisowy(ramkaPyt, 8));
                }
                indeks++;

                if (parametry[i++].dane[0] > 0)
                {
                    // The value may not exceed 0x3F, that is 63; 64 gives -2 and nothing is sent.
                    if (parametry[indeks].dane[0] > 0x3F)
                    {
                        ostatniBlad = jezyk.Blad(jezyk.ZapisSieciOpto, jezyk.ZakresAdresLumbus);
                        log.zapisz(jezyk.ZakresAdresLumbus);
                        return -2;
                    }

                    parametryZapis.Add(parametry[indeks]);
                }
                indeks++;

                if (parametry[i++].dane[0] > 0)
                {
                    // Allowed values are 1 to 247, so 0 or 248 gives -3.
                    if (parametry[indeks].dane[0] < 1 || parametry[indeks].dane[0] > 247)
                    {
                        ostatniBlad = jezyk.Blad(jezyk.ZapisSieciOpto, jezyk.ZakresAdresModbus);
                        log.zapisz(jezyk.ZakresAdresModbus);
                        return -3;
                    }
                    parametryZapis.Add(parametry[indeks]);
                }

                ostatniBlad = jezyk.ZapisSieciOpto + ":\n";
                // adresSprawdzac is off only while command 0x13 runs and is set back on both the
                // failure path and the success path.
                adresSprawdzac = false;
                if (zapisDanych(0x13, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    adresSprawdzac = true;
                    return -4;
                }
                adresSprawdzac = true;

                // A nonzero first value in the reply means the device refused the write.
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return -5;
                }
            }
            catch (Exception ex)
            {
                ostatniBlad += ex.Message;
                log.zapisz(ex.Message);
                portCom.Close();
                return -6;
            }
            log.zapisz();
            return 0;
        }

        //Metoda odczytująca całkowitą ilość rekordów w archiwum
        public int OdczytIlosciRekordowArch(bool zamknacCom)
        {            
            // Sends command 0x61 with no data. Unlike the other methods here, the caller's
            // zamknacCom argument decides the port handling, and there is no catch, so exceptions
            // from odczyt reach the caller.
            log.czysc();
            log.dodajLinie(jezyk.OdczytIlosciRekordow);
            ostatniBlad = jezyk.OdczytIlosciRekordow + ":\n";

            // Only a reply with result 0 is analysed; any other result is returned as odczyt gives it.
            if ((i = odczyt(0x61, null, zamknacCom)) != 0)
                return i;
            // -2 when analizaIlosciRekordowArch rejects the reply.
            if (analizaIlosciRekordowArch() < 0)
            {
                log.zapisz();
                return -2;
            }
            return 0;
        }
        public int OdczytKonfPomiaruTemp()
        {
            // Follows the same pattern as the opto read, with command 0x63 and
            // analizaKonfPomiaruTemp. It returns 0 on success, -2 for a failed exchange, -3 for
            // failed analysis, -4 for a nonzero status and -5 on an exception, which also closes
            // the port.
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.OdczytUkladuTemperatury);
                ostatniBlad = jezyk.OdczytUkladuTemperatury + ":\n";

                if (zapisDanych(0x63, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return -2;
                }

                if (parametryOdczyt[0].iWartosc == 0)
                {
                    if (analizaKonfPomiaruTemp() < 0)
                    {
                        log.zapisz();
                        return -3;
                    }
                }
                else
                {
                    log.zapisz();
                    return -4;
                }
            }
            catch (Exception ex)
            {
                ostatniBlad += ex.Message;
                portCom.Close();
                log.zapisz(ex.Message);
                return -5;
            }
            log.zapisz();
            return 0;
        }

        #endregion
    }
}
