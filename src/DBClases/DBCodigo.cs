/*
 * Holds one customer or supplier row as DBRegistro-derived auto-properties with no logic of their
 * own. Text columns use CStringField, FechaNac and FechaAlta use CDateTimeField, MCredito,
 * TolCredito, Comision and Dto1 to Dto3 use CDoubleField, and TCredito, TIva, TImp and TRuc use
 * CShortField.
 */
using DALDataObject;

namespace DBClases
{
    /// <summary>A row of codigos: a customer or supplier.</summary>
    public class DBCodigo : DBRegistro
    {
        public CStringField Codigo { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField Cedula { get; set; }
        public CDateTimeField FechaNac { get; set; }
        public CDateTimeField FechaAlta { get; set; }
        public CStringField Sexo { get; set; }
        public CStringField ECivil { get; set; }
        public CStringField RazonSoc { get; set; }
        public CStringField Direccion { get; set; }
        public CStringField Localidad { get; set; }
        public CStringField Depart { get; set; }
        public CStringField Pais { get; set; }
        public CStringField Telefono { get; set; }
        public CStringField Email { get; set; }
        public CStringField Fax { get; set; }
        public CStringField CPostal { get; set; }
        /// <summary>
        /// MCredito and TolCredito are doubles while TCredito between them is a short, so each
        /// takes a different wrapper type when assigned.
        /// </summary>
        public CDoubleField MCredito { get; set; }
        public CShortField TCredito { get; set; }
        public CDoubleField TolCredito { get; set; }
        public CStringField Contacto1 { get; set; }
        public CStringField Contacto2 { get; set; }
        public CStringField FormaPago { get; set; }
        public CStringField Lista { get; set; }
        public CStringField Vendedor { get; set; }
        public CStringField Exento { get; set; }
        public CStringField ExentoIAdic { get; set; }
        public CDoubleField Comision { get; set; }
        public CStringField Ruc { get; set; }
        /// <summary>
        /// Dto1 to Dto3 are three separate numbered doubles with no indexed access, so code
        /// handling them names each property.
        /// </summary>
        public CDoubleField Dto1 { get; set; }
        public CDoubleField Dto2 { get; set; }
        public CDoubleField Dto3 { get; set; }
        public CStringField Habilitado { get; set; }
        public CStringField MFactura { get; set; }
        /// <summary>
        /// TIva, TImp and TRuc are CShortField values, like TCredito above.
        /// </summary>
        public CShortField TIva { get; set; }
        public CShortField TImp { get; set; }
        public CStringField Obs1 { get; set; }
        public CStringField Obs2 { get; set; }
        public CShortField TRuc { get; set; }
        public CStringField Objeto { get; set; }
    }
}
