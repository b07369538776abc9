/*
 * Computes the derived amounts of an invoice and its lines from stored or attached line data and
 * the document parameters. CalcularVirtual first resets every total on the TransaccionContract. It
 * then takes the attached lines or loads them through DALFactura, picks the currency rounding from
 * lazily loaded invoice parameters, and passes each line to SumarLineaAValores. That method
 * derives the tax-free price, the line and global discounts, the net, the VAT and additional-tax
 * bases and amounts, adds them into per-slot invoice totals and recomputes the rounded amount to
 * pay. Between the steps of one line it relies on static fields of Units and on the instance
 * fields mRedondeoAux and VirtualInicial, so the lines of one invoice are summed one after another
 * after the reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALDataObject;
using ConnectionUtils;
using DALDataObjectEspecificos;
using PSIGContracts;
using DBClases;
using Utils;
using UtilesGenerales;
using Units = UtilesGenerales.Units;

namespace DotNet
{
    /// <summary>
    /// Holds the query object, connection, company and document parameters given to the
    /// constructor. One instance can serve several invoices because CalcularVirtual resets
    /// mRedondeoAux and VirtualInicial at the start of each call.
    /// </summary>
    public class CalculoVirtualAuxiliar
    {
        /// <summary>
        /// Query object used both for the lazily loaded invoice parameters and for reading stored
        /// lines and their extra data.
        /// </summary>
        private DALFactura mQueryClass;
        /// <summary>
        /// Connection used for parameter loading and line queries; its TipoBaseDatos also decides
        /// which line source CalcularVirtual reads.
        /// </summary>
        private ConnectionClass mConnectionClass;
        /// <summary>
        /// mEmpresa and mEsLocal only feed the lazy ParamFac load; the line queries in
        /// CalcularVirtual use the company and locality passed to that call instead.
        /// </summary>
        private string mEmpresa;
        private bool mEsLocal;

        /// <summary>
        /// Cache behind ParamFac: null until the first read, then kept for the life of the
        /// instance, so this object reads the invoice parameters only once.
        /// </summary>
        private DBParamFac mParamFac;
        /// <summary>
        /// Document parameters from the constructor. They select how VAT and the additional tax are
        /// included in prices (IVAIncl, ImpAdicIncl), how the two taxes stack (RelIVAImpAdic), the
        /// decimal rounding (Redondeo) and, in CalcularVirtual, where stored lines are read from.
        /// </summary>
        private DBParamDoc mParamDoc;
        /// <summary>
        /// Loads the invoice parameters on first access; read only by CalcularVirtual, for the
        /// currency-to-rounding lookup.
        /// </summary>
        private DBParamFac ParamFac
        {
            get
            {
                if (mParamFac == null)
                {
                    mParamFac = mQueryClass.GetParamFac(mConnectionClass, mEmpresa, mEsLocal);
                }
                return mParamFac;
            }
        }


        /// <summary>
        /// Rounding unit for the invoice total, taken from the redtoN field paired with the
        /// matching monedaN. It is set back to null at each CalcularVirtual and read by
        /// RedondeoTotalFactura.
        /// </summary>
        private CDoubleField mRedondeoAux;
        /// <summary>
        /// Chooses the quantity used for each line: CantidadIni when true, Cantidad otherwise.
        /// Every CalcularVirtual call overwrites it with its pVirtualInicial argument.
        /// </summary>
        public bool VirtualInicial;
        /// <summary>
        /// Created once per instance and handed to Util.GetTipomdlin on every load of stored lines,
        /// so whatever that call keeps in it lasts as long as this object.
        /// </summary>
        private Dictionary<string, object> gOrigenRutina;

        public CalculoVirtualAuxiliar(ConnectionClass pConnectionClass, DALFactura pQueryClass, DBParamDoc pParamDoc, string pEmpresa, bool pEsLocal)
        {
            mConnectionClass = pConnectionClass;
            mEmpresa = pEmpresa;
            mQueryClass = pQueryClass;
            mParamDoc = pParamDoc;
            mEsLocal = pEsLocal;
            gOrigenRutina = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gives every invoice total a zero start and builds TotalesIva, SumaNet,
        /// SumaNetAdicionales and TotalesAdicional with ten entries each, Posicion 0 to 9 in order.
        /// SumarLineaAValores indexes these lists directly by tax slot, so list index i must equal
        /// Posicion i. SumaNet[0] takes the net of lines without VAT, and indices 1 to 9 hold
        /// per-rate totals. Each call replaces the lists rather than clearing them.
        /// </summary>
        private void InitializeProperties(TransaccionContract pFact)
        {
            pFact.SumaBrutoCIV = 0;
            pFact.SumaBrutoRCIV = 0;
            pFact.SumaBrutoRSIV = 0;
            pFact.SumaBrutoSIV = 0;
            pFact.SumaDesGloCIV = 0;
            pFact.SumaBrutoRCIV = 0;
            pFact.SumaBrutoRSIV = 0;
            pFact.SumaBrutoSIV = 0;
            pFact.SumaDesGloCIV = 0;
            pFact.SumaDesGloSIV = 0;
            pFact.SumaDesLinCIV = 0;
            pFact.SumaDesLinSIV = 0;
            pFact.SumaIComiLiSIV = 0;

            //.- SumaNeto
            pFact.SumaNet = new List<SumaNetos>();
            SumaNetos element = new SumaNetos();
            element.Posicion = 0;
            element.SumaNeto = 0;
            pFact.SumaNet.Add(element);

            SumaNetos element2 = new SumaNetos();
            element2.Posicion = 1;
            element2.SumaNeto = 0;
            pFact.SumaNet.Add(element2);

            SumaNetos element3 = new SumaNetos();
            element3.Posicion = 2;
            element3.SumaNeto = 0;
            pFact.SumaNet.Add(element3);

            SumaNetos element4 = new SumaNetos();
            element4.Posicion = 3;
            element4.SumaNeto = 0;
            pFact.SumaNet.Add(element4);

            SumaNetos element5 = new SumaNetos();
            element5.Posicion = 4;
            element5.SumaNeto = 0;
            pFact.SumaNet.Add(element5);

            SumaNetos element6 = new SumaNetos();
            element6.Posicion = 5;
            element6.SumaNeto = 0;
            pFact.SumaNet.Add(element6);

            SumaNetos element7 = new SumaNetos();
            element7.Posicion = 6;
            element7.SumaNeto = 0;
            pFact.SumaNet.Add(element7);

            SumaNetos element8 = new SumaNetos();
            element8.Posicion = 7;
            element8.SumaNeto = 0;
            pFact.SumaNet.Add(element8);

            SumaNetos element9 = new SumaNetos();
            element9.Posicion = 8;
            element9.SumaNeto = 0;
            pFact.SumaNet.Add(element9);

            SumaNetos element10 = new SumaNetos();
            element10.Posicion = 9;
            element10.SumaNeto = 0;
            pFact.SumaNet.Add(element10);

            //.- SumaNetoAdicional
            pFact.SumaNetAdicionales = new List<SumaNetosAdicionales>();
            SumaNetosAdicionales element11 = new SumaNetosAdicionales();
            element11.Posicion = 0;
            element11.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element11);

            SumaNetosAdicionales element12 = new SumaNetosAdicionales();
            element12.Posicion = 1;
            element12.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element12);

            SumaNetosAdicionales element13 = new SumaNetosAdicionales();
            element13.Posicion = 2;
            element13.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element13);

            SumaNetosAdicionales element14 = new SumaNetosAdicionales();
            element14.Posicion = 3;
            element14.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element14);

            SumaNetosAdicionales element15 = new SumaNetosAdicionales();
            element15.Posicion = 4;
            element15.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element15);

            SumaNetosAdicionales element16 = new SumaNetosAdicionales();
            element16.Posicion = 5;
            element16.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element16);

            SumaNetosAdicionales element17 = new SumaNetosAdicionales();
            element17.Posicion = 6;
            element17.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element17);

            SumaNetosAdicionales element18 = new SumaNetosAdicionales();
            element18.Posicion = 7;
            element18.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element18);

            SumaNetosAdicionales element19 = new SumaNetosAdicionales();
            element19.Posicion = 8;
            element19.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element19);

            SumaNetosAdicionales element20 = new SumaNetosAdicionales();
            element20.Posicion = 9;
            element20.SumaNetoAdicional = 0;
            pFact.SumaNetAdicionales.Add(element20);

            //.- LLenado del resto de los campos
            pFact.SumaNetEAdic = 0;
            pFact.SumaNetoSIV = 0;
            pFact.SumaTDesLinCIV = 0;
            pFact.SumaTDesLinSIV = 0;
            pFact.TotalAPagar = 0;
            pFact.TotAdic = 0;

            //.- TotalesAdicional
            pFact.TotalesAdicional = new List<TotalesAdicional>();
            TotalesAdicional element21 = new TotalesAdicional();
            element21.TotAdicional = 0;
            element21.Posicion = 0;
            pFact.TotalesAdicional.Add(element21);

            TotalesAdicional element22 = new TotalesAdicional();
            element22.TotAdicional = 0;
            element22.Posicion = 1;
            pFact.TotalesAdicional.Add(element22);

            TotalesAdicional element23 = new TotalesAdicional();
            element23.TotAdicional = 0;
            element23.Posicion = 2;
            pFact.TotalesAdicional.Add(element23);

            TotalesAdicional element24 = new TotalesAdicional();
            element24.TotAdicional = 0;
            element24.Posicion = 3;
            pFact.TotalesAdicional.Add(element24);

            TotalesAdicional element25 = new TotalesAdicional();
            element25.TotAdicional = 0;
            element25.Posicion = 4;
            pFact.TotalesAdicional.Add(element25);

            TotalesAdicional element26 = new TotalesAdicional();
            element26.TotAdicional = 0;
            element26.Posicion = 5;
            pFact.TotalesAdicional.Add(element26);

            TotalesAdicional element27 = new TotalesAdicional();
            element27.TotAdicional = 0;
            element27.Posicion = 6;
            pFact.TotalesAdicional.Add(element27);

            TotalesAdicional element28 = new TotalesAdicional();
            element28.TotAdicional = 0;
            element28.Posicion = 7;
            pFact.TotalesAdicional.Add(element28);

            TotalesAdicional element29 = new TotalesAdicional();
            element29.TotAdicional = 0;
            element29.Posicion = 8;
            pFact.TotalesAdicional.Add(element29);

            TotalesAdicional element30 = new TotalesAdicional();
            element30.TotAdicional = 0;
            element30.Posicion = 9;
            pFact.TotalesAdicional.Add(element30);

            //.- IVAS
            pFact.TotIva = 0;
            pFact.TotalesIva = new List<TotalesIVA>();
            TotalesIVA element31 = new TotalesIVA();
            element31.Posicion = 0;
            element31.TotIva = 0;
            pFact.TotalesIva.Add(element31);

            TotalesIVA element32 = new TotalesIVA();
            element32.Posicion = 1;
            element32.TotIva = 0;
            pFact.TotalesIva.Add(element32);

            TotalesIVA element33 = new TotalesIVA();
            element33.Posicion = 2;
            element33.TotIva = 0;
            pFact.TotalesIva.Add(element33);

            TotalesIVA element34 = new TotalesIVA();
            element34.Posicion = 3;
            element34.TotIva = 0;
            pFact.TotalesIva.Add(element34);

            TotalesIVA element35 = new TotalesIVA();
            element35.Posicion = 4;
            element35.TotIva = 0;
            pFact.TotalesIva.Add(element35);

            TotalesIVA element36 = new TotalesIVA();
            element36.Posicion = 5;
            element36.TotIva = 0;
            pFact.TotalesIva.Add(element36);

            TotalesIVA element37 = new TotalesIVA();
            element37.Posicion = 6;
            element37.TotIva = 0;
            pFact.TotalesIva.Add(element37);

            TotalesIVA element38 = new TotalesIVA();
            element38.Posicion = 7;
            element38.TotIva = 0;
            pFact.TotalesIva.Add(element38);

            TotalesIVA element39 = new TotalesIVA();
            element39.Posicion = 8;
            element39.TotIva = 0;
            pFact.TotalesIva.Add(element39);

            TotalesIVA element40 = new TotalesIVA();
            element40.Posicion = 9;
            element40.TotIva = 0;
            pFact.TotalesIva.Add(element40);
        }

        public void CalcularVirtualLinea(TransaccionLineaContract pFact, bool pVirtualInicial)
        {
        }

        private bool DatosDeLineaImcompletos(TransaccionLineaContract pLinea, TransaccionContract pFacturasCabezal)
        {

            return false;
        }

        /// <summary>
        /// Loads the invoice lines when none are attached and rebuilds pFact.Lineas from them, then
        /// adds every line, loaded or attached, into the invoice totals. The totals are reset
        /// first, so calling it again recalculates from scratch rather than adding on.
        /// </summary>
        public void CalcularVirtual(TransaccionContract pFact, string pEmpresa, string pTipomdlin, bool pVirtualInicial, short pCantLineas, bool pEsLocal, ConnectionClass pConnectionClass)
        {
            // The reset has to come before any line is summed, because it creates the ten-entry
            // lists that the per-slot additions index into. Clearing mRedondeoAux keeps the
            // previous invoice's currency unit from being reused.
            InitializeProperties(pFact);
            mRedondeoAux = null;

            VirtualInicial = pVirtualInicial;

            // Eleven slots each: indices 1 to 9 collect values for a line's VAT or additional-tax
            // slot, and index 10 collects the net of lines without that tax. They live only for
            // this call.
            double[] vSumaNetoI = new double[11];
            double[] vTotalIVA = new double[11];
            double[] vSumaNetoB = new double[11];
            double[] vTotalBrom = new double[11];

            // Stays null when pFact already carries lines, and that null is what later sends
            // control to the branch that sums the attached lines in place.
            DBFacturas_Linea[] lineasDeFactura = null;
            if (pFact.Lineas == null || pFact.Lineas.Count() == 0)
            {
                // Because && binds tighter than ||, this reads as (SQL Server or ODBC with any of
                // FinFac1 to FinFac8 containing "LFIN") or (Oracle or PostgreSQL with MultLineas
                // equal to "S"). Either case reads the "lineas_facturas" source; otherwise
                // "facturas_linea" is read only when the caller reports at least one line.
                if ((mConnectionClass.TipoBaseDatos == TipoBD.SQLServer || mConnectionClass.TipoBaseDatos == TipoBD.ODBC) && (
                        (mParamDoc.FinFac1.Value != null && mParamDoc.FinFac1.Value.Contains("LFIN")) ||
                        (mParamDoc.FinFac2.Value != null && mParamDoc.FinFac2.Value.Contains("LFIN")) ||
                        (mParamDoc.FinFac3.Value != null && mParamDoc.FinFac3.Value.Contains("LFIN")) ||
                        (mParamDoc.FinFac4.Value != null && mParamDoc.FinFac4.Value.Contains("LFIN")) ||
                        (mParamDoc.FinFac5.Value != null && mParamDoc.FinFac5.Value.Contains("LFIN")) ||
                        (mParamDoc.FinFac6.Value != null && mParamDoc.FinFac6.Value.Contains("LFIN")) ||
                        (mParamDoc.FinFac7.Value != null && mParamDoc.FinFac7.Value.Contains("LFIN")) ||
                        (mParamDoc.FinFac8.Value != null && mParamDoc.FinFac8.Value.Contains("LFIN"))
                        ) ||
                    (mConnectionClass.TipoBaseDatos == TipoBD.Oracle || mConnectionClass.TipoBaseDatos == TipoBD.PostgreSQL) && (mParamDoc.MultLineas.Value == "S"))
                {
                    // The date is formatted as yyyy-MM-dd with the invariant culture, so the key
                    // passed to the query does not change with the thread's culture. The query
                    // uses the instance connection but the company and locality given to this
                    // call.
                    lineasDeFactura = mQueryClass.GetFacturaLineas(pFact.Fecha.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture), pFact.TipoDoc, pFact.Numero.ToString(), "lineas_facturas", mConnectionClass, pEmpresa, pEsLocal);
                }
                else if (pCantLineas > 0)
                {
                    lineasDeFactura = mQueryClass.GetFacturaLineas(pFact.Fecha.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture), pFact.TipoDoc, pFact.Numero.ToString(), "facturas_linea", mConnectionClass, pEmpresa, pEsLocal);
                }
                else
                {
                    // With no lines reported, an empty array is used. That skips the currency
                    // lookup below and leaves an empty pFact.Lineas with all totals at zero.
                    lineasDeFactura = new List<DBFacturas_Linea>().ToArray();
                }

                // The server name comes from the connection passed to this call and is lowercased.
                // Together with the document type, it lets Util.GetTipomdlin settle the value
                // actually used; a null or empty result skips fetching the extra line data.
                string lServidor = Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pEmpresa).ToLowerInvariant();
                pTipomdlin = Util.GetTipomdlin(pTipomdlin, pConnectionClass.TipoBaseDatos, lServidor, gOrigenRutina, pFact.TipoDoc);
                if (!string.IsNullOrEmpty(pTipomdlin))
                {
                    // Each stored line gets its extra data looked up by invoice key, line position
                    // and line code before conversion, so the conversion can copy it onto the
                    // contract line.
                    foreach (DBFacturas_Linea lineaActual in lineasDeFactura)
                    {
                        lineaActual.MasDatosLinea = mQueryClass.GetMasDatosLineas(pFact.Fecha.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture), pFact.TipoDoc,
                                                                                                        pFact.Numero.ToString(), lineaActual.Posicion.StrValue, mConnectionClass, pEmpresa, pTipomdlin, pEsLocal, lineaActual.CodLinea.Value);
                    }
                }
            }

            // The currency rounding is looked up when lines are attached (null here) or at least
            // one line was loaded. An empty loaded list needs no rounding because no total is
            // computed for it.
            if (lineasDeFactura == null || lineasDeFactura.Count() > 0)
            {

                // Each of the fifteen currency slots is tested without else, so when the invoice
                // currency appears in more than one slot the highest-numbered match wins. Stored
                // names are right-trimmed, but pFact.Moneda is compared as it is with
                // case-sensitive string equality. Example: moneda3 "USD  " matches a pFact.Moneda
                // of "USD" and gives redto3.
                if (ParamFac.moneda1.Value != null && pFact.Moneda.Equals(ParamFac.moneda1.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto1;
                }
                if (ParamFac.moneda2.Value != null && pFact.Moneda.Equals(ParamFac.moneda2.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto2;
                }
                if (ParamFac.moneda3.Value != null && pFact.Moneda.Equals(ParamFac.moneda3.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto3;
                }
                if (ParamFac.moneda4.Value != null && pFact.Moneda.Equals(ParamFac.moneda4.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto4;
                }
                if (ParamFac.moneda5.Value != null && pFact.Moneda.Equals(ParamFac.moneda5.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto5;
                }
                if (ParamFac.moneda6.Value != null && pFact.Moneda.Equals(ParamFac.moneda6.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto6;
                }
                if (ParamFac.moneda7.Value != null && pFact.Moneda.Equals(ParamFac.moneda7.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto7;
                }
                if (ParamFac.moneda8.Value != null && pFact.Moneda.Equals(ParamFac.moneda8.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto8;
                }
                if (ParamFac.moneda9.Value != null && pFact.Moneda.Equals(ParamFac.moneda9.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto9;
                }
                if (ParamFac.moneda10.Value != null && pFact.Moneda.Equals(ParamFac.moneda10.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto10;
                }
                if (ParamFac.moneda11.Value != null && pFact.Moneda.Equals(ParamFac.moneda11.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto11;
                }
                if (ParamFac.moneda12.Value != null && pFact.Moneda.Equals(ParamFac.moneda12.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto12;
                }
                if (ParamFac.moneda13.Value != null && pFact.Moneda.Equals(ParamFac.moneda13.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto13;
                }
                if (ParamFac.moneda14.Value != null && pFact.Moneda.Equals(ParamFac.moneda14.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto14;
                }
                if (ParamFac.moneda15.Value != null && pFact.Moneda.Equals(ParamFac.moneda15.Value.TrimEnd()))
                {
                    mRedondeoAux = ParamFac.redto15;
                }
            }

            // Lines already attached are calculated as they are.
            if (lineasDeFactura == null)
            {
                // Attached lines are summed in place and pFact.Lineas is kept as it is; the
                // conversion path below is not used.
                foreach (TransaccionLineaContract lLinea in pFact.Lineas)
                {
                    // A foreach iteration variable cannot be passed by ref, so the line is put in
                    // a local before the call.
                    TransaccionLineaContract lItemRet = lLinea;
                    this.SumarLineaAValores(ref pFact, ref lItemRet, vSumaNetoB, vSumaNetoI, vTotalIVA, vTotalBrom);
                }
                // The auxiliary-data flags are rebuilt on both exits, so callers get them
                // whichever path ran.
                CargarVaDatoAux(pFact);
                return;
            }

            // The line list is replaced with the stored lines, never appended to.
            pFact.Lineas = new List<TransaccionLineaContract>();
            foreach (DBFacturas_Linea lItemCActual in lineasDeFactura)
            {
                // The conversion zeroes every computed amount, and SumarLineaAValores fills them
                // before the line is added, so each line in the new list carries its derived
                // values.
                TransaccionLineaContract lItemRet = FromCFactura_lineaToTransaccionLineaContract(lItemCActual);
                if (this.DatosDeLineaImcompletos(lItemRet, pFact))
                {
                    return;
                }

                this.SumarLineaAValores(ref pFact, ref lItemRet, vSumaNetoB, vSumaNetoI, vTotalIVA, vTotalBrom);
                pFact.Lineas.Add(lItemRet);
            }

            CargarVaDatoAux(pFact);
        }

        /// <summary>
        /// Sets one flag for each auxiliary caption that has non-empty data. Null captions and
        /// empty data are skipped. The flags are made anew on each call.
        /// </summary>
        private void CargarVaDatoAux(TransaccionContract pFact)
        {
            pFact.VaDatosAuxiliares = new List<VaDatosAuxiliares>();
            if (pFact.CaptionDatoAux != null)
            {
                foreach (DatosAuxiliar lAux in pFact.CaptionDatoAux)
                {
                    if (lAux != null)
                    {
                        if (!string.IsNullOrEmpty(lAux.DatoAux))
                        {
                            VaDatosAuxiliares lItemRet = new VaDatosAuxiliares();
                            // The flag keeps the caption's Posicion, so each flag points at the
                            // same slot as its caption; only true flags are ever added.
                            lItemRet.Posicion = lAux.Posicion;
                            lItemRet.Valor = true;
                            pFact.VaDatosAuxiliares.Add(lItemRet);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Derives all computed amounts for one line and adds them into the invoice totals and the
        /// caller's slot arrays. The order matters: first the tax-free price, then gross with and
        /// without tax, line discount, global discount and net. Next, for included-tax modes, the
        /// net is rebuilt by dividing the taxes out, and the VAT and additional-tax bases and
        /// amounts follow in the order set by RelIVAImpAdic. Last come the per-slot sums and the
        /// total to pay, which is recomputed from the running sums after every line.
        /// </summary>
        private void SumarLineaAValores(ref TransaccionContract fact, ref TransaccionLineaContract pLinea, double[] pSuma_Neto_B, double[] pSuma_Neto_I, double[] pTotal_IVA, double[] pTotal_Brom)
        {
            int lVarIva;
            int lVarBrom;
            double lTotalFac;
            // The rounding unit is read once per line: 0.01 when the document's Redondeo is 2,
            // otherwise the invoice's own Redondeo value.
            double lMonedaAredondear = this.GetMonedaARedondear(ref fact);

            double lCantidad = 0;
            if (VirtualInicial)
            {
                lCantidad = pLinea.CantidadIni;
            }
            else
            {
                lCantidad = pLinea.Cantidad;
            }

            // Computed fields are zeroed first, so a line summed a second time does not start from
            // its earlier results; CalculoImpuestoIncluido then sets PrecioSIV and PrecioCIV.
            InicializarCamposVirtual(pLinea);
            this.CalculoImpuestoIncluido(ref fact, ref pLinea);

            // BrutoRSIV is the gross without tax before any discount, built from the already
            // rounded PrecioSIV and rounded again below. Example: PrecioSIV 100 and quantity 2
            // give 200.
            pLinea.BrutoRSIV = pLinea.PrecioSIV * lCantidad;

            if (this.mParamDoc.IVAIncl != null)
            {
                if (this.mParamDoc.IVAIncl.Value == 2 || this.mParamDoc.IVAIncl.Value == 4)
                {
                    // Units.IMPONIBLEI_MAX and IMPONIBLEB_MAX are static, kept per thread. They
                    // are set to the tax-free gross here and then adjusted below for discounts
                    // and for tax stacked on tax.
                    Units.IMPONIBLEI_MAX = Convert.ToDecimal(pLinea.PrecioSIV * lCantidad);
                }
            }

            if (this.mParamDoc.ImpAdicIncl != null)
            {
                if (this.mParamDoc.ImpAdicIncl.Value == 2 || this.mParamDoc.ImpAdicIncl.Value == 4)
                {
                    Units.IMPONIBLEB_MAX = Convert.ToDecimal(pLinea.PrecioSIV * lCantidad);
                }
            }

            // BrutoRCIV is the same gross from the price as stored, with tax. Example: Precio 122
            // and quantity 2 give 244.
            pLinea.BrutoRCIV = pLinea.PrecioCIV * lCantidad;
            pLinea.BrutoRCIV = this.Redondeo(pLinea.BrutoRCIV, lMonedaAredondear);
            pLinea.BrutoRSIV = this.Redondeo(pLinea.BrutoRSIV, lMonedaAredondear);

            // A line discount above 99 percent removes the whole gross, so 99.5 acts as 100.
            // Otherwise the discount is that percentage of each gross, rounded. Example: grosses
            // 200 and 244 with DtoLinea 10 give 20 and 24.4.
            if (pLinea.DtoLinea > 99)
            {
                pLinea.DesLinSIV = pLinea.BrutoRSIV;
                pLinea.DesLinCIV = pLinea.BrutoRCIV;
            }
            else
            {
                if (pLinea.DtoLinea != 0 || pLinea.AplicaDtoG)//Me causaba problemas con el dtolinea para facturas virtuales desde el binario (dtolinea 0,01), ahora funciona bien.
                {
                    pLinea.DesLinSIV = this.Redondeo(pLinea.BrutoRSIV * pLinea.DtoLinea / 100, lMonedaAredondear);
                    pLinea.DesLinCIV = this.Redondeo(pLinea.BrutoRCIV * pLinea.DtoLinea / 100, lMonedaAredondear);
                }
            }

            // BrutoSIV is rounded after the subtraction, while BrutoCIV is the plain difference of
            // two rounded values; in the example they are 180 and 219.6.
            pLinea.BrutoSIV = this.Redondeo((pLinea.BrutoRSIV - pLinea.DesLinSIV), lMonedaAredondear);
            pLinea.BrutoCIV = pLinea.BrutoRCIV - pLinea.DesLinCIV;

            // With a global discount above 99 percent, the whole gross left after the line
            // discount is the global discount.
            if (fact.DtoGlobal > 99)
            {
                pLinea.DesGloSIV = this.Redondeo((pLinea.BrutoRSIV - pLinea.DesLinSIV), lMonedaAredondear);
                pLinea.DesGloCIV = this.Redondeo((pLinea.BrutoRCIV - pLinea.DesLinCIV), lMonedaAredondear);
            }
            else
            {
                // The global discount is a percentage of the gross left after the line discount.
                // Example: 180 with DtoGlobal 5 gives 9, and 219.6 gives 10.98.
                pLinea.DesGloSIV = this.Redondeo(((pLinea.BrutoRSIV - pLinea.DesLinSIV) * fact.DtoGlobal / 100), lMonedaAredondear);
                pLinea.DesGloCIV = this.Redondeo(((pLinea.BrutoRCIV - pLinea.DesLinCIV) * fact.DtoGlobal / 100), lMonedaAredondear);
            }

            // The total discount is line plus global, and NetoSIV is the tax-free gross minus
            // both, for example 200 - 20 - 0 = 180. In included-tax modes the blocks below replace
            // this NetoSIV with a value derived from the gross with tax.
            pLinea.TDesLinSIV = pLinea.DesLinSIV + pLinea.DesGloSIV;
            pLinea.TDesLinCIV = pLinea.DesLinCIV + pLinea.DesGloCIV;
            pLinea.NetoSIV = this.Redondeo((pLinea.BrutoRSIV - pLinea.TDesLinSIV), lMonedaAredondear);

            // The shared net flag is cleared at the start of each line, so the first deduction
            // below starts again from BrutoCIV.
            Units.CARGO_NETO = 0;

            //CALCULO NETO //DESCONTANDOLE I.V.A y B.R.O.M para facturas con impuesto incluido
            if (!fact.ExentoIva && this.mParamDoc.IVAIncl != null)
            {
                // With RelIVAImpAdic equal to 1 or 2, VAT is taken out of the net before the
                // additional tax. With relation 3, a later block takes VAT out after the
                // additional tax. Both paths must stay mutually exclusive, or VAT is removed
                // twice.
                if (
                        (this.mParamDoc.IVAIncl.Value == 2 || this.mParamDoc.IVAIncl.Value == 4) &&
                        (this.mParamDoc.RelIVAImpAdic.Value == 1 || this.mParamDoc.RelIVAImpAdic.Value == 2)
                    )
                {
                    // Example with VAT 22 percent in slot 1, BrutoCIV 219.6 and no global
                    // discount: the net restarts at 219.6 and becomes 219.6 / 1.22 = 180, which
                    // matches the tax-free net above.
                    CalculoNetoDescontandoIva(ref fact, ref pLinea);
                }
            }

            //Neto Descontandole Bromatológico
            if (!fact.ExentoImpAdic && this.mParamDoc.ImpAdicIncl != null)
            {

                // With the additional tax included, its rate is divided out of the current net.
                // Under relations 1 and 2 this follows the VAT removal; under relation 3 it comes
                // first. Example for relation 3 with VAT 22 and additional 10: 134.2 / 1.10 = 122,
                // then the next block gives 122 / 1.22 = 100.
                if (this.mParamDoc.ImpAdicIncl.Value == 2 || this.mParamDoc.ImpAdicIncl.Value == 4)
                {
                    CalculoNetoDescontandoBrom(ref fact, ref pLinea);
                }
            }

            //Descontandole despues de bruto el IVA
            if (!fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.RelIVAImpAdic != null)
            {

                if (
                        (this.mParamDoc.IVAIncl.Value == 2 || this.mParamDoc.IVAIncl.Value == 4) &&
                        this.mParamDoc.RelIVAImpAdic.Value == 3
                    )
                {
                    CalculoNetoDescontandoIva(ref fact, ref pLinea);
                }
            }

            // Both shared maxima were set from the gross before discounts, so the line's total
            // discount is taken off both here.
            Units.IMPONIBLEI_MAX = Units.IMPONIBLEI_MAX - Convert.ToDecimal(pLinea.TDesLinSIV);
            Units.IMPONIBLEB_MAX = Units.IMPONIBLEB_MAX - Convert.ToDecimal(pLinea.TDesLinSIV);
            // Bases and the additional amount are cleared, so that when a tax does not apply its
            // base stays 0 and nothing from an earlier step is left over.
            pLinea.ImponibleIVA = 0;
            pLinea.ImponibleAdicional = 0;
            pLinea.Adicional = 0;


            // Mode 1 and exemption leave the VAT base at 0; every other mode taxes the net.
            if (!fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                pLinea.ImponibleIVA = pLinea.NetoSIV;
            }

            if (!fact.ExentoImpAdic && this.mParamDoc.ImpAdicIncl != null && this.mParamDoc.ImpAdicIncl.Value != 1)
            {
                pLinea.ImponibleAdicional = pLinea.NetoSIV;
            }

            // With relations 1 and 2, VAT is computed here on the plain net, so that relation 2
            // can add the VAT amount to the additional-tax base right after.
            if (!fact.ExentoIva && this.mParamDoc.RelIVAImpAdic != null)
            {
                if (this.mParamDoc.RelIVAImpAdic.Value == 1 || this.mParamDoc.RelIVAImpAdic.Value == 2)
                {
                    CalculoIva(ref fact, ref pLinea);
                }
            }

            if (!fact.ExentoIva)
            {
                if (this.mParamDoc.ImpAdicIncl != null && this.mParamDoc.RelIVAImpAdic != null)
                {

                    // Relation 2 stacks VAT into the additional-tax base. Example: base 100 with
                    // VAT 22 gives ImponibleAdicional 122, and an additional rate of 10 then gives
                    // 12.2.
                    if (this.mParamDoc.ImpAdicIncl.Value != 1 && this.mParamDoc.RelIVAImpAdic.Value == 2)
                    {
                        pLinea.ImponibleAdicional = pLinea.ImponibleAdicional + pLinea.IvaIndice;
                        Units.IMPONIBLEB_MAX = Units.IMPONIBLEB_MAX + Convert.ToDecimal(pLinea.IvaIndice);
                    }
                }

                // CalculoBrom runs on both branches: here after the relation-2 adjustment, or
                // directly below when the invoice is VAT-exempt.
                CalculoBrom(ref fact, ref pLinea);

                if (this.mParamDoc.IVAIncl != null && this.mParamDoc.RelIVAImpAdic != null)
                {
                    // Relation 3 stacks the additional tax into the VAT base. That is why VAT for
                    // relation 3 is only computed below, after CalculoBrom.
                    if (this.mParamDoc.IVAIncl.Value != 1 && this.mParamDoc.RelIVAImpAdic.Value == 3 && !fact.ExentoIva)
                    {
                        pLinea.ImponibleIVA = pLinea.ImponibleIVA + pLinea.Adicional;
                        Units.IMPONIBLEI_MAX = Units.IMPONIBLEI_MAX + Convert.ToDecimal(pLinea.Adicional);
                    }
                }
            }
            else
            {
                CalculoBrom(ref fact, ref pLinea);
            }

            // VAT for relation 3 is computed last, on a base that already includes the additional
            // tax. Example: net 100 with additional 10 percent gives 10, so the VAT base is 110
            // and VAT at 22 percent is 24.2.
            if (!fact.ExentoIva && this.mParamDoc.RelIVAImpAdic != null && this.mParamDoc.RelIVAImpAdic.Value == 3)
            {
                CalculoIva(ref fact, ref pLinea);
            }

            // When ImpuNuevo is set and both taxes are in an included mode, this compares the net
            // implied by the gross (BrutoCIV minus VAT, additional tax and global discount) with
            // NetoSIV. If they differ, NetoSIV prevails and is stored in Units.NETO_MAX, and both
            // bases are rebuilt from it with the same stacking as above. The tax amounts
            // themselves are not recomputed here.
            if (fact.ImpuNuevo)
            {
                if (this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value == 2 ||
                    this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value == 4)
                {
                    if (this.mParamDoc.ImpAdicIncl != null && this.mParamDoc.ImpAdicIncl.Value == 2 ||
                        this.mParamDoc.ImpAdicIncl != null && this.mParamDoc.ImpAdicIncl.Value == 4)
                    {

                        Units.NETO_MAX = Convert.ToDecimal(pLinea.BrutoCIV - pLinea.IvaIndice - pLinea.Adicional - pLinea.DesGloCIV);
                        if (Convert.ToDecimal(pLinea.NetoSIV) != Units.NETO_MAX)
                        {
                            Units.NETO_MAX = Convert.ToDecimal(pLinea.NetoSIV);
                            if (!fact.ExentoIva && this.mParamDoc.IVAIncl.Value != 1)
                            {
                                pLinea.ImponibleIVA = pLinea.NetoSIV;
                            }

                            if (!fact.ExentoImpAdic && this.mParamDoc.ImpAdicIncl.Value != 1)
                            {
                                pLinea.ImponibleAdicional = pLinea.NetoSIV;
                            }

                            // An exempt invoice has no VAT to add here; any other adds it once,
                            // in the next block.
                            if (fact.ExentoIva && this.mParamDoc.ImpAdicIncl.Value != 1 && this.mParamDoc.RelIVAImpAdic.Value == 2)
                            {
                                pLinea.ImponibleAdicional = pLinea.ImponibleAdicional + pLinea.IvaIndice;
                            }

                            if (!fact.ExentoIva)
                            {
                                if (this.mParamDoc.ImpAdicIncl.Value != 1 && this.mParamDoc.RelIVAImpAdic.Value == 2)
                                {
                                    pLinea.ImponibleAdicional = pLinea.ImponibleAdicional + pLinea.IvaIndice;
                                }
                                if (this.mParamDoc.IVAIncl.Value != 1 && this.mParamDoc.RelIVAImpAdic.Value == 3)
                                {
                                    pLinea.ImponibleIVA = pLinea.ImponibleIVA + pLinea.Adicional;
                                }
                            }
                        }
                    }
                }
            }

            //Acumulador durante hasta que se crea la factura para posteriormente pasarlo como parámetro al info.
            fact.SumaBrutoRSIV = this.Redondeo((fact.SumaBrutoRSIV + pLinea.BrutoRSIV), lMonedaAredondear);
            // Every running sum is rounded after each addition, so invoice totals are sums of
            // rounded line values, rounded again at each step.
            fact.SumaBrutoRCIV = this.Redondeo((fact.SumaBrutoRCIV + pLinea.BrutoRCIV), lMonedaAredondear);
            fact.SumaBrutoSIV = this.Redondeo((fact.SumaBrutoSIV + pLinea.BrutoSIV), lMonedaAredondear);
            fact.SumaBrutoCIV = this.Redondeo((fact.SumaBrutoCIV + pLinea.BrutoCIV), lMonedaAredondear);

            fact.SumaDesLinSIV = this.Redondeo((fact.SumaDesLinSIV + pLinea.DesLinSIV), lMonedaAredondear);
            fact.SumaDesLinCIV = this.Redondeo((fact.SumaDesLinCIV + pLinea.DesLinCIV), lMonedaAredondear);
            fact.SumaDesGloSIV = this.Redondeo((fact.SumaDesGloSIV + pLinea.DesGloSIV), lMonedaAredondear);
            fact.SumaDesGloCIV = this.Redondeo((fact.SumaDesGloCIV + pLinea.DesGloCIV), lMonedaAredondear);

            fact.SumaNetoSIV = this.Redondeo((fact.SumaNetoSIV + pLinea.NetoSIV), lMonedaAredondear);
            // SumaIComiLiSIV collects each line's ComiLin as it is stored; nothing here derives
            // that value.
            fact.SumaIComiLiSIV = this.Redondeo((fact.SumaIComiLiSIV + pLinea.ComiLin), lMonedaAredondear);

            // SumaNet[0] takes the net of lines in VAT slot 0, of exempt invoices, or of every
            // line when IVAIncl is 1; such lines add nothing to TotIva.
            if (pLinea.Iva == 0 || fact.ExentoIva || (this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value == 1))
            {
                fact.SumaNet[0].SumaNeto = this.Redondeo((fact.SumaNet[0].SumaNeto + pLinea.NetoSIV), lMonedaAredondear);
            }

            // Slots 1 to 9 match the line's Iva value. Each adds the VAT amount to its TotalesIva
            // entry and to TotIva, and the VAT base to the SumaNet entry of the same index; a slot
            // above 9 matches no branch here. Example: Iva 1 with base 180 and VAT 39.6 adds 180
            // to SumaNet[1] and 39.6 to TotalesIva[1] and to TotIva.
            if ((pLinea.Iva == 1) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[1].TotIva = this.Redondeo((fact.TotalesIva[1].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[1].SumaNeto = this.Redondeo((fact.SumaNet[1].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            if ((pLinea.Iva == 2) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[2].TotIva = this.Redondeo((fact.TotalesIva[2].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[2].SumaNeto = this.Redondeo((fact.SumaNet[2].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            if ((pLinea.Iva == 3) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[3].TotIva = this.Redondeo((fact.TotalesIva[3].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[3].SumaNeto = this.Redondeo((fact.SumaNet[3].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            if ((pLinea.Iva == 4) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[4].TotIva = this.Redondeo((fact.TotalesIva[4].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[4].SumaNeto = this.Redondeo((fact.SumaNet[4].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            if ((pLinea.Iva == 5) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[5].TotIva = this.Redondeo((fact.TotalesIva[5].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[5].SumaNeto = this.Redondeo((fact.SumaNet[5].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            if ((pLinea.Iva == 6) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[6].TotIva = this.Redondeo((fact.TotalesIva[6].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[6].SumaNeto = this.Redondeo((fact.SumaNet[6].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            if ((pLinea.Iva == 7) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[7].TotIva = this.Redondeo((fact.TotalesIva[7].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[7].SumaNeto = this.Redondeo((fact.SumaNet[7].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            if ((pLinea.Iva == 8) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[8].TotIva = this.Redondeo((fact.TotalesIva[8].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[8].SumaNeto = this.Redondeo((fact.SumaNet[8].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            if ((pLinea.Iva == 9) && !fact.ExentoIva && this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1)
            {
                fact.TotalesIva[9].TotIva = this.Redondeo((fact.TotalesIva[9].TotIva + pLinea.IvaIndice), lMonedaAredondear);
                fact.SumaNet[9].SumaNeto = this.Redondeo((fact.SumaNet[9].SumaNeto + pLinea.ImponibleIVA), lMonedaAredondear);
                fact.TotIva = this.Redondeo((fact.TotIva + pLinea.IvaIndice), lMonedaAredondear);
            }

            // Slot 10 of the caller's net array collects the same lines as SumaNet[0].
            if (pLinea.Iva == 0 || fact.ExentoIva || (this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value == 1))
            {
                pSuma_Neto_I[10] = this.Redondeo((pSuma_Neto_I[10] + pLinea.NetoSIV), lMonedaAredondear);
            }

            if (this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value != 1 && !fact.ExentoIva)
            {
                if (pLinea.Iva != 0)
                {
                    // The slot index comes straight from Iva, and the array has 11 entries, so a
                    // value above 10 would throw IndexOutOfRangeException.
                    lVarIva = Convert.ToInt32(pLinea.Iva);
                    pSuma_Neto_I[lVarIva] = this.Redondeo((pSuma_Neto_I[lVarIva] + pLinea.ImponibleIVA), lMonedaAredondear);
                    pTotal_IVA[lVarIva] = this.Redondeo((pTotal_IVA[lVarIva] + pLinea.Iva), lMonedaAredondear);
                }
            }

            // SumaNetEAdic takes the net of lines with no additional tax, of invoices exempt from
            // it, or of any line when ImpAdicIncl is 1.
            if (pLinea.AdicionalIndice == 0 || fact.ExentoImpAdic || (this.mParamDoc.ImpAdicIncl != null && this.mParamDoc.ImpAdicIncl.Value == 1))
            {
                fact.SumaNetEAdic = this.Redondeo((fact.SumaNetEAdic + pLinea.NetoSIV), lMonedaAredondear);
            }

            // Same per-slot scheme as for VAT: AdicionalIndice 1 to 9 selects the TotalesAdicional
            // and SumaNetAdicionales entries, and TotAdic collects every amount.
            if (!fact.ExentoImpAdic && this.mParamDoc.ImpAdicIncl != null && this.mParamDoc.ImpAdicIncl.Value != 1)
            {
                if (pLinea.AdicionalIndice == 1)
                {
                    fact.TotalesAdicional[1].TotAdicional = this.Redondeo((fact.TotalesAdicional[1].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[1].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[1].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }

                if (pLinea.AdicionalIndice == 2)
                {
                    fact.TotalesAdicional[2].TotAdicional = this.Redondeo((fact.TotalesAdicional[2].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[2].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[2].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }

                if (pLinea.AdicionalIndice == 3)
                {
                    fact.TotalesAdicional[3].TotAdicional = this.Redondeo((fact.TotalesAdicional[3].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[3].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[3].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }

                if (pLinea.AdicionalIndice == 4)
                {
                    fact.TotalesAdicional[4].TotAdicional = this.Redondeo((fact.TotalesAdicional[4].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[4].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[4].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }

                if (pLinea.AdicionalIndice == 5)
                {
                    fact.TotalesAdicional[5].TotAdicional = this.Redondeo((fact.TotalesAdicional[5].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[5].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[5].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }

                if (pLinea.AdicionalIndice == 6)
                {
                    fact.TotalesAdicional[6].TotAdicional = this.Redondeo((fact.TotalesAdicional[6].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[6].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[6].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }

                if (pLinea.AdicionalIndice == 7)
                {
                    fact.TotalesAdicional[7].TotAdicional = this.Redondeo((fact.TotalesAdicional[7].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[7].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[7].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }

                if (pLinea.AdicionalIndice == 8)
                {
                    fact.TotalesAdicional[8].TotAdicional = this.Redondeo((fact.TotalesAdicional[8].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[8].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[8].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }

                if (pLinea.AdicionalIndice == 9)
                {
                    fact.TotalesAdicional[9].TotAdicional = this.Redondeo((fact.TotalesAdicional[9].TotAdicional + pLinea.Adicional), lMonedaAredondear);
                    fact.SumaNetAdicionales[9].SumaNetoAdicional = this.Redondeo((fact.SumaNetAdicionales[9].SumaNetoAdicional + pLinea.ImponibleAdicional), lMonedaAredondear);
                    fact.TotAdic = this.Redondeo((fact.TotAdic + pLinea.Adicional), lMonedaAredondear);
                }
            }

            // Slot 10 of the caller's additional-tax array collects the same lines as
            // SumaNetEAdic.
            if (pLinea.AdicionalIndice == 0 || fact.ExentoImpAdic || (this.mParamDoc.ImpAdicIncl != null && this.mParamDoc.ImpAdicIncl.Value == 1))
            {
                pSuma_Neto_B[10] = this.Redondeo((pSuma_Neto_B[10] + pLinea.NetoSIV), lMonedaAredondear);
            }

            if (this.mParamDoc.ImpAdicIncl != null && this.mParamDoc.ImpAdicIncl.Value != 1 && !fact.ExentoImpAdic)
            {
                if (pLinea.AdicionalIndice != 0)
                {
                    // As with VAT, an AdicionalIndice above 10 falls outside the 11-entry arrays.
                    lVarBrom = pLinea.AdicionalIndice;
                    pSuma_Neto_B[lVarBrom] = this.Redondeo((pSuma_Neto_B[lVarBrom] + pLinea.ImponibleAdicional), lMonedaAredondear);
                    pTotal_Brom[lVarBrom] = this.Redondeo((pTotal_Brom[lVarBrom] + pLinea.Adicional), lMonedaAredondear);
                }
            }

            // The total is the gross with tax minus the global discount when the VAT mode is 1, 2
            // or 4 and the relation is 1, 2 or 4. Otherwise it is rebuilt as net plus VAT plus
            // additional tax. Example: one line with BrutoCIV 219.6 and no global discount gives
            // 219.6, the same as 180 + 39.6.
            if ((this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value == 1) ||
                ((this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value == 2) ||
                (this.mParamDoc.IVAIncl != null && this.mParamDoc.IVAIncl.Value == 4)))
            {

                if ((this.mParamDoc.IVAIncl != null && this.mParamDoc.RelIVAImpAdic.Value == 1) ||
                    ((this.mParamDoc.IVAIncl != null && this.mParamDoc.RelIVAImpAdic.Value == 2) ||
                    (this.mParamDoc.IVAIncl != null && this.mParamDoc.RelIVAImpAdic.Value == 4)))
                {

                    lTotalFac = this.Redondeo((fact.SumaBrutoCIV - fact.SumaDesGloCIV), lMonedaAredondear);
                }
                else
                {
                    lTotalFac = this.Redondeo((fact.SumaNetoSIV + fact.TotIva + fact.TotAdic), lMonedaAredondear);
                }
            }
            else
            {
                lTotalFac = this.Redondeo((fact.SumaNetoSIV + fact.TotIva + fact.TotAdic), lMonedaAredondear);
            }

            // TRedondeo is the amount that rounding added or removed. Example: with an invoice
            // Redondeo of 0.01 and a currency unit of 1, 219.63 becomes 220 and TRedondeo is 0.37.
            fact.TotalAPagar = RedondeoTotalFactura(ref fact, lTotalFac);
            fact.TRedondeo = this.Redondeo((fact.TotalAPagar - lTotalFac), lMonedaAredondear);
        }

        /// <summary>
        /// Turns the price into a tax-free price by dividing out the included taxes. VAT adds its
        /// rate to a factor that starts at 1; the additional tax also adds its rate when
        /// RelIVAImpAdic is 1, and multiplies the factor otherwise. Example: VAT 22 and additional
        /// 10 give 1.32 with relation 1 and 1.22 × 1.10 = 1.342 otherwise, so a price of 134.2 then
        /// gives 100. Exemption, mode 1 or slot 0 leave the factor at 1, so PrecioSIV equals
        /// Precio.
        /// </summary>
        private void CalculoImpuestoIncluido(ref TransaccionContract fact, ref TransaccionLineaContract pLinea)
        {
            double lFactorImpuestos;
            lFactorImpuestos = 1;

            if (!fact.ExentoIva)
            {
                // The VAT slot is truncated to an integer before the rate lookup.
                double lVarIva = (int)pLinea.Iva;
                if (this.mParamDoc.IVAIncl != null)
                {
                    if (this.mParamDoc.IVAIncl.Value == 2 || this.mParamDoc.IVAIncl.Value == 4)
                    {
                        if (lVarIva != 0)
                        {
                            lFactorImpuestos = lFactorImpuestos + (this.GetPorcentajeIvaDeFactura(ref fact, lVarIva) / 100);
                        }
                    }
                }
            }

            if (!fact.ExentoImpAdic)
            {
                double lVarAdic = pLinea.AdicionalIndice;
                if (this.mParamDoc.ImpAdicIncl != null)
                {
                    if (this.mParamDoc.ImpAdicIncl.Value == 2 || this.mParamDoc.ImpAdicIncl.Value == 4)
                    {
                        if (lVarAdic != 0)
                        {
                            if (this.mParamDoc.RelIVAImpAdic != null && this.mParamDoc.RelIVAImpAdic.Value == 1)
                            {
                                lFactorImpuestos = lFactorImpuestos + (this.GetPorcentajeAdicionalDeFactura(ref fact, lVarAdic) / 100);
                            }
                            else
                            {
                                lFactorImpuestos = lFactorImpuestos * (1 + (this.GetPorcentajeAdicionalDeFactura(ref fact, lVarAdic) / 100));
                            }
                        }
                    }
                }
            }

            // PrecioSIV is rounded to the invoice unit; PrecioCIV keeps the price as stored.
            pLinea.PrecioSIV = this.Redondeo((pLinea.Precio / lFactorImpuestos), this.GetMonedaARedondear(ref fact));
            pLinea.PrecioCIV = pLinea.Precio;
        }

        /// <summary>
        /// Returns the VAT percentage held in entry 1 to 9 of fact.IVAS. Any other index, or a null
        /// entry, gives -1. The callers here never pass 0, since they check for slot 0 first.
        /// </summary>
        private double GetPorcentajeIvaDeFactura(ref TransaccionContract fact, double pIndice)
        {
            double ret = -1;

            if (pIndice == 1)
            {
                if (fact.IVAS[1] != null)
                    ret = fact.IVAS[1].IVA;
            }
            else if (pIndice == 2)
            {
                if (fact.IVAS[2] != null)
                    ret = fact.IVAS[2].IVA;
            }
            else if (pIndice == 3)
            {
                if (fact.IVAS[3] != null)
                    ret = fact.IVAS[3].IVA;
            }
            else if (pIndice == 4)
            {
                if (fact.IVAS[4] != null)
                    ret = fact.IVAS[4].IVA;
            }
            else if (pIndice == 5)
            {
                if (fact.IVAS[5] != null)
                    ret = fact.IVAS[5].IVA;
            }
            else if (pIndice == 6)
            {
                if (fact.IVAS[6] != null)
                    ret = fact.IVAS[6].IVA;
            }
            else if (pIndice == 7)
            {
                if (fact.IVAS[7] != null)
                    ret = fact.IVAS[7].IVA;
            }
            else if (pIndice == 8)
            {
                if (fact.IVAS[8] != null)
                    ret = fact.IVAS[8].IVA;
            }
            else if (pIndice == 9)
            {
                if (fact.IVAS[9] != null)
                ret = fact.IVAS[9].IVA;
            }

            return ret;
        }

        /// <summary>
        /// Same lookup over fact.ImpuestosAdicionales for the additional-tax percentage, with -1
        /// for an index outside 1 to 9 or a null entry.
        /// </summary>
        private double GetPorcentajeAdicionalDeFactura(ref TransaccionContract fact, double pIndice)
        {
            double ret = -1;

            if (pIndice == 1)
            {
                if (fact.ImpuestosAdicionales[1] != null)
                    ret = fact.ImpuestosAdicionales[1].ImpuestoAdicional;
            }
            else if (pIndice == 2)
            {
                if (fact.ImpuestosAdicionales[2] != null)
                    ret = fact.ImpuestosAdicionales[2].ImpuestoAdicional;
            }
            else if (pIndice == 3)
            {
                if (fact.ImpuestosAdicionales[3] != null)
                    ret = fact.ImpuestosAdicionales[3].ImpuestoAdicional;
            }
            else if (pIndice == 4)
            {
                if (fact.ImpuestosAdicionales[4] != null)
                    ret = fact.ImpuestosAdicionales[4].ImpuestoAdicional;
            }
            else if (pIndice == 5)
            {
                if (fact.ImpuestosAdicionales[5] != null)
                    ret = fact.ImpuestosAdicionales[5].ImpuestoAdicional;
            }
            else if (pIndice == 6)
            {
                if (fact.ImpuestosAdicionales[6] != null)
                    ret = fact.ImpuestosAdicionales[6].ImpuestoAdicional;
            }
            else if (pIndice == 7)
            {
                if (fact.ImpuestosAdicionales[7] != null)
                    ret = fact.ImpuestosAdicionales[7].ImpuestoAdicional;
            }
            else if (pIndice == 8)
            {
                if (fact.ImpuestosAdicionales[8] != null)
                    ret = fact.ImpuestosAdicionales[8].ImpuestoAdicional;
            }
            else if (pIndice == 9)
            {
                if (fact.ImpuestosAdicionales[9] != null)
                    ret = fact.ImpuestosAdicionales[9].ImpuestoAdicional;
            }

            return ret;
        }

        /// <summary>
        /// Removes the included VAT from the line net. Units.CARGO_NETO is a static flag kept per
        /// thread. Whichever of this method or CalculoNetoDescontandoBrom runs first
        /// rebuilds NetoSIV from the gross with tax, then sets the flag. The second one divides the
        /// already reduced value instead of starting again.
        /// </summary>
        private void CalculoNetoDescontandoIva(ref TransaccionContract fact, ref TransaccionLineaContract pLinea)
        {
            double lValCalc;
            if (Units.CARGO_NETO == 0)
            {
                // The starting value is the gross with tax, less the global discount when there is
                // one; the line discount is already inside BrutoCIV.
                if (fact.DtoGlobal == 0)
                {
                    pLinea.NetoSIV = pLinea.BrutoCIV;
                }
                else
                {
                    pLinea.NetoSIV = pLinea.BrutoCIV - pLinea.DesGloCIV;
                }
                Units.CARGO_NETO = 1;
            }

            // A line in VAT slot 0 keeps its current net unchanged.
            if (pLinea.Iva != 0)
            {
                lValCalc = pLinea.NetoSIV /
                        (1 + (this.GetPorcentajeIvaDeFactura(ref fact, pLinea.Iva) / 100));
                pLinea.NetoSIV = this.Redondeo(lValCalc, this.GetMonedaARedondear(ref fact));
            }
        }

        /// <summary>
        /// Mirrors CalculoNetoDescontandoIva for the additional tax: the same shared start, then a
        /// division by one plus the rate of slot AdicionalIndice. Example: 110 with a rate of 10
        /// gives 100.
        /// </summary>
        private void CalculoNetoDescontandoBrom(ref TransaccionContract fact, ref TransaccionLineaContract pLinea)
        {
            double lValCalc;
            if (Units.CARGO_NETO == 0)
            {
                if (fact.DtoGlobal == 0)
                {
                    pLinea.NetoSIV = pLinea.BrutoCIV;
                }
                else
                {
                    pLinea.NetoSIV = pLinea.BrutoCIV - pLinea.DesGloCIV;
                }
                Units.CARGO_NETO = 1;
            }

            double lVarAdic = pLinea.AdicionalIndice;
            if (lVarAdic != 0)
            {
                lValCalc = pLinea.NetoSIV /
                        (1 + (this.GetPorcentajeAdicionalDeFactura(ref fact, lVarAdic) / 100));
                pLinea.NetoSIV = this.Redondeo(lValCalc, this.GetMonedaARedondear(ref fact));
            }
        }

        /// <summary>
        /// Computes the VAT amount on the VAT base at the line's rate (slot Iva) into IvaIndice.
        /// </summary>
        private void CalculoIva(ref TransaccionContract fact, ref TransaccionLineaContract pLinea)
        {
            double lValCalc;
            double lVarIva = pLinea.Iva;
            if (lVarIva == 0)
            {
                pLinea.IvaIndice = 0;
            }
            else
            {
                // Example: base 180 at 22 percent gives 39.6.
                lValCalc = (pLinea.ImponibleIVA) * (this.GetPorcentajeIvaDeFactura(ref fact, lVarIva) / 100);
                pLinea.IvaIndice = this.Redondeo(lValCalc, this.GetMonedaARedondear(ref fact));
            }
        }

        private void CalculoBrom(ref TransaccionContract fact, ref TransaccionLineaContract pLinea)
        {
            double lValCalc;
            double lVarAdic = pLinea.AdicionalIndice;
            // A line with AdicionalIndice 0 carries no additional tax, so Adicional is set to 0
            // without a rate lookup.
            if (lVarAdic == 0)
            {
                pLinea.Adicional = 0;
            }
            else
            {
                // The additional tax amount is computed on ImponibleAdicional at the rate of slot
                // AdicionalIndice, into Adicional.
                lValCalc = (pLinea.ImponibleAdicional) * (this.GetPorcentajeAdicionalDeFactura(ref fact, lVarAdic) / 100);
                pLinea.Adicional = this.Redondeo(lValCalc, this.GetMonedaARedondear(ref fact));
            }
        }

        /// <summary>
        /// Returns 0.01 when the document's Redondeo parameter is 2, whatever the invoice holds.
        /// Otherwise it returns the invoice's own Redondeo value, which Redondeo then reads as a
        /// count of decimals.
        /// </summary>
        private double GetMonedaARedondear(ref TransaccionContract fact)
        {
            double lMonedaAredondear;
            //Decimales del Redondeo, están a 1 o 2
            if (this.mParamDoc.Redondeo.Value == 2)
            {
                lMonedaAredondear = 0.01;
            }
            else
            {
                lMonedaAredondear = fact.Redondeo;
            }
            return lMonedaAredondear;
        }

        /// <summary>
        /// Rounds to as many decimals as pMonedaAredondear shows after its separator, not to
        /// multiples of it. Examples: 0.01 gives 2 decimals, 0.5 gives 1 (so 2.26 becomes 2.3, not
        /// 2.5), and 1 or 0 give 0. Math.Round without a mode rounds midpoints to even, so 2.5 with
        /// 0 decimals becomes 2.
        /// </summary>
        private double Redondeo(double pValor, double pMonedaAredondear)
        {
            if (pMonedaAredondear == 0)
            {
                return Math.Round(pValor, 0);
            }
            else
            {
                double lRetVal;
                // The unit is turned into text with the current culture, and any '.' becomes ',',
                // so both decimal separators are handled the same way.
                string lAuxMoneda = pMonedaAredondear.ToString();
                int indiceDecimal = 2;
                if (lAuxMoneda.Contains(',') || lAuxMoneda.Contains('.'))
                {
                    lAuxMoneda = lAuxMoneda.Replace('.', ',');
                    // Example: "0,01" loses everything through the comma, leaving "01", so the
                    // value is rounded to 2 decimals.
                    indiceDecimal = lAuxMoneda.Remove(0, lAuxMoneda.IndexOf(',') + 1).Length;
                    lRetVal = Math.Round(pValor, indiceDecimal);
                }
                else
                {
                    lRetVal = Math.Round(pValor, 0);
                }

                return lRetVal;
            }
        }

        /// <summary>
        /// Rounds the invoice total to 0.01 when the document's Redondeo is 2, otherwise to the
        /// unit that CalcularVirtual chose from the currency.
        /// </summary>
        private double RedondeoTotalFactura(ref TransaccionContract fact, double pValor)
        {
            //Decimales del Redondeo, están a 1 o 2
            if (this.mParamDoc.Redondeo.Value == 2)
            {
                return this.Redondeo(pValor, 0.01);
            }

            // mRedondeoAux is assigned only when the invoice currency matches one of the fifteen
            // configured currencies; with none, the total cannot be rounded.
            if (mRedondeoAux == null)
            {
                throw new Exception("No se puede obtener el redondeo");
            }
            return this.Redondeo(pValor, mRedondeoAux.Value);
        }

        /// <summary>
        /// Builds a contract line from a stored line. It copies each non-null field, right-trims
        /// text fields and sets every computed amount and price to 0 for SumarLineaAValores to
        /// fill. Fields whose wrapper is null keep the new contract's default.
        /// </summary>
        private TransaccionLineaContract FromCFactura_lineaToTransaccionLineaContract(DBFacturas_Linea cLinea)
        {
            TransaccionLineaContract retItem = new TransaccionLineaContract();
            UtilDAL lUtilDAL = new UtilDAL();

            if (cLinea.aplicaDtoG != null)
            {
                retItem.AplicaDtoG = lUtilDAL.FromStringToBool(cLinea.aplicaDtoG.Value);
            }

            if (cLinea.Articulo != null)
            {
                retItem.Articulo = cLinea.Articulo.Value.TrimEnd();
            }

            // The stored Bromatolog value fills both Adicional and AdicionalIndice. The
            // calculation reads the second as the rate slot and overwrites the first with the tax
            // amount.
            if (cLinea.Bromatolog != null)
            {
                retItem.Adicional = (double)cLinea.Bromatolog.Value;
            }

            if (cLinea.Bromatolog != null)
            {
                retItem.AdicionalIndice = cLinea.Bromatolog.Value;
            }

            retItem.BrutoCIV = 0;
            retItem.BrutoRCIV = 0;
            retItem.BrutoRSIV = 0;
            retItem.BrutoSIV = 0;

            if (cLinea.Cantidad != null)
            {
                retItem.Cantidad = cLinea.Cantidad.Value;
            }

            if (cLinea.CantidadIni != null)
            {
                retItem.CantidadIni = cLinea.CantidadIni.Value;
            }

            if (cLinea.CodLinea != null)
            {
                retItem.CodLinea = cLinea.CodLinea.Value;
            }

            if (cLinea.ComAmorCont != null)
            {
                retItem.ComAmorCont = cLinea.ComAmorCont.Value;
            }

            if (cLinea.comamorfiscal != null)
            {
                retItem.ComAmorFiscal = cLinea.comamorfiscal.Value;
            }

            if (cLinea.ComiLin != null)
            {
                retItem.ComiLin = cLinea.ComiLin.Value;
            }

            if (cLinea.comRevalFisc != null)
            {
                retItem.ComRevalFisc = cLinea.comRevalFisc.Value;
            }

            if (cLinea.comRevalCont != null)
            {
                retItem.ComRevalCont = cLinea.comRevalCont.Value;
            }

            if (cLinea.comreval != null)
            {
                retItem.ComReval = cLinea.comreval.Value;
            }

            if (cLinea.Conver != null)
            {
                retItem.Conver = cLinea.Conver.Value;
            }

            if (cLinea.Decimales != null)
            {
                retItem.Decimales = cLinea.Decimales.Value;
            }

            // Des fills both Des and DescripcionArticulo with the same trimmed text.
            if (cLinea.Des != null)
            {
                retItem.Des = cLinea.Des.Value.TrimEnd();
                retItem.DescripcionArticulo = cLinea.Des.Value.TrimEnd();
            }

            retItem.DesGloCIV = 0;
            retItem.DesGloSIV = 0;
            retItem.DesLinCIV = 0;
            retItem.DesLinSIV = 0;

            if (cLinea.dtolincomp1 != null)
            {
                retItem.DtoLinComp1 = cLinea.dtolincomp1.Value;
            }

            if (cLinea.dtolincomp2 != null)
            {
                retItem.DtoLinComp2 = cLinea.dtolincomp2.Value;
            }

            if (cLinea.dtolincomp3 != null)
            {
                retItem.DtoLinComp3 = cLinea.dtolincomp3.Value;
            }

            if (cLinea.DtoLinea != null)
            {
                retItem.DtoLinea = cLinea.DtoLinea.Value;
            }

            if (cLinea.EnlaContSaldo != null)
            {
                retItem.EnLaContSaldo = cLinea.EnlaContSaldo.Value;
            }

            if (cLinea.EnLaContTipoc != null)
            {
                retItem.EnLaContTipoc = cLinea.EnLaContTipoc.Value;
            }

            retItem.EnLaContVto = cLinea.EnLaContVto.Value;
            retItem.EnLaFactFecha = cLinea.EnLaFactFecha.Value;

            // The extensions list is created only when at least one of the four extensions has a
            // value; otherwise Extensiones keeps the default of the new contract.
            if (cLinea.Extension.Value != null || cLinea.Extension2.Value != null || cLinea.Extension3.Value != null || cLinea.Extension4.Value != null)
            {
                retItem.Extensiones = new List<GrpExtension>();
            }

            // Each present extension keeps its fixed Posicion, so gaps stay visible. Example: with
            // only Extension3 set, the list has one entry, with Posicion 3.
            if (cLinea.Extension.Value != null)
            {
                GrpExtension lExtension = new GrpExtension();
                lExtension.Extension = cLinea.Extension.Value.TrimEnd();
                lExtension.Posicion = 1;
                retItem.Extensiones.Add(lExtension);
            }
            if (cLinea.Extension2.Value != null)
            {
                GrpExtension lExtension = new GrpExtension();
                lExtension.Extension = cLinea.Extension2.Value.TrimEnd();
                lExtension.Posicion = 2;
                retItem.Extensiones.Add(lExtension);
            }
            if (cLinea.Extension3.Value != null)
            {
                GrpExtension lExtension = new GrpExtension();
                lExtension.Extension = cLinea.Extension3.Value.TrimEnd();
                lExtension.Posicion = 3;
                retItem.Extensiones.Add(lExtension);
            }
            if (cLinea.Extension4.Value != null)
            {
                GrpExtension lExtension = new GrpExtension();
                lExtension.Extension = cLinea.Extension4.Value.TrimEnd();
                lExtension.Posicion = 4;
                retItem.Extensiones.Add(lExtension);
            }

            if (cLinea.Familia != null)
            {
                retItem.Familia = cLinea.Familia.Value.TrimEnd();
            }

            if (cLinea.FechaEntrega != null)
            {
                retItem.FechaEntrega = cLinea.FechaEntrega.Value;
            }

            if (cLinea.fechaincorp != null)
            {
                retItem.FechaIncorp = cLinea.fechaincorp.Value;
            }

            retItem.ImponibleAdicional = 0;
            retItem.ImponibleIVA = 0;

            if (cLinea.impuesto3 != null)
            {
                retItem.Impuesto3 = cLinea.impuesto3.Value;
            }

            // The stored VAT slot goes into Iva, while IvaIndice starts at 0. CalculoIva later
            // sets IvaIndice to the computed amount.
            if (cLinea.IVA != null)
            {
                retItem.Iva = cLinea.IVA.Value;
            }

            retItem.IvaIndice = 0;

            // MasDatos and TDatos are read through StrValue rather than Value before trimming.
            if (cLinea.MasDatos != null)
            {
                retItem.MasDatos = cLinea.MasDatos.StrValue.TrimEnd();
            }

            // MasDatosLinea carries what CalcularVirtual fetched for this line, when that fetch
            // ran.
            if (cLinea.MasDatosLinea != null)
            {
                retItem.MasDatosLinea = cLinea.MasDatosLinea;
            }

            if (cLinea.MoneFob != null)
            {
                retItem.MoneFob = cLinea.MoneFob.Value.TrimEnd();
            }

            retItem.NetoCIV = 0;
            retItem.NetoSIV = 0;

            if (cLinea.numeroRbro != null)
            {
                retItem.NumeroRbro = cLinea.numeroRbro.Value;
            }

            if (cLinea.Posicion != null)
            {
                retItem.Posicion = cLinea.Posicion.Value;
            }

            if (cLinea.Partida != null)
            {
                retItem.Partida = cLinea.Partida.Value.TrimEnd();
            }

            if (cLinea.Precio != null)
            {
                retItem.Precio = cLinea.Precio.Value;
            }

            retItem.PrecioCIV = 0;

            if (cLinea.preciocomp != null)
            {
                retItem.PrecioComp = cLinea.preciocomp.Value;
            }

            retItem.PrecioSIV = 0;

            if (cLinea.RefePartida != null)
            {
                retItem.RefepPartida = cLinea.RefePartida.Value.TrimEnd();
            }

            if (cLinea.Rubro != null)
            {
                retItem.Rubro = cLinea.Rubro.Value.TrimEnd();
            }

            if (cLinea.SaldoImpor != null)
            {
                retItem.SaldoImpor = cLinea.SaldoImpor.Value;
            }

            if (cLinea.SaldoMNImpor != null)
            {
                retItem.SaldoMNImpor = cLinea.SaldoMNImpor.Value;
            }

            if (cLinea.SaldoTRImpor != null)
            {
                retItem.SaldoTRImpor = cLinea.SaldoTRImpor.Value;
            }

            if (cLinea.Servicio != null)
            {
                retItem.Servicio = cLinea.Servicio.Value.TrimEnd();
            }

            if (cLinea.tcambioenlacont != null)
            {
                retItem.TCambioEnLaCont = cLinea.tcambioenlacont.Value;
            }

            retItem.TDesLinCIV = 0;
            retItem.TDesLinSIV = 0;

            if (cLinea.TDatos != null)
            {
                retItem.TDatos = cLinea.TDatos.StrValue.TrimEnd();
            }

            if (cLinea.Unidad != null)
            {
                retItem.Unidad = cLinea.Unidad.Value.TrimEnd();
            }

            if (cLinea.ValorOrigME != null)
            {
                retItem.ValorOrigME = cLinea.ValorOrigME.Value;
            }

            if (cLinea.ValorOrigMN != null)
            {
                retItem.ValorOrigMN = cLinea.ValorOrigMN.Value;
            }

            if (cLinea.vidautilfiscal != null)
            {
                retItem.VidaUtilFisc = cLinea.vidautilfiscal.Value;
            }

            if (cLinea.vidautilcont != null)
            {
                retItem.VidaUtilCont = cLinea.vidautilcont.Value;
            }

            return retItem;
        }

        /// <summary>
        /// Zeroes the computed price, gross, discount, base and tax fields of a line. NetoSIV and
        /// NetoCIV are not touched here; SumarLineaAValores assigns NetoSIV before it first reads
        /// it.
        /// </summary>
        public void InicializarCamposVirtual(TransaccionLineaContract pLinea)
        {
            pLinea.BrutoCIV = 0;
            pLinea.BrutoRCIV = 0;
            pLinea.BrutoRSIV = 0;
            pLinea.BrutoSIV = 0;
            pLinea.DesGloCIV = 0;
            pLinea.DesGloSIV = 0;
            pLinea.DesLinCIV = 0;
            pLinea.DesLinSIV = 0;
            pLinea.ImponibleAdicional = 0;
            pLinea.ImponibleIVA = 0;
            pLinea.Adicional = 0;
            pLinea.IvaIndice = 0;
            pLinea.PrecioCIV = 0;
            pLinea.PrecioSIV = 0;
            pLinea.TDesLinCIV = 0;
            pLinea.TDesLinSIV = 0;
        }
    }
}
