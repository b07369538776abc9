/*
 * Holds one article row as DBRegistro-derived auto-properties, each value in its own typed field
 * wrapper; every value is a CStringField except FechaVto, the one CDateTimeField.
 */
using DALDataObject;

namespace DBClases
{
    /// <summary>A row of articulos: an article; Familia is its whole family code.</summary>
    public class DBArticulo : DBRegistro
    {
        public CStringField Articulo { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField ClaveAuxiliar { get; set; }
        public CStringField Activo { get; set; }
        public CStringField Familia { get; set; }
        public CStringField Lista { get; set; }
        public CStringField Atributos { get; set; }
        public CStringField Ubicacion { get; set; }
        public CStringField Partida { get; set; }
        /// <summary>
        /// The row's only date-typed value; code that needs a date from an article reads it here,
        /// since every other column of the row is text.
        /// </summary>
        public CDateTimeField FechaVto { get; set; }
        public CStringField Abc { get; set; }
        public CStringField Zafra { get; set; }
        public CStringField CtrlStock { get; set; }
        public CStringField CodigoBarras { get; set; }
        public CStringField Grar { get; set; }
        public CStringField NombreExt { get; set; }
        public CStringField Serie { get; set; }
        public CStringField TipoVar { get; set; }
    }
}
