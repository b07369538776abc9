/*
 * Computes physical stock balances and lists by querying DALStock and combining the rows it
 * returns. Formula strings for states and deposits are split by TerminosDeFormula into signed
 * terms. Each state term is queried separately and its balances are multiplied by the term's sign,
 * and a ':unit' suffix in pContabilidad divides the result by a factor from ListaDePrecio. Missing
 * end dates default to today. Most methods first replace the dalStock field with one built for the
 * connection's database type, while GetPartidasSaldos and AbiertoPorDeposito use whatever instance
 * the field holds, from the constructor or the last call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Threading;
using ConnectionUtils;
using DALDataObjectEspecificos;
using PSIGContracts;
using Utils;

namespace DotNet
{
    /// <summary>
    /// Public balance queries whose results are built from DALStock rows.
    /// </summary>
    public class StockFisico : TablasDotNet
    {
        /// <summary>
        /// Set by the constructor and reassigned by most methods, so its database type follows the
        /// last connection used.
        /// </summary>
        private DALStock dalStock;

        string aliasTablaMovPartidas = "movp";

        /// <summary>
        /// Builds the initial DAL for pTipoBD, which methods that reassign dalStock discard.
        /// </summary>
        public StockFisico(DALDataObject.TipoBD pTipoBD)
        {
            this.dalStock = new DALStock(pTipoBD);
        }

        /// <summary>
        /// Sums one article's balance over the state formula pEstado, applying state signs and,
        /// when pDeposito is given, per-deposit signs, and converts the total to the unit named in
        /// pContabilidad.
        /// </summary>
        public double GetStockFisico_TipoStock(bool pAl_dia, int pTipoStock, string pEstado, string pArticulo, string pDeposito, string pPartida, string pContabilidad, DateTime? pFechaDesde, DateTime? pFechaHasta, DatoStockFisicoSaldoProyeccion pProyeccion, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            DateTime fechaHasta;
            if (!(pFechaHasta != null))
                fechaHasta = DateTime.Today;
            else
                fechaHasta = pFechaHasta.Value;

            double stockFisicoAcumulado = 0;
            double sFAdepositos = 0;

            // Rebuilt so the DAL matches the database type of this call's connection, not the
            // constructor's.
            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);

            double factorConversionUnidad = 1;
            // The text after the first ':' of pContabilidad names the unit to convert to.
            // Without ':' the factor stays 1 and balances keep the stock unit. pContabilidad must
            // not be null, because Contains would throw.
            if (pContabilidad.Contains(':'))
            {
                ListaDePrecio listaDePrecio = new ListaDePrecio(pConnectionClass.TipoBaseDatos);
                string unidadMedida = pContabilidad.Split(':')[1];
                factorConversionUnidad = listaDePrecio.GetFactorConversionUnidad(pArticulo, unidadMedida, pConnectionClass, pDatosLlamada);
            }
            // Passed by ref to every DAL call in the loop, so a call can replace it and later
            // calls see that value.
            Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

            // One DAL query per state term; each term's subtotal is signed and added to the
            // running total.
            foreach (TerminoClass item in TerminosDeFormula.GetTerminos(pEstado))
            {
                List<TerminoClass> terminoPorDeposito = TerminosDeFormula.GetTerminos(pDeposito);

                // depositosTerminos holds each deposit's sign from its first occurrence.
                // depositosMasDeUnDeposito holds, for a deposit repeated in the formula, the list
                // of all its signs, so each occurrence counts. Example: terms A(+1), B(-1), A(+1)
                // give {A:+1, B:-1} and {A:[+1,+1]}.
                Dictionary<string, short> depositosTerminos = new Dictionary<string, short>();
                Dictionary<string, List<short>> depositosMasDeUnDeposito = new Dictionary<string, List<short>>();
                foreach (var x in terminoPorDeposito)
                {
                    if (!depositosTerminos.ContainsKey(x.Termino))
                        depositosTerminos.Add(x.Termino, x.Signo);
                    else if (!depositosMasDeUnDeposito.ContainsKey(x.Termino))
                    {
                        List<short> signos = new List<short>();
                        signos.Add(depositosTerminos[x.Termino]);
                        signos.Add(x.Signo);
                        depositosMasDeUnDeposito.Add(x.Termino, signos);
                    }
                    else
                    {
                        List<short> signos = depositosMasDeUnDeposito[x.Termino];
                        signos.Add(x.Signo);
                        depositosMasDeUnDeposito.Remove(x.Termino);
                        depositosMasDeUnDeposito.Add(x.Termino, signos);
                    }
                }

                // Reset per state term so each term's subtotal is signed on its own at the end of
                // the iteration.
                sFAdepositos = 0;
                Dictionary<DepositoPartidaArticulo, DatoStockFisicoSaldo> dictResultado = dalStock.GetDatoStockFisicoSaldo(
                    pAl_dia,
                    pTipoStock,
                    item.Termino,
                    pArticulo,
                    UtilStr.CrearListaDepositos(pDeposito),
                    pPartida,
                    pFechaDesde,
                    fechaHasta,
                    pProyeccion,
                    pConnectionClass,
                    pDatosLlamada,
                    ref dalErrores);

                // With a deposit formula, each row's balance is weighted by its deposit's sign or
                // signs. Without one, all rows are summed unsigned.
                if (!string.IsNullOrEmpty(pDeposito))
                {
                    if (dictResultado != null && dictResultado.Count != 0)
                    {
                        foreach (var x in dictResultado)
                        {
                            // Continuing the example, balance 5 in A adds 5*1 + 5*1 = 10, and
                            // balance 3 in B adds 3*-1 = -3, for a subtotal of 7.
                            if (!depositosMasDeUnDeposito.ContainsKey(x.Key.Deposito))
                                sFAdepositos += Convert.ToDouble(x.Value.Saldo) * depositosTerminos[x.Key.Deposito];
                            else
                            {
                                foreach (var signo in depositosMasDeUnDeposito[x.Key.Deposito])
                                {
                                    sFAdepositos += Convert.ToDouble(x.Value.Saldo) * signo;
                                }
                            }
                        }
                    }
                }
                else if (dictResultado != null && dictResultado.Count != 0)
                {
                    foreach (var x in dictResultado)
                    {
                        sFAdepositos += Convert.ToDouble(x.Value.Saldo);
                    }
                }

                // Example: a subtotal of 24 with a conversion factor of 12 and a state sign of -1
                // contributes -2 to the total.
                sFAdepositos = item.Signo * (sFAdepositos / factorConversionUnidad);

                stockFisicoAcumulado += sFAdepositos;
            }
            return stockFisicoAcumulado;
        }

        /// <summary>
        /// Lists balances per article over the state formula pEstado, querying without an article
        /// filter, and converts each article's balance with its own unit factor.
        /// </summary>
        public List<StockFisicoSaldoArticulos> GetStockFisico_TipoStockArticulos(bool pAl_dia, int pTipoStock, string pEstado, string pDeposito, string pPartida, string pContabilidad, DateTime? pFechaDesde, DateTime? pFechaHasta, DatoStockFisicoSaldoProyeccion pProyeccion, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            DateTime fechaHasta;
            
            List<StockFisicoSaldoArticulos> listStockFisicoSaldoArticulos = new List<StockFisicoSaldoArticulos>();

            if (!(pFechaHasta != null))
                fechaHasta = DateTime.Today;
            else
                fechaHasta = pFechaHasta.Value;

            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);

            Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

            foreach (TerminoClass item in TerminosDeFormula.GetTerminos(pEstado))
            {
                foreach (var stock in dalStock.GetDatoStockFisicoSaldo(
                    pAl_dia,
                    pTipoStock,
                    item.Termino,
                    "",
                    UtilStr.CrearListaDepositos(pDeposito),
                    pPartida,
                    pFechaDesde,
                    fechaHasta,
                    pProyeccion,
                    pConnectionClass,
                    pDatosLlamada,
                    ref dalErrores))
                {
                    // The factor is looked up per returned row, because each row may be a
                    // different article.
                    double factorConversionUnidad = 1;
                    if (pContabilidad.Contains(':'))
                    {
                        ListaDePrecio listaDePrecio = new ListaDePrecio(pConnectionClass.TipoBaseDatos);
                        string unidadMedida = pContabilidad.Split(':')[1];
                        factorConversionUnidad = listaDePrecio.GetFactorConversionUnidad(stock.Value.Articulo, unidadMedida, pConnectionClass, pDatosLlamada);
                    }
                    StockFisicoSaldoArticulos stockFisicoSaldoArticulos = new StockFisicoSaldoArticulos();
                    stockFisicoSaldoArticulos.Articulo = stock.Value.Articulo;
                    stockFisicoSaldoArticulos.Saldo = item.Signo * (Convert.ToDouble(stock.Value.Saldo) / factorConversionUnidad);
                    listStockFisicoSaldoArticulos.Add(stockFisicoSaldoArticulos);
                }
            }

            // Merges the rows of all state terms into one entry per article. Example: an article
            // with +10 from one term and -4 from another ends with 6.
            listStockFisicoSaldoArticulos = (from x in listStockFisicoSaldoArticulos
                                             group x.Saldo by new { x.Articulo } into g
                                             select new StockFisicoSaldoArticulos { Articulo = g.Key.Articulo, Saldo = g.Sum() }).ToList();
            return listStockFisicoSaldoArticulos;
        }

        /// <summary>
        /// Returns one article's closing balance at pFecha (today when null), read from the monthly
        /// summaries, converted by the unit factor.
        /// </summary>
        public double GetSaldoFinalStockFisicoResumido(bool pAl_dia, string pEstado, string pArticulo, string pContabilidad, DateTime? pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            DateTime fecha;

            if (!(pFecha != null))
                fecha = DateTime.Today;
            else
                fecha = pFecha.Value;

            double sFF = 0;
            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);

            Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

            // With pAl_dia, the balance is the summary balance at the last day of the previous
            // month plus the movements of the current month. Example: fecha on day 15 of a month
            // reads the previous month's last-day balance, then movements from day 1 to day 15.
            // Without pAl_dia, only the summary balance at fecha itself is read.
            if (pAl_dia)
            {
                sFF = dalStock.GetSaldoStockFisicoMesResumido(
                pEstado,
                pArticulo,
                new DateTime(fecha.AddMonths(-1).Year, fecha.AddMonths(-1).Month, DateTime.DaysInMonth(fecha.AddMonths(-1).Year, fecha.AddMonths(-1).Month)),
                pConnectionClass, pDatosLlamada, ref dalErrores);

                sFF += dalStock.GetStockAcumuladoResumido_DesdeHasta(
                                    0,
                                    true,
                                    "",
                                    pEstado,
                                    pArticulo,
                                    new DateTime(fecha.Year, fecha.Month, 1),
                                    fecha,
                                    pConnectionClass, pDatosLlamada);

            }
            else
                sFF = dalStock.GetSaldoStockFisicoMesResumido(
                pEstado,
                pArticulo,
                fecha,
                pConnectionClass, pDatosLlamada, ref dalErrores);

            double factorConversionUnidad = 1;

            if (pContabilidad.Contains(':'))
            {
                ListaDePrecio listaDePrecio= new ListaDePrecio(pConnectionClass.TipoBaseDatos);
                string unidadMedida = pContabilidad.Split(':')[1];
                factorConversionUnidad = listaDePrecio.GetFactorConversionUnidad(pArticulo, unidadMedida, pConnectionClass, pDatosLlamada);
            }
            return sFF / factorConversionUnidad;
        }

        /// <summary>
        /// Returns one article's stock total of type pTipoSaldo between two dates, converted by the
        /// unit factor. A null pFechaDesde becomes DateTime.MinValue and a null pFechaHasta becomes
        /// today.
        /// </summary>
        public double GetStockFisicoResumido_TipoSaldo(int pTipoSaldo, bool pAl_dia, string pEstado, string pArticulo, string pContabilidad, DateTime? pFechaDesde, DateTime? pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            DALStock dalStock = new DALStock(pConnectionClass.TipoBaseDatos);
            DateTime fechaHasta;
            if (!(pFechaHasta != null))
                fechaHasta = DateTime.Today;
            else
                fechaHasta = pFechaHasta.Value;
            DateTime fechaDesde;
            if (!(pFechaDesde != null))
                fechaDesde = DateTime.MinValue;
            else
                fechaDesde = pFechaDesde.Value;
            // First day of the month after fechaDesde's month. It separates the partial first
            // month, read from daily movements, from the whole months read from summaries.
            // Example: fechaDesde on day 10 of month M and fechaHasta on day 20 of month M+3 give
            // summaries for months M+1 to M+2, movements from day 1 to day 20 of M+3, and
            // movements from day 10 to the end of M.
            DateTime mesSiguienteDesde = new DateTime(fechaDesde.Year, fechaDesde.Month, 1).AddMonths(1);
            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);
            double sFF = 0;


            Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

            if (pAl_dia)
            {
                // With pAl_dia, the monthly summaries cover the whole months after fechaDesde's month
                // up to the month before fechaHasta. The months at both ends are then added from
                // daily movements; a range within one month is read from daily movements only.
                sFF = dalStock.GetStockFisicoMesResumido_tipoSaldo(
                    pTipoSaldo,
                    pEstado,
                    pArticulo,
                    mesSiguienteDesde,
                    new DateTime(fechaHasta.AddMonths(-1).Year, fechaHasta.AddMonths(-1).Month, 1),
                        pConnectionClass, pDatosLlamada, ref dalErrores);

                // Movements from the first day of fechaHasta's month up to fechaHasta, covering
                // the part of the last month that has no summary (none when it is fechaDesde's month).
                sFF += dalStock.GetStockAcumuladoResumido_DesdeHasta(
                                        pTipoSaldo,
                                        true,
                                        "",
                                        pEstado,
                                        pArticulo,
                                        mesSiguienteDesde > fechaHasta ? mesSiguienteDesde : new DateTime(fechaHasta.Year, fechaHasta.Month, 1),
                                        fechaHasta,
                                        pConnectionClass, pDatosLlamada);



                // Movements from pFechaDesde to the end of its month (or to fechaHasta within one
                // month), covering the first month.
                sFF += dalStock.GetStockAcumuladoResumido_DesdeHasta(
                                    pTipoSaldo,
                                    true,
                                    "",
                                    pEstado,
                                    pArticulo,
                                    pFechaDesde,
                                    fechaHasta < mesSiguienteDesde ? fechaHasta : mesSiguienteDesde.AddDays(-1),
                                    pConnectionClass, pDatosLlamada);
            }
            else
            {
                // Without pAl_dia, the whole range is read from the monthly summaries alone.
                sFF = dalStock.GetStockFisicoMesResumido_tipoSaldo(
                    pTipoSaldo,
                    pEstado,
                    pArticulo,
                    fechaDesde,
                    fechaHasta,
                    pConnectionClass, pDatosLlamada, ref dalErrores);

            }
            double factorConversionUnidad = 1;
            if (pContabilidad.Contains(':'))
            {
                ListaDePrecio listaDePrecio = new ListaDePrecio(pConnectionClass.TipoBaseDatos);
                string unidadMedida = pContabilidad.Split(':')[1];
                factorConversionUnidad = listaDePrecio.GetFactorConversionUnidad(pArticulo, unidadMedida, pConnectionClass, pDatosLlamada);
            }
            return sFF / factorConversionUnidad;
        }

        /// <summary>
        /// Returns the closing balance at pFecha (today when null) for one article, deposit and
        /// partida, converted by the unit factor.
        /// </summary>
        public double GetSaldoFinalFisicoPartidas(string pEstado, string pArticulo, string pDeposito, string pPartida, string pContabilidad, DateTime? pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);
            DateTime fecha = pFecha.GetValueOrDefault();
            if (!(pFecha != null))
                fecha = DateTime.Today;

            double sFF = 0;

            DatoStockFisicoSaldoProyeccion proyeccion = new DatoStockFisicoSaldoProyeccion { Estado = true, Articulo = true, Deposito = true, Partida = true, Saldo = true };

            Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

            Dictionary<DepositoPartidaArticulo, DatoStockFisicoSaldo> dalStockFisicoSaldoPartida = dalStock.GetDatoStockFisicoSaldo(
                pAl_dia: true,
                pTipoStock: 0,
                pEstado: pEstado,
                pArticulo: pArticulo,
                pDepositos: UtilStr.CrearListaDepositos(pDeposito),
                pPartida: pPartida,
                pFechaDesde: null,
                pFechaHasta: fecha,
                proyeccion,
                pConnectionClass,
                pDatosLlamada,
                ref dalErrores);

            // Only the first returned entry's balance is read. Its Saldo must have a value,
            // because .Value throws on a null.
            if (dalStockFisicoSaldoPartida != null && dalStockFisicoSaldoPartida.Count != 0)
            {
                sFF = Convert.ToDouble(dalStockFisicoSaldoPartida.First().Value.Saldo.Value);
            }
            double factorConversionUnidad = 1;

            if (pContabilidad.Contains(':'))
            {
                ListaDePrecio listaDePrecio = new ListaDePrecio(pConnectionClass.TipoBaseDatos);
                string unidadMedida = pContabilidad.Split(':')[1];
                factorConversionUnidad = listaDePrecio.GetFactorConversionUnidad(pArticulo, unidadMedida, pConnectionClass, pDatosLlamada);
            }

            return sFF / factorConversionUnidad;
        }

        /// <summary>
        /// Lists each deposit's balance and last movement date at pFecha for one state (pEstado is
        /// passed as given, not split into terms), with no unit conversion.
        /// </summary>
        public List<DepositoSaldo> GetDepositosSaldos(string pEstado, string pArticulo, List<ListaDepositos> pDepositos, string pPartida, DateTime? pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            if (pFecha == null)
                pFecha = DateTime.Today;

            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);
            List<DepositoSaldo> listDepositosSaldo = new List<DepositoSaldo>();
            var proyeccion = new DatoStockFisicoSaldoProyeccion { Estado = true, Articulo = true, Deposito = true, Saldo = true };
            Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

            Dictionary<DepositoPartidaArticulo, DatoStockFisicoSaldo> dictResultado = dalStock.GetDatoStockFisicoSaldo(
                pAl_dia: true,
                pTipoStock: 0,
                pEstado: pEstado,
                pArticulo: pArticulo,
                pDepositos: pDepositos,
                pPartida: pPartida,
                pFechaDesde: null,
                pFechaHasta: pFecha.Value,
                proyeccion,
                pConnectionClass,
                pDatosLlamada,
                ref dalErrores);

            // The DAL result must not be null, because the foreach would throw.
            foreach (var stock in dictResultado)
            {
                DepositoSaldo depositoSaldo = new DepositoSaldo();
                depositoSaldo.Deposito = stock.Value.Deposito;
                depositoSaldo.Saldo = Convert.ToDouble(stock.Value.Saldo);
                depositoSaldo.FechaUltMov = stock.Value.FechaUltMov;

                listDepositosSaldo.Add(depositoSaldo);
            }
            return listDepositosSaldo;
        }

        /// <summary>
        /// Lists balances per deposit and article at pFecha over the state formula pEstado, with
        /// each term's balance multiplied by its sign.
        /// </summary>
        public List<DepositoArticuloSaldo> GetDepositosArticulosSaldos(string pEstado, string pArticulo, string pDeposito, string pPartida, DateTime? pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            if (!(pFecha != null))
                pFecha = DateTime.Today;

            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);
            List<DepositoArticuloSaldo> listDepositosSaldo = new List<DepositoArticuloSaldo>();
            var proyeccion = new DatoStockFisicoSaldoProyeccion { Estado = true, Articulo = true, Deposito = true, Saldo = true };
            Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

            foreach (TerminoClass item in TerminosDeFormula.GetTerminos(pEstado))
            {
                foreach (var stock in dalStock.GetDatoStockFisicoSaldo(
                   pAl_dia: true,
                   pTipoStock: 0,
                   pEstado: item.Termino,
                   pArticulo: pArticulo,
                   pDepositos: UtilStr.CrearListaDepositos(pDeposito),
                   pPartida: pPartida,
                   pFechaDesde: null,
                   pFechaHasta: pFecha.Value,
                   proyeccion,
                   pConnectionClass,
                   pDatosLlamada,
                   ref dalErrores))
                {
                    DepositoArticuloSaldo depositoSaldo = new DepositoArticuloSaldo();
                    depositoSaldo.Deposito = stock.Value.Deposito;
                    depositoSaldo.Articulo = stock.Value.Articulo;
                    depositoSaldo.Saldo = item.Signo * Convert.ToDouble(stock.Value.Saldo);
                    depositoSaldo.FechaUltMov = stock.Value.FechaUltMov;

                    listDepositosSaldo.Add(depositoSaldo);
                }
            }

            // The grouping key includes FechaUltMov. Rows with the same deposit and article but
            // different last-movement dates stay as separate entries instead of being summed.
            listDepositosSaldo = (from x in listDepositosSaldo
                                  group x.Saldo by new { x.Deposito, x.Articulo, x.FechaUltMov } into g
                                  select new DepositoArticuloSaldo { Deposito = g.Key.Deposito, Articulo = g.Key.Articulo, FechaUltMov = g.Key.FechaUltMov, Saldo = g.Sum() }).ToList();

            return listDepositosSaldo;
        }

        public List<DepositoSaldo> DepositosSaldos_SumaEstadosArticuloFecha(string pEvaluacionEstados, string pArticulo, List<ListaDepositos> pDepositos, string pPartida, DateTime? pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            // Maps each state in pEvaluacionEstados to a sign string; the merge below compares it
            // with "+" and "-".
            Hashtable estadosValsigno = UtilStr.EvaluarFuncion(pEvaluacionEstados);
            IDictionaryEnumerator enumResSigno = estadosValsigno.GetEnumerator();
            Hashtable res = new Hashtable();

            List<Thread> workers = new List<Thread>();
            while (enumResSigno.MoveNext())
            {
                // Each worker keeps its own state, and one at a time reads on the shared connection
                // and adds to res.
                object estado = enumResSigno.Key;
                // estado is declared inside the loop, so each delegate captures its own key rather
                // than the enumerator's last one. Each thread stores its state's deposit list in
                // res under that key.
                Thread worker = new System.Threading.Thread(delegate ()
                {
                    lock (res)
                        res.Add(estado, GetDepositosSaldos(estado.ToString(), pArticulo, pDepositos, pPartida, pFecha, pConnectionClass, pDatosLlamada));
                });

                worker.Name = "Main";
                worker.Start();
                workers.Add(worker);
                // Starts are spaced one second apart, so with n states the loop takes at least n
                // seconds before waiting.
                Thread.Sleep(1000);
            }
            // Repeats the scan over all workers until none is alive, so res is complete before it
            // is read.
            for (bool signal = true; signal;)
            {
                signal = false;

                foreach (var worker in workers)
                {
                    if (worker.IsAlive)
                        signal = true;
                }
            }

            int resCount = res.Count;
            List<DepositoSaldo> retListaDepositoSaldo = new List<DepositoSaldo>();

            IDictionaryEnumerator resEnum = res.GetEnumerator();
            Hashtable htDepositos = new Hashtable();
            int i = 0;
            // Merges the per-state lists into one entry per deposit; i always equals the list's
            // count, so Insert appends. The first occurrence of a deposit is negated only when its
            // state's sign is "-". Later occurrences add on "+" and subtract otherwise. Example: D
            // = 10 under "+" and 4 under "-" gives 6 in either enumeration order.
            while (resEnum.MoveNext())
            {
                foreach (DepositoSaldo dep in (List<DepositoSaldo>)resEnum.Value)
                {
                    if (!htDepositos.ContainsKey(dep.Deposito))
                    {
                        // Negates the DepositoSaldo object from the worker's list in place before
                        // storing it.
                        if ((string)estadosValsigno[resEnum.Key] == "-")
                            dep.Saldo = (-dep.Saldo);

                        retListaDepositoSaldo.Insert(i, dep);
                        htDepositos.Add(dep.Deposito, i);
                        i++;
                    }
                    else
                    {
                        int indexXDeposito = (int)htDepositos[dep.Deposito];
                        if ((string)estadosValsigno[resEnum.Key] == "+")
                            retListaDepositoSaldo[indexXDeposito].Saldo += dep.Saldo;
                        else
                            retListaDepositoSaldo[indexXDeposito].Saldo -= dep.Saldo;
                    }
                }
            }
            return retListaDepositoSaldo;
        }

        /// <summary>
        /// Builds a deposit → article → partida tree of balances at pFecha (today when null) for
        /// pDatosPartida.
        /// </summary>
        public List<DepositoArticuloPartida> GetPartidasSaldos(DatosPartida pDatosPartida, DateTime? pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            if (!(pFecha != null))
                pFecha = DateTime.Today;

            List<DepositoArticuloPartida> listaRetorno = new List<DepositoArticuloPartida>();
            var proyeccion = new DatoStockFisicoSaldoProyeccion
            {
                Estado = true,
                Articulo = true,
                Partida = true,
                Saldo = true,
                Deposito = true
            };
            Tuple<string, bool> dalErrores = new Tuple<string, bool>("ESTASTK", true);

            // Uses the dalStock field as it stands, because this method does not rebuild it for
            // pConnectionClass.
            Dictionary<DepositoPartidaArticulo, DatoStockFisicoSaldo> dictResultado = dalStock.GetDatoStockFisicoSaldoPartidas(
                pAl_dia: true,
                pTipoStock: 0,
                pDatosPartida: pDatosPartida,
                pFechaDesde: null,
                pFechaHasta: pFecha.Value,
                proyeccion,
                pConnectionClass,
                pDatosLlamada,
                ref dalErrores);

            Dictionary<string, DepositoArticuloPartida> dictXdeposito = new Dictionary<string, DepositoArticuloPartida>();

            foreach (var item in dictResultado)
            {
                // The deposit-level Descripcion and Vencimiento are taken from the first row seen
                // for that deposit.
                if (!dictXdeposito.ContainsKey(item.Value.Deposito))
                {

                    DepositoArticuloPartida xdepositoxArticuloxPartida = new DepositoArticuloPartida();
                    xdepositoxArticuloxPartida.Descripcion = item.Value.DescripcionPartida;
                    xdepositoxArticuloxPartida.Vencimiento = item.Value.VtoPartida;

                    xdepositoxArticuloxPartida.Deposito = item.Value.Deposito;

                    xdepositoxArticuloxPartida.ArticulosPartidas = new List<ArticuloPartida>();
                    ArticuloPartida articuloPartida = new ArticuloPartida();
                    articuloPartida.Aticulo = item.Value.Articulo;

                    articuloPartida.Partidas = new List<PartidaSaldo>();
                    PartidaSaldo partida = new PartidaSaldo();
                    partida.Partida = item.Value.Partida;
                    partida.Saldo = Convert.ToDouble(item.Value.Saldo);
                    partida.Descripcion = item.Value.DescripcionPartida;
                    partida.Vencimiento = item.Value.VtoPartida;

                    articuloPartida.Partidas.Add(partida);

                    xdepositoxArticuloxPartida.ArticulosPartidas.Add(articuloPartida);
                    dictXdeposito.Add(item.Value.Deposito, xdepositoxArticuloxPartida);
                }
                else
                {
                    dictXdeposito.TryGetValue(item.Value.Deposito, out DepositoArticuloPartida xdepositoxArticuloxPartida);

                    // An existing article node under this deposit gets the partida appended.
                    // Otherwise a new article node is created holding this partida.
                    List<ArticuloPartida> articlosPartidasxArticulo = xdepositoxArticuloxPartida.ArticulosPartidas.Where(x => x.Aticulo == item.Value.Articulo).ToList();

                    if (articlosPartidasxArticulo.Count() > 0)
                    {
                        PartidaSaldo partidaSaldo = new PartidaSaldo();
                        partidaSaldo.Partida = item.Value.Partida;
                        partidaSaldo.Saldo = Convert.ToDouble(item.Value.Saldo);
                        partidaSaldo.Descripcion = item.Value.DescripcionPartida;
                        partidaSaldo.Vencimiento = item.Value.VtoPartida;
                        articlosPartidasxArticulo.FirstOrDefault().Partidas.Add(partidaSaldo);
                    }
                    else
                    {
                        ArticuloPartida articuloPartida = new ArticuloPartida();
                        articuloPartida.Aticulo = item.Value.Articulo;

                        articuloPartida.Partidas = new List<PartidaSaldo>();
                        PartidaSaldo partida = new PartidaSaldo();
                        partida.Partida = item.Value.Partida;
                        partida.Saldo = Convert.ToDouble(item.Value.Saldo);
                        partida.Descripcion = item.Value.DescripcionPartida;
                        partida.Vencimiento = item.Value.VtoPartida;

                        articuloPartida.Partidas.Add(partida);

                        xdepositoxArticuloxPartida.ArticulosPartidas.Add(articuloPartida);
                    }
                }

            }
            listaRetorno.AddRange(dictXdeposito.Values);
            return listaRetorno;
        }


        /// <summary>
        /// Rebuilds the DAL for the connection's database type and passes it the raw ODBC
        /// connection.
        /// </summary>
        public DateTime PSIGFUltStockFisMov(string pEstado, string pDeposito, ConnectionClass pConnectionClass)
        {
            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);
            return dalStock.PSIGFUltStockFisMov(pEstado, pDeposito, pConnectionClass.OdbcConn);
        }

        public DateTime PSIGFUltStockFisMes(string pEstado, string pDeposito, ConnectionClass pConnectionClass)
        {
            dalStock = new DALStock(pConnectionClass.TipoBaseDatos);
            return dalStock.PSIGFUltStockFisMes(pEstado, pDeposito, pConnectionClass.OdbcConn);
        }

        /// <summary>
        /// Calls the dalStock field as last assigned, without rebuilding it for pOdbcConn.
        /// </summary>
        public bool AbiertoPorDeposito(string pEstado, bool pValorado, OdbcConnection pOdbcConn)
        {
            try
            {
                return dalStock.AbiertoPorDeposito(pEstado, pValorado, pOdbcConn);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
