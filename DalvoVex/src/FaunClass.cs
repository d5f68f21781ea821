using DalvoVex.Bootstrapper;


namespace DalvoVex {
    /// <summary>
    /// Wyliczenie rodzajów archiwów
    /// </summary>
    public enum ArchiwaTyp : int {
        /// <summary>
        /// Zmian konfiguracji metrologicznej obiegu
        /// </summary>
        ZmianKonfMetro = 0,
        /// <summary>
        /// Zmian konfiguracji użytkownika obiegu
        /// </summary>
        ZmianKonfUzytk = 1,
        /// <summary>
        /// Awarii
        /// </summary>
        Awarii = 2,
        /// <summary>
        /// Archiwum zdarzeń
        /// </summary>
        Zdarzen = 3,
        /// <summary>
        /// Archiwum rozliczeniowe
        /// </summary>
        Rozliczeniowe = 4,
        /// <summary>
        /// Archiwum rocznee
        /// </summary>
        Roczne = 5,
        /// <summary>
        /// Archiwum miesięczne
        /// </summary>
        Miesieczne = 6,
        /// <summary>
        /// Archiwum dobowe
        /// </summary>
        Dobowe = 7,
        /// <summary>
        /// Archiwum godzinne
        /// </summary>
        Godzinne = 8,
        /// <summary>
        /// Archiwum minutowe
        /// </summary>
        Minutowe = 9,
        /// <summary>
        /// These values have no summary; they continue the numbering after Minutowe.
        /// </summary>
        Progowe1 = 10,
        Progowe2 = 11,
        statystyczne = 12,
    }

    /// <summary>
    /// Interface do odczytu archiwów przez komunikację szeregową lub ZigBee
    /// </summary>
    public interface IArchiwa {
        /// <summary>
        /// Odczyt okresu z archiwum okresowego
        /// </summary>
        /// <param name="od">Pierwszy rekord do odczytu</param>
        /// <param name="iDo">Ostatni rekord do odczytu. Ustawić na "-1" aby odczytywać więcej niż 255 pozycji</param>
        /// <param name="typArchiwum">Typ archiwum do odczytu okresu. Taki sam jak typ zadeklarowany wywołaniem metody "Typ".</param>
        int OdczytArchiwumOkresowego(int od, int iDo, byte typArchiwum);

        /// <summary>
        /// Analiza pojedynczego rekordu z archiwum okresowego
        /// </summary>
        /// <param name="nrRekordu">Indeks rekordu do analizy</param>
        /// <param name="typArchiwum">Typ archiwum do analizy. Taki sam jak typ zadeklarowany wywołaniem metody "Typ".</param>
        int AnalizaRekorduArchiwumOkresowego(int nrRekordu, byte typArchiwum);


        /// <summary>
        /// Zamyka połączenie z urządzeniem
        /// </summary>
        /// <returns>ErrNone - operacja zakończona sukcesem</returns>
        int Zamknij();

        /// <summary>
        /// Sortowanie rekordów w archiwum awarii
        /// </summary>
        int SortowanieArchAwarii();

        /// <summary>
        /// Odczyt czasu urządzenia.
        /// </summary>
        int OdczytCzasu(bool zamknaCom);

        /// <summary>
        /// Odczyt konfiguracji użytkownika obiegu
        /// </summary>
        /// <param name="nrObiegu">Nr obiegu w zakresie 1..4</param>
        int OdczytKonfiguracjiUzytkownikaObiegu(byte nrObiegu, bool zamknacCOM);

        /// <summary>
        /// Odczyt ilości rekordów w archiwach
        /// </summary>
        int OdczytIlosciRekordowArch(bool zamknacCom);

        /// <summary>
        /// Odczyt pojemności rekordów w archiwach
        /// </summary>
        int OdczytKonfiguracjiPojemnosciArchiwow(bool zamknacCOM);

        /// <summary>
        /// Odczyt zmian konfiguracji metrologicznej obiegu
        /// </summary>
        /// <param name="nrObiegu">Nr obiegu w zakresie 1..4</param>
        int OdczytKonfiguracjiMetrologicznejObiegu(byte nrObiegu, bool zamknacCOM);

        /// <summary>
        /// Odczyt pojedynczego rekordu z dowolnego archiwum
        /// </summary>
        /// <param name="nrRekordu">Indeks odczytywanego rekordu</param>
        int OdczytRekorduArch(int nrRekordu, bool zamknacCom);


