/*
 * Declares two data classes with no logic that share several property names and types but no base
 * class, so values must be copied from one to the other by hand.
 */
namespace BranoNo.DataStructures
{
    public class Table_ReadCodeInfo
    {
        public string KodKreskowy { get; set; }
        public string Nazwa { get; set; }
        public float? CenaPC { get; set; }
        public float? CenaPC2 { get; set; }
        public float? IloscPC { get; set; }
        public string Indeks { get; set; }
        /// <summary>
        /// Unlike the float? price and quantity properties above, these quantities are held as
        /// strings, so a caller must convert them before any arithmetic.
        /// </summary>
        public string IloscSpisana { get; set; }
        public string IloscZadana { get; set; }
        public string IloscSpisanaGrupa { get; set; }
        public string CenaZaJednostke { get; set; }
        public string Jednostka { get; set; }
        public string Komunikat { get; set; }
        public int Kolor { get; set; }
    }

    /// <summary>
    /// Lighter form without the string quantity properties, adding float? and string extras such as
    /// Dzielnik, CenaPCMin and Kaucja.
    /// </summary>
    public class Table_ReadCodeInfoSimple
    {
        public string KodKreskowy { get; set; }
        public string Nazwa { get; set; }
        public float? CenaPC { get; set; }
        public float? CenaPC2 { get; set; }
        public float? IloscPC { get; set; }
        public string Indeks { get; set; }
        public string Jednostka { get; set; }
        public string CenaZaJednostke { get; set; }
        public string Gramatura { get; set; }
        public float? Dzielnik { get; set; }
        public float? CenaPCMin { get; set; }
        public string Par1 { get; set; }
        public string Par2 { get; set; }
        public float? Kaucja { get; set; }
        public string Komunikat { get; set; }
        public int Kolor { get; set; }
    }
}
