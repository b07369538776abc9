using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using ConnectionUtils;
using DALDataObject;

namespace DotNet.Tests
{
    /// <summary>
    /// A fresh company database made from db/schema.sql on the server that the test script started
    /// (PGHOST, PGPORT), with an open connection to it. Each test class gets its own. The tables of
    /// the sign-in and permission stand-in (stubs/sistema.sql) are in it too: it is also the system
    /// database.
    /// </summary>
    public class BaseDatos : IDisposable
    {
        public static readonly string Raiz = BuscarRaiz();
        public static readonly string ArchivoConfiguracion = CopiarConfiguracion();

        private readonly HashSet<string> mCargados = new HashSet<string>();

        public string Nombre { get; private set; }
        public string ConnectionString { get; private set; }
        public ConnectionClass Conexion { get; private set; }

        public BaseDatos()
        {
            this.Nombre = "t" + Guid.NewGuid().ToString("N");
            using (OdbcConnection wServidor = new OdbcConnection(Cadena("postgres")))
            {
                wServidor.Open();
                new OdbcCommand("CREATE DATABASE " + this.Nombre, wServidor).ExecuteNonQuery();
            }
            this.ConnectionString = Cadena(this.Nombre);
            OdbcConnection wConexion = new OdbcConnection(this.ConnectionString);
            wConexion.Open();
            new OdbcCommand(File.ReadAllText(Path.Combine(Raiz, "db", "schema.sql")), wConexion).ExecuteNonQuery();
            new OdbcCommand(File.ReadAllText(Path.Combine(Raiz, "stubs", "sistema.sql")), wConexion).ExecuteNonQuery();
            this.Conexion = new ConnectionClass(wConexion, TipoBD.PostgreSQL);
            this.Conexion.ConnectionStringSistemaSeven = this.ConnectionString;
            this.Conexion.ContextoSevenSistema = new SevenDatos.SevenAuthEntities(this.ConnectionString);
        }

        public static string Cadena(string pBase)
        {
            return "Driver={PostgreSQL Unicode};Server=" + (Environment.GetEnvironmentVariable("PGHOST") ?? "127.0.0.1") +
                ";Port=" + (Environment.GetEnvironmentVariable("PGPORT") ?? "5432") + ";Database=" + pBase + ";Uid=postgres;";
        }

        /// <summary>Runs one statement with its values bound to the ? markers in order.</summary>
        public int Ejecutar(string pSql, params object[] pValores)
        {
            return UtilDAL.Comando(this.Conexion, pSql, pValores).ExecuteNonQuery();
        }

        /// <summary>Runs a data file of tests/DotNet.Tests once on this database.</summary>
        public void Cargar(string pArchivo)
        {
            lock (this.mCargados)
            {
                if (this.mCargados.Add(pArchivo))
                    this.Ejecutar(File.ReadAllText(Path.Combine(Raiz, "tests", "DotNet.Tests", pArchivo)));
            }
        }

        public object Escalar(string pSql, params object[] pValores)
        {
            return UtilDAL.Comando(this.Conexion, pSql, pValores).ExecuteScalar();
        }

        private static string BuscarRaiz()
        {
            string wDir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(wDir, "db", "schema.sql"))) wDir = Path.GetDirectoryName(wDir);
            return wDir;
        }

        /// <summary>The library's settings file, copied to a temporary file that the tests may change.</summary>
        private static string CopiarConfiguracion()
        {
            string wCopia = Path.GetTempFileName();
            File.Copy(Path.Combine(Raiz, "src", "DotNet.settings"), wCopia, true);
            Environment.SetEnvironmentVariable("ERP_SETTINGS", wCopia);
            return wCopia;
        }

        public void Dispose()
        {
            this.Conexion.OdbcConn.Dispose();
        }
    }
}
