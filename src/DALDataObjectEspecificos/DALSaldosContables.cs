using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using ConnectionUtils;
using DALDataObject;
using DBClases;
using PSIGContracts;
using Utils;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Reads the company's ledger balances and their dates: the chart of accounts, bases and
    /// chapters; the monthly totals of each balance pointer (sldcnt: tipo 1 the pointers of an
    /// account and code in punteros_cnt, tipo 2 those of a statistics analysis in punteros_estad),
    /// whose balance at a month is the sum of the months before it; and the journal lines (movcnt)
    /// that give the day-level part of a month. Balances are credits minus debits.
    /// </summary>
    public class DALSaldosContables
    {
        private TipoBD mTipoBD;

        public DALSaldosContables(TipoBD pTipoBD)
        {
            this.mTipoBD = pTipoBD;
        }

        /// <summary>
        /// With pComienzoEjercicio, the first day of the fiscal year that holds pFecha, moved pDelta
        /// years (fiscal years start on the day and month of param_control.iniejer); otherwise the
        /// date of the last update of the balances (param_control.ultimaact).
        /// </summary>
        public DateTime GetFechaUltimaActualizacion(bool pComienzoEjercicio, DateTime pFecha, int pDelta, ConnectionClass pConnectionClass)
        {
            DBParam_Control wControl = UtilDAL.LeerUno<DBParam_Control>(pConnectionClass, "SELECT * FROM param_control");
            if (!pComienzoEjercicio)
                return wControl.UltimaAct.Value;
            DateTime wInicio = wControl.IniEjer.Value.AddYears(pFecha.Year - wControl.IniEjer.Value.Year);
            if (wInicio > pFecha.Date)
                wInicio = wInicio.AddYears(-1);
            return wInicio.AddYears(pDelta);
        }

        /// <summary>The chart of accounts; for a logged-in call only the accounts the user may see (PLACUE).</summary>
        public List<RubroClass> GetRubros(ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            ComponenteValidacion wValidacion = ComponenteValidacion.GetInstance(pConnectionClass.TipoBaseDatos);
            return UtilDAL.Leer<DBRubro>(pConnectionClass, "SELECT rubro FROM plan_de_cuentas ORDER BY rubro")
                .Where(r => !pDatosLlamada.EsConLogIn || wValidacion.ValidarPermisoDato(pDatosLlamada, "PLACUE", "Consulta", r.Rubro.Value, pConnectionClass.TipoBaseDatos, pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema))
                .Select(r => new RubroClass { Rubro = r.Rubro.Value }).ToList();
        }

        public List<BaseClass> GetBases(ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            return UtilDAL.Leer<DBBase>(pConnectionClass, "SELECT base, formula FROM bases ORDER BY base")
                .Select(b => new BaseClass { Base = b.Base.Value, Formula = b.Formula.Value }).ToList();
        }

        public List<CapituloClass> GetCapitulos(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.Leer<DBCapitulo>(pConnectionClass, "SELECT capitulo, signo FROM capitulos ORDER BY capitulo")
                .Select(c => new CapituloClass { Capitulo = c.Capitulo.Value, Signo = c.Signo.Value }).ToList();
        }

        /// <summary>The pointer of the whole account (every code, no view).</summary>
        public List<CIntField> ObtenerPunteroRubro(string pRubro, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            return UtilDAL.Leer<DBPuntero>(pConnectionClass, "SELECT puntero FROM punteros_cnt WHERE rubro = ? AND codigo = '' AND vista = '' ORDER BY puntero", pRubro)
                .Select(p => p.Puntero).ToList();
        }

        /// <summary>The pointers of the account for the code, or each code of a comma list, in the view ("" for none).</summary>
        public List<CIntField> ObtenerPunteroRubroCodigo(string pCodigo, string pRubro, string pVista, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            List<object> wValores = new List<object> { pRubro, pVista ?? string.Empty };
            string wSql = "SELECT puntero FROM punteros_cnt WHERE rubro = ? AND vista = ?" + FiltroCodigo(pCodigo, false, wValores) + " ORDER BY puntero";
            return UtilDAL.Leer<DBPuntero>(pConnectionClass, wSql, wValores.ToArray()).Select(p => p.Puntero).ToList();
        }

        /// <summary>
        /// The balances of one pointer over the months of pFechaDesde to pFechaHasta (no limit for
        /// null): the opening balance (the months before), the debits and credits of the months and
        /// the closing balance, in MN, ME (as MR) and TR, with the date of the last movement.
        /// </summary>
        public SaldosContablesImportes EvolucionSaldosContablesMes_puntero(int pPuntero, DateTime? pFechaDesde, DateTime? pFechaHasta, ConnectionClass pConnectionClass, int pTipo, string pEmpresa, bool pEsLocal, bool pSoyEvolucion)
        {
            DateTime wDesde = pFechaDesde ?? DateTime.MinValue;
            DateTime wHasta = pFechaHasta ?? DateTime.MaxValue;
            DBSldcnt wAnteriores = SumarMeses(pConnectionClass, pTipo, pPuntero, "mes < ?", new DateTime(wDesde.Year, wDesde.Month, 1));
            DBSldcnt wMeses = SumarMeses(pConnectionClass, pTipo, pPuntero, "mes >= ? AND mes <= ?", new DateTime(wDesde.Year, wDesde.Month, 1), new DateTime(wHasta.Year, wHasta.Month, 1));

            SaldosContablesImportes wSaldos = new SaldosContablesImportes();
            wSaldos.SaldoInicial = Importe(wAnteriores.CreditosMN.Value - wAnteriores.DebitosMN.Value, wAnteriores.CreditosME.Value - wAnteriores.DebitosME.Value, wAnteriores.CreditosTR.Value - wAnteriores.DebitosTR.Value);
            wSaldos.Debitos = Importe(wMeses.DebitosMN.Value, wMeses.DebitosME.Value, wMeses.DebitosTR.Value);
            wSaldos.Creditos = Importe(wMeses.CreditosMN.Value, wMeses.CreditosME.Value, wMeses.CreditosTR.Value);
            wSaldos.SaldoFinal = Util.OperarImportes(wSaldos.SaldoInicial, Util.OperarImportes(wSaldos.Creditos, wSaldos.Debitos, "-"), "+");
            wSaldos.FechaUltimoMovimiento = wMeses.FUltMov.Value > wAnteriores.FUltMov.Value ? wMeses.FUltMov.Value : wAnteriores.FUltMov.Value;
            return wSaldos;
        }

        /// <summary>
        /// The debits and credits of the account (and code, or the codes of the group) in pFecha's
        /// month: from its first day to pFecha, or from pFecha to its last day. With
        /// pEsMonedaSistema the MR amounts are the MN ones. Every view has the same journal lines.
        /// </summary>
        public SaldosContablesImportes EvolucionSaldosContablesAlDia(bool pDesdeInicioMes, RubrosSigno pRubroSigno, string pCodigo, string pVista, bool pEsGrupo, DateTime pFecha, bool pEsMonedaSistema, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, List<Tuple<string, string>> pPkList, bool pSoyEvolucion)
        {
            DateTime wDesde = pDesdeInicioMes ? new DateTime(pFecha.Year, pFecha.Month, 1) : pFecha.Date;
            DateTime wHasta = pDesdeInicioMes ? pFecha.Date : new DateTime(pFecha.Year, pFecha.Month, DateTime.DaysInMonth(pFecha.Year, pFecha.Month));
            return Movimientos(pRubroSigno.Rubro, pCodigo, pEsGrupo, wDesde, wHasta, pEsMonedaSistema, pConnectionClass);
        }

        /// <summary>The debits and credits of the account (and code or group) from pFechaDesde to pFechaHasta.</summary>
        public SaldosContablesImportes PosicionAlDia(RubrosSigno pRubroSigno, string pCodigo, bool pEsGrupo, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            return Movimientos(pRubroSigno.Rubro, pCodigo, pEsGrupo, pFechaDesde.Date, pFechaHasta.Date, false, pConnectionClass);
        }

        /// <summary>The codes of the economic group.</summary>
        public IEnumerable<string> ObtenerCodigosGrupo(string pGrupo, ConnectionClass pConnectionClass)
        {
            return UtilDAL.Leer<DBGrupo_Economico>(pConnectionClass, "SELECT codigo FROM grupos_economicos WHERE grupo = ? ORDER BY codigo", pGrupo)
                .Select(g => g.Codigo.Value).ToList();
        }

        /// <summary>The economic groups that hold the code.</summary>
        public List<string> ObtenerGruposCodigo(string pCodigo, ConnectionClass pConnectionClass)
        {
            return UtilDAL.Leer<DBGrupo_Economico>(pConnectionClass, "SELECT grupo FROM grupos_economicos WHERE codigo = ? ORDER BY grupo", pCodigo)
                .Select(g => g.Grupo.Value).ToList();
        }

        /// <summary>
        /// The parameter types of the analysis's order, by position ("" for an unused one), and the
        /// base whose sign the analysis takes.
        /// </summary>
        public Tuple<List<string>, string> GetLargosAnalisis_Estad(string pAnalisis, string pOrden, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            DBAnalisis_Estad wAnalisis = UtilDAL.LeerUno<DBAnalisis_Estad>(pConnectionClass, "SELECT * FROM analisis_estad WHERE analisis = ?", pAnalisis);
            DBAnalisis_Orden wOrden = UtilDAL.LeerUno<DBAnalisis_Orden>(pConnectionClass, "SELECT tipo1, tipo2, tipo3, tipo4 FROM analisis_orden WHERE analisis = ? AND orden = ?", pAnalisis, pOrden);
            List<string> wTipos = wOrden == null ? new List<string>()
                : new List<string> { wOrden.Tipo1.Value, wOrden.Tipo2.Value, wOrden.Tipo3.Value, wOrden.Tipo4.Value }.Select(t => (t ?? string.Empty).Trim()).ToList();
            return new Tuple<List<string>, string>(wTipos, wAnalisis == null ? string.Empty : wAnalisis.Base.Value ?? string.Empty);
        }

        /// <summary>
        /// The pointers of the analysis's order whose parameters match the given ones (a null or
        /// empty one matches any); none when the user may not see the analysis (ESTADISTICA).
        /// </summary>
        public List<int> GetPunteroStk(List<string> pTipos, Dictionary<int, string> pParametros, string pAnalisis, string pOrden, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            pPuedeVer = ComponenteValidacion.GetInstance(pConnectionClass.TipoBaseDatos).ValidarPermisoDato(pDatosLlamada, "ESTADISTICA", "Consulta", pAnalisis, pConnectionClass.TipoBaseDatos, pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema);
            if (!pPuedeVer) return new List<int>();
            List<object> wValores = new List<object> { pAnalisis, pOrden };
            string wSql = "SELECT puntero FROM punteros_estad WHERE analisis = ? AND orden = ?";
            foreach (KeyValuePair<int, string> wParametro in pParametros.Where(p => !string.IsNullOrEmpty(p.Value)))
            {
                wSql += " AND parametro" + wParametro.Key + " = ?";
                wValores.Add(wParametro.Value);
            }
            return UtilDAL.Leer<DBPuntero>(pConnectionClass, wSql + " ORDER BY puntero", wValores.ToArray()).Select(p => p.Puntero.Value).ToList();
        }

        /// <summary>
        /// The credits, debits (Credito_DebitoEvolucion) or otherwise the net movement (credits
        /// minus debits) of the pointer over the months of the dates; pUltimaFecha becomes the last
        /// movement's date when that is later.
        /// </summary>
        public Importes EvolucionSaldoMes(int pCreditoDebitoEvolucion, int pPuntero, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, int pTipo, ref DateTime pUltimaFecha, string pEmpresa, bool pEsLocal, bool pSoyEvolucion)
        {
            SaldosContablesImportes wSaldos = EvolucionSaldosContablesMes_puntero(pPuntero, pFechaDesde, pFechaHasta, pConnectionClass, pTipo, pEmpresa, pEsLocal, pSoyEvolucion);
            if (wSaldos.FechaUltimoMovimiento > pUltimaFecha)
                pUltimaFecha = wSaldos.FechaUltimoMovimiento;
            if (pCreditoDebitoEvolucion == (int)Credito_DebitoEvolucion.Credito)
                return wSaldos.Creditos;
            if (pCreditoDebitoEvolucion == (int)Credito_DebitoEvolucion.Debito)
                return wSaldos.Debitos;
            return Util.OperarImportes(wSaldos.Creditos, wSaldos.Debitos, "-");
        }

        /// <summary>The credits or debits of the pointer over the months of the dates, in MN, TR or otherwise ME.</summary>
        public double Credito_DebitoMes(bool pCredito, int pPuntero, DateTime pFechaDesde, DateTime pFechaHasta, string pContabilidad, ConnectionClass pConnectionClass, int pTipo)
        {
            DateTime wUltimaFecha = DateTime.MinValue;
            Importes wImporte = EvolucionSaldoMes((int)(pCredito ? Credito_DebitoEvolucion.Credito : Credito_DebitoEvolucion.Debito), pPuntero, pFechaDesde, pFechaHasta, pConnectionClass, pTipo, ref wUltimaFecha, string.Empty, false, true);
            return pContabilidad.Contains("MN") ? wImporte.ImporteMN : pContabilidad.Contains("TR") ? wImporte.ImporteTR : wImporte.ImporteMR;
        }

        /// <summary>
        /// The statement of the accounts (and code, "" for every code) in the amount column
        /// pColumnaImporte (impmn, impme or imptr): the balance before pFechaDesde, the lines up to
        /// pFechaHasta (one per entry with pAgrupar) with the balance after each, and the closing
        /// balance, debit minus credit.
        /// </summary>
        public EstaCta GetEstaCta(string pBase, List<string> pRubros, string pCodigo, DateTime pFechaDesde, DateTime pFechaHasta, string pColumnaImporte, bool pAgrupar, ConnectionClass pConnectionClass)
        {
            if (!new[] { "impmn", "impme", "imptr" }.Contains(pColumnaImporte))
                throw new Exception("No existe la moneda del estado de cuenta");
            List<object> wValores = pRubros.Cast<object>().ToList();
            string wFiltro = " FROM movcnt WHERE rubro IN (" + Marcas(pRubros.Count) + ")" + FiltroCodigo(pCodigo, false, wValores);
            wValores.Add(pFechaDesde.Date);

            EstaCta wEstaCta = new EstaCta { Base = pBase, Codigo = pCodigo, Movimientos = new List<EstaCtaLinea>() };
            wEstaCta.SaldoInicial = Convert.ToDouble(UtilDAL.Comando(pConnectionClass, "SELECT COALESCE(SUM(CASE WHEN dbcr = 'D' THEN " + pColumnaImporte + " ELSE -" + pColumnaImporte + " END), 0)" + wFiltro + " AND fecha < ?", wValores.ToArray()).ExecuteScalar());

            wValores.Add(pFechaHasta.Date);
            string wGrupo = pAgrupar ? "fecha, lote, asiento" : "fecha, lote, asiento, linea";
            string wSql = "SELECT fecha, lote, asiento, MIN(documento) AS documento, MIN(refe) AS refe, SUM(CASE WHEN dbcr = 'D' THEN " + pColumnaImporte + " ELSE 0 END) AS debe, SUM(CASE WHEN dbcr = 'C' THEN " + pColumnaImporte + " ELSE 0 END) AS haber"
                + wFiltro + " AND fecha >= ? AND fecha <= ? GROUP BY " + wGrupo + " ORDER BY " + wGrupo;
            double wSaldo = wEstaCta.SaldoInicial;
            using (OdbcDataReader wDR = UtilDAL.Comando(pConnectionClass, wSql, wValores.ToArray()).ExecuteReader())
            {
                while (wDR.Read())
                {
                    EstaCtaLinea wLinea = new EstaCtaLinea();
                    wLinea.Asiento = new Asiento { Fecha = Convert.ToDateTime(wDR["fecha"]), Lote = Convert.ToString(wDR["lote"]).Trim(), Numero = Convert.ToDouble(wDR["asiento"]) };
                    wLinea.Documento = Convert.ToDouble(wDR["documento"]);
                    wLinea.Referencia = Convert.ToString(wDR["refe"]).Trim();
                    wLinea.Debe = Convert.ToDouble(wDR["debe"]);
                    wLinea.Haber = Convert.ToDouble(wDR["haber"]);
                    wSaldo = wSaldo + wLinea.Debe - wLinea.Haber;
                    wLinea.Saldo = wSaldo;
                    wEstaCta.Movimientos.Add(wLinea);
                }
            }
            wEstaCta.SaldoFinal = wSaldo;
            return wEstaCta;
        }

        /// <summary>
        /// The query of the journal lines of the accounts (and code, or the codes of the group) between
        /// the dates (no limit for null), by account and entry; its values are added to pCommand.
        /// Every view has the same journal lines.
        /// </summary>
        public string GetQueryRubroBase(List<string> pRubros, string pCodigo, bool pEsGrupo, DateTime? pFechaDesde, DateTime? pFechaHasta, string pVista, OdbcCommand pCommand, OdbcConnection pConn)
        {
            List<object> wValores = pRubros.Cast<object>().ToList();
            string wSql = "SELECT rubro, codigo, fecha, lote, asiento, facfecha, facnum, factipodoc, impmn, impme, imptr, dbcr, documento, fvalor, refe FROM movcnt WHERE rubro IN (" + Marcas(pRubros.Count) + ")"
                + FiltroCodigo(pCodigo, pEsGrupo, wValores);
            if (pFechaDesde.HasValue)
            {
                wSql += " AND fecha >= ?";
                wValores.Add(pFechaDesde.Value.Date);
            }
            if (pFechaHasta.HasValue)
            {
                wSql += " AND fecha <= ?";
                wValores.Add(pFechaHasta.Value.Date);
            }
            foreach (object wValor in wValores)
                pCommand.Parameters.AddWithValue("?", wValor);
            return wSql + " ORDER BY rubro, fecha, lote, asiento, linea";
        }

        /// <summary>
        /// The SQL condition on the code: none for "", the codes of the group pCodigo with pEsGrupo,
        /// else the code or each code of a comma list. Its values are added to pValores.
        /// </summary>
        internal static string FiltroCodigo(string pCodigo, bool pEsGrupo, List<object> pValores)
        {
            if (string.IsNullOrEmpty(pCodigo))
                return string.Empty;
            if (pEsGrupo)
            {
                pValores.Add(pCodigo);
                return " AND codigo IN (SELECT codigo FROM grupos_economicos WHERE grupo = ?)";
            }
            List<string> wCodigos = UtilStr.GetListFromString(pCodigo, ',');
            pValores.AddRange(wCodigos);
            return " AND codigo IN (" + Marcas(wCodigos.Count) + ")";
        }

        /// <summary>pCantidad ? markers separated by commas; NULL, which no value equals, for none.</summary>
        internal static string Marcas(int pCantidad)
        {
            return pCantidad == 0 ? "NULL" : string.Join(", ", Enumerable.Repeat("?", pCantidad));
        }

        private static DBSldcnt SumarMeses(ConnectionClass pConnectionClass, int pTipo, int pPuntero, string pCondicionMes, params object[] pMeses)
        {
            return UtilDAL.LeerUno<DBSldcnt>(pConnectionClass,
                "SELECT SUM(debitosmn) AS debitosmn, SUM(debitosme) AS debitosme, SUM(debitostr) AS debitostr, SUM(creditosmn) AS creditosmn, SUM(creditosme) AS creditosme, SUM(creditostr) AS creditostr, MAX(fultmov) AS fultmov FROM sldcnt WHERE tipo = ? AND puntero = ? AND " + pCondicionMes,
                new object[] { pTipo, pPuntero }.Concat(pMeses).ToArray());
        }

        private static SaldosContablesImportes Movimientos(string pRubro, string pCodigo, bool pEsGrupo, DateTime pFechaDesde, DateTime pFechaHasta, bool pEsMonedaSistema, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object> { pRubro, pFechaDesde, pFechaHasta };
            string wSql = "SELECT dbcr, SUM(impmn) AS impmn, SUM(impme) AS impme, SUM(imptr) AS imptr FROM movcnt WHERE rubro = ? AND fecha >= ? AND fecha <= ?"
                + FiltroCodigo(pCodigo, pEsGrupo, wValores) + " GROUP BY dbcr";
            SaldosContablesImportes wSaldos = new SaldosContablesImportes();
            foreach (DBMovcnt wFila in UtilDAL.Leer<DBMovcnt>(pConnectionClass, wSql, wValores.ToArray()))
            {
                Importes wImporte = Importe(wFila.ImpMN.Value, pEsMonedaSistema ? wFila.ImpMN.Value : wFila.ImpME.Value, wFila.ImpTR.Value);
                if (wFila.DbCr.Value == "D")
                    wSaldos.Debitos = wImporte;
                else
                    wSaldos.Creditos = wImporte;
            }
            return wSaldos;
        }

        private static Importes Importe(double pMN, double pMR, double pTR)
        {
            return new Importes { ImporteMN = pMN, ImporteMR = pMR, ImporteTR = pTR };
        }
    }
}
