/*
 * Tests of the Acciones class over a fixture database. One group stores an automatic action with
 * its variables and reads it back; the other reads the images of a document or ledger entry from
 * files in a folder. The constructor runs once per test. It points the RepositorioWS setting at a
 * new temporary repository and creates in it a folder named after the database, where the tests
 * write their image files. Acciones and ProgramaAcciones get the fixture's connection string, and
 * Dispose releases the ProgramaAcciones after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PSIGContracts;
using Stubs;
using Utils;
using Xunit;

namespace DotNet.Tests
{
    public class AccionesTests : IClassFixture<BaseDatos>, IDisposable
    {
        private readonly BaseDatos mBD;
        private readonly ProgramaAcciones mPrograma;
        private readonly Acciones mAcciones;
        private readonly string mCarpeta;

        public AccionesTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            this.mPrograma = new ProgramaAcciones(pBD.ConnectionString);
            this.mAcciones = new Acciones(pBD.ConnectionString);
            // The library looks in the company's folder inside the repository.
            string wRepositorio = Path.Combine(Path.GetTempPath(), "repo" + Guid.NewGuid().ToString("N"));
            // A Guid in the repository path gives each test its own empty folder, so image files
            // written by one test are not found by another.
            Util.SetParametroFromConfig("", "RepositorioWS", wRepositorio, false);
            // Ends in the directory separator so the tests can append a file name directly.
            this.mCarpeta = Directory.CreateDirectory(Path.Combine(wRepositorio, pBD.Nombre)).FullName + Path.DirectorySeparatorChar;
        }

        [Fact]
        public void AnActionTakesItsVariablesAndGivesItsResults()
        {
            // The file name is built from the date, document type and number given as variables
            // below; the action's single result is this name.
            File.WriteAllBytes(this.mCarpeta + "20240315_FC_12.jpg", new byte[] { 1, 2, 3 });
            List<Variable> wVariables = new List<Variable>
            {
                new Variable { Nombre = "FechaFacturas", Tipo = "F", Valor = "20240315" },
                new Variable { Nombre = "TipoDocFacturas", Tipo = "S", Valor = "FC" },
                new Variable { Nombre = "NumeroFacturas", Tipo = "N", Valor = "12" },
                new Variable { Nombre = "Direccion", Tipo = "S", Valor = this.mCarpeta },
            };

            string wId = this.mAcciones.SetAccionesAutomaticas("VerIMGTransaccion", wVariables, this.mBD.Conexion);
            List<Variable> wResultado = this.mAcciones.GetAccionesAutomaticas(wId, this.mBD.Conexion);

            // The stored request is marked with terminal WS and keeps one accipar row per
            // variable, four here.
            Assert.Equal("WS", this.mBD.Escalar("SELECT terminal FROM accimarc WHERE transaccion = ?", wId).ToString().Trim());
            Assert.Equal(4L, Convert.ToInt64(this.mBD.Escalar("SELECT count(*) FROM accipar WHERE transaccion = ?", wId)));
            Assert.Equal("20240315_FC_12.jpg", Assert.Single(wResultado).Valor);
        }

        [Fact]
        public void RequestsMadeInTheSameTenthOfASecondGetDifferentIds()
        {
            HashSet<string> wIds = new HashSet<string>();
            // HashSet.Add returns false on a repeated id, so 90 back-to-back requests fail on the
            // first duplicate.
            for (int i = 0; i < 90; i++)
                Assert.True(wIds.Add(this.mAcciones.SetAccionesAutomaticas("Otra", new List<Variable>(), this.mBD.Conexion)));
        }

        [Fact]
        public void AnActionThatAnswersWithAnErrorThrowsIt()
        {
            string wId = this.mAcciones.SetAccionesAutomaticas("Otra", new List<Variable>(), this.mBD.Conexion);

            // No action named Otra is known, so reading the result throws an exception with this
            // exact message.
            var wEx = Assert.Throws<Exception>(() => this.mAcciones.GetAccionesAutomaticas(wId, this.mBD.Conexion));
            Assert.Equal("Acción desconocida:Otra", wEx.Message);
        }

        [Fact]
        public void ReadsTheImagesOfADocumentAndOfALedgerEntry()
        {
            File.WriteAllBytes(this.mCarpeta + "20240315_FC_12.jpg", new byte[] { 1, 2, 3 });
            File.WriteAllBytes(this.mCarpeta + "20240315_FC_12_2.png", new byte[] { 4 });
            File.WriteAllBytes(this.mCarpeta + "20240316_L1_7.pdf", new byte[] { 5, 6 });
            // FC 1's file shares the prefix 20240315_FC_1 with FC 12's files, yet FC 12 must get
            // only its jpg and png, and FC 1 only this one file.
            File.WriteAllBytes(this.mCarpeta + "20240315_FC_1.jpg", new byte[] { 7 });

            List<Media> wDocumento = this.mAcciones.GetIMGTransaccion(new Transaccion { Fecha = new DateTime(2024, 3, 15), TipoDoc = "FC", Numero = "12" }, this.mBD.Conexion, "EMP");
            List<Media> wAsiento = this.mAcciones.GetIMGAsiento(new Asiento { Fecha = new DateTime(2024, 3, 16), Lote = "L1", Numero = 7 }, this.mBD.Conexion, "EMP");

            Assert.Equal(2, wDocumento.Count);
            Assert.Equal(new byte[] { 1, 2, 3 }, wDocumento.Find(m => m.Tipo == "jpg").Archivo);
            Assert.Equal("20240315_FC_12_2.png", wDocumento.Find(m => m.Tipo == "png").Nombre);
            Assert.Equal(new byte[] { 5, 6 }, Assert.Single(wAsiento).Archivo);
            Assert.Equal("pdf", wAsiento[0].Tipo);
            Assert.Equal(new byte[] { 7 }, Assert.Single(this.mAcciones.GetIMGTransaccion(new Transaccion { Fecha = new DateTime(2024, 3, 15), TipoDoc = "FC", Numero = "1" }, this.mBD.Conexion, "EMP")).Archivo);
        }

        [Fact]
        public void ADocumentWithoutImagesIsAnError()
        {
            // No file for 2024-01-01 FC 99 exists in the folder, so the read throws instead of
            // returning an empty list.
            var wEx = Assert.Throws<Exception>(() => this.mAcciones.GetIMGTransaccion(new Transaccion { Fecha = new DateTime(2024, 1, 1), TipoDoc = "FC", Numero = "99" }, this.mBD.Conexion, "EMP"));
            Assert.StartsWith("No se encontraron imágenes", wEx.Message);
        }

        public void Dispose()
        {
            this.mPrograma.Dispose();
        }
    }
}
