/*
 * Paginacion passes paging requests through to DALPaginacion. GetPagingEntity resolves the paging
 * description for an entity. The two paging methods send that description, with projection,
 * filters and page size, to the DAL instance created in the constructor.
 */
using System;
using System.Collections.Generic;
using PSIGContracts;
using DALDataObjectEspecificos;
using ConnectionUtils;
using UtilQuery;

namespace DotNet
{
    public class Paginacion:TablasDotNet
    {
        private DALPaginacion dalPaginacion;

        UtilQueries l_utilQuery = new UtilQueries();

        public Paginacion()
        {
            dalPaginacion = new DALPaginacion();
        }

        public PagingEntity GetPagingEntity(EntidadPaginar pEntidadPaginar, ConnectionClass pConnectionClass, string pConnectionString, string pEmpresa, bool pLocal)
        {
            // A fresh DALPaginacion is used here instead of the field, so this call does not share
            // the instance the paging methods use.
            DALPaginacion _dal = new DALPaginacion();
            return _dal.GetPagingEntity(pEntidadPaginar, pConnectionClass, pConnectionString, pEmpresa, pLocal);
        }

        public PagingResult PaginacionEntidad(PagingEntity pPagingEntity, List<DbField> pParamPagingFields, int pCantidad, List<string> pProyeccion, List<DbField> pFiltros, ConnectionClass pConnectionClass,DatosLlamada pDatosLlamada, string pConnectionString)
        {
            PagingResult _ret = null;

            try
            {
                // Any exception from the DAL reaches the caller, since the catch only rethrows it,
                // so a result is returned only when the DAL call succeeds.
                _ret = dalPaginacion.PaginacionEntidad(pPagingEntity, pParamPagingFields, pCantidad, pProyeccion, pFiltros, pConnectionClass, pDatosLlamada, pConnectionString);
            }
            catch (Exception e)
            {
                throw e;
            }

            return _ret;
        }

        public PagingResult PaginacionEntidadPagina(PagingEntity pPagingEntity, int pPagina, int pCantidad, List<string> pProyeccion, List<DbField> pFiltros, ConnectionClass pConnectionClass, string pConnectionString)
        {
            PagingResult _ret = null;

            try
            {
                // Here the page is chosen by page number instead of paging field values, and null
                // is passed where PaginacionEntidad supplies DatosLlamada.
                _ret = dalPaginacion.PaginacionEntidadPagina(pPagingEntity, pPagina, pCantidad, pProyeccion, pFiltros, pConnectionClass,null, pConnectionString);
            }
            catch (Exception e)
            {
                throw e;
            }

            return _ret;
        }
    }
}
