/*
 * Computes an article's valued stock balance for a state and deposit by calling a shared
 * `DALStock` instance, which the constructor creates for the given database type. Requested dates
 * are capped at the `Fulcpstk` date of the first `GetParStk` record, except for the stock types
 * that the second method leaves unbounded. In "al día" mode, whole months come from the monthly
 * query and the remaining days from `GetSaldoStockAlDia`; otherwise only the monthly query is
 * used. Whenever `pContabilidad` carries `:unit`, the total is divided by that unit's conversion
 * factor for the article.
 */
using System;
using System.Linq;
using DALDataObject;
using DALDataObjectEspecificos;

namespace  DotNet
{
    
    public class StockValorado : TablasDotNet
	{
        /// <summary>
        /// Built once in the constructor and used by every method, so all queries on one instance
        /// target the same database type; the connection is supplied on each call instead.
        /// </summary>
        private DALStock dalStock;

        public StockValorado(TipoBD pTipoBD)
			: base()
		{
            this.dalStock = new DALStock(pTipoBD);
		}

        /// <summary>
		/// Obtiene el Saldo del Stock Valorado.		
		/// </summary>
		/// <param name="pAl_dia">true=Al día, false=Valorado</param>
		/// <param name="pEstado">Estado</param>
		/// <param name="pArticulo">Articulo</param>
		/// <param name="pDeposito">Deposito</param>
		/// <param name="pContabilidad">Contabilidad; opcionalmente seguida de ':' y la Unidad de Medida.</param>
		/// <param name="pFecha">Fecha</param>
		/// <returns>Saldo del Stock Valorado en la Unidad Parametrizada.</returns>
		public double GetSaldoFinalStockValorado(bool pAl_dia, string pEstado, string pArticulo, string pDeposito, 
                                            string pContabilidad, DateTime? pFecha, ConnectionUtils.ConnectionClass pConnectionClass, PSIGContracts.DatosLlamada pDatosLlamada)
		{
			try
			{
                DateTime fechaHasta;

                // The first parameter record's `Fulcpstk` is the latest date this method will
                // query; any later requested date is pulled back to it.
                DateTime fultcpstk = ConnectionUtils.BufferPSIG.Instance(pDatosLlamada.EsLocalLlamada).GetParStk(pConnectionClass).FirstOrDefault().Fulcpstk.Value;

				// A missing date or a date after `Fulcpstk` both become `Fulcpstk`; only an
				// earlier date is used as given.
				if (!pFecha.HasValue)
                    fechaHasta = fultcpstk;
                else if (pFecha.Value > fultcpstk)
                    fechaHasta = fultcpstk;
				else
                    fechaHasta = pFecha.Value;

				double resultado=0;
				
				// Flag object passed to `GetSaldoStockAlDia`; `Estado`, `Articulo` and `Saldo` are
				// set true before the call.
				PSIGContracts.DatoStockFisicoSaldoProyeccion dummySaldoStockFisicoAlDia = new PSIGContracts.DatoStockFisicoSaldoProyeccion();
				dummySaldoStockFisicoAlDia.Estado = true;
				dummySaldoStockFisicoAlDia.Articulo = true;
                if (!String.IsNullOrEmpty(pDeposito))
                    dummySaldoStockFisicoAlDia.Estado = true;
				dummySaldoStockFisicoAlDia.Saldo = true;

                // Passed by ref to the monthly DAL queries with the code `ESTASTK`.
                Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

                // "Al día" splits the period at the start of fechaHasta's month: for a fechaHasta
                // on the 15th of March, the monthly query runs up to the last day of February, and
                // day-level data covers March 1st to the 15th.
                if (pAl_dia)
                {
                    // The month-end is built with `DaysInMonth`, so February gets 28 or 29 days,
                    // and `AddMonths(-1)` moves January back to December of the previous year.
                    // Only the first two characters of `pContabilidad` reach the DAL, so a string
                    // shorter than two characters throws `ArgumentOutOfRangeException`.
                    resultado = this.dalStock.GetSaldoStockValoradoMes(pEstado, pArticulo, pDeposito, pContabilidad.Substring(0, 2),
                                                                                        new DateTime(fechaHasta.AddMonths(-1).Year, fechaHasta.AddMonths(-1).Month, DateTime.DaysInMonth(fechaHasta.AddMonths(-1).Year, fechaHasta.AddMonths(-1).Month)), pConnectionClass, pDatosLlamada,ref dalErrores);

                    resultado += Convert.ToDouble(this.dalStock.GetSaldoStockAlDia(0, false, pContabilidad.Substring(0, 2), pEstado, pArticulo, pDeposito, "", new DateTime(fechaHasta.Year, fechaHasta.Month, 1), fechaHasta, dummySaldoStockFisicoAlDia, pConnectionClass, pDatosLlamada).Saldo);
                }
                else
                {
                    // Valued mode reads the monthly figure at fechaHasta alone, with no day-level
                    // part.
                    resultado = this.dalStock.GetSaldoStockValoradoMes(pEstado, pArticulo, pDeposito, pContabilidad.Substring(0, 2), fechaHasta, pConnectionClass, pDatosLlamada,ref dalErrores);
                }

                // A factor of 1 leaves the result unchanged. With `pContabilidad` such as `AB:KG`,
                // the text after the first `:` is the unit, and a result of 120 with factor 12
                // returns 10.
                double factorUnidadMedidaParametrizada = 1;
                if (pContabilidad.Contains(':'))
                {
                    ListaDePrecio ldpData = new ListaDePrecio(pConnectionClass.TipoBaseDatos);
                    string unidadMedida = pContabilidad.Split(':')[1];
                    factorUnidadMedidaParametrizada = ldpData.GetFactorConversionUnidad(pArticulo, unidadMedida, pConnectionClass, pDatosLlamada);
                }

                // This is double division, so a factor of 0 gives infinity or NaN instead of
                // throwing.
                return resultado / factorUnidadMedidaParametrizada;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

        /// <summary>
        /// Obtiene el Saldo del Stock Valorado.		
        /// </summary>
        /// <param name="pAl_dia">true=Al día, false=Valorado</param>
        /// <param name="pEstado">Estado</param>
        /// <param name="pArticulo">Articulo</param>
        /// <param name="pDeposito">Deposito</param>
        /// <param name="pContabilidad">Contabilidad; opcionalmente seguida de ':' y la Unidad de Medida.</param>
        /// <param name="pFechaDesde">Fecha Desde</param>
        /// <param name="pFechaHasta">Fecha Hasta</param>
        /// <returns>Saldo del Stock Valorado en la Unidad Parametrizada.</returns>
        public double GetStockValorado_TipoSaldo(int pTipoSaldo, bool pAl_dia, string pEstado, string pArticulo, string pDeposito,
                                                string pContabilidad, DateTime? pFechaDesde, DateTime? pFechaHasta, ConnectionUtils.ConnectionClass pConnectionClass, PSIGContracts.DatosLlamada pDatosLlamada)
        {
            try
            {
                DateTime fechaHasta;

                
                // For `StockDisponible`, `StockEfectivo` and `AFacturar`, both dates are capped at
                // `Fulcpstk`. For every other tipo saldo, the end defaults to today and is not
                // capped.
                if (pTipoSaldo == (int)PSIGConstants.TipoSaldosStock.StockDisponible ||
                    pTipoSaldo == (int)PSIGConstants.TipoSaldosStock.StockEfectivo ||
                    pTipoSaldo == (int)PSIGConstants.TipoSaldosStock.AFacturar)
                {
                    DateTime fultcpstk = ConnectionUtils.BufferPSIG.Instance(pDatosLlamada.EsLocalLlamada).GetParStk(pConnectionClass).FirstOrDefault().Fulcpstk.Value;

                    if (!pFechaHasta.HasValue)
                        fechaHasta = fultcpstk;
                    else if (pFechaHasta.Value > fultcpstk)
                        fechaHasta = fultcpstk;
                    else
                        fechaHasta = pFechaHasta.Value;

                    // A missing start becomes `DateTime.MinValue`, so the range starts from the
                    // earliest representable date.
                    if (!pFechaDesde.HasValue)
                        pFechaDesde = DateTime.MinValue;
                    else if (pFechaDesde.Value > fultcpstk)
                        pFechaDesde = fultcpstk;
                    else
                        pFechaDesde = pFechaDesde.Value;

                }
                else
                {
                    if (!pFechaHasta.HasValue)
                        fechaHasta = DateTime.Today;
                    else
                        fechaHasta = pFechaHasta.Value;

                    if (!pFechaDesde.HasValue)
                        pFechaDesde = DateTime.MinValue;
                    else
                        pFechaDesde = pFechaDesde.Value;
                }

                double resultado = 0;

                PSIGContracts.DatoStockFisicoSaldoProyeccion dummySaldoStockFisicoAlDia = new PSIGContracts.DatoStockFisicoSaldoProyeccion();
                dummySaldoStockFisicoAlDia.Estado = true;
                dummySaldoStockFisicoAlDia.Articulo = true;
                if (!String.IsNullOrEmpty(pDeposito))
                    dummySaldoStockFisicoAlDia.Estado = true;
                dummySaldoStockFisicoAlDia.Saldo = true;

                Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

                if (pAl_dia)
                {
                    // When start and end fall in different months, full months come from the
                    // monthly table and the start and end months from day-level data; within one
                    // month only day-level data is read, from start to end.
                    if (pFechaDesde.Value.Year != fechaHasta.Year || pFechaDesde.Value.Month != fechaHasta.Month)
                    {
                        // `mesSiguienteDesde` is the first day of the month after the start. For a
                        // start on the 10th of April and an end on the 20th of August, the monthly
                        // query gets May 1st to July 1st, and day-level data fills April 10th–30th
                        // and August 1st–20th.
                        DateTime mesSiguienteDesde = new DateTime(pFechaDesde.Value.Year, pFechaDesde.Value.Month, 1).AddMonths(1);
                        resultado = this.dalStock.GetStockValoradoMes_TipoSaldo(pTipoSaldo, pEstado, pArticulo, pDeposito, pContabilidad.Substring(0, 2), mesSiguienteDesde,
                                                                                            new DateTime(fechaHasta.AddMonths(-1).Year, fechaHasta.AddMonths(-1).Month, 1), pConnectionClass, pDatosLlamada, ref dalErrores);

                        // `AddDays(-1)` on `mesSiguienteDesde` gives the last day of the start
                        // month, whatever its length.
                        resultado += Convert.ToDouble(this.dalStock.GetSaldoStockAlDia(pTipoSaldo, false, pContabilidad.Substring(0, 2), pEstado, pArticulo, pDeposito, "", pFechaDesde.Value, mesSiguienteDesde.AddDays(-1), dummySaldoStockFisicoAlDia, pConnectionClass, pDatosLlamada).Saldo);

                        // Day-level data runs from the first day of the end month through
                        // fechaHasta itself.
                        resultado += Convert.ToDouble(this.dalStock.GetSaldoStockAlDia(pTipoSaldo, false, pContabilidad.Substring(0, 2), pEstado, pArticulo, pDeposito, "", new DateTime(fechaHasta.Year, fechaHasta.Month, 1), fechaHasta, dummySaldoStockFisicoAlDia, pConnectionClass, pDatosLlamada).Saldo);
                    }
                    else
                    {
                        // When start and end share a month, one day-level call covers the whole
                        // range.
                        resultado += Convert.ToDouble(this.dalStock.GetSaldoStockAlDia(pTipoSaldo, false, pContabilidad.Substring(0, 2), pEstado, pArticulo, pDeposito, "", pFechaDesde.Value, fechaHasta, dummySaldoStockFisicoAlDia, pConnectionClass, pDatosLlamada).Saldo);
                    }
                }
                else
                {
                    // Valued mode passes both bounds, after the defaults above, directly to the
                    // monthly query.
                    resultado = this.dalStock.GetStockValoradoMes_TipoSaldo(pTipoSaldo, pEstado, pArticulo, pDeposito, pContabilidad.Substring(0, 2), pFechaDesde.Value, fechaHasta, pConnectionClass, pDatosLlamada, ref dalErrores);
                }

                // The unit conversion is the same as in `GetSaldoFinalStockValorado`: a `:unit`
                // suffix divides the total by the article's factor for that unit.
                double factorUnidadMedidaParametrizada = 1;
                if (pContabilidad.Contains(':'))
                {
                    ListaDePrecio ldpData = new ListaDePrecio(pConnectionClass.TipoBaseDatos);
                    string unidadMedida = pContabilidad.Split(':')[1];
                    factorUnidadMedidaParametrizada = ldpData.GetFactorConversionUnidad(pArticulo, unidadMedida, pConnectionClass, pDatosLlamada);
                }

                return resultado / factorUnidadMedidaParametrizada;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Takes a raw `OdbcConnection` rather than a `ConnectionClass` and returns the DAL's
        /// answer unchanged.
        /// </summary>
        public bool AbiertoPorDeposito(string pEstado, bool pValorado, System.Data.Odbc.OdbcConnection pOdbcConn)
        {
            try
            {
                return this.dalStock.AbiertoPorDeposito(pEstado, pValorado, pOdbcConn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