        /// <summary>
        /// Ustawienie typu archiwum
        /// </summary>
        /// <param name="typ">Typ archiwum</param>
        void Typ(byte typ);

        /// <summary>
        /// Opis ostatniego błędu, jaki wystąpił w wywoływanych metodach
        /// </summary>
        string OstatniBlad { get;}

        /// <summary>
        /// Property informuje o ilości odczytanych rekordów
        /// </summary>
        int IloscOdczytanychRekordow { get; }

        //Deklaracje metod

        /// <summary>
        /// Ustawienie parametrów portu szeregowego
        /// </summary>
        /// <param name="nrPortu">Numer portu</param>
        /// <param name="predkosc">Prędkość</param>
        /// <param name="parzystosc">Bit parzystości</param>
        /// <param name="szyfrowanie">Szyfracja danych</param>
        void UstawPortCom(byte nrPortu, int predkosc, byte parzystosc, bool szyfrowanie, bool opto);


        /// <summary>
        /// Ustawienie czasu czekania na odpowiedź
        /// </summary>
        /// <param name="czasCzekaniaOdp">Czas czekania na odpowiedź</param>
        void UstawCzasCzekania(int czasCzekaniaOdp);

        /// <summary>
        /// Ustawienie trybu adresowania 
        /// </summary>
        /// <param name="adresowanie">Tryb adresowania: 0 - fizyczne, 1 - logiczne</param>
        /// <param name="adres1">Pierwszy bajt adresu</param>
        /// <param name="adres2">Drugi bajt adresu</param>
        /// <param name="adres3">Trzeci bajt adresu</param>
        /// <param name="adres4">Czwarty bajt adresu</param>
        void UstawAdresowanie(byte adresowanie, byte adres1, byte adres2, byte adres3, byte adres4);

        /// <summary>
        /// Ustawienie filtru kodów zdarzeń
        /// </summary>
        /// <param name="filtr">Filtr</param>
        void UstawFiltrKodowZdarzen(byte filtr);


        /// <summary>
        /// Reset liczników archiwów
        /// </summary>
        void CzyscRekordyAwarii();

        /// <summary>
        /// Ilość posortowanych rekordów
        /// </summary>
        int IloscRekordowAwariiSort { get; }

        /// <summary>
        /// Pobiera wartości wszystkich parametrów jako wartości numeryczne
        /// </summary>
        /// <remarks>Hex,  float,  int</remarks>
        int[] iRekord { get; }
        /// <summary>
        /// Konwersja parametrów do postaci czytelnej dla obsługi
        /// </summary>
        string[] sRekord();

        /// <summary>
        /// Pobiera rekord awarii. Rekord jest wynikiem operacji OdczytRekorduArch() dla typu archiwum 2
        /// </summary>
        /// <param name="nrRekordu">Podaje indeks odczytanego rekordu awarii (z zakresu od 0 do IloscRekordArch(ArchiwaTyp.Awarii)</param>
        string[] sRekordAwarii(int nrRekordu);

        /// <summary>
        /// Pobiera rekord awarii po posortowaniu kolejności rekordów w archiwum
        /// </summary>
        /// <param name="nrRekordu">Podaje indeks rekordu z zakresu od 0 do IloscRekordowAwariiSort</param>
        string[] sRekordAwariiSort(int nrRekordu);
        string[] sjRekord();
        string[] sjRekordAwarii(int nrRekordu);
        string[] snRekord();
    }

    /// <summary>
    /// Struktura zawierająca maksymalne ilości rekordów jakie mogą być zapisane w archiwach termomenetra.
    /// </summary>
    public struct MaksIloscRekordowArchiwum {
        /// <summary>
        /// Per-archive capacities; filled internally, so callers only receive them.
        /// </summary>
        internal int ZmianKonfMetrologicznej;

        internal int ZmianKonfUzytkownika;

        internal int Awarii;

        internal int Zdarzen;

        internal int Rozliczeniowego;

        internal int Rocznego;

        internal int Miesiecznego;

        internal int Dobowego;

        internal int Godzinnego;

        /// <summary>
        /// This and Taryfowego have no matching ArchiwaTyp name, so mapping by enum value cannot be
        /// assumed.
        /// </summary>
        internal int ZmiennyOkres;

        internal int Taryfowego;

    }
}
