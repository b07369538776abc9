/*
 * Builds the cell values of a factura monitor grid and the range filter used to select its rows.
 * GetWhereFiltroDatoAux turns a fixed-width string of bounds into AND-joined desde/hasta
 * conditions, adding date parameters to the caller's command as it goes. The two
 * GetCampoFromFacturaODataRow overloads dispatch on the column label and compute one Campo per
 * cell. The value comes from a DataRow, an OdbcDataReader or a FacturaContract, or from extra
 * queries run on the caller's open ODBC connection through the Consulto* helpers and
 * GetDescripcion. GetDescripcion and GetColumnasGrabacion cache their results in instance fields,
 * and RemoveColumnasANoMostrar prunes hidden columns from the shared result res after it has been
 * filled.
 */
namespace DotNet
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Odbc;
    using System.Data.OleDb;
    using System.Linq;
    using System.Reflection;
    using UtilQuery;
    using Utils;
    using DALDataObject;

    public partial class MonitorDotNet : TablasDotNet
    {
        /// <summary>
        /// Adds to pWhere one range condition per pair of bounds packed in pDatoAux. Text bounds
        /// become ParamValues only, while each date bound also adds an OdbcParameter to
        /// pCommandFacturas, so the caller must use this command with the returned text.
        /// </summary>
        private string GetWhereFiltroDatoAux(string pDatoAux, bool pFecha, ref OdbcCommand pCommandFacturas, string pWhere, UtilQueries pUtilQuery, ConnectionUtils.ConnectionClass pConnectionClass)
        {
            string whereResult = pWhere;           
            // A null pDatoAux returns pWhere unchanged and adds no parameter.
            if (pDatoAux != null)
            {
                List<string> listDatosAux;
                // Text bounds are 6 characters wide for ODBC and Excel sources and 12 for the
                // others. Integer division drops any remainder: a 14-character ODBC string gives
                // two chunks, and its last 2 characters are ignored.
                if (!pFecha)
                {
                    if (pConnectionClass.TipoBaseDatos == TipoBD.ODBC || pConnectionClass.TipoBaseDatos == TipoBD.Excel)
                        listDatosAux = Enumerable.Range(0, pDatoAux.Length / 6).Select(i => pDatoAux.Substring(i * 6, 6)).ToList();
                    else
                        listDatosAux = Enumerable.Range(0, pDatoAux.Length / 12).Select(i => pDatoAux.Substring(i * 12, 12)).ToList();
                }
                else
                    listDatosAux = Enumerable.Range(0, pDatoAux.Length / 8).Select(i => pDatoAux.Substring(i * 8, 8)).ToList();

                // i1 counts every chunk, skipped ones included, so a chunk's position alone makes
                // it a lower or an upper bound.
                int i1 = 0;
                UtilQuery.ParamValue paramDesde = null;
                UtilQuery.ParamValue paramHasta = null;
                foreach (string datoAux in listDatosAux)
                {
                    // A blank or whitespace-only chunk sets no bound, but it still takes its place
                    // in the pair and can close it.
                    if (!String.IsNullOrEmpty(datoAux) && !String.IsNullOrWhiteSpace(datoAux))
                    {
                        // A text chunk made only of 'z' characters, such as "zzzzzz", sets no
                        // bound, and neither do the date chunks 01010001 and 31129999. That side
                        // of the range is left null.
                        if ((!pFecha && datoAux.Replace("z", String.Empty).Length > 0) || (pFecha && !(datoAux.Equals("01010001") || datoAux.Equals("31129999"))))
                        {
                            // Even positions are lower bounds and odd positions are upper bounds.
                            // The pair number is i1/2+1, so chunks 0 and 1 form pair 1 and chunks
                            // 2 and 3 form pair 2.
                            if (i1 % 2 == 0)
                            {
                                if (!pFecha)
                                {
                                    // Both bounds of a text pair use the same name, sdatoauxN, and
                                    // carry the chunk text unchanged as their value.
                                    paramDesde = new UtilQuery.ParamValue() { Name = "sdatoaux" + (i1 / 2 + 1).ToString(), StrValue = datoAux, Tipo = typeof(String), Value = datoAux };
                                }
                                else
                                {
                                    // The chunk goes through Convert.ToInt32, then
                                    // UtilStr.FromDateIntToString, then DateTime.Parse. A chunk
                                    // with non-digit characters makes Convert.ToInt32 throw a
                                    // FormatException.
                                    DateTime d = DateTime.Parse(UtilStr.FromDateIntToString(Convert.ToInt32(datoAux), false));
                                    string nombreParam = "fdatoaux" + (i1 / 2 + 1).ToString();
                                    paramDesde = new UtilQuery.ParamValue() { Name = nombreParam, StrValue = "?", Tipo = typeof(Int32), Value = d };
                                    // ODBC binds ? markers by position, not by name. The order in
                                    // which these parameters are added must therefore match the
                                    // order of the markers in the final command text.
                                    OdbcParameter param = new OdbcParameter("@" + nombreParam, OdbcType.DateTime) { Value = d };
                                    pCommandFacturas.Parameters.Add(param);
                                }
                            }
                            else
                            {
                                if (!pFecha)
                                {
                                    paramHasta = new UtilQuery.ParamValue() { Name = "sdatoaux" + (i1 / 2 + 1).ToString(), StrValue = datoAux, Tipo = typeof(String), Value = datoAux };
                                }
                                else
                                {
                                    DateTime d = DateTime.Parse(UtilStr.FromDateIntToString(Convert.ToInt32(datoAux), false));
                                    string nombreParam = "fdatoaux" + (i1 / 2 + 1).ToString();
                                    paramHasta = new UtilQuery.ParamValue() { Name = nombreParam, StrValue = "?", Tipo = typeof(Int32), Value = d };
                                    OdbcParameter param = new OdbcParameter("@" + nombreParam, OdbcType.DateTime) { Value = d };
                                    pCommandFacturas.Parameters.Add(param);
                                }
                            }
                        }
                    }
                    // A pair is closed after each odd position: with four chunks, after chunks 1
                    // and 3. With an odd number of chunks, the last lower bound is never written
                    // into the filter.
                    if (i1 > 0 && i1 % 2 != 0)
                    {
                        // When both bounds of a pair were skipped, nothing is added. When only one
                        // is set, ConcatDesdeHastaWithAnd receives null for the other.
                        if (paramDesde != null || paramHasta != null)
                        {
                            whereResult = pUtilQuery.ConcatStrWithAnd(whereResult, pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramDesde, paramHasta));
                            // The bounds are reset so that a value from one pair cannot carry into
                            // the next.
                            paramDesde = null;
                            paramHasta = null;
                        }
                    }
                    i1++;
                }
            }
            return whereResult;
        }

        /// <summary>
        /// Computes one cell from a DataRow, or from factura when it is not null, for the column
        /// label columna. The row must always contain fecha, tipodoc and numero, because they are
        /// read before any branch is chosen.
        /// </summary>
        private PSIGContracts.Campo GetCampoFromFacturaODataRow(DataRow dr, PSIGContracts.FacturaContract factura, string columna, OdbcConnection odbcConn, out string tipo)
        {
            string fecha = Convert.ToString(dr["fecha"]).TrimEnd();
            string tipodoc = Convert.ToString(dr["tipodoc"]).TrimEnd();
            string numero = Convert.ToString(dr["numero"]).TrimEnd();

            PSIGContracts.Campo campo = new PSIGContracts.Campo();
            // These defaults are returned when no branch sets anything, for example when an
            // authorization query finds no row: ValorStr is "" and tipo is "String".
            campo.ValorStr = "";
            tipo = typeof(String).Name;
            if (columna == "estadoMAX")
            {
                // The status is four slots joined together. A printed, accounted, not annulled
                // factura with no stock and cumplido "P" gives "I" + "C" + "-" + " PC" = "IC- PC".
                string estado1 = "-", estado2 = "-", estado3 = "-", estado4 = "";
                if (factura == null)
                {
                    // es mejor pasarlo por data row si la factura es nula
                    UtilDAL utilDal = new UtilDAL();
                    bool Impresa = utilDal.FromStringToBool(Convert.ToString(dr["impresa"]).TrimEnd());
                    bool Anulada = utilDal.FromStringToBool(Convert.ToString(dr["anulada"]).TrimEnd());
                    bool Contabilizada = utilDal.FromStringToBool(Convert.ToString(dr["contabilizada"]).TrimEnd());
                    bool Stock = utilDal.FromStringToBool(Convert.ToString(dr["stock"]).TrimEnd());

                    if (Impresa)
                        estado1 = "I";
                    // Anulada replaces the "I" of Impresa with "A" and skips the Contabilizada and
                    // Stock checks, so slot 2 stays "-".
                    if (Anulada)
                    {
                        estado1 = "A";
                        // For an annulled factura, the third slot holds a NUL character rather
                        // than "-".
                        estado3 = "\0";
                    }
                    else
                    {
                        if (Contabilizada)
                            estado2 = "C";
                        if (Stock)
                            estado3 = "S";
                    }
                    // An empty cumplido gives " NC", "P" gives " PC" and "X" gives " TC". Any
                    // other value leaves the fourth slot empty.
                    string cumplido = Convert.ToString(dr["cumplido"]).TrimEnd();
                    if (String.IsNullOrEmpty(cumplido))
                        estado4 = " NC";
                    if (cumplido == "P")
                        estado4 = " PC";
                    if (cumplido == "X")
                        estado4 = " TC";
                }
                else
                {
                    if (factura.Impresa)
                        estado1 = "I";
                    if (factura.Anulada)
                    {
                        estado1 = "A";
                        estado3 = "\0";
                    }
                    else
                    {
                        if (factura.Contabilizada)
                            estado2 = "C";
                        if (factura.Stock)
                            estado3 = "S";
                    }
                    // The object path reads a boolean, so it only gives " TC" or " PC", never "
                    // NC".
                    if (factura.Cumplido)
                    {
                        estado4 = " TC";
                    }
                    else
                        estado4 = " PC";
                }
                campo.ValorStr = estado1 + estado2 + estado3 + estado4;
                tipo = typeof(String).Name;
            }
            else if (columna == "Tope Credito" || columna == "Stock" || columna == "D. relacionado" || columna == "Tipo Documento")
            {
                // The four ? markers are bound in the order the parameters are added below: fecha,
                // tipodoc, numero, descripcion.
                string sqlText = "SELECT * FROM facturas_autoriza where fecha=? AND tipodoc=? AND numero=? AND descripcion=?";
                OdbcCommand comm = new OdbcCommand(sqlText, odbcConn);
                OdbcParameter odbcPar = new OdbcParameter("@fecha", OdbcType.DateTime);
                DateTime fdatetime;
                // A fecha that does not parse is replaced by today's date, so the query still
                // runs.
                if (DateTime.TryParse(fecha, out fdatetime))
                    odbcPar.Value = fdatetime;
                else
                    odbcPar.Value = DateTime.Today;
                comm.Parameters.Add(odbcPar);
                comm.Parameters.Add(new OdbcParameter("@tipodoc", OdbcType.VarChar) { Value = tipodoc });
                comm.Parameters.Add(new OdbcParameter("@numero", OdbcType.VarChar) { Value = numero });
                comm.Parameters.Add(new OdbcParameter("@descripcion", OdbcType.VarChar) { Value = columna });
                OdbcDataAdapter da = new OdbcDataAdapter(sqlText, odbcConn);
                da.SelectCommand = comm;
                DataSet ds = new DataSet();
                comm.CommandText = sqlText;
                da.Fill(ds);
                // Only the first matching row is used, and its usuario becomes the cell text.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    campo.ValorStr = (String)ds.Tables[0].Rows[0]["usuario"];
                    tipo = typeof(String).Name;
                }
                da.Dispose();
                comm.Dispose();
            }
            else if (columna == "descpd")
            {
                // The descpd cell is the column of the same name in the paramdoc row for this
                // tipodoc. When no row is found, the text stays "".
                string sqlText = "SELECT * FROM paramdoc where tipodoc=?";
                OdbcCommand comm = new OdbcCommand(sqlText, odbcConn);
                comm.CommandText = sqlText;
                comm.Connection = odbcConn;
                comm.Parameters.Add(new OdbcParameter("@tipodoc", OdbcType.VarChar) { Value = tipodoc });
                OdbcDataReader odr = comm.ExecuteReader();
                if (odr.Read())
                {
                    campo.ValorStr = odr[columna].ToString().Trim();
                    tipo = typeof(String).Name;
                }
                odr.Dispose();
                comm.Dispose();
            }
            else
            {
                #region Factura Obj null

                // Without a factura object, every value comes from the row's own columns.
                if (factura == null) // Se obtiene del DataRow
                {
                    /* Obtengo el nombre de aquellos que son par clave/nombre desde otra tabla o su descripcion */
                    if (columna.IndexOf("nombre", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Taking "nombre" out of the column name gives the code column. For
                        // example, "nombrecliente" reads column "cliente"; "nombreLocal" reads
                        // "codlocal". That code is then turned into a name.
                        string nombreTrim = Convert.ToString(dr[columna.Replace("nombreLocal", "codlocal").Replace("nombre", "").ToLowerInvariant()]).TrimEnd();

                        // The keyword checks are independent and run in this order: moneda,
                        // vendedor, cliente, local. A label holding several keywords is looked up
                        // for each, and the last match wins. A "nombre" label with none of them
                        // keeps "" with tipo "String".
                        if (columna.IndexOf("moneda", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            campo.ValorStr = GetDescripcion("moneda", nombreTrim, odbcConn);
                        }
                        if (columna.IndexOf("vendedor", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            campo.ValorStr = GetDescripcion("vendedor", nombreTrim, odbcConn);
                        }

                        if (columna.IndexOf("cliente", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            campo.ValorStr = GetDescripcion("cliente", nombreTrim, odbcConn);
                        }
                        if (columna.IndexOf("local", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            campo.ValorStr = GetDescripcion("local", nombreTrim, odbcConn);
                        }
                        tipo = typeof(String).Name;
                    }
                    else
                    {
                        // The runtime type of the stored value decides which typed field is
                        // filled. DBNull and any unlisted type fill only ValorStr, and tipo gets
                        // that type's name, for example "DBNull".
                        Type t = dr[columna].GetType();  /* tipo del campo */
                        campo.ValorStr = Convert.ToString(dr[columna]).TrimEnd();

                        if (t == typeof(Int32))
                        {
                            campo.ValorInt = (Int32)dr[columna];
                        }
                        else if (t == typeof(Double))
                        {
                            campo.ValorDouble = (Double)dr[columna];
                        }
                        else if (t == typeof(DateTime))
                        {
                            campo.ValorDateTime = (DateTime)dr[columna];
                        }
                        else if (t == typeof(Boolean))
                        {
                            campo.ValorBool = (Boolean)dr[columna];
                        }
                        else if (t == typeof(decimal))
                        {
                            campo.ValorDouble = Convert.ToDouble((decimal)dr[columna]);
                        }
                        tipo = t.Name;
                    }
                }
                #endregion
                else
                {
                    #region Factura si objeto
                    /* tipo del campo */
                    if (columna.ToLowerInvariant().Contains("redondeo"))
                    {
                        // The whole label is lowercased before the rename, so "Redondeo" becomes
                        // "tredondeo".
                        columna = columna.ToLowerInvariant().Replace("redondeo", "tredondeo");
                    }
                    string columnaToSearch = columna;
                    // For "nombre" columns, the property searched is the code property, without
                    // "nombre" (CodLocal for nombreLocal). The check below still uses the full
                    // column name.
                    if (columna.IndexOf("nombre", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        columnaToSearch = columna.Replace("nombreLocal", "codlocal").Replace("nombre", string.Empty).ToLowerInvariant();
                    }
                    // The search ignores case. The label, after these renames, must name a public
                    // instance property of the factura, because the next line reads that
                    // property's type.
                    PropertyInfo propiedad = factura.GetType().GetProperty(columnaToSearch,
                      BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    Type t = propiedad.PropertyType;
                    campo.ValorStr = Convert.ToString(propiedad.GetValue(factura, null));

                    // The full label is compared here, not columnaToSearch. A label like
                    // "nombreCliente" normally has no property of that name, so the code read from
                    // the Cliente property is turned into a description below.
                    if (factura.GetType().GetProperties().ToList<PropertyInfo>().Exists(p => String.Equals(p.Name.ToLowerInvariant(), columna.ToLowerInvariant())))
                    {
                        // Only these four types fill a typed field. Any other property type keeps
                        // just its text in ValorStr.
                        if (t == typeof(Int32))
                        {
                            campo.ValorInt = (Int32)propiedad.GetValue(factura, null);
                        }
                        else if (t == typeof(Double))
                        {
                            campo.ValorDouble = (Double)propiedad.GetValue(factura, null);
                        }
                        else if (t == typeof(DateTime))
                        {
                            campo.ValorDateTime = (DateTime)propiedad.GetValue(factura, null);
                        }
                        else if (t == typeof(Boolean))
                        {
                            campo.ValorBool = (Boolean)propiedad.GetValue(factura, null);
                        }
                        tipo = t.Name;
                    }
                    else
                    {
                        /* Obtengo la descripcion de aquellos que son par clave/nombre o que estan en otra tabla */
                        if (columna.IndexOf("nombre", StringComparison.OrdinalIgnoreCase) >= 0)
                        {

                            if (columna.IndexOf("moneda", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                campo.ValorStr = GetDescripcion("moneda", campo.ValorStr, odbcConn);
                            }
                            if (columna.IndexOf("vendedor", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                campo.ValorStr = GetDescripcion("vendedor", campo.ValorStr, odbcConn);
                            }

                            if (columna.IndexOf("cliente", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                campo.ValorStr = GetDescripcion("cliente", campo.ValorStr, odbcConn);
                            }
                            if (columna.IndexOf("local", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                campo.ValorStr = GetDescripcion("local", campo.ValorStr, odbcConn);
                            }
                            tipo = typeof(String).Name;
                        }
                    }
                    #endregion
                }
            }
            return campo;
        }

        /// <summary>
        /// Does the same job as the DataRow overload for a reader positioned on a row, and adds
        /// branches for aux data, detail and link lookups and recorded columns. The branches are
        /// tested in order, and the first match decides the cell.
        /// </summary>
        private PSIGContracts.Campo GetCampoFromFacturaODataRow(OdbcDataReader reader, PSIGContracts.FacturaContract factura, string columna, OdbcConnection odbcConn, out string tipo)
        {
            string fecha = Convert.ToString(reader["fecha"]).TrimEnd();
            string tipodoc = Convert.ToString(reader["tipodoc"]).TrimEnd();
            string numero = Convert.ToString(reader["numero"]).TrimEnd();

            // InicializoCampo sets ValorStr to "", so a branch that finds nothing still returns
            // non-null text.
            PSIGContracts.Campo campo = InicializoCampo();
            string columnaGrabacion;
            tipo = typeof(String).Name;
            // The composed status is built exactly as in the DataRow overload, reading the flags
            // from the reader's columns.
            if (columna == "estadoMAX")
            {
                string estado1 = "-", estado2 = "-", estado3 = "-", estado4 = "";
                if (factura == null)
                {
                    // es mejor pasarlo por data row si la factura es nula
                    UtilDAL utilDal = new UtilDAL();
                    bool Impresa = utilDal.FromStringToBool(Convert.ToString(reader["impresa"]).TrimEnd());
                    bool Anulada = utilDal.FromStringToBool(Convert.ToString(reader["anulada"]).TrimEnd());
                    bool Contabilizada = utilDal.FromStringToBool(Convert.ToString(reader["contabilizada"]).TrimEnd());
                    bool Stock = utilDal.FromStringToBool(Convert.ToString(reader["stock"]).TrimEnd());

                    if (Impresa)
                        estado1 = "I";
                    if (Anulada)
                    {
                        estado1 = "A";
                        estado3 = "\0";
                    }
                    else
                    {
                        if (Contabilizada)
                            estado2 = "C";
                        if (Stock)
                            estado3 = "S";
                    }
                    string cumplido = Convert.ToString(reader["cumplido"]).TrimEnd();
                    if (String.IsNullOrEmpty(cumplido))
                        estado4 = " NC";
                    if (cumplido == "P")
                        estado4 = " PC";
                    if (cumplido == "X")
                        estado4 = " TC";
                }
                else
                {
                    if (factura.Impresa)
                        estado1 = "I";
                    if (factura.Anulada)
                    {
                        estado1 = "A";
                        estado3 = "\0";
                    }
                    else
                    {
                        if (factura.Contabilizada)
                            estado2 = "C";
                        if (factura.Stock)
                            estado3 = "S";
                    }
                    if (factura.Cumplido)
                    {
                        estado4 = " TC";
                    }
                    else
                        estado4 = " PC";
                }
                campo.ValorStr = estado1 + estado2 + estado3 + estado4;
                tipo = typeof(String).Name;
            }
            else if (columna == "Tope Credito" || columna == "Stock" || columna == "D. relacionado" || columna == "Tipo Documento")
            {
                string sqlText = "SELECT * FROM facturas_autoriza where fecha=? AND tipodoc=? AND numero=? AND descripcion=?";
                OdbcCommand comm = new OdbcCommand(sqlText, odbcConn);
                OdbcParameter odbcPar = new OdbcParameter("@fecha", OdbcType.DateTime);
                DateTime fdatetime;
                if (DateTime.TryParse(fecha, out fdatetime))
                    odbcPar.Value = fdatetime;
                else
                    odbcPar.Value = DateTime.Today;
                comm.Parameters.Add(odbcPar);
                comm.Parameters.Add(new OdbcParameter("@tipodoc", OdbcType.VarChar) { Value = tipodoc });
                comm.Parameters.Add(new OdbcParameter("@numero", OdbcType.VarChar) { Value = numero });
                comm.Parameters.Add(new OdbcParameter("@descripcion", OdbcType.VarChar) { Value = columna });
                OdbcDataAdapter da = new OdbcDataAdapter(sqlText, odbcConn);
                da.SelectCommand = comm;
                DataSet ds = new DataSet();
                comm.CommandText = sqlText;
                da.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    campo.ValorStr = (String)ds.Tables[0].Rows[0]["usuario"];
                    tipo = typeof(String).Name;
                }
                da.Dispose();
                comm.Dispose();
            }
            else if (columna == "descpd")
            {
                // The descpd value comes from the paramdoc column of the same name, read through
                // the reader. When no row is found, the text stays "".
                string sqlText = "SELECT * FROM paramdoc where tipodoc=?";
                OdbcCommand comm = new OdbcCommand(sqlText, odbcConn);
                comm.CommandText = sqlText;
                comm.Connection = odbcConn;
                comm.Parameters.Add(new OdbcParameter("@tipodoc", OdbcType.VarChar) { Value = tipodoc });
                OdbcDataAdapter da = new OdbcDataAdapter(sqlText, odbcConn);
                da.SelectCommand = comm;
                DataSet ds = new DataSet();
                comm.CommandText = sqlText;
                OdbcDataReader odr = comm.ExecuteReader();
                if (odr.Read())
                {
                    campo.ValorStr = odr[columna].ToString().Trim();
                    tipo = typeof(String).Name;
                }
                odr.Dispose();
                comm.Dispose();
            }
            else if (columna.StartsWith("datoaux"))
            {
                campo = CargoCampo(reader, "t" + columna, out tipo);
                // An indicator starting with "F" means the value is read from fdatoaux1. Any other
                // indicator reads sdatoaux1, and the returned Campo and tipo come from that second
                // read.
                if (campo.ValorStr.StartsWith("F"))
                    campo = CargoCampo(reader, "f" + columna, out tipo);
                else
                    campo = CargoCampo(reader, "s" + columna, out tipo);
            }
            else if (columna.StartsWith("nombredatoaux"))
            {
                // Substring(6) removes "nombre", so "nombredatoaux2" reads the indicator column
                // tdatoaux2.
                campo = CargoCampo(reader, "t" + columna.Substring(6), out tipo);
                // For indicators C and G, the code in sdatoaux2 is looked up in codigos. tipo
                // keeps the type of the sdatoaux2 read, while the Campo comes from the lookup,
                // whose ValorStr is "" when no row matches.
                if (campo.ValorStr.StartsWith("C") || campo.ValorStr.StartsWith("G"))
                {
                    campo = CargoCampo(reader, "s" + columna.Substring(6), out tipo);
                    string pTipoAux;
                    campo = ConsultoNombreEnOtraTabla(odbcConn, "codigos", "codigo", campo.ValorStr, out pTipoAux);
                }
                else if (campo.ValorStr.StartsWith("R"))
                {
                    campo = CargoCampo(reader, "s" + columna.Substring(6), out tipo);
                    string pTipoAux;
                    campo = ConsultoNombreEnOtraTabla(odbcConn, "plan_de_cuentas", "rubro", campo.ValorStr, out pTipoAux);
                }
                else if (campo.ValorStr.StartsWith("L"))
                {
                    campo = CargoCampo(reader, "s" + columna.Substring(6), out tipo);
                    string pTipoAux;
                    campo = ConsultoNombreEnOtraTabla(odbcConn, "lista_precios", "lista", campo.ValorStr, out pTipoAux);
                }
            }
            else if (columna.StartsWith("nombre de la primera descripcion de detalle"))
            {
                string pTipoAux;
                // The description comes from the detail line at position 1 of this factura in
                // facturas_linea.
                campo = ConsultoDescripcionEnFacturasLinea(odbcConn, "facturas_linea", fecha, tipodoc, numero, 1, out pTipoAux);
            }
            else if (columna.EndsWith("de enlace"))
            {
                // Only the labels starting with "primer fecha " or "primer tipo " are handled. Any
                // other label ending in "de enlace" returns ValorStr "" with tipo "String".
                if (columna.StartsWith("primer fecha "))
                {
                    string pTipoAux;
                    campo = ConsultoFechaEnFacturasEnlaces(odbcConn, "facturas_enlaces", fecha, tipodoc, numero, 1, out pTipoAux);
                }
                else if (columna.StartsWith("primer tipo "))
                {
                    string pTipoAux;
                    campo = ConsultoTipoDocEnFacturasEnlaces(odbcConn, "facturas_enlaces", fecha, tipodoc, numero, 1, out pTipoAux);
                }
            }
            else if (this.GetColumnasGrabacion().TryGetValue(columna, out columnaGrabacion))
            {
                // Codes 76 to 92 are shown under a label. The value is that of the column the code
                // projects, read from the reader with or without a factura.
                campo = CargoCampo(reader, columnaGrabacion, out tipo);
            }
            else
            {
                #region Factura Obj null

                // Without a factura object, every value comes from the reader's columns.
                if (factura == null) // Se obtiene del DataRow
                {
                    /* Obtengo el nombre de aquellos que son par clave/nombre desde otra tabla o su descripcion */
                    if (columna.IndexOf("nombre", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Unlike the DataRow overload, the code column name keeps the label's
                        // case, so "nombreCliente" reads column "Cliente".
                        string nombreTrim = Convert.ToString(reader[columna.Replace("nombreLocal", "codlocal").Replace("nombre", "")]).TrimEnd();

                        if (columna.IndexOf("moneda", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            campo.ValorStr = GetDescripcion("moneda", nombreTrim, odbcConn);
                        }
                        if (columna.IndexOf("vendedor", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            campo.ValorStr = GetDescripcion("vendedor", nombreTrim, odbcConn);
                        }

                        if (columna.IndexOf("cliente", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            campo.ValorStr = GetDescripcion("cliente", nombreTrim, odbcConn);
                        }
                        if (columna.IndexOf("local", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            campo.ValorStr = GetDescripcion("local", nombreTrim, odbcConn);
                        }
                        tipo = typeof(String).Name;
                    }
                    else
                    {
                        // Plain columns are copied with their typed value by CargoCampo.
                        campo = CargoCampo(reader, columna, out tipo);
                    }
                }
                #endregion
                else
                {
                    #region Factura si objeto
                    /* tipo del campo */
                    if (columna.ToLowerInvariant().Contains("redondeo"))
                    {
                        // The whole label is lowercased before the rename, so "Redondeo" becomes
                        // "tredondeo".
                        columna = columna.ToLowerInvariant().Replace("redondeo", "tredondeo");
                    }
                    string columnaToSearch = columna;
                    if (columna.IndexOf("nombre", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        columnaToSearch = columna.Replace("nombreLocal", "codlocal").Replace("nombre", string.Empty).ToLowerInvariant();
                    }
                    // The search ignores case. The renamed label must name a public instance
                    // property of the factura, because its type is read next.
                    PropertyInfo propiedad = factura.GetType().GetProperty(columnaToSearch,
                      BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    Type t = propiedad.PropertyType;
                    campo.ValorStr = Convert.ToString(propiedad.GetValue(factura, null));

                    // The full label is compared, so "nombre" labels normally fall through to the
                    // description lookups below, using the code text read from the property.
                    if (factura.GetType().GetProperties().ToList<PropertyInfo>().Exists(p => String.Equals(p.Name.ToLowerInvariant(), columna.ToLowerInvariant())))
                    {
                        if (t == typeof(Int32))
                        {
                            campo.ValorInt = (Int32)propiedad.GetValue(factura, null);
                        }
                        else if (t == typeof(Double))
                        {
                            campo.ValorDouble = (Double)propiedad.GetValue(factura, null);
                        }
                        else if (t == typeof(DateTime))
                        {
                            campo.ValorDateTime = (DateTime)propiedad.GetValue(factura, null);
                        }
                        else if (t == typeof(Boolean))
                        {
                            campo.ValorBool = (Boolean)propiedad.GetValue(factura, null);
                        }
                        tipo = t.Name;
                    }
                    else
                    {
                        /* Obtengo la descripcion de aquellos que son par clave/nombre o que estan en otra tabla */
                        if (columna.IndexOf("nombre", StringComparison.OrdinalIgnoreCase) >= 0)
                        {

                            if (columna.IndexOf("moneda", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                campo.ValorStr = GetDescripcion("moneda", campo.ValorStr, odbcConn);
                            }
                            if (columna.IndexOf("vendedor", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                campo.ValorStr = GetDescripcion("vendedor", campo.ValorStr, odbcConn);
                            }

                            if (columna.IndexOf("cliente", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                campo.ValorStr = GetDescripcion("cliente", campo.ValorStr, odbcConn);
                            }
                            if (columna.IndexOf("local", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                campo.ValorStr = GetDescripcion("local", campo.ValorStr, odbcConn);
                            }
                            tipo = typeof(String).Name;
                        }
                    }

                    #endregion
                }
            }
            return campo;
        }

        /// <summary>
        /// Returns the nombre of the first row of pTableName whose pColumnName equals pColumnValue.
        /// The table and column names are written into the SQL text and only the value is a
        /// parameter, so callers pass fixed names.
        /// </summary>
        private PSIGContracts.Campo ConsultoNombreEnOtraTabla(OdbcConnection pOdbcConn, string pTableName, string pColumnName, string pColumnValue, out string pTipo)
        {
            PSIGContracts.Campo campo = InicializoCampo();
            // pTipo stays "" and ValorStr stays "" when no row matches.
            pTipo = "";

            string sqlText = "SELECT * FROM " + pTableName + " where " + pColumnName + "=?";
            OdbcCommand comm = new OdbcCommand(sqlText, pOdbcConn);
            comm.CommandText = sqlText;
            comm.Connection = pOdbcConn;
            comm.CommandText = sqlText;
            // A null value is sent as "".
            comm.Parameters.Add(new OdbcParameter("@valor", OdbcType.VarChar) { Value = pColumnValue ?? String.Empty });
            OdbcDataReader odr = comm.ExecuteReader();
            if (odr.Read())
            {
                campo.ValorStr = odr["nombre"].ToString().Trim();
                pTipo = typeof(String).Name;
            }
            odr.Dispose();
            comm.Dispose();

            return campo;
        }

        /// <summary>
        /// Returns the des text of the detail line at pPosicion for one factura. The position is
        /// concatenated into the SQL text as an integer, while fecha is bound as a text parameter.
        /// </summary>
        private PSIGContracts.Campo ConsultoDescripcionEnFacturasLinea(OdbcConnection pOdbcConn, string pTableName, string pFecha, string pTipoDoc, string pNumero, int pPosicion, out string pTipo)
        {
            PSIGContracts.Campo campo = InicializoCampo();
            pTipo = "";

            string sqlText = "SELECT * FROM " + pTableName + " where fecha =? and tipodoc =? and numero =? and posicion =" + pPosicion;
            OdbcCommand comm = new OdbcCommand(sqlText, pOdbcConn);
            comm.CommandText = sqlText;
            comm.Connection = pOdbcConn;
            comm.CommandText = sqlText;
            comm.Parameters.Add(new OdbcParameter("@fecha", OdbcType.VarChar) { Value = pFecha ?? String.Empty });
            comm.Parameters.Add(new OdbcParameter("@tipodoc", OdbcType.VarChar) { Value = pTipoDoc ?? String.Empty });
            comm.Parameters.Add(new OdbcParameter("@numero", OdbcType.VarChar) { Value = pNumero ?? String.Empty });
            OdbcDataReader odr = comm.ExecuteReader();
            if (odr.Read())
            {
                campo.ValorStr = odr["des"].ToString().Trim();
                pTipo = typeof(String).Name;
            }
            odr.Dispose();
            comm.Dispose();

            return campo;
        }

        /// <summary>
        /// Returns fechaenlace from the link row at pFila, as text.
        /// </summary>
        private PSIGContracts.Campo ConsultoFechaEnFacturasEnlaces(OdbcConnection pOdbcConn, string pTableName, string pFecha, string pTipoDoc, string pNumero, int pFila, out string pTipo)
        {
            return ConsultoFacturasEnlaces(pOdbcConn, pTableName, pFecha, pTipoDoc, pNumero, pFila, "fechaenlace", out pTipo);
        }

        /// <summary>
        /// Returns tipodocenlace from the link row at pFila, as text.
        /// </summary>
        private PSIGContracts.Campo ConsultoTipoDocEnFacturasEnlaces(OdbcConnection pOdbcConn, string pTableName, string pFecha, string pTipoDoc, string pNumero, int pFila, out string pTipo)
        {
            return ConsultoFacturasEnlaces(pOdbcConn, pTableName, pFecha, pTipoDoc, pNumero, pFila, "tipodocenlace", out pTipo);
        }

        /// <summary>
        /// Serves both link wrappers. pColumnaARetornar names the column read from the first row at
        /// fila pFila, with its text trimmed. When no row is found, the result is "" and pTipo is
        /// "".
        /// </summary>
        private PSIGContracts.Campo ConsultoFacturasEnlaces(OdbcConnection pOdbcConn, string pTableName, string pFecha, string pTipoDoc, string pNumero, int pFila, string pColumnaARetornar, out string pTipo)
        {
            PSIGContracts.Campo campo = InicializoCampo();
            pTipo = "";

            string sqlText = "SELECT * FROM " + pTableName + " where fecha =? and tipodoc =? and numero =? and fila =" + pFila;
            OdbcCommand comm = new OdbcCommand(sqlText, pOdbcConn);
            comm.CommandText = sqlText;
            comm.Connection = pOdbcConn;
            comm.CommandText = sqlText;
            comm.Parameters.Add(new OdbcParameter("@fecha", OdbcType.VarChar) { Value = pFecha ?? String.Empty });
            comm.Parameters.Add(new OdbcParameter("@tipodoc", OdbcType.VarChar) { Value = pTipoDoc ?? String.Empty });
            comm.Parameters.Add(new OdbcParameter("@numero", OdbcType.VarChar) { Value = pNumero ?? String.Empty });
            OdbcDataReader odr = comm.ExecuteReader();
            if (odr.Read())
            {
                campo.ValorStr = odr[pColumnaARetornar].ToString().Trim();
                pTipo = typeof(String).Name;
            }
            odr.Dispose();
            comm.Dispose();

            return campo;
        }

        /// <summary>
        /// The label of each code 76 to 92 with the column it projects, worked out once per
        /// instance from FromCodigoToString.
        /// </summary>
        private Dictionary<string, string> GetColumnasGrabacion()
        {
            // The map is built on the first call only and then reused for the life of the
            // instance.
            if (columnasGrabacion == null)
            {
                columnasGrabacion = new Dictionary<string, string>();
                // The same two lists are passed to all seventeen calls, and the code takes the
                // last entry of proyeccion after each call as the column for that code.
                List<string> proyeccion = new List<string>(), enRutina = new List<string>();
                for (int codigo = 76; codigo <= 92; codigo++)
                {
                    // The "facturas_cabezal." prefix is removed, so "facturas_cabezal.x" maps to
                    // "x". If two codes share a label, the later code replaces the earlier one.
                    columnasGrabacion[this.FromCodigoToString(codigo, ref proyeccion, ref enRutina)] = proyeccion.Last().Replace("facturas_cabezal.", "");
                }
            }
            return columnasGrabacion;
        }

        /// <summary>
        /// Reads one reader column into a Campo. The value's runtime type fills the matching typed
        /// field, and tipo gets that type's name. A decimal goes into ValorDouble, and DBNull
        /// leaves only ValorStr, as "".
        /// </summary>
        private PSIGContracts.Campo CargoCampo(OdbcDataReader pReader, string pColumna, out string pTipo)
        {
            PSIGContracts.Campo campo = InicializoCampo();
            Type t = pReader[pColumna].GetType();  /* tipo del campo */
            campo.ValorStr = Convert.ToString(pReader[pColumna]).TrimEnd();

            if (t == typeof(Int32))
            {
                campo.ValorInt = (Int32)pReader[pColumna];
            }
            else if (t == typeof(Double))
            {
                campo.ValorDouble = (Double)pReader[pColumna];
            }
            else if (t == typeof(DateTime))
            {
                campo.ValorDateTime = (DateTime)pReader[pColumna];
            }
            else if (t == typeof(Boolean))
            {
                campo.ValorBool = (Boolean)pReader[pColumna];
            }
            else if (t == typeof(decimal))
            {
                campo.ValorDouble = Convert.ToDouble((decimal)pReader[pColumna]);
            }
            pTipo = t.Name;
            return campo;
        }

        /// <summary>
        /// Every Campo built here starts with ValorStr "", so StartsWith and the other text checks
        /// on the result never see null.
        /// </summary>
        private PSIGContracts.Campo InicializoCampo()
        {
            PSIGContracts.Campo campo = new PSIGContracts.Campo();
            campo.ValorStr = "";
            return campo;
        }

        /// <summary>
        /// Removes every header marked not to be returned, along with its value in each row. Each
        /// row's value is the Campo with the header's idColumna, wherever it sits in Datos.
        /// </summary>
        private void RemoveColumnasANoMostrar()
        {
            // The loop runs backwards so that RemoveAt(i) shifts only headers that have already
            // been visited.
            for (int i = res.Cabezal.Count - 1; i >= 0; i--)
            {
                PSIGContracts.Header fh = res.Cabezal[i];
                /* veo si se puede devolver, sino la saco del resultado (cabezal y los datos de las filas) */
                if (fh.devolver == false)
                {
                    /* la quito de la lista de cada fila */
                    foreach (PSIGContracts.Fila fila in res.Filas)
                    {
                        // Every Campo with this idColumna is removed from each row, wherever it
                        // sits in Datos.
                        fila.Datos.RemoveAll(d => d.idColumna == fh.idColumna);
                    }
                    /* la quito del cabezal */
                    res.Cabezal.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Turns a code into its description and caches the result under its kind and code, so a
        /// currency and a client of the same code keep their own descriptions. A code with no match
        /// is cached as "".
        /// </summary>
        private string GetDescripcion(string tipoDato, string dato, OdbcConnection odbcConn)
        {
            // The key joins the kind and the code: "moneda|1" and "cliente|1" are cached
            // separately.
            string clave = tipoDato + "|" + dato;
            if (descripcionesConocidas.Contains(clave))
            {
                return (String)descripcionesConocidas[clave];
            }
            string sqlText = "";
            OdbcCommand comm = new OdbcCommand();
            comm.Connection = odbcConn;
            string resultado = "";
            // Cliente, vendedor and local codes are all looked up in codigos by codigo, and moneda
            // in monedas. For "documento" or any other kind, sqlText is left as "".
            switch (tipoDato)
            {
                case "moneda":
                    sqlText =
                        "SELECT monedas.nombre nombre FROM monedas WHERE monedas.moneda= ?";
                    break;
                case "documento":
                    sqlText = "";
                    break;
                case "cliente":
                case "vendedor":
                case "local":
                    sqlText =
                        "SELECT codigos.nombre nombre FROM codigos WHERE codigos.codigo= ?";
                    break;

            }
            comm.CommandText = sqlText;
            comm.Parameters.Add(new OdbcParameter("@dato", OdbcType.VarChar) { Value = dato });
            OdbcDataAdapter da = new OdbcDataAdapter(comm);
            DataSet ds = new DataSet();
            da.Fill(ds);
            // Only the first row's nombre is used. When no row is found, resultado stays "" and ""
            // is what gets cached.
            if (ds.Tables[0].Rows.Count > 0)
            {
                resultado = (String)ds.Tables[0].Rows[0]["nombre"];
            }

            // The key is checked again before Add, because Add throws on a duplicate key.
            if (!descripcionesConocidas.ContainsKey(clave))
            {
                descripcionesConocidas.Add(clave, resultado);
            }

            comm.Dispose();
            da.Dispose();
            return resultado;
        }

        /// <summary>
        /// Lists every row of param_monitor as "codmoni | descmoni", in the order the reader
        /// returns them. An empty table gives an empty list.
        /// </summary>
        public List<string> GetMonitoresOrigen(ConnectionUtils.ConnectionClass pConnectionClass)
        {
            string sqlText = "select * from param_monitor";
            OdbcCommand comm = new OdbcCommand();
            comm.Connection = pConnectionClass.OdbcConn;

            List<string> lMonitores = new List<string>();
            comm.CommandText = sqlText;
            // The using blocks dispose the reader and the command even when reading throws.
            using (comm)
            using (OdbcDataReader odr = comm.ExecuteReader())
            {
                while (odr.Read())
                {
                    lMonitores.Add(odr["codmoni"].ToString() + " | " + odr["descmoni"].ToString());
                }
            }
            return lMonitores;
        }

        #region Param_GetFacturaCabezal

        /// <summary>
        /// Returns the base select of the factura header keys. The text ends with a space, so a
        /// clause appended directly after it stays a separate token.
        /// </summary>
        private string GetParam_GetFacturaCabezal()
        {
            return "SELECT facturas_cabezal.fecha, facturas_cabezal.tipodoc, facturas_cabezal.numero FROM facturas_cabezal ";
        }
        #endregion
    }
}
