using System;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectionUtils;
using DALDataObject;
using DBClases;
using PSIGContracts;
using Utils;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Stock balances per state, balance type (0 = the state's own stock), article, deposit and lot,
    /// in units and valued in MN, ME and TR: the monthly closed stock (stock_mes, each month's
    /// movement, so the closed balance at a month is the sum of the months up to it) plus the day
    /// movements after it (stock_mov). A state the user may not see (ESTASTK) has no stock.
    /// </summary>
    public class DALStock
    {
        private TipoBD mTipoBD;

        public DALStock(TipoBD pTipoBD)
        {
            this.mTipoBD = pTipoBD;
        }

        /// <summary>
        /// The state's stock grouped by the projected columns: the movement between pFechaDesde and
        /// pFechaHasta, or the balance at pFechaHasta without pFechaDesde. With pAl_dia the months
        /// wholly inside the range come from the monthly close and the other days from the day
        /// movements; without it whole months of the monthly close. FechaUltMov is the date of the
        /// article's last day movement in the deposit up to pFechaHasta, the same for every state.
        /// </summary>
        public Dictionary<DepositoPartidaArticulo, DatoStockFisicoSaldo> GetDatoStockFisicoSaldo(bool pAl_dia, int pTipoStock, string pEstado, string pArticulo, List<ListaDepositos> pDepositos, string pPartida, DateTime? pFechaDesde, DateTime pFechaHasta, DatoStockFisicoSaldoProyeccion pProyeccion, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref Tuple<string, bool> pErrores)
        {
            Dictionary<DepositoPartidaArticulo, DatoStockFisicoSaldo> wSaldos = new Dictionary<DepositoPartidaArticulo, DatoStockFisicoSaldo>();
            if (!Permitido(pEstado, ref pErrores, pConnectionClass, pDatosLlamada)) return wSaldos;

            DateTime wDesde = pFechaDesde ?? DateTime.MinValue;
            DateTime wMesDesde = new DateTime(wDesde.Year, wDesde.Month, 1);
            DateTime wMesHasta = new DateTime(pFechaHasta.Year, pFechaHasta.Month, 1);
            if (!pAl_dia)
                wMesHasta = wMesHasta.AddMonths(1);
            else if (wMesDesde < wDesde)
                wMesDesde = wMesDesde.AddMonths(1);

            List<object> wFiltro = new List<object>();
            string wWhere = Filtro(wFiltro, pTipoStock, pEstado, pArticulo, pDepositos, pPartida);
            List<string> wGrupo = new List<string>();
            if (pProyeccion.Articulo) wGrupo.Add("s.articulo");
            if (pProyeccion.Deposito) wGrupo.Add("s.deposito");
            if (pProyeccion.Partida) wGrupo.Add("s.partida");

            List<object> wValores = new List<object>(wFiltro) { wMesDesde, wMesHasta };
            wValores.AddRange(wFiltro);
            wValores.AddRange(new object[] { wDesde, pFechaHasta, wMesDesde, wMesHasta, pTipoStock, pFechaHasta });
            string wSql = "SELECT " + string.Join(", ", wGrupo) + (wGrupo.Count > 0 ? ", " : "") +
                "SUM(s.cantidad) AS saldo, MAX(u.fecha) AS fechaultmov, MAX(p.descripcion) AS descripcionpartida, MAX(p.vencimiento) AS vtopartida " +
                "FROM (SELECT articulo, deposito, partida, cantidad FROM stock_mes WHERE " + wWhere + " AND mes >= ? AND mes < ? " +
                "UNION ALL SELECT articulo, deposito, partida, cantidad FROM stock_mov WHERE " + wWhere + " AND fecha >= ? AND fecha <= ? AND (fecha < ? OR fecha >= ?)) s " +
                "LEFT JOIN partidas p ON p.articulo = s.articulo AND p.partida = s.partida" +
                " LEFT JOIN (SELECT articulo, deposito, MAX(fecha) AS fecha FROM stock_mov WHERE tiposaldo = ? AND fecha <= ? GROUP BY articulo, deposito) u ON u.articulo = s.articulo AND u.deposito = s.deposito" +
                (wGrupo.Count > 0 ? " GROUP BY " + string.Join(", ", wGrupo) : " HAVING COUNT(*) > 0");

            foreach (DBSaldoStock wFila in UtilDAL.Leer<DBSaldoStock>(pConnectionClass, wSql, wValores.ToArray()))
            {
                wSaldos[new DepositoPartidaArticulo { Deposito = wFila.Deposito.Value, Partida = wFila.Partida.Value, Articulo = wFila.Articulo.Value }] = new DatoStockFisicoSaldo
                {
                    Articulo = wFila.Articulo.Value,
                    Deposito = wFila.Deposito.Value,
                    Partida = wFila.Partida.Value,
                    Saldo = wFila.Saldo.Value,
                    FechaUltMov = wFila.Fechaultmov.Value,
                    DescripcionPartida = wFila.Descripcionpartida.Value,
                    VtoPartida = wFila.Vtopartida.Value
                };
            }
            return wSaldos;
        }

        /// <summary>GetDatoStockFisicoSaldo of the state, article, deposits and lot that pDatosPartida names.</summary>
        public Dictionary<DepositoPartidaArticulo, DatoStockFisicoSaldo> GetDatoStockFisicoSaldoPartidas(bool pAl_dia, int pTipoStock, DatosPartida pDatosPartida, DateTime? pFechaDesde, DateTime pFechaHasta, DatoStockFisicoSaldoProyeccion pProyeccion, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref Tuple<string, bool> pErrores)
        {
            return this.GetDatoStockFisicoSaldo(pAl_dia, pTipoStock, pDatosPartida.Estado, pDatosPartida.Articulo, UtilStr.CrearListaDepositos(pDatosPartida.Deposito), pDatosPartida.Partida,
                pFechaDesde, pFechaHasta, pProyeccion, pConnectionClass, pDatosLlamada, ref pErrores);
        }

        /// <summary>The state's closed balance in units, all deposits, at the month of pFecha.</summary>
        public double GetSaldoStockFisicoMesResumido(string pEstado, string pArticulo, DateTime pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref Tuple<string, bool> pErrores)
        {
            if (!Permitido(pEstado, ref pErrores, pConnectionClass, pDatosLlamada)) return 0;
            return Sumar(pConnectionClass, "cantidad", "stock_mes", "mes", DateTime.MinValue, pFecha, 0, pEstado, pArticulo, null);
        }

        /// <summary>The day movements between the dates (no bound where null), in units or valued in pContabilidad.</summary>
        public double GetStockAcumuladoResumido_DesdeHasta(int pTipoSaldo, bool pFisico, string pContabilidad, string pEstado, string pArticulo, DateTime? pFechaDesde, DateTime? pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> wErrores = new Tuple<string, bool>("ESTASTK", true);
            if (!Permitido(pEstado, ref wErrores, pConnectionClass, pDatosLlamada)) return 0;
            return Sumar(pConnectionClass, pFisico ? "cantidad" : ColumnaImporte(pContabilidad), "stock_mov", "fecha",
                pFechaDesde ?? DateTime.MinValue, pFechaHasta ?? DateTime.MaxValue.Date, pTipoSaldo, pEstado, pArticulo, null);
        }

        /// <summary>The movement in units of the closed months whose first day is between the dates.</summary>
        public double GetStockFisicoMesResumido_tipoSaldo(int pTipoSaldo, string pEstado, string pArticulo, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref Tuple<string, bool> pErrores)
        {
            if (!Permitido(pEstado, ref pErrores, pConnectionClass, pDatosLlamada)) return 0;
            return Sumar(pConnectionClass, "cantidad", "stock_mes", "mes", pFechaDesde, pFechaHasta, pTipoSaldo, pEstado, pArticulo, null);
        }

        /// <summary>The state's closed valued balance in pContabilidad (MN, ME or TR) at the month of pFecha.</summary>
        public double GetSaldoStockValoradoMes(string pEstado, string pArticulo, string pDeposito, string pContabilidad, DateTime pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref Tuple<string, bool> pErrores)
        {
            if (!Permitido(pEstado, ref pErrores, pConnectionClass, pDatosLlamada)) return 0;
            return Sumar(pConnectionClass, ColumnaImporte(pContabilidad), "stock_mes", "mes", DateTime.MinValue, pFecha, 0, pEstado, pArticulo, pDeposito);
        }

        /// <summary>The valued movement in pContabilidad of the closed months whose first day is between the dates.</summary>
        public double GetStockValoradoMes_TipoSaldo(int pTipoSaldo, string pEstado, string pArticulo, string pDeposito, string pContabilidad, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref Tuple<string, bool> pErrores)
        {
            if (!Permitido(pEstado, ref pErrores, pConnectionClass, pDatosLlamada)) return 0;
            return Sumar(pConnectionClass, ColumnaImporte(pContabilidad), "stock_mes", "mes", pFechaDesde, pFechaHasta, pTipoSaldo, pEstado, pArticulo, pDeposito);
        }

        /// <summary>The day movements between the dates, in units or valued in pContabilidad, as one row.</summary>
        public DatoStockFisicoSaldo GetSaldoStockAlDia(int pTipoSaldo, bool pFisico, string pContabilidad, string pEstado, string pArticulo, string pDeposito, string pPartida, DateTime pFechaDesde, DateTime pFechaHasta, DatoStockFisicoSaldoProyeccion pProyeccion, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> wErrores = new Tuple<string, bool>("ESTASTK", true);
            if (!Permitido(pEstado, ref wErrores, pConnectionClass, pDatosLlamada)) return new DatoStockFisicoSaldo { Articulo = pArticulo, Deposito = pDeposito, Partida = pPartida, Saldo = 0 };
            List<object> wValores = new List<object>();
            string wWhere = Filtro(wValores, pTipoSaldo, pEstado, pArticulo, UtilStr.CrearListaDepositos(pDeposito), pPartida);
            wValores.Add(pFechaDesde);
            wValores.Add(pFechaHasta);
            object wSaldo = UtilDAL.Comando(pConnectionClass, "SELECT COALESCE(SUM(" + (pFisico ? "cantidad" : ColumnaImporte(pContabilidad)) + "), 0) FROM stock_mov WHERE " + wWhere +
                " AND fecha >= ? AND fecha <= ?", wValores.ToArray()).ExecuteScalar();
            return new DatoStockFisicoSaldo { Articulo = pArticulo, Deposito = pDeposito, Partida = pPartida, Saldo = Convert.ToDecimal(wSaldo) };
        }

        /// <summary>The date of the state's last day movement (in the deposit, if given); MinValue for none.</summary>
        public DateTime PSIGFUltStockFisMov(string pEstado, string pDeposito, OdbcConnection pOdbcConn)
        {
            object wFecha = UtilDAL.Comando(new ConnectionClass(pOdbcConn, this.mTipoBD), "SELECT MAX(fecha) FROM stock_mov WHERE estado = ? AND (? = '' OR deposito = ?)",
                pEstado, pDeposito ?? "", pDeposito ?? "").ExecuteScalar();
            return wFecha is DateTime ? (DateTime)wFecha : DateTime.MinValue;
        }

        /// <summary>The last day of the state's last closed month (in the deposit, if given); MinValue for none.</summary>
        public DateTime PSIGFUltStockFisMes(string pEstado, string pDeposito, OdbcConnection pOdbcConn)
        {
            object wMes = UtilDAL.Comando(new ConnectionClass(pOdbcConn, this.mTipoBD), "SELECT MAX(mes) FROM stock_mes WHERE estado = ? AND (? = '' OR deposito = ?)",
                pEstado, pDeposito ?? "", pDeposito ?? "").ExecuteScalar();
            return wMes is DateTime ? ((DateTime)wMes).AddMonths(1).AddDays(-1) : DateTime.MinValue;
        }

        /// <summary>Whether the state's physical (or valued) stock is kept per deposit.</summary>
        public bool AbiertoPorDeposito(string pEstado, bool pValorado, OdbcConnection pOdbcConn)
        {
            object wAbierto = UtilDAL.Comando(new ConnectionClass(pOdbcConn, this.mTipoBD),
                "SELECT " + (pValorado ? "abiertodepval" : "abiertodep") + " FROM parstk_est WHERE estado = ?", pEstado).ExecuteScalar();
            return Convert.ToString(wAbierto) == "S";
        }

        private static bool Permitido(string pEstado, ref Tuple<string, bool> pErrores, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            if (ComponenteValidacion.GetInstance(pConnectionClass.TipoBaseDatos).ValidarPermisoDato(pDatosLlamada, pErrores.Item1, "Consulta", pEstado, pConnectionClass.TipoBaseDatos,
                pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema))
                return true;
            pErrores = new Tuple<string, bool>(pErrores.Item1, false);
            return false;
        }

        /// <summary>The sum of pColumna over the rows of pTabla whose pColumnaFecha is between the dates.</summary>
        private static double Sumar(ConnectionClass pConnectionClass, string pColumna, string pTabla, string pColumnaFecha, DateTime pDesde, DateTime pHasta, int pTipoSaldo, string pEstado, string pArticulo, string pDeposito)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(wValores, pTipoSaldo, pEstado, pArticulo, UtilStr.CrearListaDepositos(pDeposito), null);
            wValores.Add(pDesde);
            wValores.Add(pHasta);
            return Convert.ToDouble(UtilDAL.Comando(pConnectionClass, "SELECT COALESCE(SUM(" + pColumna + "), 0) FROM " + pTabla + " WHERE " + wWhere +
                " AND " + pColumnaFecha + " >= ? AND " + pColumnaFecha + " <= ?", wValores.ToArray()).ExecuteScalar());
        }

        /// <summary>The condition on balance type and state, and on article, deposits and lot where given.</summary>
        private static string Filtro(List<object> pValores, int pTipoSaldo, string pEstado, string pArticulo, List<ListaDepositos> pDepositos, string pPartida)
        {
            string wWhere = "tiposaldo = ? AND estado = ?";
            pValores.Add(pTipoSaldo);
            pValores.Add(pEstado);
            if (!string.IsNullOrEmpty(pArticulo))
            {
                wWhere += " AND articulo = ?";
                pValores.Add(pArticulo);
            }
            if (pDepositos != null && pDepositos.Count > 0)
            {
                wWhere += " AND deposito IN (" + string.Join(", ", pDepositos.ConvertAll(d => "?")) + ")";
                pValores.AddRange(pDepositos.ConvertAll(d => (object)d.Deposito));
            }
            if (!string.IsNullOrEmpty(pPartida))
            {
                wWhere += " AND partida = ?";
                pValores.Add(pPartida);
            }
            return wWhere;
        }

        private static string ColumnaImporte(string pContabilidad)
        {
            switch (pContabilidad)
            {
                case "ME": return "importeme";
                case "TR": return "importetr";
                default: return "importemn";
            }
        }
    }
}
