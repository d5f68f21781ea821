/*
 * Holds every message shown during meter communication as a mutable string field, and fills the
 * fields in Polish or English. The constructors and Ustaw call one of two private filler methods,
 * and each overwrites the fields in place, so a caller holding the object sees the new language on
 * its next read. Strings already copied out keep their old text, because strings are immutable.
 * Range messages are assembled once by PozaZakresem from the current pozaZakresem word, so each
 * filler must set that word before building them. Blad formats a command and its values into
 * multi-line error text whenever it is called.
 */
using System;
using System.Linq;

namespace DalvoVex
{
    /// <summary>
    /// Holds the user-visible texts in one language; every field is refilled in place by Ustaw, so
    /// callers read fields after choosing a language.
    /// </summary>
    class Jezyk
    {
        /// <summary>
        /// Read and analysis errors for archives and metrology. The Polish texts end with a period
        /// and a space and the English ones end with neither, so anything appended directly to them
        /// reads differently in each language.
        /// </summary>
        internal String BladOdczytuMaksIlosciArchiwum;
        internal String BladOdczytuDanychOpcjonalnychArchiwum;
        internal String BladOdczytuKonfMetrologicznej;
        internal String BladAnalizyMaksIlosciArchiwum;
        internal String BladAnalizyDanychOpcjonalnychRekordu;
        internal String BladAnalizyKonfMetrologicznej;
        internal String BladAnalizyRekordu;
        /// <summary>
        /// Fields named zakres… here, and Zakres… further down, hold whole sentences built by
        /// PozaZakresem that name a parameter and its allowed range. The ones ending in Blad are
        /// fixed sentences with no range in them.
        /// </summary>
        internal String zakresPrzeplywZnamionowy;
        internal String zakresStalaImpulsu;
        internal String zakresStalaImpulsuBlad;
        /// <summary>
        /// bladZapisuDanych and bladOdczytuParametrow sit among the range texts but are plain
        /// sentences that take no range.
        /// </summary>
        internal String bladZapisuDanych;
        internal String bladOdczytuParametrow;
        internal String zakresDt;
        internal String zakresProgPomiaruChlodu;
        internal String zakresProgTaryfy;
        internal String zakresProgTaryfyTemp;
        internal String zakresOkresUsredniania;
        internal String zakresOkresMinutowych;
        internal String zakresPrzeplywMaks;
        internal String zakresCzasBrakuPrzeplywu;
        internal String zakresDTBrakuPrzeplywu;
        internal String zakresBrakPrzeplywu;
        internal String zakresNrModulu;
        internal String zakresPrzeplywZnamionowyBlad;
        /// <summary>
        /// These texts describe rules that relate two settings to each other rather than one value
        /// to a bound.
        /// </summary>
        internal String BladRozneNrWejscDodatkowychImpulsowych;
        internal String BladPoczatekZakresuMniejszyNizKoniecZakresu;
        internal String ZakresTempWyjsciaAnalogowego;
        internal String ZakresRoznicyTempWyjsciaAnalogowego;
        internal String ZakresMocyWyjsciaAnalogowego;
        internal String ZakresPrzeplywuWyjsciaAnalogowego;
        /// <summary>
        /// Bus address limits: LUMBUS 0 - 63 and MODBUS 1 - 247, the same in both languages.
        /// </summary>
        internal String ZakresAdresLumbus;
        internal String ZakresAdresModbus;
        internal String BladParametrWejsciowy;
        internal String PrzekroczoneIndeksy;
        /// <summary>
        /// Frame error texts, one per outcome of a reply check. The set includes BladBrak for the
        /// no-error case and BladNieznanyBlad, whose text names an unknown error code.
        /// </summary>
        internal String BladPolaInformacyjnego;
        internal String BladCrcNaglowka;
        internal String BladAdresowania;
        internal String BladAdresuRozgloszenia;
        internal String BladAdresuPierwotnego;
        internal String BladAdresuWtornego;
        internal String BladCrcDanych;
        internal String BladRozkazu;
        internal String BladBrak;
        internal String BladUprawnien;
        internal String BladFlash;
        internal String BladCrcRekordu;
        internal String BladZapisZablokowany;
        internal String BladNieznanyBlad;
        internal String BladCzesciowySukces;
        /// <summary>
        /// These two use the lowercase string alias but have the same type as the String fields.
        /// The second is a composite format string with {0} twice and {1} once, so it needs
        /// String.Format with two arguments; shown unformatted, its braces appear literally.
        /// </summary>
        internal string BladPredkoscDrugiegoModuluWiekszaOd9600;
        internal string BladPredkoscDrugiegoMOduluMniejszaOd9600;
        internal string BladTrybBootowaniaOpto;
        /// <summary>
        /// Messages for failures outside a frame: no reply, a reply without data, or too few
        /// parameters. zakonczonyPowodzeniem is the only one that starts lowercase in Polish.
        /// </summary>
        internal String brakOdpowiedzi;
        internal String brakDanych;
        internal String maloParametrow;
        internal String zakonczonyPowodzeniem;
        /// <summary>
        /// Labels for frame stages and for service commands such as calibration, tests, boot mode,
        /// error and record deletion, and export mode.
        /// </summary>
        internal String RamkaPytania;
        internal String RamkaPytaniaWyslana;
        internal String RamkaOdebrana;
        internal String RamkaOdebranaOk;
        internal String KodowanieRamki;
        internal String DekodowanieRamki;
        internal String WlaczenieKalibracjiUkladuTemp;
        internal String KalibracjaUkladuTemp; 
        internal String KalibracjaZegara;
        internal String TestPamieci;
        internal String TestPrzyciskow;
        internal String TestWlaczenie;
        internal String TestPrzyciskowOdczyt;
        internal String TestWylaczenie;
        internal String TrybBootowania;
        internal String WykrywanieAwarii;
        internal String KasowanieBledow;
        internal String TestMetrologii;
        internal String KasowanieRekordow;
        internal String AnalizaWspolna;
        internal String AktywacjaEksportu;
        internal String DeaktywacjaEksportu;
        /// <summary>
        /// Stays private because it is only the word spliced into range messages by PozaZakresem.
        /// </summary>
        private String pozaZakresem;
        /// <summary>
        /// Labels for results of the memory check and for the names of configuration changes.
        /// </summary>
        internal String Pozytywny;
        internal String BrakKomunikacjiPamieci;
        internal String NieznanaWartosc;
        internal String BladWyprowadzeniaPamieci;
        internal String ZmianKonfiguracjiUzytkownika;
        internal String ZmianKonfiguracjiMetrologicznej;
        /// <summary>
        /// Archive kind names. The Polish ones are adjective forms ending in -ego, apart from
        /// Zdarzen and Awarii, while the English ones are base forms.
        /// </summary>
        internal String Roczne;
        internal String Miesieczne;
        internal String Dobowe;
        internal String Godzinne;
        internal String Minutowe;
        internal String Rozliczeniowe;
        internal String Taryfowe;
        internal String Zdarzen;
        internal String Awarii;
        /// <summary>
        /// Labels for read operations. Most have a matching zapis/Zapis field below; the CRC,
        /// sensor, record count and calibration value reads have none.
        /// </summary>
        internal String odczytDanychFabrycznych;
        internal String odczytMetrologii;
        internal String odczytKonfiguracjiUzytkownika;
        internal String odczytCzasuArchiwow;
        internal String odczytPojemnosciArchiwow;
        internal String odczytWykrywaniaAwarii;
        internal String odczytCzasu;
        internal String odczytModulow;
        internal String OdczytSieciOpto;
        internal String OdczytIlosciRekordow;
        internal String OdczytUkladuTemperatury;
        internal String OdczytUkladuTemperaturyWielopunktowej;
        internal String OdczytZPliku;
        internal String OdczytUkladuTemperaturyKalibracji;
        internal String OdczytWyswietlania;
        internal String OdczytKorektyZegara;
        internal String OdczytCzujnikow;
        internal String OdczytZasilania;
        internal String OdczytCRCProgramu;
        internal String OdczytTrybuEksportowego;
        internal String OdczytWejsciaImpulsowego;
        /// <summary>
        /// Labels for write operations, including some with no read counterpart, such as the
        /// converter register and the cipher key.
        /// </summary>
        internal String zapisMetrologii;
        internal String zapisWejsciaImpulsowego;
        internal String zapisKonfiguracjiUzytkownika;
        internal String zapisDanychFabrycznych;
        internal String zapisCzasuArchiwow;
        internal String zapisPojemnosciArchiwow;
        internal String zapisWykrywaniaAwarii;
        internal String zapisCzasu;
        internal String zapisRejestruPrzelicznika;
        internal String zapisModulow;
        internal String ZapisSieciOpto;
        internal String ZapisUkladuTemperatury;
        internal String ZapisUkladuTemperaturyWielopunktowej;
        internal String ZapisDoPliku;
        internal String ZapisWyswietlania;
        internal String ZapisKorektyZegara;
        internal String ZapisZasilania;
        internal String ZapisKluczaKrypto;
        internal String ZapisTrybuEksportu;
        /// <summary>
        /// Label for timed opto activation. The text gives no duration and points to the opto
        /// activity settings instead.
        /// </summary>
        internal String AktywacjaOptoNaOkreslonyCzas;

