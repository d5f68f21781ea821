using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Globalization;
using System.Net.Sockets;
using System.IO;

namespace DalvoVex
{
    public partial class FaunProtokol
    {
        /// <summary>
        /// Procedura wysyla rozkaz zapisu konfiguracji ukladu pomiaru temperatury oraz analizuje odpowiedz
        /// </summary>
        public int ZapisKonfPomiaruTemp(List<parametrZapisowy> parametry)
        {
            try
            {
                // ostatniBlad gets the operation name as a prefix before validation, so later
                // error text, including an exception message in the catch block, is appended to
                // that name rather than replacing it.
                log.dodajLinie(jezyk.ZapisUkladuTemperatury);
                ostatniBlad = jezyk.ZapisUkladuTemperatury + ":\n";
                // Only the first byte of each of the first two parameters is used. With fewer than
                // two parameters the method returns -1 before anything is sent, and any extra
                // entries are ignored.
                if (parametry.Count < 2)
                {
                    ostatniBlad += jezyk.maloParametrow;
                    log.zapisz(jezyk.maloParametrow);
                    return (-1);
                }
                // parametryZapis is shared by all commands, so it is cleared before this payload
                // is built. When czyWyslacHaspId is set, the HASP ID block with length 0x30 goes
                // ahead of the configuration byte.
                parametryZapis.Clear();
                if (czyWyslacHaspId) parametryZapis.Add(new parametrZapisowy(RamkaHaspID, 0x30));
                // Two settings are combined into one byte: the first is added unshifted and the
                // second is shifted left by two bits. For example, 1 and 3 give 1 + (3 << 2) = 13.
                // The two fields stay separate only while the first value is below 4.
                bajt = parametry[0].dane[0];
                bajt += (byte)(parametry[1].dane[0] << 2);
                parametryZapis.Add(new parametrZapisowy(bajt));
                // After the combined byte, ramkaPyt is appended with a length of 8.
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x08));  
                // Command 35 is sent. A negative result from zapisDanych means the exchange itself
                // failed and is reported as -2.
                if (zapisDanych((byte)35, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                // A nonzero device status returns -3, and ostatniBlad then still holds only the
                // operation prefix.
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                // An exception also returns -1, the same code as too few parameters, so a caller
                // cannot tell the two apart from the return value alone.
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz odczytu i zapisu do pliku konfiguracji kalibracji wielopunktowej ukladu temperatury oraz analizuje odpowiedz
        /// </summary>
        public int OdczytKalibracjiPomiaruTempDoPliku(string plik)
        {
            try
            {
                // The log is cleared first, so after the final log.zapisz it holds only this
                // operation.
                log.czysc();
                log.dodajLinie(jezyk.OdczytUkladuTemperaturyWielopunktowej + " " + plik);
                // Command 103 carries no payload, so null is passed instead of parametryZapis.
                if (zapisDanych((byte)103, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                // The calibration table is parsed and saved only when the status is zero.
                // Otherwise the method returns -4, with the device's status text wrapped by
                // jezyk.Blad.
                if (parametryOdczyt[0].iWartosc == 0)
                {
                    // analizaKalibracjiPomiaruTemp runs before the file is opened, so a decoding
                    // failure (-3) leaves any existing file untouched.
                    if (analizaKalibracjiPomiaruTemp() < 0)
                    {
                        log.zapisz();
                        return (-3);
                    }
                    // With append set to false, an existing file is overwritten. Each kal entry is
                    // written on its own line in index order, which is the line-per-value form
                    // ZapisKalibracjiPomiaruTempZPliku parses back with UInt16.Parse.
                    StreamWriter wlasciwosci = new StreamWriter(plik, false);
                    for (i = 0; i < kal.GetLength(0); i++)
                        wlasciwosci.WriteLine(kal[i]);
                    wlasciwosci.Close();
                    log.dodajLinie(jezyk.ZapisDoPliku + " " + plik + " " + jezyk.zakonczonyPowodzeniem);
                }
                else
                {
                    ostatniBlad = jezyk.Blad(jezyk.OdczytUkladuTemperaturyWielopunktowej, jezyk.brakDanych, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-4);
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including a file I/O error such as a bad path, replaces
                // ostatniBlad, closes the port and returns -5.
                ostatniBlad = Ex.Message;
                portCom.Close();
                log.zapisz(ostatniBlad);
                return (-5);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz zapisu konfiguracji kalibracji wielopunktowej odczytanej z pliku ukladu temperatury oraz analizuje odpowiedz
        /// </summary>
        public int ZapisKalibracjiPomiaruTempZPliku(string plik)
        {
            try
            {
                // Unlike the read counterpart, this method does not clear the log, so these lines
                // are added after whatever the log already holds.
                log.dodajLinie(jezyk.ZapisUkladuTemperaturyWielopunktowej + " " + plik);
                using StreamReader rodzajWy = new StreamReader(plik);
                // Exactly 24 values are read. If the file has fewer lines, ReadLine returns null
                // and UInt16.Parse throws. Non-numeric text or a number outside 0–65535 also
                // throws. All of these end in the catch block with -1. Lines after the 24th are
                // ignored.
                for (i = 0; i < 24; i++)
                {
                    kal[i] = UInt16.Parse(rodzajWy.ReadLine());
                    // The values are stored in ramkaPyt in reverse order, each with its high byte
                    // first: kal[i] puts its high byte at 46 − 2i and its low byte at 47 − 2i. For
                    // example, kal[0] = 0x1234 puts 0x12 at index 46 and 0x34 at 47, while kal[23]
                    // occupies indexes 0 and 1.
                    ramkaPyt[47 - (2 * i)] = (byte)(kal[i] & 0xFF);
                    ramkaPyt[47 - (2 * i + 1)] = (byte)((kal[i] & 0xFF00) >> 8);
                }
                // The reader is closed explicitly here. The using declaration would also dispose
                // it when the method exits, including on an exception.
                rodzajWy.Close();
                log.dodajLinie(jezyk.OdczytZPliku + " " + plik + " " + jezyk.zakonczonyPowodzeniem);
                parametryZapis.Clear();
                // All 48 bytes of the table are sent as one parameter with command 39. No HASP ID
                // block is prepended for this command.
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 48));
                if (zapisDanych((byte)39, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                // A nonzero status returns -3, with the device status text wrapped by jezyk.Blad.
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.ZapisUkladuTemperaturyWielopunktowej, jezyk.bladZapisuDanych, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions from parsing the file and from the exchange share return code -1.
                ostatniBlad = Ex.Message;
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz wlaczenia kalibracji ukladu temperatury lub odczytu wartosci kalibracji oraz analizuje odpowiedz
        /// </summary>
        public int KalibracjaPomiaruTemp(byte kodOperacji)
        {
            try
            {
                // Only 0 (switch calibration on) and 1 (read calibration values) are accepted. Any
                // other code returns -1 before anything is sent.
                if (kodOperacji == (byte)0)
                    log.dodajLinie(jezyk.WlaczenieKalibracjiUkladuTemp);
                else if (kodOperacji == (byte)1)
                    log.dodajLinie(jezyk.OdczytUkladuTemperaturyKalibracji);
                else
                {
                    ostatniBlad = jezyk.Blad(jezyk.KalibracjaUkladuTemp, jezyk.BladParametrWejsciowy);
                    log.zapisz(ostatniBlad);
                    return (-1);
                }
                parametryZapis.Clear();
                // The operation code itself is the single-byte payload of command 37.
                parametryZapis.Add(new parametrZapisowy(kodOperacji));
                if (zapisDanych((byte)37, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                // The status is checked for both operations before any reply data is decoded.
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.KalibracjaUkladuTemp, jezyk.bladZapisuDanych, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
                // Only the read operation carries values to decode. A nonzero result from
                // analizaOdczytuWartosciKalibracjiPomiaruTemp returns -4.
                if (kodOperacji == (byte)1)
                    if (analizaOdczytuWartosciKalibracjiPomiaruTemp() != 0)
                    {
                        log.zapisz();
                        return (-4);
                    }
            }
            catch (Exception Ex)
            {
                // Exceptions return -5, a code that no other path in this method uses.
                ostatniBlad = Ex.Message;
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-5);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz odczytu konfiguracji wyswietlania i analizuje odpowiedz
        /// </summary>
        public int OdczytKonfWyswietlania()
        {
            try
            {
                // The archive capacity configuration is read first, with false passed. Any nonzero
                // result returns -6 immediately, before this method writes its own log lines or
                // calls log.zapisz.
                if (OdczytKonfiguracjiPojemnosciArchiwow(false) != 0)
                    return -6;
                log.dodajLinie(jezyk.OdczytWyswietlania);
                // ostatniBlad is reset after that call, so any error text it left behind is
                // replaced by this operation's prefix.
                ostatniBlad = jezyk.OdczytWyswietlania + ":\n";
                // Command 88 carries no payload.
                if (zapisDanych((byte)88, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                // Decoding runs only on a zero status. A negative result from
                // analizaKonfWyswietlania returns -3, and a nonzero device status returns -4.
                if (parametryOdczyt[0].iWartosc == 0)
                {
                    if (analizaKonfWyswietlania() < 0)
                    {
                        log.zapisz();
                        return (-3);
                    }
                }
                else
                {
                    log.zapisz();
                    return (-4);
                }
            }
            catch (Exception Ex)
            {
                // The exception message is appended to the prefix in ostatniBlad, but only the
                // bare message is written to the log.
                ostatniBlad += Ex.Message;
                portCom.Close();
                log.zapisz(Ex.Message);
                return (-5);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz zapisu parametrow wyswietlania i analizuje odpowiedz
        /// </summary>
        public int ZapisKonfWyswietlania(List<parametrZapisowy> parametry)
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.ZapisWyswietlania);
                ostatniBlad = jezyk.ZapisWyswietlania + ":\n";
                // Parameter indexes 0 through 17 are all read below, so fewer than 18 entries
                // returns -1 before anything is built. Extra entries are ignored.
                if (parametry.Count < 18)
                {                    
                    ostatniBlad += jezyk.maloParametrow;
                    log.zapisz(ostatniBlad);
                    return (-1);
                }
                //2 parametry bitowe
                parametryZapis.Clear();   
                // The first field is four bytes copied from parameter 0. Two one-bit flags are
                // then added into byte 0: display mode at bit 6 and show unit at bit 7. For
                // example, both flags set to 1 add 64 + 128 = 192. The flags land correctly only
                // if bits 6 and 7 of parameter 0's first byte are clear and each flag is 0 or 1.
                ramkaPyt[0] = parametry[0].dane[0];
                ramkaPyt[1] = parametry[0].dane[1];
                ramkaPyt[2] = parametry[0].dane[2];
                ramkaPyt[3] = parametry[0].dane[3];
                ramkaPyt[0] += (byte)(parametry[1].dane[0] << 6); //tryb wyswietlania
                ramkaPyt[0] += (byte)(parametry[2].dane[0] << 7); //pokaz jednostke
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));
                //parametry typu UInt16
                i = int.Parse(parametry[3].sDana);
                ramkaPyt[0] = (byte)((i & 0xFF00) >> 8);
                ramkaPyt[1] = (byte)(i & 0xFF);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2)); //czas wy mocy
                // Parameter 4 is appended as the caller built it, between the 16-bit fields, so
                // its encoding depends on how that parametrZapisowy was constructed.
                parametryZapis.Add(parametry[4]); //czas watchdog lcd
                i = int.Parse(parametry[5].sDana);
                ramkaPyt[0] = (byte)((i & 0xFF00) >> 8);
                ramkaPyt[1] = (byte)(i & 0xFF);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2)); //opoznienie wygaszenia LCD
                i = int.Parse(parametry[6].sDana);
                ramkaPyt[0] = (byte)((i & 0xFF00) >> 8);
                ramkaPyt[1] = (byte)(i & 0xFF);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2)); //opoznienie wygaszenia LCD lc
                i = int.Parse(parametry[7].sDana);
                ramkaPyt[0] = (byte)((i & 0xFF00) >> 8);
                ramkaPyt[1] = (byte)(i & 0xFF);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2)); //czas wyswietlania na lcd
                i = int.Parse(parametry[8].sDana);
                ramkaPyt[0] = (byte)((i & 0xFF00) >> 8);
                ramkaPyt[1] = (byte)(i & 0xFF);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2)); //czas wyswietlania parametrow z pamieci sys
                i = int.Parse(parametry[9].sDana);
                ramkaPyt[0] = (byte)((i & 0xFF00) >> 8);
                ramkaPyt[1] = (byte)(i & 0xFF);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2)); //czas wyswietlania ekranu tarowania     
                i = int.Parse(parametry[10].sDana);
                ramkaPyt[0] = (byte)((i & 0xFF00) >> 8);
                ramkaPyt[1] = (byte)(i & 0xFF);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2)); //czas potwierdzenia nastawy tarowania
                i = int.Parse(parametry[11].sDana);
                ramkaPyt[0] = (byte)((i & 0xFF00) >> 8);
                ramkaPyt[1] = (byte)(i & 0xFF);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2)); //czas wyswietlania magistrali RS
                // Parameters 12 to 17 are appended unchanged. The payload follows the order in
                // which entries are added, so inserting or reordering fields shifts everything
                // after them.
                parametryZapis.Add(parametry[12]);  //liczba roznicy
                parametryZapis.Add(parametry[13]);  //liczba max miedzy roznicami
                parametryZapis.Add(parametry[14]);  //max liczba roznic w ciagu godziny
                parametryZapis.Add(parametry[15]);  //okres prob
                parametryZapis.Add(parametry[16]);  //minimalny interwal zapisu 15 min
                parametryZapis.Add(parametry[17]);  //lp logi
                //Zapis
                if (zapisDanych((byte)24, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                // A nonzero status returns -3. A negative result from zapisDanych with command 24
                // has already returned -2.
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions, including parse errors in the text fields, share -1 with the
                // too-few-parameters check.
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz kalibracji zegara RTC - ustawienia wewnetrznego liczika w RTC z dzielnika 128Hz na 100Hz oraz analizuje odpowiedz
        /// </summary>
        public int KalibracjaZegara()
        {
            try
            {
                log.dodajLinie(jezyk.KalibracjaZegara);
                // Command 30 carries no payload. The only result is the status, and a nonzero
                // status returns -3 with its text.
                if (zapisDanych((byte)30, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.KalibracjaZegara, jezyk.bladZapisuDanych, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                // The exception message is wrapped with the operation name by jezyk.Blad, but only
                // the bare message is logged.
                ostatniBlad = jezyk.Blad(jezyk.KalibracjaZegara, Ex.Message);
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz zapisu korekty zegara RTC w wartoscKorekty (Uint32_t) oraz znaku korekty w czyUjemna oraz analizuje odpowiedz
        /// </summary>
        public int ZapisKorektyZegara(int wartoscKorekty, bool czyUjemna)
        {
            try
            {
                log.dodajLinie(jezyk.ZapisKorektyZegara);
                // Values below 25000 are rejected, which also rules out negative numbers. The sign
                // is carried separately by czyUjemna.
                if (wartoscKorekty < 25000)
                {
                    ostatniBlad = jezyk.Blad(jezyk.ZapisKorektyZegara, jezyk.BladParametrWejsciowy);
                    log.zapisz(ostatniBlad);
                    return (-1);
                }
                parametryZapis.Clear();
                // The value is staged as four bytes, most significant first. For example, 30000 =
                // 0x00007530 gives 00 00 75 30.
                ramkaPyt[0] = (byte)((wartoscKorekty & 0xFF000000) >> 24);
                ramkaPyt[1] = (byte)((wartoscKorekty & 0x00FF0000) >> 16);
                ramkaPyt[2] = (byte)((wartoscKorekty & 0x0000FF00) >> 8);
                ramkaPyt[3] = (byte)(wartoscKorekty & 0x000000FF);
                // The sign flag is set by adding 128 to the top byte. Accepted values are at most
                // 0x7FFFFFFF, so that byte is at most 0x7F and the sum still fits in a byte. For
                // example, a negative 30000 is sent as 80 00 75 30.
                if (czyUjemna) ramkaPyt[0] += 128;
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));
                // The four bytes go out as one parameter with command 31.
                if (zapisDanych((byte)31, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.ZapisKorektyZegara, jezyk.bladZapisuDanych, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad = jezyk.Blad(jezyk.ZapisKorektyZegara, Ex.Message);
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz odczytu korektyzegara RTC oraz analizuje odpowiedz
        /// </summary>
        public int OdczytKorektyZegara()
        {
            try
            {
                log.dodajLinie(jezyk.OdczytKorektyZegara);
                // Command 95 carries no payload. The correction comes back in the reply frame.
                if (zapisDanych((byte)95, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.OdczytKorektyZegara, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
                // The decoded values are appended after the status entry. The reply holds the
                // value low byte first, starting at daneUzytkownikaStart + 2, which is the reverse
                // of the byte order ZapisKorektyZegara sends.
                p = new parametrOdczytowy();
                p.nazwa = "Znak korekty";
                // The sign is bit 7 of the most significant byte, at offset +5. A single bit can
                // only be 0 or 1, so the switch covers every case.
                p.iWartosc = (ramkaOdp[daneUzytkownikaStart + 5] & 128) >> 7;
                switch (p.iWartosc)
                {
                    case 0:
                        p.sWartosc = "dodatni";
                        break;
                    case (1):
                        p.sWartosc = "ujemny";
                        break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
                parametryOdczyt.Add(p);
                p = new parametrOdczytowy();
                p.nazwa = "Wartość korekty";
                // The magnitude is four bytes, least significant first, with the sign bit masked
                // off. For example, bytes 30 75 00 80 at +2 to +5 give sign 1 ("ujemny") and value
                // 0x7530 = 30000.
                p.iWartosc = ((ramkaOdp[daneUzytkownikaStart + 5] & 127) << 24) + (ramkaOdp[daneUzytkownikaStart + 4] << 16) + (ramkaOdp[daneUzytkownikaStart + 3] << 8) + ramkaOdp[daneUzytkownikaStart + 2];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
            }
            catch (Exception Ex)
            {
                ostatniBlad = jezyk.Blad(jezyk.OdczytKorektyZegara, Ex.Message);
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz testu pamieci EEPROM oraz analizuje odpowiedz
        /// </summary>
        public int TestPamieci()
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.TestPamieci);
                ostatniBlad = jezyk.TestPamieci + ":\n";
                // Command 32 carries no payload. A nonzero status returns -3, with ostatniBlad
                // holding only the prefix.
                if (zapisDanych((byte)32, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
                p = new parametrOdczytowy();
                p.nazwa = "Wynik testu";
                // The result code is the single byte at +2. Code 0 is a pass, 4 is no
                // communication with the memory and 3 is a pin error; any other code gets the
                // unknown-value text. iWartosc keeps the raw code in every case.
                p.iWartosc = ramkaOdp[daneUzytkownikaStart + 2];
                switch (p.iWartosc)
                {
                    case 0:
                        p.sWartosc = jezyk.Pozytywny;
                        break;
                    case (4):
                        p.sWartosc = jezyk.BrakKomunikacjiPamieci;
                        break;
                    case (3):
                        p.sWartosc = jezyk.BladWyprowadzeniaPamieci;
                        break;
                    default:
                        p.sWartosc = jezyk.NieznanaWartosc;
                        break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
                parametryOdczyt.Add(p);
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz testu przyciskow oraz analizuje odpowiedz
        /// </summary>
        public int TestPrzyciskow(byte operacja)
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.TestPrzyciskow);
                ostatniBlad = jezyk.TestPrzyciskow + ":\n";
                // Valid operations are 1 (enable the test), 2 (read) and 0 (disable). A value
                // above 2 returns -1 before anything is sent.
                if (operacja > 2)
                {
                    ostatniBlad += jezyk.BladParametrWejsciowy;
                    log.zapisz(jezyk.BladParametrWejsciowy);
                    return (-1);
                }                
                if (operacja == 1)
                    log.dodajLinie(jezyk.TestWlaczenie);
                else
                    if (operacja == 2)
                        log.dodajLinie(jezyk.TestPrzyciskowOdczyt);
                    else
                        log.dodajLinie(jezyk.TestWylaczenie);
                parametryZapis.Clear();
                // The operation byte is the whole payload of command 36.
                parametryZapis.Add(new parametrZapisowy(operacja));
                if (zapisDanych((byte)36, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
                // Button values are decoded after a read (2) or a disable (0), not after enabling.
                // They are two 16-bit values, low byte first, at +2/+3 and +4/+5. For example,
                // bytes 05 01 give 0x0105 = 261.
                if ((operacja == 2) || (operacja == 0))
                {
                    indeks = daneUzytkownikaStart + 2;
                    p = new parametrOdczytowy();
                    p.nazwa = "Przycisk 1";
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    parametryOdczyt.Add(p);
                    indeks += 2;
                    p = new parametrOdczytowy();
                    p.nazwa = "Przycisk 2";
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    parametryOdczyt.Add(p);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz odczytu stanu czujnikow oraz analizuje odpowiedz
        /// </summary>
        public int OdczytStanuCzujnikow()
        {
            try
            {
                log.dodajLinie(jezyk.OdczytCzujnikow);
                // Command 104 carries no payload. A nonzero status returns -3 with the device
                // status text.
                if (zapisDanych((byte)104, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.OdczytCzujnikow, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
                p = new parametrOdczytowy();
                p.nazwa = "Zworka 1";
                // All three states are bits of the single byte at +2: bit 0 is jumper 1, bit 1 is
                // jumper 2 and bit 2 is the housing. For example, 0x05 gives jumper 1 "zwarta",
                // jumper 2 "otwarta" and housing "zamknieta". Higher bits are ignored.
                p.iWartosc = ramkaOdp[daneUzytkownikaStart + 2] & 0x01;
                switch (p.iWartosc)
                {
                    case 0:
                        p.sWartosc = "otwarta";
                        break;
                    case (1):
                        p.sWartosc = "zwarta";
                        break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
                parametryOdczyt.Add(p);
                p = new parametrOdczytowy();
                p.nazwa = "Zworka 2";
                p.iWartosc = (ramkaOdp[daneUzytkownikaStart + 2] & 0x02) >> 1;
                switch (p.iWartosc)
                {
                    case 0:
                        p.sWartosc = "otwarta";
                        break;
                    case (1):
                        p.sWartosc = "zwarta";
                        break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
                parametryOdczyt.Add(p);
                p = new parametrOdczytowy();
                p.nazwa = "Obudowa";
                // For the housing, a set bit means closed, whereas for the jumpers a set bit means
                // shorted.
                p.iWartosc = (ramkaOdp[daneUzytkownikaStart + 2] & 0x04) >> 2;
                switch (p.iWartosc)
                {
                    case 0:
                        p.sWartosc = "otwarta";
                        break;
                    case (1):
                        p.sWartosc = "zamknieta";
                        break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
                parametryOdczyt.Add(p);
            }
            catch (Exception Ex)
            {
                ostatniBlad = Ex.Message;
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz odczytu zasilania oraz analizuje odpowiedz
        /// </summary>
        public int OdczytZasilania()
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.OdczytZasilania);
                ostatniBlad = jezyk.OdczytZasilania + ":\n";
                // Command 87 carries no payload. A nonzero status returns -3 before any decoding.
                if (zapisDanych((byte)87, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
                // Decoding of the power data is left to analizaZasilania. Any nonzero result from
                // it returns -4, even though the device reported success.
                if (analizaZasilania() != 0)
                {
                    log.zapisz();
                    return (-4);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz zapisu zasilania oraz analizuje odpowiedz
        /// </summary>
        public int ZapisZasilania(byte rodzajZasilania, int maksCzasBat)
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.ZapisZasilania);
                ostatniBlad = jezyk.ZapisZasilania + ":\n";
                // Power type codes 0 to 17 are accepted. maksCzasBat is not range-checked here.
                if (rodzajZasilania > 17)
                {
                    ostatniBlad += jezyk.BladParametrWejsciowy;
                    log.zapisz(jezyk.BladParametrWejsciowy);
                    return (-1);
                }
                parametryZapis.Clear();
                // The byte and int overloads of parametrZapisowy are chosen by the argument types,
                // so the power type and the maximum battery time are encoded differently. They are
                // sent in that order with command 23.
                parametryZapis.Add(new parametrZapisowy(rodzajZasilania));
                parametryZapis.Add(new parametrZapisowy(maksCzasBat));
                //Zapis
                if (zapisDanych((byte)23, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz zapisu klucza kryptograficznego oraz analizuje odpowiedz
        /// </summary>
        public int ZapisKluczaKrypto(string kluczKrypto)
        {
            try
            {
                log.dodajLinie(jezyk.ZapisKluczaKrypto);
                // At least 32 characters are required. Only the first 32 are used, read as 16
                // hexadecimal pairs; for example, "0A1F" gives 0x0A, 0x1F. Non-hex characters
                // throw FormatException, and a null key throws as well; both return -4.
                if (kluczKrypto.Length < 32)
                {
                    ostatniBlad = jezyk.Blad(jezyk.ZapisKluczaKrypto, jezyk.BladParametrWejsciowy);
                    log.zapisz(ostatniBlad);
                    return (-1);
                }
                parametryZapis.Clear();
                for (i = 0; i < 16; i++)
                    ramkaPyt[i] = byte.Parse(kluczKrypto.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                // The 16 parsed bytes go out as one parameter with command 28.
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 16));
                if (zapisDanych((byte)28, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.ZapisKluczaKrypto, jezyk.bladZapisuDanych, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad = Ex.Message;
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-4);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz odczytu CRC 16 oprogramowania oraz analizuje odpowiedz
        /// </summary>
        public int OdczytCRC16programu(byte zakresCRC)
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.OdczytCRCProgramu);
                ostatniBlad = jezyk.OdczytCRCProgramu + ":\n";
                parametryZapis.Clear();
                // zakresCRC is sent as the single payload byte and is not validated here.
                ramkaPyt[0] = zakresCRC;
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 1));
                // In this method a failed exchange returns -5, not the -2 most other methods use.
                if (zapisDanych((byte)101, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-5);
                }
                if (parametryOdczyt[0].iWartosc == 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "CRC";
                    indeks = daneUzytkownikaStart + 2;
                    // The CRC is two bytes, low byte first, at +2. sWartosc is uppercase hex
                    // without leading zeros, so bytes 34 12 give "1234" and bytes 0F 00 give "F".
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString("X");
                    p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
                    parametryOdczyt.Add(p);
                }
                else
                {
                    // A nonzero status returns -6, and an exception returns -4.
                    log.zapisz();
                    return (-6);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-4);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura aktywuje port opto na okreslony czas krotszy niz okrezslony w konfiguracji licznika (FP_MAKS_CZAS_URUCHOMIENIA_PORTU_OPTO) i wait s. oraz analizuje odpowiedz
        /// </summary>
        public int AktywacjaOptoNaOkreslonyCzas()
        {
            try
            {
                // ostatniBlad is set to the bare operation name, replacing any earlier text.
                ostatniBlad = jezyk.AktywacjaOptoNaOkreslonyCzas;
                log.dodajLinie(ostatniBlad);
                // Command 43 carries no payload. The activation time is not passed from here.
                if (zapisDanych((byte)43, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.AktywacjaOptoNaOkreslonyCzas, jezyk.bladZapisuDanych, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad = jezyk.Blad(jezyk.AktywacjaOptoNaOkreslonyCzas, Ex.Message);
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-1);
            }
            // Unlike most methods, success returns without calling log.zapisz.
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz uruchomienia trybu programowania UC licznika z podaniem hasla   
        /// </summary>
        /// <param name="hasloMlodsze">Haslo mlodsze</param>
        /// <param name="hasloStarsze">Haslo starsze</param>
        /// <param name="nrWersjiLicznika">Numer wersji licznika; dla wersji nie wiekszych niz 10111 rozkaz wysylany jest z wylaczonym znacznikiem opto
        /// </param>
        /// <returns>
        /// 0 - OK
        /// -1 - wyjatek
        /// -2 - brak poprawnej odpowiedzi na rozkaz
        /// -3 - bledny status odpowiedz ramki odpowiedzi
        /// </returns>
        public int uruchomienieTrybuBootowaniaUC(int hasloMlodsze, int hasloStarsze, int nrWersjiLicznika)
        {
            // The current opto flag is saved so that every exit path, including the exception
            // handler, can put it back after the flag is changed for this command.
            bool staryZnacznikOpto = opto;
            ostatniBlad = "UruchomienieTrybuBootowaniaUC(): ";
            try
            {
                log.dodajLinie(jezyk.TrybBootowania);                
                parametryZapis.Clear();
                parametryZapis.Add(new parametrZapisowy(hasloMlodsze));
                parametryZapis.Add(new parametrZapisowy(hasloStarsze));

                // For versions up to and including 10111, the command is sent with opto switched
                // off. Higher versions use the current setting.
                if (nrWersjiLicznika <= 10111) opto = false;

                // Here any nonzero result from zapisDanych counts as a failed exchange, not only a
                // negative one. Command 33 sends the lower password first, then the higher one.
                if (zapisDanych((byte)33, parametryZapis, zamknaCom) != 0)
                {
                    ostatniBlad += " " + jezyk.BladTrybBootowaniaOpto;
                    log.zapisz(ostatniBlad);
                    opto = staryZnacznikOpto;
                    return (-2);
                }
                // The flag is restored before the status check, so opto is back to its previous
                // value even when the method returns -3.
                opto = staryZnacznikOpto;
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                opto = staryZnacznikOpto;
                ostatniBlad += Ex.Message;
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz konfiguracji modulu do wykrywania awarii.   
        /// </summary>
        /// <param name="rozkaz">
        /// 0 - wylaczenie wykrywania awarii
        /// 1 - wlaczenie wykrywania awarii
        /// </param>
        /// <returns>
        /// 0 - OK
        /// -1 - wyjatek
        /// -2 - brak poprawnej odpowiedzi na rozkaz
        /// -3 - bledny status odpowiedz ramki odpowiedzi
        /// </returns>
        public int konfiguracjaWykrywaniaAwarii(byte rozkaz)
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.WykrywanieAwarii);
                ostatniBlad = jezyk.WykrywanieAwarii + ":\n";

                parametryZapis.Clear();
                // rozkaz is sent as given, without a range check. Command 34 follows, and any
                // nonzero result from zapisDanych returns -2.
                parametryZapis.Add(new parametrZapisowy(rozkaz));
                //Zapis
                if (zapisDanych((byte)34, parametryZapis, zamknaCom) != 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                // This handler calls log.zapisz without the exception text, so the message is kept
                // only in ostatniBlad.
                log.zapisz();
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura wysyla rozkaz kasowania kodu bledow (flag) dla obiegu nr_obiegu oraz analizuje odpowiedz
        /// </summary>
        /// <param name="nr_obiegu">Numer obiegu</param>
        /// <param name="tabBool">Flagi bledow do skasowania (16 pozycji)</param>
        public int kasowanieKoduBledow(byte nr_obiegu, bool[] tabBool)
        {
            try
            {                
                log.dodajLinie(jezyk.KasowanieBledow);
                parametryZapis.Clear();
                
                // The 16 flags are packed least significant bit first: tabBool[0] to [7] become
                // bits 0 to 7 of bajt0, and [8] to [15] become bits of bajt1. For example, entries
                // 0, 3 and 9 set to true give 0x09 and 0x02. An array shorter than 16 or a null
                // array throws and returns -1. Entries after 15 are ignored.
                byte bajt0 = 0, bajt1 = 0;
                int i;
                for (i=0;i<8;i++)
                    if(tabBool[i])
                        bajt0 |= (byte)(1<<i);
                for(i=8;i<16;i++)
                    if(tabBool[i])
                        bajt1 |= (byte)(1<<(i-8));
                //Dodawanie kolejnych parametrów
                parametryZapis.Add(new parametrZapisowy(nr_obiegu));
                // The payload order is the circuit number, then flags 0 to 7, then flags 8 to 15.
                // It is sent with command 38, where any nonzero result counts as a failed
                // exchange.
                parametryZapis.Add(new parametrZapisowy(bajt0));
                parametryZapis.Add(new parametrZapisowy(bajt1));
                //Zapis
                if (zapisDanych((byte)38, parametryZapis, zamknaCom) != 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    ostatniBlad = jezyk.Blad(jezyk.KasowanieBledow, parametryOdczyt[0].sWartosc);
                    log.zapisz(ostatniBlad);
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad = Ex.Message;
                log.zapisz(ostatniBlad);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura konfiguracji trybu testowania metrologii oraz analizuje odpowiedz.
        /// </summary>
        /// <param name="rozkaz">
        /// 0 - wylaczenie trybu testowania metrologii
        /// 1 - wlaczenie trybu testowania metrologii
        /// </param>
        /// <returns>
        /// 0 - OK
        /// -1 - wyjatek
        /// -2 - brak poprawnej odpowiedzi na rozkaz
        /// -3 - bledny status odpowiedz ramki odpowiedzi
        /// -4 - bledny parametr wejsciowy
        /// </returns>
        public int konfiguracjaTrybuTestowaniaMetrologii(byte rozkaz)
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.TestMetrologii);
                ostatniBlad = jezyk.TestMetrologii + ":\n";
                // Only 0 or 1 is accepted. Any other value returns -4 before anything is sent, and
                // this path does not call log.zapisz.
                if (rozkaz > 1)
                {
                    log.dodajLinie(jezyk.BladParametrWejsciowy);
                    ostatniBlad += jezyk.BladParametrWejsciowy;
                    return -4;
                }
                parametryZapis.Clear();
                if (rozkaz == 1)
                    log.dodajLinie(jezyk.TestWlaczenie);
                else
                    log.dodajLinie(jezyk.TestWylaczenie);
                // The single mode byte is sent with command 105.
                parametryZapis.Add(new parametrZapisowy(rozkaz));
                //Zapis
                if (zapisDanych((byte)105, parametryZapis, zamknaCom) != 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura kasowania rekordow archiwum oraz analizuje odpowiedz.
        /// </summary>
        /// <param name="rozkaz">
        /// 0 - wylaczenie kasowania rekordow archiwum
        /// 1 - wlaczenie kasowania rekordow archiwum
        /// 2 - potwierdzanie kasowania rekordow archiwum
        /// </param>
        /// <returns>
        /// 0 - OK
        /// -1 - wyjatek
        /// -2 - brak poprawnej odpowiedzi na rozkaz
        /// -3 - bledny status odpowiedz ramki odpowiedzi
        /// </returns>
        public int kasowanieRekordowArchiwum(byte rozkaz)
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.KasowanieRekordow);
                ostatniBlad = jezyk.KasowanieRekordow + ":\n";
                parametryZapis.Clear();
                // As in ZapisKonfPomiaruTemp, the HASP ID block goes first when czyWyslacHaspId is
                // set. rozkaz follows unchecked with command 40.
                if (czyWyslacHaspId) parametryZapis.Add(new parametrZapisowy(RamkaHaspID, 0x30));
                parametryZapis.Add(new parametrZapisowy(rozkaz));
                //Zapis
                if (zapisDanych((byte)40, parametryZapis, zamknaCom) != 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }

        /// <summary>
        /// Procedura odczytuje stan trybu eksportowego ramek nr 3 oraz analizuje odpowiedz.
        /// </summary>
        /// <returns>
        /// 0 - OK
        /// -1 - wyjatek
        /// -2 - brak poprawnej odpowiedzi na rozkaz
        /// -3 - bledny status odpowiedz ramki odpowiedzi
        /// </returns>
        public int OdczytEksportu()
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.OdczytTrybuEksportowego);
                ostatniBlad = jezyk.OdczytTrybuEksportowego + ":\n";
                
                // This method uses odczyt instead of zapisDanych, and any nonzero result from it
                // is returned unchanged. The returned codes therefore come from odczyt rather than
                // from the list in the summary.
                if ((i = odczyt((byte)106, null, zamknaCom)) != 0)
                    return i;
                
                indeks = daneUzytkownikaStart + 2;
                p = new parametrOdczytowy();
                p.nazwa = "Tryb eksportowy";                
                // The state is the byte at +2. Only 1 shows "Włączony"; any other value shows
                // "Wyłączony". iWartosc keeps the raw byte.
                p.iWartosc = ramkaOdp[indeks];                                
                p.sWartosc = p.iWartosc == 1 ? "Włączony" : "Wyłączony";
                p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
                parametryOdczyt.Add(p);
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            // Success returns without calling log.zapisz, unlike the matching write method.
            return (0);
        }

        /// <summary>
        /// Procedura wlaczania/wylaczania trybu eksportowego ramek nr 3 oraz analizuje odpowiedz.
        /// </summary>
        /// <param name="wlaczony">
        /// false - wylaczenie trybu
        /// true - wlaczenie trybu
        /// </param>
        /// <returns>
        /// 0 - OK
        /// -1 - wyjatek
        /// -2 - brak poprawnej odpowiedzi na rozkaz
        /// -3 - bledny status odpowiedz ramki odpowiedzi
        /// </returns>
        public int ZapisEksportu(bool wlaczony)
        {
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.ZapisTrybuEksportu);
                ostatniBlad = jezyk.ZapisTrybuEksportu + ":\n";                
                parametryZapis.Clear();
                
                // The flag becomes a single byte, 1 to enable and 0 to disable, and is sent with
                // command 42. Any nonzero result from zapisDanych returns -2.
                if (wlaczony)
                {
                    log.dodajLinie(jezyk.AktywacjaEksportu);
                    parametryZapis.Add(new parametrZapisowy((byte)1));
                }
                else
                {
                    log.dodajLinie(jezyk.DeaktywacjaEksportu);
                    parametryZapis.Add(new parametrZapisowy((byte)0));
                }
                //Zapis
                if (zapisDanych((byte)42, parametryZapis, zamknaCom) != 0)
                {
                    log.zapisz();
                    return (-2);
                }
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return (-3);
                }
            }
            catch (Exception Ex)
            {
                ostatniBlad += Ex.Message;
                log.zapisz(Ex.Message);
                portCom.Close();
                return (-1);
            }
            log.zapisz();
            return (0);
        }
    }
}
