/*
 * Carries an invoice between layers as plain data: FacturaContract holds the header, the totals
 * and four lists, whose elements are a line, a payment and a link in either direction. No member
 * has behaviour or validation, so each value is whatever the filling code set. Anything left unset
 * keeps the language default: null for strings and lists, false, zero or DateTime.MinValue.
 * MedioDePagoContract repeats the fields of DBMediosDePago as plain types and adds Cotizacion.
 */
using System;
using System.Collections.Generic;

namespace PSIGContracts
{
    /// <summary>An invoice with its lines, payments and links, and the totals worked out from its lines.</summary>
    public class FacturaContract
    {
        /// <summary>
        /// Fecha, TipoDoc and Numero are the same three values that FacturasEnlacesContract and
        /// EnlazadoContract carry, so a link can be matched to the invoice it names by comparing
        /// them.
        /// </summary>
        public DateTime Fecha { get; set; }
        public string TipoDoc { get; set; }
        public int Numero { get; set; }
        public string Serie { get; set; }
        /// <summary>
        /// Every flag defaults to false, so an unset flag reads the same as an explicit no.
        /// </summary>
        public bool Anulada { get; set; }
        public bool Contabilizada { get; set; }
        public bool Cumplido { get; set; }
        public bool Impresa { get; set; }
        public bool Stock { get; set; }
        public bool NotaDeCredito { get; set; }
        public bool ImpuNuevo { get; set; }
        public bool ExentoIva { get; set; }
        public bool ExentoImpAdic { get; set; }
        public bool ExentoImp3 { get; set; }
        public bool ExentoImp4 { get; set; }
        public bool VaDatoAux1 { get; set; }
        public bool VaDatoAux2 { get; set; }
        public bool VaDatoAux3 { get; set; }
        public bool VaDatoAux4 { get; set; }
        public int Asiento { get; set; }
        public int CantCuotas { get; set; }
        /// <summary>
        /// CantLineas is a plain number; nothing in this class keeps it equal to Lineas.Count, so a
        /// reader that trusts one may disagree with the other.
        /// </summary>
        public int CantLineas { get; set; }
        public int CantVenc { get; set; }
        public int DecPrecio { get; set; }
        public int Hora { get; set; }
        /// <summary>
        /// The auxiliary data come as four numbered triples, VaDatoAuxN, CaptionDatoAuxN and
        /// DatoAuxN, tied only by their number. CaptiondatoAux3 and Datoaux4 are spelled with that
        /// casing, and code that reaches them by name has to use it as spelled.
        /// </summary>
        public string CaptionDatoAux1 { get; set; }
        public string CaptionDatoAux2 { get; set; }
        public string CaptiondatoAux3 { get; set; }
        public string CaptionDatoAux4 { get; set; }
        public string DatoAux1 { get; set; }
        public string DatoAux2 { get; set; }
        public string DatoAux3 { get; set; }
        public string Datoaux4 { get; set; }
        public string Cedula { get; set; }
        public string Cliente { get; set; }
        public string CodLocal { get; set; }
        public string Direccion { get; set; }
        public string Enlace { get; set; }
        public string FormaPago { get; set; }
        public string Libreta { get; set; }
        public string Localidad { get; set; }
        public string Lote { get; set; }
        public string MasDatos { get; set; }
        public string Moneda { get; set; }
        public string Nombre { get; set; }
        public string Obs1 { get; set; }
        public string Obs2 { get; set; }
        public string Operador { get; set; }
        public string RazonSocial { get; set; }
        public string Rechazo { get; set; }
        public string Ruc { get; set; }
        public string Telefono { get; set; }
        public string TipoIngreso { get; set; }
        public string Vendedor { get; set; }
        /// <summary>
        /// These dates are not nullable; an unset one holds DateTime.MinValue, which cannot be told
        /// apart from a value deliberately set to it.
        /// </summary>
        public DateTime FechaGrab { get; set; }
        public DateTime FechaAsto { get; set; }
        public DateTime FUltFact { get; set; }
        public DateTime Venc1 { get; set; }
        public DateTime Venc2 { get; set; }
        /// <summary>
        /// Four tax groups of three numbered values each, Iva, Bromatolog, Impuesto3 and Impuesto4,
        /// sit beside the four Exento flags above.
        /// </summary>
        public double Iva1 { get; set; }
        public double Iva2 { get; set; }
        public double Iva3 { get; set; }
        public double Bromatolog1 { get; set; }
        public double Bromatolog2 { get; set; }
        public double Bromatolog3 { get; set; }
        public double Impuesto31 { get; set; }
        public double Impuesto32 { get; set; }
        public double Impuesto33 { get; set; }
        public double Impuesto41 { get; set; }
        public double Impuesto42 { get; set; }
        public double Impuesto43 { get; set; }
        public double DtoGlobal { get; set; }
        public double DtoComp1 { get; set; }
        public double DtoComp2 { get; set; }
        public double DtoComp3 { get; set; }
        public double Comision { get; set; }
        public double PriCuota { get; set; }
        public double Redondeo { get; set; }
        public double TipoCambio { get; set; }
        /// <summary>
        /// From here to SumaNetoSIV, each total has a line field with the same name minus Suma, for
        /// example SumaBrutoSIV and BrutoSIV. Nothing in the class computes or checks one from the
        /// other.
        /// </summary>
        public double SumaBrutoRSIV { get; set; }
        public double SumaBrutoRCIV { get; set; }
        public double SumaBrutoSIV { get; set; }
        public double SumaBrutoCIV { get; set; }
        public double SumaDesLinSIV { get; set; }
        public double SumaDesLinCIV { get; set; }
        public double SumaDesGloSIV { get; set; }
        public double SumaDesGloCIV { get; set; }
        public double SumaTDesLinSIV { get; set; }
        public double SumaTDesLinCIV { get; set; }
        public double SumaNetoSIV { get; set; }
        /// <summary>
        /// SumaIComiLiSIV and the totals after it have no line field of the same stem.
        /// </summary>
        public double SumaIComiLiSIV { get; set; }
        public double SumaNet0 { get; set; }
        public double SumaNet1 { get; set; }
        public double SumaNet2 { get; set; }
        public double TotIva1 { get; set; }
        public double TotIva2 { get; set; }
        public double TotIva { get; set; }
        public double SumaNetBrom1 { get; set; }
        public double SumaNetBrom2 { get; set; }
        public double SumaNetBrom3 { get; set; }
        public double TotBrom1 { get; set; }
        public double TotBrom2 { get; set; }
        public double TotBrom3 { get; set; }
        public double TotBrom { get; set; }
        public double SumaNetEBrom { get; set; }
        public double TotalAPagar { get; set; }
        public double TRedondeo { get; set; }
        public double Saldo { get; set; }
        public double SegundaCuo { get; set; }
        /// <summary>
        /// The four lists have no initializer, so each is null until set; code that iterates them
        /// has to expect null as well as empty.
        /// </summary>
        public List<FacturaLineaContract> Lineas { get; set; }
        public List<MedioDePagoContract> MediosDePago { get; set; }
        public List<FacturasEnlacesContract> Enlaces { get; set; }
        public List<EnlazadoContract> Enlazados { get; set; }
    }

