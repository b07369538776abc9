using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using DALDataObject;

namespace Utils
{
    /// <summary>
    /// Settings, connection-string and logging helpers shared by the business classes.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// The settings file: the one named by ERP_SETTINGS, else DotNet.settings beside the library.
        /// Each line is "key=value".
        /// </summary>
        private static string ArchivoConfiguracion
        {
            get
            {
                string wArchivo = Environment.GetEnvironmentVariable("ERP_SETTINGS");
                if (string.IsNullOrEmpty(wArchivo))
                    wArchivo = Path.Combine(Path.GetDirectoryName(typeof(Util).Assembly.Location), "DotNet.settings");
                return wArchivo;
            }
        }

        private static Dictionary<string, string> LeerConfiguracion()
        {
            Dictionary<string, string> wValores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(ArchivoConfiguracion)) return wValores;
            foreach (string wLinea in File.ReadAllLines(ArchivoConfiguracion))
            {
                int wIgual = wLinea.IndexOf('=');
                if (wIgual > 0) wValores[wLinea.Substring(0, wIgual).Trim()] = wLinea.Substring(wIgual + 1).Trim();
            }
            return wValores;
        }

        /// <summary>The setting's value, or "" when the file does not hold it.</summary>
        public static string GetParametroFromConfig(string pSeccion, string pClave, bool pEsLocal)
        {
            string wValor;
            return LeerConfiguracion().TryGetValue(pClave, out wValor) ? wValor : string.Empty;
        }

        public static void SetParametroFromConfig(string pSeccion, string pClave, string pValor, bool pEsLocal)
        {
            Dictionary<string, string> wValores = LeerConfiguracion();
            wValores[pClave] = pValor ?? string.Empty;
            List<string> wLineas = new List<string>();
            foreach (KeyValuePair<string, string> wPar in wValores) wLineas.Add(wPar.Key + "=" + wPar.Value);
            File.WriteAllLines(ArchivoConfiguracion, wLineas);
        }

        public static string GetParametroFromWebConfig(string pClave)
        {
            return GetParametroFromConfig("", pClave, false);
        }

        /// <summary>The company's name: the DSN where the string names one, else the database name.</summary>
        public static string GetDNSFromConnectionString(string pConnectionString, TipoBD pTipoBD, string pEmpresa)
        {
            DbConnectionStringBuilder wBuilder = new DbConnectionStringBuilder(true) { ConnectionString = pConnectionString };
            object wValor;
            if (wBuilder.TryGetValue("dsn", out wValor) || wBuilder.TryGetValue("database", out wValor))
                return wValor.ToString();
            return pEmpresa;
        }

        public static void Tracear(Exception pEx)
        {
            Trace.TraceError(pEx.ToString());
        }

        /// <summary>
        /// The data sources that unixODBC defines: the section names of the system odbc.ini
        /// (in ODBCSYSINI, else /etc) for the local machine, else of the user's (ODBCINI, else ~/.odbc.ini).
        /// </summary>
        public List<string> ODBCDataSources(bool pLocalMachine)
        {
            return new List<string>(LeerOdbcIni(pLocalMachine).Keys);
        }

        /// <summary>The data sources of the machine's or the user's odbc.ini, each with its entries.</summary>
        private static Dictionary<string, Dictionary<string, string>> LeerOdbcIni(bool pLocalMachine)
        {
            string wArchivo = pLocalMachine
                ? Path.Combine(Environment.GetEnvironmentVariable("ODBCSYSINI") ?? "/etc", "odbc.ini")
                : Environment.GetEnvironmentVariable("ODBCINI") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".odbc.ini");
            Dictionary<string, Dictionary<string, string>> wFuentes = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(wArchivo)) return wFuentes;
            Dictionary<string, string> wEntradas = null;
            foreach (string wLinea in File.ReadAllLines(wArchivo))
            {
                string wTexto = wLinea.Trim();
                if (wTexto.StartsWith("[") && wTexto.EndsWith("]"))
                {
                    string wSeccion = wTexto.Substring(1, wTexto.Length - 2).Trim();
                    wEntradas = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    if (!wSeccion.Equals("ODBC Data Sources", StringComparison.OrdinalIgnoreCase)) wFuentes[wSeccion] = wEntradas;
                }
                else if (wEntradas != null && wTexto.Contains("="))
                    wEntradas[wTexto.Substring(0, wTexto.IndexOf('=')).Trim()] = wTexto.Substring(wTexto.IndexOf('=') + 1).Trim();
            }
            return wFuentes;
        }

        /// <summary>
        /// The kind of extra line data ("más datos de línea") that the document's lines carry: the
        /// one its header names, blank when it names none.
        /// </summary>
        public static string GetTipomdlin(string pTipomdlin, TipoBD pTipoBD, string pServidor, Dictionary<string, object> pOrigenRutina, string pTipoDoc)
        {
            return pTipomdlin == null ? string.Empty : pTipomdlin.Trim();
        }

        /// <summary>The display name of a kind of database.</summary>
        public static string GetStringFromTipoBD(TipoBD pTipoBD)
        {
            return pTipoBD.ToString();
        }

        /// <summary>
        /// The database file behind an ODBC data source (its DBQ, or Database, entry in the user's or
        /// the machine's odbc.ini); "" when the data source is not there.
        /// </summary>
        public static string GetDirCatalogoODBCDataSource(string pDSN)
        {
            foreach (bool wLocalMachine in new bool[] { false, true })
            {
                Dictionary<string, string> wEntradas;
                string wValor;
                if (LeerOdbcIni(wLocalMachine).TryGetValue(pDSN, out wEntradas) && (wEntradas.TryGetValue("DBQ", out wValor) || wEntradas.TryGetValue("Database", out wValor)))
                    return wValor;
            }
            return string.Empty;
        }

        /// <summary>The names of the marked (true) properties of a projection; null when none is marked.</summary>
        public static List<string> GetValoresProyeccion(object pProyeccion)
        {
            List<string> wLista = new List<string>();
            foreach (PropertyInfo wProp in pProyeccion.GetType().GetProperties())
            {
                if (wProp.PropertyType == typeof(bool) && (bool)wProp.GetValue(pProyeccion)) wLista.Add(wProp.Name);
            }
            return wLista.Count > 0 ? wLista : null;
        }

        /// <summary>A copy of the row, of its own type, with only the named properties set.</summary>
        public static object Proyectar(object pFila, List<string> pCampos)
        {
            object wCopia = Activator.CreateInstance(pFila.GetType());
            foreach (string wCampo in pCampos)
            {
                PropertyInfo wProp = pFila.GetType().GetProperty(wCampo);
                if (wProp != null) wProp.SetValue(wCopia, wProp.GetValue(pFila));
            }
            return wCopia;
        }

        /// <summary>The column's value as a double; 0 when NULL.</summary>
        public static double GetDouble(IDataRecord pRegistro, string pColumna)
        {
            object wValor = pRegistro[pColumna];
            return wValor is DBNull ? 0 : Convert.ToDouble(wValor, CultureInfo.InvariantCulture);
        }

        /// <summary>The column's value as an int; 0 when NULL.</summary>
        public static int GetInt(IDataRecord pRegistro, string pColumna)
        {
            object wValor = pRegistro[pColumna];
            return wValor is DBNull ? 0 : Convert.ToInt32(wValor, CultureInfo.InvariantCulture);
        }

        /// <summary>The column's value as a decimal; 0 when NULL.</summary>
        public static decimal GetDecimal(IDataRecord pRegistro, string pColumna)
        {
            object wValor = pRegistro[pColumna];
            return wValor is DBNull ? 0 : Convert.ToDecimal(wValor, CultureInfo.InvariantCulture);
        }

        /// <summary>The column's value as text, "" when NULL; trailing blanks dropped only when pTrim.</summary>
        public static string GetStr(IDataRecord pRegistro, string pColumna, bool pTrim)
        {
            string wValor = Convert.ToString(pRegistro[pColumna], CultureInfo.InvariantCulture);
            return pTrim ? wValor.TrimEnd() : wValor;
        }

        public static void Tracear(Exception pEx, bool pEsLocal)
        {
            Tracear(pEx);
        }

        public static void Tracear(string pMensaje, bool pEsLocal)
        {
            Trace.TraceInformation(pMensaje);
        }

        /// <summary>
        /// A filter value of the caller as a condition on pTabla.pCampo, its values added to the
        /// command as parameters in the order of their ? markers; "" for no value. The value is one
        /// value ("C1": equal to it) or a range ("C1:C9", either end may be blank), converted to
        /// pTipo. The fulfilment flags nocumplido, parcialmentecumplido and cumplido stand for the
        /// column cumplido being blank, 'P' or 'X': "true" asks for it, any other value for the rest.
        /// The condition comes between blanks, as the callers join conditions without them.
        /// </summary>
        public static string ParseStrToStrFiltro(string pValor, string pTabla, string pCampo, Type pTipo, OdbcCommand pCommand, TipoBD pTipoBD)
        {
            if (string.IsNullOrEmpty(pValor)) return string.Empty;
            string wColumna = pTabla + "." + pCampo;
            string[] wCumplido = { "nocumplido", "", "parcialmentecumplido", "P", "cumplido", "X" };
            int wFlag = Array.IndexOf(wCumplido, pCampo.ToLowerInvariant());
            if (wFlag >= 0)
            {
                pCommand.Parameters.AddWithValue("@" + pCampo, wCumplido[wFlag + 1]);
                return " COALESCE(" + pTabla + ".cumplido, '') " + (pValor.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? "=" : "<>") + " ? ";
            }
            string[] wRango = pValor.Split(':');
            if (wRango.Length != 2)
            {
                pCommand.Parameters.AddWithValue("@" + pCampo, Convert.ChangeType(pValor.Trim(), pTipo, CultureInfo.InvariantCulture));
                return " " + wColumna + " = ? ";
            }
            List<string> wCondiciones = new List<string>();
            if (!string.IsNullOrWhiteSpace(wRango[0]))
            {
                pCommand.Parameters.AddWithValue("@" + pCampo + "Desde", Convert.ChangeType(wRango[0].Trim(), pTipo, CultureInfo.InvariantCulture));
                wCondiciones.Add(wColumna + " >= ?");
            }
            if (!string.IsNullOrWhiteSpace(wRango[1]))
            {
                pCommand.Parameters.AddWithValue("@" + pCampo + "Hasta", Convert.ChangeType(wRango[1].Trim(), pTipo, CultureInfo.InvariantCulture));
                wCondiciones.Add(wColumna + " <= ?");
            }
            return wCondiciones.Count == 0 ? string.Empty : " (" + string.Join(" AND ", wCondiciones) + ") ";
        }

        /// <summary>
        /// Loads the company's own routine assembly, the file named after the company (pClave +
        /// ".dll") in the folder of the setting RutinasMonitorCliente, and keeps an object of its
        /// routine class under pClave. With no folder set, the company has none.
        /// </summary>
        public static void CargarAssmeblyCliente(string pClave, Dictionary<string, object> pOrigenRutina, string pRutina)
        {
            string wCarpeta = GetParametroFromConfig("", "RutinasMonitorCliente", false);
            if (string.IsNullOrEmpty(wCarpeta)) return;
            pOrigenRutina[pClave] = CargarRutinas(Path.Combine(wCarpeta, pClave + ".dll"), pRutina);
        }

        /// <summary>
        /// Loads the standard routine assembly, the file of the setting RutinasMonitorEstandar
        /// (beside the library when the path is relative), and keeps an object of its routine class
        /// under pClave. With no file set, there is none.
        /// </summary>
        public static void CargarAssemblyEstandar(string pClave, Dictionary<string, object> pOrigenRutina, string pRutina)
        {
            string wArchivo = GetParametroFromConfig("", "RutinasMonitorEstandar", false);
            if (string.IsNullOrEmpty(wArchivo)) return;
            pOrigenRutina[pClave] = CargarRutinas(wArchivo, pRutina);
        }

        /// <summary>An object of the assembly's class that has the routine, else of its first class.</summary>
        private static object CargarRutinas(string pArchivo, string pRutina)
        {
            Assembly wAssembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(Util).Assembly.Location), pArchivo));
            List<Type> wClases = new List<Type>(wAssembly.GetExportedTypes()).FindAll(t => t.IsClass && !t.IsAbstract);
            Type wClase = wClases.Find(t => t.GetMethod(pRutina) != null) ?? wClases[0];
            return Activator.CreateInstance(wClase);
        }

        /// <summary>
        /// Runs the routine with the parameters in order on the company's routine object; when it has
        /// no such routine and pBuscarEnEstandar, on the standard one. Null when none runs it.
        /// </summary>
        public static object EjecutarRutinaCliente(object pCliente, Type pTipoCliente, List<object> pParametros, string pRutina, bool pBuscarEnEstandar, object pEstandar, Type pTipoEstandar)
        {
            MethodInfo wRutina = pTipoCliente.GetMethod(pRutina);
            if (wRutina != null) return wRutina.Invoke(pCliente, pParametros.ToArray());
            return pBuscarEnEstandar ? EjecutarRutinaEstandarMonitorCarga(pEstandar, pTipoEstandar, pParametros, pRutina) : null;
        }

        /// <summary>Runs the monitor's load routine with the parameters in order on the standard routine object; null when it has no such routine.</summary>
        public static object EjecutarRutinaEstandarMonitorCarga(object pEstandar, Type pTipoEstandar, List<object> pParametros, string pRutina)
        {
            MethodInfo wRutina = pTipoEstandar.GetMethod(pRutina);
            return wRutina == null ? null : wRutina.Invoke(pEstandar, pParametros.ToArray());
        }

        /// <summary>pImporte1 plus or minus pImporte2 ("+" or "-"), currency by currency, as a new amount.</summary>
        public static PSIGContracts.Importes OperarImportes(PSIGContracts.Importes pImporte1, PSIGContracts.Importes pImporte2, string pOperacion)
        {
            return new PSIGContracts.Importes
            {
                ImporteMN = Operar(pImporte1.ImporteMN, pImporte2.ImporteMN, pOperacion),
                ImporteMR = Operar(pImporte1.ImporteMR, pImporte2.ImporteMR, pOperacion),
                ImporteTR = Operar(pImporte1.ImporteTR, pImporte2.ImporteTR, pOperacion)
            };
        }

        /// <summary>Every currency of pImporte operated ("*") with pFactor, as a new amount.</summary>
        public static PSIGContracts.Importes OperarImportes(PSIGContracts.Importes pImporte, int pFactor, string pOperacion)
        {
            return OperarImportes(pImporte, new PSIGContracts.Importes { ImporteMN = pFactor, ImporteMR = pFactor, ImporteTR = pFactor }, pOperacion);
        }

        /// <summary>
        /// pSaldos1 plus or minus pSaldos2, amount by amount, as a new result with the names of
        /// pSaldos1 and the later of the two last-movement dates.
        /// </summary>
        public static PSIGContracts.SaldosContablesImportes OperarSaldosContImportes(PSIGContracts.SaldosContablesImportes pSaldos1, PSIGContracts.SaldosContablesImportes pSaldos2, string pOperacion)
        {
            return new PSIGContracts.SaldosContablesImportes
            {
                SaldoInicial = OperarImportes(pSaldos1.SaldoInicial, pSaldos2.SaldoInicial, pOperacion),
                Debitos = OperarImportes(pSaldos1.Debitos, pSaldos2.Debitos, pOperacion),
                Creditos = OperarImportes(pSaldos1.Creditos, pSaldos2.Creditos, pOperacion),
                SaldoFinal = OperarImportes(pSaldos1.SaldoFinal, pSaldos2.SaldoFinal, pOperacion),
                AjusteDebe = OperarImportes(pSaldos1.AjusteDebe, pSaldos2.AjusteDebe, pOperacion),
                AjusteHaber = OperarImportes(pSaldos1.AjusteHaber, pSaldos2.AjusteHaber, pOperacion),
                NombreRubro = pSaldos1.NombreRubro,
                MonedaRubro = pSaldos1.MonedaRubro,
                NombreCodigo = pSaldos1.NombreCodigo,
                SignoRubro = pSaldos1.SignoRubro,
                Rubro = pSaldos1.Rubro,
                Codigo = pSaldos1.Codigo,
                FechaUltimoMovimiento = pSaldos1.FechaUltimoMovimiento > pSaldos2.FechaUltimoMovimiento ? pSaldos1.FechaUltimoMovimiento : pSaldos2.FechaUltimoMovimiento
            };
        }

        /// <summary>The closing (F) and opening (I) balance of pSaldos operated ("*") with pFactor; the movements stay.</summary>
        public static PSIGContracts.SaldosContablesImportes OperarSaldosFyI(PSIGContracts.SaldosContablesImportes pSaldos, int pFactor, string pOperacion)
        {
            pSaldos.SaldoFinal = OperarImportes(pSaldos.SaldoFinal, pFactor, pOperacion);
            pSaldos.SaldoInicial = OperarImportes(pSaldos.SaldoInicial, pFactor, pOperacion);
            return pSaldos;
        }

        /// <summary>Changes the sign of every amount of pSaldos.</summary>
        public static void SaldosContImportesNegativo(PSIGContracts.SaldosContablesImportes pSaldos)
        {
            pSaldos.SaldoInicial = OperarImportes(pSaldos.SaldoInicial, -1, "*");
            pSaldos.Debitos = OperarImportes(pSaldos.Debitos, -1, "*");
            pSaldos.Creditos = OperarImportes(pSaldos.Creditos, -1, "*");
            pSaldos.SaldoFinal = OperarImportes(pSaldos.SaldoFinal, -1, "*");
            pSaldos.AjusteDebe = OperarImportes(pSaldos.AjusteDebe, -1, "*");
            pSaldos.AjusteHaber = OperarImportes(pSaldos.AjusteHaber, -1, "*");
        }

        private static double Operar(double pValor1, double pValor2, string pOperacion)
        {
            switch (pOperacion)
            {
                case "+": return pValor1 + pValor2;
                case "-": return pValor1 - pValor2;
                case "*": return pValor1 * pValor2;
            }
            throw new Exception("Operación no válida: " + pOperacion);
        }
    }
}
