/*
 * Reads archive records from a device over a serial link through one shared Ramka object and
 * decodes them, reporting failures as negative return codes with the text kept in ostatniBlad. One
 * path fetches everything at once: OdczytArchiwumOkresowego stores the replies to commands 97, 90
 * and 81 and to a run of 96 record requests in numbered buffer slots, and
 * AnalizaRekorduArchiwumOkresowego later decodes the three configuration slots once and then one
 * record slot per call. The other path sends one command per call through odczyt and odczytDanych
 * and decodes ramka.Odpowiedz right away. Static sector counters are shared by every instance.
 * Static helpers turn error and event bitmasks into short code lists and fill one shared
 * description builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DalvoVex
{


    public partial class Archiwa : IArchiwa
    {
        /// <summary>
        /// Chart that cyclic records are appended to in OdczytRekorduArch; it gets the mask from
        /// OdczytKonfiguracjiPojemnosciArchiwow and its units and archive type from
        /// OdczytKonfiguracjiMetrologicznejObiegu.
        /// </summary>
        private Wykres WykresParametry;
        private byte taryfa1, taryfa2;
        /// <summary>
        /// Per-instance sector count, while the counters below are static and so shared by every
        /// Archiwa object; the Plus and Minus properties move one of them together with
        /// SektorIloscSuma.
        /// </summary>
        public int SektorIloscAktualna;
        public static int SektorIloscAktRozlicz;
        public static int SektorIloscAktTaryfObieg1;
        public static int SektorIloscAktTaryfObieg2;
        public static int SektoRozmiar;
        public static int SektorIloscMaks;
        public static int SektorIloscSuma;

        private int i, j, k, indeksKonf, indeks, iloscOdczytanychRekordow;
        private string ostatniBlad;

        private byte[] hasp;
        byte bajt;
        bool analizaDanychKonfiguracyjnych;
        private int daneUzytkownikaStart, daneDlugosc;
        int kodBleduWartosc;
        /// <summary>
        /// One builder shared by AnalizaMaskiKoduBledu and AnalizaMaskiKodowZdarzen; each call
        /// empties it first, so it always holds the description from whichever of the two ran last.
        /// </summary>
        private static StringBuilder kodyZdarzenOpis;
        private static string kodBleduOpis;


        bool CzasAutoZmiana;
        public Maska maska;
        MaksIloscRekordowArchiwum maksIloscRekordowArchiwum;
        JednostkiMnozniki jednostkiMnozniki;
        public void UstawFiltrKodowZdarzen(byte filtr)
        {
            maska.KodyZdarzenFiltr = filtr;
        }
        public static string KodyBledowOpis
        {
            get { return kodBleduOpis; }
        }

        List<parametrOdczytowy> rekord;
        /// <summary>
        /// Decoded failure records indexed by record number; OdczytRekorduArch appends a
        /// one-element placeholder when a read fails, so the list must exist (see
        /// CzyscRekordyAwarii) before failure records are read.
        /// </summary>
        public List<parametrOdczytowy[]> rekordyAwarii;
        List<int> rekordyAwariiSort;
        /// <summary>
        /// Gives 0 rather than failing when CzyscRekordyAwarii has not yet created the list.
        /// </summary>
        public int IloscRekordowAwariiSort
        {
            get
            {
                if (rekordyAwariiSort != null)
                    return rekordyAwariiSort.Count;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Creates both failure lists on first use and empties them afterwards; it has to run
        /// before OdczytRekorduArch reads failure records, because that method reads
        /// rekordyAwarii.Count.
        /// </summary>
        public void CzyscRekordyAwarii()
        {
            if (rekordyAwarii == null)
                rekordyAwarii = new List<parametrOdczytowy[]>();
            else
                rekordyAwarii.Clear();
            if (rekordyAwariiSort == null)
                rekordyAwariiSort = new List<int>();
            else
                rekordyAwariiSort.Clear();
        }
        /// <summary>
        /// Offset of the record last accepted by AnalizaRekorduArchiwumOkresowego, or -1 after a
        /// range or frame error in that method.
        /// </summary>
        int rekordAktualnieTrzymany;
        parametrOdczytowy p;
        DateTime dt;



        ArchiwaTyp archiwaTyp;
        /// <summary>
        /// Casts without a range check; a value with no matching case makes OdczytRekorduArch set
        /// "Nieznany typ archiwum" and still return 0.
        /// </summary>
        public void Typ(byte typ)
        {
            archiwaTyp = (ArchiwaTyp)typ;
        }
        Jezyk jezyki;
        string[] tablicaStringOdczyt;
        int[] tablicaIntOdczyt;
        byte[] parametry;
        List<parametrZapisowy> parametryZapis;
        bool przetwornik2;

        /// <summary>
        /// Single frame object holding the port settings, the addressing, the reply buffer and the
        /// last reply; every read in this class goes through it, so calls on one instance must not
        /// overlap.
        /// </summary>
        Ramka ramka = new Ramka();


        /// <summary>
        /// The four-byte parametry array is scratch space reused for command parameters; only its
        /// first one or two bytes are filled here.
        /// </summary>
        public Archiwa()
        {
            rekord = new List<parametrOdczytowy>();
            maska = new Maska();
            jezyki = new Jezyk();
            parametry = new byte[4];
            parametryZapis = new List<parametrZapisowy>();
            WykresParametry = new Wykres();
        }

        public void UstawPortCom(byte nrPortu, int predkosc, byte parzystosc, bool szyfrowanie, bool opto)
        {
            ramka.UstawPortCom(nrPortu, predkosc, parzystosc, szyfrowanie, opto);
        }

        public void UstawCzasCzekania(int czasCzekaniaOdp)
        {
            ramka.UstawCzasCzekania = czasCzekaniaOdp;
        }


        public void UstawAdresowanie(byte adresowanie, byte adres1, byte adres2, byte adres3, byte adres4)
        {
            ramka.UstawAdresowanie(adresowanie, adres1, adres2, adres3, adres4);
        }

        /// <summary>
        /// Sends commands 97, 90 and 81, then one 96 request for each record from od up to but not
        /// including iDo. It stores each reply in the slot given by iloscOdczytanychRekordow. A
        /// failure in one of the first three commands closes the port and returns -1, -2 or -3.
        /// Record failures are only collected into ostatniBlad, and the method then returns 0.
        /// </summary>
        public int OdczytArchiwumOkresowego(int od, int iDo, byte typArchiwum)
        {
            List<parametrZapisowy> parametry = new List<parametrZapisowy>(1);
            // Three slots for the configuration replies plus one per record; for example od = 10
            // and iDo = 13 gives 6 slots, with records 10, 11 and 12 in slots 3, 4 and 5.
            ramka.InicjujBuforArchiwum(iDo - od + 3);
            ramka.ZlozRozkaz(97);//#1

            iloscOdczytanychRekordow = 0;
            // The optical link is woken before command 97 and before each record request, but not
            // before 90 and 81, which follow straight after.
            if (ramka.Opto)
                ramka.ObudzOptozlacze();
            if (ramka.Wyslij() < 0)
            {
                ostatniBlad = jezyki.BladOdczytuMaksIlosciArchiwum + ramka.OstatniBlad;
                ramka.Zamknij();
                return -1;
            }

            if (ramka.Odbierz(iloscOdczytanychRekordow++) < 0)
            {
                ostatniBlad = jezyki.BladOdczytuMaksIlosciArchiwum + ramka.OstatniBlad;
                ramka.Zamknij();
                return -1;
            }
            ramka.ZlozRozkaz(90);//#2

            if (ramka.Wyslij() < 0)
            {
                ostatniBlad = jezyki.BladOdczytuDanychOpcjonalnychArchiwum + ramka.OstatniBlad;
                ramka.Zamknij();
                return -2;
            }

            if (ramka.Odbierz(iloscOdczytanychRekordow++) < 0)
            {
                ostatniBlad = jezyki.BladOdczytuDanychOpcjonalnychArchiwum + ramka.OstatniBlad;
                ramka.Zamknij();
                return -2;
            }

            // A single zero byte, the same parameter OdczytKonfiguracjiMetrologicznejObiegu sends
            // for circuit 0.
            parametry.Add(new parametrZapisowy((byte)0));
            ramka.ZlozRozkaz(81, parametry); //#3
            if (ramka.Wyslij() < 0)
            {
                ostatniBlad = jezyki.BladOdczytuKonfMetrologicznej + ramka.OstatniBlad;
                ramka.Zamknij();
                return -3;
            }

            if (ramka.Odbierz(iloscOdczytanychRekordow++) < 0)
            {
                ostatniBlad = jezyki.BladOdczytuKonfMetrologicznej + ramka.OstatniBlad;
                ramka.Zamknij();
                return -3;
            }

            // The list is reused for 96: slot 0 now carries the archive type, and slot 1 is a
            // placeholder that each loop pass overwrites with the record number.
            parametry[0] = new parametrZapisowy(typArchiwum);
            parametry.Add(new parametrZapisowy());

            byte[] odczytZ = new byte[2];
            StringBuilder bladyWyjscia = new StringBuilder();
            for (int i = od; i < iDo; i++)
            {
                // The record number goes high byte first; i = 300 (0x012C) gives bytes 0x01 and
                // 0x2C. Only the low 16 bits are sent.
                odczytZ[0] = (byte)((i & 0xFF00) >> 8);
                odczytZ[1] = (byte)(i & 0x00FF);
                parametry[1] = new parametrZapisowy(odczytZ, (byte)2);
                ramka.ZlozRozkaz(96, parametry);
                if (ramka.Opto)
                    ramka.ObudzOptozlacze();
                if (ramka.Wyslij() < 0)
                {
                    bladyWyjscia.Append(ramka.OstatniBlad + "; ");
                    iloscOdczytanychRekordow++;
                    continue;
                }
                // The counter is passed without incrementing here, because the shared increment
                // below covers both success and failure.
                if (ramka.Odbierz(iloscOdczytanychRekordow) < 0)
                {
                    bladyWyjscia.Append(ramka.OstatniBlad + "; ");
                }
                // Advances even when sending or receiving failed, so the reply for the next record
                // still goes to its own slot.
                iloscOdczytanychRekordow++;
            }
            // Record errors joined with "; ", so an empty string means every record request went
            // through.
            ostatniBlad = bladyWyjscia.ToString();
            ramka.Zamknij();
            // Forces the next AnalizaRekorduArchiwumOkresowego call to decode the freshly received
            // configuration slots again.
            analizaDanychKonfiguracyjnych = false;
            return 0;
        }
        /// <summary>
        /// Subtracts the three configuration replies; after od = 10 and iDo = 13 the counter is 6,
        /// which gives 3.
        /// </summary>
        public int IloscOdczytanychRekordow
        {
            get
            {
                if (iloscOdczytanychRekordow > 3)
                    return iloscOdczytanychRekordow - 3;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Decodes record slot 3 + nrRekordu filled by OdczytArchiwumOkresowego, so nrRekordu is an
        /// offset from od, not a device record number. On the first call after a read, it also
        /// decodes the configuration slots 0 to 2. It returns -1 for a type outside the cyclic
        /// range, -2 for an offset out of range, -3 when the command 90 reply fails, and -4 when
        /// the record fails.
        /// </summary>
        public int AnalizaRekorduArchiwumOkresowego(int nrRekordu, byte typArchiwum)
        {
            // Relies on the cyclic archive types having consecutive enum values from Rozliczeniowe
            // to Minutowe.
            if (typArchiwum < (byte)ArchiwaTyp.Rozliczeniowe || typArchiwum > (byte)ArchiwaTyp.Minutowe)
            {
                ostatniBlad = "Niewłaściwy typ archiwum!";
                return -1;
            }
            rekordAktualnieTrzymany = -1; //-1 gdy nie udano się odczytać rekordu lub nr -1

            if (!analizaDanychKonfiguracyjnych)
            {
                // Rozkaz is set before each slot so that it names the command whose reply that
                // slot holds.
                ramka.Rozkaz = 97;//#1
                if (analizaWspolnaRamki(ramka.rekordy[0]) != 0)
                    ostatniBlad = jezyki.BladAnalizyMaksIlosciArchiwum + ostatniBlad;
                if (kodBleduWartosc != 0)
                    ostatniBlad = jezyki.BladAnalizyMaksIlosciArchiwum + kodBleduOpis;

                // A failure in the 97 reply only prefixes the error text and is not fatal. On
                // success, nrRekordu is checked against the capacity of the chosen type, and the
                // upper bound is inclusive, so nrRekordu equal to the capacity passes.
                if (analizaMaksIlosciRekordowArchiwum(ramka.rekordy[0]) != 0)
                    ostatniBlad = jezyki.BladAnalizyMaksIlosciArchiwum + ostatniBlad;
                else
                {
                    switch (typArchiwum)
                    {
                        case ((byte)ArchiwaTyp.Rozliczeniowe):
                            {
                                if (nrRekordu < 0 || nrRekordu > maksIloscRekordowArchiwum.Rozliczeniowego)
                                {
                                    ostatniBlad = "Nr rekordu jest poza zakresem pojemności archiwum rozliczeniowego";
                                    return -2;
                                }
                                break;
                            }
                        case ((byte)ArchiwaTyp.Roczne):
                            {
                                if (nrRekordu < 0 || nrRekordu > maksIloscRekordowArchiwum.Rocznego)
                                {
                                    ostatniBlad = "Nr rekordu jest poza zakresem pojemności archiwum rocznego";
                                    return -2;
                                }
                                break;
                            }
                        case ((byte)ArchiwaTyp.Miesieczne):
                            {
                                if (nrRekordu < 0 || nrRekordu > maksIloscRekordowArchiwum.Miesiecznego)
                                {
                                    ostatniBlad = "Nr rekordu jest poza zakresem pojemności archiwum miesięcznego";
                                    return -2;
                                }
                                break;
                            }
                        case ((byte)ArchiwaTyp.Dobowe):
                            {
                                if (nrRekordu < 0 || nrRekordu > maksIloscRekordowArchiwum.Dobowego)
                                {
                                    ostatniBlad = "Nr rekordu jest poza zakresem pojemności archiwum dobowego";
                                    return -2;
                                }
                                break;
                            }
                        case ((byte)ArchiwaTyp.Godzinne):
                            {
                                if (nrRekordu < 0 || nrRekordu > maksIloscRekordowArchiwum.Godzinnego)
                                {
                                    ostatniBlad = "Nr rekordu jest poza zakresem pojemności archiwum godzinnego";
                                    return -2;
                                }
                                break;
                            }
                        case ((byte)ArchiwaTyp.Minutowe):
                            {
                                if (nrRekordu < 0 || nrRekordu > maksIloscRekordowArchiwum.ZmiennyOkres)
                                {
                                    ostatniBlad = "Nr rekordu jest poza zakresem pojemności archiwum minutowego";
                                    return -2;
                                }
                                break;
                            }
                    }
                }

                // Unlike 97 and 81, any failure in the 90 reply ends the call with -3 and leaves
                // the flag unset, so the next call decodes the configuration again.
                ramka.Rozkaz = 90;//#2
                if (analizaWspolnaRamki(ramka.rekordy[1]) != 0)
                {
                    ostatniBlad = jezyki.BladAnalizyDanychOpcjonalnychRekordu + ostatniBlad;
                    return -3;
                }
                if (kodBleduWartosc != 0)
                {
                    ostatniBlad = jezyki.BladAnalizyDanychOpcjonalnychRekordu + kodBleduOpis;
                    return -3;
                }
                if (analizaPojemnosciArchiwow(ramka.rekordy[1], typArchiwum) < 0)
                {
                    ostatniBlad = jezyki.BladAnalizyDanychOpcjonalnychRekordu + ostatniBlad;
                    return -3;
                }

                // Failures in the 81 reply only extend ostatniBlad and do not stop the record from
                // being decoded.
                ramka.Rozkaz = 81;//#3
                if (analizaWspolnaRamki(ramka.rekordy[2]) != 0)
                    ostatniBlad = jezyki.BladAnalizyKonfMetrologicznej + ostatniBlad;
                else if (kodBleduWartosc != 0)
                    ostatniBlad = jezyki.BladAnalizyKonfMetrologicznej + kodBleduOpis;
                else if (analizaMetrologiiObiegu(ramka.rekordy[2]) != 0)
                    ostatniBlad = jezyki.BladAnalizyKonfMetrologicznej + ostatniBlad;
                // Set even when the 97 or 81 analysis failed, so those slots are not decoded again
                // until OdczytArchiwumOkresowego runs again.
                analizaDanychKonfiguracyjnych = true;


            }

            ramka.Rozkaz = 96;
            archiwaTyp = (ArchiwaTyp)typArchiwum;
            // Slots 0 to 2 hold configuration, so offset 0 is slot 3; with 6 stored slots the
            // valid offsets are 0 to 2.
            if (nrRekordu < 0 || 3 + nrRekordu >= ramka.rekordy.Count)
            {
                ostatniBlad = "Nr rekordu jest poza zakresem odczytanych rekordów";
                return -2;
            }
            if (analizaWspolnaRamki(ramka.rekordy[3 + nrRekordu]) != 0)
            {
                ostatniBlad = jezyki.BladAnalizyRekordu + ostatniBlad;
                rekord.Clear();
                return -4;
            }
            else if (kodBleduWartosc != 0)
            {
                ostatniBlad = jezyki.BladAnalizyRekordu + kodBleduOpis;
                rekord.Clear();
                return -4;
            }

            // Recorded before parsing, so the offset stays set even when analizArchCykl fails and
            // -4 is returned.
            rekordAktualnieTrzymany = nrRekordu;
            if (analizArchCykl(ramka.rekordy[3 + nrRekordu]) != 0) // dla typów archiwum gdzie te same parametry
            {
                ostatniBlad = jezyki.BladAnalizyRekordu + ostatniBlad;
                return -4;
            }
            else
                return 0;

        }

        /// <summary>
        /// Sends command 97 without parameters and decodes the maximum record counts used by the
        /// capacity checks; returns -1 when the read fails and -2 when the reply does not parse.
        /// </summary>
        public int OdczytIlosciRekordowArch(bool zamknacCom)
        {
            if (odczyt(97, null, zamknacCom) != 0)
                return -1;
            if (analizaMaksIlosciRekordowArchiwum(ramka.Odpowiedz) < 0)
                return -2;
            return 0;
        }
        /// <summary>
        /// Decodes the capacity reply for the type last set through Typ and then hands the
        /// resulting mask to the chart, so Typ should be called first.
        /// </summary>
        public int OdczytKonfiguracjiPojemnosciArchiwow(bool zamknacCOM)
        {

            if (odczyt(90, null, zamknacCOM) < 0)
                return -1;
            if (analizaPojemnosciArchiwow(ramka.Odpowiedz, (byte)archiwaTyp) < 0)
                return -2;
            WykresParametry.maska = maska;
            return 0;
        }

        /// <summary>
        /// Reads command 81 for one circuit and then initialises the chart with jednostkiMnozniki
        /// and the name of the current archive type. It returns -5 when the read fails and -3 when
        /// the reply does not parse.
        /// </summary>
        public int OdczytKonfiguracjiMetrologicznejObiegu(byte nrObiegu, bool zamknacCOM)
        {
            // Any circuit number above 1 falls back to 0, so only 0 or 1 is ever sent.
            if (nrObiegu > 1)
                parametry[0] = 0;
            else
                parametry[0] = nrObiegu;
            parametryZapis.Clear();
            parametryZapis.Add(new parametrZapisowy(parametry, 1));

            if (odczyt(81, parametryZapis, zamknacCOM) < 0)
                return -5;
            if (analizaMetrologiiObiegu(ramka.Odpowiedz) < 0)
                return -3;
            // Runs only after analizaMetrologiiObiegu succeeded, so the chart is not initialised
            // from a reply that failed to parse.
            WykresParametry.Inicjuj(jednostkiMnozniki);
            WykresParametry.TypArchiwum = archiwaTyp.ToString();
            return 0;
        }

        /// <summary>
        /// Reads a single record of the type last set through Typ. Decoded data is kept in this
        /// object and, for cyclic archives, is also appended to the chart. Returns -1 when the
        /// read fails and -4 when a cyclic record does not parse.
        /// </summary>
        public int OdczytRekorduArch(int nrRekordu, bool zamknacCom)
        {

            // Parameters are the archive type byte followed by the record number high byte first;
            // record 258 (0x0102) is sent as 0x01, 0x02.
            parametryZapis.Clear();
            parametryZapis.Add(new parametrZapisowy((byte)archiwaTyp));

            parametry[0] = (byte)((nrRekordu & 0xFF00) >> 8);
            parametry[1] = (byte)(nrRekordu & 0x00FF);
            parametryZapis.Add(new parametrZapisowy(parametry, (byte)2));
            if (odczyt(96, parametryZapis, zamknacCom) != 0)
            {
                // For the failure archive a failed read appends one placeholder, holding a single
                // null element, when nrRekordu is not yet inside the list; an index already inside
                // is left untouched.
                if (archiwaTyp == ArchiwaTyp.Awarii)
                    if (!(nrRekordu < rekordyAwarii.Count))
                        rekordyAwarii.Add(new parametrOdczytowy[1]);
                return -1;
            }


            // Only the cyclic types check the parse result and feed the chart; the results of the
            // other analysers are not checked, and those branches return 0.
            switch (archiwaTyp)
            {
                case ArchiwaTyp.ZmianKonfMetro:
                    analizArchZmianKonfMetro(ramka.Odpowiedz);
                    break;
                case ArchiwaTyp.ZmianKonfUzytk:
                    analizArchZmianKonfUzytk(ramka.Odpowiedz);
                    break;
                case ArchiwaTyp.Awarii:
                    analizArchAwarii(ramka.Odpowiedz, nrRekordu);
                    break;
                case ArchiwaTyp.Zdarzen:
                    analizArchZdarzen(ramka.Odpowiedz);
                    break;
                case ArchiwaTyp.Rozliczeniowe:
                case ArchiwaTyp.Roczne:
                case ArchiwaTyp.Miesieczne:
                case ArchiwaTyp.Dobowe:
                case ArchiwaTyp.Godzinne:
                case ArchiwaTyp.Minutowe:
                    if (analizArchCykl(ramka.Odpowiedz) < 0)
                        return -4;
                    WykresParametry.DodajDane(rekord);
                    break;
                case ArchiwaTyp.Progowe1:
                case ArchiwaTyp.Progowe2:
                    analizArchProgowe(ramka.Odpowiedz);
                    break;
                // Reached for a type byte with no matching enum member set through Typ; it sets
                // the text but still returns 0.
                default:
                    ostatniBlad = "Nieznany typ archiwum";
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Collapses every failure of odczytDanych to -1, returns -3 when the reply carries a
        /// non-zero error code (using kodBleduOpis as the text), and returns -4 with the port
        /// closed if an exception escapes.
        /// </summary>
        int odczyt(byte rozkaz, List<parametrZapisowy> parametry, bool zamknacCom)
        {
            try
            {
                if (odczytDanych(rozkaz, parametry, zamknacCom) < 0)
                    return -1;
                if (kodBleduWartosc != 0)
                {
                    ostatniBlad = "Brak danych w odpowiedzi:\n" + kodBleduOpis;
                    return -3;
                }

            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                ramka.Zamknij();
                return -4;
            }


            return 0;
        }



        /// <summary>
        /// Builds the command with or without parameters, wakes the optical link if it is used,
        /// sends, waits for the reply with OdbierzNormal and checks the common frame. It returns -1
        /// for a transport failure, -2 for a bad frame and -3 for an exception.
        /// </summary>
        int odczytDanych(byte rozkaz, List<parametrZapisowy> parametry, bool zamknacCOM)
        {
            try
            {

                if (parametry != null)
                    ramka.ZlozRozkaz(rozkaz, parametry);
                else
                    ramka.ZlozRozkaz(rozkaz);
                if (ramka.Opto)
                    ramka.ObudzOptozlacze();
                // A send failure returns without closing the port, while a receive failure below
                // closes it first.
                if (ramka.Wyslij() != 0)
                {
                    ostatniBlad = ramka.OstatniBlad;
                    return -1;
                }

                if (ramka.OdbierzNormal() < 0)
                {
                    ramka.Zamknij();
                    ostatniBlad = ramka.OstatniBlad;
                    return -1;
                }
                // When zamknacCOM is false the port stays open, so several reads in a row can
                // share it; the caller then closes it later.
                if (zamknacCOM)
                    ramka.Zamknij();
                // The frame is checked after the optional close, because the reply is already held
                // in ramka.Odpowiedz.
                if (analizaWspolnaRamki(ramka.Odpowiedz) < 0)
                    return -2;

            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                ramka.Zamknij();
                return -3;
            }

            return 0;
        }







        /// <summary>
        /// Runs the default constructor first so that every list and helper exists, then replaces
        /// its default mask with one built from the given value and type.
        /// </summary>
        public Archiwa(int maska, ArchiwaTyp at) : this()
        {
            this.maska = new Maska(maska, at);
        }

        /// <summary>
        /// Integer division turns the sectors in use into whole records; 3 sectors of 4096 each
        /// with a record size of 100 give 12288 / 100 = 122. RozmiaRekordu must not be zero.
        /// </summary>
        public int IloscRekordowAktualna
        {
            get
            {
                return (SektorIloscAktualna * SektoRozmiar) / maska.RozmiaRekordu;
            }
        }

        /// <summary>
        /// Reading this property changes state: each read takes one more sector, raising both this
        /// instance's count and the shared SektorIloscSuma. Once the total reaches SektorIloscMaks
        /// it returns -1 and changes nothing.
        /// </summary>
        public int IloscRekordowPlus
        {
            get
            {
                if (SektorIloscSuma >= SektorIloscMaks) return -1;
                SektorIloscSuma++;
                return (++SektorIloscAktualna * SektoRozmiar) / maska.RozmiaRekordu;
            }
        }

        /// <summary>
        /// Releases one sector and returns the new record count. Only the shared total is checked,
        /// and it returns -1 when that total is already 0.
        /// </summary>
        public int IloscRekordowMinus
        {
            get
            {
                if (SektorIloscSuma == 0)
                    return -1;
                SektorIloscSuma--;
                return (--SektorIloscAktualna * SektoRozmiar) / maska.RozmiaRekordu;
            }
        }

        /// <summary>
        /// Same pattern as IloscRekordowPlus but on the static settlement counter and its record
        /// size, still drawing from the shared total.
        /// </summary>
        public static int IloscRekordowRozliczPlus
        {
            get
            {
                if (SektorIloscSuma >= SektorIloscMaks) return -1;
                SektorIloscSuma++;
                return (++SektorIloscAktRozlicz * SektoRozmiar) / Maska.RozmiaRekorduRozlicz;
            }
        }
        /// <summary>
        /// Moves only the SektorIloscAktTaryfObieg1 counter; the two Taryf properties never touch
        /// the Obieg2 counter.
        /// </summary>
        public static int IloscRekordowTaryfPlus
        {
            get
            {
                if (SektorIloscSuma >= SektorIloscMaks) return -1;
                SektorIloscSuma++;
                return (++SektorIloscAktTaryfObieg1 * SektoRozmiar) / Maska.RozmiaRekorduTaryf;
            }
        }

        public static int IloscRekordowRozliczMinus
        {
            get
            {
                if (SektorIloscSuma == 0)
                    return -1;
                SektorIloscSuma--;
                return (--SektorIloscAktRozlicz * SektoRozmiar) / Maska.RozmiaRekorduRozlicz;
            }
        }
        public static int IloscRekordowTaryfMinus
        {
            get
            {
                if (SektorIloscSuma == 0)
                    return -1;
                SektorIloscSuma--;
                return (--SektorIloscAktTaryfObieg1 * SektoRozmiar) / Maska.RozmiaRekorduTaryf;
            }
        }

        /// <summary>
        /// Total and used size are counted in the units of SektoRozmiar, from the maximum and
        /// current sector totals.
        /// </summary>
        public static int RozmiarArchiwum
        {
            get
            {
                return SektorIloscMaks * SektoRozmiar;
            }
        }
        public static int RozmiarArchiwumZajete
        {
            get
            {
                return SektorIloscSuma * SektoRozmiar;
            }
        }
        /// <summary>
        /// Checks the 16 low bits in ascending order and builds a short list such as "1/4" for mask
        /// 5. For each set bit it also adds one line to the shared kodyZdarzenOpis. Higher bits are
        /// ignored, and a mask with none of the 16 bits set gives "0".
        /// </summary>
        public static string AnalizaMaskiKoduBledu(int mask)
        {
            StringBuilder trescRekordu = new StringBuilder();
            if (kodyZdarzenOpis == null)
                kodyZdarzenOpis = new StringBuilder();
            else
                kodyZdarzenOpis.Remove(0, kodyZdarzenOpis.Length);
            if ((mask & 1) > 0)
            {
                trescRekordu.Append("1/"); kodyZdarzenOpis.AppendLine("1- Wystąpienie wycieku długotrwałego; ");
            }
            if ((mask & 2) > 0)
            {
                trescRekordu.Append("2/"); kodyZdarzenOpis.AppendLine("2- Brak przepływu; ");
            }
            if ((mask & 4) > 0)
            {
                trescRekordu.Append("4/"); kodyZdarzenOpis.AppendLine("4- Temp. zas. poza zakresem / defekt czujnika; ");

            }
            if ((mask & 8) > 0)
            {
                trescRekordu.Append("8/"); kodyZdarzenOpis.AppendLine("8- Temp. pow. poza zakresem / defekt czujnika; ");
            }
            if ((mask & 16) > 0)
            {
                trescRekordu.Append("16/"); kodyZdarzenOpis.AppendLine("16- Zamienienie czujnika lub ujemna różnica temp.; ");

            }
            if ((mask & 32) > 0)
            {
                trescRekordu.Append("32/"); kodyZdarzenOpis.AppendLine("32- Przekroczenie przepływu maks.; ");
            }
            if ((mask & 64) > 0)
            {
                trescRekordu.Append("64/"); kodyZdarzenOpis.AppendLine("64- Niski poziom napięcia baterii lub zanik zasilania; ");
            }
            if ((mask & 128) > 0)
            {
                trescRekordu.Append("128/"); kodyZdarzenOpis.AppendLine("128- Niski poziom napięcia baterii podtrzymującej; ");
            }
            if ((mask & 256) > 0)
            {
                trescRekordu.Append("256/"); kodyZdarzenOpis.AppendLine("256- Alarm na wejściu dodatkowym; ");
            }
            if ((mask & 512) > 0)
            {
                trescRekordu.Append("512/"); kodyZdarzenOpis.AppendLine("512- Nieprawidłowy kierunek przepływu; ");
            }
            if ((mask & 1024) > 0)
            {
                trescRekordu.Append("1 024/"); kodyZdarzenOpis.AppendLine("1 024- Zapowietrzenie przepływomierza; ");
            }
            if ((mask & 2048) > 0)
            {
                trescRekordu.Append("2 048/"); kodyZdarzenOpis.AppendLine("2 048- Uszkodzenie sondy lub przewodu przepływomierza; ");
            }
            if ((mask & 4096) > 0)
            {
                trescRekordu.Append("4 096/"); kodyZdarzenOpis.AppendLine("4 096- Błąd komunikacji z przetwornikiem przepływu; ");
            }
            if ((mask & 8192) > 0)
            {
                trescRekordu.Append("8 192/"); kodyZdarzenOpis.AppendLine("8 192- Wystąpienie wycieku szybkiego; ");
            }
            if ((mask & 16384) > 0)
            {
                trescRekordu.Append("16 384/"); kodyZdarzenOpis.AppendLine("16 384- Nieprawidłowa konf. lub brak modułu 1; ");
            }
            if ((mask & 32768) > 0)
            {
                trescRekordu.Append("32 768/"); kodyZdarzenOpis.AppendLine("32 768- Nieprawidłowa konf. lub brak modułu 2; ");
            }
            // When something matched, the trailing "/" is dropped, and the last four characters of
            // the description are cut, which with a two-character line break are the final "; "
            // and that break.
            if (trescRekordu.Length == 0)
            {
                trescRekordu.Append("0"); kodyZdarzenOpis.Append("0- Brak błędów");
            }
            else
            {
                trescRekordu = trescRekordu.Remove(trescRekordu.Length - 1, 1);
                kodyZdarzenOpis = kodyZdarzenOpis.Remove(kodyZdarzenOpis.Length - 4, 4);
            }
            return trescRekordu.ToString();
        }

        /// <summary>
        /// U- ustąpiły, P- wystąpiły,
        /// Gdy bit 1 w kodyBledowWystapily nie wystąpił to nie obsługuje go i wogóle "1" nie występuje w wynikowych danych!
        /// </summary>
        public static string PojawienieUstapienieBleduAwarii(int kodyBledowPo, int kodyBledowWystapily)
        {
            // Walks the same 16 bits in the same ascending order as AnalizaMaskiKoduBledu, so each
            // P or U lines up with the code at the same position in that method's list. For
            // example, kodyBledowWystapily = 5 and kodyBledowPo = 1 give "P/U".
            StringBuilder trescRekordu = new StringBuilder();

            if ((kodyBledowWystapily & 1) > 0)
                if ((kodyBledowPo & 1) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 2) > 0)
                if ((kodyBledowPo & 2) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 4) > 0)
                if ((kodyBledowPo & 4) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 8) > 0)
                if ((kodyBledowPo & 8) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 16) > 0)
                if ((kodyBledowPo & 16) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 32) > 0)
                if ((kodyBledowPo & 32) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 64) > 0)
                if ((kodyBledowPo & 64) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 128) > 0)
                if ((kodyBledowPo & 128) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 256) > 0)
                if ((kodyBledowPo & 256) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 512) > 0)
                if ((kodyBledowPo & 512) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 1024) > 0)
                if ((kodyBledowPo & 1024) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 2048) > 0)
                if ((kodyBledowPo & 2048) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 4096) > 0)
                if ((kodyBledowPo & 4096) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 8192) > 0)
                if ((kodyBledowPo & 8192) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 16384) > 0)
                if ((kodyBledowPo & 16384) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");
            if ((kodyBledowWystapily & 32768) > 0)
                if ((kodyBledowPo & 32768) > 0)
                    trescRekordu.Append("P/");
                else
                    trescRekordu.Append("U/");

            // Removes the trailing "/"; kodyBledowWystapily must have at least one of the 16 bits
            // set, since an empty builder makes Remove get index -1 and throw
            // ArgumentOutOfRangeException.
            return trescRekordu.Remove(trescRekordu.Length - 1, 1).ToString();
        }

        /// <summary>
        /// Like AnalizaMaskiKoduBledu, but it covers 17 bits up to 65536, separates codes with
        /// commas and lets a filter hide some codes. It refills the same shared kodyZdarzenOpis.
        /// </summary>
        public static string AnalizaMaskiKodowZdarzen(int mask, byte filtr)
        {
            StringBuilder trescRekordu = new StringBuilder();
            if (kodyZdarzenOpis == null)
                kodyZdarzenOpis = new StringBuilder();
            else
                kodyZdarzenOpis.Remove(0, kodyZdarzenOpis.Length);
            // Any non-zero filtr keeps only codes 4, 8, 128, 256 and 512; mask 129 gives "1,128"
            // with filtr 0 and "128" with filtr 1.
            if ((mask & 1) > 0 && filtr == 0)
            {
                trescRekordu.Append("1,"); kodyZdarzenOpis.AppendLine("1- Przekroczenie temperatury otoczenia; ");
            }
            if ((mask & 2) > 0 && filtr == 0)
            {
                trescRekordu.Append("2,"); kodyZdarzenOpis.AppendLine("2- Ustąpienie przekroczenia temperatury otoczenia; ");
            }
            if ((mask & 4) > 0)
            {
                trescRekordu.Append("4,"); kodyZdarzenOpis.AppendLine("4- Zablokowanie zapisu do FLASH; ");
            }
            if ((mask & 8) > 0)
            {
                trescRekordu.Append("8,"); kodyZdarzenOpis.AppendLine("8- Odblokowanie zapisu do FLASH; ");
            }
            if ((mask & 16) > 0 && filtr == 0)
            {
                trescRekordu.Append("16,"); kodyZdarzenOpis.AppendLine("16- Błąd komunikacji z pamięcią zewnętrzną; ");
            }
            if ((mask & 32) > 0 && filtr == 0)
            {
                trescRekordu.Append("32,"); kodyZdarzenOpis.AppendLine("32- Błąd zapisu pamięci zewnętrznej; ");
            }
            if ((mask & 64) > 0 && filtr == 0)
            {
                trescRekordu.Append("64,"); kodyZdarzenOpis.AppendLine("64- Błąd zapisu pamięci wewnętrznej; ");
            }
            if ((mask & 128) > 0)
            {
                trescRekordu.Append("128,"); kodyZdarzenOpis.AppendLine("128- Otwarcie pokrywy; ");
            }
            if ((mask & 256) > 0)
            {
                trescRekordu.Append("256,"); kodyZdarzenOpis.AppendLine("256- Zamknięcie pokrywy; ");
            }
            if ((mask & 512) > 0)
            {
                trescRekordu.Append("512,"); kodyZdarzenOpis.AppendLine("512- Aktywacja rejestracji awarii; ");
            }
            if ((mask & 1024) > 0 && filtr == 0)
            {
                trescRekordu.Append("1 024,"); kodyZdarzenOpis.AppendLine("1 024- Reset przelicznika: Pin RST; ");
            }
            if ((mask & 2048) > 0 && filtr == 0)
            {
                trescRekordu.Append("2 048,"); kodyZdarzenOpis.AppendLine("2 048- Reset przelicznika: POR; ");
            }
            if ((mask & 4096) > 0 && filtr == 0)
            {
                trescRekordu.Append("4 096,"); kodyZdarzenOpis.AppendLine("4 096- Reset przelicznika: Watchdog; ");
            }
            if ((mask & 8192) > 0 && filtr == 0)
            {
                trescRekordu.Append("8 192,"); kodyZdarzenOpis.AppendLine("8 192- Reset przelicznika: System; ");
            }
            if ((mask & 16384) > 0 && filtr == 0)
            {
                trescRekordu.Append("16 384,"); kodyZdarzenOpis.AppendLine("16 384- Dane resetowe odzyskane; ");
            }
            if ((mask & 32768) > 0 && filtr == 0)
            {
                trescRekordu.Append("32 768,"); kodyZdarzenOpis.AppendLine("32 768- Brak poprawnych danych resetowych; ");
            }
            if ((mask & 65536) > 0 && filtr == 0)
            {
                trescRekordu.Append("65 536,"); kodyZdarzenOpis.AppendLine("65 536- Utrata integralności podstawowych rejestrów licznika; ");
            }
            // A mask whose set bits are all filtered out also yields "0" and the no-error
            // description.
            if (trescRekordu.Length == 0)
            {
                trescRekordu.Append("0"); kodyZdarzenOpis.Append("0- Brak błędów");
            }
            else
            {
                trescRekordu = trescRekordu.Remove(trescRekordu.Length - 1, 1);
                kodyZdarzenOpis = kodyZdarzenOpis.Remove(kodyZdarzenOpis.Length - 4, 4);
            }
            return trescRekordu.ToString();
        }

    }
}
