using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace DalvoVex
{
	public partial class FaunProtokol
	{
		#region Konfiguracja metrologiczna obiegu

        
		
		/// <summary>
		/// Metoda zapisu konfiguracji metrologicznej obiegu do licznika
		/// </summary>
		/// <param name="parametry">Lista list parametrów do zapisu jednej konfiguracji metrologicznej obiegu
		///
		/// 0 - Numer obiegu
		/// 1 - Tryb pomiaru
		/// 2 - Tryb obliczeniowy delty
		/// 3 - Kompensacja temperatury
		/// 4 - Rodzaj licznika
		/// 5 - Rodzaj wejscia impulsowego
		/// 6 - Tryb ciaglego przeplywu
		/// 7 - Tryb sterowania stałą impulsu
		/// 8 - Zakres przeplywu znamionowego
		/// 9 - Okres próbkowania
		/// 10 - Przepływ znamionowy
		/// 11 - Stała impulsu
		/// (za.pomiarowa ( brak w Faun-600+) )
		/// </param>
		/// <param name="zamknacCOM">Czy zmknąć port COM po wykonaniu transmisji</param>
		/// <param name="sprawdzanieParametrow"> Czy sprawdzac poprawnosc parametrow </param>
		/// 
		/// <returns>
		/// -1 brak parametrów
		/// -2 błąd wysyłania / odbioru -patrz funkcja zapisDanych( ... )
		/// -3 przekroczony zakres przepływu znamionowego
		/// -4 przekroczony zakres stałej impulsu
		/// </returns>
		public int zapisKonfiguracjiMetrologicznejObiegu(List<parametrZapisowy> parametry, bool zamknacCOM, bool sprawdzanieParametrow)
		{
			try
			{
				log.czysc();
				log.dodajLinie(jezyk.zapisMetrologii);

				ostatniBlad = jezyk.zapisMetrologii + ":\n";

				if (parametry.Count < 12)
				{
					ostatniBlad += jezyk.maloParametrow;
					log.zapisz(jezyk.maloParametrow);
					return -1;
				}

				// parametryZapis and ramkaPyt are shared class fields, so this method and the
				// others in this class must not run at the same time.
				parametryZapis.Clear();
                
                // When enabled, the HASP frame goes first in the payload, ahead of the circuit
                // number.
                if (czyWyslacHaspId)
                    parametryZapis.Add(new parametrZapisowy(RamkaHaspID,0x30));

				parametryZapis.Add(new parametrZapisowy(parametry[0].dane[0]));
				
				// The flags are packed into one byte by adding shifted values, so each parameter
				// must stay within its own bit width: parameter 1 in bits 0-1, parameter 2 at bit
				// 2, parameter 3 from bit 3. A larger value would carry into the next field.
				bajt = parametry[1].dane[0];
				bajt += (Byte)(parametry[2].dane[0] << 2);

				bajt += (Byte)(parametry[3].dane[0] << 3);
				parametryZapis.Add(new parametrZapisowy(bajt));

				parametryZapis.Add(new parametrZapisowy(parametry[4].dane[0]));

				// Packed byte: parameter 5 at bit 0, 6 at bit 1, 7 at bit 2, range code 8 in bits
				// 3-4, sampling period 9 from bit 5. Because of the additions, oversized values
				// corrupt the neighbouring fields.
				bajt = parametry[5].dane[0];
				bajt += (Byte)(parametry[6].dane[0] << 1);
				bajt += (Byte)(parametry[7].dane[0] << 2);
				bajt += (Byte)(parametry[8].dane[0] << 3);
				bajt += (Byte)(parametry[9].dane[0] << 5);
				parametryZapis.Add(new parametrZapisowy(bajt));

				// Rated flow is sent in tenths as a 16-bit value, e.g. "12.5" becomes 125;
				// anything above 65535 cannot fit the two bytes and is rejected with -3 before the
				// range check.
				i = (Int32)(double.Parse(parametry[10].sDana) * 10);
					
				if (i > 65535)
				{
					ostatniBlad += jezyk.zakresPrzeplywZnamionowy;
					log.zapisz(jezyk.zakresPrzeplywZnamionowy);
					return -3;
				}

				if (sprawdzanieParametrow)
				{
					Boolean bladZakresu = false;
					sb.Remove(0, sb.Length);

					// The allowed rated flow depends on the range code in parameter 8, compared in
					// tenths: code 0 allows up to 60 (6.0), code 1 up to 600, code 2 up to 6000,
					// code 3 up to 30000. Any other code passes without a check.
					switch (parametry[8].dane[0])
					{
						case 0:
							if (i > 60)
                            {
                                bladZakresu = true;
                                sb.Append("(> 6)");
                            }
							break;
						case 1:
							if (i > 600)
							{
                                bladZakresu = true;
								sb.Append("(> 60)");
							}
							break;
						case 2:
							if (i > 6000)
							{
                                bladZakresu = true;
								sb.Append("(> 600)");
							}
							break;
						case 3:
							if (i > 30000)
							{
                                bladZakresu = true;
                                sb.Append("(> 3 000)");
							}
							break;
					}

					if (bladZakresu)
					{
						ostatniBlad += jezyk.zakresPrzeplywZnamionowyBlad + " " + sb.ToString();
						log.zapisz(jezyk.zakresPrzeplywZnamionowyBlad + " " + sb.ToString());
						return -3;
					}
				}

				ramkaPyt[0] = (Byte)((i & 0xff00) >> 8);
				ramkaPyt[1] = (Byte)(i & 0xff);

				parametryZapis.Add(new parametrZapisowy(ramkaPyt,2));

				// The pulse constant is checked here only at security level 2 and when checking is
				// on; otherwise only the 32-bit limit below applies.
				wartosc = double.Parse(parametry[11].sDana);

                if (HaspPoziomBezpieczenstwa == 2 & sprawdzanieParametrow)
                {
                    Boolean bladZakresu = false;
                    sb.Remove(0, sb.Length);

                    // Parameter 7 selects how the constant is read: 0 means dm3 per pulse, where
                    // each range code takes one decade (e.g. code 1 takes 10 to below 100); 1
                    // means pulses per dm3, with a narrower upper limit for each higher range.
                    if (parametry[7].dane[0] == 0x00)
                    {
                        switch (parametry[8].dane[0])
                        {
                            case 0:
                                if (wartosc < 1 || wartosc >= 10)
                                {
                                    bladZakresu = true;
                                    sb.Append("(1 - 9,9) dm3/imp");
                                }
                                break;
                            case 1:
                                if (wartosc < 10 || wartosc >= 100)
                                {
                                    bladZakresu = true;
                                    sb.Append("(10 - 99,9) dm3/imp");
                                }
                                break;
                            case 2:
                                if (wartosc < 100 || wartosc >= 1000)
                                {
                                    bladZakresu = true;
                                    sb.Append("(100 - 999,9) dm3/imp");
                                }
                                break;
                            case 3:
                                if (wartosc < 1000 || wartosc > 10000)
                                {
                                    bladZakresu = true;
                                    sb.Append("(1 000 - 10 000) dm3/imp");
                                }
                                break;
                        }
                    }
                    else if (parametry[7].dane[0] == 0x01)
                    {
                        switch (parametry[8].dane[0])
                        {
                            case 0:
                                if (wartosc < 0.1 || wartosc > 300)
                                {
                                    bladZakresu = true;
                                    sb.Append("(0.1 - 300) imp/dm3");
                                }
                                break;
                            case 1:
                                if (wartosc < 0.01 || wartosc > 25)
                                {
                                    bladZakresu = true;
                                    sb.Append("(0.01 - 25) imp/dm3");
                                }
                                break;
                            case 2:
                                if (wartosc < 0.01 || wartosc > 2.5)
                                {
                                    bladZakresu = true;
                                    sb.Append("(0.01 - 2.5) imp/dm3");
                                }
                                break;
                            case 3:
                                if (wartosc < 0.01 || wartosc > 0.25)
                                {
                                    bladZakresu = true;
                                    sb.Append("(0.01 - 0.25) imp/dm3");
                                }
                                break;
                        }
                    }

                    if (bladZakresu)
                    {
                        ostatniBlad += jezyk.zakresStalaImpulsuBlad + " " + sb.ToString();
                        log.zapisz(jezyk.zakresStalaImpulsuBlad + " " + sb.ToString());
                        return -4;
                    }
                }

                // Scaling matches the unit: dm3/imp is sent in tenths (9.9 becomes 99) and imp/dm3
                // in hundredths (0.25 becomes 25). Any other mode value is sent unscaled.
                if (parametry[7].dane[0] == 0x00)
                    wartosc = wartosc * 10;
                else if (parametry[7].dane[0] == 0x01)
                    wartosc = wartosc * 100;

				// This checks the unsigned 32-bit limit. The cast below goes through UInt32, so
				// values above 2147483647 keep their bits in Int32.
				if (wartosc > 4294967295)
				{
					ostatniBlad += jezyk.zakresStalaImpulsu;
					log.zapisz(jezyk.zakresStalaImpulsu);
					return -4;
				}
				
				i = (Int32)(UInt32)wartosc;

				// The four bytes are written most significant first; the meter is given the frame
				// in big-endian order.
				ramkaPyt[0] = (Byte)((i & 0xff000000) >> 24);
				ramkaPyt[1] = (Byte)((i & 0x00ff0000) >> 16);
				ramkaPyt[2] = (Byte)((i & 0x0000ff00) >> 8);
				ramkaPyt[3] = (Byte)(i & 0xff);

				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4)); 

				// Command 17 writes the metering configuration; the first field of the reply is a
				// status, and anything other than 0 means the meter refused the write.
				if (zapisDanych(17, parametryZapis, zamknacCOM) < 0)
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
				ostatniBlad += ex.Message;
				log.zapisz(ex.Message);
				portCom.Close();
				return -1;
			}

			log.zapisz();
			return 0;
		}

		#endregion


		#region Konfiguracja wejścia impulsowego

		/// <summary>
		/// Metoda zapisu konfiguracji wejscia impulsowego
		/// </summary>
		/// <param name="parametry">Lista list parametrów do zapisu konfiguracji wejscia impulsowego
		///
		/// 0 - Numer wejscia
		/// 1 - Debouncing
		/// 2 - Zakres stalej impulsu
		/// 3 - Tryb wprowadzania stalej impulsu
		/// 4 - Czy wejście ma być aktywowane/ odblokowane
		/// 5 - pole "Stała impulsu 
		/// 6 - pole "Zamrożone archiwum"
		/// </param>
		/// <param name="zamknacCOM">Czy zmknąć port COM po wykonaniu transmisji</param>
		/// 
		/// <returns>
		/// -1 brak parametrów
		/// -2 błąd wysyłania / odbioru - patrz funkcja zapisDanych( ... )
		/// -3 przekroczony zakres przepływu znamionowego
		/// -4 przekroczony zakres stałej impulsu
		/// </returns>
		public int zapisKonfiguracjiWejscImp(List<parametrZapisowy> parametry, bool zamknacCOM)
		{
			try
			{
				log.czysc();

				// The input number is shown to the user counted from 1, while the meter gets it
				// counted from 0.
				i = parametry[0].dane[0] + 1;
				log.dodajLinie(jezyk.zapisWejsciaImpulsowego + " " + i);
				
				ostatniBlad = jezyk.zapisWejsciaImpulsowego + " " + i + ":\n";

				if (parametry.Count < 7)
				{
					ostatniBlad += jezyk.maloParametrow;
					log.zapisz(jezyk.maloParametrow);
					return -1;
				}

				parametryZapis.Clear();

				// Input numbers above 3 are sent as input 0, so only four inputs can be addressed.
				if(parametry[0].dane[0] > 3)
					parametryZapis.Add(new parametrZapisowy((byte)0));
				else
					parametryZapis.Add(new parametrZapisowy(parametry[0].dane[0]));

				// Packed byte: debouncing in bits 0-2, constant range from bit 3, input mode from
				// bit 5, enable flag at bit 7.
				bajt = parametry[1].dane[0];
				bajt += (Byte)(parametry[2].dane[0] << 3);
				bajt += (Byte)(parametry[3].dane[0] << 5);
				bajt += (Byte)(parametry[4].dane[0] << 7);
				parametryZapis.Add(new parametrZapisowy(bajt));

				// For range code 1 the constant is sent in thousandths (1.5 becomes 1500); for all
				// other codes it is sent in tenths (1.5 becomes 15).
				if (parametry[2].dane[0] == 0x01)			// wartosc dziesietna
					i = (Int32)(double.Parse(parametry[5].sDana) * 1000);
				else										// wartosc pulsu/[dm3]
					i = (Int32)(double.Parse(parametry[5].sDana) * 10);
				
				ramkaPyt[0] = (Byte)((i & 0xff000000) >> 24);
				ramkaPyt[1] = (Byte)((i & 0x00ff0000) >> 16);
				ramkaPyt[2] = (Byte)((i & 0x0000ff00) >> 8);
				ramkaPyt[3] = (Byte)(i & 0xff);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));

				// The frozen-archive field is a hex string padded on the left to 8 characters,
				// e.g. "1A2B" becomes "00001A2B" and then bytes 00 00 1A 2B. A string longer than
				// 8 characters has its extra characters ignored.
				tekstHex = parametry[6].sDana.PadLeft(8, '0');	// dopelnienie lancucha zerami do 8 znakow
				ramkaPyt[0] = Byte.Parse(tekstHex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				ramkaPyt[1] = Byte.Parse(tekstHex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
				ramkaPyt[2] = Byte.Parse(tekstHex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
				ramkaPyt[3] = Byte.Parse(tekstHex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));
				
				if (zapisDanych(18, parametryZapis, zamknacCOM) < 0)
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
			catch (Exception e)
			{
				ostatniBlad += e.Message;
				log.zapisz(e.Message);
				portCom.Close();
				return -4;
			}
			
			return 0;
		}

		#endregion


		#region OdczytKonfiguracjiMetrologicznejObiegu

		/// <summary>
		/// Metoda odczytu konfiguracji metrologicznej danego obiegu
		/// </summary>
		/// <param name="nrObiegu">Numer obiegu</param>
		/// <param name="zamknacCOM">Czy zmknąć port COM po wykonaniu transmisji</param>
		/// <returns>
		/// -3 parametry sprzeczne wartościami - ewentualnie niepoprawna implementacja!!!
		/// -4 błąd ogólny
		/// -5 nieprawidłowy odczyt - patrz funkcja zapisDanych( ... )
		/// </returns>
		public int OdczytKonfiguracjiMetrologicznejObiegu(byte nrObiegu, bool zamknacCOM)
		{
			try
			{
				log.czysc();
				log.dodajLinie(jezyk.odczytMetrologii);

				ostatniBlad = jezyk.odczytMetrologii + ":\n";

				parametryZapis.Clear();
				// Only circuits 0 and 1 exist here; any higher number falls back to circuit 0.
				if (nrObiegu > 1)
					ramkaPyt[0] = 0;
				else
					ramkaPyt[0] = nrObiegu;

				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 1));

				if (zapisDanych(81, parametryZapis, zamknacCOM) < 0)
				{
                    log.zapisz();
					return -5;
				}

				if (parametryOdczyt[0].iWartosc == 0)
				{
					if (analizaMetrologiiObiegow() < 0)
					{
						log.zapisz();
						return -3;
					}

					// Fields 4 and 7 of the decoded reply give the unit and multiplier settings;
					// the indices assume the layout that analizaMetrologiiObiegow leaves behind.
					obliczJednostkiMnozniki((byte)parametryOdczyt[4].iWartosc, (byte)parametryOdczyt[7].iWartosc);
				}
				else
				{
					log.zapisz();
					return -5;
				}
			}
			catch (Exception ex)
			{
				ostatniBlad += ex.Message;
				portCom.Close();
				log.zapisz(ex.Message);
				return -4;
			}
			log.zapisz();
			return 0;
		}

		#endregion


		#region OdczytKonfiguracjiUzytkownikaObiegu

		/// <summary>
		/// Metoda odczytu konfiguracji użytkownika danego obiegu
		/// </summary>
		/// <param name="nrObiegu">Numer obiegu</param>
		/// <param name="zamknacCOM">Czy zmknąć port COM po wykonaniu transmisji</param>
		/// <returns>
		/// -3 parametry sprzeczne wartościami - ewentualnie niepoprawna implementacja!!!
		/// -4 bład ogólny
		/// -5 nieprawidłowy odczyt - patrz funkcja zapisDanych( ... )
		/// -6 nieprawidłowa odpowiedz
		/// </returns>
		public int OdczytKonfiguracjiUzytkownikaObiegu(byte nrObiegu, bool zamknacCOM)
		{
			try
			{
				log.czysc();
				ostatniBlad = jezyk.odczytKonfiguracjiUzytkownika + ":\n";
				log.dodajLinie(jezyk.odczytKonfiguracjiUzytkownika);

				parametryZapis.Clear();

				if (nrObiegu > 1)
					ramkaPyt[0] = 0;
				else
					ramkaPyt[0] = nrObiegu;

				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 1));

				if (zapisDanych(86, parametryZapis, zamknacCOM) < 0)
				{
                    log.zapisz();
					return -5;
				}

				if (parametryOdczyt[0].iWartosc == 0)
				{
					if (analizaUzytkownikaObiegu() < 0)
					{
						log.zapisz();
						return -3;
					}
				}
				else
				{
					log.zapisz();
					return -6;
				}
			}
			catch (Exception ex)
			{
				ostatniBlad += ex.Message;
				log.zapisz(ex.Message);
				portCom.Close();
				return -4;
			}

			log.zapisz();
			return 0;
		}

		#endregion


		#region Konfiguracja użytkownika obiegu

		
		/// <summary>
		/// Metoda zapisu konfiguracji użytkownika danego obiegu
		/// </summary>
		/// <param name="parametry">Lista list parametrów do zapisu konfiguracji uzytkownika
		///
		/// 0 - nr obiegu
		/// 1 - odstep czasowy pomiarow
		/// 2 - Tryb pomiaru temp. w obiegu zasilajacy
		/// 3 - Tryb pomiaru temp. w obiegu powracajacym
		/// 3 - Podstawowa wielkosc w archiwum
		/// 4 - Symbol taryfy
		/// 5 - Rodzaj wyzwalacza pomiaru chlodu
		/// 6 - Prog pomiaru chlodu ( dm3/h )
		/// 7 - Prog taryfy ( dm3/h albo °C )
		/// 8 - Prog taryfy ( dm3/h albo °C )
		/// </param>
		/// <param name="zamknacCOM">Czy zmknąć port COM po wykonaniu transmisji</param>
		/// 
		/// <returns>
		/// -1 brak parametrow
		/// -2 błąd wysyłania / odbioru - patrz funkcja zapisDanych( ... )
		/// -3 niepoprawny odbiór
		/// -4 błąd ogólny
		/// -5 bład odczytu parametrow
		/// -6 blad zapisu parametrow
		/// </returns>
		public int zapisKonfiguracjiUzytkownikaObiegu(List<parametrZapisowy> parametry, bool zamknacCOM)
		{
			try
			{
				// The user configuration is read first because the flow and energy units it
				// returns, in the last field of parametryOdczyt, decide how the tariff thresholds
				// below are scaled. This read runs without closing the port; the finally block
				// closes it when zamknacCOM is set.
				if (OdczytKonfiguracjiUzytkownikaObiegu(parametry[0].dane[0], false) != 0)
				{
					ostatniBlad = jezyk.zapisKonfiguracjiUzytkownika + ":\n" + jezyk.bladOdczytuParametrow;
					log.dodajLinie(ostatniBlad);
					return -5;
				}

				log.czysc();
				log.dodajLinie(jezyk.zapisKonfiguracjiUzytkownika);

				// The parameter count is checked only after the read, which already used
				// parameters[0].
				if (parametry.Count < 10)
				{
					ostatniBlad = jezyk.zapisKonfiguracjiUzytkownika + ":\n" + jezyk.maloParametrow;
					log.zapisz(ostatniBlad);
					return -1;
				}

				parametryZapis.Clear();
				parametryZapis.Add(new parametrZapisowy(parametry[0].dane[0]));

				// The measurement interval is entered in seconds and sent in milliseconds; 0.1 to
				// 3 s gives 100 to 3000.
				i = (Int32)(double.Parse(parametry[1].sDana) * 1000); 

				if (i < 100 || i > 3000)
				{
					ostatniBlad = jezyk.zapisKonfiguracjiUzytkownika + ":\n" + jezyk.zakresDt;
					log.zapisz(ostatniBlad);
					return -6;
				}

				ramkaPyt[0] = (Byte)((i & 0xff000000) >> 24);
				ramkaPyt[1] = (Byte)((i & 0x00ff0000) >> 16);
				ramkaPyt[2] = (Byte)((i & 0x0000ff00) >> 8);
				ramkaPyt[3] = (Byte)(i & 0xff);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4)); 

				// temp. zasilania, temp. powrotu, wybrana wielka w archiwum
				bajt = parametry[2].dane[0]; 
				bajt += (Byte)(parametry[3].dane[0] << 1);
				bajt += (Byte)(parametry[4].dane[0] << 2);
				bajt += (Byte)(parametry[5].dane[0] << 5);
				parametryZapis.Add(new parametrZapisowy(bajt));

				// tryb pomiaru plugin
				bajt = parametry[6].dane[0];
				parametryZapis.Add(new parametrZapisowy(bajt));

				// prog przeplywu
				wartosc = double.Parse(parametry[7].sDana);
				// The cooling threshold must be 1 to 30 and is sent in thousandths, e.g. 2.5
				// becomes 2500.
				if (wartosc < 1 || wartosc > 30)
				{
					ostatniBlad = jezyk.zapisKonfiguracjiUzytkownika + ":\n" + jezyk.zakresProgPomiaruChlodu;
					log.zapisz(ostatniBlad);
					return -6;
				}
				
				i = (Int32)(wartosc * 1000);
				ramkaPyt[0] = (Byte)((i & 0xff000000) >> 24);
				ramkaPyt[1] = (Byte)((i & 0x00ff0000) >> 16);
				ramkaPyt[2] = (Byte)((i & 0x0000ff00) >> 8);
				ramkaPyt[3] = (Byte)(i & 0xff);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4)); 

				wartosc = double.Parse(parametry[8].sDana);
				// odczyt wartosci progu taryfy z liczbt logicznej
				switch (parametry[4].dane[0])
				{
					case 1:		// przeplyw
						if(wartosc < 0 || wartosc > 65535)
						{
							ostatniBlad = jezyk.Blad(jezyk.zapisKonfiguracjiUzytkownika, jezyk.zakresProgTaryfy);
							log.zapisz(ostatniBlad);
							return -6;
						}
						switch (parametryOdczyt[parametryOdczyt.Count-1].iWartosc)		// jednostka przeplywu
						{
							case 0:		// dm3/h
							case 3:
								i = (Int32)(wartosc * 10);
								break;
							case 1:		// dm3/min
								i = (Int32)wartosc;
								break;
							case 2:		// l/s
								i = (Int32)(wartosc * 100);
								break;
						}
						break;
					case 2:		// energia
						if (wartosc < 0 || wartosc > 65535)
						{
							ostatniBlad = jezyk.Blad(jezyk.zapisKonfiguracjiUzytkownika, jezyk.zakresProgTaryfy);
							log.zapisz(ostatniBlad);
							return -6;
						}

						switch(parametryOdczyt[parametryOdczyt.Count-1].iWartosc)		// jednostka energii cieplnej
						{
							case 0:		// kWh
								i = (Int32)(wartosc * 1000);
								break;
							case 1:		// GJ
								i = (Int32)(wartosc * 100);
								break;
							case 2:		// Mcal
								i = (Int32)(wartosc * 10);
								break;
							case 3:		// MWh
								i = (Int32)wartosc;
								break;
						}
						break;
					case 3:		// temp. deprac. wysoka
					case 4:		// temp. niska
					case 5:		// temp. zasilania
						if (wartosc < 1 || wartosc > 180)
						{
							ostatniBlad = jezyk.Blad(jezyk.zapisKonfiguracjiUzytkownika, jezyk.zakresProgTaryfyTemp);
							log.zapisz(ostatniBlad);
							return -6;
						}

						i = (Int32)(wartosc * 10);
						break;
					case 0:		// wyzwalacz taryfy wylaczony
						i = (Int32)(wartosc);
						break;
				}

				ramkaPyt[0] = (Byte)((i & 0xff000000) >> 24);
				ramkaPyt[1] = (Byte)((i & 0x00ff0000) >> 16);
				ramkaPyt[2] = (Byte)((i & 0x0000ff00) >> 8);
				ramkaPyt[3] = (Byte)(i & 0xff);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));
				
				// The second threshold follows the same rules as the first, but uses the trigger
				// type in parameter 5.
				wartosc = double.Parse(parametry[9].sDana);
				// odczyt wartosci progu taryfy z liczbt logicznej
				switch (parametry[5].dane[0])
				{
					case 1:		// przeplyw
						if (wartosc < 0 || wartosc > 65535)
						{
							ostatniBlad = jezyk.Blad(jezyk.zapisKonfiguracjiUzytkownika, jezyk.zakresProgTaryfy);
							log.zapisz(ostatniBlad);
							return -6;
						}

						switch (parametryOdczyt[parametryOdczyt.Count-1].iWartosc)		// jednostka przeplywu
						{
							case 0:		// dm3/h
							case 3:
								i = (Int32)(wartosc * 10);
								break;
							case 1:		// dm3/min
								i = (Int32)wartosc;
								break;
							case 2:		// l/s
								i = (Int32)(wartosc * 100);
								break;
						}
						break;
					case 2:		// energia
						if (wartosc < 0 || wartosc > 65535)
						{
							ostatniBlad = jezyk.Blad(jezyk.zapisKonfiguracjiUzytkownika, jezyk.zakresProgTaryfy);
							log.zapisz(ostatniBlad);
							return -6;
						}

						switch (parametryOdczyt[parametryOdczyt.Count-1].iWartosc)		// jednostka energii cieplnej
						{
							case 0:		// kWh
								i = (Int32)(wartosc * 1000);
								break;
							case 1:		// GJ
								i = (Int32)(wartosc * 100);
								break;
							case 2:		// Mcal
								i = (Int32)(wartosc * 10);
								break;
							case 3:		// MWh
								i = (Int32)wartosc;
								break;
						}
						break;
					case 3:		// temp. deprac. wysoka
					case 4:		// temp. niska
					case 5:		// temp. zasilania
						if (wartosc < 1 || wartosc > 180)
						{
							ostatniBlad = jezyk.Blad(jezyk.zapisKonfiguracjiUzytkownika, jezyk.zakresProgTaryfyTemp);
							log.zapisz(ostatniBlad);
							return -6;
						}

						i = (Int32)(wartosc * 10);
						break;
					case 0:		// wyzwalacz taryfy wylaczony
						i = (Int32)(wartosc);
						break;
				}

				ramkaPyt[0] = (Byte)((i & 0xff000000) >> 24);
				ramkaPyt[1] = (Byte)((i & 0x00ff0000) >> 16);
				ramkaPyt[2] = (Byte)((i & 0x0000ff00) >> 8);
				ramkaPyt[3] = (Byte)(i & 0xff);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));

				// The error prefix is reset here because any message left by the earlier read
				// would otherwise remain at the start.
				ostatniBlad = jezyk.zapisKonfiguracjiUzytkownika + ":\n";

				if (zapisDanych(22, parametryZapis, zamknacCOM) < 0)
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
				ostatniBlad += ex.Message;
				log.zapisz(ex.Message);
				portCom.Close();
				return -4;
			}
			finally
			{
				// The read above left the port open; a value refused after it must not keep it so.
				if (zamknacCOM)
					portCom.Close();
			}

			log.zapisz();
			return 0;
		}

		#endregion


		#region Zapis Danych Fabrycznych
		/// <summary>
		/// Metoda zapisu danych fabrycznych: 
		/// - Data produkcji
		/// - Numer fabryczny
		/// - Nr.hasła starszego
		/// - Nr.hasła młodszego
		/// - nummer wersji PCB
		/// - numer wykonania FaUN
		/// </summary>
		/// <param name="dataProdukcji"></param>
		/// <param name="nrFabryczny"></param>
		/// <param name="hasloMlodsze"></param>
		/// <param name="hasloStarsze"></param>
		/// <param name="nrWersjiPCB"></param>
		/// <param name="nrWykonaniaFaun"></param>
		/// 
		/// <returns>
		/// -1 bład ogólny
		/// -2 błąd wysyłania / odbioru
		/// -3 błąd zapisu parametrów
		/// </returns>
		public Int32 ZapisDanychFabrycznych(String dataProdukcji, String nrFabryczny, Int32 hasloMlodsze, Int32 hasloStarsze, Byte nrWersjiPCB, Byte nrWykonaniaFaun)
		{
			try
			{
				log.dodajLinie(jezyk.zapisDanychFabrycznych);

				ostatniBlad = jezyk.zapisDanychFabrycznych;
				parametryZapis.Clear();

				// konwersja daty na sekundy unixowe
				dt = new DateTime(Int32.Parse(dataProdukcji.Substring(0, 4)), Int32.Parse(dataProdukcji.Substring(5, 2)), Int32.Parse(dataProdukcji.Substring(8, 2)), DateTime.Now.Hour, DateTime.Now.Minute, 0);
				// Seconds since 1970-01-01 are counted from local time and not from UTC, e.g.
				// 2000-01-01 00:00 gives 946684800.
				i = (Int32)(dt.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
				ramkaPyt[0] = (Byte)((i & 0xff000000) >> 24);
				ramkaPyt[1] = (Byte)((i & 0x00ff0000) >> 16);
				ramkaPyt[2] = (Byte)((i & 0x0000ff00) >> 8);
				ramkaPyt[3] = (Byte)(i & 0xff);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));
				
				// The serial number must have at least 8 hex characters; the first 8 become four
				// bytes, most significant first.
				ramkaPyt[0] = Byte.Parse(nrFabryczny.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				ramkaPyt[1] = Byte.Parse(nrFabryczny.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
				ramkaPyt[2] = Byte.Parse(nrFabryczny.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
				ramkaPyt[3] = Byte.Parse(nrFabryczny.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 4));

				parametryZapis.Add(new parametrZapisowy(hasloMlodsze));
				parametryZapis.Add(new parametrZapisowy(hasloStarsze));
				parametryZapis.Add(new parametrZapisowy(nrWersjiPCB));
				parametryZapis.Add(new parametrZapisowy(nrWykonaniaFaun));

				// This call uses the class field zamknaCom for port closing rather than a
				// parameter, and fails on any non-zero result instead of only on negative ones.
				if (zapisDanych(16, parametryZapis, zamknaCom) != 0)
				{
					log.zapisz();
					return -2;
				}

				if (parametryOdczyt[0].iWartosc != 0)
				{
					log.zapisz(parametryOdczyt[0].sWartosc);
					return -3;
				}
			}				
			catch (Exception ex)
			{
				ostatniBlad += ":\n" + ex.Message;
				log.zapisz(ex.Message);
				portCom.Close();
				return -1;
			}

			log.zapisz();
			return 0;
		}
		#endregion 


		#region OdczytKonfiguracjiCzasuArchiwow
		/// <summary>
		/// Metoda odczytu konfiguracji czasu archiwow
		/// </summary>
		/// <param name="zamknacCOM">Czy zmknąć port COM po wykonaniu transmisji</param>
		/// <returns>
		/// -1 błąd ogólny / otwarcia portu COM
		/// -2 błąd analizy konfiguracji czasu archiwów
		/// -3 nieprawidłowa odpowiedź na żadanie odczytu
		/// -4 wyjatek
		/// </returns>
		public Int32 OdczytKonfiguracjiCzasuArchiwow(Boolean zamknacCOM)
		{
			try
			{
				log.czysc();

				log.dodajLinie(jezyk.odczytCzasuArchiwow);

				ostatniBlad = jezyk.odczytCzasuArchiwow + ":\n";

				// Command 89 sends no data, so the payload is null.
				if (zapisDanych(89, null, zamknacCOM) < 0)
				{
					log.zapisz();
					return -1;
				}

				if (parametryOdczyt[0].iWartosc == 0)
				{
					if (analizaCzasuArchiwow() < 0)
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
			catch (Exception ex)
			{
				ostatniBlad += ex.Message;
				log.zapisz(ex.Message);
				portCom.Close();
				return -4;
			}
 
			log.zapisz();
			return 0;
		}
		#endregion


		#region OdczytKonfiguracjiPojemnosciArchiwow
		/// <summary>
		/// Metoda odczytu konfiguracji pojemnosci archiwow
		/// </summary>
		/// <param name="zamknacCOM">Czy zmknąć port COM po wykonaniu transmisji</param>
		/// <returns>
		/// -1 błąd ogólny / otwarcia portu COM
		/// -2 błąd analizy konfiguracji pojemności archiwów
		/// -3 nieprawidłowa odpowiedź na żadanie odczytu
		/// </returns>
		public Int32 OdczytKonfiguracjiPojemnosciArchiwow(Boolean zamknacCOM)
		{
			try
			{
				log.czysc();

				log.dodajLinie(jezyk.odczytPojemnosciArchiwow);

				ostatniBlad = jezyk.odczytPojemnosciArchiwow + ":\n";

				// Command 90 sends no data. A thrown exception returns -4.
				if (zapisDanych(90, null, zamknacCOM) < 0)
				{
					log.zapisz();
					return -1;
				}

				if (parametryOdczyt[0].iWartosc == 0)
				{
					if (analizaPojemnosciArchiwow() < 0)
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
			catch (Exception ex)
			{
				ostatniBlad += ex.Message;
				log.zapisz(ex.Message);
				portCom.Close();
				return -4;
			}

			log.zapisz();
			return 0;
		}
		#endregion


		#region Konfiguracja Czasu Archiwow
		/// <summary>
		/// Metoda zapisu konfiguracji czasu archiwow
		/// </summary>
		/// <param name="parametry">Lsita list parametrów do zapisu konfiguracji czasu archiwow
		/// 
		///	0 - okres usredniania w minutach
		///	1 - okres archiwizacji w minutach
		///	2 - archiwizacja godzinowa
		///	3 - archiwizacja dobowa
		///	4 - archiwizacja dekadowa
		///	5 - archiwizacja miesieczna
		///	6 - archiwizacja roczna
		///	7 - archiwizacja zdarzeniowa
		///	8 - czy zatrzymac zapis od nowa
		/// </param>
		/// <param name="zamknacCOM">Czy zmknąć port COM po wykonaniu transmisji</param>
		/// <returns>
		/// -1 Brak/brak wymaganych paramterów
		/// -2 błąd wysyłania / odbioru - patrz funkcja zapisDanych( ... )
		/// -3 błąd odbioru
		/// -4 błąd zapisu parametrów
		/// -5 błąd ogólny
		/// </returns>
		public Int32 zapisKonfiguracjiCzasuArchiwow(List<parametrZapisowy> parametry, Boolean zamknacCOM)
		{
			try
			{
				log.czysc();
				log.dodajLinie(jezyk.zapisCzasuArchiwow);

				if (parametry.Count < 9)
				{
					ostatniBlad = jezyk.Blad(jezyk.zapisCzasuArchiwow, jezyk.maloParametrow);
					log.zapisz(jezyk.maloParametrow);
					return -1;
				}

				parametryZapis.Clear();

				// okres usredniania
				i = Int32.Parse(parametry[0].sDana);
				// The averaging period is in minutes, from 1 up to 1440 (one day), and is sent as
				// two bytes.
				if (i < 1 || i > 1440)
				{
					ostatniBlad = jezyk.Blad(jezyk.zapisCzasuArchiwow, jezyk.zakresOkresUsredniania);
					log.zapisz(jezyk.zakresOkresUsredniania);
					return -1;
				}

				ramkaPyt[0] = (Byte)((i & 0xff00) >> 8);
				ramkaPyt[1] = (Byte)(i & 0xff);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2));

				// okres archiwizacji
				i = Int32.Parse(parametry[1].sDana);
				// The archiving period is in minutes, from 1 up to 20160 (two weeks), which still
				// fits the 16-bit field.
				if (i < 1 || i > 20160)
				{
					ostatniBlad = jezyk.Blad(jezyk.zapisCzasuArchiwow, jezyk.zakresOkresMinutowych);
					log.zapisz(jezyk.zakresOkresMinutowych);
					return -1;
				}
				ramkaPyt[0] = (Byte)((i & 0xff00) >> 8);
				ramkaPyt[1] = (Byte)(i & 0xff);
				parametryZapis.Add(new parametrZapisowy(ramkaPyt, 2));

				// godz, doba, dekada, miesiac, rok, zdarzenia, kasowanie archiwum
				parametryZapis.Add(new parametrZapisowy(parametry[2].dane[0]));
				parametryZapis.Add(new parametrZapisowy(parametry[3].dane[0]));
				parametryZapis.Add(new parametrZapisowy(parametry[4].dane[0]));
				parametryZapis.Add(new parametrZapisowy(parametry[5].dane[0]));
				parametryZapis.Add(new parametrZapisowy(parametry[6].dane[0]));
				parametryZapis.Add(new parametrZapisowy(parametry[7].dane[0]));
				parametryZapis.Add(new parametrZapisowy(parametry[8].dane[0]));

				ostatniBlad = jezyk.zapisCzasuArchiwow + ":\n";

				if (zapisDanych(25, parametryZapis, zamknacCOM) < 0)
				{
					log.zapisz();
					return -3;
				}

				if (parametryOdczyt[0].iWartosc != 0)
				{
					log.zapisz();
					return -4;
				}
			}
			catch (Exception ex)
			{
				ostatniBlad += ex.Message;
				log.zapisz(ex.Message);
				portCom.Close();
				return -2;
			}
 
			log.zapisz();
			return 0;
		}
		#endregion

	}
}
