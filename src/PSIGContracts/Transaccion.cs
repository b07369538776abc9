/*
 * Holds a transaction as plain data: the header fields, its lines, payments and links, and the tax
 * rates, per-slot sums and totals side by side. Nothing here computes; each total holds whatever
 * was last set into it. Small classes keyed by Posicion tie the parts together: a slot's rate, its
 * net and its tax each sit in their own list and meet only through an equal Posicion. No
 * constructor runs, so every list starts null, every number 0, every flag false and every date
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace PSIGContracts
{
    /// <summary>A transaction (document header) with its lines, payments and links, and the totals worked out from its lines.</summary>
    public class TransaccionContract
    {
        /// <summary>
        /// An unset date reads as DateTime.MinValue, the same as the earliest real date, so set
        /// each date the document needs.
        /// </summary>
        public DateTime Fecha { get; set; }
        public string TipoDoc { get; set; }
        public int Numero { get; set; }
        /// <summary>
        /// These flags all start false; a new object reads as false in each until the document's
        /// real values are set.
        /// </summary>
        public bool Anulada { get; set; }
        public bool Contabilizada { get; set; }
        public bool Cumplido { get; set; }
        public bool Impresa { get; set; }
        public bool Stock { get; set; }
        public bool ImpuNuevo { get; set; }
        public bool ExentoIva { get; set; }
        public bool ExentoImpAdic { get; set; }
        public bool ExentoImp3 { get; set; }
        public bool ExentoImp4 { get; set; }
        /// <summary>
        /// A plain number here, while the account statement lines carry a whole Asiento object.
        /// </summary>
        public int Asiento { get; set; }
        public int CantCuotas { get; set; }
        /// <summary>
        /// Stored apart from Lineas; nothing here keeps it equal to Lineas.Count, so change both
        /// when lines are added or removed.
        /// </summary>
        public int CantLineas { get; set; }
        public int CantVenc { get; set; }
        public int DecPrecio { get; set; }
        public int Hora { get; set; }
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
        public string MasDatos2 { get; set; }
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
        public DateTime FechaGrab { get; set; }
        public DateTime FechaAsto { get; set; }
        public DateTime FUltFact { get; set; }
        public DateTime Venc1 { get; set; }
        public DateTime Venc2 { get; set; }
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
        /// Each entry names its slot in Posicion rather than by its place in the list, and the same
        /// numbers key SumaNet and TotalesIva.
        /// </summary>
        public List<GrpIVA> IVAS { get; set; }
        public List<GrpImpuestoAdicional> ImpuestosAdicionales { get; set; }
        /// <summary>
        /// Captions and values share the DatosAuxiliar type and differ only by the list holding
        /// them; a caption, its value and its VaDatosAuxiliares flag meet by Posicion.
        /// </summary>
        public List<DatosAuxiliar> CaptionDatoAux { get; set; }
        public List<DatosAuxiliar> DatosAuxiliares { get; set; }
        public List<VaDatosAuxiliares> VaDatosAuxiliares { get; set; }
        /// <summary>
        /// Each Suma field shares its stem with a line field, as SumaBrutoRSIV with BrutoRSIV and
        /// SumaNetoSIV with NetoSIV; being stored, they go stale when a line changes until set
        /// again.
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
        public double SumaIComiLiSIV { get; set; }
        public List<SumaNetos> SumaNet { get; set; }
        public List<TotalesIVA> TotalesIva { get; set; }
        /// <summary>
        /// Held apart from TotalesIva; nothing here keeps it equal to the sum of that list's TotIva
        /// values.
        /// </summary>
        public double TotIva { get; set; }
        public List<SumaNetosAdicionales> SumaNetAdicionales { get; set; }
        public List<TotalesAdicional> TotalesAdicional { get; set; }
        /// <summary>
        /// Likewise held apart from the TotAdicional values of TotalesAdicional.
        /// </summary>
        public double TotAdic { get; set; }
        public double SumaNetEAdic { get; set; }
        public double TotalAPagar { get; set; }
        public double TRedondeo { get; set; }
        public double Saldo { get; set; }
        public double SegundaCuo { get; set; }
        /// <summary>
        /// Null until set, like the three lists below, so code adding a line or payment must create
        /// the list first.
        /// </summary>
        public List<TransaccionLineaContract> Lineas { get; set; }
        public List<MedioDePagoContract> MediosDePago { get; set; }
        public List<FacturasEnlacesContract> Enlaces { get; set; }
        public List<EnlazadoContract> Enlazados { get; set; }
    }

    /// <summary>A transaction line with the amounts worked out for it. Iva is the line's VAT rate slot and IvaIndice its VAT amount; AdicionalIndice is the additional-tax slot and Adicional its amount.</summary>
    public class TransaccionLineaContract
    {
        /// <summary>
        /// Separate from the line's index in Lineas; nothing here renumbers it when lines are moved
        /// or removed.
        /// </summary>
        public int Posicion { get; set; }
        public int CodLinea { get; set; }
        public string Articulo { get; set; }
        public string Des { get; set; }
        public string DescripcionArticulo { get; set; }
        public string Familia { get; set; }
        public string MasDatos { get; set; }
        public string MasDatosLinea { get; set; }
        public string MoneFob { get; set; }
        public string Partida { get; set; }
        public string RefepPartida { get; set; }
        public string Rubro { get; set; }
        public string Servicio { get; set; }
        public string TDatos { get; set; }
        public string Unidad { get; set; }
        /// <summary>
        /// Each extension carries its own Posicion, so the list order need not match it.
        /// </summary>
        public List<GrpExtension> Extensiones { get; set; }
        public double Iva { get; set; }
        public double IvaIndice { get; set; }
        public double Adicional { get; set; }
        public int AdicionalIndice { get; set; }
        public int Decimales { get; set; }
        public int NumeroRbro { get; set; }
        public int VidaUtilCont { get; set; }
        public int VidaUtilFisc { get; set; }
        public bool AplicaDtoG { get; set; }
        /// <summary>
        /// Cantidad and CantidadIni are both kept, and nothing here ties one to the other.
        /// </summary>
        public double Cantidad { get; set; }
        public double CantidadIni { get; set; }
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
        /// These per-line amounts are stored, not derived; a line built by hand reads 0 in each
        /// until something sets them.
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
        public double ImponibleAdicional { get; set; }
        public double EnLaContSaldo { get; set; }
        public double EnLaContTipoc { get; set; }
        public double SaldoImpor { get; set; }
        public double SaldoMNImpor { get; set; }
        public double SaldoTRImpor { get; set; }
        public double TCambioEnLaCont { get; set; }
        public double ValorOrigME { get; set; }
        public double ValorOrigMN { get; set; }
        /// <summary>
        /// Unset dates stay DateTime.MinValue, as in the header.
        /// </summary>
        public DateTime ComAmorCont { get; set; }
        public DateTime ComAmorFiscal { get; set; }
        public DateTime ComReval { get; set; }
        public DateTime ComRevalCont { get; set; }
        public DateTime ComRevalFisc { get; set; }
        public DateTime EnLaContVto { get; set; }
        public DateTime EnLaFactFecha { get; set; }
        public DateTime FechaEntrega { get; set; }
        public DateTime FechaIncorp { get; set; }
    }

    /// <summary>A VAT rate of a document, by its slot.</summary>
    public class GrpIVA
    {
        /// <summary>
        /// The slot number by which lines and the per-slot lists find this rate.
        /// </summary>
        public int Posicion { get; set; }
        public double IVA { get; set; }
    }

    /// <summary>An additional-tax rate of a document, by its slot.</summary>
    public class GrpImpuestoAdicional
    {
        /// <summary>
        /// A numbering of its own, separate from the VAT slots of GrpIVA.
        /// </summary>
        public int Posicion { get; set; }
        public double ImpuestoAdicional { get; set; }
    }

    /// <summary>An auxiliary datum (or its caption) of a document, by its position.</summary>
    public class DatosAuxiliar
    {
        public int Posicion { get; set; }
        public string DatoAux { get; set; }
    }

    /// <summary>Whether the auxiliary datum at the position is shown.</summary>
    public class VaDatosAuxiliares
    {
        /// <summary>
        /// Matches the Posicion of a DatosAuxiliar; Valor false means that datum is not shown.
        /// </summary>
        public int Posicion { get; set; }
        public bool Valor { get; set; }
    }

    /// <summary>The net taxed at one VAT slot (slot 0: untaxed).</summary>
    public class SumaNetos
    {
        /// <summary>
        /// Keys this net to the GrpIVA rate and TotalesIVA amount of the same slot.
        /// </summary>
        public int Posicion { get; set; }
        public double SumaNeto { get; set; }
    }

    /// <summary>The VAT of one slot.</summary>
    public class TotalesIVA
    {
        /// <summary>
        /// Same slot numbering as GrpIVA and SumaNetos.
        /// </summary>
        public int Posicion { get; set; }
        public double TotIva { get; set; }
    }

    /// <summary>The net taxed at one additional-tax slot.</summary>
    public class SumaNetosAdicionales
    {
        /// <summary>
        /// Keyed by the additional-tax slots of GrpImpuestoAdicional, not the VAT slots.
        /// </summary>
        public int Posicion { get; set; }
        public double SumaNetoAdicional { get; set; }
    }

    /// <summary>The additional tax of one slot.</summary>
    public class TotalesAdicional
    {
        /// <summary>
        /// Pairs with the SumaNetosAdicionales entry of the same Posicion.
        /// </summary>
        public int Posicion { get; set; }
        public double TotAdicional { get; set; }
    }

    /// <summary>One of the four extensions of a line.</summary>
    public class GrpExtension
    {
        /// <summary>
        /// The extension's place among the line's extensions; Extension stays null when unset.
        /// </summary>
        public int Posicion { get; set; }
        public string Extension { get; set; }
    }
}
