// Stand-in for the sign-in and permission service, which is outside this project. It answers from a
// few tables of the system database named by the system connection string (stubs/sistema.sql):
// the users and their passwords, the companies each may use and what each may not see or do. It
// keeps the open sessions in memory. A user that is not there may do nothing.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using DALDataObject;
using Interfaces;
using PSIGContracts;
using Psig6Interop;

namespace SevenDatos
{
    /// <summary>The system database, named by its connection string.</summary>
    public class SevenAuthEntities
    {
        public SevenAuthEntities(string pConnectionString)
        {
            this.ConnectionString = pConnectionString;
        }

        public string ConnectionString { get; private set; }
    }
}

namespace Psig6Interop
{
    /// <summary>The answer to a sign-in.</summary>
    public class Retorno
    {
        public bool Correcto { get; set; }
        public string Mensaje { get; set; }
    }
}

namespace ConnectionUtils
{
    public class ComponenteValidacion
    {
        private static readonly Dictionary<TipoBD, ComponenteValidacion> Instancias = new Dictionary<TipoBD, ComponenteValidacion>();

        private readonly HashSet<string> mSesiones = new HashSet<string>();

        public static ComponenteValidacion GetInstance(TipoBD pTipoBD)
        {
            lock (Instancias)
            {
                if (!Instancias.ContainsKey(pTipoBD)) Instancias[pTipoBD] = new ComponenteValidacion();
                return Instancias[pTipoBD];
            }
        }

        public Retorno Autenticar(DatosLlamada pDatosLlamada, TipoBD pTipoBD, string pConnectionStringSistema, INotificacionEntidad pNotificacion, string pPrograma)
        {
            long wUsuarios = Convert.ToInt64(Escalar(pConnectionStringSistema, "SELECT count(*) FROM usuarios WHERE usuario = ? AND clave = ?", pDatosLlamada.Usuario, pDatosLlamada.Clave));
            if (wUsuarios == 0)
                return new Retorno { Correcto = false, Mensaje = "Usuario o clave incorrectos" };
            lock (this.mSesiones) this.mSesiones.Add(pDatosLlamada.Usuario + "|" + pPrograma);
            return new Retorno { Correcto = true, Mensaje = string.Empty };
        }

        /// <summary>Closes the user's sessions of the program; false when there was none.</summary>
        public bool LogOut(DatosLlamada pDatosLlamada, TipoBD pTipoBD, string pPrograma)
        {
            lock (this.mSesiones) return this.mSesiones.Remove(pDatosLlamada.Usuario + "|" + pPrograma);
        }

        public bool ValidarPermisoAccionSistema(DatosLlamada pDatosLlamada, string pControlador, string pAccion, TipoBD pTipoBD, string pConnectionStringSistema, INotificacionEntidad pNotificacion, string pTerminal, SevenDatos.SevenAuthEntities pContextoSistema)
        {
            return this.Permitido(pDatosLlamada, pControlador, pAccion, "", Sistema(pConnectionStringSistema, pContextoSistema));
        }

        public bool ValidarPermisoDato(DatosLlamada pDatosLlamada, string pObjeto, string pAccion, string pDato, TipoBD pTipoBD, string pConnectionStringSistema, SevenDatos.SevenAuthEntities pContextoSistema)
        {
            return this.Permitido(pDatosLlamada, pObjeto, pAccion, pDato, Sistema(pConnectionStringSistema, pContextoSistema));
        }

        public bool UsuarioEmpresaValida(DatosLlamada pDatosLlamada, TipoBD pTipoBD, string pConnectionStringSistema, INotificacionEntidad pNotificacion, string pTerminal)
        {
            return this.GetEmpresasUsuarioExcel(pDatosLlamada, pTipoBD, pConnectionStringSistema, pNotificacion).Contains(pDatosLlamada.Empresa);
        }

        public List<string> GetEmpresasUsuarioExcel(DatosLlamada pDatosLlamada, TipoBD pTipoBD, string pConnectionStringSistema, INotificacionEntidad pNotificacion)
        {
            List<string> wEmpresas = new List<string>();
            using (OdbcConnection wConexion = Abrir(pConnectionStringSistema))
            using (OdbcDataReader wDR = Comando(wConexion, "SELECT empresa FROM usuario_empresas WHERE usuario = ? ORDER BY empresa", pDatosLlamada.Usuario).ExecuteReader())
            {
                while (wDR.Read()) wEmpresas.Add(wDR.GetString(0).Trim());
            }
            return wEmpresas;
        }

        /// <summary>A known user may do what no row of usuario_denegados takes away from him.</summary>
        private bool Permitido(DatosLlamada pDatosLlamada, string pObjeto, string pAccion, string pDato, string pConnectionStringSistema)
        {
            if (pDatosLlamada == null) return false;
            if (Convert.ToInt64(Escalar(pConnectionStringSistema, "SELECT count(*) FROM usuarios WHERE usuario = ?", pDatosLlamada.Usuario)) == 0) return false;
            return Convert.ToInt64(Escalar(pConnectionStringSistema,
                "SELECT count(*) FROM usuario_denegados WHERE usuario = ? AND objeto = ? AND accion = ? AND (dato = '' OR dato = ?)",
                pDatosLlamada.Usuario, pObjeto, pAccion, pDato ?? "")) == 0;
        }

        private static string Sistema(string pConnectionStringSistema, SevenDatos.SevenAuthEntities pContextoSistema)
        {
            return string.IsNullOrEmpty(pConnectionStringSistema) && pContextoSistema != null ? pContextoSistema.ConnectionString : pConnectionStringSistema;
        }

        private static OdbcConnection Abrir(string pConnectionString)
        {
            OdbcConnection wConexion = new OdbcConnection(pConnectionString);
            wConexion.Open();
            return wConexion;
        }

        private static OdbcCommand Comando(OdbcConnection pConexion, string pSql, params object[] pValores)
        {
            OdbcCommand wCmd = new OdbcCommand(pSql, pConexion);
            foreach (object wValor in pValores) wCmd.Parameters.AddWithValue("?", wValor ?? DBNull.Value);
            return wCmd;
        }

        private static object Escalar(string pConnectionString, string pSql, params object[] pValores)
        {
            using (OdbcConnection wConexion = Abrir(pConnectionString))
                return Comando(wConexion, pSql, pValores).ExecuteScalar();
        }
    }
}
