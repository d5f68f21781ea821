/*
 * These methods send configuration and clock commands to a meter over a serial port and read back
 * its replies. Each one fills the shared parametryZapis list with big-endian fields and passes it
 * to zapisDanych with a one-byte command code, then checks the status in parametryOdczyt[0]. The
 * read methods also call an analysis routine, but only when that status is zero. The scratch
 * fields i, indeks and bajt, the ramkaPyt buffer and the parametryZapis list are all instance
 * state, so calls on one instance must not overlap. On an exception every method appends the
 * message to ostatniBlad, closes portCom and returns a negative code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;


namespace DalvoVex
{
    /// <summary>
    /// Klasa FaunProtokol zawiera funkcje służące do zapisu konfiguracji oraz odczytu pliku archiwalnego
    /// </summary>
    public partial class FaunProtokol
    {
        /// <summary>
        /// Funkcja zapisuje konfigurację pojemnosci archiwum
        /// </summary>
        /// <param name="parametry">Parametry, które zostaną zapisane w liczniku</param>
        /// <param name="zamknacCOM">Zmienna wskazuje czy po wykonaniu operacji ma zostać zamknięty port com</param>
        public int zapisKonfiguracjiPojArchiwow(List<parametrZapisowy> parametry, bool zamknacCOM)
        {
            // Return codes: 0 on success, -1 for too few parameters, -2 for an exception, -3 when
            // the transfer fails and -4 when the device answers with a nonzero status.
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.zapisPojemnosciArchiwow);
                ostatniBlad = jezyk.zapisPojemnosciArchiwow + ":\n";
                // The count is checked before any indexing, so a short list returns -1 instead of
                // throwing inside the parsing below. Any entries after the thirteenth are ignored.
                if (parametry.Count() < 13)
                {
                    ostatniBlad += jezyk.maloParametrow;
                    log.zapisz(jezyk.maloParametrow);
                    return -1;
                }
                // The list is shared across calls, so it is cleared here; otherwise entries left
                // from the previous command would be sent again.
                parametryZapis.Clear();
                indeks = 0;
                // The first value is parsed as a record count and then turned into a number of
                // sectors, using the record size for settlement records.
                i = int.Parse(parametry[indeks++].sDana);
                // Math.Ceiling rounds up, so a partly used sector counts as a whole one. Suppose a
                // record size of 20 and a sector size of 512: a count of 100 gives 2000 / 512 =
                // 3.9, which is sent as 4.
                i = (int)(Math.Ceiling((double)(i * Maska.RozmiaRekorduRozlicz) / (double)Archiwa.SektoRozmiar));
                // The sector count is split into a high byte and a low byte, so 4 becomes 0x00,
                // 0x04. Only the low 16 bits are kept, so any count above 65535 loses its upper
                // bits.
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                // The second argument, 0x02, matches the two bytes just written into ramkaPyt.
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[indeks++].sDana);
                // For entries two to six, the record size is taken from the archive object in
                // parametryPomocne. Because indeks has already been incremented, parametry[1] is
                // paired with parametryPomocne[2], and so on for the later entries.
                i = (int)(Math.Ceiling((double)(i * ((Archiwa)parametryPomocne[indeks].Wartosc).maska.RozmiaRekordu) / (double)Archiwa.SektoRozmiar));
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[indeks++].sDana);
                i = (int)(Math.Ceiling((double)(i * ((Archiwa)parametryPomocne[indeks].Wartosc).maska.RozmiaRekordu) / (double)Archiwa.SektoRozmiar));
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[indeks++].sDana);
                i = (int)(Math.Ceiling((double)(i * ((Archiwa)parametryPomocne[indeks].Wartosc).maska.RozmiaRekordu) / (double)Archiwa.SektoRozmiar));
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[indeks++].sDana);
                i = (int)(Math.Ceiling((double)(i * ((Archiwa)parametryPomocne[indeks].Wartosc).maska.RozmiaRekordu) / (double)Archiwa.SektoRozmiar));
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[indeks++].sDana);
                i = (int)(Math.Ceiling((double)(i * ((Archiwa)parametryPomocne[indeks].Wartosc).maska.RozmiaRekordu) / (double)Archiwa.SektoRozmiar));
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[indeks++].sDana);
                // Entries seven and eight use the tariff record size, Maska.RozmiaRekorduTaryf,
                // instead of a per-archive size.
                i = (int)(Math.Ceiling((double)(i * Maska.RozmiaRekorduTaryf) / (double)Archiwa.SektoRozmiar));
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[indeks++].sDana);
                i = (int)(Math.Ceiling((double)(i * Maska.RozmiaRekorduTaryf) / (double)Archiwa.SektoRozmiar));
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                // The final five entries are copied as raw four-byte data with no parsing. This is
                // why at least 13 parameters are needed (8 sizes + 5 raw).
                parametryZapis.Add(new parametrZapisowy(parametry[indeks++].dane, 0x04));

                parametryZapis.Add(new parametrZapisowy(parametry[indeks++].dane, 0x04));

                parametryZapis.Add(new parametrZapisowy(parametry[indeks++].dane, 0x04));

                parametryZapis.Add(new parametrZapisowy(parametry[indeks++].dane, 0x04));

                parametryZapis.Add(new parametrZapisowy(parametry[indeks++].dane, 0x04));
                
                // Command 0x1a sends all thirteen entries. A negative result from zapisDanych
                // means the exchange itself failed; the device's answer is not checked in that
                // case.
                if (zapisDanych(0x1a, parametryZapis, zamknacCOM) < 0)
                {
                    log.zapisz();
                    return -3;
                }
                // parametryOdczyt[0] holds the status returned by the device. Any nonzero value is
                // treated as a rejection.
                if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return -4;
                }

            }
            catch (Exception err)
            {
                // ostatniBlad already holds the operation heading, so the exception text is placed
                // under it.
                ostatniBlad += err.Message;
                log.zapisz(err.Message);
                // The port is closed whatever the value of zamknacCOM.
                portCom.Close();
                return -2;
            }
            log.zapisz();
                return 0;
        }

        /// <summary>
        /// Funkcja odczytuje konfigurację wykrywania awarii
        /// </summary>
        /// <param name="nrObiegu">Mumer obiegu określa o który obieg licznika pytamy</param> 
        /// <param name="zamknacCOM">Zmienna wskazuje czy po wykonaniu operacji ma zostać zamknięty port com</param> 
        public int OdczytKonfWykrywaniaAwarii(byte nrObiegu, bool zamknacCOM)
        {
            // Return codes: 0 on success, -1 when the transfer fails, -2 when the reply cannot be
            // analysed, -3 for a nonzero status and -4 for an exception. This order differs from
            // the write methods.
            try
            {
                log.czysc();
                log.dodajLinie(jezyk.odczytWykrywaniaAwarii);
                ostatniBlad = jezyk.odczytWykrywaniaAwarii + ":\n";
                parametryZapis.Clear();
                // The payload is only the circuit number. It is not range-checked here, so an
                // invalid number shows up as a nonzero status from the device.
                parametryZapis.Add(new parametrZapisowy(nrObiegu));
                if (zapisDanych(0x5D, parametryZapis, zamknacCOM) < 0)
                {
                    log.zapisz();
                    return -1;
                }
                // analizaWykrywaniaAwarii runs only after the device has accepted the request. A
                // nonzero status skips it and returns -3.
                if (parametryOdczyt[0].iWartosc == 0)
                {
                    if (analizaWykrywaniaAwarii() < 0)
                    {
                        log.zapisz();
                        return -2;
                    }
                }
                else
                {
                    log.zapisz();
                    return -3;
                }

            }
            catch (Exception err)
            {
                ostatniBlad += err.Message;
                log.zapisz(err.Message);
                portCom.Close();
                return -4;
            }
            log.zapisz();
                return 0;
        }

        /// <summary>
        /// Funkcja zapisuje konfigurację wykrytwania awarii
        /// </summary>
        /// <param name="parametry">Parametry, które zostaną zapisane w liczniku</param>
        /// <param name="zamknaCom">Zmienna wskazuje czy po wykonaniu operacji ma zostać zamknięty port com</param>
        public int ZapisKonfWykrywaniAwarii(List<parametrZapisowy> parametry, bool zamknaCom)
        {
            // The log is cleared here because neither version method clears it. Only a
            // NumerWersjiRozkazu of exactly 1 selects the longer layout; every other value uses
            // the version 0 layout.
            log.czysc();
            if (NumerWersjiRozkazu == 1)
                return ZapisKonfWykrywaniaAwariiProtokolWersja1(parametry, zamknaCom);
            else
                return ZapisKonfWykrywaniaAwariiProtokolWersja0(parametry, zamknaCom);
        }

        /// <summary>
        /// Builds a payload of a circuit byte, a flags byte, four two-byte values and a trailing
        /// four-byte entry, then sends it with command 0x1D. Range failures and transfer failures
        /// both return -2, so the caller cannot tell them apart by the code alone.
        /// </summary>
        private int ZapisKonfWykrywaniaAwariiProtokolWersja0(List<parametrZapisowy> parametry, bool zamknaCom)
        {
            try
            {
                // Eight parameters are required, indices 0 to 7. All four numeric values are
                // validated before parametryZapis is touched.
                if (parametry.Count() < 8)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.maloParametrow);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.maloParametrow);
                    return -1;
                }
                // Values are sent in tenths. For example, 1.5 becomes 15 and 6553.5 becomes 65535,
                // the most the two bytes written later hold. The truncating cast means 1.49
                // becomes 14 and is rejected.
                i = (int)(double.Parse(parametry[4].sDana) * 10);
                // double.Parse uses the current culture, so whether the decimal separator must be
                // a comma or a point depends on the machine's regional settings.
                if (i < 15 || i > 65535)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.zakresPrzeplywMaks);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.zakresPrzeplywMaks);
                    return -2;
                }
                i = int.Parse(parametry[5].sDana);
                // A whole number from 1 to 48 is required. A decimal such as "2.5" makes int.Parse
                // throw, and the catch block turns that into -4 rather than a range error.
                if (i < 1 || i > 48)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.zakresCzasBrakuPrzeplywu);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.zakresCzasBrakuPrzeplywu);
                    return -2;
                }
                // This value is also in tenths, so the allowed range is 1.0 to 175.0; for example,
                // 2.5 is sent as 25.
                i = (int)(double.Parse(parametry[6].sDana) * 10);
                if (i < 10 || i > 1750)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.zakresDTBrakuPrzeplywu);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.zakresDTBrakuPrzeplywu);
                    return -2;
                }
                i = int.Parse(parametry[7].sDana);
                // The upper limit of 60000 fits in the two bytes written later.
                if (i < 0 || i > 60000)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.zakresBrakPrzeplywu);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.zakresBrakPrzeplywu);
                    return -2;
                }

                parametryZapis.Clear();
                indeks = 0;
                // The first byte is taken directly from the first byte of parametry[0], with no
                // range check.
                parametryZapis.Add(new parametrZapisowy(parametry[0].dane[0]));
                // The flags byte is built from three fields: parametry[1] at bit 0, parametry[2]
                // shifted left by 1 and parametry[3] shifted left by 3. They are combined by
                // addition, which gives the same result as OR only while the fields do not
                // overlap.
                bajt = parametry[1].dane[0];
                // A value of 1 is changed to 2 before the shift, so it ends up at bit 2. For
                // example, inputs 1, 1 and 1 give 1 + 4 + 8 = 0x0D. The change is made in the
                // caller's own parameter object, so it stays after the call.
                if (parametry[2].dane[0] == 0x01)
                    parametry[2].dane[0] = 0x02;
                bajt += (byte)(parametry[2].dane[0] << 1);
                bajt += (byte)(parametry[3].dane[0] << 3);
                parametryZapis.Add(new parametrZapisowy(bajt));
                // The values validated above are parsed again here, so the bytes sent match the
                // checked ranges.
                i = (int)(double.Parse(parametry[4].sDana) * 10);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[5].sDana);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = (int)(double.Parse(parametry[6].sDana) * 10);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                // For example, 60000 is sent as 0xEA, 0x60.
                i = int.Parse(parametry[7].sDana);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                // The trailing four-byte entry takes ramkaPyt as the previous field left it. It
                // does not come from any input parameter.
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x04));

                // The heading is set only after validation passes. Validation failures set their
                // message through jezyk.Blad instead.
                ostatniBlad = jezyk.zapisWykrywaniaAwarii + ":\n";
                log.dodajLinie(jezyk.zapisWykrywaniaAwarii);
                // Command 0x1D is the same one that version 1 uses; only the layout of the payload
                // differs.
                if (zapisDanych(0x1D, parametryZapis, zamknaCom) < 0)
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
            catch (Exception err)
            {
                ostatniBlad += err.Message;
                log.zapisz(err.Message);
                portCom.Close();
                return -4;
            }
            log.zapisz();
            return 0;
        }

        /// <summary>
        /// The validation matches version 0, but 17 parameters are required. The payload adds a
        /// second flags byte and five more fields after the four two-byte values.
        /// </summary>
        private int ZapisKonfWykrywaniaAwariiProtokolWersja1(List<parametrZapisowy> parametry, bool zamknaCom)
        {
            try
            {
                if (parametry.Count() < 17)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.maloParametrow);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.maloParametrow);
                    return -1;
                }
                i = (int)(double.Parse(parametry[4].sDana) * 10);
                if (i < 15 || i > 65535)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.zakresPrzeplywMaks);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.zakresPrzeplywMaks);
                    return -2;
                }
                i = int.Parse(parametry[5].sDana);
                if (i < 1 || i > 48)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.zakresCzasBrakuPrzeplywu);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.zakresCzasBrakuPrzeplywu);
                    return -2;
                }
                i = (int)(double.Parse(parametry[6].sDana) * 10);
                if (i < 10 || i > 1750)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.zakresDTBrakuPrzeplywu);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.zakresDTBrakuPrzeplywu);
                    return -2;
                }
                i = int.Parse(parametry[7].sDana);
                if (i < 0 || i > 60000)
                {
                    ostatniBlad = jezyk.Blad(jezyk.zapisWykrywaniaAwarii, jezyk.zakresBrakPrzeplywu);
                    log.zapisz(jezyk.zapisWykrywaniaAwarii + ": " + jezyk.zakresBrakPrzeplywu);
                    return -2;
                }

                parametryZapis.Clear();
                indeks = 0;
                // The first two bytes are built exactly as in version 0, including the change of a
                // 1 in parametry[2] to 2.
                parametryZapis.Add(new parametrZapisowy(parametry[0].dane[0]));
                bajt = parametry[1].dane[0];
                if (parametry[2].dane[0] == 0x01)
                    parametry[2].dane[0] = 0x02;
                bajt += (byte)(parametry[2].dane[0] << 1);
                bajt += (byte)(parametry[3].dane[0] << 3);
                parametryZapis.Add(new parametrZapisowy(bajt));

                // In the second flags byte, the low bits come from parametry[15] only when
                // parametry[14] is 1; otherwise they are fixed at 2. Then parametry[8] is added at
                // bit 2 and parametry[11] at bit 4. For example, parametry[14] = 0, parametry[8] =
                // 1 and parametry[11] = 1 give 2 + 4 + 16 = 0x16.
                bajt = 0;
                if (parametry[14].dane[0] == 0x01)
                    bajt = parametry[15].dane[0];
                else
                    bajt = 0x02;
                bajt += (byte)(parametry[8].dane[0] << 2);
                bajt += (byte)(parametry[11].dane[0] << 4);
                parametryZapis.Add(new parametrZapisowy(bajt));

                // The four validated values follow in the same order and encoding as in version 0.
                i = (int)(double.Parse(parametry[4].sDana) * 10);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[5].sDana);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = (int)(double.Parse(parametry[6].sDana) * 10);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                i = int.Parse(parametry[7].sDana);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                //Wykrywanie pęknięcia rury - poziom wody
                i = (int)double.Parse(parametry[9].sDana);
                // The cast truncates any fraction, so 12.9 is sent as 12. The value is written as
                // four big-endian bytes; for example, 70000 becomes 00 01 11 70.
                this.ramkaPyt[0] = (byte)((i & 0xff000000) / 0x1000000);
                this.ramkaPyt[1] = (byte)((i & 0x00ff0000) / 0x10000);
                this.ramkaPyt[2] = (byte)((i & 0x0000ff00) / 0x100);
                this.ramkaPyt[3] = (byte)(i & 0x000000ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x04));


                //Wykrywanie pęknięcia rury - liczba pomiarow
                i = int.Parse(parametry[10].sDana);
                // This field has no range check, so only its low 16 bits reach the device.
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                //Wykrywanie pęknięcia rury - przyrost liczby impulsów
                i = int.Parse(parametry[12].sDana);
                // parametry[11] was already used as a flag above, so this field takes
                // parametry[12]. The order in the payload does not follow the order of the
                // parameter indices.
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));


                //Wykrywanie pęknięcia rury - liczba impulsów / m3
                i = (int)(double.Parse(parametry[13].sDana) / 10);
                // The value is divided by 10 and truncated, so the device receives it in tens:
                // both 1000 and 1005 are sent as 100.
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                // The last field, parametry[16], has no range check; only its low 16 bits are
                // sent.
                i = int.Parse(parametry[16].sDana);
                this.ramkaPyt[0] = (byte)((i & 0xff00) / 0x100);
                this.ramkaPyt[1] = (byte)(i & 0x00ff);
                parametryZapis.Add(new parametrZapisowy(ramkaPyt, 0x02));

                ostatniBlad = jezyk.zapisWykrywaniaAwarii + ":\n";
                log.dodajLinie(jezyk.zapisWykrywaniaAwarii);
                // As in version 0, a failed transfer returns -2, the same code used for range
                // errors above.
                if (zapisDanych(0x1D, parametryZapis, zamknaCom) < 0)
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
            catch (Exception err)
            {
                ostatniBlad += err.Message;
                log.zapisz(err.Message);
                portCom.Close();
                return -4;
            }
            log.zapisz();
            return 0;
        }

        /// <summary>
        /// Funkcja odczytuje zegar urządzenia
        /// </summary>
        public int OdczytCzasu()
        {
            // Return codes: 0 on success, -1 when the transfer fails, -2 when the reply cannot be
            // analysed, -3 for a nonzero status and -4 for an exception.
            try
            {
                ostatniBlad = jezyk.odczytCzasu + ":\n";
                log.czysc();
                log.dodajLinie(jezyk.odczytCzasu);
                // No payload is sent. Whether the port is closed afterwards depends on the
                // instance field zamknaCom, since this method takes no parameter for it.
                if (zapisDanych(0x55, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return -1;
                }
                // analizaCzasu runs only when the device reports status zero.
                if (parametryOdczyt[0].iWartosc == 0)
                {
                    if (analizaCzasu() < 0)
                    {
                        log.zapisz();
                        return -2;
                    }
                }
                else
                {
                    log.zapisz();
                    return -3;
                }
            }
            catch (Exception err)
            {
                ostatniBlad += err.Message;
                log.zapisz(err.Message);
                portCom.Close();
                return -4;
            }
            log.zapisz();
                return 0;
        }

        /// <summary>
        /// Funkcja zapisuje czas w urządzeniu
        /// </summary>
        /// <param name="rok">Rok</param>
        /// <param name="miesiac">Miesiąc</param>
        /// <param name="dzien">Dzień</param>
        /// <param name="godzina">Godzina</param>
        /// <param name="minuty">Minuty</param>
        /// <param name="sekundy">Sekundy</param>
        /// <param name="autoZapisCzasu">Jeśli ustawiona na true urządzenie oczekuje na kolejne ramki do zapisu czasu</param>
        public int ZapisCzasu(int rok, byte miesiac, byte dzien, byte godzina, byte minuty, byte sekundy, bool autoZapisCzasu)
        {
            // Return codes: 0 on success, -1 for an exception, -2 when the transfer fails and -3
            // for a nonzero status.
            try
            {
                parametryZapis.Clear();
                indeks = 0;
                // The time is sent as whole seconds since the 1970 epoch; for example, one day and
                // five seconds after it gives 86405. No time zone conversion is applied. An
                // impossible date, such as month 13, makes the DateTime constructor throw. That
                // happens before ostatniBlad and the log are reset, so the message is added to
                // text from the previous call.
                parametryZapis.Add(new parametrZapisowy((int)(new DateTime(rok, miesiac, dzien, godzina, minuty, sekundy).Subtract(new DateTime(1970, 1, 1, 0, 0, 0))).TotalSeconds));
                // The device receives one byte: 1 when it should wait for further time frames, and
                // 0 otherwise.
                parametryZapis.Add(new parametrZapisowy((byte)(autoZapisCzasu ? 0x01 : 0x00)));
                ostatniBlad = jezyk.zapisCzasu + ":\n";
                log.czysc();
                log.dodajLinie(jezyk.zapisCzasu);

                // Command 0x15 carries the four-byte seconds value followed by the flag byte.
                if (zapisDanych(0x15, parametryZapis, zamknaCom) < 0)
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
            catch (Exception err)
            {
                ostatniBlad += err.Message;
                log.zapisz(err.Message);
                portCom.Close();
                return -1;
            }
            log.zapisz();
                return 0;
        }

        /// <summary>
        /// Funkcja zapisuje rejestr przelicznika
        /// </summary>
        /// <param name="wielkosc">0x00 czterobajtowa liczba stanu licznika,
        ///                        0x01 dwubajtowa liczba stanu licznika, 0x02 rejestr DOB</param>
        /// <param name="obieg">0x00 zapisuje stan licznika w pierwsym obiegu,
        ///                     0x01 zapisuje stan licznika w drugim obiegu</param>
        /// <param name="wartosc">Wartość, która zostanie wpisana do wskazanego rejestru</param>
        public int ZapisRejestruPrzelicznika(byte wielkosc, byte obieg, int wartosc)
        {
            // Return codes: 0 on success, -1 for an exception, -2 when the transfer fails and -3
            // for a nonzero status.
            try
            {
                parametryZapis.Clear();
                ostatniBlad = jezyk.zapisRejestruPrzelicznika + ":\n";
                log.czysc();
                log.dodajLinie(jezyk.zapisRejestruPrzelicznika);
                // When czyWyslacHaspId is set, RamkaHaspID is placed first in the payload, before
                // the register selector.
                if (czyWyslacHaspId)
					parametryZapis.Add(new parametrZapisowy(RamkaHaspID, 0x30));
                indeks = 0;

                // The selector byte puts wielkosc in the low bits and obieg in bit 7, so wielkosc
                // 0x02 with obieg 1 gives 0x82. Because of the byte cast, an obieg of 2 shifts out
                // completely and gives 0x00 in that bit.
                bajt = wielkosc;
                bajt += (byte)(obieg << 7);
                parametryZapis.Add(new parametrZapisowy(bajt));
                // wartosc is always added as a full int entry, whichever register wielkosc
                // selects.
                parametryZapis.Add(new parametrZapisowy(wartosc));
                if (zapisDanych(0x1B, parametryZapis, zamknaCom) < 0)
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
            catch (Exception err)
            {
                ostatniBlad += err.Message;
                log.zapisz(err.Message);
                portCom.Close();
                return -1;
            }
            log.zapisz();
                return 0;
        }

        /// <summary>
        /// Funkcja odczytuje konfigurację modułu dodatkowego
        /// </summary>
        /// <param name="nrModulu">Numer modułu, którego ustawienia chcemy odczytać</param>
        public int OdczytKonfModDod(byte nrModulu)
        {
            // Return codes: 0 on success, -1 for a bad module number, -2 when the transfer fails,
            // -3 when the reply cannot be analysed, -4 for a nonzero status and -5 for an
            // exception.
            try
            {
                log.czysc();
                ostatniBlad = jezyk.odczytModulow;
                // Only modules 0 and 1 are accepted. Any other number returns before anything is
                // sent.
                if (nrModulu > 1)
                {
                    ostatniBlad += ":\n";
                    ostatniBlad += jezyk.zakresNrModulu;
                    log.zapisz(jezyk.odczytModulow + ": " + jezyk.zakresNrModulu);
                    return -1;
                }
                // The module number is shown counting from 1 in messages, so module 0 appears as
                // 1.
                i = nrModulu + 1;
                ostatniBlad += " " + i + ":\n";
                log.dodajLinie(jezyk.odczytModulow + " " + i);
                parametryZapis.Clear();
                parametryZapis.Add(new parametrZapisowy(nrModulu));

                // Command 0x54 sends the zero-based module number as a single byte.
                if (zapisDanych(0x54, parametryZapis, zamknaCom) < 0)
                {
                    log.zapisz();
                    return -2;
                }
                // analizaKonfModDod runs only when the device reports status zero.
                if (parametryOdczyt[0].iWartosc == 0)
                {
                    if (analizaKonfModDod() < 0) 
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
            catch (Exception err)
            {
                ostatniBlad += err.Message;
                log.zapisz(err.Message);
                portCom.Close();
                return -5;
            }
            log.zapisz();
                return 0;
        }

    }
}
