using System;
using ConnectionUtils;
using DALDataObject;
using DBClases;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Reads the company's ledger balances and their dates.
    /// </summary>
    public class DALSaldosContables
    {
        private TipoBD mTipoBD;

        public DALSaldosContables(TipoBD pTipoBD)
        {
            this.mTipoBD = pTipoBD;
        }

        /// <summary>
        /// With pComienzoEjercicio, the first day of the fiscal year that holds pFecha, moved pDelta
        /// years (fiscal years start on the day and month of param_control.iniejer); otherwise the
        /// date of the last update of the balances (param_control.ultimaact).
        /// </summary>
        public DateTime GetFechaUltimaActualizacion(bool pComienzoEjercicio, DateTime pFecha, int pDelta, ConnectionClass pConnectionClass)
        {
            DBParam_Control wControl = UtilDAL.LeerUno<DBParam_Control>(pConnectionClass, "SELECT * FROM param_control");
            if (!pComienzoEjercicio)
                return wControl.UltimaAct.Value;
            DateTime wInicio = wControl.IniEjer.Value.AddYears(pFecha.Year - wControl.IniEjer.Value.Year);
            if (wInicio > pFecha.Date)
                wInicio = wInicio.AddYears(-1);
            return wInicio.AddYears(pDelta);
        }
    }
}
