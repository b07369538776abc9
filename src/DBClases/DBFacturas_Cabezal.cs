/*
 * Holds one document header row as DBRegistro-derived field-wrapper properties, many of them in
 * numbered series: ten each of Bromatolog, DatoAux and FDatoAux, and three each of DtoComp and
 * iva, plus impuesto31 to impuesto33 and impuesto41 to impuesto43. Fecha, TipoDoc and Numero use
 * the same wrapper types as the link fields of DBEnlaces and DBFacturas_Enlaces. Two constructors
 * that set nothing and a TableName property returning a constant complete the class.
 */
using DALDataObject;

namespace DBClases
{
    /// <summary>A document header (invoice or other transaction) of facturas_cabezal.</summary>
    public class DBFacturas_Cabezal : DBRegistro
    {
        /// <summary>
        /// Fecha, TipoDoc and Numero have the same names and wrapper types as in DBEnlaces, and
        /// match FechaEnlace, TipoDocEnlace and NumeroEnlace of DBFacturas_Enlaces by type.
        /// </summary>
        public CDateTimeField Fecha { get; set; }
        public CStringField TipoDoc { get; set; }
        public CIntField Numero { get; set; }
        public CStringField Anulada { get; set; }
        public CIntField Asiento { get; set; }
        /// <summary>
        /// Bromatolog1 to Bromatolog10 are ten separate doubles with no indexed access; a loop over
        /// them must name each property.
        /// </summary>
        public CDoubleField Bromatolog1 { get; set; }
        public CDoubleField Bromatolog2 { get; set; }
        public CDoubleField Bromatolog3 { get; set; }
        public CDoubleField Bromatolog4 { get; set; }
        public CDoubleField Bromatolog5 { get; set; }
        public CDoubleField Bromatolog6 { get; set; }
        public CDoubleField Bromatolog7 { get; set; }
        public CDoubleField Bromatolog8 { get; set; }
        public CDoubleField Bromatolog9 { get; set; }
        public CDoubleField Bromatolog10 { get; set; }
        public CIntField CantCuotas { get; set; }
        public CIntField CantVenc { get; set; }
        public CStringField Cedula { get; set; }
        public CStringField Cliente { get; set; }
        public CStringField CodLocal { get; set; }
        public CDoubleField Comision { get; set; }
        public CStringField Contabilizada { get; set; }
        public CStringField Cumplido { get; set; }
        /// <summary>
        /// DatoAux1 to DatoAux10 are text, while the FDatoAux series below has the same ten numbers
        /// typed as dates.
        /// </summary>
        public CStringField DatoAux1 { get; set; }
        public CStringField DatoAux2 { get; set; }
        public CStringField DatoAux3 { get; set; }
        public CStringField DatoAux4 { get; set; }
        public CStringField DatoAux5 { get; set; }
        public CStringField DatoAux6 { get; set; }
        public CStringField DatoAux7 { get; set; }
        public CStringField DatoAux8 { get; set; }
        public CStringField DatoAux9 { get; set; }
        public CStringField DatoAux10 { get; set; }
        public CIntField DecPrecio { get; set; }
        public CStringField Direccion { get; set; }
        /// <summary>
        /// DtoComp1 to DtoComp3 and DtoGlobal are doubles; the line class has dtolincomp1 to
        /// dtolincomp3 with matching numbers.
        /// </summary>
        public CDoubleField DtoComp1 { get; set; }
        public CDoubleField DtoComp2 { get; set; }
        public CDoubleField DtoComp3 { get; set; }
        public CDoubleField DtoGlobal { get; set; }
        public CStringField Enlace { get; set; }
        public CStringField ExentoImp3 { get; set; }
        public CStringField ExentoImp4 { get; set; }
        public CStringField ExentoImpAdic { get; set; }
        public CStringField ExentoIva { get; set; }
        public CDateTimeField FDatoAux1 { get; set; }
        public CDateTimeField FDatoAux2 { get; set; }
        public CDateTimeField FDatoAux3 { get; set; }
        public CDateTimeField FDatoAux4 { get; set; }
        public CDateTimeField FDatoAux5 { get; set; }
        public CDateTimeField FDatoAux6 { get; set; }
        public CDateTimeField FDatoAux7 { get; set; }
        public CDateTimeField FDatoAux8 { get; set; }
        public CDateTimeField FDatoAux9 { get; set; }
        public CDateTimeField FDatoAux10 { get; set; }
        /// <summary>
        /// Fechagrab and FechaAsto are further date wrappers besides Fecha; FUltFact, Venc1 and
        /// Venc2 below are dates as well.
        /// </summary>
        public CDateTimeField Fechagrab { get; set; }
        public CDateTimeField FechaAsto { get; set; }
        public CStringField FormaPago { get; set; }
        public CDateTimeField FUltFact { get; set; }
        /// <summary>
        /// An integer wrapper, kept apart from the date-typed Fecha and Fechagrab fields.
        /// </summary>
        public CIntField Hora { get; set; }
        public CStringField Impresa { get; set; }
        /// <summary>
        /// Two groups of three doubles, numbered 31 to 33 and 41 to 43.
        /// </summary>
        public CDoubleField impuesto31 { get; set; }
        public CDoubleField impuesto32 { get; set; }
        public CDoubleField impuesto33 { get; set; }
        public CDoubleField impuesto41 { get; set; }
        public CDoubleField impuesto42 { get; set; }
        public CDoubleField impuesto43 { get; set; }
        public CStringField Impunuevo { get; set; }
        /// <summary>
        /// iva1 to iva3 are three doubles, numbered like DtoComp1 to DtoComp3.
        /// </summary>
        public CDoubleField iva1 { get; set; }
        public CDoubleField iva2 { get; set; }
        public CDoubleField iva3 { get; set; }
        public CStringField Libreta { get; set; }
        /// <summary>
        /// The only CShortField in the header; the other whole-number values use CIntField.
        /// </summary>
        public CShortField Lineas { get; set; }
        public CStringField Localidad { get; set; }
        public CStringField Lote { get; set; }
        public CStringField MasDatos { get; set; }
        public CStringField MasDatos2 { get; set; }
        public CStringField Moneda { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField Obs1 { get; set; }
        public CStringField Obs2 { get; set; }
        public CStringField Operador { get; set; }
        public CDoubleField PriCuota { get; set; }
        public CStringField RazonSocial { get; set; }
        public CStringField Rechazo { get; set; }
        public CDoubleField Redondeo { get; set; }
        public CStringField Ruc { get; set; }
        public CStringField Stock { get; set; }
        public CStringField Telefono { get; set; }
        public CDoubleField TipoCambio { get; set; }
        public CStringField TipoIngreso { get; set; }
        public CStringField Tipomdlin { get; set; }
        public CDateTimeField Venc1 { get; set; }
        public CDateTimeField Venc2 { get; set; }
        public CStringField Vendedor { get; set; }

        /// <summary>
        /// Its body assigns nothing, so every property keeps its default until set.
        /// </summary>
        public DBFacturas_Cabezal()
        {
        }

        /// <summary>A header of a database of the kind given; the kind changes nothing here.</summary>
        public DBFacturas_Cabezal(TipoBD pTipoBD)
        {
        }

        /// <summary>The table the headers are kept in.</summary>
        public string TableName
        {
            // A constant, so the name does not depend on the TipoBD passed to the constructor
            // above.
            get { return "facturas_cabezal"; }
        }
    }
}
