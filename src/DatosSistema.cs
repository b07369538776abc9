/*
 * Passes company, configuration, buffer and user-validation requests on to other components.
 * Authentication, logout, permission and company checks go to the ComponenteValidacion instance
 * for the database type given in each call. The system company name is read and written through
 * Util configuration, buffer operations go to DALDatosSistema, and the ODBC list comes from Util.
 */
using System;

using System.Collections.Generic;


using PSIGContracts;

using ConnectionUtils;

using Interfaces;

using DALDataObject;

using Utils;

using DALDataObjectEspecificos;

using Psig6Interop;

namespace DotNet
{
    public class DatosSistema
    {
        /// <summary>
        /// Set in the constructor, then replaced by each validation call with the instance for that
        /// call's database type. It therefore holds whichever instance was requested last.
        /// </summary>
        private ComponenteValidacion gComponenteValidacion;

        public DatosSistema(TipoBD pTipoBD)
        {
             gComponenteValidacion = ComponenteValidacion.GetInstance(pTipoBD);
        }


        public List<String> EmpresasPermitidasUsuario(string pUsuario, string pPassword)
        {
            return null;
        }

        public List<String> GetODBCDataSources(bool pLocalMachine)
        {
            Util clase_util = new Util();
            return clase_util.ODBCDataSources(pLocalMachine);
        }

        /// <summary>
        /// With login on, the field is refreshed for pTipoBD and the list comes from the validation
        /// component. Without login, the names are the ODBC data sources for the scope selected by
        /// pDatosLlamada.LocalMachine.
        /// </summary>
        public List<string> GetEmpresas(DatosLlamada pDatosLlamada, TipoBD pTipoBD, string pConnectionStringSistema, INotificacionEntidad pNotificacion)
        {
            List<string> Empresas = new List<string>();
            
            if (pDatosLlamada.EsConLogIn)
            {
                this.gComponenteValidacion = ComponenteValidacion.GetInstance(pTipoBD);
                Empresas = this.gComponenteValidacion.GetEmpresasUsuarioExcel(pDatosLlamada, pTipoBD, pConnectionStringSistema, pNotificacion);
            }
            else
            {
                Empresas = this.GetODBCDataSources(pDatosLlamada.LocalMachine);
            }
            return Empresas;
        }

       

        /// <summary>
        /// Reads the empresaSistema entry with an empty first argument. A null or empty value
        /// raises an exception instead of being returned, so a returned name is never empty.
        /// </summary>
        public string EmpresaSistema(bool pLocal)
        {
            string empresa = Util.GetParametroFromConfig("", "empresaSistema", pLocal);

            if (string.IsNullOrEmpty(empresa))
            {
                throw new System.Exception("La Empresa Global no esta configurada");
            }
            return empresa;
        }

        /// <summary>
        /// Writes the same empresaSistema key that EmpresaSistema reads, honouring the same pLocal
        /// choice.
        /// </summary>
        public void SetEmpresaSistema(string pEmpresa, bool pLocal)
        {
            Util.SetParametroFromConfig("", "empresaSistema", pEmpresa, pLocal);
        }

        /// <summary>
        /// A new DALDatosSistema is built on each call, so no DAL object is shared between
        /// BorrarBuffer and GetBufferSize.
        /// </summary>
        public void BorrarBuffer(string pOrigen, bool pEsLocal)
        {
            var dalSistema = new DALDataObjectEspecificos.DALDatosSistema();
            dalSistema.BorrarBuffer(pOrigen, pEsLocal);            
        }

        public long GetBufferSize(bool pEslocal)
        {
            var dalSistema = new DALDataObjectEspecificos.DALDatosSistema();
            return dalSistema.GetBufferSize(pEslocal);
        }

        /// <summary>
        /// This method and the ones after it fetch the validation instance for the given database
        /// type before delegating. That lets one DatosSistema serve calls for different database
        /// types.
        /// </summary>
        public Retorno ValidarUsuario(DatosLlamada pDatosLlamada, TipoBD pTipoBD, string pConnectionStringSistema, INotificacionEntidad pNotificacion, string pPrograma)
        {
            this.gComponenteValidacion = ComponenteValidacion.GetInstance(pTipoBD);

            return gComponenteValidacion.Autenticar(pDatosLlamada, pTipoBD, pConnectionStringSistema, pNotificacion, pPrograma);
        }

        public bool LogOut(DatosLlamada pDatosLlamada, TipoBD pTipoBD, string pPrograma)
        {
            this.gComponenteValidacion = ComponenteValidacion.GetInstance(pTipoBD);

            return gComponenteValidacion.LogOut(pDatosLlamada, pTipoBD, pPrograma);
            
        }

        public bool ValidarPermisoAccionSistema(DatosLlamada pDatosLlamada, string pControlador, string pAccion, TipoBD pTipoBD, string pConnectionStringSistema, INotificacionEntidad pNotificacion, string pTerminal, SevenDatos.SevenAuthEntities pContextoSistema)
        {
            this.gComponenteValidacion = ComponenteValidacion.GetInstance(pTipoBD);

            return  gComponenteValidacion.ValidarPermisoAccionSistema(pDatosLlamada, pControlador, pAccion, pTipoBD, pConnectionStringSistema, pNotificacion, pTerminal, pContextoSistema);
            
        }

        public bool UsuarioEmpresaValida(DatosLlamada pDatosLlamada, TipoBD pTipoBD, string pConnectionStringSistema, INotificacionEntidad pNotificacion, string pTerminal)
        {
            this.gComponenteValidacion = ComponenteValidacion.GetInstance(pTipoBD);

            return gComponenteValidacion.UsuarioEmpresaValida( pDatosLlamada,  pTipoBD,  pConnectionStringSistema,  pNotificacion ,pTerminal);

        }
    }      
}
