/*
 * Holds one document line row as DBRegistro-derived field-wrapper properties mixing int, double,
 * string and date wrappers, plus MasDatosLinea, the one plain string property, which is not a
 * field wrapper and sits beside the wrapped MasDatos.
 */
using DALDataObject;

namespace DBClases
{
    /// <summary>A document line of facturas_linea (or lineas_facturas), with its extra line data once read.</summary>
    public class DBFacturas_Linea : DBRegistro
    {
        /// <summary>
        /// Posicion and CodLinea are integer wrappers, as are Bromatolog, Decimales, IVA,
        /// numeroRbro, vidautilcont and vidautilfiscal.
        /// </summary>
        public CIntField Posicion { get; set; }
        public CIntField CodLinea { get; set; }
        public CStringField aplicaDtoG { get; set; }
        public CStringField Articulo { get; set; }
        public CIntField Bromatolog { get; set; }
        public CDoubleField Cantidad { get; set; }
        public CDoubleField CantidadIni { get; set; }
        /// <summary>
        /// ComAmorCont, comamorfiscal, comreval, comRevalCont and comRevalFisc are all date
        /// wrappers.
        /// </summary>
        public CDateTimeField ComAmorCont { get; set; }
        public CDateTimeField comamorfiscal { get; set; }
        public CDoubleField ComiLin { get; set; }
        public CDateTimeField comreval { get; set; }
        public CDateTimeField comRevalCont { get; set; }
        public CDateTimeField comRevalFisc { get; set; }
        public CDoubleField Conver { get; set; }
        public CIntField Decimales { get; set; }
        public CStringField Des { get; set; }
        public CDoubleField DtoLinea { get; set; }
        /// <summary>
        /// dtolincomp1 to dtolincomp3 share their numbers with the header's DtoComp1 to DtoComp3
        /// and sit beside DtoLinea, all doubles.
        /// </summary>
        public CDoubleField dtolincomp1 { get; set; }
        public CDoubleField dtolincomp2 { get; set; }
        public CDoubleField dtolincomp3 { get; set; }
        public CDoubleField EnlaContSaldo { get; set; }
        public CDoubleField EnLaContTipoc { get; set; }
        public CDateTimeField EnLaContVto { get; set; }
        public CDateTimeField EnLaFactFecha { get; set; }
        public CStringField Extension { get; set; }
        public CStringField Extension2 { get; set; }
        public CStringField Extension3 { get; set; }
        public CStringField Extension4 { get; set; }
        public CStringField Familia { get; set; }
        public CDateTimeField FechaEntrega { get; set; }
        public CDateTimeField fechaincorp { get; set; }
        public CDoubleField impuesto3 { get; set; }
        /// <summary>
        /// IVA here is an integer wrapper, while the header's iva1 to iva3 are doubles.
        /// </summary>
        public CIntField IVA { get; set; }
        public CStringField MasDatos { get; set; }
        public CStringField monefacimpor { get; set; }
        public CStringField MoneFob { get; set; }
        public CIntField numeroRbro { get; set; }
        /// <summary>
        /// Partida and RefePartida are text, while Vencimiento below is a date wrapper.
        /// </summary>
        public CStringField Partida { get; set; }
        public CDoubleField Precio { get; set; }
        public CDoubleField preciocomp { get; set; }
        public CStringField RefePartida { get; set; }
        public CStringField Rubro { get; set; }
        /// <summary>
        /// saldoenlacont through SaldoTRImpor are seven doubles whose names differ in case; C#
        /// names are case-sensitive, so code naming them must match each spelling exactly.
        /// </summary>
        public CDoubleField saldoenlacont { get; set; }
        public CDoubleField saldofob { get; set; }
        public CDoubleField SaldoImpor { get; set; }
        public CDoubleField saldomn { get; set; }
        public CDoubleField SaldoMNImpor { get; set; }
        public CDoubleField saldotr { get; set; }
        public CDoubleField SaldoTRImpor { get; set; }
        public CStringField Servicio { get; set; }
        public CDoubleField tcambioenlacont { get; set; }
        public CStringField TDatos { get; set; }
        public CStringField Unidad { get; set; }
        /// <summary>
        /// ValorOrigME and ValorOrigMN are doubles, as is Precio above.
        /// </summary>
        public CDoubleField ValorOrigME { get; set; }
        public CDoubleField ValorOrigMN { get; set; }
        public CDateTimeField Vencimiento { get; set; }
        public CIntField vidautilcont { get; set; }
        public CIntField vidautilfiscal { get; set; }
        public CDateTimeField vtoenlacont { get; set; }

        /// <summary>The line's extra data of the document's kind (DALFactura.GetMasDatosLineas).</summary>
        public string MasDatosLinea { get; set; }
    }
}
