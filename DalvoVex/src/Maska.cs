/*
 * Decodes the bit masks found in archive records and registers. UstawMaske turns a field-presence
 * mask into public boolean flags and adds up the record length in rozmiaRekordu, and PobierzMaske
 * packs the flags back into an int. AnalizaMaskiKodowZdarzen and AnalizaMaskiKoduBledu turn event
 * and error masks into short code lists and write longer text into the shared kodyOpis buffer,
 * which KodyOpis exposes. Because both analysis methods reuse that buffer, KodyOpis holds only the
 * text of the most recent call. Base record sizes, both static and per instance, depend on
 * Archiwa.nrWersjiRozkazu.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DalvoVex
{
    /// <summary>
    /// Klasa obsługuje czytanie i sprawdzeniech kodów zawartych w archiwach i rejestrach
    /// </summary>
    public class Maska
    {
        #region properties
        /// <summary>
        /// Rozmiar rekordu rozliczeniowego
        /// </summary>
        internal static int RozmiaRekorduRozlicz
        {
            // The result depends only on the command version, not on any mask. Exactly 1 gives
            // 102, and any other value, including 0 or 2, gives 80.
            get
            {
                if (Archiwa.nrWersjiRozkazu == 1)
                    return 102;
                else
                    return 80;
            }
        }
        /// <summary>
        /// Rozmiar rekordu taryfowego
        /// </summary>
        internal static int RozmiaRekorduTaryf
        {
            // As with the settlement record, only nrWersjiRozkazu equal to 1 selects 49. Every
            // other version gets 45, whatever mask was set.
            get
            {
                if (Archiwa.nrWersjiRozkazu == 1)
                    return 49;
                else
                    return 45;
            }
            
        }
        /// <summary>
        /// Written only by UstawMaske. An object built with the parameterless constructor keeps 0
        /// here until UstawMaske runs. Changing the public flags afterwards does not update it.
        /// </summary>
        private int rozmiaRekordu;
        /// <summary>
        /// Rozmiar rekordu wyliczony na bazie informacji z maski
        /// </summary>
        public int RozmiaRekordu
        {
            get
            {
                return rozmiaRekordu;
            }
        }
        /// <summary>
        /// Opis kodów z ostatniej analizy maski
        /// </summary>
        public string KodyOpis
        {
            // kodyOpis is created only inside the two analysis methods. Reading this property
            // before either has run calls ToString on a null field and throws
            // NullReferenceException. The text belongs to whichever analysis ran last.
            get
            {
                return kodyOpis.ToString();
            }
        }
        #endregion
        #region fields
        /// <summary>
        /// bajt filtra 0 -czyta wszystkie kody, 1 - czyta tylko kody istotne
        /// </summary>
        public byte KodyZdarzenFiltr;
        /// <summary>
        /// maska pól rekordu
        /// </summary>
        public int maska;
        /// <summary>
        /// pole przechowujące kody
        /// </summary>
        private int kodyWartosci;
        /// <summary>
        /// zawiera kody opisowe
        /// </summary>
        private StringBuilder kodyOpis;
        #region poolsize
        // Chwilowe
        /// <summary>
        /// Obecność pola Moc Chwilowa
        /// </summary>
        public bool MocChwilowa = false;
        /// <summary>
        /// Obecność pola Przepływ Chwilowy
        /// </summary>
        public bool PrzeplywChwilowy = false;
        /// <summary>
        /// Obecność pola Temperatura Zasilania Chwilowa
        /// </summary>
        public bool TempZasChwilowa = false;
        /// <summary>
        /// Obecność pola Temperatura Powrotu Chwilowa
        /// </summary>
        public bool TempPowChwilowa = false;
        /// <summary>
        /// Obecność pola Temperatura Różnicy Chwilowa
        /// </summary>
        public bool TempRozChwilowa = false;
        // Średnie
        /// <summary>
        /// Obecność pola Moc Średnia
        /// </summary>
        public bool MocSr = false;
        /// <summary>
        /// Obecność pola Przepływ Średni
        /// </summary>
        public bool PrzeplywSr = false;
        /// <summary>
        /// Obecność pola Temperatura Zasilania Średnia
        /// </summary>
        public bool TempZasSr = false;
        /// <summary>
        /// Obecność pola Temperatura Powrotu Średnia
        /// </summary>
        public bool TempPowSr = false;
        /// <summary>
        /// Obecność pola Temperatura Różnicy Średnia
        /// </summary>
        public bool TempRozSr = false;
        // Maksymalne
        /// <summary>
        /// Obecność pola Moc Maksymalna
        /// </summary>
        public bool MocMaks = false;
        /// <summary>
        /// Obecność pola Przepływ Maksymalny
        /// </summary>
        public bool PrzeplywMaks = false;
        /// <summary>
        /// Obecność pola Temperatura Zasilania Maksymalna
        /// </summary>
        public bool TempZasMaks = false;
        /// <summary>
        /// Obecność pola Temperatura Powrotu Maksymalna
        /// </summary>
        public bool TempPowMaks = false;
        /// <summary>
        /// Obecność pola Temperatura Różnicy Maksymalna
        /// </summary>
        public bool TempRozMaks = false;
        // Minimalne
        /// <summary>
        /// Obecność pola Moc Minimalna
        /// </summary>
        public bool MocMin = false;
        /// <summary>
        /// Obecność pola Przepływ minimalny
        /// </summary>
        public bool PrzeplywMin = false;
        /// <summary>
        /// Obecność pola Temperatura Zasilania Minimalna
        /// </summary>
        public bool TempZasMin = false;
        /// <summary>
        /// Obecność pola Temperatura Powrotu Minimalna
        /// </summary>
        public bool TempPowMin = false;
        /// <summary>
        /// Obecność pola Temperatura Różnicy Minimalna
        /// </summary>
        public bool TempRozMin = false;
        #region energi
        /// <summary>
        /// Obecność pola Przyrost energii
        /// </summary>
        public bool PrzyrostEnergii = false;
        #endregion
        #endregion
        #endregion
        /// <summary>
        /// Leaves every presence flag false, maska at 0 and the record size at 0. Callers that need
        /// RozmiaRekordu must call UstawMaske, or use the other constructor.
        /// </summary>
        public Maska() 
        {
        }
        /// <summary>
        /// Walks bits 0x0001 to 0x8000 in ascending order. For each bit set in kodyBledowWystapily,
        /// it appends "P/" when the same bit is set in kodyBledowPo and "U/" otherwise. Code
        /// numbers are not written, so the n-th token matches the n-th set bit of
        /// kodyBledowWystapily, not a fixed bit position. Example: wystapily 0x0005 and po 0x0004
        /// give "U/" for bit 0 and "P/" for bit 2, which becomes "U/P".
        /// </summary>
        public string PojawienieUstapienieBleduAwarii(int kodyBledowPo, int kodyBledowWystapily)
        {
            // Bits cleared in kodyBledowWystapily add nothing, whatever kodyBledowPo holds in that
            // position.
            StringBuilder sb = new StringBuilder();
            if ((kodyBledowWystapily & 0x0001) > 0)
            {
                if ((kodyBledowPo & 0x0001) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0002) > 0)
            {
                if ((kodyBledowPo & 0x0002) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0004) > 0)
            {
                if ((kodyBledowPo & 0x0004) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0008) > 0)
            {
                if ((kodyBledowPo & 0x0008) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0010) > 0)
            {
                if ((kodyBledowPo & 0x0010) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0020) > 0)
            {
                if ((kodyBledowPo & 0x0020) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0040) > 0)
            {
                if ((kodyBledowPo & 0x0040) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0080) > 0)
            {
                if ((kodyBledowPo & 0x0080) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0100) > 0)
            {
                if ((kodyBledowPo & 0x0100) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0200) > 0)
            {
                if ((kodyBledowPo & 0x0200) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0400) > 0)
            {
                if ((kodyBledowPo & 0x0400) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x0800) > 0)
            {
                if ((kodyBledowPo & 0x0800) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x1000) > 0)
            {
                if ((kodyBledowPo & 0x1000) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x2000) > 0)
            {
                if ((kodyBledowPo & 0x2000) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            if ((kodyBledowWystapily & 0x4000) > 0)
            {
                if ((kodyBledowPo & 0x4000) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            // 0x8000 is the last bit tested. Higher bits of either argument never affect the
            // result.
            if ((kodyBledowWystapily & 0x8000) > 0)
            {
                if ((kodyBledowPo & 0x8000) > 0)
                    sb.Append("P/");
                else
                    sb.Append("U/");
            }
            // With no bit set in kodyBledowWystapily the result is an empty string. Otherwise only
            // the trailing slash is dropped, so the separators sit only between tokens.
            if (sb.Length == 0)
                return sb.ToString();
            return sb.Remove(sb.Length - 1, 1).ToString();
        }
        /// <summary>
        /// Tests 18 bits, from 0x0001 to 0x20000, and lists the set ones in ascending order as
        /// decimal values separated by commas. Values of four digits or more use a space as the
        /// thousands separator, as in "1 024". The mask is kept in kodyWartosci and a description
        /// line per code goes into kodyOpis. Example with filter 0: 0x0084 gives "4,128". A mask
        /// with no reportable bits gives "0".
        /// </summary>
        public string AnalizaMaskiKodowZdarzen(int maskaZdarzen)
        {
            StringBuilder sb = new StringBuilder();
            this.kodyWartosci = maskaZdarzen;
            // The shared buffer is cleared rather than replaced, so no text from an earlier event
            // or error analysis is left in it.
            if (kodyOpis == null)
                kodyOpis = new StringBuilder();
            else
                kodyOpis.Remove(0, kodyOpis.Length);
            // Codes tested together with KodyZdarzenFiltr == 0 show up only when the filter is 0.
            // Any nonzero filter value hides them. Only 0x0004, 0x0008, 0x0080, 0x0100 and 0x0200
            // are reported regardless of the filter. Example: mask 0x0401 with filter 1 reports
            // nothing and ends as "0".
            if ((maskaZdarzen & 0x0001) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("1,");
                kodyOpis.AppendLine("1- Przekroczenie temperatury otoczenia; ");
            }
            if ((maskaZdarzen & 0x0002) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("2,");
                kodyOpis.AppendLine("2- Ustąpienie przekroczenia temperatury otoczenia; ");
            }
            // This code has no filter condition, so it is reported for any KodyZdarzenFiltr value.
            if ((maskaZdarzen & 0x0004) > 0)
            {
                sb.Append("4,");
                kodyOpis.AppendLine("4- Zablokowanie zapisu do FLASH; ");
            }
            if ((maskaZdarzen & 0x0008) > 0)
            {
                sb.Append("8,");
                kodyOpis.AppendLine("8- Odblokowanie zapisu do FLASH; ");
            }
            if ((maskaZdarzen & 0x0010) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("16,");
                kodyOpis.AppendLine("16- Błąd komunikacji z pamięcią zewnętrzną; ");
            }
            if ((maskaZdarzen & 0x0020) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("32,");
                kodyOpis.AppendLine("32- Błąd zapisu pamięci zewnętrznej; ");
            }
            if ((maskaZdarzen & 0x0040) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("64,");
                kodyOpis.AppendLine("64- Błąd zapisu pamięci wewnętrznej; ");
            }
            if ((maskaZdarzen & 0x0080) > 0)
            {
                sb.Append("128,");
                kodyOpis.AppendLine("128- Otwarcie pokrywy; ");
            }
            if ((maskaZdarzen & 0x0100) > 0)
            {
                sb.Append("256,");
                kodyOpis.AppendLine("256- Zamknięcie pokrywy; ");
            }
            if ((maskaZdarzen & 0x0200) > 0)
            {
                sb.Append("512,");
                kodyOpis.AppendLine("512- Aktywacja rejestracji awarii; ");
            }
            if ((maskaZdarzen & 0x0400) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("1 024,");
                kodyOpis.AppendLine("1 024- Reset przelicznika: Pin RST; ");
            }
            if ((maskaZdarzen & 0x0800) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("2 048,");
                kodyOpis.AppendLine("2 048- Reset przelicznika: POR; ");
            }
            if ((maskaZdarzen & 0x1000) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("4 096,");
                kodyOpis.AppendLine("4 096- Reset przelicznika: Watchdog; ");
            }
            if ((maskaZdarzen & 0x2000) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("8 192,");
                kodyOpis.AppendLine("8 192- Reset przelicznika: System; ");
            }
            if ((maskaZdarzen & 0x4000) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("16 384,");
                kodyOpis.AppendLine("16 384- Dane resetowe odzyskane; ");
            }
            if ((maskaZdarzen & 0x8000) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("32 768,");
                kodyOpis.AppendLine("32 768- Brak poprawnych danych resetowych; ");
            }
            // The bits from here up reach past 16 bits. The error analysis and
            // PojawienieUstapienieBleduAwarii never test these positions.
            if ((maskaZdarzen & 0x10000) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("65 536,");
                kodyOpis.AppendLine("65 536- Utrata integralności podstawowych rejestrów licznika; ");
            }
            if ((maskaZdarzen & 0x20000) > 0 && this.KodyZdarzenFiltr == 0)
            {
                sb.Append("131 072,");
                kodyOpis.AppendLine("131 072- depasywacja baterii podtrzymującej; ");
            }
            // Reached also when set bits exist but the filter suppressed them all. The "0- Brak
            // błędów" text is added with Append, so unlike the code lines it has no line break to
            // trim.
            if (sb.Length == 0)
            {
                sb.Append("0");
                kodyOpis.Append("0- Brak błędów");
            }
            else
            {
                // Drops the trailing comma left by the last appended code.
                sb = sb.Remove(sb.Length - 1, 1);
                // Drops the trailing "; " plus the line break of the last AppendLine.
                kodyOpis = kodyOpis.Remove(kodyOpis.Length - 2 - Environment.NewLine.Length, 2 + Environment.NewLine.Length);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Same pattern as the event analysis, but with 16 bits from 0x0001 to 0x8000, no filter,
        /// and "/" as the separator. Example: 0x0006 gives "2/4" and two description lines. 0 gives
        /// "0" with the no-error text. Bits above 0x8000 are ignored in both outputs, though the
        /// whole mask is stored in kodyWartosci.
        /// </summary>
        public string AnalizaMaskiKoduBledu(int mask)
        {
            StringBuilder sb = new StringBuilder();
            // Shares the buffer with AnalizaMaskiKodowZdarzen, so this call overwrites any event
            // description produced before it.
            if (this.kodyOpis == null)
                this.kodyOpis = new StringBuilder();
            else
                kodyOpis.Remove(0, kodyOpis.Length);
            this.kodyWartosci = mask;
            if ((mask & 0x0001) > 0)
            {
                sb.Append("1/");
                kodyOpis.AppendLine("1- Wystąpienie wycieku długotrwałego; ");
            }
            if ((mask & 0x0002) > 0)
            {
                sb.Append("2/");
                kodyOpis.AppendLine("2- Brak przepływu; ");
            }
            if ((mask & 0x0004) > 0)
            {
                sb.Append("4/");
                kodyOpis.AppendLine("4- Temp. zas. poza zakresem / defekt czujnika; ");
            }
            if ((mask & 0x0008) > 0)
            {
                sb.Append("8/");
                kodyOpis.AppendLine("8- Temp. pow. poza zakresem / defekt czujnika; ");
            }
            if ((mask & 0x0010) > 0)
            {
                sb.Append("16/");
                kodyOpis.AppendLine("16- Zamienienie czujnika lub ujemna różnica temp.; ");
            }
            if ((mask & 0x0020) > 0)
            {
                sb.Append("32/");
                kodyOpis.AppendLine("32- Przekroczenie przepływu maks.; ");
            }
            if ((mask & 0x0040) > 0)
            {
                sb.Append("64/");
                kodyOpis.AppendLine("64- Niski poziom napięcia baterii lub zanik zasilania; ");
            }
            if ((mask & 0x0080) > 0)
            {
                sb.Append("128/");
                kodyOpis.AppendLine("128- Niski poziom napięcia baterii podtrzymującej; ");
            }
            if ((mask & 0x0100) > 0)
            {
                sb.Append("256/");
                kodyOpis.AppendLine("256- Alarm na wejściu dodatkowym; ");
            }
            if ((mask & 0x0200) > 0)
            {
                sb.Append("512/");
                kodyOpis.AppendLine("512- Nieprawidłowy kierunek przepływu; ");
            }
            if ((mask & 0x0400) > 0)
            {
                sb.Append("1 024/");
                kodyOpis.AppendLine("1 024- Zapowietrzenie przepływomierza; ");
            }
            if ((mask & 0x0800) > 0)
            {
                sb.Append("2 048/");
                kodyOpis.AppendLine("2 048- Uszkodzenie sondy lub przewodu przepływomierza; ");
            }
            if ((mask & 0x1000) > 0)
            {
                sb.Append("4 096/");
                kodyOpis.AppendLine("4 096- Błąd komunikacji z przetwornikiem przepływu; ");
            }
            if ((mask & 0x2000) > 0)
            {
                sb.Append("8 192/");
                kodyOpis.AppendLine("8 192- Wystąpienie wycieku szybkiego; ");
            }
            if ((mask & 0x4000) > 0)
            {
                sb.Append("16 384/");
                kodyOpis.AppendLine("16 384- Nieprawidłowa konf. lub brak modułu 1; ");
            }
            if ((mask & 0x8000) > 0)
            {
                sb.Append("32 768/");
                kodyOpis.AppendLine("32 768- Nieprawidłowa konf. lub brak modułu 2; ");
            }
            // With no bit set among the 16 tested, the list is "0" and the description has no
            // trailing line break to remove.
            if (sb.Length == 0)
            {
                sb.Append("0");
                kodyOpis.Append("0- Brak błędów");
            }
            else
            {
                // Removes the trailing slash so the separators stand only between codes.
                sb = sb.Remove(sb.Length - 1, 1);
                // Same trim as in the event analysis: "; " and the line break.
                kodyOpis = kodyOpis.Remove(kodyOpis.Length - 2 - Environment.NewLine.Length, 2 + Environment.NewLine.Length);
            }
            return sb.ToString();
        }
        #region contructors
        /// <summary>
        /// Konstruktor inicjalizujący pola maski
        /// </summary>
        /// <param name="mask">Maska wszystkich danych</param>
        /// <param name="typ">Typ archiwum</param>
        public Maska(int mask, ArchiwaTyp typ)
        {
            // Routing through UstawMaske means the flags, maska and RozmiaRekordu are all set
            // together and agree with each other from the start.
            this.UstawMaske(mask, typ);
        }
        #endregion
        /// <summary>
        /// Rebuilds the mask from the 21 flags, with the same bit for each field that UstawMaske
        /// reads, and overwrites the maska field. Bits above 0x100000 in an earlier mask are lost.
        /// The record size is not recalculated. Example: MocChwilowa and TempZasSr set give 1 + 128
        /// = 129.
        /// </summary>
        public int PobierzMaske()
        {
            this.maska = 0;
            if (MocChwilowa)
                maska++;
            if (PrzeplywChwilowy)
                maska += 2;
            if (TempZasChwilowa)
                maska += 4;
            if (TempPowChwilowa)
                maska += 8;
            if (TempRozChwilowa)
                maska += 16;
            if (MocSr)
                maska += 32;
            if (PrzeplywSr)
                maska += 64;
            if (TempZasSr)
                maska += 128;
            if (TempPowSr)
                maska += 256;
            if (TempRozSr)
                maska += 512;
            if (MocMaks)
                maska += 1024;
            if (PrzeplywMaks)
                maska += 2048;
            if (TempZasMaks)
                maska += 4096;
            if (TempPowMaks)
                maska += 8192;
            if (TempRozMaks)
                maska += 16384;
            if (MocMin)
                maska += 32768;
            if (PrzeplywMin)
                maska += 65536;
            if (TempZasMin)
                maska += 131072;
            if (TempPowMin)
                maska += 262144;
            if (TempRozMin)
                maska += 524288;
            if (PrzyrostEnergii)
                maska += 1048576;
            return this.maska;
        }
        /// <summary>
        /// Metoda ustanawia maskę danych rejestrów archiwum
        /// </summary>
        /// <param name="at">Typ archiwum</param>
        public void UstawMaske(int dane, ArchiwaTyp at)
        {
            // The base size covers the part of the record that does not depend on the mask. Within
            // each version, the settlement type is 4 smaller than any other type: 92 against 96
            // for version 1, and 70 against 74 otherwise.
            if (Archiwa.nrWersjiRozkazu == 1)
            {
                if (at == ArchiwaTyp.Rozliczeniowe)
                    this.rozmiaRekordu = 92;
                else
                    this.rozmiaRekordu = 96;
            }
            else
            {
                if (at == ArchiwaTyp.Rozliczeniowe)
                    this.rozmiaRekordu = 70;
                else
                    this.rozmiaRekordu = 74;
            }
            // Every flag is assigned in both branches, so a repeated call fully replaces earlier
            // state. Each of bits 0 to 9 adds 2, each of bits 10 to 19 adds 6, and bit 20 adds 14.
            // Example: a version other than 1, the settlement type and mask 0x0401 give 70 + 2 + 6
            // = 78. A full mask 0x1FFFFF adds 20 + 60 + 14 = 94, so version 1 settlement records
            // total 186.
            this.maska = dane;
            if ((maska & 0x0001) > 0)
            {
                MocChwilowa = true;
                this.rozmiaRekordu += 2;
            }
            else
                MocChwilowa = false;
            if ((maska & 0x0002) > 0)
            {
                PrzeplywChwilowy = true;
                this.rozmiaRekordu += 2;
            }
            else
                PrzeplywChwilowy = false;
            if ((maska & 0x0004) > 0)
            {
                TempZasChwilowa = true;
                this.rozmiaRekordu += 2;
            }
            else
                TempZasChwilowa = false;
            if ((maska & 0x0008) > 0)
            {
                TempPowChwilowa = true;
                this.rozmiaRekordu += 2;
            }
            else
                TempPowChwilowa = false;
            if ((maska & 0x0010) > 0)
            {
                TempRozChwilowa = true;
                this.rozmiaRekordu += 2;
            }
            else
                TempRozChwilowa = false;
            if ((maska & 0x0020) > 0)
            {
                MocSr = true;
                this.rozmiaRekordu += 2;
            }
            else
                MocSr = false;
            if ((maska & 0x0040) > 0)
            {
                PrzeplywSr = true;
                this.rozmiaRekordu += 2;
            }
            else
                PrzeplywSr = false;
            if ((maska & 0x0080) > 0)
            {
                TempZasSr = true;
                this.rozmiaRekordu += 2;
            }
            else
                TempZasSr = false;
            if ((maska & 0x0100) > 0)
            {
                TempPowSr = true;
                this.rozmiaRekordu += 2;
            }
            else
                TempPowSr = false;
            if ((maska & 0x0200) > 0)
            {
                TempRozSr = true;
                this.rozmiaRekordu += 2;
            }
            else
                TempRozSr = false;
            // From this bit through 0x80000, each present field adds 6 rather than 2.
            if ((maska & 0x0400) > 0)
            {
                MocMaks = true;
                this.rozmiaRekordu += 6;
            }
            else
                MocMaks = false;
            if ((maska & 0x0800) > 0)
            {
                PrzeplywMaks = true;
                this.rozmiaRekordu += 6;
            }
            else
                PrzeplywMaks = false;
            if ((maska & 0x1000) > 0)
            {
                TempZasMaks = true;
                this.rozmiaRekordu += 6;
            }
            else
                TempZasMaks = false;
            if ((maska & 0x2000) > 0)
            {
                TempPowMaks = true;
                this.rozmiaRekordu += 6;
            }
            else
                TempPowMaks = false;
            if ((maska & 0x4000) > 0)
            {
                TempRozMaks = true;
                this.rozmiaRekordu += 6;
            }
            else
                TempRozMaks = false;
            if ((maska & 0x8000) > 0)
            {
                MocMin = true;
                this.rozmiaRekordu += 6;
            }
            else
                MocMin = false;
            if ((maska & 0x10000) > 0)
            {
                PrzeplywMin = true;
                this.rozmiaRekordu += 6;
            }
            else
                PrzeplywMin = false;
            if ((maska & 0x20000) > 0)
            {
                TempZasMin = true;
                this.rozmiaRekordu += 6;
            }
            else
                TempZasMin = false;
            if ((maska & 0x40000) > 0)
            {
                TempPowMin = true;
                this.rozmiaRekordu += 6;
            }
            else
                TempPowMin = false;
            if ((maska & 0x80000) > 0)
            {
                TempRozMin = true;
                this.rozmiaRekordu += 6;
            }
            else
                TempRozMin = false;
            if ((maska & 0x100000) > 0)
            {
                // This field adds the largest amount, 14. Bits above 0x100000 are not tested, so
                // they change neither the flags nor the size.
                PrzyrostEnergii = true;
                this.rozmiaRekordu += 14;
            }
            else
                PrzyrostEnergii = false;
        }
    }
}