        /// <summary>
        /// Defaults to Polish so every text field is filled even when no language is chosen.
        /// </summary>
        public Jezyk()
        {
            // UstawPolski is called directly rather than through Ustaw, so no language code is
            // compared here.
            UstawPolski();
        }
        /// <summary>
        /// With a code other than "pl" or "en" nothing is assigned and all texts stay null.
        /// </summary>
        public Jezyk(string jezyk)
        {
            // Unlike the parameterless constructor, this one goes through Ustaw's code check, so
            // new Jezyk("PL") leaves every field null.
            Ustaw(jezyk);
        }

        /// <summary>
        /// Only the exact lowercase codes "pl" and "en" switch language; any other value keeps the
        /// texts already loaded.
        /// </summary>
        public void Ustaw(String jezyk)
        {
            // The comparison is ordinal and case-sensitive. "pl" and "en" match, while "PL",
            // "en-US" or null match nothing and the method returns without error, because string
            // == treats null as an ordinary unequal value.
            if (jezyk == "pl")
                UstawPolski();
            else if (jezyk == "en")
                UstawAngielski();
        }

        /// <summary>
        /// Assigns the Polish text of every field. The range messages are built only after
        /// pozaZakresem holds the Polish word.
        /// </summary>
        private void UstawPolski()
        {
            // Each language method must assign every field it wants shown; a field one method
            // skips keeps the other language's text after a switch, or stays null.
            BladTrybBootowaniaOpto = "Sprawdź czy optozłącze jest obudzone";

            //Błędy odczytu i analizy danych z liczników
            BladOdczytuMaksIlosciArchiwum ="Błąd odczytu maksymalnej ilości rekordów w archiwum. ";
		    // The trailing period and space in each of these texts is part of the text; Blad and
		    // other concatenations keep it.
		    BladOdczytuDanychOpcjonalnychArchiwum ="Błąd odczytu danych opcjonalnych w archiwum. ";
		    BladOdczytuKonfMetrologicznej ="Błąd odczytu konfiguracji metrologicznej. ";
		    BladAnalizyMaksIlosciArchiwum ="Błąd analizy maksymalnej ilości rekordów w archiwum. ";
		    BladAnalizyDanychOpcjonalnychRekordu ="Błąd analizy danych opcjonalnych w rekordzie archiwum. ";
		    BladAnalizyKonfMetrologicznej ="Błąd analizy konfiguracji metrologicznej. ";
		    BladAnalizyRekordu ="Błąd analizy rekordu danych. ";

            // pozaZakresem is set just below, before the first PozaZakresem call. Moving any range
            // assignment above it would splice in the previous language's word, or no word at all
            // on a first fill, since concatenating null adds nothing.
            BladParametrWejsciowy = "Błędny parametr wejściowy";
            //Parametry używane w sygnalizacji błędów parametrów
            pozaZakresem = "poza zakresem";

            // Builds the message "parameter out of range (range)", e.g. "Przepływ znamionowy poza
            // zakresem (0 - 6553.5)".
            zakresPrzeplywZnamionowy	= PozaZakresem("Przepływ znamionowy",		        "0 - 6553.5");
		    // A fixed sentence ending in an exclamation mark with no range, unlike the built
		    // message on the previous line.
		    zakresPrzeplywZnamionowyBlad = "Przepływ znamionowy poza zakresem!";
		    // The range text uses a comma as its decimal separator, unlike the dot used in the
		    // other ranges.
		    zakresStalaImpulsu	        = PozaZakresem("Stała impulsu",			        "0 - 21465678,98");
		    zakresStalaImpulsuBlad		= "Stała impulsowania poza zakresem!";
		    bladZapisuDanych			= "Wystąpił błąd podczas zapisu danych w liczniku";
		    bladOdczytuParametrow		= "Problem z odczytem niezbędnych parametrów";
		    // The unit is plain text inside the range string. For example, this yields "Różnica
		    // temperatur (DT) poza zakresem (0.1 - 3.0 C)".
		    zakresDt            		= PozaZakresem("Różnica temperatur (DT)",	        "0.1 - 3.0 C"); 
		    zakresProgPomiaruChlodu    = PozaZakresem("Próg pomiaru chłodu",		        "1 - 30 C"); 
		    // zakresProgTaryfy and zakresProgTaryfyTemp share the parameter name. They differ only
		    // in the range: 0 - 65535 with no unit, and 1 - 180 C.
		    zakresProgTaryfy       	= PozaZakresem("Próg taryfy",				        "0 - 65535"); 
		    zakresProgTaryfyTemp   	= PozaZakresem("Próg taryfy",				        "1 - 180 C"); 
		    zakresOkresUsredniania 	= PozaZakresem("Okres uśredniania",		            "1 - 1440min."); 
		    zakresOkresMinutowych  	= PozaZakresem("Okres zapisu danych miniutowych",	"1 - 2016min"); 
		    // Spaces inside numbers, as in 6 553.5 here and 60 000 below, are copied unchanged by
		    // PozaZakresem and appear in the message.
		    zakresPrzeplywMaks     	= PozaZakresem("Przepływ maksymalny",		        "1.5 - 6 553.5 m3/h"); 
		    zakresCzasBrakuPrzeplywu= PozaZakresem("Czas do wykrycia błędu braku przepływu","1 - 24 h"); 
		    zakresDTBrakuPrzeplywu = PozaZakresem("Różnica temperatury do wykrycia błędu braku przepływu", "1 - 175 C");
		    zakresBrakPrzeplywu    = PozaZakresem("Przepływ do błędu braku przepływu","1 - 60 000 dm3/h"); 
		    zakresNrModulu         = PozaZakresem("Numer modułu dodatkowego",		     	"1 - 2"); 

		    // Each of these two rules relates two settings, so the texts are plain sentences with
		    // no range part.
		    BladRozneNrWejscDodatkowychImpulsowych	    = "Nr wejścia dodatkowego z Wejścia imp. 1. musi być różny od Nr wejścia dodatkowego z Wejścia imp. 2."; 
		    BladPoczatekZakresuMniejszyNizKoniecZakresu = "Początek zakresu musi być mniejszy od końca zakresu przy wyjściu analogowym"; 
		    // Analog output limits. The temperature range 1 - 180 C matches the tariff temperature
		    // threshold, and the difference range 1 - 175 C matches the no-flow temperature
		    // threshold.
		    ZakresTempWyjsciaAnalogowego	    = PozaZakresem("Temperatura wyjścia analogowego",		        "1 - 180 C"); 
		    ZakresRoznicyTempWyjsciaAnalogowego = PozaZakresem("Różnica temperatur wyjścia analogowego",	    "1 - 175 C"); 
		    ZakresMocyWyjsciaAnalogowego	    = PozaZakresem("Moc wyjścia analogowego",				        "0 - 6553.5"); 
		    // This range differs from the English text, which states 0 - 3000.
		    ZakresPrzeplywuWyjsciaAnalogowego   = PozaZakresem("Przepływ wyjścia analogowego",				    "0 - 65.535"); 
		    ZakresAdresLumbus	                = PozaZakresem("Adres LUMBUS",		                            "0 - 63"); 
		    ZakresAdresModbus		            = PozaZakresem("Adres MODBUS",		                            "1 - 247"); 

		    PrzekroczoneIndeksy					= "Przekroczone indeksy"; 

            //Parametry używane w sygnalizacji błędów ramki
            BladPolaInformacyjnego = "Niepoprawne dane w polu informacyjnym w ramce odpowiedzi";
            // Header CRC and data CRC have separate texts, so a reply check can report which part
            // failed.
            BladCrcNaglowka     = "Błąd CRC nagłowka";
            BladCrcDanych		= "Błąd CRC danych użytkownika";
            BladAdresowania	    = "Błąd rodzaju adresowania";                                   
            BladAdresuRozgloszenia="Błąd adresu rozgłoszenia";                               
            BladAdresuPierwotnego="Błąd adresu pierwotnego";                                
            BladAdresuWtornego	= "Błąd adresu wtórnego";                                    
            BladRozkazu         = "Niepoprawny kod rozkazu";                                    
            // BladBrak is a no-error text placed among the frame errors, so the set covers success
            // as well as failure.
            BladBrak			= "Brak błędu";                                              
            BladUprawnien		= "Brak uprawnień do funkcji rozkazu";                       
            BladFlash			= "Błąd zapisu do pamięci Flash";                            
            BladCrcRekordu		= "Błąd CRC rekordu";                                        
            BladZapisZablokowany="Błąd zablokowany zapis (błąd baterii etc.)";               
            BladNieznanyBlad	= "Nieznany kod błędu";                                      
            BladCzesciowySukces="Wykonano tylko część możliwą dla użytkownika (częściowy sukces)";
            // Both messages about module baud rate describe the 9600 b/s conflict between the two
            // additional modules.
            BladPredkoscDrugiegoModuluWiekszaOd9600 = "Nie można ustawić prędkości <= 9600 b/s dla danego modułu, gdy drugi moduł pracuje z prędkością większą niż 9600 b/s.";
            // Format string: {0} is the other module number and {1} the module being saved, to be
            // filled with String.Format.
            BladPredkoscDrugiegoMOduluMniejszaOd9600 = "Moduł nr {0} pracuje z prędkością <= 9600 b/s. Ustawienie prędkości większej niż 9600 b/s dla danego modułu powoduje konflikt. Zapis ustawień dla modułu {1} spowodował wyłączenie modułu {0}.";
            //Pozaramkowe parametry używane w sygnalizacji błędów	
            brakOdpowiedzi	= "Brak odpowiedzi z licznika!"; 
            // The archive tests look for the opening words "Brak danych" of this text in
            // OstatniBlad after a missing record.
            brakDanych		= "Brak danych w odpowiedzi"; 
            maloParametrow	= "Za mało parametrów wejściowych"; 
            zakonczonyPowodzeniem		= "zakończony powodzeniem"; 

            //Strefa jawnego tekstu programu
            RamkaPytania	= "Ramka pytania"; 
            // Frame stage labels come in request and response pairs, with a separate label for a
            // response received successfully.
            RamkaPytaniaWyslana	= "Ramka pytania wysłana"; 
            RamkaOdebrana	= "Ramka odebrana"; 
            RamkaOdebranaOk	= "Ramka odpowiedzi odebrana pomyślnie"; 
            KodowanieRamki	= "Kodowanie ramki"; 
            DekodowanieRamki = "Dekodowanie ramki"; 
            WlaczenieKalibracjiUkladuTemp = "Włączenie trybu kalibracji układu pomiaru temp."; 
            KalibracjaUkladuTemp	 = "Kalibracja układu pomiaru temp."; 
            KalibracjaZegara		= "Kalibracja zegara"; 
            TestPamieci	            = "Test pamięci zewnętrznej"; 
            TestPrzyciskow	        = "Test przycisków mechanicznych/pojemnościowych"; 
            TestPrzyciskowOdczyt	= "Odczyt licznika przycisków"; 
            TestWlaczenie	        = "Włączenie trybu testowania"; 
            TestWylaczenie	        = "Wyłączenie trybu testowania"; 
            TrybBootowania	        = "Uruchomienie trybu bootowania UC"; 
            WykrywanieAwarii		= "Wykrywanie awarii"; 
            KasowanieBledow  		= "Kasowanie kodu błędów"; 
            TestMetrologii			= "Tryb testowania metrologii"; 
            KasowanieRekordow		= "Kasowanie rekordów archiwum"; 
            AnalizaWspolna			= "Analiza wspólna"; 
            // The English method assigns this text last in its body; the Polish one assigns it
            // here.
            AktywacjaOptoNaOkreslonyCzas = "Aktywacja opto na czas określony w ustawieniach aktywności opto."; 

            // An activate and deactivate pair; the combined write label is ZapisTrybuEksportu
            // below.
            AktywacjaEksportu			= "Aktywacja trybu eksportu"; 
            DeaktywacjaEksportu			= "Deaktywacja trybu eksportu"; 

            // The Polish word, and "Ok" in English, is the positive counterpart to the memory
            // failure texts that follow.
            Pozytywny					= "Pozytywny"; 
            BrakKomunikacjiPamieci		= "Brak komunikacji lub błąd ID pamięci"; 
            NieznanaWartosc			= "Nieznana wartość"; 
            BladWyprowadzeniaPamieci	= "Błąd wyprowadzenia WP pamięci"; 
            ZmianKonfiguracjiUzytkownika		= "Zmian konfiguracji użytkownika"; 
            ZmianKonfiguracjiMetrologicznej	= "Zmian konfiguracji metrologicznej"; 

            Roczne			= "Rocznego"; 
            Miesieczne		= "Miesięcznego"; 
            Dobowe			= "Dobowego"; 
            Godzinne		= "Godzinnego"; 
            Minutowe		= "Minutowego"; 
            Rozliczeniowe		= "Rozliczeniowego"; 
            Taryfowe		= "Taryfowego"; 
            Awarii			= "Awarii"; 
            Zdarzen			= "Zdarzeń"; 

	        // Read labels in the same order as the field declarations, which makes it easier to
	        // check that none is skipped.
	        odczytDanychFabrycznych				= "Odczyt danych fabrycznych"; 
	        odczytMetrologii					= "Odczyt konfiguracji metrologicznej"; 
	        odczytKonfiguracjiUzytkownika		= "Odczyt konfiguracji użytkownika"; 
	        odczytCzasuArchiwow					= "Odczyt czasu archiwow"; 
	        odczytPojemnosciArchiwow			= "Odczyt pojemności archiwów"; 
	        odczytWykrywaniaAwarii				= "Odczyt wykrywania awarii"; 
	        odczytCzasu							= "Odczyt czasu"; 
	        odczytModulow						= "Odczyt modułu"; 
            OdczytSieciOpto						= "Odczyt sieci i optozłącza"; 
            OdczytIlosciRekordow				= "Odczyt ilości rekordów w archiwum"; 
	        OdczytUkladuTemperatury				= "Odczyt konfiguracji i danych kalibracyjnych układu pomiaru temperatury"; 
            // The multipoint calibration is read to a file and written from one, alongside the
            // generic OdczytZPliku and ZapisDoPliku labels.
            OdczytUkladuTemperaturyWielopunktowej = "Odczyt kalibracji wielopunktowej układu pomiaru temperatury do pliku"; 
            OdczytZPliku                        = "Odczyt danych z pliku";
            OdczytUkladuTemperaturyKalibracji	= "Odczyt wartości kalibracyjnych układu pomiaru temp."; 
	        OdczytWyswietlania					= "Odczyt wyświetlania"; 
	        OdczytKorektyZegara					= "Odczyt korekty zegara"; 
	        OdczytCzujnikow						= "Odczyt stanu czujników: otwarcia obudowy i zworek"; 
	        OdczytZasilania						= "Odczyt zasilania"; 
	        OdczytCRCProgramu					= "Odczyt CRC16 programu"; 
	        OdczytTrybuEksportowego				= "Odczyt stanu trybu eksportowego"; 
	        OdczytWejsciaImpulsowego			= "Odczyt wejścia impulsowego"; 

	        // In Polish zapisMetrologii names the calculator and flow converter configuration; the
	        // English text calls it the primary configuration.
	        zapisMetrologii						= "Zapis konfiguracji przelicznika i przetwornika przepływu"; 
	        zapisWejsciaImpulsowego				= "Zapis wejścia impulsowego"; 
	        zapisKonfiguracjiUzytkownika		= "Zapis konfiguracji użytkownika"; 
	        zapisDanychFabrycznych				= "Zapis danych fabrycznych"; 
	        zapisCzasuArchiwow	                = "Zapis czasów archiwów"; 
	        zapisPojemnosciArchiwow				= "Zapis pojemności archiwów"; 
	        zapisWykrywaniaAwarii				= "Zapis wykrywania awarii"; 
	        zapisCzasu						    = "Zapis czasu"; 
	        zapisRejestruPrzelicznika	        = "Zapis rejestru przelicznika"; 
	        zapisModulow					    = "Zapis modułu dodatkowego"; 
	        ZapisSieciOpto					    = "Zapis sieci i optozłącza"; 
	        ZapisUkladuTemperatury				= " Zapis konfiguracji układu pomiaru temperatury"; 
            ZapisUkladuTemperaturyWielopunktowej= "Zapis kalibracji wielopunktowej układu pomiaru temperatury z pliku"; 
            ZapisDoPliku                        = "Zapis do pliku";
            ZapisWyswietlania					= "Zapis wyświetlania"; 
	        ZapisKorektyZegara					= "Zapis korekty zegara"; 
	        ZapisZasilania						= "Zapis zasilania"; 
	        ZapisKluczaKrypto					= "Zapis klucza kryptograficznego"; 

            ZapisTrybuEksportu                  = "Aktywacja / Deaktywacja trybu eksportu";

        }
        /// <summary>
        /// Joins with single spaces and wraps the range in parentheses; the result is fixed at the
        /// time of the call, so it must be rebuilt after pozaZakresem changes.
        /// </summary>
        internal String PozaZakresem(String parametr, String zakres)
        {
            // Example: with Polish loaded, PozaZakresem("Adres MODBUS", "1 - 247") returns "Adres
            // MODBUS poza zakresem (1 - 247)". With English loaded, the word "out of range" takes
            // the place of "poza zakresem".
            return parametr + " " + pozaZakresem + " (" + zakres + ")";
        }
        /// <summary>
        /// Puts the command on one line and the value on the next, with a colon and a line feed
        /// between them.
        /// </summary>
        internal String Blad(String polecenie, String wartosc)
	    {
		    // Example: Blad("Odczyt czasu", "Brak danych w odpowiedzi") returns "Odczyt czasu: ",
		    // a line feed, then the value. The space before the line feed is part of the result.
		    return polecenie + ": \n" + wartosc;
	    }
        /// <summary>
        /// Same layout as the two-argument form, with a second value on a third line.
        /// </summary>
        internal String Blad(String polecenie, String parametr1, String parametr2)
	    {
		    // Example: Blad("A", "B", "C") returns "A: ", "B: " and "C" on three lines, so the
		    // middle argument gets the same colon as the command.
		    return polecenie + ": \n" + parametr1 + ": \n" + parametr2;
	    }
        /// <summary>
        /// Must assign the same set of fields as UstawPolski so switching from Polish leaves no
        /// Polish text behind.
        /// </summary>
        private void UstawAngielski()
        {
            // Fields are filled in the same order as in the Polish method, so a field missing from
            // either can be found by reading both bodies side by side.
            BladTrybBootowaniaOpto = "Make sure the optointerface is awake!";

            //Błędy odczytu i analizy danych z liczników
            BladOdczytuMaksIlosciArchiwum = "Archive capacity read error";
            BladOdczytuDanychOpcjonalnychArchiwum = "Archive optional dataset read error";
            BladOdczytuKonfMetrologicznej = "Primary configuration read error";
            BladAnalizyMaksIlosciArchiwum = "Archive capacity analysis error";
            BladAnalizyDanychOpcjonalnychRekordu = "Archive optional dataset analysis error";
            BladAnalizyKonfMetrologicznej = "Primary configuration analysis error";
            BladAnalizyRekordu = "Record data analysis error";

            BladParametrWejsciowy = "Incorrect input parameter";
            //Parametry używane w sygnalizacji błędów parametrów
            pozaZakresem = "out of range";

            // pozaZakresem was switched to the English word just above, so every PozaZakresem call
            // from here on embeds it. For example, this gives "Nominal flow rate out of range (0 -
            // 6553.5)".
            zakresPrzeplywZnamionowy =  PozaZakresem("Nominal flow rate",               "0 - 6553.5");
            zakresPrzeplywZnamionowyBlad = "Nominal flow rate out of range!";
            // The range string is identical to the Polish one, comma included, so both languages
            // show the same number.
            zakresStalaImpulsu =        PozaZakresem("Pulse constant",                  "0 - 21465678,98");
            zakresStalaImpulsuBlad =    "Pulse constant out of range!";
            bladZapisuDanych =          "Error while saving configuration to the calculator";
            bladOdczytuParametrow =     "Unable to read important parameters";
            zakresDt =                  PozaZakresem("Temperature difference insensibility", "0.1 - 3.0 C");
            zakresProgPomiaruChlodu =   PozaZakresem("cooling measure threshold value",      "1 - 30 C");
            zakresProgTaryfy =          PozaZakresem("Tariff threshold",                     "0 - 65535"); 
            zakresProgTaryfyTemp =      PozaZakresem("Tariff threshold",                     "1 - 180 C");
            zakresOkresUsredniania =    PozaZakresem("Averaging period",                     "1 - 1440min."); 
            zakresOkresMinutowych =     PozaZakresem("Minute archive logging period",        "1 - 2016min");
            zakresPrzeplywMaks =        PozaZakresem("Maximum flow rate",                    "1.5 - 6 553.5 m3/h");
            zakresCzasBrakuPrzeplywu =  PozaZakresem("Time to detect no flow error",         "1 - 24 h");
            zakresDTBrakuPrzeplywu =    PozaZakresem("Temp.difference threshold to detect no flow error", "1 - 175 C");
            zakresBrakPrzeplywu =       PozaZakresem("Flow threshold to detect no flow error","1 - 60 000 dm3/h"); 
            zakresNrModulu =            PozaZakresem("Additional module no.",                "1 - 2"); 

            BladRozneNrWejscDodatkowychImpulsowych =    "Additional input no.setting should be different for input 1 and 2 of the module";
            BladPoczatekZakresuMniejszyNizKoniecZakresu = "Analog output start of the range must be smaller than end of the range";
            ZakresTempWyjsciaAnalogowego =              PozaZakresem("Analog module temperature",      "1 - 180 C"); 
            ZakresRoznicyTempWyjsciaAnalogowego =       PozaZakresem("Analog module temp. difference", "1 - 175 C"); 
            ZakresMocyWyjsciaAnalogowego	=           PozaZakresem("Analog module thermal power",    "0 - 6553.5"); 
            // This range differs from the Polish text, which states 0 - 65.535.
            ZakresPrzeplywuWyjsciaAnalogowego   =       PozaZakresem("Analog module flow",             "0 - 3000"); 
            ZakresAdresLumbus	                =       PozaZakresem("LUMBUS address",                 "0 - 63"); 
            ZakresAdresModbus		            =       PozaZakresem("MODBUS address",                 "1 - 247"); 

            PrzekroczoneIndeksy	= "Index out of range"; 

            //Parametry używane w sygnalizacji błędów ramki
            BladPolaInformacyjnego = "Incorrect value in frame header infromation field";
            BladCrcNaglowka     = "Incorrect frame header CRC";
            BladCrcDanych		= "Incorrect frame data CRC";
            BladAdresowania	    = "Incorrect addressing mode";                                   
            BladAdresuRozgloszenia="Incorrect broadcast address";                               
            BladAdresuPierwotnego="Incorrect primary address";                                
            BladAdresuWtornego	= "Incorrect enhanced address";                                    
            BladRozkazu         = "Iccorect command";                                    
            BladBrak			= "No error";                                              
            // The English permission text points to the jumper, which the Polish text does not
            // mention.
            BladUprawnien		= "No access for the commad (check the jumper)";                       
            BladFlash			= "Write to FLASH error";                            
            BladCrcRekordu		= "Incorrect record CRC";                                        
            BladZapisZablokowany= "Configuration saving locked (low battery)";               
            BladNieznanyBlad	= "Unknown error code";                                      
            BladCzesciowySukces= "Configuration partially saved (no full access for the command)";
            BladPredkoscDrugiegoModuluWiekszaOd9600 = "You can't set baud rate <= 9600b/s for actual modul while second works with baud rate more than 9600b/s.";
            // Same placeholder layout as the Polish text, with {0} twice and {1} once, so one
            // String.Format call with the same two arguments serves both languages.
            BladPredkoscDrugiegoMOduluMniejszaOd9600 = "Modul no {0} works with baud rate <= 9600b/s. Setup baud rate > 9600b/s for actual modul makes conflict. Setting save for {1} modul deactivate {0} modul.";
            //Pozaramkowe parametry używane w sygnalizacji błędów	
            brakOdpowiedzi	= "No response from the meter"; 
            // The English text names the missing data field and does not contain "Brak danych", so
            // a search for the Polish words finds nothing after a switch to English.
            brakDanych		= "Incorrect response format (frame with no data field)"; 
            maloParametrow	= "Too few input parameters"; 
            zakonczonyPowodzeniem		= "succesfull"; 

            //Strefa jawnego tekstu programu
            RamkaPytania	= "Request frame"; 
            RamkaPytaniaWyslana	= "Request frame sent"; 
            RamkaOdebrana	= "Response frame"; 
            RamkaOdebranaOk	= "Response frame Ok"; 
            KodowanieRamki	= "Frame cipher"; 
            DekodowanieRamki = "Frame decipher"; 
            WlaczenieKalibracjiUkladuTemp   = "Temp.measure circuit calibration mode enable"; 
            KalibracjaUkladuTemp	        = "Temp. Measure circuit calibration"; 
            KalibracjaZegara		        = "Clock quartz calibration"; 
            TestPamieci	                    = "External memory test"; 
            TestPrzyciskow	                = "Buttons test"; 
            TestPrzyciskowOdczyt	        = "Read the button presses counter"; 
            TestWlaczenie	                = "Test mode enable"; 
            TestWylaczenie	                = "Test mode disable"; 
            TrybBootowania	                = "UC boot mode start"; 
            WykrywanieAwarii		        = "Failures detection"; 
            KasowanieBledow  		        = "Error code delete"; 
            TestMetrologii			        = "Metrology test mode"; 
            KasowanieRekordow		        = "Erase archives"; 
            AnalizaWspolna			        = "Data analysis error"; 
            AktywacjaEksportu			= "Export mode activation"; 
            DeaktywacjaEksportu			= "Export mode deactivation"; 

            Pozytywny					= "Ok"; 
            BrakKomunikacjiPamieci		= "No communication or inccorect memory ID"; 
            NieznanaWartosc			    = "Uknown value"; 
            BladWyprowadzeniaPamieci	= "Incorrect state on memory WP pin"; 
            ZmianKonfiguracjiUzytkownika= "User configuration changes"; 
            ZmianKonfiguracjiMetrologicznej	= "Metrological configuration changes"; 

            Roczne			    = "Annual"; 
            Miesieczne		    = "Monthly"; 
            Dobowe			    = "Daily"; 
            Godzinne		    = "Hourly"; 
            Minutowe		    = "Minute"; 
            Rozliczeniowe		= "Billing"; 
            Taryfowe		    = "Tariff"; 
            Awarii			    = "Failure"; 
            Zdarzen			    = "Events"; 

            // The English read and write labels name configuration areas rather than translating
            // the Polish word for word; for example, odczytDanychFabrycznych becomes "Read general
            // configuration".
            odczytDanychFabrycznych				= "Read general configuration"; 
            odczytMetrologii					= "Read primary configuration"; 
            odczytKonfiguracjiUzytkownika		= "Read additional regs.configuration"; 
            odczytCzasuArchiwow					= "Read archives logging periods configuration"; 
            odczytPojemnosciArchiwow			= "Read archives capacity and dataset configuration"; 
            odczytWykrywaniaAwarii				= "Read failures detection configuration"; 
            odczytCzasu							= "Read data and time"; 
            odczytModulow						= "Read modules configuration"; 
            OdczytSieciOpto						= "Read network and optical port configuration"; 
            OdczytIlosciRekordow				= "Read number of stored records"; 
            OdczytUkladuTemperatury				    = "Read temperature sensors configuration"; 
            OdczytUkladuTemperaturyWielopunktowej = "Read temperature sensors multipoint calibration to file"; 
            OdczytZPliku                        = "Read from file";
            OdczytUkladuTemperaturyKalibracji	    = "Read temperature calibration"; 
            OdczytWyswietlania					    = "Read display configuration"; 
            OdczytKorektyZegara					    = "Read clock quartz calibration"; 
            OdczytCzujnikow						    = "Read cover and security jumpers state"; 
            OdczytZasilania						    = "Read supply configuration"; 
            OdczytCRCProgramu					    = "Read firmware checksum"; 
            OdczytTrybuEksportowego				    = "Read export mode configuration"; 
            OdczytWejsciaImpulsowego			    = "Read additional input configuration"; 

            zapisMetrologii						    = "Save primary configuration"; 
            zapisWejsciaImpulsowego				    = "Save additional input configuration"; 
            zapisKonfiguracjiUzytkownika		    = "Save additional regs.configuration"; 
            zapisDanychFabrycznych				    = "Save general configuration"; 
            zapisCzasuArchiwow	                    = "Save archives logging periods configuration"; 
            zapisPojemnosciArchiwow				    = "Save archives capacity and dataset configuration"; 
            zapisWykrywaniaAwarii				    = "Save failures detection configuration"; 
            zapisCzasu						        = "Set date and time"; 
            zapisRejestruPrzelicznika	            = "Set register initial value"; 
            zapisModulow					        = "Save additional modules configuration"; 
            ZapisSieciOpto					        = "Save network and optical port configuration"; 
            ZapisUkladuTemperatury				    = "Save temperature sensors configuration"; 
            ZapisUkladuTemperaturyWielopunktowej    = "Save temperature sensors multipoint calibration from file"; 
            ZapisDoPliku                            = "Save to file";
            ZapisWyswietlania					    = "Save display configuration"; 
            ZapisKorektyZegara					    = "Save clock quartz calibration"; 
            ZapisZasilania						    = "Save supply configuration"; 
            ZapisKluczaKrypto					    = "Save cipher key"; 
            ZapisTrybuEksportu                      = "Enable /  Disable export mode";
            AktywacjaOptoNaOkreslonyCzas            = "Activation the opto interface on the time specified in opto settings";
            
        }
    }
}
