using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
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
            string wArchivo = pLocalMachine
                ? Path.Combine(Environment.GetEnvironmentVariable("ODBCSYSINI") ?? "/etc", "odbc.ini")
                : Environment.GetEnvironmentVariable("ODBCINI") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".odbc.ini");
            List<string> wFuentes = new List<string>();
            if (!File.Exists(wArchivo)) return wFuentes;
            foreach (string wLinea in File.ReadAllLines(wArchivo))
            {
                string wTexto = wLinea.Trim();
                if (wTexto.StartsWith("[") && wTexto.EndsWith("]")) wFuentes.Add(wTexto.Substring(1, wTexto.Length - 2).Trim());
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
            string wHome = Environment.GetEnvironmentVariable("HOME") ?? "";
            foreach (string wArchivo in new string[] { Environment.GetEnvironmentVariable("ODBCINI"), Path.Combine(wHome, ".odbc.ini"), "/etc/odbc.ini" })
            {
                if (string.IsNullOrEmpty(wArchivo) || !File.Exists(wArchivo)) continue;
                bool wEnSeccion = false;
                foreach (string wLinea in File.ReadAllLines(wArchivo))
                {
                    string wTexto = wLinea.Trim();
                    if (wTexto.StartsWith("["))
                        wEnSeccion = wTexto.Equals("[" + pDSN + "]", StringComparison.OrdinalIgnoreCase);
                    else if (wEnSeccion && wTexto.Contains("="))
                    {
                        string wClave = wTexto.Substring(0, wTexto.IndexOf('=')).Trim();
                        if (wClave.Equals("DBQ", StringComparison.OrdinalIgnoreCase) || wClave.Equals("Database", StringComparison.OrdinalIgnoreCase))
                            return wTexto.Substring(wTexto.IndexOf('=') + 1).Trim();
                    }
                }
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
    }
}
