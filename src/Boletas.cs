/*
 * Gathers boleta hours for the given filters by passing them to
 * DALDatosCalculados.GetBoletasClientes. Only the facturacion and contrato arguments are reshaped
 * first: each comma-separated string becomes a list, and a null or empty string becomes an empty
 * list. The other arguments pass through unchanged.
 */
using ConnectionUtils;
using PSIGContracts;
using System.Collections.Generic;
using System.Data.Odbc;
using Utils;

namespace DotNet
{
    public class Boletas : TablasDotNet
    {

        public Boletas(string p_connectionString)
            : base(p_connectionString)
        {
            this._AliasTabla = "";
        }

        public List<BoletasCliente> GetHoras(RangoString pClientes
                                                , RangoString pTecnicos
                                                , RangoDateTime pFechas
                                                , RangoDouble pBoletas
                                                , bool pSoloPendientes
                                                , string pFacturacion
                                                , string pContrato
                                                , int pMinutosMinimos
                                                , ConnectionClass pConnectionClass
                                                ,DatosLlamada pDatosLlamada)
        {
            DALDataObjectEspecificos.DALDatosCalculados _dalDC = new DALDataObjectEspecificos.DALDatosCalculados();
            List<string> _Contratos = new List<string>();
            List<string> _Facturaciones = new List<string>();
            // The lists start empty, so a null or empty pFacturacion or pContrato reaches the DAL
            // as an empty list rather than null.
            if (!string.IsNullOrEmpty(pFacturacion))
            {
                _Facturaciones = UtilStr.GetListFromString(pFacturacion, ',');
            }
            if (!string.IsNullOrEmpty(pContrato))
            {
                _Contratos = UtilStr.GetListFromString(pContrato, ',');
            }

            // The connection and pDatosLlamada are passed through untouched; the query and its
            // result come entirely from the DAL call.
            return _dalDC.GetBoletasClientes(pClientes, pTecnicos, pFechas, pBoletas, pSoloPendientes, _Facturaciones, _Contratos, pMinutosMinimos, pConnectionClass,pDatosLlamada);

        }
    }
}
