// Stand-in for the routine assemblies that fill a monitor's routine columns ("columna1" to
// "columna10"): the standard one and each company's own, both outside this project. The monitor
// loads the file that its settings name (RutinasMonitorEstandar; RutinasMonitorCliente for a
// company's own) and calls the monitor's load routine (param_monitor.rutinac) once per routine
// column of each row. This one has the routine CargaMonitor, which fills the column with the
// document's type and number.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectionUtils;
using DBClases;
using PSIGContracts;

namespace RutinasMonitor
{
    public class Rutinas
    {
        /// <summary>Adds the row's cell of the first routine column that it has none of yet.</summary>
        public void CargaMonitor(DBParamDoc pParamDoc, DBParam_Sistema pParamSis, DBParamFac pParamFac, OdbcDataReader pReader,
            List<Campo> pDatos, MonitorContract pMonitor, ConnectionClass pConnectionClass, string pCodMonitor)
        {
            Header wColumna = pMonitor.Cabezal.Find(h => h.llamarRutina && !pDatos.Exists(d => d.idColumna == h.idColumna));
            if (wColumna == null) return;
            pDatos.Add(new Campo { idColumna = wColumna.idColumna, ValorStr = Convert.ToString(pReader["tipodoc"]).TrimEnd() + " " + Convert.ToString(pReader["numero"]) });
        }
    }
}
