using System;
using System.Collections.Generic;

namespace PSIGContracts
{
    /// <summary>A monitor's grid: its column headers, its rows and the routine that loads its routine columns.</summary>
    public class MonitorContract
    {
        public List<Header> Cabezal { get; set; }
        public List<Fila> Filas { get; set; }
        public string rutinaCarga { get; set; }
    }

    /// <summary>A grid column: its title, its position, whether it is returned, whether a routine fills it, and its type.</summary>
    public class Header
    {
        public string NombreColumna { get; set; }
        public int idColumna { get; set; }
        public bool devolver { get; set; }
        public bool llamarRutina { get; set; }
        public string TipoColumna { get; set; }
    }

    /// <summary>A grid row: the document's key and one cell per column.</summary>
    public class Fila
    {
        public DateTime Fecha { get; set; }
        public string TipoDoc { get; set; }
        public double Numero { get; set; }
        public List<Campo> Datos { get; set; }
    }

    /// <summary>A grid cell: its column and its value as text and, for its type, typed.</summary>
    public class Campo
    {
        public int idColumna { get; set; }
        public string ValorStr { get; set; }
        public int? ValorInt { get; set; }
        public double? ValorDouble { get; set; }
        public DateTime? ValorDateTime { get; set; }
        public bool? ValorBool { get; set; }
    }

    /// <summary>The key of a transaction.</summary>
    public class PKTransaccionContract
    {
        public DateTime Fecha { get; set; }
        public string TipoDoc { get; set; }
        public int Numero { get; set; }
    }
}
