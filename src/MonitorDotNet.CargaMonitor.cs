/*
 * Builds invoice monitors from the configuration tables and returns them as a MonitorContract, and
 * also answers transaction queries driven by an XML filter. For a monitor, GetColumnasAMostrar
 * turns the rows of param_monitor_items into Cabezal headers and resets gOrden and
 * requiereCampoCalculado, so it must run before GetQueryMonitor and the row loop that read them.
 * Each row of the query becomes a Fila through AddFacturaInMonitor, and AddFila inserts it at its
 * sorted place using CompararFilas. After loading, ItemTitulo_Monitor renames the headers from
 * param_monitor_titulos and RemoveColumnasANoMostrar runs last. All of this works on the shared
 * field this.res, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using DALDataObjectEspecificos;
using DBClases;
using PSIGContracts;
using UtilQuery;
using System.Diagnostics.CodeAnalysis;

namespace DotNet
{
    public partial class MonitorDotNet : TablasDotNet
    {
        #region METODOS PRIVADOS
        /// <summary>
        /// Obtiene los titulos de columna en orden.
        /// </summary>
        /// <param name="codMoni">Codigo del monitor.</param>
        /// <param name="posicion">Lista a completar con las posiciones ordenadas.</param>
        /// <returns></returns>
        private List<string> ItemTitulo_Monitor(string codMoni, ref List<int> posicion, ConnectionUtils.ConnectionClass pConnectionClass) 
        {
            // Collects the non-empty titles of the monitor together with their positions. It then
            // writes each title over the header name at that position in this.res.Cabezal. The
            // caller's posicion list is appended to and is not cleared first.
            List<string> res = new List<string>();
            OdbcCommand command = new OdbcCommand("SELECT * FROM param_monitor_titulos where codmoni = ? ", pConnectionClass.OdbcConn);
            command.Parameters.AddWithValue("@codmoni", codMoni ?? String.Empty);
            OdbcDataReader reader = command.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    string titulo = "";
                    // The title column can be named either titulo or titulos, so the row schema is
                    // checked for each name in turn. If neither column exists, titulo stays empty
                    // and the row is skipped.
                    if (reader.GetSchemaTable().Rows.OfType<DataRow>().Any(row => String.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "titulo")))
                    {
                        titulo = reader["titulo"].ToString().Trim();
                    }
                    else
                    {
                        if (reader.GetSchemaTable().Rows.OfType<DataRow>().Any(row => String.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "titulos")))
                        {
                            titulo = reader["titulos"].ToString().Trim();
                        }
                    }
                    // A title and its position are added together or not at all, which keeps
                    // res[i] and posicion[i] describing the same title for the renaming loop
                    // below.
                    if (!String.IsNullOrEmpty(titulo))
                    {
                        res.Add(titulo);
                        posicion.Add(Convert.ToInt32(reader["posicion"]));
                    }
                }
            }
            finally
            {
                reader.Dispose(); command.Dispose(); 
            }

                //Ordeno y relleno los titulos ordenados.
                int i = 0;
                // Positions are 1-based. For example, a title with posicion 3 renames Cabezal[2].
                // A position below 1 or above the header count throws ArgumentOutOfRangeException.
                // Because the headers are renamed only after the rows are loaded, the sorting and
                // data lookups during loading use the item names and not these titles.
                foreach (string s in res)
                {
                    // this.res is the monitor field; the local res here is only the list of
                    // titles.
                    this.res.Cabezal[posicion[i] - 1].NombreColumna = s;
                    i++;
                }
                return res;
        }
        /// <summary>
        /// Obtiene los nombres de columna ordenados por item.
        /// </summary>
        /// <param name="codMoni">Codigo del monitor.</param>
        private List<string> ItemPosicion_Monitor(string codMoni, ref List<string> proyeccionQuery, ref List<string> camposCalcEnRutina, ConnectionUtils.ConnectionClass pConnectionClass)
        {
            List<string> res = new List<string>();
            // item 0 is excluded, and the ORDER BY makes the header order follow the item number.
            OdbcCommand command = new OdbcCommand("SELECT * FROM param_monitor_items where codmoni = ? and item<>0 order by item", pConnectionClass.OdbcConn);
            command.Parameters.AddWithValue("@codmoni", codMoni ?? String.Empty);
            OdbcDataReader reader = command.ExecuteReader();
            try
            {
            while (reader.Read())
            {
                int posicion = Convert.ToInt32(reader["posicion"]);
                // FromCodigoToString maps the numeric position code to a column name. It receives
                // the projection and calculated-field lists by ref, so it can extend them while
                // the items are read.
                string s = this.FromCodigoToString(posicion,ref proyeccionQuery, ref camposCalcEnRutina);
				
                if (string.IsNullOrEmpty(s))
                {
                    // Codes that map to no name all become obs2. Together with the duplicate check
                    // below, this makes several unmapped codes yield a single obs2 column.
                    s = "obs2";
                }
                // Only the first occurrence of a name is kept, in item order. For example, items
                // yielding cliente, obs2, cliente produce the list [cliente, obs2].
                if (!res.Contains(s) && !String.IsNullOrEmpty(s))
                {
                    res.Add(s);
                }
            }
            }
            finally
            {
                reader.Dispose();
                command.Dispose();
            }

            return res;
        }
        /// <summary>
        /// Devuelve negativo, 0 o positivo decidiendo un ordenamiento en orden acendente.
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        private int CompararObjetos(Object obj1, Object obj2)
        {
            // Dispatches on the runtime type of obj1 and casts obj2 to that same type. A
            // mismatched obj2 throws InvalidCastException, and a null obj1 throws
            // NullReferenceException.
            if (obj1.GetType() == typeof(DateTime))
            {
                return DateTime.Compare((DateTime)obj1, (DateTime)obj2);
            }
            // For booleans, false sorts before true. For example, (true, false) returns 1.
            if (obj1.GetType() == typeof(bool))
            {
                if (obj1.Equals(obj2))
                {
                    return 0;
                }
                else
                {
                    if ((bool)obj1)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            if (obj1.GetType() == typeof(int))
            {
                return ((int)obj1).CompareTo((int)obj2);
            }
            if (obj1.GetType() == typeof(double))
            {
                return ((double)obj1).CompareTo((double)obj2);
            }
            // Every other type is compared through ToString without regard to case. "Perez" and
            // "PEREZ" therefore return 0, which lets the next sort level decide.
            return String.Compare(obj1.ToString(), obj2.ToString(), true);
        }
        /// <summary>
        /// Compara 2 filas en base a una fila de la grilla.
        /// </summary>
        /// <param name="fila1"></param>
        /// <param name="fila2"></param>
        /// <param name="headerFilaOrden"></param>
        /// <returns>-1 fila1 viene antes de fila2, 0 son iguales, 1 fila1 va despues que fila2  </returns>
        private int CompararFilas_Orden(PSIGContracts.Fila fila1, PSIGContracts.Fila fila2, Header headerFilaOrden, OrderClass orden)
        {
            int res = 0;
            // The Campo of each row is found by idColumna, not by its index in Datos. Find returns
            // the first Campo with that id, and if there is none, reading its value property
            // throws.
            int idColumna = headerFilaOrden.idColumna;
            // TipoColumna is set from the first row read whose value is not null (see
            // AddFacturaInMonitor). A column whose type was never set falls to the string comparison.
            switch (headerFilaOrden.TipoColumna)
            {
                case "DateTime":
                    // A null value in a typed column sorts before any value.
                    res = Nullable.Compare(fila1.Datos.Find(d => d.idColumna == idColumna).ValorDateTime, fila2.Datos.Find(d => d.idColumna == idColumna).ValorDateTime);
                    break;
                case "Int32":
                    res = Nullable.Compare(fila1.Datos.Find(d => d.idColumna == idColumna).ValorInt, fila2.Datos.Find(d => d.idColumna == idColumna).ValorInt);
                    break;
                case "Double":
                    res = Nullable.Compare(fila1.Datos.Find(d => d.idColumna == idColumna).ValorDouble, fila2.Datos.Find(d => d.idColumna == idColumna).ValorDouble);
                    break;
                case "Boolean":
                    res = Nullable.Compare(fila1.Datos.Find(d => d.idColumna == idColumna).ValorBool, fila2.Datos.Find(d => d.idColumna == idColumna).ValorBool);
                    break;
                default:
                    // String columns pass ValorStr values, so CompararObjetos always reaches its
                    // case-insensitive string branch here.
                    res = CompararObjetos(fila1.Datos.Find(d => d.idColumna == idColumna).ValorStr, fila2.Datos.Find(d => d.idColumna == idColumna).ValorStr);
                    break;
            }
            // Only an exact 1 or -1 is swapped, and 0 is left alone, so ties remain ties in
            // descending order. The check is case-sensitive: an AscDesc of "DESC" sorts ascending.
            if (orden.AscDesc == "desc") // Invierto el resultado
            {
                if (res == -1)
                {
                    res = 1;
                } else if (res == 1)
                {
                    res = -1;
                }
            }
            return res;
        }
        /// <summary>
        /// Compara 2 filas y dice si la fila1 es mas grande [1] , es igual [0] o es mas chica [-1].
        /// </summary>
        /// <param name="fila1"></param>
        /// <param name="fila2"></param>
        /// <param name="res"></param>
        /// <param name="listaOrden"></param>
        /// <returns></returns>
        private int CompararFilas(PSIGContracts.Fila fila1, PSIGContracts.Fila fila2, PSIGContracts.MonitorContract res, List<OrderClass> listaOrden)
        {
            // The header for the first sort level is matched by an exact, case-sensitive
            // NombreColumna equal to Campo. If no header matches, Find returns null and
            // CompararFilas_Orden throws on idColumna.
            int result = CompararFilas_Orden(fila1, fila2, res.Cabezal.Find(c => String.Equals(c.NombreColumna, listaOrden[0].Campo)), listaOrden[0]);
            // On a tie, the comparison recurses on a copy of the list without its first level. For
            // example, with [fecha desc, numero asc], two rows with the same fecha are ordered by
            // numero. If every level ties, the result is 0.
            if (result == 0 && listaOrden != null && listaOrden.Count > 1)
            {
                return this.CompararFilas(fila1, fila2, res, listaOrden.Skip(1).ToList());
            } 
            return result;
        }
        /// <summary>
        /// Agrega una fila de forma ordenada siguiendo los ordes del monitor.
        /// </summary>
        /// <param name="fila"></param>
        /// <param name="res"></param>
        private void AddFila(PSIGContracts.Fila fila, ref PSIGContracts.MonitorContract res)
        {
            // With no rows yet or no sort defined, rows are simply appended in the order the query
            // returns them.
            if (res.Filas.Count != 0 && gOrden.Count != 0)
            {
                int desde = 0;
                int hasta = res.Filas.Count;
                bool stop = false;
                List<Fila> filas = res.Filas;
                // Scans from the start and inserts the new row before the first existing row that
                // it sorts strictly before. For example, with existing numeros [1, 3, 5] sorted
                // ascending, a new 3 passes 1 (result 1) and 3 (result 0), stops at 5 (result -1),
                // and is inserted at index 2. Equal rows therefore keep their arrival order. Each
                // insert costs a linear scan, so loading n rows costs about n² comparisons.
                while (desde < hasta && !stop)
                {
                    int compare = this.CompararFilas(fila, filas[desde], res, gOrden);
                    // Only -1 stops the scan. This relies on CompararFilas_Orden returning exactly
                    // -1, 0 or 1, which holds for Nullable.Compare on DateTime, int, double and
                    // bool values. String.Compare is only guaranteed to return a negative number,
                    // not exactly -1.
                    if (compare == -1)
                    {
                        stop = true;
                    }
                    else
                    {
                        desde++;
                    }
                }
                // filas and res.Filas are the same list, so inserting at desde places the row
                // exactly where the scan stopped.
                res.Filas.Insert(desde, fila);
            }
            else
            {
                res.Filas.Add(fila);
            }
        }
        private void AddFacturaInMonitor(List<OdbcDataReader> pReader, ref MonitorContract res, ConnectionUtils.ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal, string pCodMonitor)
        {
            try
            {
                // Builds one Fila from the current row of the first reader in pReader. Every
                // caller passes a list holding only the shared reader, already positioned on the
                // row.
                Fila fila = new Fila();

                OdbcDataReader firstReader = pReader.FirstOrDefault();
                // The trimmed fecha, tipodoc and numero identify the document for the calculation
                // of virtual fields.
                var fecha = Convert.ToString(firstReader["fecha"]).TrimEnd();
                var tipodoc = Convert.ToString(firstReader["tipodoc"]).TrimEnd();
                var numero = Convert.ToString(firstReader["numero"]).TrimEnd();

                List<FacturaContract> resValoresCalculados = null;
                // Calculated values are requested only when the monitor needs them. The
                // CalculoVirtualDotNet instance is created once and reused for later rows and
                // later calls, and gCantidadIni is copied into it only when it is created.
                if (this.requiereCampoCalculado)
                {
                    if (this.virtualDotNet == null)
                    {
                        this.virtualDotNet = new CalculoVirtualDotNet(this._connectionString);
                        this.virtualDotNet.gCantidadIni = this.gCantidadIni;
                    }
                    resValoresCalculados = this.virtualDotNet.GetFacturaContract(fecha, tipodoc, numero, pConnectionClass, pReader, Utils.Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pEmpresa), pEsLocal);
                }

                String tipoDatoTmp = String.Empty;
                // Value throws InvalidOperationException if fecha does not come back as a date.
                fila.Fecha = this.GetCampoFromFacturaODataRow(firstReader, null, "fecha", pConnectionClass.OdbcConn, out tipoDatoTmp).ValorDateTime.Value;
                fila.TipoDoc = this.GetCampoFromFacturaODataRow(firstReader, null, "tipodoc", pConnectionClass.OdbcConn, out tipoDatoTmp).ValorStr;
                // numero is taken as an integer when ValorInt is set, and otherwise from
                // ValorDouble. If neither is set, ValorDouble.Value throws.
                fila.Numero = this.GetCampoFromFacturaODataRow(firstReader, null, "numero", pConnectionClass.OdbcConn, out tipoDatoTmp).ValorInt.HasValue
                    ? this.GetCampoFromFacturaODataRow(firstReader, null, "numero", pConnectionClass.OdbcConn, out tipoDatoTmp).ValorInt.Value
                    : this.GetCampoFromFacturaODataRow(firstReader, null, "numero", pConnectionClass.OdbcConn, out tipoDatoTmp).ValorDouble.Value;

                List<Campo> datos = new List<Campo>();
                // Each header with a name yields at most one Campo. The Campo is tagged with the
                // header's idColumna so that the comparison code can find it by id.
                foreach (Header item in res.Cabezal)
                {
                    string nombrecolumna = item.NombreColumna;
                    int idColumna = item.idColumna;
                    if (string.IsNullOrEmpty(nombrecolumna)) continue;

                    if (!item.llamarRutina)
                    {
                        tipoDatoTmp = String.Empty;
                        // A plain column is read from the database row. When calculated values
                        // exist, the first returned FacturaContract is also offered as a source.
                        // tipoDatoTmp receives the type name that the sort switch later relies on.
                        Campo campoTmp = this.GetCampoFromFacturaODataRow(firstReader, resValoresCalculados != null ? resValoresCalculados.FirstOrDefault() : null, nombrecolumna, pConnectionClass.OdbcConn, out tipoDatoTmp);
                        campoTmp.idColumna = idColumna;
                        datos.Add(campoTmp);

                        // Column types are taken from the first row added whose value is not
                        // null. Later rows are assumed to have the same types.
                        if (res.Filas.Count == 0 || item.TipoColumna == typeof(DBNull).Name)
                        {
                            item.TipoColumna = tipoDatoTmp;
                        }
                    }
                    else
                    {
                        // The document, invoice and system parameters are loaded lazily into
                        // fields and then reused for every later row of this and later calls.
                        if (gDalFac == null)
                        {
                            gDalFac = new DALFactura();
                        }
                        // gTablaParamDoc caches the parameters per document type, so GetParamDoc
                        // runs once for each tipodoc seen.
                        if (!gTablaParamDoc.Contains(tipodoc))
                        {
                            gDalFac.GetParamDoc(tipodoc, pConnectionClass, gTablaParamDoc, pEmpresa, pEsLocal);
                        }
                        gParamDoc = (DBClases.DBParamDoc) gTablaParamDoc[tipodoc];

                        if (gParamFac == null)
                        {
                            gParamFac = gDalFac.GetParamFac(pConnectionClass, pEmpresa, pEsLocal);
                        }
                        if (gParamSis == null) 
                        {
                            gParamSis = ConnectionUtils.BufferPSIG.Instance(pEsLocal, true).GetParamSys(pConnectionClass, pEmpresa);
                        }
                        // The assemblies that hold the load routines are cached per database
                        // source name, in lowercase, for the company.
                        string key = Utils.Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pEmpresa).ToLowerInvariant();

                        if (!gOrigenRutinaCliente.ContainsKey(key))
                        {
                            try
                            {
                                // A failure to load the client assembly is only traced. The column
                                // then goes on with the standard assembly if one is present for
                                // the key.
                                Utils.Util.CargarAssmeblyCliente(key, gOrigenRutinaCliente, res.rutinaCarga);
                            }
                            catch (Exception)
                            {
                                Utils.Util.Tracear("Error: Assembly de rutinas cliente de carga de monitor no cargado", false);
                            }

                        }

                        if (!gOrigenRutinaEstandar.ContainsKey(key))
                        {
                            // A failure here is not caught locally. It reaches the outer catch and
                            // aborts the whole load.
                            Utils.Util.CargarAssemblyEstandar(key, gOrigenRutinaEstandar, res.rutinaCarga);
                        }

                        // The routine receives these arguments by position, so their order
                        // matters: paramDoc, paramSis, paramFac, the reader, the row's Campo list,
                        // the monitor, the connection and the monitor code. datos is the same list
                        // that is being built for this row, so anything the routine adds to it
                        // becomes part of the Fila.
                        List<Object> listaParam = new List<Object>();  
                        listaParam.Add(gParamDoc);
                        listaParam.Add(gParamSis);
                        listaParam.Add(gParamFac);
                        listaParam.Add(firstReader);
                        listaParam.Add(datos);
                        listaParam.Add(res);
                        listaParam.Add(pConnectionClass);
                        listaParam.Add(pCodMonitor);
                    
                        // When a client assembly exists, the standard one must also be loaded,
                        // because the routine is looked up first in the client object and then in
                        // the standard one. When rutinaCarga is empty, nothing is called in either
                        // branch.
                        if (gOrigenRutinaCliente.ContainsKey(key))
                        {
                            var c = gOrigenRutinaCliente[key];
                            Type t = c.GetType();

                            //Buscar Rutina
                            if (!String.IsNullOrEmpty(res.rutinaCarga))
                            {
                                if (gOrigenRutinaEstandar.ContainsKey(key))
                                {
                                    object oet = gOrigenRutinaEstandar[key];
                                    Type tet = oet.GetType();
                                    //Ejecutar Rutina (Nueva Logica) busca primero en cliente y luego en estandar si es q no se encontro rutina en el origen del cliente
                                    System.Object rtm = Utils.Util.EjecutarRutinaCliente(c, t, listaParam, res.rutinaCarga, true, oet, tet);
                                }
                                else
                                {
                                    Utils.Util.Tracear("Error: Assembly de rutinas estandar de carga de monitor no cargado", false);
                                    // Throwing here ends the whole monitor load through the outer
                                    // catch.
                                    throw new Exception("Error: Assembly de rutinas estandar de carga de monitor no cargado");
                                }
                            }
                            
                        }
                        else if (gOrigenRutinaEstandar.ContainsKey(key))
                        {
                            System.Object rtm = "";

                            //Buscar Rutina
                            if (!String.IsNullOrEmpty(res.rutinaCarga))
                            {
                                object oet = gOrigenRutinaEstandar[key];
                                Type tet = oet.GetType();
                                //Ejecutar Rutina Estandar (Nueva Logica)
                                rtm = Utils.Util.EjecutarRutinaEstandarMonitorCarga(oet, tet, listaParam, res.rutinaCarga);
                            }
                        }
                        else
                        {
                            // No llamo rutina por nada asi que dejo la columna null.
                            Campo campoTmp = new Campo();
                            // With no assembly available, the column still receives a Campo with
                            // only its id set, so later lookups by idColumna find an entry holding
                            // empty values.
                            campoTmp.idColumna = idColumna;
                            datos.Add(campoTmp);
                        }
                        
                    }
                }
                fila.Datos = datos;
                // The finished row goes through AddFila so that res.Filas stays ordered by gOrden
                // after every insert.
                AddFila(fila, ref res);
            }
            catch (Exception ex)
            {
                // Every error is traced before it propagates to the caller.
                Utils.Util.Tracear(ex, false);
                throw ex;
            }
         }
        private string AgregarFiltros(string pQuery, string pCliente, string pVendedor, DateTime? pFechaDesde, DateTime? pFechaHasta,
            string pNumDatoAux, string pDatoAux, string pMoneda, string pFormapago, XmlNodeList pCumplido, ref OdbcCommand pCommand, DALDataObject.TipoBD pTipoBaseDatos)
        {
            // The position of the first lowercase "order" in the query decides where the filters
            // are inserted. When it is absent, the filters are appended to the end.
            int indexOrderBy = pQuery.IndexOf("order");
            string cadena = "";
            UtilQueries utilQuery = new UtilQueries();

            // Each call returns condition text on facturas_cabezal and receives pCommand. ODBC
            // parameters are positional, so the order of these calls (cliente, vendedor, datoaux,
            // moneda, formapago, cumplido, then the dates) must match the order in which the
            // conditions are joined below.
            string strCliente = Utils.Util.ParseStrToStrFiltro(pCliente, "facturas_cabezal", "cliente", typeof(string), pCommand, pTipoBaseDatos);
            string strVendedor = Utils.Util.ParseStrToStrFiltro(pVendedor, "facturas_cabezal", "vendedor", typeof(string), pCommand, pTipoBaseDatos);
            string strDatoAux = "";
            if (!String.IsNullOrEmpty(pDatoAux))
            {
                // For the auxiliary datum, pNumDatoAux supplies the column name and pDatoAux
                // supplies the value.
                strDatoAux = Utils.Util.ParseStrToStrFiltro(pDatoAux, "facturas_cabezal", pNumDatoAux, typeof(string), pCommand, pTipoBaseDatos);
            }

            string strMoneda = Utils.Util.ParseStrToStrFiltro(pMoneda, "facturas_cabezal", "moneda", typeof(string), pCommand, pTipoBaseDatos);
            string strFormaPago = Utils.Util.ParseStrToStrFiltro(pFormapago, "facturas_cabezal", "formapago", typeof(string), pCommand, pTipoBaseDatos);
            string strCumplido = "";
            if (pCumplido != null)
            {
                // Each XML child gives a column through its node name and a value through its
                // inner text. The conditions are joined with OR, so a document meets the filter if
                // any one of them holds.
                foreach (XmlNode i in pCumplido)
                {
                    string cad1Cumplido = Utils.Util.ParseStrToStrFiltro(i.InnerText, "facturas_cabezal", i.Name, typeof(string), pCommand, pTipoBaseDatos);
                    strCumplido += cad1Cumplido + " OR";
                }
            }
            if (!String.IsNullOrEmpty(strCumplido))
            {
                // Removes the trailing " OR" of three characters. For example, "a OR b OR" becomes
                // "a OR b".
                strCumplido = strCumplido.Remove(strCumplido.Length - 3);
            }

            if (!String.IsNullOrEmpty(strCumplido))
            {
                // The parentheses keep the ORs from mixing with the ANDs that join the other
                // filters.
                strCumplido = "(" + strCumplido + ")";
            }


            ParamValue desde = null;
            if (pFechaDesde != null)
            {
                // The date bounds are sent as parameters holding only the date part, so a time of
                // day passed in becomes midnight.
                desde = new ParamValue() { Name = "fecha", StrValue = "?", Tipo = typeof(int), Value = "?" };
                var param = new OdbcParameter("@fechaDesde", OdbcType.DateTime);
                param.Value = ((DateTime)pFechaDesde).Date;
                pCommand.Parameters.Add(param);
            }

            ParamValue hasta = null;
            if (pFechaHasta != null)
            {
                hasta = new ParamValue() { Name = "fecha", StrValue = "?", Tipo = typeof(int), Value = "?" };
                var param = new OdbcParameter("@fechaHasta", OdbcType.DateTime);
                param.Value = ((DateTime)pFechaHasta).Date;
                pCommand.Parameters.Add(param);
            }
            // Builds the fecha range text from whichever of the two bounds is present.
            string fecha = utilQuery.ConcatDesdeHastaWithAnd("facturas_cabezal", desde, hasta);

            // The conditions are ANDed in a fixed order that matches the order of the parameters
            // added above.
            if (String.IsNullOrEmpty(utilQuery.ConcatStrWithAnd(strCliente, strVendedor)))
            {
                cadena = "";
            }
            else
            {
                cadena = " " + utilQuery.ConcatStrWithAnd(strCliente, strVendedor) + " ";
            }
            if (String.IsNullOrEmpty(cadena))
            {
                cadena = " " + strDatoAux + " ";
            }
            else
            {
                cadena = " " + utilQuery.ConcatStrWithAnd(cadena, strDatoAux) + " ";
            }
            if (String.IsNullOrEmpty(cadena))
            {
                cadena = " " + strDatoAux + " ";
            }
            else
            {
                cadena = " " + utilQuery.ConcatStrWithAnd(cadena, strMoneda) + " ";
            }
            if (String.IsNullOrEmpty(cadena))
            {
                cadena = " " + strDatoAux + " ";
            }
            else
            {
                cadena = " " + utilQuery.ConcatStrWithAnd(cadena, strFormaPago) + " ";
            }
            if (String.IsNullOrEmpty(cadena))
            {
                cadena = " " + strDatoAux + " ";
            }
            else
            {
                cadena = " " + utilQuery.ConcatStrWithAnd(cadena, strCumplido) + " ";
            }
            cadena = utilQuery.ConcatStrWithAnd(cadena, fecha);

            // If nothing but spaces remains, the query is returned unchanged.
            if (!cadena.Replace(" ", String.Empty).Equals(""))
            {
                // The choice between WHERE and AND depends on whether the query already contains
                // "where" or "WHERE" anywhere in its text.
                if (pQuery.IndexOf("where") == -1 && pQuery.IndexOf("WHERE") == -1)
                {
                    cadena = " WHERE " + cadena;
                }
                else
                {
                    cadena = " AND " + cadena;
                }

                if (indexOrderBy == -1)
                {
                    pQuery = pQuery + cadena + " ";
                }
                else
                {
                    // Inserting before the ORDER BY keeps the filters inside the WHERE clause and
                    // ahead of the sort.
                    pQuery = pQuery.Insert(indexOrderBy, cadena + " ");
                }
            }

            return pQuery;
        }

        private void GetColumnasAMostrar(string pCodMoni, ref List<String> pProyeccionQuery, ref List<string> pNombresColumnas, ConnectionUtils.ConnectionClass pConnectionClass)
        {   
            // Each monitor starts with no sort after loading and no calculated column.
            gOrden.Clear();
            requiereCampoCalculado = false;
            List<string> camposCalcEnRutina = new List<string>();
            List<string> resOrdenado = new List<string>();

            pProyeccionQuery = new List<string>();
            // fecha, tipodoc and numero always lead the projection because AddFacturaInMonitor
            // reads them from every row.
            pProyeccionQuery.Add("facturas_cabezal.fecha");
            pProyeccionQuery.Add("facturas_cabezal.tipodoc");
            pProyeccionQuery.Add("facturas_cabezal.numero");
            resOrdenado = ItemPosicion_Monitor(pCodMoni, ref pProyeccionQuery, ref camposCalcEnRutina, pConnectionClass);
            int contador = 0;
            foreach (string item in resOrdenado)
            {
                // idColumna is the 0-based place of the header in item order. The Campo values of
                // each row are tagged with it.
                Header header = new Header() { NombreColumna = item, idColumna = contador, devolver= true };
                // Column names starting with "columna" are not read from the query.
                // AddFacturaInMonitor fills them by calling a load routine.
                if (item.StartsWith("columna")) 
                { 
                    header.llamarRutina = true; 
                }
                res.Cabezal.Add(header);
                contador++;
            }
        }

        private string GetQueryMonitor(string pCodMoni, List<string> pNombresColumnas, List<string> pProyeccionQuery, ref OdbcCommand pCommand, ConnectionUtils.ConnectionClass pConnectionClass, string pFiltrosXML)
        {
            string query = "";
            // The fast path builds a query with joins over the projected columns. When calculated
            // fields are needed, the query instead selects whole, distinct rows of
            // facturas_cabezal so that the calculation has every field.
            bool rapida = !this.requiereCampoCalculado;
            if (rapida) //Fastest
            {
                query = this.AgregarJoinQuery(pNombresColumnas, pProyeccionQuery);
            }
            else //Slow
            {
                query = "SELECT DISTINCT facturas_cabezal.* FROM facturas_cabezal";
            }
            
            // The monitor's own parameters and the XML filters are applied here, and they can add
            // parameters to pCommand.
            query = this.GetWhereParamMonitor(pCodMoni, ref pCommand, query, pConnectionClass, pFiltrosXML, pProyeccionQuery);
            // A sort level that the projection lacks is known only once the sort is read. Its
            // column is then read from the header's own columns, added to the projected ones.
            if (rapida && this.requiereCampoCalculado)
            {
                // The insert relies on the lowercase text " from facturas_cabezal". If that text
                // is missing, IndexOf returns -1 and Insert throws.
                query = query.Insert(query.IndexOf(" from facturas_cabezal"), ", facturas_cabezal.*");
            }
            return query;
        }

        #endregion

        public PSIGContracts.MonitorContract GetFacturas_Monitor(string pCodMoni, ConnectionUtils.ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal, string pFiltrosXML)
        {
            // Each call replaces this.res, so a previous result held only through the field is
            // discarded.
            this.res = new PSIGContracts.MonitorContract();
            this.res.Filas = new List<Fila>();
            this.res.Cabezal = new List<Header>();
            OdbcCommand command = new OdbcCommand();
            OdbcDataReader reader = null;
            try
            {
                List<string> resProyeccionQuery = new List<string>();
                List<string> resNombresColumnas = new List<string>();
                GetColumnasAMostrar(pCodMoni, ref resProyeccionQuery, ref resNombresColumnas, pConnectionClass);
                command.Connection = pConnectionClass.OdbcConn;
                // With a timeout of int.MaxValue seconds, a long query is in practice never cut
                // off.
                command.CommandTimeout = int.MaxValue;
                string query = this.GetQueryMonitor(pCodMoni, resNombresColumnas, resProyeccionQuery, ref command, pConnectionClass, pFiltrosXML);
                command.CommandText = query;


                reader = command.ExecuteReader();
            
                // One reader is reused for every row. The one-item list only wraps the reader
                // while it is positioned on the current row.
                while (reader.Read())
                {
                    List<OdbcDataReader> listTmp = new List<OdbcDataReader>();
                    listTmp.Add(reader);
                    this.AddFacturaInMonitor(listTmp, ref res, pConnectionClass, pEmpresa, pEsLocal, pCodMoni);
                }

                //ordeno por titulo
                List<int> posiciones = new List<int>();
                // Titles are applied after all rows are loaded and sorted, which is why sorting
                // relies on the item names.
                this.ItemTitulo_Monitor(pCodMoni, ref posiciones, pConnectionClass);

            }
            catch (Exception ex)
            {
                Utils.Util.Tracear(ex, false);
                throw ex;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            // Runs after the reader and the command are disposed, and works only on this.res.
            this.RemoveColumnasANoMostrar();
            return this.res;
        }

        public PSIGContracts.MonitorContract GetFacturas_Monitor(string pCodMoni, Int32 pCantFilas, ConnectionUtils.ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            this.res = new PSIGContracts.MonitorContract();
            this.res.Filas = new List<Fila>();
            this.res.Cabezal = new List<Header>();
            OdbcCommand command = new OdbcCommand();
            OdbcDataReader reader = null;
            try
            {
                List<string> resProyeccionQuery = new List<string>();
                List<string> resNombresColumnas = new List<string>();
                GetColumnasAMostrar(pCodMoni, ref resProyeccionQuery, ref resNombresColumnas, pConnectionClass);
                command.Connection = pConnectionClass.OdbcConn;
                command.CommandTimeout = int.MaxValue;
                string query = this.GetQueryMonitor(pCodMoni, resNombresColumnas, resProyeccionQuery, ref command, pConnectionClass, "");
                command.CommandText = query;

                reader = command.ExecuteReader();

                // Read is evaluated before the count check, so the loop stops after pCantFilas
                // rows and never adds more. A value of 0 or less adds no rows. The rows kept are
                // the first ones the query returns, and they are sorted only among themselves.
                for (int i = 0; reader.Read() && i < pCantFilas; i++)
                {
                    List<OdbcDataReader> listTmp = new List<OdbcDataReader>();
                    listTmp.Add(reader);
                    this.AddFacturaInMonitor(listTmp, ref res, pConnectionClass, pEmpresa, pEsLocal, pCodMoni);
                }

                //ordeno por titulo
                List<int> posiciones = new List<int>();
                this.ItemTitulo_Monitor(pCodMoni, ref posiciones, pConnectionClass);
            }
            catch (Exception ex)
            {
                // In this overload, errors propagate without being traced.
                throw ex;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
                command.Dispose();
            }
            this.RemoveColumnasANoMostrar();
            return this.res;
        }

        public PSIGContracts.MonitorContract GetMonitor_ClienteFecha(string pCodMoni, string pCliente, string pVendedor, DateTime? pFechaDesde, DateTime? pFechaHasta, ConnectionUtils.ConnectionClass pConnectionClass, string pEmpresa, bool pEslocal)
        {
            this.res = new PSIGContracts.MonitorContract();
            this.res.Filas = new List<Fila>();
            this.res.Cabezal = new List<Header>();
            OdbcCommand command = new OdbcCommand();

            List<string> resProyeccionQuery = new List<string>();
            List<string> resNombresColumnas = new List<string>();
            GetColumnasAMostrar(pCodMoni, ref resProyeccionQuery, ref resNombresColumnas, pConnectionClass);
            command.Connection = pConnectionClass.OdbcConn;
            command.CommandTimeout = int.MaxValue;
            string query = this.GetQueryMonitor(pCodMoni, resNombresColumnas, resProyeccionQuery, ref command, pConnectionClass, "");
            
            // The filters are added after GetQueryMonitor, so their parameters follow any that
            // GetWhereParamMonitor already placed on the command. Only cliente, vendedor and the
            // date range apply here.
            query = AgregarFiltros(query, pCliente, pVendedor, pFechaDesde, pFechaHasta, null, null, null, null, null, ref command, pConnectionClass.TipoBaseDatos);
            // The final query text is traced before it runs.
            Utils.Util.Tracear(query, false);
            command.CommandText = query;
            OdbcDataReader reader = command.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    List<OdbcDataReader> listTmp = new List<OdbcDataReader>();
                    listTmp.Add(reader);
                    this.AddFacturaInMonitor(listTmp, ref res, pConnectionClass, pEmpresa, pEslocal, pCodMoni);
                }
            }
            finally
            {
                reader.Dispose();
                command.Dispose();
            }

            //ordeno por titulo
            List<int> posiciones = new List<int>();
            this.ItemTitulo_Monitor(pCodMoni, ref posiciones, pConnectionClass);

            this.RemoveColumnasANoMostrar();
            return this.res;
        }

        public List<PSIGContracts.FacturaContract> GetMonitorTransaccionesContratoViejo(string pFiltros, ConnectionUtils.ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            List<FacturaContract> listRet = new List<FacturaContract>();

            XmlDocument xmlDoc = new XmlDocument();
            // With a null resolver, parsing the filter XML fetches no external resources.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(pFiltros);
            DALFactura dalFac = new DALFactura();

            //Recupero la lista de los documentos cabezal.
            List<DBFacturas_Cabezal> DBFacturasCabezal = this.GetFacturasCabezal(pFiltros, pConnectionClass, xmlDoc, dalFac, pEmpresa, pEsLocal);

            // The calculation helper is created only when there are documents to process, and it
            // is reused afterwards.
            if (DBFacturasCabezal.Count > 0)
            {
                if (this.virtualDotNet == null)
                {
                    this.virtualDotNet = new CalculoVirtualDotNet(this._connectionString);
                    this.virtualDotNet.gCantidadIni = this.gCantidadIni;
                }
            }

            //Recupero el contrato de cada cabezal

            foreach (DBFacturas_Cabezal cabezal in DBFacturasCabezal)
            {
                // The cabezal is stored on the shared helper before CargarDatosACabezal, which
                // reads it, so this assignment has to come first. A null Tipomdlin is passed as an
                // empty string.
                this.virtualDotNet.gDBFacturasCabezal  = cabezal;
                FacturaContract tmp = this.virtualDotNet.CargarDatosACabezal(pConnectionClass, dalFac, pEmpresa, this.virtualDotNet.gDBFacturasCabezal.Tipomdlin != null ? this.virtualDotNet.gDBFacturasCabezal.Tipomdlin.Value : "", pEsLocal);

                // TotalAPagar holds either "min:max", an inclusive range, or a single exact value.
                // For example, "100:250" keeps totals from 100 to 250, while "150" keeps only a
                // total of exactly 150. A non-numeric value throws FormatException.
                if (xmlDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/TotalAPagar") != null)
                {
                    string datos = xmlDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/TotalAPagar").InnerText;
                    if (((datos.Contains(":") && tmp.TotalAPagar >= Convert.ToDouble(datos.Split(':')[0])) && tmp.TotalAPagar <= Convert.ToDouble(datos.Split(':')[1])) || (!datos.Contains(":") && tmp.TotalAPagar == Convert.ToDouble(datos)))
                    {
                        listRet.Add(tmp);
                    }
                }
                else
                {
                    // Without a TotalAPagar filter, every document is returned.
                    listRet.Add(tmp);
                }
            }
            return listRet;
        }

        public List<PSIGContracts.TransaccionContract> GetMonitorTransacciones(string pFiltros, ConnectionUtils.ConnectionClass pConnectionClass, 
            string pEmpresa, bool pEsLocal)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(pFiltros);
            DALFactura dalFac = new DALFactura();

            //Recupero la lista de los documentos cabezal.
            List<DBFacturas_Cabezal> DBFacturasCabezal = this.GetFacturasCabezal(pFiltros, pConnectionClass, xmlDoc, dalFac, pEmpresa, pEsLocal);

            // The headers found by the filters are expanded into complete transactions.
            return this.GetFacturasCompletas(DBFacturasCabezal, pConnectionClass, xmlDoc, dalFac, pEmpresa, pEsLocal);
        }
        public List<PSIGContracts.PKTransaccionContract> GetMonitorPKTransacciones(string pFiltros, ConnectionUtils.ConnectionClass pConnectionClass,
            string pEmpresa, bool pEsLocal)
        {
            // This local list shadows the monitor field res.
            List<PSIGContracts.PKTransaccionContract> res = new  List<PSIGContracts.PKTransaccionContract>();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(pFiltros);
            DALFactura dalFac = new DALFactura();

            //Recupero la lista de los documentos cabezal.
            List<DBFacturas_Cabezal> DBFacturasCabezal = this.GetFacturasCabezal(pFiltros, pConnectionClass, xmlDoc, dalFac, pEmpresa, pEsLocal);

            // Complete transactions are built and then reduced to their key fields: Fecha, TipoDoc
            // and Numero.
            foreach (TransaccionContract tmp in this.GetFacturasCompletas(DBFacturasCabezal, pConnectionClass, xmlDoc, dalFac, pEmpresa, pEsLocal))
            {
                PKTransaccionContract item = new PKTransaccionContract();
                item.Fecha = tmp.Fecha;
                item.TipoDoc = tmp.TipoDoc;
                item.Numero = tmp.Numero;
                res.Add(item);
            }

            return res;
        }
    }
}
