/*
 * Tests TipoNumerador.ObtenerNumeradoraUtilizar against the database of a shared BaseDatos
 * fixture. Each test first writes its own sequence: one tipo_numerador row and one numerador row
 * per store, each holding a last number. It then calls the method and checks both the returned
 * response and the ultnro value stored afterwards. The cases are reading without reserving,
 * reserving the next number of one store, setting a given number under each numeration type, and
 * asking for an id that does not exist.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace DotNet.Tests
{
    public class TipoNumeradorTests : IClassFixture<BaseDatos>
    {
        /// <summary>
        /// One fixture instance is shared by every test in the class, so rows written by one test
        /// stay visible to the others.
        /// </summary>
        private readonly BaseDatos mBD;
        private readonly TipoNumerador mNumerador;

        public TipoNumeradorTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            this.mNumerador = new TipoNumerador(pBD.ConnectionString);
        }

        /// <summary>
        /// The trailing arguments are read in pairs of store and last number: "L1", 41, "L2", 7
        /// writes two numerador rows under one new id.
        /// </summary>
        private string Secuencia(short pNumeracion, string pPorLocal, params object[] pLocalesUltimos)
        {
            // A fresh random id per call keeps the rows of each test apart in the shared database.
            string wId = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            this.mBD.Ejecutar("INSERT INTO tipo_numerador (docnumera, des, numeracion, local) VALUES (?, ?, ?, ?)", wId, "Facturas", pNumeracion, pPorLocal);
            for (int i = 0; i < pLocalesUltimos.Length; i += 2)
                this.mBD.Ejecutar("INSERT INTO numerador (docnumera, local, ultnro) VALUES (?, ?, ?)", wId, pLocalesUltimos[i], pLocalesUltimos[i + 1]);
            return wId;
        }

        /// <summary>
        /// Reads the stored last number so a test can tell whether the call wrote to the database.
        /// </summary>
        private int Ultimo(string pId, string pLocal)
        {
            return Convert.ToInt32(this.mBD.Escalar("SELECT ultnro FROM numerador WHERE docnumera = ? AND local = ?", pId, pLocal));
        }

        [Fact]
        public void ReadsTheSequenceWithItsStoresWithoutChangingIt()
        {
            string wId = this.Secuencia(1, "S", "L1", 41, "L2", 7);

            // With an empty store and no reservation, every store comes back, and the check on L1
            // below shows nothing was written.
            var wResp = this.mNumerador.ObtenerNumeradoraUtilizar(wId, "", false, -1, this.mBD.Conexion);

            Assert.Equal("Facturas", wResp.Descripcion);
            Assert.Equal(1, wResp.TipoNumeracion);
            Assert.Equal(2, wResp.Locales.Count);
            Assert.Contains(wResp.Locales, l => l.Local == "L1" && l.Numero == 41);
            Assert.Contains(wResp.Locales, l => l.Local == "L2" && l.Numero == 7);
            Assert.Equal(41, this.Ultimo(wId, "L1"));
        }

        [Fact]
        public void ReservesTheNextNumberOfOneStore()
        {
            string wId = this.Secuencia(2, "S", "L1", 41, "L2", 7);

            // Reserving for L2 returns only that store with 7 + 1 = 8 and stores 8 with today's
            // date, while L1 keeps 41.
            var wResp = this.mNumerador.ObtenerNumeradoraUtilizar(wId, "L2", true, -1, this.mBD.Conexion);

            Assert.Equal("L2", Assert.Single(wResp.Locales).Local);
            Assert.Equal(8, wResp.Locales[0].Numero);
            Assert.Equal(8, this.Ultimo(wId, "L2"));
            Assert.Equal(41, this.Ultimo(wId, "L1"));
            Assert.Equal(DateTime.Today, Convert.ToDateTime(this.mBD.Escalar("SELECT ultfecha FROM numerador WHERE docnumera = ? AND local = 'L2'", wId)));

            // This row leaves ultnro to the column default, and its first reserved number is
            // expected to be 1.
            this.mBD.Ejecutar("INSERT INTO numerador (docnumera, local) VALUES (?, 'L3')", wId);
            Assert.Equal(1, this.mNumerador.ObtenerNumeradoraUtilizar(wId, "L3", true, -1, this.mBD.Conexion).Locales[0].Numero);

            // Where the last number may be NULL, a NULL one is read as -1: the next is 0.
            this.mBD.Ejecutar("ALTER TABLE numerador ALTER COLUMN ultnro DROP NOT NULL");
            this.mBD.Ejecutar("INSERT INTO numerador (docnumera, local, ultnro) VALUES (?, 'L4', NULL)", wId);
            // Running on a task with a 20-second wait makes a hang fail the assertion instead of
            // blocking the test run.
            Task<PSIGContracts.ResponseNumerador> wNulo = Task.Run(() => this.mNumerador.ObtenerNumeradoraUtilizar(wId, "L4", true, -1, this.mBD.Conexion));
            Assert.True(wNulo.Wait(20000));
            Assert.Equal((0, 0), (wNulo.Result.Locales[0].Numero, this.Ultimo(wId, "L4")));

            // A store with no numerador row is an error, not an endless retry.
            Assert.Contains(wId, Assert.Throws<AggregateException>(() => Task.Run(() => this.mNumerador.ObtenerNumeradoraUtilizar(wId, "L9", true, -1, this.mBD.Conexion)).Wait(20000)).InnerException.Message);
        }

        [Fact]
        public void SetsAGivenNumberOnlyWhereTheSequenceAllowsIt()
        {
            string wPorLocal = this.Secuencia(1, "N", "", 41);
            // Type 1 without stores takes the given 10 and stores it, even though it is lower than
            // 41.
            Assert.Equal(10, this.mNumerador.ObtenerNumeradoraUtilizar(wPorLocal, "", true, 10, this.mBD.Conexion).Locales[0].Numero);
            Assert.Equal(10, this.Ultimo(wPorLocal, ""));

            string wSemiautomatica = this.Secuencia(3, "N", "", 41);
            // Type 3 rejects 41, which equals the current last number, but accepts 45.
            Assert.Throws<Exception>(() => this.mNumerador.ObtenerNumeradoraUtilizar(wSemiautomatica, "", true, 41, this.mBD.Conexion));
            Assert.Equal(45, this.mNumerador.ObtenerNumeradoraUtilizar(wSemiautomatica, "", true, 45, this.mBD.Conexion).Locales[0].Numero);
            Assert.Equal(45, this.Ultimo(wSemiautomatica, ""));

            string wAutomatica = this.Secuencia(2, "N", "", 41);
            // Type 2 rejects any given number, and the stored 41 stays unchanged.
            Assert.Throws<Exception>(() => this.mNumerador.ObtenerNumeradoraUtilizar(wAutomatica, "", true, 50, this.mBD.Conexion));
            Assert.Equal(41, this.Ultimo(wAutomatica, ""));

            string wSinLocal = this.Secuencia(1, "S", "L1", 41);
            // When rows are kept per store ("S"), an empty store with a given number is rejected.
            Assert.Throws<Exception>(() => this.mNumerador.ObtenerNumeradoraUtilizar(wSinLocal, "", true, 50, this.mBD.Conexion));
        }

        [Fact]
        public void AnUnknownSequenceIsAnError()
        {
            // The error for an unknown id must name that id in its message.
            var wEx = Assert.Throws<Exception>(() => this.mNumerador.ObtenerNumeradoraUtilizar("NOEXISTE", "", false, -1, this.mBD.Conexion));
            Assert.Contains("NOEXISTE", wEx.Message);
        }
    }
}
