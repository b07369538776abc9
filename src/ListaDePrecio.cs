/*
 * Reads article prices, validity dates, units, currencies and unit conversion factors through a
 * data-layer object built per instance, and turns the raw rows into values for callers. Every
 * public lookup passes an out tuple to the data layer and checks it right after the call: a false
 * second item means the user lacks permission, and a PermisoException names the article when the
 * first item is "ARTICULO" and otherwise the price list. The provider and conversion-factor
 * lookups check only the article case. Currency-aware price methods convert through the system
 * currency read from the "monesis" system parameter, using ConvertirEntreMonedas with exchange
 * rates from the data layer. GetPromedioPrecios averages a price history over a date range, either
 * plainly or weighted by day.
 */
using DALDataObject;
using DALDataObjectEspecificos;
using PSIGContracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace DotNet
{
    /// <summary>
    /// Apart from the data-layer object, each call carries its own connection and caller data, so
    /// no per-call state is kept on the instance.
    /// </summary>
    public class ListaDePrecio : TablasDotNet
    {
        /// <summary>
        /// Created once in the constructor and used by every lookup; all database access in this
        /// class goes through it.
        /// </summary>
        private DALListaDePrecio mDALListaDePrecio;

        public ListaDePrecio(TipoBD pTipoBD) : base()
        {
            // pTipoBD is handed only to the data layer; the conversion code takes its database
            // type from the connection class instead.
            mDALListaDePrecio = new DALListaDePrecio(pTipoBD);
        }

        /// <summary>
        /// Chooses between the current and previous price of the first returned row by date: a
        /// request date on or after the row's "fecha" gets "precioactual", and an earlier one gets
        /// "precioant". The previous-price flag is passed as false, and no currency conversion is
        /// done.
        /// </summary>
        public double GetPrecioListaArticulo(string pArticulo, string pListaPrecio, DateTime pFecha,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            List<Hashtable> lLista = mDALListaDePrecio.ObtenerPrecioListaArticulo(new List<string>() { pArticulo }, pListaPrecio, false,
                pConnectionClass, pDatosLlamada, out tuple);
            // A false second item means permission was denied; the first item tells which of the
            // two inputs the message names.
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
                else
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pListaPrecio);
            }

            // Stays 0 when the data layer returns no rows, so callers cannot tell a missing price
            // from a zero price.
            double lPrecio = 0;

            if (lLista.Count > 0)
            {
                DateTime lFechaArticuloListaPrecio;
                try
                {
                    // If the date cannot be converted, for example because the value is not a
                    // date, the lookup returns 0 instead of throwing.
                    lFechaArticuloListaPrecio = Convert.ToDateTime(lLista.FirstOrDefault()["fecha"]);
                }
                catch (Exception)
                {
                    lPrecio = 0;
                    return lPrecio;
                }

                // Example: with fecha on the 10th, a request for the 10th or later returns
                // precioactual, and a request for the 9th returns precioant. The casts unbox, so
                // both columns must hold boxed doubles.
                if (pFecha >= lFechaArticuloListaPrecio)
                    lPrecio = (double)lLista.FirstOrDefault()["precioactual"];
                else
                    lPrecio = (double)lLista.FirstOrDefault()["precioant"];
            }
            return lPrecio;
        }

        /// <summary>
        /// Returns the first row's price converted into pMoneda. If the row's currency already
        /// matches, the stored price is returned. Otherwise the price goes through the system
        /// currency, and each rate is fetched from the data layer on every call.
        /// </summary>
        public double GetPrecioListaArticulo(string pArticulo, string pListaPrecio, string pMoneda, bool pPrecioAnterior,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            List<Hashtable> lLista = mDALListaDePrecio.ObtenerPrecioListaArticulo(new List<string>() { pArticulo }, pListaPrecio,
                pPrecioAnterior, pConnectionClass, pDatosLlamada, out tuple);
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
                else
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pListaPrecio);
            }

            double lPrecio = 0;

            if (lLista.Count > 0)
            {
                // The row's "moneda" is the currency the stored price is in.
                string lMoneda = (string)lLista.FirstOrDefault()["moneda"];

                if (pMoneda == lMoneda)
                    lPrecio = (double)lLista.FirstOrDefault()["precio"];
                else
                {
                    double lTipoCambio = 0;
                    double lTipoCambioDestino = 0;
                    DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);
                    // The system currency is read from the "monesis" parameter for the caller's
                    // company; every rate used below is relative to it.
                    string lMonedaSistema = lDatosEntidades.DatoParamSistema("monesis", pConnectionClass, pDatosLlamada.Empresa,
                                                                        pDatosLlamada.EsLocalLlamada).ResponseValue;
                    // When the source is already the system currency, one division by the target's
                    // rate is enough. Example: price 400 with target rate 40 gives 10.
                    if (lMoneda == lMonedaSistema)
                    {
                        lTipoCambio = mDALListaDePrecio.ObtenerTipoCambio(pMoneda, pConnectionClass);
                        return ConvertirEntreMonedas(lMonedaSistema, pMoneda, (double)lLista.FirstOrDefault()["precio"], lTipoCambio);
                    }

                    // Otherwise the conversion takes two steps. Passing the system currency as
                    // both arguments makes ConvertirEntreMonedas multiply, so price 10 at source
                    // rate 40 becomes 400 in system currency.
                    lTipoCambio = mDALListaDePrecio.ObtenerTipoCambio(lMoneda, pConnectionClass);
                    double lPrecioAux = ConvertirEntreMonedas(lMonedaSistema, lMonedaSistema,
                                                    (double)lLista.FirstOrDefault()["precio"], lTipoCambio);

                    // A target that is the system currency gets rate 1, so the final call
                    // multiplies by 1. Any other target divides; for example, 400 at rate 20 gives
                    // 20.
                    if (pMoneda != lMonedaSistema)
                        lTipoCambioDestino = mDALListaDePrecio.ObtenerTipoCambio(pMoneda, pConnectionClass);
                    else
                        lTipoCambioDestino = 1;

                    return ConvertirEntreMonedas(lMonedaSistema, pMoneda, lPrecioAux, lTipoCambioDestino);
                }
            }
            return lPrecio;
        }

        /// <summary>
        /// Builds one DatoArticuloPrecio per returned row and per requested currency, so 3 rows and
        /// 2 currencies give 6 entries, and an empty pMonedas gives an empty list. Rates are cached
        /// for the call in tipoDeCambios, so each currency's rate is queried at most once.
        /// </summary>
        public List<DatoArticuloPrecio> GetPrecioListaArticulo(List<string> pArticulos, string pListaPrecio, List<string> pMonedas, 
            bool pPrecioAnterior, ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            List<Hashtable> lLista = mDALListaDePrecio.ObtenerPrecioListaArticulo(pArticulos, pListaPrecio,
                pPrecioAnterior, pConnectionClass, pDatosLlamada, out tuple);
            if (tuple.Item2 == false)
            {
                // string.Join would throw on a null list, so a null pArticulos is joined as an
                // empty one and the message can still be built.
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + string.Join(", ", pArticulos ?? new List<string>()));
                else
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pListaPrecio);
            }

            List<DatoArticuloPrecio> lRetorno = new List<DatoArticuloPrecio>();
            double lPrecio = 0;
            // Keyed by currency code and filled by ObtenerTipoDeCambio; it lives only for this
            // call.
            Dictionary<string, double> tipoDeCambios = new Dictionary<string, double>();

            if (lLista.Count > 0)
            {
                foreach (Hashtable lData in lLista)
                {
                    foreach (string lMoneda in pMonedas)
                    {
                        DatoArticuloPrecio lDato = new DatoArticuloPrecio();
                        lDato.Articulo = (string)lData["articulo"];
                        // El precio actual, siempre tiene la fecha, si el precio anterior tiene un NULL, si entra por Hashtable, y el Hashtable no lo castea, lo deja en null, asi que debemos tratarlo
                        if (lData["fecha"] != null)
                        {
                            lDato.Fecha = (DateTime)lData["fecha"];
                        }
                        else
                        {
                            // DateTime.MinValue marks a missing date in the returned entry, so
                            // callers must compare against it rather than null.
                            lDato.Fecha = DateTime.MinValue;
                        }
                        lDato.Lista = pListaPrecio;
                        lDato.Moneda = lMoneda;
                        lDato.Unidad = (string)lData["unidad"];

                        string lMonedaParametro = (string)lData["moneda"];

                        if (lMoneda == lMonedaParametro)
                            lPrecio = (double)lData["precio"];
                        else
                        {
                            double lTipoCambio = 0;
                            double lTipoCambioDestino = 0;

                            DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);
                            // The system parameter is read again for every row and currency pair
                            // that needs conversion; only the rates are cached.
                            string lMonedaSistema = lDatosEntidades.DatoParamSistema("monesis", pConnectionClass, pDatosLlamada.Empresa,
                                                                               pDatosLlamada.EsLocalLlamada).ResponseValue;
                            // Uses the same two conversion paths as the single-article overload,
                            // but takes the rates from the per-call cache.
                            if (lMonedaParametro == lMonedaSistema)
                            {
                                lTipoCambio = ObtenerTipoDeCambio(tipoDeCambios, lMoneda, pConnectionClass);
                                lPrecio = ConvertirEntreMonedas(lMonedaSistema, lMoneda, (double)lData["precio"], lTipoCambio);
                            }
                            else
                            {
                                lTipoCambio = ObtenerTipoDeCambio(tipoDeCambios, lMonedaParametro, pConnectionClass);
                                double lPrecioAux = ConvertirEntreMonedas(lMonedaSistema, lMonedaSistema,
                                                               (double)lData["precio"], lTipoCambio);

                                if (lMoneda != lMonedaSistema)
                                {
                                    lTipoCambioDestino = ObtenerTipoDeCambio(tipoDeCambios, lMoneda, pConnectionClass);
                                }
                                else
                                    lTipoCambioDestino = 1;

                                lPrecio = ConvertirEntreMonedas(lMonedaSistema, lMoneda, lPrecioAux, lTipoCambioDestino);
                            }
                        }

                        // Precio holds a float, so the double result loses precision here; for
                        // example, 0.1 is kept as about 0.100000001. lPrecio is assigned on every
                        // pass before this line, so no value leaks from the previous entry.
                        lDato.Precio = Convert.ToSingle(lPrecio);
                        lRetorno.Add(lDato);
                    }
                }
            }
            return lRetorno;
        }

        /// <summary>
        /// Returns the cached rate for pMoneda, querying the data layer and storing the result on
        /// first use. A rate of 0 is cached like any other and only fails later, inside
        /// ConvertirEntreMonedas.
        /// </summary>
        private double ObtenerTipoDeCambio(Dictionary<string, double> tipoDeCambios, string pMoneda, ConnectionUtils.ConnectionClass pConnectionClass)
        {
            if (!tipoDeCambios.ContainsKey(pMoneda))
            {
                double tc = mDALListaDePrecio.ObtenerTipoCambio(pMoneda, pConnectionClass);
                tipoDeCambios.Add(pMoneda, tc);
            }
            return tipoDeCambios[pMoneda];
        }

        /// <summary>
        /// Returns the first row's "precio" as stored, with no choice by date and no currency
        /// conversion; pPrecioAnterior is only passed on to the data layer. With no rows the result
        /// is 0.
        /// </summary>
        public double GetPrecioListaArticulo(string pArticulo, string pListaPrecio, bool pPrecioAnterior,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            List<Hashtable> lLista = mDALListaDePrecio.ObtenerPrecioListaArticulo(new List<string>() { pArticulo }, pListaPrecio, pPrecioAnterior, 
                pConnectionClass, pDatosLlamada, out tuple);
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
                else
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pListaPrecio);
            }

            double lPrecio = 0;

            if (lLista.Count > 0)
                return (double)lLista.FirstOrDefault()["precio"];
            return lPrecio;
        }

        /// <summary>
        /// Converts with rates expressed against the system currency. A target other than the
        /// system currency divides the amount by the rate, and a system-currency target multiplies
        /// by it. Callers pass the system currency as both arguments to turn a foreign amount into
        /// system currency.
        /// </summary>
        private double ConvertirEntreMonedas(string pMonedaSistema, string pMonedaDestino, double pMonto, double pTipoCambio)
        {
            if (!(pMonedaDestino.Equals(pMonedaSistema)))
            {
                // Checked only on the division path; on the multiply path a 0 rate gives 0 rather
                // than an exception.
                if (pTipoCambio == 0)
                    throw new DivideByZeroException("El tipo de cambio para la moneda " + pMonedaDestino + " no esta cargado");
                return pMonto / pTipoCambio;
            }
            else
            {
                return pMonto * pTipoCambio;
            }
        }

        /// <summary>
        /// Returns the validity date from the data layer unchanged once the permission check
        /// passes.
        /// </summary>
        public DateTime GetFechaVigenciaListaArticulo(string pArticulo, string pListaPrecio,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            DateTime lFecha = mDALListaDePrecio.ObtenerFechaVigenciaListaPrecio(pArticulo, pListaPrecio, pConnectionClass,
                pDatosLlamada, out tuple);
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
                else
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pListaPrecio);
            }
            return lFecha;
        }

        /// <summary>
        /// Returns the list's unit for the article as the data layer reports it, after the same
        /// two-way permission check.
        /// </summary>
        public string GetUnidadListaArticulo(string pArticulo, string pListaPrecio,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            string lUnidad = mDALListaDePrecio.ObtenerUnidadListaArticulo(pArticulo, pListaPrecio, pConnectionClass, pDatosLlamada, 
                out tuple);
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
                else
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pListaPrecio);
            }
            return lUnidad;
        }

        /// <summary>
        /// Busca el precio del articulo y el proveedor pasado por parametros, (se omiten las validaciones sobre cuales se consultan);
        /// </summary>
        /// <param name="pArticulo"></param>
        /// <param name="pProveedor"></param>
        /// <param name="pMoneda">Se deben enviar con el ISO 4127 </param>
        /// <param name="pConnectionClass"></param>
        /// <param name="pDatosLlamada"></param>
        /// <returns></returns>
        public double GetPrecioArticuloProveedor(string pArticulo, string pProveedor, string pMoneda,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            double lPrecio = mDALListaDePrecio.ObtenerPrecioArticuloProveedor(pArticulo, pProveedor, pMoneda,
               pConnectionClass, pDatosLlamada, out tuple);
            // Only an "ARTICULO" denial throws here; a false result naming anything else falls
            // through, and the price is returned.
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
            }
            return lPrecio;
        }

        public DateTime GetFechaVigenciaArticuloProveedor(string pArticulo, string pProveedor,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            DateTime lFecha = mDALListaDePrecio.ObtenerFechaVigenciaPrecioArticuloProveedor(pArticulo, pProveedor, pConnectionClass,
                pDatosLlamada, out tuple);
            // Uses the same article-only check as GetPrecioArticuloProveedor; the date is returned
            // as the data layer gave it.
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
            }
            return lFecha;
        }

        public string GetUnidadArticuloProveedor(string pArticulo, string pProveedor,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            string lUnidad = mDALListaDePrecio.ObtenerUnidadArticuloProveedor(pArticulo, pProveedor, pConnectionClass, pDatosLlamada,
                out tuple);
            // As with the other provider lookups, a denial not flagged as "ARTICULO" still returns
            // the unit.
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
            }
            return lUnidad;
        }

        /// <summary>
        /// Returns the currency that the article's price is stored in for the list, as reported by
        /// the data layer.
        /// </summary>
        public string GetListaPrecioArticuloMoneda(string pArticulo, string pListaPrecio, ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            string lMoneda = mDALListaDePrecio.ObtenerMonedaArticuloListaPrecio(pArticulo, pListaPrecio, pConnectionClass, pDatosLlamada,
                out tuple);
            if (tuple.Item2 == false)
            {

                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
                else
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pListaPrecio);
            }

            return lMoneda;
        }

        /// <summary>
        /// Returns the factor for pUnidad of pArticulo; as with the provider lookups, only an
        /// article denial throws.
        /// </summary>
        public double GetFactorConversionUnidad(string pArticulo, string pUnidad, ConnectionUtils.ConnectionClass pConnectionClass,
            DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            double lFactorConversion = mDALListaDePrecio.ObtenerFactorConversionUnidad(pArticulo, pUnidad, pConnectionClass, pDatosLlamada,
                out tuple);
            if (tuple.Item2 == false)
            {
                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
            }
            return lFactorConversion;
        }

        /// <summary>
        /// Averages the article's prices from pDesde to pHasta. It first picks the rows that apply:
        /// the last row dated on or before pDesde, which holds the price in force at the start,
        /// plus the rows inside the range. "no ponderado" then averages the picked rows equally,
        /// while "ponderado" averages day by day, so each price weighs by how many days it was in
        /// force. pFuncion is matched case-insensitively, and any other value throws only after the
        /// data has been read.
        /// </summary>
        public double GetPromedioPrecios(string pFuncion, string pArticulo, string pLista, string pMoneda, DateTime pDesde, DateTime pHasta,
            ConnectionUtils.ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Tuple<string, bool> tuple;
            // Only pDesde is passed to the query; pHasta is applied by the loop below.
            List<Hashtable> lPrecios = mDALListaDePrecio.ObtenerPreciosArticulo(pArticulo, pLista, pMoneda, pDesde, pConnectionClass, pDatosLlamada,
                out tuple);
            if (tuple.Item2 == false)
            {

                if (tuple.Item1 == "ARTICULO")
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
                else
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pLista);
            }

            double lRetorno = 0;
            int cantDias = 0;
            double sumaPrecios = 0;
            bool seTopoHasta = false;
            // Holds the latest row dated at or before pDesde; each such row overwrites the one
            // before, so rows are taken in the order returned and the last one wins.
            Hashtable ultimoRegistro = null;
            List<Hashtable> lPreciosSeleccionados = new List<Hashtable>();
            // Worked example: rows on day 1 (price 5), day 5 (7) and day 12 (9), with a range from
            // day 3 to day 10. Day 1 becomes ultimoRegistro. Day 5 is in range, so day 1 and day 5
            // are added and seTopoHasta is set. Day 12 is past pHasta and is skipped, leaving the
            // selection [5, 7].
            foreach (Hashtable item in lPrecios)
            {
                //Si no llego a los registros dentro del rango de selección
                if (!seTopoHasta)
                {
                    //Si el registro es anterior a la fecha desde, lo guardo para luego procesarlo
                    if ((DateTime)item["fecha"] <= pDesde)
                        ultimoRegistro = item;
                    //Si el item es menor o igual a la fecha hasta, lo agrego
                    else if ((DateTime)item["fecha"] <= pHasta)
                    {
                        //Primero agregó el registro anterior (ya que este es el que me define el valor para los primeros días)
                        if (ultimoRegistro != null)
                            lPreciosSeleccionados.Add(ultimoRegistro);
                        lPreciosSeleccionados.Add(item);
                        // From here on only the final else-if runs, adding any later row dated up
                        // to pHasta.
                        seTopoHasta = true;
                    }
                    //Ya procesados los registro anteriores a la fecha desde, tengo que tomar el último registro como válido para
                    //todos los días que lo preceden, siempre y cuando no haya un parámetro igual a la fecha hasta
                    else if (ultimoRegistro != null)
                    {
                        // A row past pHasta seen before any in-range row means the start price is
                        // the one in force for the range.
                        lPreciosSeleccionados.Add(ultimoRegistro);
                    }
                }
                //Si llegó al valor de la fecha hasta, agrego los registro que todavía no procese, siempre y cuando sean anteriores
                //a la fecha hasta.
                else if ((DateTime)item["fecha"] <= pHasta)
                    lPreciosSeleccionados.Add(item);
            }

            //Pregunto si el registro que me define el valor hasta no llegó a estar en la lista de los días
            if (!seTopoHasta && ultimoRegistro != null)
                lPreciosSeleccionados.Add(ultimoRegistro);

            // Example: the selection [5, 7] gives (5 + 7) / 2 = 6, however long each price lasted.
            if (pFuncion.ToLower() == "no ponderado")
            {
                foreach (Hashtable preciosSeleccionado in lPreciosSeleccionados)
                {
                    sumaPrecios += (double)preciosSeleccionado["precio"];
                    cantDias++;
                }
            }
            else if (pFuncion.ToLower() == "ponderado")
            {
                if (lPreciosSeleccionados.Count != 0)
                {
                    // Walks every calendar day from pDesde to pHasta inclusive, so day 3 to day 10
                    // counts 8 days.
                    DateTime lFechaDato = pDesde;
                    int j = 0;
                    while (lFechaDato <= pHasta)
                    {
                        // j moves to the next selected row once that row's date is reached, at
                        // most one row per day. Example: days 3-4 use 5 and days 5-10 use 7, so
                        // (2*5 + 6*7) / 8 = 52 / 8 = 6.5.
                        if (lPreciosSeleccionados.Count > j + 1)
                        {
                            if ((DateTime)lPreciosSeleccionados[j + 1]["fecha"] <= lFechaDato)
                                j++;
                        }
                        sumaPrecios += (double)lPreciosSeleccionados[j]["precio"];
                        lFechaDato = lFechaDato.AddDays(1);
                        cantDias++;
                    }
                }
            }
            else
            {
                throw new Exception("El tipo de promedio seleccionado no existe.");
            }

            // An empty selection, or pDesde after pHasta in the weighted case, leaves cantDias at
            // 0, so the method returns 0 instead of dividing.
            if (cantDias > 0)
                lRetorno = sumaPrecios / cantDias;
            return lRetorno;
        }

        public List<DatoArticuloPrecioCodigo> GetArticulosPrecioCodigo(DatoArticuloPrecioCodigo pDatoArticulo)
        {
            return null;
        }
    }
}
