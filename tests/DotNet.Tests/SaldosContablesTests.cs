/*
 * Tests SaldosContables against rows loaded from SaldosContables.sql. It covers expanding bases
 * and formulas into signed leaf accounts and the permission checks that drop or refuse accounts
 * and codes. It also covers picking a ledger's amount, closing and opening balances, credits,
 * debits and net movement, breakdowns and per-account positions. Statistics figures, account
 * statements and the economic groups of a code are tested as well. Every call passes the fixture's
 * connection and a DatosLlamada built by Llamada. The expected figures are worked out from the
 * script's movements in the inline comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectionUtils;
using DALDataObject;
using PSIGContracts;
using Utils;
using Xunit;

namespace DotNet.Tests
{
    public class SaldosContablesTests : IClassFixture<BaseDatos>
    {
        private readonly BaseDatos mBD;
        private readonly ConnectionClass c;
        private readonly SaldosContables mSaldos = new SaldosContables(TipoBD.PostgreSQL);

        public SaldosContablesTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            this.c = pBD.Conexion;
            // Runs on each construction, and xUnit constructs the class once per test.
            pBD.Cargar("SaldosContables.sql");
        }

        /// <summary>
        /// The default user is the one the asserts treat as seeing every account. The second user
        /// is restricted, and pConLogIn switches how its restrictions apply.
        /// </summary>
        private DatosLlamada Llamada(string pUsuario = "ana", bool pConLogIn = false)
        {
            return new DatosLlamada { Usuario = pUsuario, Empresa = this.mBD.Nombre, EsConLogIn = pConLogIn };
        }

        private static string Rubros(FormulaCalculada pFormula)
        {
            // Renders each leaf as account:sign, then the formula's overall sign after a slash,
            // e.g. "1101:1 1102:1 / -1".
            return string.Join(" ", pFormula.Rubros.Select(r => r.Rubro + ":" + r.Signo)) + " / " + pFormula.Signo;
        }

        [Fact]
        public void ExpandsABaseOrFormulaIntoSignedLeafAccounts()
        {
            // DISP = 11, an opened account: its children; chapter 1 has sign -1.
            Assert.Equal("1101:1 1102:1 / -1", Rubros(this.mSaldos.GetBaseExpandida("DISP", c, Llamada())));
            // NETO = 1201-2101: 2101 (chapter sign 1) under a minus keeps the chapter-signed balances apart.
            Assert.Equal("1201:1 2101:1 / -1", Rubros(this.mSaldos.GetBaseExpandida("NETO", c, Llamada())));

            // Builds ExpandirBase directly from the DAL's accounts, bases and chapters, so its
            // steps are checked apart from SaldosContables.
            var wDal = new DALDataObjectEspecificos.DALSaldosContables(TipoBD.PostgreSQL);
            ExpandirBase wExpandir = new ExpandirBase { Rubros = wDal.GetRubros(c, Llamada()), Bases = wDal.GetBases(c, Llamada()), Capitulos = wDal.GetCapitulos(c, "", false) };
            // GetFormulaDeBase resolves a single level: the base DISP gives 11, and the opened
            // account 11 gives the sum of its children.
            Assert.Equal("11", wExpandir.GetFormulaDeBase("DISP", c, Llamada()));
            Assert.Equal("1101+1102", wExpandir.GetFormulaDeBase("11", c, Llamada()));
            // A minus before a term gives that leaf sign -1, while the chapter sign stays on the
            // formula.
            Assert.Equal("1101:1 1102:-1 / -1", Rubros(wExpandir.ObtenerSuma("1101-1102", Llamada(), c)));
            // A nested base takes its term's sign and the formula's chapter sign, as its account written out would.
            Assert.Equal(new[] { "1101:1 1201:-1 / -1", "1201:-1 2101:1 / 1" }, new[] { "1101-CLIEN", "2101+CLIEN" }.Select(x => Rubros(wExpandir.ObtenerSuma(x, Llamada(), c))));
        }

        [Fact]
        public void LeavesOutWhatTheUserMayNotSee()
        {
            // With login on, the restricted user's expansion of DISP keeps only 1101, so 1102 is
            // left out rather than raising.
            Assert.Equal("1101:1 / -1", Rubros(new SaldosContables(TipoBD.PostgreSQL).GetBaseExpandida("DISP", c, Llamada("luis", true))));
            DateTime f;
            // Without login, the same user asking for 1102 directly gets an Exception whose
            // message names the account.
            Exception wEx = Assert.Throws<Exception>(() => this.mSaldos.GetSaldoFinal(true, "1102", "", false, new DateTime(2024, 2, 10), c, Llamada("luis"), out f, true, "MN"));
            Assert.Equal("No se tiene permiso sobre: 1102", wEx.Message);
            // Each code of a sum is checked on its own.
            wEx = Assert.Throws<Exception>(() => this.mSaldos.GetSaldoFinal(true, "1201", "C001+C002", false, new DateTime(2024, 2, 29), c, Llamada("luis"), out f, true, "MN"));
            // The message lists the account and then each refused code, separated by ", ". C001 is
            // allowed, so only C002 is listed.
            Assert.Equal("No se tiene permiso sobre: 1201, C002", wEx.Message);
            // Statistics refuse with PermisoException rather than the plain Exception the balance
            // calls throw.
            Assert.Throws<PermisoException>(() => this.mSaldos.GetEstadistica_Evolucion("VTA", "MN", "1", "A1", null, null, null, new DateTime(2024, 1, 1), new DateTime(2024, 2, 29), c, Llamada("luis")));
        }

        [Fact]
        public void AFormulaNamingAnUnknownBaseThrows()
        {
            // The message names only the missing term, XX, and not the whole formula.
            ExceptionDatoNoEncontrado wEx = Assert.Throws<ExceptionDatoNoEncontrado>(() => this.mSaldos.GetBaseExpandida("1101+XX", c, Llamada()));
            Assert.Equal("No se encontró la base XX", wEx.Message);
        }

        [Fact]
        public void PicksTheAmountOfALedger()
        {
            Importes wImporte = new Importes { ImporteMN = 1, ImporteMR = 2, ImporteTR = 3 };
            // MN, ME and TR pick ImporteMN, ImporteMR and ImporteTR. CT also picks ImporteMR, as
            // the expected 2 shows.
            Assert.Equal(new[] { 1.0, 2, 3, 2 }, new[] { "MN", "ME", "TR", "CT" }.Select(x => this.mSaldos.SaldoContable_Contabilidad(wImporte, x)));
            // Only MR and CT count as neither MN nor TR.
            Assert.Equal(new[] { false, true, false, true }, new[] { "MN", "MR", "TR", "CT" }.Select(x => this.mSaldos.SaldoContable_ContabilidadNoMNNoTR(x)));
            // An unknown ledger code throws instead of falling back to an amount.
            Assert.Throws<Exception>(() => this.mSaldos.SaldoContable_Contabilidad(wImporte, "XX"));
        }

        [Fact]
        public void GivesTheClosingAndOpeningBalanceAtADate()
        {
            DateTime f;
            // 1101: 1000 in January; February 5 -300, 10 +1640, 12 +200.
            Assert.Equal(2340, this.mSaldos.GetSaldoFinal(true, "1101", "", false, new DateTime(2024, 2, 10), c, Llamada(), out f, true, "MN").ImporteMN);
            // The opening balance at the same date leaves that day out: 1000 - 300 = 700. A null
            // code on the next line gives the same as "".
            Assert.Equal(700, this.mSaldos.GetSaldoInicial(true, "1101", "", false, new DateTime(2024, 2, 10), c, Llamada(), out f, null, null, true, "MN").ImporteMN);
            Assert.Equal(700, this.mSaldos.GetSaldoInicial(true, "1101", null, false, new DateTime(2024, 2, 10), c, Llamada(), out f, null, null, true, "MN").ImporteMN);
            // 1102 in US dollars: 100 in, 40 out.
            Importes wBanco = this.mSaldos.GetSaldoFinal(true, "1102", null, false, new DateTime(2024, 2, 29), c, Llamada(), out f, true, "ME");
            // MR and TR both hold 100 - 40 = 60. The out date comes back as February 10 although
            // the 29th was asked.
            Assert.Equal((2360.0, 60.0, 60.0), (wBanco.ImporteMN, wBanco.ImporteMR, wBanco.ImporteTR));
            Assert.Equal(new DateTime(2024, 2, 10), f);
            // C001 at February 20: 500 - 200; with C002: + 300.
            Assert.Equal(300, this.mSaldos.GetSaldoFinal(true, "1201", "C001", false, new DateTime(2024, 2, 20), c, Llamada(), out f, true, "MN").ImporteMN);
            // By February 29 C001 stands at 250, so 250 + 300 = 550.
            Assert.Equal(550, this.mSaldos.GetSaldoFinal(true, "1201", "C001+C002", false, new DateTime(2024, 2, 29), c, Llamada(), out f, true, "MN").ImporteMN);
            // A code after a minus is subtracted: 250 - 300, and - 300 alone.
            Assert.Equal(new[] { -50.0, -300 }, new[] { "C001-C002", "-C002" }.Select(x => this.mSaldos.GetSaldoFinal(true, "1201", x, false, new DateTime(2024, 2, 29), c, Llamada(), out f, true, "MN").ImporteMN));
            // A negated base first in the formula: C001's 300 at February 20 negated.
            Assert.Equal(-300, this.mSaldos.GetSaldoFinal(true, "-CLIEN", "C001", false, new DateTime(2024, 2, 20), c, Llamada(), out f, true, "MN").ImporteMN);
            // NETO at February 14: debtors 600 minus suppliers 700.
            Assert.Equal(-100, this.mSaldos.GetSaldoFinal(true, "NETO", "", false, new DateTime(2024, 2, 14), c, Llamada(), out f, true, "MN").ImporteMN);
        }

        [Fact]
        public void GivesCreditsDebitsAndTheNetMovement()
        {
            // f is passed by ref through each call and starts at MinValue.
            DateTime f = DateTime.MinValue;
            DateTime d = new DateTime(2024, 1, 15), h = new DateTime(2024, 2, 25);
            // From January 15 to February 25, the credits of 1101 are the 300 of February 5 and
            // the debits are 1640 + 200 = 1840. EvolucionSaldo nets them: 1840 - 300 = 1540.
            Assert.Equal(300, this.mSaldos.GetCredito(true, "1101", "", false, d, h, c, Llamada(), ref f, true, "MN").ImporteMN);
            Assert.Equal(1840, this.mSaldos.GetDebito(true, "1101", "", false, d, h, c, Llamada(), ref f, true, "MN").ImporteMN);
            Assert.Equal(1540, this.mSaldos.EvolucionSaldo(true, 0, "1101", "", false, d, h, c, Llamada(), ref f, true, "MN").ImporteMN);
        }

        [Fact]
        public void GivesTheBreakdownOfAnAccountCodeOrGroup()
        {
            DateTime d = new DateTime(2024, 1, 1), h = new DateTime(2024, 2, 29);
            // For code C001 of 1201 over January and February: opening 0, debits 500, credits 250,
            // closing 250.
            SaldosContablesImportes s = this.mSaldos.GetEvolucion_SaldosContImportes(false, new RubrosSigno { Rubro = "1201" }, "C001", false, "", d, h, c, Llamada(), null, null, true, "MN");
            Assert.Equal((0.0, 500.0, 250.0, 250.0), (s.SaldoInicial.ImporteMN, s.Debitos.ImporteMN, s.Creditos.ImporteMN, s.SaldoFinal.ImporteMN));
            // The names and the account currency come back with the amounts, and SignoRubro is a
            // string.
            Assert.Equal(("Deudores", "UYU", "Juan Perez", "-1"), (s.NombreRubro, s.MonedaRubro, s.NombreCodigo, s.SignoRubro));
            // With the group flag true, G1 is taken as an economic group and its codes are summed:
            // debits 800, credits 250, closing 550.
            s = this.mSaldos.GetEvolucion_SaldosContImportes(false, new RubrosSigno { Rubro = "1201" }, "G1", true, "", d, h, c, Llamada(), null, null, true, "MN");
            Assert.Equal((800.0, 250.0, 550.0), (s.Debitos.ImporteMN, s.Creditos.ImporteMN, s.SaldoFinal.ImporteMN));
            // Forced apertura analysis of the opened account 11 from February 11: its first account's days are trimmed once.
            s = this.mSaldos.GetEvolucion_SaldosContImportes(true, new RubrosSigno { Rubro = "11" }, "", false, "", new DateTime(2024, 2, 11), h, c, Llamada(), true, null, true, "MN");
            // Only the +200 of February 12 falls on or after February 11. The +1640 of February 10
            // is before the start.
            Assert.Equal((200.0, 0.0), (s.Debitos.ImporteMN, s.Creditos.ImporteMN));
            // In the accounts' own currency every account must have the same one.
            Assert.Throws<PermisoException>(() => this.mSaldos.GetEvolucion_SaldosContImportes(false, new RubrosSigno { Rubro = "DISP" }, "", false, "", d, h, c, Llamada(), null, null, true, "ME"));
        }

        [Fact]
        public void GivesOnePositionPerAccountRevalued()
        {
            // Gives one position per leaf account of DISP, in account order.
            List<SaldosContablesImportes> l = this.mSaldos.GetPosicionRubros(false, "DISP", "", false, new DateTime(2024, 1, 1), new DateTime(2024, 2, 29), false, c, Llamada(), new DateTime(2024, 2, 29), "MN");
            Assert.Equal(new[] { "1101", "1102" }, l.Select(x => x.Rubro));
            // 1101 closes at 2340 + 200 = 2540, with debits 1000 + 1640 + 200 = 2840 and credits
            // 300.
            Assert.Equal((2540.0, 2840.0, 300.0), (l[0].SaldoFinal.ImporteMN, l[0].Debitos.ImporteMN, l[0].Creditos.ImporteMN));
            // US$ 60 at 41.
            Assert.Equal((2460.0, 4100.0, 1640.0), (l[1].SaldoFinal.ImporteMN, l[1].Debitos.ImporteMN, l[1].Creditos.ImporteMN));
        }

        [Fact]
        public void GivesStatisticsFigures()
        {
            DateTime d = new DateTime(2024, 1, 1), h = new DateTime(2024, 2, 29), f = DateTime.MinValue;
            // A1: 1000 + 500 sold, 100 returned; A2: 300.
            Assert.Equal(1400, this.mSaldos.GetEstadistica_Evolucion("VTA", "MN", "1", "A1", null, null, null, d, h, c, Llamada()));
            // An empty article sums every article: 1400 + 300 = 1700.
            Assert.Equal(1700, this.mSaldos.GetEstadistica_Evolucion("VTA", "MN", "1", "", null, null, null, d, h, c, Llamada()));
            // An unknown statistic gives 0 rather than throwing.
            Assert.Equal(0, this.mSaldos.GetEstadistica_Evolucion("NADA", "MN", "1", "", null, null, null, d, h, c, Llamada()));
            // With the flag false the returned 100 comes back. With it true and the CT ledger the
            // figure is 15.
            Assert.Equal(100, this.mSaldos.GetEstadistica_CreditoDebito("VTA", "MN", "1", "A1", null, null, null, d, h, false, c, Llamada()));
            Assert.Equal(15, this.mSaldos.GetEstadistica_CreditoDebito("VTA", "CT", "1", "A1", null, null, null, d, h, true, c, Llamada()));
            // February in boxes of 5: 10 before, 5 in, 1 out.
            Tuple<SaldosContablesImportes, double> t = this.mSaldos.GetEvolucionEstadistica("VTA", "CT:CAJ", "1", "A1", null, null, null, new DateTime(2024, 2, 1), h, c, ref f, Llamada(), true);
            // In boxes of 5: 10 before gives 2, 5 in gives 1 and 1 out gives 0.2, so the closing
            // is 2 + 1 - 0.2 = 2.8 in MR. The MN closing is 1400 and Item2 carries the sign 1.
            Assert.Equal((2.0, 1.0, 0.2, 2.8, 1400.0, 1.0), (t.Item1.SaldoInicial.ImporteMR, t.Item1.Creditos.ImporteMR, t.Item1.Debitos.ImporteMR, t.Item1.SaldoFinal.ImporteMR, t.Item1.SaldoFinal.ImporteMN, t.Item2));
            // CMP takes the sign of 1101 (-1).
            t = this.mSaldos.GetEvolucionEstadistica("CMP", "MN", "1", null, null, null, null, d, h, c, ref f, Llamada(), true);
            Assert.Equal((200.0, -1.0), (t.Item1.SaldoFinal.ImporteMN, t.Item2));
        }

        [Fact]
        public void GivesTheAccountStatements()
        {
            DateTime d = new DateTime(2024, 2, 1), h = new DateTime(2024, 2, 29);
            // February statement of DISP: opening 5000, closing 4900, with each movement carrying
            // the running balance after it.
            EstaCta e = this.mSaldos.GetEstaCta("DISP", "", d, h, 0, false, Llamada(), c);
            Assert.Equal((5000.0, 4900.0), (e.SaldoInicial, e.SaldoFinal));
            Assert.Equal(new[] { 4700.0, 3060, 4700, 4900 }, e.Movimientos.Select(m => m.Saldo));
            // With the flag true one movement fewer is listed: the one that left the balance at
            // 3060.
            e = this.mSaldos.GetEstaCta("DISP", "", d, h, 0, true, Llamada(), c);
            Assert.Equal(new[] { 4700.0, 4700, 4900 }, e.Movimientos.Select(m => m.Saldo));
            e = this.mSaldos.GetEstaCta("1201", "C001", d, h, 2, false, Llamada(), c);
            // The fifth argument is 2 here, and Documento comes back as a number.
            Assert.Equal((500.0, 250.0, 1001.0), (e.SaldoInicial, e.SaldoFinal, e.Movimientos[0].Documento));

            // Gives one statement per leaf account. 1101 shows -1000 opening and -2540 closing,
            // the balances of 1000 and 2540 under the chapter sign -1.
            List<EstadoCuenta> l = this.mSaldos.GetEstadoCuenta("DISP", "", false, d, h, Llamada(), c, "MN");
            Assert.Equal(new[] { "1101", "1102" }, l.Select(x => x.Rubro));
            Assert.Equal((-1000.0, -2540.0, 3), (l[0].SaldoInicial.ImporteMN, l[0].SaldoFinal.ImporteMN, l[0].Movimientos.Length));
            // The second movement is a debit of 1640, and the third is a REC document posted in
            // entry 8.
            Assert.Equal(("D", 1640.0, "REC", 8.0), (l[0].Movimientos[1].DbCr, l[0].Movimientos[1].Importe.ImporteMR, l[0].Movimientos[2].Transaccion.TipoDoc, l[0].Movimientos[2].Asiento.Numero));
            // The dollar account's own currency comes from impme.
            Assert.Equal((-60.0, 40.0, "USD"), (l[1].SaldoFinal.ImporteMR, l[1].Movimientos[0].Importe.ImporteMR, l[1].MonedaRubro));
            // Without dates: every movement, from nothing to the balance of today.
            l = this.mSaldos.GetEstadoCuenta("1101", "", false, null, null, Llamada(), c, "MN");
            Assert.Equal((0.0, -2540.0, 4), (l[0].SaldoInicial.ImporteMN, l[0].SaldoFinal.ImporteMN, l[0].Movimientos.Length));
            // Of an economic group: its codes' movements and balances.
            l = this.mSaldos.GetEstadoCuenta("1201", "G1", true, d, h, Llamada(), c, "MN");
            // With the group flag true, G1's codes are merged into one statement of three
            // movements.
            Assert.Equal((-500.0, -550.0, 3), (l[0].SaldoInicial.ImporteMN, l[0].SaldoFinal.ImporteMN, l[0].Movimientos.Length));
        }

        [Fact]
        public void GivesTheEconomicGroupsOfACode()
        {
            // Both groups of C001 come back in order. An empty code throws.
            Assert.Equal(new[] { "G1", "G2" }, this.mSaldos.ObtenerGruposCodigo("C001", c));
            Assert.Throws<Exception>(() => this.mSaldos.ObtenerGruposCodigo("", c));
        }
    }
}
