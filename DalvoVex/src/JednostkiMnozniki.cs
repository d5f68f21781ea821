namespace DalvoVex
{
    /// <summary>
    /// Struktura przechowuje informację o jednostkach i mnożnikach wyświetlanych wartości energii, przepływu, temperatury i mocy
    /// </summary>
    ///<remarks>Informacje pobierane są z przecznika</remarks>
    internal struct JednostkiMnozniki
    {
        /// <summary>
        /// współczynnik dla przepływomierza dla którego obliczane są wartości
        /// 0=Brak współczynnika,1=Małogabarytowy
        /// 2=Średniogabarytowy,3=Wielkogabarytowy
        ///  4=Specjalne
        /// </summary>
        internal byte mnoznikPrzeplywomierza;
        /// <summary>
        /// mnoznik energii
        /// </summary>
        internal double energiaMn;
        /// <summary>
        ///  jednostki energii
        /// </summary>
        internal string energiaJedn;
        /// <summary>
        /// format zaokrąglenia formatowania energii
        /// </summary>
        internal string energiaZaokraglenie;
        /// <summary>
        ///  mnoznik objętości
        /// </summary>
        internal double objetoscMn;
        /// <summary>
        /// jednostki objętości
        /// </summary>
        internal string objetoscJedn;
        /// <summary>
        /// jednostki masy
        /// </summary>
        internal string objetoscMasowaJedn;
        /// <summary>
        /// format zaokrąglenia formatowania objętości
        /// </summary>
        internal string objetoscZaokraglenie;
        /// <summary>
        ///  mnoznik mocy
        /// </summary>
        internal double mocMn;
        /// <summary>
        /// jednostki mocy
        /// </summary>
        internal string mocJedn;
        /// <summary>
        /// format zaokrąglenia formatowania mocy
        /// </summary>
        internal string mocZaokraglenie;
        /// <summary>
        ///  mnoznik przepływu
        /// </summary>
        internal double przeplywMn;
        /// <summary>
        /// jednostki przepływu
        /// </summary>
        internal string przeplywJedn;
        /// <summary>
        /// format zaokrąglenia formatowania przepływu
        /// </summary>
        internal string przeplywZaokraglenie;
        /// <summary>
        ///  mnoznik temperatury
        /// </summary>
        internal double tempMn;
        /// <summary>
        ///  mnoznik temperatury temp. chw.
        /// </summary>
        internal double tempChwilowaMn;
        /// <summary>
        /// jednostki temperatury
        /// </summary>
        internal string tempJedn;
        /// <summary>
        /// format zaokrąglenia formatowania temperatury
        /// </summary>
        internal string tempZaokraglenie;
        /// <summary>
        /// format zaokrąglenia formatowania temperatury średniej i chwilowej
        /// </summary>
        internal string wdxZaokraglenie;
        ///<summary>
        ///Metoda oblicza i zapisuje w strukturze wartości mnożników dla jednostek energii
        ///</summary>
        internal void obliczJednostkiMnozniki(byte jednostka, byte mnoznik)
        {
            // Scaling code 0..3 picks the decimal position; the same code drives energy, flow,
            // volume and power together.
            mnoznikPrzeplywomierza = mnoznik;
            // Unit 0 is GJ and 1 is GCAL with the same scaling; unit 2 switches between kWh and
            // MWh. Any other unit leaves the energy fields as they were.
            if (jednostka == 0 || jednostka == 1)
            {
                energiaJedn = jednostka == 0 ? "GJ" : "GCAL";
                // Multiplier and format go together: 0.001 with "f3" shows a raw 12345 as 12.345
                // GJ.
                switch (mnoznik)
                {
                    case 0: energiaMn = 0.001; energiaZaokraglenie = "f3"; break;
                    case 1: energiaMn = 0.01; energiaZaokraglenie = "f2"; break;
                    case 2: energiaMn = 0.1; energiaZaokraglenie = "f1"; break;
                    case 3: energiaMn = 1.0; energiaZaokraglenie = "f0"; break;
                    // Codes above 3 leave the energy fields unchanged, while the flow block below
                    // falls to its default case.
                    default: break;
                }
            }
            else if (jednostka == 2)
            {
                switch (mnoznik)
                {
                    // For kWh/MWh the step between codes is not uniform: code 1 gives raw 500 as
                    // 500 kWh, code 2 gives raw 500 as 5.00 MWh.
                    case 0: energiaJedn = "kWh"; energiaMn = 0.1; energiaZaokraglenie = "f1"; break;
                    case 1: energiaJedn = "kWh"; energiaMn = 1.0; energiaZaokraglenie = "f0"; break;
                    case 2: energiaJedn = "MWh"; energiaMn = 0.01; energiaZaokraglenie = "f2"; break;
                    case 3: energiaJedn = "MWh"; energiaMn = 0.1; energiaZaokraglenie = "f1"; break;
                    default: break;
                }

            }
            // Applied for every unit value, including ones the energy part ignores.
            switch (mnoznik)
            {
                case 0:
                    przeplywMn = 0.001;
                    przeplywZaokraglenie = "f3";
                    objetoscMn = 0.001;
                    objetoscZaokraglenie = "f3";
                    // Power changes unit from kW to MW at code 2, so its multiplier falls from 1.0
                    // to 0.01; raw 250 at code 2 shows as 2.50 MW.
                    mocMn = 0.1;
                    mocZaokraglenie = "f1";
                    mocJedn = "kW";
                    break;
                case 1:
                    przeplywMn = 0.01;
                    przeplywZaokraglenie = "f2";
                    objetoscMn = 0.01;
                    objetoscZaokraglenie = "f2";
                    mocMn = 1.0;
                    mocZaokraglenie = "f0";
                    mocJedn = "kW";
                    break;
                case 2:
                    przeplywMn = 0.1;
                    przeplywZaokraglenie = "f1";
                    objetoscMn = 0.1;
                    objetoscZaokraglenie = "f1";
                    mocMn = 0.01;
                    mocZaokraglenie = "f2";
                    mocJedn = "MW";
                    break;
                // Any code outside 0..2 is treated like 3, the coarsest scale.
                case 3:
                default:
                    przeplywMn = 1.0;
                    przeplywZaokraglenie = "f0";
                    objetoscMn = 1.0;
                    objetoscZaokraglenie = "f0";
                    mocMn = 0.1;
                    mocZaokraglenie = "f1";
                    mocJedn = "MW";
                    break;
            }
            // Temperature scaling is fixed: raw 6543 gives 65.43 C for stored values and raw 654
            // gives 65.4 C for instantaneous ones.
            tempMn = 0.01;
            tempChwilowaMn = 0.1;
            tempJedn = "C";
            tempZaokraglenie = "f1";
            przeplywJedn = "m3/h";
            objetoscJedn = "m3";
            objetoscMasowaJedn = "ton";
        }
    }
}
