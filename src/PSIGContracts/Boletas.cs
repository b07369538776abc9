using System;

namespace PSIGContracts
{
    /// <summary>A range of text values; a null or empty end leaves that side open.</summary>
    public class RangoString
    {
        public string Desde { get; set; }
        public string Hasta { get; set; }
    }

    /// <summary>A range of dates; a null end leaves that side open.</summary>
    public class RangoDateTime
    {
        public DateTime? Desde { get; set; }
        public DateTime? Hasta { get; set; }
    }

    /// <summary>A range of numbers; a null end leaves that side open.</summary>
    public class RangoDouble
    {
        public double? Desde { get; set; }
        public double? Hasta { get; set; }
    }

    /// <summary>A customer's service tickets: how many and their hours.</summary>
    public class BoletasCliente
    {
        public string Cliente { get; set; }
        public int Boletas { get; set; }
        public double Horas { get; set; }
    }
}
