/*
 * Loads invoice headers and lines, turns them into contract objects, and computes each line's
 * taxes and the invoice totals. GetFacturaContract stores each header in the shared header field
 * and then calls CargarDatosACabezal. That method picks the line table, converts the header, and
 * runs every line through SumarUnaLineaEn, whose helpers strip included taxes from prices, apply
 * discounts, compute IVA and additional tax, and add the results into the invoice sums.
 * CargarDatosACabezalTransacciones builds a TransaccionContract instead and passes it to
 * CalculoVirtualAuxiliar. Parameters are cached in instance fields, so one instance carries state
 * across invoices and works on one invoice at a time.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.Odbc;
using System.Collections.Generic;

using DBClases;
using DALDataObject;
using Utils;
using DALDataObjectEspecificos;
using ConnectionUtils;

using PSIGContracts;
using System.Linq;

namespace DotNet
{
    /// <summary>
    /// CalculoVirtualDotNet Clase para realizar los CalculosVirtuales
    /// </summary>
    public class CalculoVirtualDotNet : TablasDotNet
    {
        /// <summary>
        /// Header record that every conversion and calculation method reads. GetFacturaContract
        /// assigns it before each CargarDatosACabezal call. A caller of
        /// CargarDatosACabezalTransacciones has to assign it first, because that method reads its
        /// TipoDoc straight away. GetPorcentajeBromDeFactura also reads rates 4 to 9 from it, so it
        /// has to stay the header of the invoice held in l_factura while lines are summed.
        /// </summary>
        public DBFacturas_Cabezal gDBFacturasCabezal;
        /// <summary>
        /// Propriedade que guarda se e necessario usar o CantidadIni ou a Cantidad para calcular.
        /// </summary>
        public bool gCantidadIni { get; set; }
        /// <summary>
        /// The current invoice, line and parameter sets of this instance, read from here by the
        /// calculation methods.
        /// </summary>
        FacturaContract l_factura;
        /// <summary>
        /// Line being calculated. CargarDatosACabezal sets it to each converted line in turn.
        /// SumarUnaLineaEn and its helpers then read and overwrite its amounts before the same
        /// object is added to the invoice's line list.
        /// </summary>
        FacturaLineaContract l_linea;
        /// <summary>
        /// Document parameters for the current header's TipoDoc, taken from tablaParamDoc at the
        /// start of each load. IVAIncl and ImpAdicIncl with value 2 or 4 mark a tax as included in
        /// the price; with value 1 the line is summed as untaxed for that tax. RelIVAImpAdic 1 or 2
        /// computes IVA on the net, 2 also adds that IVA to the additional-tax base, and 3 computes
        /// IVA on the net plus the additional tax.
        /// </summary>
        DBParamDoc l_paramDoc;
        /// <summary>
        /// Cache of document parameters keyed by document type, made for each instance.
        /// </summary>
        Hashtable tablaParamDoc;
        /// <summary>
        /// Invoice parameters holding up to fifteen currency codes with their rounding steps.
        /// CargarDatosACabezal loads them on first use and keeps them for later invoices.
        /// GetMonedaARedondearDeParamFac reads them for every line, so they must be loaded before
        /// any line is summed.
        /// </summary>
        DBParamFac l_paramFac;
        /// <summary>
        /// Loaded once, on first use, and kept for later invoices of this instance.
        /// </summary>
        DBParam_Sistema l_paramSis;
        /// <summary>
        /// Created once per instance and handed to Util.GetTipomdlin for every invoice, so anything
        /// that call keeps in it carries over from one invoice to the next.
        /// </summary>
        private Dictionary<string, object> gOrigenRutina;

        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        /// <param name="p_connectionString">String de conexion.</param>
        public CalculoVirtualDotNet(string p_connectionString) : base(p_connectionString)
        {
            _AliasTabla = "fc";
            // Starts empty. Both load methods pass it to DALFactura.GetParamDoc when a document
            // type is not yet a key, then read that type's entry from it, so each type is queried
            // at most once per instance.
            tablaParamDoc = new Hashtable();
            // Lines are priced on CantidadIni unless a caller sets gCantidadIni to false before
            // loading. SumarUnaLineaEn checks the flag again for every line.
            gCantidadIni = true;
            gOrigenRutina = new Dictionary<string, object>();
        }

        /// <summary>
        /// Metodo que convirte de una clase a la otra, de CLinea a FacturaLineaContract
        /// </summary>
        /// <param name="cLinea">CLase a convertir</param>
        /// <returns>CLase convertida en la contract</returns>
        private FacturaLineaContract FromCFactura_lineaToFacturaLineaContract(DBFacturas_Linea cLinea)
        {
            // Copies the stored line fields into a new contract and trims trailing blanks from the
            // text fields. A field that is null on the record keeps the contract's default. Every
            // computed amount (gross, discounts, net, bases, taxes, tax-free and tax-included
            // prices) is set to 0 here, and SumarUnaLineaEn fills them in afterwards from Precio,
            // the quantity, the discounts and the tax indices.
            FacturaLineaContract lReturn = new FacturaLineaContract();

            UtilDAL lUtilDAL = new UtilDAL();

            //AplicaDtoG
            if (cLinea.aplicaDtoG != null)
            {
                // aplicaDtoG is stored as text, and UtilDAL.FromStringToBool turns it into a flag.
                // SumarUnaLineaEn enters the line-discount step when this flag is set or when
                // DtoLinea is nonzero.
                lReturn.AplicaDtoG = lUtilDAL.FromStringToBool(cLinea.aplicaDtoG.Value);
            }

            //Articulo
            if (cLinea.Articulo != null)
            {
                // Trailing blanks are dropped here, as for every text field of the line, so later
                // comparisons see the bare code.
                lReturn.Articulo = cLinea.Articulo.Value.TrimEnd();
            }

            //BROM
            if (cLinea.Bromatolog != null)
            {
                // The single Bromatolog column fills both Brom and BromatologIndice.
                // SumarUnaLineaEn resets Brom to 0 before it computes the additional tax, so only
                // BromatologIndice, which picks the rate, survives from the record.
                lReturn.Brom = (double)cLinea.Bromatolog.Value;
            }

            //BromatologIndice
            if (cLinea.Bromatolog != null)
            {
                // BromatologIndice selects the additional-tax rate. Indices 1 to 3 come from the
                // invoice's Bromatolog1 to 3, indices 4 to 9 from the header, and 0 means the line
                // carries no additional tax.
                lReturn.BromatologIndice = cLinea.Bromatolog.Value;
            }

            //BrutoCIV
            //BrutoRCIV
            //BrutoRSIV
            //BrutoSIV
            lReturn.BrutoCIV = 0;
            lReturn.BrutoRCIV = 0;
            lReturn.BrutoRSIV = 0;
            lReturn.BrutoSIV = 0;

            //Cantidad
            if (cLinea.Cantidad != null)
            {
                // Both Cantidad and CantidadIni are copied. gCantidadIni decides which one
                // SumarUnaLineaEn multiplies by the price.
                lReturn.Cantidad = cLinea.Cantidad.Value;
            }

            //CantidadIni
            if (cLinea.CantidadIni != null)
            {
                lReturn.CantidadIni = cLinea.CantidadIni.Value;
            }

            //CantidadKg
            lReturn.CantidadKg = 0;

            //CodLinea
            if (cLinea.CodLinea != null)
            {
                lReturn.CodLinea = cLinea.CodLinea.Value;
            }

            //ComAmorCont
            if (cLinea.ComAmorCont != null)
            {
                lReturn.ComAmorCont = cLinea.ComAmorCont.Value;
            }

            //ComAmorFiscal
            if (cLinea.comamorfiscal != null)
            {
                lReturn.ComAmorFiscal = cLinea.comamorfiscal.Value;
            }

            //ComiLin
            if (cLinea.ComiLin != null)
            {
                lReturn.ComiLin = cLinea.ComiLin.Value;
            }

            //ComReval
            if (cLinea.comreval != null)
            {
                lReturn.ComReval = cLinea.comreval.Value;
            }

            //Conver
            if (cLinea.Conver != null)
            {
                lReturn.Conver = cLinea.Conver.Value;
            }

            //Decimales
            if (cLinea.Decimales != null)
            {
                lReturn.Decimales = cLinea.Decimales.Value;
            }

            //Des
            if (cLinea.Des != null)
            {
                lReturn.Des = cLinea.Des.Value.TrimEnd();
                // The description goes into both Des and DescripcionArticulo, each trimmed the
                // same way.
                lReturn.DescripcionArticulo = cLinea.Des.Value.TrimEnd();
            }

            //DesGloCIV
            //DesGloSIV
            //DesLinCIV
            //DesLinSIV
            lReturn.DesGloCIV = 0;
            lReturn.DesGloSIV = 0;
            lReturn.DesLinCIV = 0;
            lReturn.DesLinSIV = 0;

            //DtoLinComp1
            if (cLinea.dtolincomp1 != null)
            {
                lReturn.DtoLinComp1 = cLinea.dtolincomp1.Value;
            }

            //DtoLinComp2
            if (cLinea.dtolincomp2 != null)
            {
                lReturn.DtoLinComp2 = cLinea.dtolincomp2.Value;
            }

            //DtoLinComp3
            if (cLinea.dtolincomp3 != null)
            {
                lReturn.DtoLinComp3 = cLinea.dtolincomp3.Value;
            }

            //DtoLinea
            if (cLinea.DtoLinea != null)
            {
                // DtoLinea is a percentage that SumarUnaLineaEn takes off the gross, e.g. 10 takes
                // 20 off 200. A value above 99 makes the whole gross the line discount.
                lReturn.DtoLinea = cLinea.DtoLinea.Value;
            }

            //Extension
            if (cLinea.Extension.Value != null)
            {
                // Extension may already hold Extension to Extension4 joined by semicolons, because
                // CargarDatosACabezal merges them on the record before conversion.
                lReturn.Extension = cLinea.Extension.Value.TrimEnd();
            }

            //Familia
            if (cLinea.Familia != null)
            {
                lReturn.Familia = cLinea.Familia.Value.TrimEnd();
            }

            //Fecha de incorporacion
            if (cLinea.fechaincorp != null)
            {
                lReturn.FechaIncorp = cLinea.fechaincorp.Value;
            }

            //ImponibleBROM
            //ImponibleIVA
            lReturn.ImponibleBROM = 0;
            // Both taxable bases start at 0. SumarUnaLineaEn sets each one from NetoSIV only when
            // its tax applies to the invoice.
            lReturn.ImponibleIVA = 0;

            //impuesto3
            if (cLinea.impuesto3 != null)
            {
                lReturn.Impuesto3 = cLinea.impuesto3.Value;
            }

            //IvaIndice
            if (cLinea.IVA != null)
            {
                // The IVA column holds an index, not an amount: 0 means no IVA, and 1 to 3 pick
                // Iva1 to Iva3 of the invoice.
                lReturn.IvaIndice = cLinea.IVA.Value;
            }

            //Iva
            lReturn.Iva = 0;

            //MasDatos
            if (cLinea.MasDatos != null)
            {
                // MasDatos is read through StrValue, while the other fields of the line use Value.
                lReturn.MasDatos = cLinea.MasDatos.StrValue.TrimEnd();
            }

            //MasDatosLinea
            if (cLinea.MasDatosLinea != null)
            {
                // CargarDatosACabezal fills MasDatosLinea only when a Tipomdlin is in effect; it
                // is passed through unchanged.
                lReturn.MasDatosLinea = cLinea.MasDatosLinea;
            }

            //MoneFacImpor
            if (cLinea.monefacimpor != null)
            {
                lReturn.MoneFacImpor = cLinea.monefacimpor.Value.TrimEnd();
            }

            //NetoCIV
            //NetoSIV
            lReturn.NetoCIV = 0;
            lReturn.NetoSIV = 0;

            //NumeroRbro
            if (cLinea.numeroRbro != null)
            {
                lReturn.NumeroRbro = cLinea.numeroRbro.Value;
            }

            //Partida
            if (cLinea.Partida != null)
            {
                lReturn.Partida = cLinea.Partida.Value.TrimEnd();
            }

            //Precio
            if (cLinea.Precio != null)
            {
                // Precio is the stored unit price and may include taxes. CalculoImpuestoIncluido
                // derives PrecioSIV and PrecioCIV from it, which is why both are set to 0 below.
                lReturn.Precio = cLinea.Precio.Value;
            }

            //PrecioCIV
            lReturn.PrecioCIV = 0;

            //PrecioComp
            if (cLinea.preciocomp != null)
            {
                lReturn.PrecioComp = cLinea.preciocomp.Value;
            }

            //PrecioSIV
            lReturn.PrecioSIV = 0;

            //Rubro
            if (cLinea.Rubro != null)
            {
                lReturn.Rubro = cLinea.Rubro.Value.TrimEnd();
            }

            //SaldoEnLaCont
            if (cLinea.saldoenlacont != null)
            {
                lReturn.SaldoEnLaCont = cLinea.saldoenlacont.Value;
            }

            //SaldoFob
            if (cLinea.saldofob != null)
            {
                lReturn.SaldoFob = cLinea.saldofob.Value;
            }

            //SaldoMN
            if (cLinea.saldomn != null)
            {
                lReturn.SaldoMN = cLinea.saldomn.Value;
            }

            //SaldoTR
            if (cLinea.saldotr != null)
            {
                lReturn.SaldoTR = cLinea.saldotr.Value;
            }

            //Servicio
            if (cLinea.Servicio != null)
            {
                lReturn.Servicio = cLinea.Servicio.Value.TrimEnd();
            }

            //TCambioEnLaCont
            if (cLinea.tcambioenlacont != null)
            {
                lReturn.TCambioEnLaCont = cLinea.tcambioenlacont.Value;
            }

            //TDesLinCIV
            //TDesLinSIV
            lReturn.TDesLinCIV = 0;
            lReturn.TDesLinSIV = 0;

            //Unidad
            if (cLinea.Unidad != null)
            {
                lReturn.Unidad = cLinea.Unidad.Value.TrimEnd();
            }

            //Vencimiento
            if (cLinea.Vencimiento != null)
            {
                lReturn.Vencimiento = cLinea.Vencimiento.Value;
            }

            //VidaUtilCont
            if (cLinea.vidautilcont != null)
            {
                lReturn.VidaUtilCont = cLinea.vidautilcont.Value;
            }

            //VidaUtilFiscal
            if (cLinea.vidautilfiscal != null)
            {
                lReturn.VidaUtilFiscal = cLinea.vidautilfiscal.Value;
            }

            //VtoEnLaCont
            if (cLinea.vtoenlacont != null)
            {
                lReturn.VtoEnLaCont = cLinea.vtoenlacont.Value;
            }

            // A new contract is built on each call, and this method assigns nothing to the
            // record's own fields.
            return lReturn;
        }

        /// <summary>
        /// Metodo que convierte la clase de medios de pago en la del contract
        /// </summary>
        /// <param name="pMedPag">Clase para convertir</param>
        /// <param name="pConnectionClass">Clase de conexion a la base de datos</param>
        /// <returns>Retorna la clase convertida en la del contract</returns>
        private MedioDePagoContract FromMediosDePagoToMediosDePagoContract(DBMediosDePago pMedPag, ConnectionUtils.ConnectionClass pConnectionClass)
        {
            // Copies the payment record into a contract field by field, and null fields keep the
            // contract defaults. Besides the copy, it derives an exchange rate from the two
            // amounts and may look up the movement-type text in medios_pago_sistema on the given
            // connection.
            MedioDePagoContract lReturn = new MedioDePagoContract();
            
            if (pMedPag.Banco != null)
            {
                lReturn.Banco = pMedPag.Banco.Value;
            }

            if (pMedPag.CantCuotas != null)
            {
                lReturn.CantCuotas = pMedPag.CantCuotas.Value;
            }

            if (pMedPag.Codigo != null)
            {
                lReturn.Codigo = pMedPag.Codigo.Value;
            }

            if (pMedPag.FormaPago != null)
            {
                lReturn.FormaPago = pMedPag.FormaPago.Value;
            }

            if (pMedPag.ImpMoneOrig != null)
            {
                lReturn.ImpMoneOrig = pMedPag.ImpMoneOrig.Value;
            }

            if (pMedPag.ImportePesos != null)
            {
                lReturn.ImportePesos = pMedPag.ImportePesos.Value;
            }

            if (pMedPag.ImpMoneOrig != null && pMedPag.ImportePesos != null)
            {
                // Local amount over original amount: 4000 in ImportePesos over 100 in ImpMoneOrig
                // gives 40. The division uses the values just copied, so it only runs when both
                // were present on the record.
                lReturn.Cotizacion = (lReturn.ImportePesos / lReturn.ImpMoneOrig);
            }

            if (pMedPag.Moneda != null)
            {
                lReturn.Moneda = pMedPag.Moneda.Value;
            }

            if (pMedPag.NroCheque != null)
            {
                lReturn.NroCheque = pMedPag.NroCheque.Value;
            }

            if (pMedPag.NroCheque != null)
            {
                lReturn.NroCheque = pMedPag.NroCheque.Value;
            }

            if (pMedPag.PrimeraCuota != null)
            {
                lReturn.PrimeraCuota = pMedPag.PrimeraCuota.Value;
            }

            if (pMedPag.TipoMov != null)
            {
                lReturn.TipoMov = pMedPag.TipoMov.Value;
            }
            
            // The description is fetched only when the source record carries a TipoMovDescripcion
            // field. That field's own value is never copied; it only triggers the lookup.
            if(pMedPag.TipoMovDescripcion != null)
            {
                using OdbcCommand lCommS = new OdbcCommand("SELECT texto from medios_pago_sistema where tipo = ?", pConnectionClass.OdbcConn);
                // The lookup is keyed on the TipoMov copied above, so that copy has to come first.
                // If TipoMov was null, the contract's default value is sent as the parameter.
                lCommS.Parameters.AddWithValue("tipo", lReturn.TipoMov);
                lCommS.CommandTimeout = int.MaxValue;
                using OdbcDataReader reader = lCommS.ExecuteReader();

                // If several rows match, the last one read wins, and with no row the description
                // stays unset. The command and reader are using declarations, so they are disposed
                // when this block ends.
                while (reader.Read())
                {
                    lReturn.TipoMovDescripcion = (string)reader["texto"];
                }
            }

            if (pMedPag.Vencimiento != null)
            {
                lReturn.Vencimiento = pMedPag.Vencimiento.Value;
            }

            if (pMedPag.Vencimiento2 != null)
            {
                lReturn.Vencimiento2 = pMedPag.Vencimiento2.Value;
            }

            return lReturn;
        }

        /// <summary>
        /// Metodo que convierte la clase de FacturasEnlaces a FacturasEnlacesContract
        /// </summary>
        /// <param name="pFactEnlac">Clase para convertir</param>
        /// <param name="pConnectionClass">Clase de conexion a la base de datos</param>
        /// <returns>Retorna la clase convertida en FacturasEnlacesContract</returns>
        private FacturasEnlacesContract FromFacturasEnlacesToFacturasEnlacesContract(DBFacturas_Enlaces pFactEnlac, ConnectionUtils.ConnectionClass pConnectionClass)
        {
            // Maps FechaEnlace, TipoDocEnlace and NumeroEnlace of the link record onto Fecha,
            // TipoDoc and Numero of the contract. Missing fields keep their defaults.
            FacturasEnlacesContract lReturn = new FacturasEnlacesContract();

            if (pFactEnlac.FechaEnlace != null)
            {
                lReturn.Fecha = pFactEnlac.FechaEnlace.Value;
            }

            if (pFactEnlac.TipoDocEnlace != null)
            {
                lReturn.TipoDoc = pFactEnlac.TipoDocEnlace.Value;
            }

            if (pFactEnlac.NumeroEnlace != null)
            {
                lReturn.Numero = pFactEnlac.NumeroEnlace.Value;
            }

            return lReturn;
        }

        /// <summary>
        /// Metodo que convierte la clase de Enlaces a EnlacesContract
        /// </summary>
        /// <param name="pEnlac">Clase a convertir</param>
        /// <param name="pConnectionClass">Clase de conexion a la base de datos</param>
        /// <returns>Retorna la clase DBEnlaces convertida en EnlacesContract</returns>
        private EnlazadoContract FromEnlacesToEnlacesContract(DBEnlaces pEnlac, ConnectionUtils.ConnectionClass pConnectionClass)
        {
            // Same mapping for a linked document, whose record already uses the names Fecha,
            // TipoDoc and Numero.
            EnlazadoContract lReturn = new EnlazadoContract();

            if (pEnlac.Fecha != null)
            {
                lReturn.Fecha = pEnlac.Fecha.Value;
            }

            if (pEnlac.TipoDoc != null)
            {
                lReturn.TipoDoc = pEnlac.TipoDoc.Value;
            }

            if (pEnlac.Numero != null)
            {
                lReturn.Numero = pEnlac.Numero.Value;
            }

            return lReturn;
        }

        /// <summary>
        /// Este metodo llena el contract con los valores
        /// </summary>
        private TransaccionContract FromCFactura_CabezalToTransaccionContract()
        {
            // Builds the list-shaped header contract from gDBFacturasCabezal, l_paramDoc and
            // l_paramSis, which must all be loaded first; CargarDatosACabezalTransacciones does
            // that. Repeated numbered columns (additional taxes, IVA rates, captions, auxiliary
            // data) become lists of entries tagged with Posicion. Every total and sum is set to 0,
            // or null for SumaNet and SumaNetAdicionales, before the object goes to the auxiliary
            // calculator.
            TransaccionContract lReturn = new TransaccionContract();
            UtilDAL lUtilDAL = new UtilDAL();

            //Anulada
            if (gDBFacturasCabezal.Anulada != null)
            {
                // Flag columns such as Anulada are stored as text, and UtilDAL.FromStringToBool
                // converts each of them.
                lReturn.Anulada = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Anulada.Value);
            }

            //Asiento
            if (gDBFacturasCabezal.Asiento != null)
            {
                lReturn.Asiento = gDBFacturasCabezal.Asiento.Value;
            }

            //ImpuestosAdicionales y Lita
            if (gDBFacturasCabezal.Bromatolog1 != null || gDBFacturasCabezal.Bromatolog2 != null || gDBFacturasCabezal.Bromatolog3 != null ||
                gDBFacturasCabezal.Bromatolog4 != null || gDBFacturasCabezal.Bromatolog5 != null || gDBFacturasCabezal.Bromatolog6 != null ||
                gDBFacturasCabezal.Bromatolog7 != null || gDBFacturasCabezal.Bromatolog8 != null || gDBFacturasCabezal.Bromatolog9 != null ||
                gDBFacturasCabezal.Bromatolog10 != null)
            {
                // The list is created only when at least one of the ten rates is present, and it
                // starts with one default entry. Present rates are appended after it in position
                // order, so a present Bromatolog1 lands at index 1. With no rate present the list
                // stays null.
                lReturn.ImpuestosAdicionales = new List<GrpImpuestoAdicional>() { new GrpImpuestoAdicional() };

            }

            if (gDBFacturasCabezal.Bromatolog1 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 1;
                // Each present rate adds one entry. Absent rates leave no gap, so list index and
                // Posicion match only while every lower position is present; e.g. with only rates
                // 1 and 3, Posicion 3 sits at index 2.
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog1.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog2 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 2;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog2.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog3 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 3;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog3.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog4 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 4;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog4.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog5 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 5;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog5.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog6 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 6;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog6.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog7 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 7;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog7.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog8 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 8;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog8.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog9 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 9;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog9.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }

            if (gDBFacturasCabezal.Bromatolog10 != null)
            {
                GrpImpuestoAdicional lOUTImpuesto = new GrpImpuestoAdicional();

                lOUTImpuesto.Posicion = 10;
                lOUTImpuesto.ImpuestoAdicional = gDBFacturasCabezal.Bromatolog10.Value;

                lReturn.ImpuestosAdicionales.Add(lOUTImpuesto);
            }
            
            //CantCuotas
            if (gDBFacturasCabezal.CantCuotas != null)
            {
                lReturn.CantCuotas = gDBFacturasCabezal.CantCuotas.Value;
            }

            //CantLineas
            if (gDBFacturasCabezal.Lineas != null)
            {
                // Lineas is cast to int for the contract's line count.
                lReturn.CantLineas = (int)gDBFacturasCabezal.Lineas.Value;
            }

            //CantVenc
            if (gDBFacturasCabezal.CantVenc != null)
            {
                lReturn.CantVenc = gDBFacturasCabezal.CantVenc.Value;
            }

            //CaptionDatoAux

            if (l_paramSis.Version.Value.Contains("6"))
            {                
                // A system version string with a 6 anywhere in it takes the captions whole from
                // Litdataux1 to 10. Any other version takes them from DatosAux1 to 4 in the else
                // branch, without their first three characters.
                if (l_paramDoc.Litdataux1 != null && l_paramDoc.Litdataux1.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 1;
                    // Each caption keeps its Posicion. The list is created on the first caption
                    // found and stays null when no Litdataux value is set.
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux1.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux2 != null && l_paramDoc.Litdataux2.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 2;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux2.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux3 != null && l_paramDoc.Litdataux3.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 3;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux3.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux4 != null && l_paramDoc.Litdataux4.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 4;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux4.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux5 != null && l_paramDoc.Litdataux5.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 5;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux5.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux6 != null && l_paramDoc.Litdataux6.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 6;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux6.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux7 != null && l_paramDoc.Litdataux7.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 7;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux7.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux8 != null && l_paramDoc.Litdataux8.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 8;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux8.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux9 != null && l_paramDoc.Litdataux9.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 9;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux9.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.Litdataux10 != null && l_paramDoc.Litdataux10.Value != null)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 10;
                    lDatosAuxiliar.DatoAux = l_paramDoc.Litdataux10.Value.ToString().TrimEnd();
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }
            }
            else
            {
                if (l_paramDoc.DatosAux1 != null && l_paramDoc.DatosAux1.Value != null &&
                    l_paramDoc.DatosAux1.Value.ToString().TrimEnd().Length > 3)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 1;
                    // The first three characters of a DatosAux parameter are not part of the
                    // caption, so only values longer than three characters after trimming give
                    // one. For example, a trimmed value of ABCTotal yields Total.
                    lDatosAuxiliar.DatoAux = l_paramDoc.DatosAux1.Value.ToString().TrimEnd().Substring(3);
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.DatosAux2 != null && l_paramDoc.DatosAux2.Value != null &&
                    l_paramDoc.DatosAux2.Value.ToString().TrimEnd().Length > 3)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 2;
                    lDatosAuxiliar.DatoAux = l_paramDoc.DatosAux2.Value.ToString().TrimEnd().Substring(3);
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.DatosAux3 != null && l_paramDoc.DatosAux3.Value != null &&
                    l_paramDoc.DatosAux3.Value.ToString().TrimEnd().Length > 3)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 3;
                    lDatosAuxiliar.DatoAux = l_paramDoc.DatosAux3.Value.ToString().TrimEnd().Substring(3);
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }

                if (l_paramDoc.DatosAux4 != null && l_paramDoc.DatosAux4.Value != null &&
                    l_paramDoc.DatosAux4.Value.ToString().TrimEnd().Length > 3)
                {
                    if (lReturn.CaptionDatoAux == null)
                        lReturn.CaptionDatoAux = new List<DatosAuxiliar>();

                    DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();
                    lDatosAuxiliar.Posicion = 4;
                    lDatosAuxiliar.DatoAux = l_paramDoc.DatosAux4.Value.ToString().TrimEnd().Substring(3);
                    lReturn.CaptionDatoAux.Add(lDatosAuxiliar);
                }
            }

            //Cedula
            if (gDBFacturasCabezal.Cedula != null)
            {
                // Cedula and the other text columns of the header are converted with ToString and
                // trimmed of trailing blanks.
                lReturn.Cedula = gDBFacturasCabezal.Cedula.Value.ToString().TrimEnd();
            }

            //Cliente
            if (gDBFacturasCabezal.Cliente != null)
            {
                 lReturn.Cliente = gDBFacturasCabezal.Cliente.Value.ToString().TrimEnd();
            }

            //CodLocal
            if (gDBFacturasCabezal.CodLocal != null)
            {
                lReturn.CodLocal = gDBFacturasCabezal.CodLocal.Value.ToString().TrimEnd();
            }

            //Comision
            if (gDBFacturasCabezal.Comision != null)
            {
                lReturn.Comision = gDBFacturasCabezal.Comision.Value;
            }

            //Contabilizada
            if (gDBFacturasCabezal.Contabilizada != null)
            {
                lReturn.Contabilizada = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Contabilizada.Value);
            }

            //Cumplido
            if (gDBFacturasCabezal.Cumplido != null)
            {
                // Cumplido is true only for X, in either case. Any other text, including a blank
                // one, gives false.
                if (gDBFacturasCabezal.Cumplido.StrValue.ToUpperInvariant().Equals("X"))
                {
                    lReturn.Cumplido = true;
                }
                else
                { 
                    lReturn.Cumplido = false;
                }
            }

            //DATOAUX1
            if (gDBFacturasCabezal.DatoAux1 != null)
            {
                if(lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 1;

                // The parameter for position 1 decides the source: a value starting with F takes
                // FDatoAux1 through ToString, and any other value takes DatoAux1 trimmed. With no
                // parameter the entry is still added, with DatoAux left unset.
                if (l_paramDoc.DatosAux1 != null && l_paramDoc.DatosAux1.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux1.Value.ToString();
                }
                else if (l_paramDoc.DatosAux1 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux1.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }

            //DATOAUX2
            if (gDBFacturasCabezal.DatoAux2 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 2;

                if (l_paramDoc.DatosAux2 != null && l_paramDoc.DatosAux2.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux2.Value.ToString();
                }
                else if (l_paramDoc.DatosAux2 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux2.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }

            //DATOAUX3
            if (gDBFacturasCabezal.DatoAux3 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 3;

                if (l_paramDoc.DatosAux3 != null && l_paramDoc.DatosAux3.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux3.Value.ToString();
                }
                else if (l_paramDoc.DatosAux3 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux3.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }

            //DATOAUX4
            if (gDBFacturasCabezal.DatoAux4 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 4;

                if (l_paramDoc.DatosAux4 != null && l_paramDoc.DatosAux4.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux4.Value.ToString();
                }
                else if (l_paramDoc.DatosAux4 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux4.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }
            
            //DATOAUX5
            if (gDBFacturasCabezal.DatoAux5 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 5;

                if (l_paramDoc.DatosAux5 != null && l_paramDoc.DatosAux5.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux5.Value.ToString();
                }
                else if (l_paramDoc.DatosAux5 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux5.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }

            //DATOAUX6
            if (gDBFacturasCabezal.DatoAux6 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 6;

                if (l_paramDoc.DatosAux6 != null && l_paramDoc.DatosAux6.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux6.Value.ToString();
                }
                else if (l_paramDoc.DatosAux6 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux6.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }

            //DATOAUX7
            if (gDBFacturasCabezal.DatoAux7 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 7;

                if (l_paramDoc.DatosAux7 != null && l_paramDoc.DatosAux7.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux7.Value.ToString();
                }
                else if (l_paramDoc.DatosAux7 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux7.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }

            //DATOAUX8
            if (gDBFacturasCabezal.DatoAux8 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 8;

                if (l_paramDoc.DatosAux8 != null && l_paramDoc.DatosAux8.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux8.Value.ToString();
                }
                else if (l_paramDoc.DatosAux8 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux8.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }

            //DATOAUX9
            if (gDBFacturasCabezal.DatoAux9 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 9;

                if (l_paramDoc.DatosAux9 != null && l_paramDoc.DatosAux9.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux9.Value.ToString();
                }
                else if (l_paramDoc.DatosAux9 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux9.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }

            //DATOAUX10
            if (gDBFacturasCabezal.DatoAux10 != null)
            {
                if (lReturn.DatosAuxiliares == null)
                {
                    lReturn.DatosAuxiliares = new List<DatosAuxiliar>();
                }

                DatosAuxiliar lDatosAuxiliar = new DatosAuxiliar();

                lDatosAuxiliar.Posicion = 10;

                // Positions 1 to 10 follow the same rules. Each present DatoAux adds one entry, in
                // position order, and the list stays null when none is present.
                if (l_paramDoc.DatosAux10 != null && l_paramDoc.DatosAux10.Value.StartsWith("F"))
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.FDatoAux10.Value.ToString();
                }
                else if (l_paramDoc.DatosAux10 != null)
                {
                    lDatosAuxiliar.DatoAux = gDBFacturasCabezal.DatoAux10.Value.TrimEnd();
                }

                lReturn.DatosAuxiliares.Add(lDatosAuxiliar);
            }
            //DecPrecio
            if (gDBFacturasCabezal.DecPrecio != null)
            {
                lReturn.DecPrecio = gDBFacturasCabezal.DecPrecio.Value;
            }

            //Direccion
            if (gDBFacturasCabezal.Direccion != null)
            {
                lReturn.Direccion = gDBFacturasCabezal.Direccion.Value.ToString().TrimEnd();
            }

            //DtoComp1
            if (gDBFacturasCabezal.DtoComp1 != null)
            {
                lReturn.DtoComp1 = gDBFacturasCabezal.DtoComp1.Value;
            }

            //DtoComp2
            if (gDBFacturasCabezal.DtoComp2 != null)
            {
                lReturn.DtoComp2 = gDBFacturasCabezal.DtoComp2.Value;
            }

            //DtoComp3
            if (gDBFacturasCabezal.DtoComp3 != null)
            {
                lReturn.DtoComp3 = gDBFacturasCabezal.DtoComp3.Value;
            }

            //DtoGlobal
            if (gDBFacturasCabezal.DtoGlobal != null)
            {
                lReturn.DtoGlobal = gDBFacturasCabezal.DtoGlobal.Value;
            }

            //Enlace
            if (gDBFacturasCabezal.Enlace != null)
            {
                lReturn.Enlace = gDBFacturasCabezal.Enlace.Value;
            }

            //ExentoImp3
            if (gDBFacturasCabezal.ExentoImp3 != null)
            {
                lReturn.ExentoImp3 = lUtilDAL.FromStringToBool(gDBFacturasCabezal.ExentoImp3.Value);
            }

            //ExentoImp4
            if (gDBFacturasCabezal.ExentoImp4 != null)
            {
                lReturn.ExentoImp4 = lUtilDAL.FromStringToBool(gDBFacturasCabezal.ExentoImp4.Value);
            }

            //ExentoImpAdic
            if (gDBFacturasCabezal.ExentoImpAdic != null)
            {
                lReturn.ExentoImpAdic = lUtilDAL.FromStringToBool(gDBFacturasCabezal.ExentoImpAdic.Value);
            }

            //ExentoIva
            if (gDBFacturasCabezal.ExentoIva != null)
            {
                lReturn.ExentoIva = lUtilDAL.FromStringToBool(gDBFacturasCabezal.ExentoIva.Value);
            }

            //Fecha
            if (gDBFacturasCabezal.Fecha != null)
            {
                lReturn.Fecha = gDBFacturasCabezal.Fecha.Value;
            }

            //Fechagrab
            if (gDBFacturasCabezal.Fechagrab != null)
            {
                lReturn.FechaGrab = gDBFacturasCabezal.Fechagrab.Value;
            }

            //FechaAsto
            if (gDBFacturasCabezal.FechaAsto != null)
            {
                lReturn.FechaAsto = gDBFacturasCabezal.FechaAsto.Value;
            }

            //FormaPago
            if (gDBFacturasCabezal.FormaPago != null)
            {
                lReturn.FormaPago = gDBFacturasCabezal.FormaPago.Value;
            }

            //FUltFact
            if (gDBFacturasCabezal.FUltFact != null)
            {
                lReturn.FUltFact = gDBFacturasCabezal.FUltFact.Value;
            }

            //Hora
            if (gDBFacturasCabezal.Hora != null)
            {
                lReturn.Hora = gDBFacturasCabezal.Hora.Value;
            }

            //Impresa
            if (gDBFacturasCabezal.Impresa != null)
            {
                lReturn.Impresa = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Impresa.Value);
            }

            //Impuesto31
            if (gDBFacturasCabezal.impuesto31 != null)
            {
                lReturn.Impuesto31 = gDBFacturasCabezal.impuesto31.Value;
            }

            //Impuesto32
            if (gDBFacturasCabezal.impuesto32 != null)
            {
                lReturn.Impuesto32 = gDBFacturasCabezal.impuesto32.Value;
            }

            //Impuesto33
            if (gDBFacturasCabezal.impuesto33 != null)
            {
                lReturn.Impuesto33 = gDBFacturasCabezal.impuesto33.Value;
            }

            //Impuesto41
            if (gDBFacturasCabezal.impuesto41 != null)
            {
                lReturn.Impuesto41 = gDBFacturasCabezal.impuesto41.Value;
            }

            //Impuesto42
            if (gDBFacturasCabezal.impuesto42 != null)
            {
                lReturn.Impuesto42 = gDBFacturasCabezal.impuesto42.Value;
            }

            //Impuesto43
            if (gDBFacturasCabezal.impuesto43 != null)
            {
                lReturn.Impuesto43 = gDBFacturasCabezal.impuesto43.Value;
            }

            //Impunuevo
            if (gDBFacturasCabezal.Impunuevo != null)
            {
                lReturn.ImpuNuevo = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Impunuevo.Value);
            }

            //IVAS
            if (gDBFacturasCabezal.iva1 != null)
            {
                if(lReturn.IVAS == null)
                {
                    // Same pattern as the additional taxes: the list starts with one default
                    // entry, then gets one entry per present rate among iva1 to iva3.
                    lReturn.IVAS = new List<GrpIVA>() { new GrpIVA() };
                }

                GrpIVA lOUTIva = new GrpIVA();

                lOUTIva.Posicion = 1;
                lOUTIva.IVA = gDBFacturasCabezal.iva1.Value;

                lReturn.IVAS.Add(lOUTIva);
            }

            //IVAS
            if (gDBFacturasCabezal.iva2 != null)
            {
                if (lReturn.IVAS == null)
                {
                    lReturn.IVAS = new List<GrpIVA>() { new GrpIVA() };
                }

                GrpIVA lOUTIva = new GrpIVA();

                lOUTIva.Posicion = 2;
                lOUTIva.IVA = gDBFacturasCabezal.iva2.Value;

                lReturn.IVAS.Add(lOUTIva);
            }

            //IVAS
            if (gDBFacturasCabezal.iva3 != null)
            {
                if (lReturn.IVAS == null)
                {
                    lReturn.IVAS = new List<GrpIVA>() { new GrpIVA() };
                }

                GrpIVA lOUTIva = new GrpIVA();

                lOUTIva.Posicion = 3;
                lOUTIva.IVA = gDBFacturasCabezal.iva3.Value;

                lReturn.IVAS.Add(lOUTIva);
            }

            //Libreta
            if (gDBFacturasCabezal.Libreta != null)
            {
                lReturn.Libreta = gDBFacturasCabezal.Libreta.Value.ToString().TrimEnd();
            }

            //Localidad
            if (gDBFacturasCabezal.Localidad != null)
            {
                lReturn.Localidad = gDBFacturasCabezal.Localidad.Value.ToString().TrimEnd();
            }

            //Lote
            if (gDBFacturasCabezal.Lote != null)
            {
                lReturn.Lote = gDBFacturasCabezal.Lote.Value.ToString().TrimEnd();
            }

            //MasDatos
            if (gDBFacturasCabezal.MasDatos != null &&
                !string.IsNullOrEmpty(gDBFacturasCabezal.MasDatos.StrValue))
            {
                // MasDatos is copied only when its text is neither null nor empty, while most
                // fields only need a non-null record field.
                lReturn.MasDatos = gDBFacturasCabezal.MasDatos.StrValue.TrimEnd();
            }

            //MasDatos2
            if (gDBFacturasCabezal.MasDatos2 != null &&
                !string.IsNullOrEmpty(gDBFacturasCabezal.MasDatos2.StrValue))
            {
                lReturn.MasDatos2 = gDBFacturasCabezal.MasDatos2.StrValue.TrimEnd();
            }

            //Moneda
            if (gDBFacturasCabezal.Moneda != null)
            {
                lReturn.Moneda = gDBFacturasCabezal.Moneda.Value.ToString().TrimEnd();
            }

            //Nombre
            if (gDBFacturasCabezal.Nombre != null)
            {
                lReturn.Nombre = gDBFacturasCabezal.Nombre.Value.ToString().TrimEnd();
            }

            //Numero
            if (gDBFacturasCabezal.Numero != null)
            {
                lReturn.Numero = gDBFacturasCabezal.Numero.Value;
            }

            //Obs1
            if (gDBFacturasCabezal.Obs1 != null)
            {
                lReturn.Obs1 = gDBFacturasCabezal.Obs1.Value.ToString().TrimEnd();
            }

            //Obs2
            if (gDBFacturasCabezal.Obs2 != null)
            {
                lReturn.Obs2 = gDBFacturasCabezal.Obs2.Value.ToString().TrimEnd();
            }

            //Operador
            if (gDBFacturasCabezal.Operador != null)
            {
                lReturn.Operador = gDBFacturasCabezal.Operador.Value.ToString().TrimEnd();
            }

            //PriCuota
            if (gDBFacturasCabezal.PriCuota != null)
            {
                lReturn.PriCuota = gDBFacturasCabezal.PriCuota.Value;
            }

            //RazonSocial
            if (gDBFacturasCabezal.RazonSocial != null)
            {
                lReturn.RazonSocial = gDBFacturasCabezal.RazonSocial.Value.ToString().TrimEnd();
            }

            //Rechazo
            if (gDBFacturasCabezal.Rechazo != null)
            {
                lReturn.Rechazo = gDBFacturasCabezal.Rechazo.Value.ToString().TrimEnd();
            }

            //Redondeo
            if (gDBFacturasCabezal.Redondeo != null)
            {
                lReturn.Redondeo = gDBFacturasCabezal.Redondeo.Value;
            }

            //Ruc
            if (gDBFacturasCabezal.Ruc != null)
            {
                lReturn.Ruc = gDBFacturasCabezal.Ruc.Value.ToString().TrimEnd();
            }

            //Saldo
            lReturn.Saldo = 0;

            //Segundacuo
            lReturn.SegundaCuo = 0;

            //Stock
            if (gDBFacturasCabezal.Stock != null)
            {
                lReturn.Stock = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Stock.Value);
            }

            //SumaBrutoCIV
            lReturn.SumaBrutoCIV = 0;

            //SumaBrutoRCIV
            lReturn.SumaBrutoRCIV = 0;

            //SumaBrutoRSIV
            lReturn.SumaBrutoRSIV = 0;

            //SumaBrutoSIV
            lReturn.SumaBrutoSIV = 0;

            //SumaDesGloCIV
            lReturn.SumaDesGloCIV = 0;

            //SumaDesGloSIV
            lReturn.SumaDesGloSIV = 0;

            //SumaDesLinCIV
            lReturn.SumaDesLinCIV = 0;

            //SumaDesLinSIV
            lReturn.SumaDesLinSIV = 0;

            //SumaIComiLiSIV
            lReturn.SumaIComiLiSIV = 0;

            //SumaNet
            lReturn.SumaNet = null;

            //SumaNetAdicionales
            lReturn.SumaNetAdicionales = null;

            //SumaNetEAdic
            lReturn.SumaNetEAdic = 0;

            //SumaNetoSIV
            lReturn.SumaNetoSIV = 0;

            //SumaTDesLinCIV
            lReturn.SumaTDesLinCIV = 0;

            //SumaTDesLinSIV
            lReturn.SumaTDesLinSIV = 0;

            //Telefono
            if (gDBFacturasCabezal.Telefono != null)
            {
                lReturn.Telefono = gDBFacturasCabezal.Telefono.Value.ToString().TrimEnd();
            }

            //TipoCambio
            if (gDBFacturasCabezal.TipoCambio != null)
            {
                lReturn.TipoCambio = gDBFacturasCabezal.TipoCambio.Value;
            }

            //TipoDoc
            if (gDBFacturasCabezal.TipoDoc != null)
            {
                lReturn.TipoDoc = gDBFacturasCabezal.TipoDoc.Value.ToString().TrimEnd();
            }

            //TipoIngreso
            if (gDBFacturasCabezal.TipoIngreso != null)
            {
                lReturn.TipoIngreso = gDBFacturasCabezal.TipoIngreso.Value.ToString().TrimEnd();
            }

            //TotalAPagar
            lReturn.TotalAPagar = 0;

            //TotAdic
            lReturn.TotAdic = 0;
            // The contract was just created, so these loops only do work when it already holds the
            // lists. Either way, every entry ends at 0.
            if (lReturn.TotalesAdicional != null)
            {
                foreach (TotalesAdicional LTot in lReturn.TotalesAdicional)
                {
                    LTot.TotAdicional = 0;
                }
            }

            //TotIva
            lReturn.TotIva = 0;
            if (lReturn.TotalesIva != null)
            {
                foreach (TotalesIVA LTot in lReturn.TotalesIva)
                {
                    LTot.TotIva = 0;
                }
            }

            //TRedondeo
            lReturn.TRedondeo = 0;

            //VaDatosAuxiliares
            lReturn.VaDatosAuxiliares = new List<VaDatosAuxiliares>();

            //Venc1
            if (gDBFacturasCabezal.Venc1 != null)
            {
                lReturn.Venc1 = gDBFacturasCabezal.Venc1.Value;
            }

            //Venc2
            if (gDBFacturasCabezal.Venc2 != null)
            {
                lReturn.Venc2 = gDBFacturasCabezal.Venc2.Value;
            }

            //Vendedor
            if (gDBFacturasCabezal.Vendedor != null)
            {
                lReturn.Vendedor = gDBFacturasCabezal.Vendedor.Value.ToString().TrimEnd();
            }

            // The object goes back to CargarDatosACabezalTransacciones with all totals at 0 and
            // SumaNet and SumaNetAdicionales null, ready for
            // CalculoVirtualAuxiliar.CalcularVirtual.
            return lReturn;            
        }

        /// <summary>
        /// Metodo que convierte los datos de la factura a un objeto FacturaContract
        /// </summary>
        /// <returns>Objeto con los datos</returns>
        private FacturaContract FromCFactura_CabezalToFacturaContract()
        {
            // Builds the flat header contract that SumarUnaLineaEn adds into. Unlike the
            // transaction version, it keeps only Bromatolog1 to 3, Iva1 to 3, and captions and
            // data for positions 1 to 4. It sets every sum and total to 0 so line amounts can be
            // added straight on. It reads l_paramSis and l_paramDoc, which CargarDatosACabezal
            // loads before calling it.
            FacturaContract lReturn = new FacturaContract();
            UtilDAL lUtilDAL = new UtilDAL();

            //Anulada
            if (gDBFacturasCabezal.Anulada != null)
            {
                lReturn.Anulada = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Anulada.Value);
            }

            //Asiento
            if (gDBFacturasCabezal.Asiento != null)
            {
                lReturn.Asiento = gDBFacturasCabezal.Asiento.Value;
            }

            //Bromatolog1
            if (gDBFacturasCabezal.Bromatolog1 != null)
            {
                // Rates for additional-tax indices 1 to 3. GetPorcentajeBromDeFactura reads
                // indices 4 to 9 from the header instead.
                lReturn.Bromatolog1 = gDBFacturasCabezal.Bromatolog1.Value;
            }

            //Bromatolog2
            if (gDBFacturasCabezal.Bromatolog2 != null)
            {
                lReturn.Bromatolog2 = gDBFacturasCabezal.Bromatolog2.Value;
            }

            //Bromatolog3
            if (gDBFacturasCabezal.Bromatolog3 != null)
            {
                lReturn.Bromatolog3 = gDBFacturasCabezal.Bromatolog3.Value;
            }
            
            //CantCuotas
            if (gDBFacturasCabezal.CantCuotas != null)
            {
                lReturn.CantCuotas = gDBFacturasCabezal.CantCuotas.Value;
            }

            //CantLineas
            if (gDBFacturasCabezal.Lineas != null)
            {
                lReturn.CantLineas = (int)gDBFacturasCabezal.Lineas.Value;
            }

            //CantVenc
            if (gDBFacturasCabezal.CantVenc != null)
            {
                lReturn.CantVenc = gDBFacturasCabezal.CantVenc.Value;
            }

            //CaptionDatoAux

            if (l_paramSis.Version.Value.Contains("6"))
            {
                //CaptionDatoAux1
                if (l_paramDoc.Litdataux1 != null &&  l_paramDoc.Litdataux1.Value != null)
                {
                    // Same version rule as in the transaction conversion, limited here to
                    // Litdataux1 to 4.
                    lReturn.CaptionDatoAux1 = l_paramDoc.Litdataux1.Value.ToString().TrimEnd();
                }
                
                //CaptionDatoAux2
                if (l_paramDoc.Litdataux2 != null &&  l_paramDoc.Litdataux2.Value != null)
                {
                    lReturn.CaptionDatoAux2 = l_paramDoc.Litdataux2.Value.ToString().TrimEnd();
                }

                //CaptionDatoAux3
                if (l_paramDoc.Litdataux3 != null && l_paramDoc.Litdataux3.Value != null)
                {
                    lReturn.CaptiondatoAux3 = l_paramDoc.Litdataux3.Value.ToString().TrimEnd();
                }

                //CaptionDatoAux4
                if (l_paramDoc.Litdataux4 != null && l_paramDoc.Litdataux4.Value != null)
                {
                    lReturn.CaptionDatoAux4 = l_paramDoc.Litdataux4.Value.ToString().TrimEnd();
                }
            }
            else
            {
                //CaptionDatoAux1
                if (l_paramDoc.DatosAux1 != null && l_paramDoc.DatosAux1.Value != null &&
                    l_paramDoc.DatosAux1.Value.ToString().TrimEnd().Length > 3)
                {
                    // A DatosAux value of three characters or fewer sets no caption, and
                    // CargarVaDatoAux then leaves the matching VaDatoAux false.
                    lReturn.CaptionDatoAux1 = l_paramDoc.DatosAux1.Value.ToString().TrimEnd().Substring(3);
                }

                //CaptionDatoAux2
                if (l_paramDoc.DatosAux2 != null && l_paramDoc.DatosAux2.Value != null &&
                    l_paramDoc.DatosAux2.Value.ToString().TrimEnd().Length > 3)
                {
                    lReturn.CaptionDatoAux2 = l_paramDoc.DatosAux2.Value.ToString().TrimEnd().Substring(3);
                }

                //CaptionDatoAux3
                if (l_paramDoc.DatosAux3 != null && l_paramDoc.DatosAux3.Value != null &&
                    l_paramDoc.DatosAux3.Value.ToString().TrimEnd().Length > 3)
                {
                    lReturn.CaptiondatoAux3 = l_paramDoc.DatosAux3.Value.ToString().TrimEnd().Substring(3);
                }

                //CaptionDatoAux4
                if (l_paramDoc.DatosAux4 != null && l_paramDoc.DatosAux4.Value != null &&
                    l_paramDoc.DatosAux4.Value.ToString().TrimEnd().Length > 3)
                {
                    lReturn.CaptionDatoAux4 = l_paramDoc.DatosAux4.Value.ToString().TrimEnd().Substring(3);
                }
            }


            //Cedula
            if (gDBFacturasCabezal.Cedula != null)
            {
                lReturn.Cedula = gDBFacturasCabezal.Cedula.Value.ToString().TrimEnd();
            }

            //Cliente
            if (gDBFacturasCabezal.Cliente != null)
            {
                lReturn.Cliente = gDBFacturasCabezal.Cliente.Value.ToString().TrimEnd();
            }

            //CodLocal
            if (gDBFacturasCabezal.CodLocal != null)
            {
                lReturn.CodLocal = gDBFacturasCabezal.CodLocal.Value.ToString().TrimEnd();
            }

            //Comision
            if (gDBFacturasCabezal.Comision != null)
            {
                lReturn.Comision = gDBFacturasCabezal.Comision.Value;
            }

            //Contabilizada
            if (gDBFacturasCabezal.Contabilizada != null)
            {
                lReturn.Contabilizada = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Contabilizada.Value);
            }

            //Cumplido
            if (gDBFacturasCabezal.Cumplido != null)
            {
                if (gDBFacturasCabezal.Cumplido.StrValue.ToUpperInvariant().Equals("X"))
                {
                    lReturn.Cumplido = true;
                }
                else
                {
                    lReturn.Cumplido = false;
                }
            }

            //DATOAUX1
            if (gDBFacturasCabezal.DatoAux1 != null)
            {
                // As in the transaction version, an F at the start of the parameter picks the
                // FDatoAux field. Without a parameter, DatoAux1 stays unset even when the header
                // has a value.
                if (l_paramDoc.DatosAux1 != null && l_paramDoc.DatosAux1.Value.StartsWith("F"))
                {
                    lReturn.DatoAux1 = gDBFacturasCabezal.FDatoAux1.Value.ToString();
                }
                else if(l_paramDoc.DatosAux1 != null)
                {
                    lReturn.DatoAux1 = gDBFacturasCabezal.DatoAux1.Value.TrimEnd();
                }
            }

            //DATOAUX2
            if (gDBFacturasCabezal.DatoAux2 != null)
            {
                if (l_paramDoc.DatosAux2 != null && l_paramDoc.DatosAux2.Value.StartsWith("F"))
                {
                    lReturn.DatoAux2 = gDBFacturasCabezal.FDatoAux2.Value.ToString();
                }
                else if (l_paramDoc.DatosAux2 != null)
                {
                    lReturn.DatoAux2 = gDBFacturasCabezal.DatoAux2.Value.TrimEnd();
                }
            }

            //DATOAUX3
            if (gDBFacturasCabezal.DatoAux3 != null)
            {
                if (l_paramDoc.DatosAux3 != null && l_paramDoc.DatosAux3.Value.StartsWith("F"))
                {
                    lReturn.DatoAux3 = gDBFacturasCabezal.FDatoAux3.Value.ToString();
                }
                else if (l_paramDoc.DatosAux3 != null)
                {
                    lReturn.DatoAux3 = gDBFacturasCabezal.DatoAux3.Value.TrimEnd();
                }
            }

            //DATOAUX4
            if (gDBFacturasCabezal.DatoAux4 != null)
            {
                if (l_paramDoc.DatosAux4 != null && l_paramDoc.DatosAux4.Value.StartsWith("F"))
                {
                    lReturn.Datoaux4 = gDBFacturasCabezal.FDatoAux4.Value.ToString();
                }
                else if (l_paramDoc.DatosAux4 != null)
                {
                    lReturn.Datoaux4 = gDBFacturasCabezal.DatoAux4.Value.TrimEnd();
                }
            }

            //DecPrecio
            if (gDBFacturasCabezal.DecPrecio != null)
            {
                lReturn.DecPrecio = gDBFacturasCabezal.DecPrecio.Value;
            }

            //Direccion
            if (gDBFacturasCabezal.Direccion != null)
            {
                lReturn.Direccion = gDBFacturasCabezal.Direccion.Value.ToString().TrimEnd();
            }

            //DtoComp1
            if (gDBFacturasCabezal.DtoComp1 != null)
            {
                lReturn.DtoComp1 = gDBFacturasCabezal.DtoComp1.Value;
            }

            //DtoComp2
            if (gDBFacturasCabezal.DtoComp2 != null)
            {
                lReturn.DtoComp2 = gDBFacturasCabezal.DtoComp2.Value;
            }

            //DtoComp3
            if (gDBFacturasCabezal.DtoComp3 != null)
            {
                lReturn.DtoComp3 = gDBFacturasCabezal.DtoComp3.Value;
            }

            //DtoGlobal
            if (gDBFacturasCabezal.DtoGlobal != null)
            {
                // DtoGlobal is a percentage taken off each line after its line discount, and above
                // 99 it removes all that remains. At 0, the neto-descontando helpers reload the
                // net from BrutoCIV alone, with no global discount subtracted.
                lReturn.DtoGlobal = gDBFacturasCabezal.DtoGlobal.Value;
            }

            //Enlace
            if (gDBFacturasCabezal.Enlace != null)
            {
                lReturn.Enlace = gDBFacturasCabezal.Enlace.Value;
            }

            //ExentoImp3
            if (gDBFacturasCabezal.ExentoImp3 != null)
            {
                lReturn.ExentoImp3 = lUtilDAL.FromStringToBool(gDBFacturasCabezal.ExentoImp3.Value);
            }

            //ExentoImp4
            if (gDBFacturasCabezal.ExentoImp4 != null)
            {
                lReturn.ExentoImp4 = lUtilDAL.FromStringToBool(gDBFacturasCabezal.ExentoImp4.Value);
            }

            //ExentoImpAdic
            if (gDBFacturasCabezal.ExentoImpAdic != null)
            {
                // ExentoImpAdic true makes SumarUnaLineaEn leave the additional tax out of the
                // price factor and the base. The line's whole net then counts as untaxed in
                // SumaNetEBrom and in slot 10 of the additional-tax array.
                lReturn.ExentoImpAdic = lUtilDAL.FromStringToBool(gDBFacturasCabezal.ExentoImpAdic.Value);
            }

            //ExentoIva
            if (gDBFacturasCabezal.ExentoIva != null)
            {
                // ExentoIva true leaves IVA out of the price factor and skips every IVA step. The
                // line's whole net then goes to SumaNet0 and to slot 10 of the IVA array.
                lReturn.ExentoIva = lUtilDAL.FromStringToBool(gDBFacturasCabezal.ExentoIva.Value);
            }

            //Fecha
            if (gDBFacturasCabezal.Fecha != null)
            {
                lReturn.Fecha = gDBFacturasCabezal.Fecha.Value;
            }

            //Fechagrab
            if (gDBFacturasCabezal.Fechagrab != null)
            {
                lReturn.FechaGrab = gDBFacturasCabezal.Fechagrab.Value;
            }

            //FechaAsto
            if (gDBFacturasCabezal.FechaAsto != null)
            {
                lReturn.FechaAsto = gDBFacturasCabezal.FechaAsto.Value;
            }

            //FormaPago
            if (gDBFacturasCabezal.FormaPago != null)
            {
                lReturn.FormaPago = gDBFacturasCabezal.FormaPago.Value;
            }

            //FUltFact
            if (gDBFacturasCabezal.FUltFact != null)
            {
                lReturn.FUltFact = gDBFacturasCabezal.FUltFact.Value;
            }

            //Hora
            if (gDBFacturasCabezal.Hora != null)
            {
                lReturn.Hora = gDBFacturasCabezal.Hora.Value;
            }

            //Impresa
            if (gDBFacturasCabezal.Impresa != null)
            {
                lReturn.Impresa = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Impresa.Value);
            }

            //Impuesto31
            if (gDBFacturasCabezal.impuesto31 != null)
            {
                lReturn.Impuesto31 = gDBFacturasCabezal.impuesto31.Value;
            }

            //Impuesto32
            if (gDBFacturasCabezal.impuesto32 != null)
            {
                lReturn.Impuesto32 = gDBFacturasCabezal.impuesto32.Value;
            }

            //Impuesto33
            if (gDBFacturasCabezal.impuesto33 != null)
            {
                lReturn.Impuesto33 = gDBFacturasCabezal.impuesto33.Value;
            }

            //Impuesto41
            if (gDBFacturasCabezal.impuesto41 != null)
            {
                lReturn.Impuesto41 = gDBFacturasCabezal.impuesto41.Value;
            }

            //Impuesto42
            if (gDBFacturasCabezal.impuesto42 != null)
            {
                lReturn.Impuesto42 = gDBFacturasCabezal.impuesto42.Value;
            }

            //Impuesto43
            if (gDBFacturasCabezal.impuesto43 != null)
            {
                lReturn.Impuesto43 = gDBFacturasCabezal.impuesto43.Value;
            }

            //Impunuevo
            if (gDBFacturasCabezal.Impunuevo != null)
            {
                // ImpuNuevo turns on the base check at the end of SumarUnaLineaEn, which runs only
                // when both IVA and the additional tax are included in the price.
                lReturn.ImpuNuevo = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Impunuevo.Value);
            }

            //IVAS
            if (gDBFacturasCabezal.iva1 != null)
            {
                // Iva1 to Iva3 are percentages that GetPorcentajeIvaDeFactura returns for line
                // indices 1 to 3; e.g. 22 gives a factor of 1.22 when IVA is included.
                lReturn.Iva1 = gDBFacturasCabezal.iva1.Value;
            }

            //IVAS
            if (gDBFacturasCabezal.iva2 != null)
            {
                lReturn.Iva2 = gDBFacturasCabezal.iva2.Value;
            }

            //IVAS
            if (gDBFacturasCabezal.iva3 != null)
            {
                lReturn.Iva3 = gDBFacturasCabezal.iva3.Value;
            }

            //Libreta
            if (gDBFacturasCabezal.Libreta != null)
            {
                lReturn.Libreta = gDBFacturasCabezal.Libreta.Value.ToString().TrimEnd();
            }

            //Localidad
            if (gDBFacturasCabezal.Localidad != null)
            {
                lReturn.Localidad = gDBFacturasCabezal.Localidad.Value.ToString().TrimEnd();
            }

            //Lote
            if (gDBFacturasCabezal.Lote != null)
            {
                lReturn.Lote = gDBFacturasCabezal.Lote.Value.ToString().TrimEnd();
            }

            //MasDatos
            if (gDBFacturasCabezal.MasDatos != null &&
                !string.IsNullOrEmpty(gDBFacturasCabezal.MasDatos.StrValue))
            {
                lReturn.MasDatos = gDBFacturasCabezal.MasDatos.StrValue.TrimEnd();
            }

            //Moneda
            if (gDBFacturasCabezal.Moneda != null)
            {
                // The trimmed currency code is later compared with the trimmed moneda1 to moneda15
                // parameters to find the step TotalAPagar is rounded to.
                lReturn.Moneda = gDBFacturasCabezal.Moneda.Value.ToString().TrimEnd();
            }

            //Nombre
            if (gDBFacturasCabezal.Nombre != null)
            {
                lReturn.Nombre = gDBFacturasCabezal.Nombre.Value.ToString().TrimEnd();
            }

            //NotaDeCredito
            lReturn.NotaDeCredito = false;

            //Numero
            if (gDBFacturasCabezal.Numero != null)
            {
                lReturn.Numero = gDBFacturasCabezal.Numero.Value;
            }

            //Obs1
            if (gDBFacturasCabezal.Obs1 != null)
            {
                lReturn.Obs1 = gDBFacturasCabezal.Obs1.Value.ToString().TrimEnd();
            }

            //Obs2
            if (gDBFacturasCabezal.Obs2 != null)
            {
                lReturn.Obs2 = gDBFacturasCabezal.Obs2.Value.ToString().TrimEnd();
            }

            //Operador
            if (gDBFacturasCabezal.Operador != null)
            {
                lReturn.Operador = gDBFacturasCabezal.Operador.Value.ToString().TrimEnd();
            }

            //PriCuota
            if (gDBFacturasCabezal.PriCuota != null)
            {
                // PriCuota is used after all lines are summed, when SegundaCuo becomes TotalAPagar
                // minus PriCuota.
                lReturn.PriCuota = gDBFacturasCabezal.PriCuota.Value;
            }

            //RazonSocial
            if (gDBFacturasCabezal.RazonSocial != null)
            {
                lReturn.RazonSocial = gDBFacturasCabezal.RazonSocial.Value.ToString().TrimEnd();
            }

            //Rechazo
            if (gDBFacturasCabezal.Rechazo != null)
            {
                lReturn.Rechazo = gDBFacturasCabezal.Rechazo.Value.ToString().TrimEnd();
            }

            //Redondeo
            if (gDBFacturasCabezal.Redondeo != null)
            {
                // Redondeo is the per-amount rounding step of SumarUnaLineaEn. At 0 each amount is
                // kept as computed; any other value snaps amounts to multiples of it, e.g. 0.5
                // turns 12.3 into 12.5.
                lReturn.Redondeo = gDBFacturasCabezal.Redondeo.Value;
            }

            //Ruc
            if (gDBFacturasCabezal.Ruc != null)
            {
                lReturn.Ruc = gDBFacturasCabezal.Ruc.Value.ToString().TrimEnd();
            }

            //Saldo
            lReturn.Saldo = 0;

            //Segundacuo
            lReturn.SegundaCuo = 0;

            //Stock
            if (gDBFacturasCabezal.Stock != null)
            {
                lReturn.Stock = lUtilDAL.FromStringToBool(gDBFacturasCabezal.Stock.Value);
            }

            //SumaBrutoCIV
            lReturn.SumaBrutoCIV = 0;

            //SumaBrutoRCIV
            lReturn.SumaBrutoRCIV = 0;

            //SumaBrutoRSIV
            lReturn.SumaBrutoRSIV = 0;

            //SumaBrutoSIV
            lReturn.SumaBrutoSIV = 0;

            //SumaDesGloCIV
            lReturn.SumaDesGloCIV = 0;

            //SumaDesGloSIV
            lReturn.SumaDesGloSIV = 0;

            //SumaDesLinCIV
            lReturn.SumaDesLinCIV = 0;

            //SumaDesLinSIV
            lReturn.SumaDesLinSIV = 0;

            //SumaIComiLiSIV
            lReturn.SumaIComiLiSIV = 0;

            //SumaNet0
            lReturn.SumaNet0 = 0;

            //SumaNet1
            lReturn.SumaNet1 = 0;

            //SumaNet2
            lReturn.SumaNet2 = 0;

            //SumaNetBrom1
            lReturn.SumaNetBrom1 = 0;

                        
            //SumaNetBrom2
            lReturn.SumaNetBrom2 = 0;

            //SumaNetBrom3
            lReturn.SumaNetBrom3 = 0;

            //SumaNetEBrom
            lReturn.SumaNetEBrom = 0;

            //SumaNetoSIV
            lReturn.SumaNetoSIV = 0;

            //SumaTDesLinCIV
            lReturn.SumaTDesLinCIV = 0;

            //SumaTDesLinSIV
            lReturn.SumaTDesLinSIV = 0;

            //Telefono
            if (gDBFacturasCabezal.Telefono != null)
            {
                lReturn.Telefono = gDBFacturasCabezal.Telefono.Value.ToString().TrimEnd();
            }

            //TipoCambio
            if (gDBFacturasCabezal.TipoCambio != null)
            {
                lReturn.TipoCambio = gDBFacturasCabezal.TipoCambio.Value;
            }

            //TipoDoc
            if (gDBFacturasCabezal.TipoDoc != null)
            {
                // TipoDoc is trimmed here, while tablaParamDoc is keyed on the header's raw
                // TipoDoc value.
                lReturn.TipoDoc = gDBFacturasCabezal.TipoDoc.Value.ToString().TrimEnd();
            }

            //TipoIngreso
            if (gDBFacturasCabezal.TipoIngreso != null)
            {
                lReturn.TipoIngreso = gDBFacturasCabezal.TipoIngreso.Value.ToString().TrimEnd();
            }

            //TotalAPagar
            lReturn.TotalAPagar = 0;

            //TotBrom
            lReturn.TotBrom = 0;

            //TotBrom1
            lReturn.TotBrom1 = 0;

            //TotBrom2
            lReturn.TotBrom2 = 0;

            //TotBrom3
            lReturn.TotBrom3 = 0;

            //TotIva
            lReturn.TotIva = 0;

            //TotIva1
            lReturn.TotIva1 = 0;

            //TotIva2
            lReturn.TotIva2 = 0;

            //TRedondeo
            lReturn.TRedondeo = 0;

            //VaDatoAux1
            lReturn.VaDatoAux1 = false;

            //VaDatoAux2
            lReturn.VaDatoAux2 = false;

            //VaDatoAux3
            lReturn.VaDatoAux3 = false;

            //VaDatoAux4
            lReturn.VaDatoAux4 = false;

            //Venc1
            if (gDBFacturasCabezal.Venc1 != null)
            {
                lReturn.Venc1 = gDBFacturasCabezal.Venc1.Value;
            }

            //Venc2
            if (gDBFacturasCabezal.Venc2 != null)
            {
                lReturn.Venc2 = gDBFacturasCabezal.Venc2.Value;
            }

            //Vendedor
            if (gDBFacturasCabezal.Vendedor != null)
            {
                lReturn.Vendedor = gDBFacturasCabezal.Vendedor.Value.ToString().TrimEnd();
            }

            // VaDatoAux1 to 4 were set to false above, and CargarVaDatoAux switches them on
            // afterwards from the captions.
            return lReturn;
        }

        /// <summary>
        /// Metodo que suma una linea a los calulos.
        /// </summary>
        /// <param name="Suma_Neto_B">Suma de los netos Brom.</param>
        /// <param name="Suma_Neto_I">Suma de los netos IVA.</param>
        /// <param name="Total_IVA">Total de IVA.</param>
        /// <param name="Total_Brom">Total de Brom.</param>
        private void SumarUnaLineaEn(Double[] Suma_Neto_B, Double[] Suma_Neto_I, Double[] Total_IVA, Double[] Total_Brom)
        {
            // Works out every amount of l_linea, then adds them into l_factura and the four
            // arrays. In order, it removes included taxes from the price, computes gross, line
            // discount, global discount and net, and strips included taxes from the net. It then
            // sets the taxable bases, computes IVA and additional tax in the order RelIVAImpAdic
            // asks for, adds everything into the sums, and recomputes TotalAPagar. Because the
            // total is rebuilt from the running sums on each call, after the last line it covers
            // the whole invoice.
            int indice;
            double Valor_TotalAPagar;
            // The step is fetched for every line, so a currency with no configured rounding step
            // throws before any amount of the line is computed.
            double Moneda_a_Redondear = GetMonedaARedondearDeParamFac();
            double Cantidad = 0;
            

            if (gCantidadIni == true)
            { 
                // gCantidadIni true, the constructor default, multiplies by CantidadIni; false
                // multiplies by Cantidad.
                Cantidad = l_linea.CantidadIni;
            }
            else
            {
                Cantidad = l_linea.Cantidad;
            }

            // Must run first, because it sets PrecioSIV and PrecioCIV, and every gross amount
            // below is built from them.
            CalculoImpuestoIncluido();

            //calculos de factura linea
            l_linea.BrutoRSIV = l_linea.PrecioSIV * Cantidad;

            if (l_paramDoc.IVAIncl != null)
            {
                if (l_paramDoc.IVAIncl.Value == 2 || l_paramDoc.IVAIncl.Value == 4)
                {
                    // Only set when IVA is included; otherwise IMPONIBLEI_MAX keeps whatever it
                    // held before this line and is still reduced further down.
                    Utils.Units.IMPONIBLEI_MAX = l_linea.PrecioSIV * Cantidad;
                }
            }

            if (l_paramDoc.ImpAdicIncl != null)
            {
                if (l_paramDoc.ImpAdicIncl.Value == 2 || l_paramDoc.ImpAdicIncl.Value == 4)
                {
                    // Same for the additional-tax maximum, under ImpAdicIncl 2 or 4.
                    Utils.Units.IMPONIBLEB_MAX = l_linea.PrecioSIV * Cantidad;
                }
            }

            // Example with a price of 122 that includes 22% IVA and a quantity of 2: PrecioSIV is
            // 100, so BrutoRSIV is 200 and BrutoRCIV is 244.
            l_linea.BrutoRCIV = l_linea.PrecioCIV * Cantidad;

            if (l_factura.Redondeo == 0)
            {
                // Redondeo 0 means amounts are not snapped to a step. Any other value is passed to
                // Redondeo as the step for each amount.
                l_linea.BrutoRCIV = MiRound(l_linea.BrutoRCIV);
                l_linea.BrutoRSIV = MiRound(l_linea.BrutoRSIV);
            }
            else
            {
                l_linea.BrutoRCIV = Redondeo(l_linea.BrutoRCIV, l_factura.Redondeo);
                l_linea.BrutoRSIV = Redondeo(l_linea.BrutoRSIV, l_factura.Redondeo);
            }

            if (l_linea.DtoLinea > 99)
            {
                // A line discount above 99 takes the whole gross; e.g. 100 on a gross of 200 gives
                // DesLinSIV 200 and a BrutoSIV of 0.
                l_linea.DesLinSIV = l_linea.BrutoRSIV;
                l_linea.DesLinCIV = l_linea.BrutoRCIV;
            }
            else
            {
                // When neither DtoLinea nor AplicaDtoG is set, DesLinSIV and DesLinCIV keep the 0
                // set at conversion. In the example, DtoLinea 10 takes 20 off 200 and 24.4 off
                // 244.
                if (l_linea.DtoLinea != 0 || l_linea.AplicaDtoG)
                {
                    if (l_factura.Redondeo == 0)
                    {
                        l_linea.DesLinSIV = MiRound((l_linea.BrutoRSIV * l_linea.DtoLinea) / 100);
                        l_linea.DesLinCIV = MiRound((l_linea.BrutoRCIV * l_linea.DtoLinea) / 100);
                    }
                    else
                    {
                        // With a step, each discount is snapped too; e.g. 24.4 with a step of 0.5
                        // gives 24.4 / 0.5 = 48.8, rounded to 49, so 24.5.
                        l_linea.DesLinSIV = Redondeo(MiRound((l_linea.BrutoRSIV * l_linea.DtoLinea) / 100), l_factura.Redondeo);
                        l_linea.DesLinCIV = Redondeo(MiRound((l_linea.BrutoRCIV * l_linea.DtoLinea) / 100), l_factura.Redondeo);
                    }
                }

            }

            if (l_factura.Redondeo == 0)
            {
                // BrutoSIV is the tax-free gross after the line discount: 200 − 20 = 180 in the
                // example.
                l_linea.BrutoSIV = MiRound(l_linea.BrutoRSIV - l_linea.DesLinSIV);
            }
            else
            {
                l_linea.BrutoSIV = Redondeo((l_linea.BrutoRSIV - l_linea.DesLinSIV), l_factura.Redondeo);
            }

            // BrutoCIV is the tax-included gross after the line discount, 244 − 24.4 = 219.6, and
            // it is not snapped to the Redondeo step.
            l_linea.BrutoCIV = l_linea.BrutoRCIV - l_linea.DesLinCIV;

            // A global discount above 99 makes the whole gross left after the line discount the
            // global discount.
            if (l_factura.DtoGlobal > 99)
            {
                l_linea.DesGloSIV = MiRound(l_linea.BrutoRSIV - l_linea.DesLinSIV);
                l_linea.DesGloCIV = MiRound(l_linea.BrutoRCIV - l_linea.DesLinCIV);
            }
            else
            {
                if (l_factura.Redondeo == 0)
                {
                    // The global discount works on what is left after the line discount: a
                    // DtoGlobal of 5 gives 9 off 180 and 10.98 off 219.6.
                    l_linea.DesGloSIV = MiRound(((l_linea.BrutoRSIV - l_linea.DesLinSIV) * l_factura.DtoGlobal) / 100);
                    l_linea.DesGloCIV = MiRound(((l_linea.BrutoRCIV - l_linea.DesLinCIV) * l_factura.DtoGlobal) / 100);
                }
                else
                {
                    l_linea.DesGloSIV = Redondeo(MiRound(((l_linea.BrutoRSIV - l_linea.DesLinSIV) * l_factura.DtoGlobal) / 100), l_factura.Redondeo);
                    l_linea.DesGloCIV = Redondeo(MiRound(((l_linea.BrutoRCIV - l_linea.DesLinCIV) * l_factura.DtoGlobal) / 100), l_factura.Redondeo);
                }
            }
            // Total discount per line; it feeds NetoSIV and later comes off the running taxable
            // maxima.
            l_linea.TDesLinSIV = l_linea.DesLinSIV + l_linea.DesGloSIV;
            l_linea.TDesLinCIV = l_linea.DesLinCIV + l_linea.DesGloCIV;

            if (l_factura.Redondeo == 0)
            {
                // NetoSIV is the tax-free gross minus both discounts: 200 − (20 + 9) = 171 with
                // the 5% global discount, and 180 without it.
                l_linea.NetoSIV = MiRound(l_linea.BrutoRSIV - l_linea.TDesLinSIV);
            }
            else
            {
                l_linea.NetoSIV = Redondeo((l_linea.BrutoRSIV - l_linea.TDesLinSIV), l_factura.Redondeo);
            }

            // Clears the shared flag at the start of each line. This makes the first included-tax
            // step on this line start again from BrutoCIV.
            Utils.Units.CARGO_NETO = 0;

            //IVA debe ser antes que Brom
            if (l_factura.ExentoIva == false && l_paramDoc.IVAIncl != null)
            {
                if (l_paramDoc.IVAIncl.Value == 2 || l_paramDoc.IVAIncl.Value == 4) //Incluido
                {
                    if (l_paramDoc.RelIVAImpAdic.Value == 1 || l_paramDoc.RelIVAImpAdic.Value == 2) // IVA como Base Imponible o Suma B. Imp. Acumulado
                    {
                        // With IVA included and RelIVAImpAdic 1 or 2, IVA is stripped from the net
                        // before the additional tax. In the example without a global discount,
                        // NetoSIV is reloaded as BrutoCIV 219.6 and divided by 1.22, giving 180
                        // again.
                        CalculoNetoDescontandoIva();
                    }
                }
            }

            if (l_factura.ExentoImpAdic == false && l_paramDoc.ImpAdicIncl != null)
            {
                if (l_paramDoc.ImpAdicIncl.Value == 2 || l_paramDoc.ImpAdicIncl.Value == 4) //Incluido en el Precio
                {
                    // Removes the additional tax from NetoSIV. After an IVA step on the same line
                    // it divides the already reduced net: with 22% IVA and 10% additional tax
                    // multiplied into a price of 134.2, the IVA step gives 110 and this one gives
                    // 100.
                    CalculoNetoDescontandoBrom();
                }
            }

            

            //IVA incluido normal
            if (l_factura.ExentoIva == false && l_paramDoc.IVAIncl != null && l_paramDoc.RelIVAImpAdic != null)
            {
                if (l_paramDoc.IVAIncl.Value == 2 || l_paramDoc.IVAIncl.Value == 4) //Incluido
                {
                    if (l_paramDoc.RelIVAImpAdic.Value == 3) // IVA se calcula sobre el Importe Imp. Adic.
                    {
                        // Under RelIVAImpAdic 3 the additional tax is stripped first and IVA
                        // second: 134.2 / 1.10 = 122, then 122 / 1.22 = 100.
                        CalculoNetoDescontandoIva();
                    }
                }
            }

            // The running maxima are kept per thread. The line's total discount comes off the
            // maximum taxable amounts set from PrecioSIV * Cantidad at the top of the method.
            Utils.Units.IMPONIBLEI_MAX -= l_linea.TDesLinSIV;
            Utils.Units.IMPONIBLEB_MAX -= l_linea.TDesLinSIV;

            // The four tax fields are cleared before they are computed. Brom held the raw
            // Bromatolog column from conversion, and that value must not count as a tax amount.
            l_linea.ImponibleIVA = 0;
            l_linea.ImponibleBROM = 0;
            l_linea.Brom = 0;
            l_linea.Iva = 0;

            if (l_factura.ExentoIva == false && l_paramDoc.IVAIncl != null && l_paramDoc.IVAIncl.Value != 1)
            {
                // IVAIncl 1 leaves ImponibleIVA at 0; any other value makes the whole net the IVA
                // base.
                l_linea.ImponibleIVA = l_linea.NetoSIV;
            }

            // The additional-tax base is taken from the net only when ImpAdicIncl is not 1 and the
            // invoice is not exempt from the additional tax.
            if (l_factura.ExentoImpAdic == false && l_paramDoc.ImpAdicIncl != null && l_paramDoc.ImpAdicIncl.Value != 1)
            {
                l_linea.ImponibleBROM = l_linea.NetoSIV;
            }

            if (l_factura.ExentoIva == false && l_paramDoc.RelIVAImpAdic != null)
            {
                if (l_paramDoc.RelIVAImpAdic.Value == 1 || l_paramDoc.RelIVAImpAdic.Value == 2) // IVA se calcula sobre el Neto
                {
                    // RelIVAImpAdic 1 or 2 computes IVA on the net alone; in the 122 example the
                    // base is 180 and IVA is 39.6.
                    CalculoIva();
                }
            }

            if (l_factura.ExentoIva == false)
            {
                if (l_paramDoc.ImpAdicIncl != null && l_paramDoc.RelIVAImpAdic != null &&
                    l_paramDoc.ImpAdicIncl.Value != 1
                    && l_paramDoc.RelIVAImpAdic.Value == 2) // Brom se calcula concepto d. base imponible
                {
                    // RelIVAImpAdic 2 also charges the additional tax on the IVA. In the 134.2
                    // example the base becomes 100 + 22 = 122, which gives an additional tax of
                    // 12.2.
                    l_linea.ImponibleBROM = l_linea.ImponibleBROM + l_linea.Iva;
                    // The IVA added to the base also raises the running additional-tax maximum by
                    // the same amount, 22 in the 134.2 example.
                    Utils.Units.IMPONIBLEB_MAX += l_linea.Iva;
                }

                // CalculoBrom runs in both branches, so the additional tax is always computed. It
                // comes out 0 for index 0 or when no base was set.
                CalculoBrom();

                if (l_paramDoc.IVAIncl != null && l_paramDoc.RelIVAImpAdic != null &&
                    l_paramDoc.IVAIncl.Value != 1
                    && l_paramDoc.RelIVAImpAdic.Value == 3 && l_factura.ExentoIva == false) // IVA se calcula sobre el Importe ImpAdic
                {
                    // RelIVAImpAdic 3 instead adds the additional tax to the IVA base. In the
                    // 134.2 example the base becomes 100 + 10 = 110, so the IVA computed next is
                    // 24.2.
                    l_linea.ImponibleIVA = l_linea.ImponibleIVA + l_linea.Brom;
                    // The running IVA maximum grows by the same additional-tax amount, 10 in that
                    // example.
                    Utils.Units.IMPONIBLEI_MAX += l_linea.Brom;
                }
            }
            else
            {
                // An IVA-exempt invoice goes straight to the additional tax, with no IVA to fold
                // into its base.
                CalculoBrom();
            }

            if (l_factura.ExentoIva == false && l_paramDoc.RelIVAImpAdic != null && l_paramDoc.RelIVAImpAdic.Value == 3) // IVA se calcula sobre el Importe Imp. Adic.
            {
                // Runs after CalculoBrom, so the base already holds the additional tax, and 100 +
                // 10 + 24.2 gives back the price of 134.2.
                CalculoIva();
            }

            // With ImpuNuevo and both taxes included, the tax-included gross minus both taxes and
            // the global discount is compared with NetoSIV. In the 134.2 example, 134.2 − 22 −
            // 12.2 − 0 = 100 equals the net and nothing changes. When they differ, the bases are
            // rebuilt from NetoSIV, while Iva and Brom keep the amounts already computed.
            if (l_factura.ImpuNuevo)
            {
                if ((l_paramDoc.IVAIncl != null && l_paramDoc.IVAIncl.Value == 2) ||
                    (l_paramDoc.IVAIncl != null && l_paramDoc.IVAIncl.Value == 4))  //IVA incluido en el precio
                {
                    if (((l_paramDoc.ImpAdicIncl != null && l_paramDoc.ImpAdicIncl.Value == 2) ||
                        (l_paramDoc.ImpAdicIncl != null && l_paramDoc.ImpAdicIncl.Value == 4))) //Impuesto Adic incluido en el precio
                    {
                        // NETO_MAX ends up equal to NetoSIV whenever the two differ, because it is
                        // overwritten just below.
                        Utils.Units.NETO_MAX = MiRound(l_linea.BrutoCIV - l_linea.Iva - l_linea.Brom - l_linea.DesGloCIV);

                        if (l_linea.NetoSIV != Utils.Units.NETO_MAX)
                        {
                            Utils.Units.NETO_MAX = l_linea.NetoSIV;

                            if (l_factura.ExentoIva == false && l_paramDoc.IVAIncl.Value != 1)
                            {
                                l_linea.ImponibleIVA = l_linea.NetoSIV;
                            }

                            if (l_factura.ExentoImpAdic == false && l_paramDoc.ImpAdicIncl.Value != 1)
                            {
                                l_linea.ImponibleBROM = l_linea.NetoSIV;
                            }

                            // An exempt invoice has no IVA to add here; any other adds it once,
                            // inside the next block.
                            if (l_factura.ExentoIva && l_paramDoc.ImpAdicIncl.Value != 1
                                    && l_paramDoc.RelIVAImpAdic.Value == 2) // Brom se calcula concepto d. base imponible
                            {
                                l_linea.ImponibleBROM = l_linea.ImponibleBROM + l_linea.Iva;
                            }

                            if (l_factura.ExentoIva == false)
                            {
                                if (l_paramDoc.ImpAdicIncl.Value != 1
                                    && l_paramDoc.RelIVAImpAdic.Value == 2) // Brom se calcula concepto d. base imponible
                                {
                                    // On a non-exempt invoice, IVA is folded into the rebuilt
                                    // additional-tax base here, as the main path does under
                                    // RelIVAImpAdic 2.
                                    l_linea.ImponibleBROM = l_linea.ImponibleBROM + l_linea.Iva;
                                }

                                if (l_paramDoc.IVAIncl.Value != 1
                                    && l_paramDoc.RelIVAImpAdic.Value == 3) // IVA se calcula sobre el Importe ImpAdic
                                {
                                    l_linea.ImponibleIVA = l_linea.ImponibleIVA + l_linea.Brom;
                                }
                            }
                        }
                    }
                }
            }

            // Each line amount is rounded to 2 decimals before it is added, so the sums are sums
            // of rounded values; e.g. three lines of 0.333 add up to 0.99 rather than 0.999.
            l_factura.SumaBrutoRSIV = l_factura.SumaBrutoRSIV + Math.Round(l_linea.BrutoRSIV, 2);
            l_factura.SumaBrutoRCIV = l_factura.SumaBrutoRCIV + Math.Round(l_linea.BrutoRCIV, 2);
            l_factura.SumaDesLinSIV = l_factura.SumaDesLinSIV + Math.Round(l_linea.DesLinSIV, 2);
            l_factura.SumaDesLinCIV = l_factura.SumaDesLinCIV + Math.Round(l_linea.DesLinCIV, 2);
            l_factura.SumaBrutoSIV = l_factura.SumaBrutoSIV + Math.Round(l_linea.BrutoSIV, 2);
            l_factura.SumaBrutoCIV = l_factura.SumaBrutoCIV + Math.Round(l_linea.BrutoCIV, 2);
            l_factura.SumaDesGloSIV = l_factura.SumaDesGloSIV + Math.Round(l_linea.DesGloSIV, 2);
            l_factura.SumaDesGloCIV = l_factura.SumaDesGloCIV + Math.Round(l_linea.DesGloCIV, 2);
            l_factura.SumaNetoSIV = l_factura.SumaNetoSIV + Math.Round(l_linea.NetoSIV, 2);
            l_factura.SumaIComiLiSIV = l_factura.SumaIComiLiSIV + Math.Round(l_linea.ComiLin, 2);

            if ((l_linea.IvaIndice == 0) || l_factura.ExentoIva ||
                ((l_paramDoc.IVAIncl != null) && (l_paramDoc.IVAIncl.Value == 1)))
            {
                // SumaNet0 collects the net of lines that carry no IVA: index 0, an IVA-exempt
                // invoice, or IVAIncl 1.
                l_factura.SumaNet0 = l_factura.SumaNet0 +
                                    Math.Round(l_linea.NetoSIV, 2);
            }

            // Indices 1 and 2 each get their own net and IVA total and also feed TotIva. In the
            // 122 example, index 1 adds 39.6 to TotIva1 and TotIva and 180 to SumaNet1.
            if (l_linea.IvaIndice == 1 && !l_factura.ExentoIva && ((l_paramDoc.IVAIncl != null) && (l_paramDoc.IVAIncl.Value != 1)))
            {
                l_factura.TotIva1 = l_factura.TotIva1 + Math.Round(l_linea.Iva, 2);
                l_factura.SumaNet1 = l_factura.SumaNet1 + Math.Round(l_linea.ImponibleIVA, 2);
                l_factura.TotIva = l_factura.TotIva + Math.Round(l_linea.Iva, 2);
            }

            if (l_linea.IvaIndice == 2 && !l_factura.ExentoIva && ((l_paramDoc.IVAIncl != null) && (l_paramDoc.IVAIncl.Value != 1)))
            {
                l_factura.TotIva2 = l_factura.TotIva2 + Math.Round(l_linea.Iva, 2);
                // Index 2 mirrors index 1 with TotIva2 and SumaNet2. Index 3 has no named total of
                // its own and is summed only through the arrays.
                l_factura.SumaNet2 = l_factura.SumaNet2 + Math.Round(l_linea.ImponibleIVA, 2);
                l_factura.TotIva = l_factura.TotIva + Math.Round(l_linea.Iva, 2);
            }

            if (l_linea.IvaIndice == 0 || l_factura.ExentoIva ||
                ((l_paramDoc.IVAIncl != null) && (l_paramDoc.IVAIncl.Value == 1)))
            {
                // The arrays have 11 slots: slot 10 gathers the untaxed net and slots 1 to 9 hold
                // the per-index sums. An index above 10 falls outside the array and throws
                // IndexOutOfRangeException.
                Suma_Neto_I[10] = Suma_Neto_I[10] + Math.Round(l_linea.NetoSIV, 2);
            }


            if ((l_paramDoc.IVAIncl != null) && (l_paramDoc.IVAIncl.Value != 1) &&
                !l_factura.ExentoIva && l_linea.IvaIndice != 0)
            {
                indice = l_linea.IvaIndice;
                // This uses ImponibleIVA, not NetoSIV, so under RelIVAImpAdic 3 the slot holds the
                // net plus the additional tax, 110 in the 134.2 example.
                Suma_Neto_I[indice] = Suma_Neto_I[indice] + Math.Round(l_linea.ImponibleIVA, 2);
                Total_IVA[indice] = Total_IVA[indice] + Math.Round(l_linea.Iva, 2);
                if (indice > 2)
                {
                    // TotIva already received indices 1 and 2 above, so only higher indices are
                    // added here, and each line's IVA enters TotIva once.
                    l_factura.TotIva = l_factura.TotIva + Math.Round(l_linea.Iva, 2);
                }
            }

            // The net goes into SumaNetEBrom when the line bears no additional tax, as in the
            // array slot 10 below.
            if (l_linea.BromatologIndice == 0 ||
                l_factura.ExentoImpAdic || ((l_paramDoc.ImpAdicIncl != null) && (l_paramDoc.ImpAdicIncl.Value == 1)))
            {
                l_factura.SumaNetEBrom = l_factura.SumaNetEBrom + Math.Round(l_linea.NetoSIV, 2);
            }

            if (l_factura.ExentoImpAdic == false && l_paramDoc.ImpAdicIncl != null && l_paramDoc.ImpAdicIncl.Value != 1)
            {
                if (l_linea.BromatologIndice == 1)
                {
                    // Indices 1 to 3 get their own totals and also feed TotBrom. The array step
                    // below adds only indices above 3 to TotBrom, so each line's additional tax
                    // enters it once.
                    l_factura.TotBrom1 = l_factura.TotBrom1 + Math.Round(l_linea.Brom, 2);
                    l_factura.SumaNetBrom1 = l_factura.SumaNetBrom1 + Math.Round(l_linea.ImponibleBROM, 2);
                    l_factura.TotBrom = l_factura.TotBrom + Math.Round(l_linea.Brom, 2);
                }

                if (l_linea.BromatologIndice == 2)
                {
                    l_factura.TotBrom2 = l_factura.TotBrom2 + Math.Round(l_linea.Brom, 2);
                    l_factura.SumaNetBrom2 = l_factura.SumaNetBrom2 + Math.Round(l_linea.ImponibleBROM, 2);
                    l_factura.TotBrom = l_factura.TotBrom + Math.Round(l_linea.Brom, 2);
                }

                if (l_linea.BromatologIndice == 3)
                {
                    l_factura.TotBrom3 = l_factura.TotBrom3 + Math.Round(l_linea.Brom, 2);
                    l_factura.SumaNetBrom3 = l_factura.SumaNetBrom3 + Math.Round(l_linea.ImponibleBROM, 2);
                    l_factura.TotBrom = l_factura.TotBrom + Math.Round(l_linea.Brom, 2);
                }
            }

            if (l_linea.BromatologIndice == 0 || l_factura.ExentoImpAdic ||
                                                ((l_paramDoc.ImpAdicIncl != null) && (l_paramDoc.ImpAdicIncl.Value == 1)))
            {
                Suma_Neto_B[10] = Suma_Neto_B[10] + Math.Round(l_linea.NetoSIV, 2);
            }
            if ((l_paramDoc.ImpAdicIncl != null) && (l_paramDoc.ImpAdicIncl.Value != 1) &&
                !l_factura.ExentoImpAdic && l_linea.BromatologIndice != 0)
            {
                indice = l_linea.BromatologIndice;
                // Same for the additional tax using ImponibleBROM, which under RelIVAImpAdic 2
                // includes the IVA, 122 in the 134.2 example.
                Suma_Neto_B[indice] = Suma_Neto_B[indice] + Math.Round(l_linea.ImponibleBROM, 2);
                Total_Brom[indice] = Total_Brom[indice] + Math.Round(l_linea.Brom, 2);
                if (l_linea.BromatologIndice > 3)
                {
                    l_factura.TotBrom = l_factura.TotBrom + Math.Round(l_linea.Brom, 2);
                }
            }

            // The choice uses the running sums after this line, so each call leaves TotalAPagar
            // right for the lines summed so far.
            if (((l_paramDoc.IVAIncl != null) && (l_paramDoc.IVAIncl.Value == 1) ||
                ((l_paramDoc.IVAIncl != null) && (l_paramDoc.IVAIncl.Value == 2)) ||
                ((l_paramDoc.IVAIncl != null) && (l_paramDoc.IVAIncl.Value == 4))))
            {
                if (((l_paramDoc.IVAIncl != null) && (l_paramDoc.RelIVAImpAdic.Value == 1)) ||
                    ((l_paramDoc.IVAIncl != null) && (l_paramDoc.RelIVAImpAdic.Value == 2)) ||
                    ((l_paramDoc.IVAIncl != null) && (l_paramDoc.RelIVAImpAdic.Value == 4)))
                {
                    // With IVAIncl 1, 2 or 4 and RelIVAImpAdic 1, 2 or 4, the amount due is the
                    // tax-included gross minus the global discount. In the 122 example with a 5%
                    // global discount, 219.6 − 10.98 = 208.62, which matches the net 171 plus IVA
                    // 37.62.
                    Valor_TotalAPagar = l_factura.SumaBrutoCIV - l_factura.SumaDesGloCIV;
                }
                else
                {
                    // Otherwise the amount due is rebuilt as net plus both tax totals, e.g. 100 +
                    // 24.2 + 10 = 134.2 under RelIVAImpAdic 3.
                    Valor_TotalAPagar = l_factura.SumaNetoSIV + l_factura.TotIva + l_factura.TotBrom;
                }
            }
            else
            {
                Valor_TotalAPagar = l_factura.SumaNetoSIV + l_factura.TotIva + l_factura.TotBrom;
            }

            // Rounded to the currency step: 219.6 becomes 220 with a step of 1 and stays 219.6
            // with a step of 0.01. The invoice's own Redondeo does not apply here.
            l_factura.TotalAPagar = Redondeo(Valor_TotalAPagar, Moneda_a_Redondear);
            // TRedondeo keeps the difference at 2 decimals: +0.4 when 219.6 goes to 220, and −0.4
            // when 219.4 goes to 219.
            l_factura.TRedondeo = Math.Round(l_factura.TotalAPagar - Valor_TotalAPagar, 2);
        }

        /// <summary>
        /// Metodo que calucla el impuesto incluido.
        /// </summary>
        private void CalculoImpuestoIncluido()
        {
            // Builds the line's combined tax factor and divides it out of Precio. The factor
            // starts at 1, and each tax joins only when the invoice is not exempt from it, its
            // parameter marks it as included (2 or 4) and the line's index for it is not 0.
            double FactorImpuestos = 1;

            if (!l_factura.ExentoIva)
            {
                int IvaIndice = l_linea.IvaIndice;
                //Precio tiene IVA incluido
                if (l_paramDoc.IVAIncl != null && ((l_paramDoc.IVAIncl.Value == 2) || (l_paramDoc.IVAIncl.Value == 4))
                    && IvaIndice != 0)
                {
                    // Adds the IVA rate as a fraction, so 22 gives 1.22.
                    FactorImpuestos = FactorImpuestos + (GetPorcentajeIvaDeFactura(IvaIndice) / 100);
                }
            }

            if (!l_factura.ExentoImpAdic)
            {
                int BromatologoIndice = l_linea.BromatologIndice;
                //Precio tiene impuesto adicional incluido
                if (l_paramDoc.ImpAdicIncl != null)
                {
                    if ((l_paramDoc.ImpAdicIncl.Value == 2) || (l_paramDoc.ImpAdicIncl.Value == 4))
                    {
                        // Index 0 means the line has no additional tax and leaves FactorImpuestos as it
                        // is.
                        if (BromatologoIndice != 0)
                        {
                            if (l_paramDoc.RelIVAImpAdic != null && (l_paramDoc.RelIVAImpAdic.Value == 1))
                            {
                                // RelIVAImpAdic 1 adds the additional rate to the IVA one. Any
                                // other relation, including a missing RelIVAImpAdic, multiplies
                                // instead.
                                FactorImpuestos = FactorImpuestos + (GetPorcentajeBromDeFactura(BromatologoIndice) / 100);
                            }
                            else
                            {
                                FactorImpuestos = FactorImpuestos * (1 + (GetPorcentajeBromDeFactura(BromatologoIndice) / 100));
                            }
                        }
                    }
                }
            }

            // Removes the included taxes from the stored price, keeping 5 decimals. With 22% IVA
            // included, FactorImpuestos is 1.22 and a price of 122 gives 100. Adding 10% additional tax
            // with RelIVAImpAdic 1 sums the rates: 1 + 0.22 + 0.10 = 1.32, so 132 gives 100. Any
            // other relation multiplies them: 1.22 * 1.10 = 1.342, so 134.2 gives 100. PrecioCIV
            // keeps the original price with taxes.
            l_linea.PrecioSIV = Math.Round(l_linea.Precio / FactorImpuestos, 5);
            l_linea.PrecioCIV = l_linea.Precio;
        }

        /// <summary>
        /// Metodo que calcula el precio bruto en base al indice del Iva
        /// </summary>
        /// <param name="p_indice">Indice del IVA en la factura.</param>
        private double GetPorcentajeIvaDeFactura(int p_indice)
        {
            // Looks up the IVA percentage for a line index: 1 to 3 map to Iva1 to Iva3 of the
            // current invoice. Any other index returns -1, which callers use as the rate as it is.
            double lReturn = -1;

            if (p_indice == 1)
            {
                lReturn = l_factura.Iva1;
            }
            else if (p_indice == 2)
            {
                lReturn = l_factura.Iva2;
            }
            else if (p_indice == 3)
            {
                lReturn = l_factura.Iva3;
            }

            return lReturn;
        }

        /// <summary>
        /// Metodo que calcula el precio bruto en base al indice del Bromatologo
        /// </summary>
        /// <param name="p_indice">Indice del Bromatologo en la factura.</param>
        private double GetPorcentajeBromDeFactura(int p_indice)
        {
            // Indices 1 to 3 map to Bromatolog1 to Bromatolog3 of the invoice, 4 to 9 to those of
            // the header, as in the transaction. Any other index yields -1 to the caller.
            double lReturn = -1;

            if (p_indice == 1)
            {
                lReturn = l_factura.Bromatolog1;
            }
            else if (p_indice == 2)
            {
                lReturn = l_factura.Bromatolog2;
            }
            else if (p_indice == 3)
            {
                lReturn = l_factura.Bromatolog3;
            }
            else if (p_indice == 4)
            {
                // Indices 4 to 9 read the header's Value directly, so gDBFacturasCabezal must
                // still be the header of the invoice held in l_factura.
                lReturn = gDBFacturasCabezal.Bromatolog4.Value;
            }
            else if (p_indice == 5)
            {
                lReturn = gDBFacturasCabezal.Bromatolog5.Value;
            }
            else if (p_indice == 6)
            {
                lReturn = gDBFacturasCabezal.Bromatolog6.Value;
            }
            else if (p_indice == 7)
            {
                lReturn = gDBFacturasCabezal.Bromatolog7.Value;
            }
            else if (p_indice == 8)
            {
                lReturn = gDBFacturasCabezal.Bromatolog8.Value;
            }
            else if (p_indice == 9)
            {
                lReturn = gDBFacturasCabezal.Bromatolog9.Value;
            }

            return lReturn;
        }

        /// <summary>
        /// Strips the line's IVA from NetoSIV by dividing by 1 plus the rate, and snaps the result
        /// to the Redondeo step when one is set. Index 0 leaves the net as the reload step left it.
        /// </summary>
        private void CalculoNetoDescontandoIva()
        {
            double Base;
            // CARGO_NETO is per-thread state in Utils.Units. At 0, NetoSIV is first reloaded
            // from the tax-included bruto, minus the global discount. The flag is then set to 1,
            // so a later call on the same line (for example from CalculoNetoDescontandoBrom) keeps
            // working on the already reduced NetoSIV instead of starting again from BrutoCIV.
            if (Utils.Units.CARGO_NETO == 0)
            {
                if (l_factura.DtoGlobal == 0)
                {
                    // With no global discount, the net restarts from BrutoCIV, the tax-included
                    // gross after the line discount, 219.6 in the example.
                    l_linea.NetoSIV = l_linea.BrutoCIV;
                }
                else
                {
                    // Otherwise the tax-included global discount comes off first: 219.6 − 10.98 =
                    // 208.62.
                    l_linea.NetoSIV = MiRound(l_linea.BrutoCIV - l_linea.DesGloCIV);
                }
                Utils.Units.CARGO_NETO = 1;
            }

            int p_indice = l_linea.IvaIndice;
            if (p_indice != 0)
            {
                // Divides out the rate: 208.62 / 1.22 = 171, the same net computed earlier from
                // the tax-free amounts.
                Base = (l_linea.NetoSIV / (1 + (GetPorcentajeIvaDeFactura(p_indice) / 100)));

                Base = MiRound(Base);

                if (l_factura.Redondeo == 0)
                {
                    l_linea.NetoSIV = Base;
                }
                else
                {
                    l_linea.NetoSIV = Redondeo(Base, l_factura.Redondeo);
                }
            }
        }

        /// <summary>
        /// Does for the additional tax what CalculoNetoDescontandoIva does for IVA, and shares the
        /// CARGO_NETO flag with it. Whichever of the two runs first on a line reloads NetoSIV from
        /// BrutoCIV, and the other continues from that result.
        /// </summary>
        private void CalculoNetoDescontandoBrom()
        {
            double Base;
            
            if (Utils.Units.CARGO_NETO == 0)
            {
                if (l_factura.DtoGlobal == 0)
                {
                    l_linea.NetoSIV = l_linea.BrutoCIV;
                }
                else
                {
                    l_linea.NetoSIV = MiRound(l_linea.BrutoCIV - l_linea.DesGloCIV);
                }
                Utils.Units.CARGO_NETO = 1;
            }
            int p_indice = l_linea.BromatologIndice;
            if (p_indice != 0)
            {
                // Divides out the additional rate. After an IVA step under RelIVAImpAdic 2 this is
                // 110 / 1.10 = 100; when it runs first under RelIVAImpAdic 3, it is 134.2 / 1.10 =
                // 122.
                Base = (l_linea.NetoSIV / (1 + (GetPorcentajeBromDeFactura(p_indice) / 100)));

                Base = MiRound(Base);

                if (l_factura.Redondeo == 0)
                {
                    l_linea.NetoSIV = Base;
                }
                else
                {
                    l_linea.NetoSIV = Redondeo(Base, l_factura.Redondeo);
                }
            }
        }

        /// <summary>
        /// IVA of the line is ImponibleIVA times the rate over 100; e.g. 180 at 22% gives 39.6, and
        /// index 0 gives 0.
        /// </summary>
        private void CalculoIva()
        {
            int p_indice = l_linea.IvaIndice;
            if (p_indice == 0)
            {
                l_linea.Iva = 0;
            }
            else
            {
                double Calculo;
                Calculo = (l_linea.ImponibleIVA
                         * GetPorcentajeIvaDeFactura(p_indice)) / 100;

                Calculo = MiRound(Calculo);

                if (l_factura.Redondeo == 0)
                {
                    l_linea.Iva = Calculo;
                }
                else
                {
                    // With a step, the tax is snapped to it; e.g. 39.6 with a step of 0.5 gives
                    // 79.2, rounded to 79, so 39.5.
                    l_linea.Iva = Redondeo(Calculo, l_factura.Redondeo);
                }
            }
        }

        /// <summary>
        /// The additional tax is ImponibleBROM times the rate of BromatologIndice over 100; e.g.
        /// 122 at 10% gives 12.2. Index 0 gives 0, and a nonzero Redondeo snaps the result to that
        /// step.
        /// </summary>
        private void CalculoBrom()
        {
            int p_indice = l_linea.BromatologIndice;
            if (p_indice == 0)
            {
                l_linea.Brom = 0;
            }
            else
            {
                double Calculo = (l_linea.ImponibleBROM * GetPorcentajeBromDeFactura(p_indice)) / 100;
                Calculo = MiRound(Calculo);

                if (l_factura.Redondeo == 0)
                {
                    l_linea.Brom = Calculo;
                }
                else
                {
                    l_linea.Brom = Redondeo(Calculo, l_factura.Redondeo);
                }
            }
        }

        /// <summary>
        /// Metodo que redondea un numero
        /// </summary>
        /// <param name="p_valor">Numero a redondear.</param>
        /// <param name="p_monedaAredondear">Valor de la moneda en la cual redondear.</param>
        /// <returns>Valor redondeado.</returns>
        private double Redondeo(double p_valor, double p_monedaAredondear)
        {
            // Snaps the value to the nearest multiple of the currency step. For example, 123.37
            // with a step of 0.5 gives 123.37 / 0.5 = 246.74, which rounds to 247, times 0.5 =
            // 123.5. Math.Round uses banker's rounding by default, so an exact half goes to the
            // even multiple: 0.25 with step 0.5 gives 0.5, which rounds to 0. The quotient is cast
            // to long, so it may pass the int range (21474836.47 at a step of 0.01).
            return ((long)Math.Round(p_valor / p_monedaAredondear, 0) * p_monedaAredondear);
        }

        private double MiRound(double p_Valor)
        {
            return p_Valor;
        }

        /// <summary>
        /// Metodo para obtener el valor del redondeo dependiendo de la moneda en el parametro de la factura.
        /// </summary>
        /// <returns>Valor a redondear.</returns>
        private double GetMonedaARedondearDeParamFac()
        {
            // Picks the step TotalAPagar is rounded to. Redondeo 2 in the document parameters
            // fixes it at 0.01. Otherwise the invoice currency is compared with moneda1 to
            // moneda15 in order and the first match gives its redto step, so duplicate codes
            // resolve to the lowest slot.
            double lReturn;

            if (l_paramDoc.Redondeo.Value == 2)
            {
                lReturn = 0.01;
            }
            else
            {

                String p_Moneda = l_factura.Moneda;

                // The comparison is exact and case-sensitive after trimming the parameter;
                // l_factura.Moneda was already trimmed at conversion.
                if ((l_paramFac.moneda1.Value != null) &&
                         l_paramFac.moneda1.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto1.Value;
                }
                else if ((l_paramFac.moneda2.Value != null) &&
                        l_paramFac.moneda2.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto2.Value;
                }
                else if ((l_paramFac.moneda3.Value != null) &&
                        l_paramFac.moneda3.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto3.Value;
                }
                else if (l_paramFac.moneda4.Value != null &&
                        l_paramFac.moneda4.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto4.Value;
                }
                else if ((l_paramFac.moneda5.Value != null) &&
                        l_paramFac.moneda5.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto5.Value;
                }
                else if ((l_paramFac.moneda6.Value != null) &&
                        l_paramFac.moneda6.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto6.Value;
                }
                else if ((l_paramFac.moneda7.Value != null) &&
                        l_paramFac.moneda7.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto7.Value;
                }
                else if ((l_paramFac.moneda8.Value != null) &&
                        l_paramFac.moneda8.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto8.Value;
                }
                else if ((l_paramFac.moneda9.Value != null) &&
                        l_paramFac.moneda9.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto9.Value;
                }
                else if ((l_paramFac.moneda10.Value != null) &&
                        l_paramFac.moneda10.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto10.Value;
                }
                else if ((l_paramFac.moneda11.Value != null) &&
                        l_paramFac.moneda11.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto11.Value;
                }
                else if ((l_paramFac.moneda12.Value != null) &&
                        l_paramFac.moneda12.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto12.Value;
                }
                else if ((l_paramFac.moneda13.Value != null) &&
                        l_paramFac.moneda13.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto13.Value;
                }
                else if ((l_paramFac.moneda14.Value != null) &&
                        l_paramFac.moneda14.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto14.Value;
                }
                else if ((l_paramFac.moneda15.Value != null) &&
                        l_paramFac.moneda15.Value.TrimEnd() == p_Moneda)
                {
                    lReturn = l_paramFac.redto15.Value;
                }
                else
                {
                    // No configured slot matches the currency, and null slots are skipped. Nothing
                    // in this class catches the exception, so it ends the whole GetFacturaContract
                    // call.
                    throw new Exception("No se puede obtener el redondeo");
                }
            }
            return lReturn;
        }

        /// <summary>
        /// Metodo que obtiene la serie de la factura.
        /// </summary>
        /// <param name="pConnectionClass">Configuración de la conexión a la base de datos</param>
        /// <param name="pQueryClass">Clase encargada de realizar los querys pertinentes.</param>
        /// <param name="pFecha">Fecha de la factura</param>
        /// <param name="pTipoDoc">Tipo de documento de la factura</param>
        /// <param name="pNumero">Número de la factura</param>
        /// <returns>Serie de la factura</returns>
        private string GetSerieFactura(ConnectionClass pConnectionClass, DALFactura pQueryClass, string pFecha, string pTipoDoc, string pNumero)
        {
            // Passes straight through to DALFactura, with the date moved to the last argument.
            return pQueryClass.GetSerieFactura(pConnectionClass, pTipoDoc, pNumero, pFecha);
        }

        /// <summary>
        /// Metodo que carga los valores de VaDatosauxi
        /// </summary>
        private void CargarVaDatoAux()
        {
            // Sets VaDatoAux1 to 4 for each caption that has text, and uncaptioned positions keep
            // the false set during conversion. It reads and writes only l_factura, so it must run
            // after the header has been converted.
            if (l_factura.CaptionDatoAux1 != null && !string.IsNullOrEmpty(l_factura.CaptionDatoAux1))
            {
                l_factura.VaDatoAux1 = true;
            }
            if (l_factura.CaptionDatoAux2 != null && !string.IsNullOrEmpty(l_factura.CaptionDatoAux2))
            {
                l_factura.VaDatoAux2 = true;
            }
            if (l_factura.CaptiondatoAux3 != null && !string.IsNullOrEmpty(l_factura.CaptiondatoAux3))
            {
                l_factura.VaDatoAux3 = true;
            }
            if (l_factura.CaptionDatoAux4 != null && !string.IsNullOrEmpty(l_factura.CaptionDatoAux4))
            {
                l_factura.VaDatoAux4 = true;
            }
        }

        /// <summary>
        /// Este método carga los datos del cabezal.
        /// </summary>
        /// <param name="pConnectionClass">Almacena la configuración de la conección a la base de datos</param>
        /// <param name="pQueryClass">Clase encargada de realizar los querys pertinentes.</param>
        /// <param name="pEmpresa">DSN</param>
        /// <returns>Clase que almacena la cabecera de la factura procesada.</returns>
        public TransaccionContract CargarDatosACabezalTransacciones(ConnectionClass pConnectionClass, DALFactura pQueryClass, string pEmpresa, bool pEsLocal)
        {
            // Document parameters are fetched from the database only the first time this instance
            // sees a document type; later headers of that type reuse the cached entry.
            if (!tablaParamDoc.Contains(gDBFacturasCabezal.TipoDoc.Value))
            {
                pQueryClass.GetParamDoc(gDBFacturasCabezal.TipoDoc.Value, pConnectionClass, tablaParamDoc, pEmpresa, pEsLocal);
            }
            l_paramDoc = (DBClases.DBParamDoc)tablaParamDoc[gDBFacturasCabezal.TipoDoc.Value];

            // System parameters are loaded once per instance; the conversion below reads their
            // Version.
            if (l_paramSis == null)
            {
                l_paramSis = pQueryClass.GetParSys(pConnectionClass);
            }


            // A new auxiliary calculator is made for every header and gets the same connection,
            // query class and document parameters.
            CalculoVirtualAuxiliar aCalculo = new CalculoVirtualAuxiliar(pConnectionClass, pQueryClass, l_paramDoc, pEmpresa, pEsLocal);

            // Needs l_paramDoc and l_paramSis as set above, since the caption logic reads both.
            TransaccionContract gFacturaResultado = FromCFactura_CabezalToTransaccionContract();

            // Tipomdlin falls back to an empty string when the header has none. Lineas.Value is
            // read directly, so the header must carry a line count here.
            aCalculo.CalcularVirtual(gFacturaResultado,
                                     pEmpresa,
                                     gDBFacturasCabezal.Tipomdlin != null ? gDBFacturasCabezal.Tipomdlin.Value : "",
                                     true,
                                     gDBFacturasCabezal.Lineas.Value,
                                     pEsLocal,
                                     pConnectionClass
                                     );

            #region Medios_de_pago
            // Payment methods, links and linked documents are read by the header's date, type and
            // number, and each list is created fresh. Unlike CargarDatosACabezal, linked documents
            // are read for every database type.
            DBMediosDePago[] MdPa_lista = pQueryClass.GetMediosDePago(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, pConnectionClass, pEmpresa, pEsLocal);
            gFacturaResultado.MediosDePago = new List<MedioDePagoContract>();
            foreach (DBMediosDePago LMedPag in MdPa_lista)
            {
                // Each conversion may run its own query for the movement-type text on the same
                // connection.
                MedioDePagoContract lMedPag = FromMediosDePagoToMediosDePagoContract(LMedPag, pConnectionClass);
                gFacturaResultado.MediosDePago.Add(lMedPag);
            }
            #endregion
            #region Enlaces
            DBFacturas_Enlaces[] Enla_lista = pQueryClass.GetFacturasEnlaces(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, pConnectionClass, pEmpresa, pEsLocal);
            gFacturaResultado.Enlaces = new List<FacturasEnlacesContract>();
            foreach (DBFacturas_Enlaces LEnlac in Enla_lista)
            {
                FacturasEnlacesContract lEnlac = FromFacturasEnlacesToFacturasEnlacesContract(LEnlac, pConnectionClass);
                gFacturaResultado.Enlaces.Add(lEnlac);
            }
            #endregion
            #region Enlazados
            DBEnlaces[] Enlaz_lista = pQueryClass.GetEnlaces(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, pConnectionClass, pEmpresa, pEsLocal);
            gFacturaResultado.Enlazados = new List<EnlazadoContract>();
            foreach (DBEnlaces LEnlaz in Enlaz_lista)
            {
                EnlazadoContract lEnlaz = FromEnlacesToEnlacesContract(LEnlaz, pConnectionClass);
                gFacturaResultado.Enlazados.Add(lEnlaz);
            }
            #endregion

            return gFacturaResultado;
        }


        /// <summary>
        /// Este metodo carga los datos de la cabecera y calcula valores totales.
        /// </summary>
        /// <param name="pConnectionClass">Almacena la configuración de la conección a la base de datos</param>
        /// <param name="pQueryClass">Clase encargada de realizar los querys pertinentes.</param>
        /// <param name="pEmpresa">DSN</param>
        /// <returns>Clase que almacena la cabecera de la factura procesada.</returns>
        public FacturaContract CargarDatosACabezal(ConnectionClass pConnectionClass, DALFactura pQueryClass, String pEmpresa, string pTipomdlin, bool pEsLocal)
        {
            // Loads one invoice in a fixed order: document parameters, lines from the chosen
            // table, line extras, then invoice and system parameters. It then converts the header,
            // sums every line into it in stored order, and finishes with payment methods and
            // links. A null header returns null without touching the database.
            if (gDBFacturasCabezal != null)
            {
                if (!tablaParamDoc.Contains(gDBFacturasCabezal.TipoDoc.Value))
                {
                    pQueryClass.GetParamDoc(gDBFacturasCabezal.TipoDoc.Value, pConnectionClass, tablaParamDoc, pEmpresa, pEsLocal);
                }
                l_paramDoc = (DBClases.DBParamDoc)tablaParamDoc[gDBFacturasCabezal.TipoDoc.Value];


                DBFacturas_Linea[] Lineas_lista = null;
                // Lines come from lineas_facturas for Access databases when any of FinFac1 to
                // FinFac8 contains LFIN, or for PostgreSQL and MySQL when MultLineas is S.
                // Otherwise facturas_linea is read, but only when the header's Lineas count is
                // above 0.
                if ((pConnectionClass.TipoBaseDatos == TipoBD.AccessODBC || pConnectionClass.TipoBaseDatos == TipoBD.AccessOLEDB)
                    && (
                       (!string.IsNullOrEmpty(l_paramDoc.FinFac1.Value) && l_paramDoc.FinFac1.Value.Contains("LFIN"))
                    || (!string.IsNullOrEmpty(l_paramDoc.FinFac2.Value) && l_paramDoc.FinFac2.Value.Contains("LFIN"))
                    || (!string.IsNullOrEmpty(l_paramDoc.FinFac3.Value) && l_paramDoc.FinFac3.Value.Contains("LFIN"))
                    || (!string.IsNullOrEmpty(l_paramDoc.FinFac4.Value) && l_paramDoc.FinFac4.Value.Contains("LFIN"))
                    || (!string.IsNullOrEmpty(l_paramDoc.FinFac5.Value) && l_paramDoc.FinFac5.Value.Contains("LFIN"))
                    || (!string.IsNullOrEmpty(l_paramDoc.FinFac6.Value) && l_paramDoc.FinFac6.Value.Contains("LFIN"))
                    || (!string.IsNullOrEmpty(l_paramDoc.FinFac7.Value) && l_paramDoc.FinFac7.Value.Contains("LFIN"))
                    || (!string.IsNullOrEmpty(l_paramDoc.FinFac8.Value) && l_paramDoc.FinFac8.Value.Contains("LFIN")))
                    || ((pConnectionClass.TipoBaseDatos == TipoBD.PostgreSQL || pConnectionClass.TipoBaseDatos == TipoBD.MySQL) && l_paramDoc.MultLineas.Value == "S"))
                {
                    Lineas_lista = pQueryClass.GetFacturaLineas(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, "lineas_facturas", pConnectionClass, pEmpresa, pEsLocal);
                }
                else if (gDBFacturasCabezal.Lineas != null && gDBFacturasCabezal.Lineas.Value > 0)
                {
                    Lineas_lista = pQueryClass.GetFacturaLineas(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, "facturas_linea", pConnectionClass, pEmpresa, pEsLocal);

                }
                else
                {
                    // With no line count, or a count of 0, the invoice gets no lines, its sums
                    // stay 0, and TotalAPagar stays 0.
                    Lineas_lista = new List<DBFacturas_Linea>().ToArray();
                }


                // The DSN is read from the connection string and lowercased. GetTipomdlin then
                // uses it, together with the shared gOrigenRutina dictionary and the document
                // type, to work out the Tipomdlin value used below.
                string mDNS = Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pEmpresa).ToLowerInvariant();
                pTipomdlin = Util.GetTipomdlin(pTipomdlin, pConnectionClass.TipoBaseDatos, mDNS, gOrigenRutina, gDBFacturasCabezal.TipoDoc.Value);


                if (!String.IsNullOrEmpty(pTipomdlin))
                {
                    foreach (DBClases.DBFacturas_Linea LLin in Lineas_lista)
                    {
                        // With a Tipomdlin in effect, each line also gets its extra data, looked
                        // up by the header key plus the line's Posicion and CodLinea.
                        LLin.MasDatosLinea = pQueryClass.GetMasDatosLineas(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, LLin.Posicion.StrValue, pConnectionClass, pEmpresa, pTipomdlin, pEsLocal, LLin.CodLinea.Value);

                        // The Extension columns are merged into Extension. All four empty gives an
                        // empty string. Any of Extension2 to 4 set joins all four with semicolons,
                        // so A, empty, C, empty gives A;;C; and only Extension set leaves it as it
                        // is.
                        if (string.IsNullOrEmpty(LLin.Extension.Value) && string.IsNullOrEmpty(LLin.Extension2.Value) && string.IsNullOrEmpty(LLin.Extension3.Value) && string.IsNullOrEmpty(LLin.Extension4.Value))
                        {
                            LLin.Extension.Value = "";
                        }
                        else if (!string.IsNullOrEmpty(LLin.Extension2.Value) || !string.IsNullOrEmpty(LLin.Extension3.Value) || !string.IsNullOrEmpty(LLin.Extension4.Value))
                        {
                            LLin.Extension.Value = LLin.Extension.Value + ";" + LLin.Extension2.Value + ";" + LLin.Extension3.Value + ";" + LLin.Extension4.Value;
                        }
                    }
                }
                else
                {
                    // Same merge when no Tipomdlin applies; only the extra-data lookup is left
                    // out.
                    foreach (DBClases.DBFacturas_Linea LLin in Lineas_lista)
                    {
                        if (string.IsNullOrEmpty(LLin.Extension.Value) && string.IsNullOrEmpty(LLin.Extension2.Value) && string.IsNullOrEmpty(LLin.Extension3.Value) && string.IsNullOrEmpty(LLin.Extension4.Value))
                        {
                            LLin.Extension.Value = "";
                        }
                        else if (!string.IsNullOrEmpty(LLin.Extension2.Value) || !string.IsNullOrEmpty(LLin.Extension3.Value) || !string.IsNullOrEmpty(LLin.Extension4.Value))
                        {
                            LLin.Extension.Value = LLin.Extension.Value + ";" + LLin.Extension2.Value + ";" + LLin.Extension3.Value + ";" + LLin.Extension4.Value;
                        }
                    }
                }



                if (l_paramFac == null)
                {
                    // Invoice parameters are loaded once per instance and reused for later
                    // invoices.
                    l_paramFac = pQueryClass.GetParamFac(pConnectionClass, pEmpresa, pEsLocal);
                }


                if (l_paramSis == null)
                {
                    l_paramSis = pQueryClass.GetParSys(pConnectionClass);
                }


                // Per-invoice arrays of 11 slots, indexed by IVA or additional-tax index, with
                // slot 10 for untaxed nets. SumarUnaLineaEn adds into them for every line.
                Double[] Suma_Neto_I = new Double[11];
                Double[] Suma_Neto_B = new Double[11];
                Double[] Total_IVA = new Double[11];
                Double[] Total_Brom = new Double[11];



                // l_factura is replaced with a new object for each invoice, so a FacturaContract
                // returned earlier is not changed by the next load.
                l_factura = FromCFactura_CabezalToFacturaContract();
                // The Serie comes from a separate query on date, type and number.
                l_factura.Serie = GetSerieFactura(pConnectionClass, pQueryClass, gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue);

                // Runs after the conversion, so the captions it checks are already set.
                CargarVaDatoAux();

                l_factura.Lineas = new List<FacturaLineaContract>();
                foreach (DBClases.DBFacturas_Linea LLin in Lineas_lista)
                {
                    #region Conversion de Linea
                    // The converted line becomes the instance's current line that SumarUnaLineaEn
                    // works on.
                    l_linea = FromCFactura_lineaToFacturaLineaContract(LLin);
                    #endregion
                    // Each call adds the current line into the running sums and recomputes
                    // TotalAPagar, so the order of lines only affects rounding in the sums.
                    SumarUnaLineaEn(
                                     Suma_Neto_B, Suma_Neto_I, Total_IVA, Total_Brom
                                    );
                    // The line is added after SumarUnaLineaEn, so it carries its computed amounts.
                    l_factura.Lineas.Add(l_linea);
                }

                // A TotalAPagar of 220 and a PriCuota of 100 give a SegundaCuo of 120. With no
                // lines the result is 0 minus PriCuota.
                l_factura.SegundaCuo = l_factura.TotalAPagar - l_factura.PriCuota;

                // Payment methods and links are read after the lines, each into a fresh list.
                DBMediosDePago[] MdPa_lista = pQueryClass.GetMediosDePago(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, pConnectionClass, pEmpresa, pEsLocal);
                l_factura.MediosDePago = new List<MedioDePagoContract>();
                foreach (DBMediosDePago LMedPag in MdPa_lista)
                {
                    #region Conversion de MedioDePago
                    MedioDePagoContract lMedPag = FromMediosDePagoToMediosDePagoContract(LMedPag, pConnectionClass);
                    #endregion
                    l_factura.MediosDePago.Add(lMedPag);
                }

                DBFacturas_Enlaces[] Enla_lista = pQueryClass.GetFacturasEnlaces(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, pConnectionClass, pEmpresa, pEsLocal);
                l_factura.Enlaces = new List<FacturasEnlacesContract>();
                foreach (DBFacturas_Enlaces LEnlac in Enla_lista)
                {
                    #region Conversion de FacturaEnlaces
                    FacturasEnlacesContract lEnlac = FromFacturasEnlacesToFacturasEnlacesContract(LEnlac, pConnectionClass);
                    #endregion
                    l_factura.Enlaces.Add(lEnlac);
                }

                // Linked documents are skipped for Access databases, so Enlazados keeps the
                // contract's default there.
                if (pConnectionClass.TipoBaseDatos != TipoBD.AccessOLEDB && pConnectionClass.TipoBaseDatos != TipoBD.AccessODBC)
                {
                    DBEnlaces[] Enlaz_lista = pQueryClass.GetEnlaces(gDBFacturasCabezal.Fecha.StrValue, gDBFacturasCabezal.TipoDoc.Value, gDBFacturasCabezal.Numero.StrValue, pConnectionClass, pEmpresa, pEsLocal);
                    l_factura.Enlazados = new List<EnlazadoContract>();
                    foreach (DBEnlaces LEnlaz in Enlaz_lista)
                    {
                        #region Conversion de Enlaces
                        EnlazadoContract lEnlaz = FromEnlacesToEnlacesContract(LEnlaz, pConnectionClass);
                        #endregion
                        l_factura.Enlazados.Add(lEnlaz);
                    }
                }

                return l_factura;
            }
            return null;
        }

        /// <summary>
        /// Obtiene una factura
        /// </summary>
        /// <param name="fecha">Fecha de la factura</param>
        /// <param name="tipoDoc">Tipo de documento de la factura</param>
        /// <param name="numero">Número de la factura</param>
        /// <param name="pConnectionClass">Configuración del string de conexión</param>
        /// <param name="dr">Valores de la factura</param>
        /// <param name="origen">Configuración del DSN</param>
        /// <returns>Clase con la factura procesada</returns>
        public List<FacturaContract> GetFacturaContract(string fecha, string tipoDoc, string numero, ConnectionClass pConnectionClass, List<DataRow> dr, string origen, bool pEsLocal)
        {
            // Returns one FacturaContract per header found, in query order. Without rows, headers
            // are queried by date, type and number; with rows, they are built from the given
            // DataRows. Each header is stored in gDBFacturasCabezal before CargarDatosACabezal
            // runs, because every conversion reads it from there.
            List<FacturaContract> lFactura = new List<FacturaContract>();
            // A new query class is made for each call, while this instance's parameter caches
            // outlive it.
            DALFactura pQueryClass = new DALFactura();            

            if (dr == null)
            {
                foreach (DBFacturas_Cabezal n in pQueryClass.GetFactura(fecha, tipoDoc, numero, pConnectionClass, origen, pEsLocal))
                {
                    gDBFacturasCabezal = n;
                    // Tipomdlin is the header's own value or an empty string.
                    FacturaContract lFacturaContract = CargarDatosACabezal(pConnectionClass, pQueryClass, origen, (gDBFacturasCabezal.Tipomdlin != null) ? gDBFacturasCabezal.Tipomdlin.Value : "", pEsLocal);
                    lFactura.Add(lFacturaContract);
                }
            }
            else
            {


                // In this branch, DALFactura builds the headers from the rows, and the date, type
                // and number arguments are not passed on.
                foreach (DBFacturas_Cabezal n in pQueryClass.GetFactura(dr, pConnectionClass, origen, pEsLocal))
                {
                    gDBFacturasCabezal = n;
                    FacturaContract lFacturaContract = CargarDatosACabezal(pConnectionClass, pQueryClass, origen, (gDBFacturasCabezal.Tipomdlin != null) ? gDBFacturasCabezal.Tipomdlin.Value : "", pEsLocal);
                    lFactura.Add(lFacturaContract);
                }
            }
            return lFactura;
        }

        /// <summary>
        /// Obtiene una factura
        /// </summary>
        /// <param name="fecha">Fecha de la factura</param>
        /// <param name="tipoDoc">Tipo de documento de la factura</param>
        /// <param name="numero">Número de la factura</param>
        /// <param name="pConnectionClass">Configuración del string de conexión</param>
        /// <param name="dr">Valores de la factura</param>
        /// <param name="origen">Configuración del DSN</param>
        /// <returns>Clase con la factura procesada</returns>
        public List<FacturaContract> GetFacturaContract(string fecha, string tipoDoc, string numero, ConnectionClass pConnectionClass, List<OdbcDataReader> dr, string origen, bool pEsLocal)
        {
            // Same flow as the DataRow overload, building headers from the OdbcDataReader list
            // when one is given.
            List<FacturaContract> lFactura = new List<FacturaContract>();
            DALFactura pQueryClass = new DALFactura();
            

            if (dr == null)
            {
                foreach (DBFacturas_Cabezal n in pQueryClass.GetFactura(fecha, tipoDoc, numero, pConnectionClass, origen, pEsLocal))
                {
                    gDBFacturasCabezal = n;
                    FacturaContract lFacturaContract = CargarDatosACabezal(pConnectionClass, pQueryClass, origen, (gDBFacturasCabezal.Tipomdlin != null) ? gDBFacturasCabezal.Tipomdlin.Value : "", pEsLocal);
                    lFactura.Add(lFacturaContract);
                }
            }
            else
            {


                foreach (DBFacturas_Cabezal n in pQueryClass.GetFactura(dr, pConnectionClass, origen, pEsLocal))
                {
                    gDBFacturasCabezal = n;
                    FacturaContract lFacturaContract = CargarDatosACabezal(pConnectionClass, pQueryClass, origen, (gDBFacturasCabezal.Tipomdlin != null) ? gDBFacturasCabezal.Tipomdlin.Value : "", pEsLocal);
                    lFactura.Add(lFacturaContract);
                }
            }
            return lFactura;
        }
    }
}