    /// <summary>An invoice line with the amounts worked out for it.</summary>
    public class FacturaLineaContract
    {
        /// <summary>
        /// A line names no invoice of its own; it belongs to the FacturaContract whose Lineas list
        /// holds it.
        /// </summary>
        public string Articulo { get; set; }
        public string Des { get; set; }
        public string DescripcionArticulo { get; set; }
        public string Extension { get; set; }
        public string Familia { get; set; }
        public string MasDatos { get; set; }
        public string MoneFacImpor { get; set; }
        public string Partida { get; set; }
        public string Rubro { get; set; }
        public string Servicio { get; set; }
        public string Unidad { get; set; }
        public string MasDatosLinea { get; set; }
        public int CodLinea { get; set; }
        public int IvaIndice { get; set; }
        public int BromatologIndice { get; set; }
        public int Decimales { get; set; }
        public int NumeroRbro { get; set; }
        public int VidaUtilCont { get; set; }
        public int VidaUtilFiscal { get; set; }
        public bool AplicaDtoG { get; set; }
        public double Cantidad { get; set; }
        public double CantidadIni { get; set; }
        public double CantidadKg { get; set; }
        public double Precio { get; set; }
        public double PrecioSIV { get; set; }
        public double PrecioCIV { get; set; }
        public double DtoLinea { get; set; }
        public double DtoLinComp1 { get; set; }
        public double DtoLinComp2 { get; set; }
        public double DtoLinComp3 { get; set; }
        public double ComiLin { get; set; }
        public double Conver { get; set; }
        public double PrecioComp { get; set; }
        public double Impuesto3 { get; set; }
        /// <summary>
        /// The SIV and CIV pairs from BrutoRSIV to TDesLinCIV, and NetoSIV, share their stems with
        /// the invoice totals. NetoCIV, ImponibleIVA and the fields after them have no Suma total
        /// of the same name.
        /// </summary>
        public double BrutoRSIV { get; set; }
        public double BrutoRCIV { get; set; }
        public double BrutoSIV { get; set; }
        public double BrutoCIV { get; set; }
        public double DesLinSIV { get; set; }
        public double DesLinCIV { get; set; }
        public double DesGloSIV { get; set; }
        public double DesGloCIV { get; set; }
        public double TDesLinSIV { get; set; }
        public double TDesLinCIV { get; set; }
        public double NetoSIV { get; set; }
        public double NetoCIV { get; set; }
        public double ImponibleIVA { get; set; }
        public double ImponibleBROM { get; set; }
        public double Iva { get; set; }
        public double Brom { get; set; }
        public double SaldoEnLaCont { get; set; }
        public double SaldoFob { get; set; }
        public double SaldoMN { get; set; }
        public double SaldoTR { get; set; }
        public double TCambioEnLaCont { get; set; }
        /// <summary>
        /// As on the invoice, these dates are not nullable and read DateTime.MinValue when unset.
        /// </summary>
        public DateTime ComAmorCont { get; set; }
        public DateTime ComAmorFiscal { get; set; }
        public DateTime ComReval { get; set; }
        public DateTime FechaIncorp { get; set; }
        public DateTime Vencimiento { get; set; }
        public DateTime VtoEnLaCont { get; set; }
    }

