using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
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
    }
}
