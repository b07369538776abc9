/*
 * Looks up a document numerator and either reports its stored last numbers or writes a new last
 * number. The first query on `tipo_numerador` finds out whether numbering is per local (through a
 * `local` or `localdep` column), along with the numbering type and description. The second query
 * loads the matching `numerador` rows, reusing the same `OdbcCommand`. An `UPDATE` then writes the
 * new value only where `ultnro` still equals the value just read; if another writer changed it, no
 * row matches and the loop rereads and retries. Every failure is traced with `Util.Tracear` and
 * rethrown.
 */
using System;
using System.Data.Odbc;
using System.Data;
using System.Linq;
using Utils;
using System.Collections.Generic;
using PSIGContracts;
using UtilQuery;
using ConnectionUtils;
using PSIGConstants;
using DALDataObject;

namespace  DotNet
{
    
    public class TipoNumerador : TablasDotNet
	{
		public TipoNumerador(string p_connectionString)
			: base(p_connectionString)
		{
			this._AliasTabla = "tipoN";
		}

        /// <summary>
		/// Ecupera la información del Tipo de Numeracion.
		/// </summary>
		/// <param name="pNumerador">String que representa al Tipo de Numerador a buscar</param>
		/// <param name="pHacerUpdate">Booleano que representa ssi tengo que hacer el Update en el numerador o no</param>
		/// <param name="pValorNuevo">ValorNuevo que se quiera poner</param>
		/// <returns>TipoNumeracion</returns>
		public ResponseNumerador ObtenerNumeradoraUtilizar(string pNumerador, string pLocal, bool pHacerUpdate, int pValorNuevo, ConnectionClass pConnectionClass)
		{
            // Stays null until the loop builds it, and is rebuilt on each retry.
            ResponseNumerador result = null;
			try
			{
                string tabla = "tipo_numerador";
                string selectTrat_sql = "SELECT * FROM " + tabla;
                string condiciones_sql = "";
                UtilQueries tmpUtilQueries = new UtilQueries();
                // Column docnumera
                ParamValue par_docnumera = new ParamValue() { Name = "docnumera", StrValue = pNumerador, Tipo = typeof(string), Value = pNumerador };
                // The first query is filtered by `docnumera` only, and `WHERE` is appended only
                // when `UtilQueries` produced a condition.
                string subSentencia = tmpUtilQueries.ConcatParameterWithAnd(tabla, par_docnumera);
                condiciones_sql += tmpUtilQueries.ConcatStrWithAnd(subSentencia);

                if (!String.IsNullOrEmpty(condiciones_sql)) selectTrat_sql += " WHERE " + condiciones_sql;
                using OdbcCommand cmd = new OdbcCommand(selectTrat_sql, pConnectionClass.OdbcConn);

                using OdbcDataReader odbcDR = cmd.ExecuteReader();

                string porLocal = "";
                string descripcion = "";
                bool localExiste = false;
                bool localdepExiste = false;
                short tipo_numeracion = -1;
                // Only the first matching row is read. A numerator with no row in `tipo_numerador`
                // stops here with an exception naming it.
                if (odbcDR.Read())
                {
                    try
                    {
                        // Column names from the reader's schema are lowercased before comparing,
                        // so `LOCAL` or `LocalDep` also match. `local` is preferred when both
                        // columns exist.
                        localExiste = odbcDR.GetSchemaTable().Rows.OfType<DataRow>().Any(row => string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "local"));
                        localdepExiste = odbcDR.GetSchemaTable().Rows.OfType<DataRow>().Any(row => string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "localdep"));
                        if (localExiste)
                            porLocal = odbcDR["local"].ToString().Trim();
                        else
                        {
                            //Caso Especial. La columna Local del numerador en modo texto se llama LocalDep. Caso BaseDatosOracle,MySql,Odbc
                            if (localdepExiste)
                                porLocal = odbcDR["localdep"].ToString().Trim();
                            else //la normal era "local" por las dudas dejo descubierta la posibilidad de que me pongan un Numerador con una columna que representa al local y que se llame distinto. De ahí sacaré este Exception que te obligue a ver el if que se hace en la numerador.
                                throw new Exception("el nombre de la columna que representa al local es desconocido");
                        }

                        // `numeracion` becomes a short that selects the update rule further down;
                        // `des` is trimmed into the description.
                        tipo_numeracion = Convert.ToInt16(odbcDR["numeracion"]);
                        descripcion = odbcDR["des"].ToString().Trim();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    throw new Exception("No existe el Numerador de identifiador: " + pNumerador);
                }

                // The reader must be closed before the same command and connection can run the
                // next query.
                odbcDR.Dispose();

                tabla = "numerador";
                selectTrat_sql = "SELECT * FROM " + tabla;
                condiciones_sql = "";
                // Column docnumera
                par_docnumera = new ParamValue() { Name = "docnumera", StrValue = pNumerador, Tipo = typeof(string), Value = pNumerador };
                ParamValue par_local = null;
                // The local filter is added only when the numerator is marked per local (`S` in
                // either case), and it uses whichever column name the first query found.
                if (porLocal.ToUpperInvariant().Equals("S"))
                {
                    if (localExiste)
                        par_local = new ParamValue() { Name = "local", StrValue = pLocal, Tipo = typeof(string), Value = pLocal };
                    else if (localdepExiste)
                        par_local = new ParamValue() { Name = "localdep", StrValue = pLocal, Tipo = typeof(string), Value = pLocal };
                }
                subSentencia = tmpUtilQueries.ConcatParameterWithAnd(tabla, par_docnumera, par_local);
                condiciones_sql += tmpUtilQueries.ConcatStrWithAnd(subSentencia);

                if (!String.IsNullOrEmpty(condiciones_sql)) selectTrat_sql += " WHERE " + condiciones_sql;
                cmd.CommandText = selectTrat_sql;
                OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter(cmd);
                DataSet odbcDataSet = new DataSet();

                // The loop ends after one pass in read-only mode, when an update changes at least
                // one row, or when an exception leaves it.
                bool fin = false;
                int valorDevolver = -1;
                while (!fin)
                {
                    try
                    {
                        cmd.CommandText = selectTrat_sql;
                        // Cleared on every pass because the date parameter added further down
                        // stays on the command between passes.
                        cmd.Parameters.Clear();
                        odbcDataAdapter = new OdbcDataAdapter(cmd);

                        odbcDataSet = new DataSet();

                        // Each fill loads into a fresh `DataSet` with rows accepted as unchanged,
                        // so a retry sees the current database values.
                        odbcDataAdapter.FillLoadOption = LoadOption.OverwriteChanges;
                        odbcDataAdapter.AcceptChangesDuringFill = true;
                        odbcDataAdapter.Fill(odbcDataSet);

                        // After the row loop this holds the last row's value; with no rows it
                        // stays 0, so the default next number is 1.
                        int valorTablaNumerador = 0; //el valor de la numeradora
                        string condicionUltnro = " AND ultnro =0";

                        // Rebuilt on each pass so a retry does not pile up `Locales` from earlier
                        // reads.
                        result = new ResponseNumerador();
                        result.Numerador = pNumerador;
                        result.Descripcion = descripcion;
                        result.TipoNumeracion = tipo_numeracion;
                        result.Locales = new List<LocalNumero>();
                        foreach (DataRow row in odbcDataSet.Tables[0].Rows)
                        {
                            // A NULL `ultnro` counts as -1, which makes the default next number 0.
                            if (!(row["ultnro"] is DBNull))
                                valorTablaNumerador = Convert.ToInt32(row["ultnro"].ToString().Trim());
                            else
                                valorTablaNumerador = -1;
                            // The update below must find the row as read, NULL included.
                            condicionUltnro = row["ultnro"] is DBNull ? " AND ultnro IS NULL" : " AND ultnro =" + valorTablaNumerador;

                            // Read-only mode returns one entry per row. For per-local numerators,
                            // a row is kept only when it has a non-empty local or a number other
                            // than 0.
                            if (!pHacerUpdate)
                            {
                                LocalNumero localNumero = new LocalNumero();

                                if (porLocal.ToUpperInvariant().Equals("S"))
                                {
                                    if (localExiste)
                                    {
                                        if (!(row["local"] is DBNull) && !string.IsNullOrEmpty(row["local"].ToString().Trim()))
                                            localNumero.Local = row["local"].ToString().Trim();
                                    }
                                    else
                                    {
                                        if (!(row["localdep"] is DBNull) && !string.IsNullOrEmpty(row["localdep"].ToString().Trim()))
                                            localNumero.Local = row["localdep"].ToString().Trim();
                                    }
                                    if (!string.IsNullOrEmpty(localNumero.Local) || valorTablaNumerador != 0)
                                    {
                                        localNumero.Numero = valorTablaNumerador;
                                        result.Locales.Add(localNumero);
                                    }
                                }
                                else
                                {
                                    localNumero.Numero = valorTablaNumerador;
                                    result.Locales.Add(localNumero);
                                }
                            }
                        }

                        // Default next number is the last one plus one, for example 41 becomes 42.
                        valorDevolver = valorTablaNumerador + 1; //en un principio le pongo el siguiente

                        string cmdSQL = "";
                        // An explicit value applies only when updating and `pValorNuevo` is not
                        // -1. Type 1 sets it as given, type 3 requires it to exceed the last
                        // number, and types 2 or any other value refuse. Per-local types 1 and 3
                        // also require `pLocal`.
                        if (pHacerUpdate && pValorNuevo != -1)
                        {
                            valorDevolver = pValorNuevo; //le pongo el valor que haya puesto
                            if (tipo_numeracion == 1) //Numeracion por local del punto de venta
                            {
                                if (porLocal.ToUpperInvariant().Equals("S") && string.IsNullOrEmpty(pLocal))
                                {
                                    //Es una Condicion de numerador por local y no vino ningún local para setear.
                                    fin = true;
                                    throw new Exception("Numeración por local y local pasado por parámetro vacío.");
                                }
                                else
                                {
                                    // The `WHERE` clause repeats the read filter plus the `ultnro`
                                    // value just read, so a number changed in between matches no
                                    // row.
                                    cmdSQL = "UPDATE " + tabla +
                                        " SET ultnro =" + pValorNuevo + ", ultfecha" + "=?" +
                                        "  WHERE " + condiciones_sql + condicionUltnro;
                                    valorDevolver = pValorNuevo;
                                }
                            }
                            else if (tipo_numeracion == 2) //Numeracion Automatica por Ultimo Numero del punto de venta                                
                            {
                                fin = true;
                                throw new Exception("Tipo de numeración automático. No se puede actualizar.");
                            }
                            else if (tipo_numeracion == 3) //Numeracion por primer número disponible (semiautomatica)
                            {
                                if (porLocal.ToUpperInvariant().Equals("S") && string.IsNullOrEmpty(pLocal))
                                {
                                    //Es una Condicion de numerador por local y no vino ningún local para setear.
                                    fin = true;
                                    throw new Exception("Numeración por local y local pasado por parámetro vacío.");
                                }
                                else
                                {
                                    // With a last number of 41, a new value of 41 is rejected and
                                    // 42 is accepted.
                                    if (pValorNuevo > valorTablaNumerador)
                                    {
                                        cmdSQL = "UPDATE " + tabla +
                                           " SET ultnro =" + pValorNuevo + ", ultfecha" + "=?" +
                                           "  WHERE " + condiciones_sql + condicionUltnro;
                                        valorDevolver = pValorNuevo;
                                    }
                                    else
                                    {
                                        fin = true;
                                        throw new Exception("El número debe ser mayor estricto que el último utilizado. Tipo de numeración semiautomática");
                                    }
                                }
                            }
                            else
                            {
                                fin = true;
                                throw new Exception("Tipo de numeración automático. No se puede actualizar.");
                            }
                        }
                        else
                        {
                            // Automatic path: the update writes last+1. In read-only mode the
                            // `UPDATE` is built but never run, and `valorDevolver` goes back to
                            // the stored last number.
                            cmdSQL = "UPDATE " + tabla +
                                        " SET ultnro =" + valorDevolver + ", ultfecha" + "=?" +
                                        "  WHERE " + condiciones_sql + condicionUltnro;
                            if (!pHacerUpdate)
                            {
                                valorDevolver -= 1;
                            }
                        }

                        /* el valor de la tabla tiene q romperse para informar que ya esta siendo usado. Si esto no es posible entonces hay que intentar el commit nuevamente. Se inicia un nuevo while*/
                        if (pConnectionClass.TipoBaseDatos == TipoBD.NoSQL || pConnectionClass.TipoBaseDatos == TipoBD.Texto)
                        {
                            // For `NoSQL` and `Texto` databases, the date is formatted by
                            // `UtilStr` and written into the SQL as a quoted literal in place of
                            // `?`. Other databases bind a `DateTime` parameter to the ODBC `?`
                            // placeholder.
                            OdbcParameter dateparameter = new OdbcParameter("@fecha", OdbcType.Char);
                            dateparameter.Value = UtilStr.FromDateTimeToString(DateTime.Today.Date);
                            cmdSQL = cmdSQL.Replace("?", "'" + dateparameter.Value.ToString() + "'");
                            cmd.Parameters.Add(dateparameter);
                        }
                        else
                        {
                            OdbcParameter dateparameter = new OdbcParameter("@fecha", OdbcType.DateTime);
                            dateparameter.Value = DateTime.Today.Date;
                            cmd.Parameters.Add(dateparameter);
                        }

                        // Command text and connection are reset because this command last ran the
                        // `SELECT`.
                        cmd.CommandText = cmdSQL;
                        cmd.Connection = pConnectionClass.OdbcConn;

                        if (pHacerUpdate)
                        {
                            // A nonzero count means the compare-and-set succeeded. A count of 0
                            // while rows exist leaves `fin` false, so the loop rereads and tries
                            // again.
                            int coun = cmd.ExecuteNonQuery();
                            //Numerador actualizado en la tabla.//sigue el codigo en la parte inferior.
                            if (coun != 0) fin = true;
                            // With no row the update never matches: no retry.
                            else if (odbcDataSet.Tables[0].Rows.Count == 0) throw new Exception("No existe el último número del Numerador de identifiador: " + pNumerador + " " + pLocal);
                        }
                        else
                        {
                            // Read-only calls need a single pass: nothing was written, so there is
                            // nothing to retry.
                            fin = true;
                        }

                    }
                    catch (Exception ex)
                    {
                        string mensajeEx = ex.Message;
                        throw ex;
                    }
                    finally
                    {
                        // Disposed after every pass, including passes that throw.
                        odbcDataAdapter.Dispose();
                    }
                }
                // After a successful update, `Locales` holds a single entry: the local passed in,
                // if any, and the number written.
                if (pHacerUpdate)
                {
                    LocalNumero localNumero = new LocalNumero();
                    if (!string.IsNullOrEmpty(pLocal))
                        localNumero.Local = pLocal;
                    localNumero.Numero = valorDevolver;
                    result.Locales.Add(localNumero);
                }
			}
			catch (Exception ex)
            {
                // Exceptions from both queries and the update loop reach this point, get traced,
                // and are rethrown to the caller.
                Util.Tracear(ex);
				throw ex;
			}
            return result;
		}

	}
}