    /// <summary>A payment of a document, with the exchange rate it implies and the description of its kind.</summary>
    public class MedioDePagoContract
    {
        /// <summary>
        /// Each field except Cotizacion repeats one of DBMediosDePago with the same name, its
        /// CIntField, CStringField, CDoubleField or CDateTimeField carried as int, string, double
        /// or DateTime.
        /// </summary>
        public int TipoMov { get; set; }
        public string TipoMovDescripcion { get; set; }
        public string Codigo { get; set; }
        public string FormaPago { get; set; }
        public string Banco { get; set; }
        public string NroCheque { get; set; }
        public string Moneda { get; set; }
        public double ImpMoneOrig { get; set; }
        public double ImportePesos { get; set; }
        /// <summary>
        /// DBMediosDePago has no Cotizacion property, so a mediosdepago row loaded through
        /// DBRegistro gives no value for it.
        /// </summary>
        public double Cotizacion { get; set; }
        public int CantCuotas { get; set; }
        public DateTime PrimeraCuota { get; set; }
        public DateTime Vencimiento { get; set; }
        public DateTime Vencimiento2 { get; set; }
    }

    /// <summary>A document that the document links to.</summary>
    public class FacturasEnlacesContract
    {
        /// <summary>
        /// Fecha, TipoDoc and Numero together form the linked document's key, the same three fields
        /// FacturaContract starts with.
        /// </summary>
        public DateTime Fecha { get; set; }
        public string TipoDoc { get; set; }
        public int Numero { get; set; }
    }

    /// <summary>A document that links to the document.</summary>
    public class EnlazadoContract
    {
        /// <summary>
        /// Shaped the same as FacturasEnlacesContract; only the list holding it, Enlazados rather
        /// than Enlaces, tells the direction of the link.
        /// </summary>
        public DateTime Fecha { get; set; }
        public string TipoDoc { get; set; }
        public int Numero { get; set; }
    }
}
