/*
 * Checks DatosSistema sign-in and sign-out, denied actions, company grants, company lists from
 * log-in or from ODBC files, the system company setting and the process-wide buffer. The class
 * joins the Solos collection, whose DisableParallelization keeps it from running alongside other
 * tests, because it changes environment variables, process settings and a shared buffer. The
 * constructor seeds one user, two company grants and one denied action only while usuarios is
 * empty, so with the shared fixture the rows go in once. All calls act as that one user with
 * log-in, varying only the password and the company.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConnectionUtils;
using DALDataObject;
using PSIGContracts;
using Xunit;

namespace DotNet.Tests
{
    /// <summary>These tests change the settings file, the ODBC environment and the process buffer: they run alone.</summary>
    [CollectionDefinition("Solos", DisableParallelization = true)]
    public class Solos { }

    [Collection("Solos")]
    public class DatosSistemaTests : IClassFixture<BaseDatos>
    {
        private readonly BaseDatos mBD;
        private readonly DatosSistema mSistema = new DatosSistema(TipoBD.PostgreSQL);

        public DatosSistemaTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            // The count guard stops a second insert, since xUnit runs this constructor before
            // every test.
            if (Convert.ToInt64(pBD.Escalar("SELECT count(*) FROM usuarios")) > 0) return;
            pBD.Ejecutar("INSERT INTO usuarios VALUES ('ana', 'secreta')");
            // EMP2 is inserted first, so the expected EMP1, EMP2 shows that GetEmpresas returns an
            // order other than insertion order.
            pBD.Ejecutar("INSERT INTO usuario_empresas VALUES ('ana', 'EMP2'), ('ana', 'EMP1')");
            // The single denied action that AnActionIsAllowedUnlessItIsDenied relies on.
            pBD.Ejecutar("INSERT INTO usuario_denegados VALUES ('ana', 'Facturas', 'Anular', '')");
        }

        private static DatosLlamada Llamada(string pClave, string pEmpresa = "EMP1")
        {
            return new DatosLlamada { Usuario = "ana", Clave = pClave, Empresa = pEmpresa, EsConLogIn = true };
        }

        [Fact]
        public void SignsInOnlyWithTheRightPasswordAndSignsOut()
        {
            Assert.False(this.mSistema.ValidarUsuario(Llamada("otra"), TipoBD.PostgreSQL, this.mBD.ConnectionString, null, "ds").Correcto);
            // LogOut also fails with a wrong password.
            Assert.False(this.mSistema.LogOut(Llamada("otra"), TipoBD.PostgreSQL, "ds"));

            Assert.True(this.mSistema.ValidarUsuario(Llamada("secreta"), TipoBD.PostgreSQL, this.mBD.ConnectionString, null, "ds").Correcto);
            Assert.True(this.mSistema.LogOut(Llamada("secreta"), TipoBD.PostgreSQL, "ds"));
            // A second LogOut after a successful one returns false, so a session closes only once.
            Assert.False(this.mSistema.LogOut(Llamada("secreta"), TipoBD.PostgreSQL, "ds"));
        }

        [Fact]
        public void AnActionIsAllowedUnlessItIsDenied()
        {
            Assert.True(this.mSistema.ValidarPermisoAccionSistema(Llamada("secreta"), "Facturas", "Consultar", TipoBD.PostgreSQL, this.mBD.ConnectionString, null, "T1", null));
            // Only the explicitly denied action is refused; another action in the same window is
            // allowed.
            Assert.False(this.mSistema.ValidarPermisoAccionSistema(Llamada("secreta"), "Facturas", "Anular", TipoBD.PostgreSQL, this.mBD.ConnectionString, null, "T1", null));
        }

        [Fact]
        public void AUserMayUseOnlyHisCompanies()
        {
            Assert.True(this.mSistema.UsuarioEmpresaValida(Llamada("secreta", "EMP2"), TipoBD.PostgreSQL, this.mBD.ConnectionString, null, "T1"));
            // EMP3 has no grant row, so it is refused.
            Assert.False(this.mSistema.UsuarioEmpresaValida(Llamada("secreta", "EMP3"), TipoBD.PostgreSQL, this.mBD.ConnectionString, null, "T1"));
        }

        [Fact]
        public void TheCompaniesAreTheUsersWithLogInElseTheDataSources()
        {
            Assert.Equal(new[] { "EMP1", "EMP2" }, this.mSistema.GetEmpresas(Llamada("secreta"), TipoBD.PostgreSQL, this.mBD.ConnectionString, null));

            // ODBCSYSINI names the directory holding the system odbc.ini, while ODBCINI names the
            // user file itself.
            string wDir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(wDir, "odbc.ini"), "[Sistema]\nDriver=PostgreSQL Unicode\n");
            // The user file lists Ventas under [ODBC Data Sources] and also has a [ Compras ]
            // section padded with spaces; the expected Ventas, Compras shows that both are read
            // and the spaces trimmed.
            File.WriteAllText(Path.Combine(wDir, "usuario.ini"), "[ODBC Data Sources]\nVentas=PostgreSQL Unicode\n\n[Ventas]\nDriver=PostgreSQL Unicode\nDatabase=v\n\n[ Compras ]\nDriver=X\n");
            // Kept so that finally can restore them, since environment variables are process-wide.
            string wSysIni = Environment.GetEnvironmentVariable("ODBCSYSINI"), wIni = Environment.GetEnvironmentVariable("ODBCINI");
            try
            {
                Environment.SetEnvironmentVariable("ODBCSYSINI", wDir);
                Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(wDir, "usuario.ini"));
                DatosLlamada wSinLogIn = new DatosLlamada { EsConLogIn = false, LocalMachine = false };
                // Without log-in, the companies come from the user file's data sources.
                Assert.Equal(new[] { "Ventas", "Compras" }, this.mSistema.GetEmpresas(wSinLogIn, TipoBD.PostgreSQL, this.mBD.ConnectionString, null));
                // With true, the result is the system file's one section.
                Assert.Equal(new[] { "Sistema" }, this.mSistema.GetODBCDataSources(true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ODBCSYSINI", wSysIni);
                Environment.SetEnvironmentVariable("ODBCINI", wIni);
            }
        }

        [Fact]
        public void TheSystemCompanyIsSetAndAnEmptyOneIsAnError()
        {
            this.mSistema.SetEmpresaSistema("GLOBAL", false);
            Assert.Equal("GLOBAL", this.mSistema.EmpresaSistema(false));

            this.mSistema.SetEmpresaSistema("", false);
            // An empty value is stored, but reading it back throws.
            Assert.Equal("La Empresa Global no esta configurada", Assert.Throws<Exception>(() => this.mSistema.EmpresaSistema(false)).Message);
        }

        [Fact]
        public void TheBufferIsMeasuredAndClearedPerCompany()
        {
            // Only the change from the starting size is checked, because the buffer is
            // process-wide and may already hold entries.
            long wAntes = this.mSistema.GetBufferSize(false);
            // One system-parameter read for this company adds exactly one entry.
            BufferPSIG.Instance(false).GetParamSys(this.mBD.Conexion, "");
            Assert.Equal(wAntes + 1, this.mSistema.GetBufferSize(false));

            // Clearing another company leaves the entry, and clearing this database's name removes
            // it, so entries are kept per company.
            this.mSistema.BorrarBuffer("otra", false);
            Assert.Equal(wAntes + 1, this.mSistema.GetBufferSize(false));
            this.mSistema.BorrarBuffer(this.mBD.Nombre, false);
            Assert.Equal(wAntes, this.mSistema.GetBufferSize(false));
        }
    }
}
