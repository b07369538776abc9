// Stand-in for the desktop program that carries out automatic actions. The real program is outside
// this project; this one does the part the library talks to: it takes each accimarc row that has no
// accierr row yet, reads that transaction's accipar variables and, for VerIMGTransaccion and
// VerIMGAsiento, lists in accipars the image files of the document that it finds in the Direccion
// folder, then writes an accierr row with an empty retorno. With no file found, or for any other
// action, the accierr row carries the error. Tests and the example start it.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Threading;

namespace Stubs
{
    public class ProgramaAcciones : IDisposable
    {
        private static readonly string[] Imagenes = { ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff", ".bmp", ".pdf" };

        private readonly OdbcConnection mConexion;
        private readonly Thread mHilo;
        private volatile bool mDetener;

        public ProgramaAcciones(string pConnectionString)
        {
            this.mConexion = new OdbcConnection(pConnectionString);
            this.mConexion.Open();
            this.mHilo = new Thread(this.Atender) { IsBackground = true };
            this.mHilo.Start();
        }

        private void Atender()
        {
            while (!this.mDetener)
            {
                List<string[]> wPendientes = new List<string[]>();
                using (OdbcCommand wCmd = new OdbcCommand("SELECT transaccion, rutina FROM accimarc m WHERE NOT EXISTS (SELECT 1 FROM accierr e WHERE e.transaccion = m.transaccion)", this.mConexion))
                using (OdbcDataReader wDR = wCmd.ExecuteReader())
                {
                    while (wDR.Read()) wPendientes.Add(new string[] { wDR.GetString(0).Trim(), wDR.GetString(1).Trim() });
                }
                foreach (string[] wAccion in wPendientes) this.Ejecutar(wAccion[0], wAccion[1]);
                Thread.Sleep(100);
            }
        }

        private void Ejecutar(string pTransaccion, string pRutina)
        {
            Dictionary<string, string> wVariables = new Dictionary<string, string>();
            using (OdbcCommand wCmd = this.Comando("SELECT nombre, valor FROM accipar WHERE transaccion = ?", pTransaccion))
            using (OdbcDataReader wDR = wCmd.ExecuteReader())
            {
                while (wDR.Read()) wVariables[wDR.GetString(0).Trim()] = wDR.IsDBNull(1) ? "" : wDR.GetString(1).Trim();
            }

            string wDocumento;
            if (pRutina == "VerIMGTransaccion")
                wDocumento = wVariables["FechaFacturas"] + "_" + wVariables["TipoDocFacturas"] + "_" + wVariables["NumeroFacturas"];
            else if (pRutina == "VerIMGAsiento")
                wDocumento = wVariables["FechaAsiento"] + "_" + wVariables["LoteAsiento"] + "_" + wVariables["NumeroAsiento"];
            else
            {
                this.Comando("INSERT INTO accierr (transaccion, retorno, datosret) VALUES (?, ?, ?)", pTransaccion, "Acción desconocida", pRutina).ExecuteNonQuery();
                return;
            }

            // A file belongs to the document when its name is the document's name followed by the
            // extension or by "_".
            string wCarpeta = wVariables["Direccion"];
            List<string> wArchivos = new List<string>();
            if (Directory.Exists(wCarpeta))
            {
                foreach (string wArchivo in Directory.GetFiles(wCarpeta))
                {
                    string wNombre = Path.GetFileName(wArchivo);
                    if ((Path.GetFileNameWithoutExtension(wNombre) == wDocumento || wNombre.StartsWith(wDocumento + "_")) && Array.IndexOf(Imagenes, Path.GetExtension(wNombre).ToLowerInvariant()) >= 0)
                        wArchivos.Add(wNombre);
                }
            }
            wArchivos.Sort();

            if (wArchivos.Count == 0)
            {
                this.Comando("INSERT INTO accierr (transaccion, retorno, datosret) VALUES (?, ?, ?)", pTransaccion, "No se encontraron imágenes", wDocumento).ExecuteNonQuery();
                return;
            }
            for (int i = 0; i < wArchivos.Count; i++)
                this.Comando("INSERT INTO accipars (transaccion, nombre, tipo, valor) VALUES (?, ?, 'S', ?)", pTransaccion, "Archivo" + (i + 1), wArchivos[i]).ExecuteNonQuery();
            this.Comando("INSERT INTO accierr (transaccion, retorno, datosret) VALUES (?, '', '')", pTransaccion).ExecuteNonQuery();
        }

        private OdbcCommand Comando(string pSql, params object[] pValores)
        {
            OdbcCommand wCmd = new OdbcCommand(pSql, this.mConexion);
            foreach (object wValor in pValores) wCmd.Parameters.AddWithValue("?", wValor);
            return wCmd;
        }

        public void Dispose()
        {
            this.mDetener = true;
            this.mHilo.Join();
            this.mConexion.Dispose();
        }
    }
}
