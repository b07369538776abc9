/*
 * Tests StockFisico and StockValorado against rows loaded from Stock.sql. Physical stock is
 * checked for state and deposit formulas, per article, deposit and lot, and as summarised balances
 * built from monthly closes plus day movements. It is also checked for a balance type between two
 * dates. Valued stock is checked up to a cost cutoff. Other tests cover the dates of the last
 * movement and close, and whether a state is kept per deposit. States or articles the calling user
 * may not see give 0 or a PermisoException, depending on the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALDataObject;
using PSIGConstants;
using PSIGContracts;
using Xunit;

namespace DotNet.Tests
{
    /// <summary>
    /// Physical and valued stock against the rows of Stock.sql. Balances at 2024-03-15 "al día"
    /// (closed months up to February plus the day movements of March 1-15), state DISP:
    /// A1/D1/P1 100+20-10 = 110, A1/D1/P2 8, A1/D2 50+5 = 55, A2/D1 30; state RES: A1/D1/P1 7+3 = 10.
    /// </summary>
    public class StockTests : IClassFixture<BaseDatos>
    {
        /// <summary>
        /// Most expected figures in the class summary are balances at this date.
        /// </summary>
        private static readonly DateTime Dia = new DateTime(2024, 3, 15);
        private readonly BaseDatos mBD;
        /// <summary>
        /// The company is fixed here rather than taken from the fixture's name.
        /// </summary>
        private readonly DatosLlamada mLlamada = new DatosLlamada { Usuario = "ana", Empresa = "E1" };
        private readonly StockFisico mFisico = new StockFisico(TipoBD.PostgreSQL);
        private readonly StockValorado mValorado = new StockValorado(TipoBD.PostgreSQL);

        public StockTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            // Runs on each construction, and xUnit constructs the class once per test.
            pBD.Cargar("Stock.sql");
        }

        /// <summary>
        /// Asks for state, article and balance, and optionally the deposit, to be kept in the
        /// result. The per-article test leaves the deposit out.
        /// </summary>
        private static DatoStockFisicoSaldoProyeccion Proyeccion(bool pDeposito)
        {
            return new DatoStockFisicoSaldoProyeccion { Estado = true, Articulo = true, Deposito = pDeposito, Saldo = true };
        }

        [Fact]
        public void StockOfAStateAndDepositFormula()
        {
            // DISP (110+8) + 55 = 173, minus RES 10.
            Assert.Equal(163, this.mFisico.GetStockFisico_TipoStock(true, 0, "DISP-RES", "A1", "D1+D2", "", "MN", null, Dia, Proyeccion(true), this.mBD.Conexion, this.mLlamada));
            // DISP 118 - 55, minus RES 10.
            Assert.Equal(53, this.mFisico.GetStockFisico_TipoStock(true, 0, "DISP-RES", "A1", "D1-D2", "", "MN", null, Dia, Proyeccion(true), this.mBD.Conexion, this.mLlamada));
            // The state the user may not see has no stock.
            Assert.Equal(0, this.mFisico.GetStockFisico_TipoStock(true, 0, "BLOQ", "A1", "", "", "MN", null, Dia, Proyeccion(false), this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void StockOfAStateFormulaPerArticle()
        {
            // An empty article covers every article, and with the deposit left out of the
            // projection there is one entry per article.
            List<StockFisicoSaldoArticulos> wSaldos = this.mFisico.GetStockFisico_TipoStockArticulos(true, 0, "DISP-RES", "", "", "MN", null, Dia, Proyeccion(false), this.mBD.Conexion, this.mLlamada);

            // A1 is 163 as above. A2 is its DISP 30, with nothing reserved.
            Assert.Equal(2, wSaldos.Count);
            Assert.Equal(163, wSaldos.Single(s => s.Articulo == "A1").Saldo);
            Assert.Equal(30, wSaldos.Single(s => s.Articulo == "A2").Saldo);
        }

        [Fact]
        public void SummarisedStockAtADate()
        {
            // Closed to February 170, March 1-15: -10+8+5.
            Assert.Equal(173, this.mFisico.GetSaldoFinalStockFisicoResumido(true, "DISP", "A1", "MN", Dia, this.mBD.Conexion, this.mLlamada));
            // Whole months: the closed March (-14+8+5) included.
            Assert.Equal(169, this.mFisico.GetSaldoFinalStockFisicoResumido(false, "DISP", "A1", "MN", Dia, this.mBD.Conexion, this.mLlamada));
            // In boxes of 10; an article the user may not see is refused.
            Assert.Equal(17.3, this.mFisico.GetSaldoFinalStockFisicoResumido(true, "DISP", "A1", "MN:CJ", Dia, this.mBD.Conexion, this.mLlamada), 6);
            // Unlike the hidden state, which gives 0, a hidden article under the CJ unit raises
            // PermisoException.
            Assert.Throws<Utils.PermisoException>(() => this.mFisico.GetSaldoFinalStockFisicoResumido(true, "DISP", "A2", "MN:CJ", Dia, this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void SummarisedStockOfABalanceTypeBetweenDates()
        {
            // January 20 (10), closed February (6), March 12 (2).
            Assert.Equal(18, this.mFisico.GetStockFisicoResumido_TipoSaldo((int)TipoSaldosStock.StockDisponible, true, "DISP", "A1", "MN",
                new DateTime(2024, 1, 15), Dia, this.mBD.Conexion, this.mLlamada));
            // With the flag false only whole closed months from January to February count.
            Assert.Equal(46, this.mFisico.GetStockFisicoResumido_TipoSaldo((int)TipoSaldosStock.StockDisponible, false, "DISP", "A1", "MN",
                new DateTime(2024, 1, 1), new DateTime(2024, 2, 29), this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void SummarisedStockOfABalanceTypeFromTheFirstOrWithinAMonth()
        {
            // Closed February (6) once, March 12 (2).
            Assert.Equal(8, this.mFisico.GetStockFisicoResumido_TipoSaldo((int)TipoSaldosStock.StockDisponible, true, "DISP", "A1", "MN",
                new DateTime(2024, 2, 1), Dia, this.mBD.Conexion, this.mLlamada));
            // Within one month: January 20 (10); March 12 (2).
            Assert.Equal(10, this.mFisico.GetStockFisicoResumido_TipoSaldo((int)TipoSaldosStock.StockDisponible, true, "DISP", "A1", "MN",
                new DateTime(2024, 1, 15), new DateTime(2024, 1, 25), this.mBD.Conexion, this.mLlamada));
            // Within March alone only the day movement of March 12 counts.
            Assert.Equal(2, this.mFisico.GetStockFisicoResumido_TipoSaldo((int)TipoSaldosStock.StockDisponible, true, "DISP", "A1", "MN",
                new DateTime(2024, 3, 1), Dia, this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void SummarisedStockWithNoEndDateStopsAtToday()
        {
            // These rows fall in a month and on a day after today, so with no end date the balance
            // must stop before them.
            DateTime wFutura = DateTime.Today.AddDays(40);
            // The ? placeholder is bound to the first day of the future month.
            this.mBD.Ejecutar("INSERT INTO stock_mes (estado, tiposaldo, articulo, deposito, partida, mes, cantidad, importemn) VALUES ('PEND', 1, 'B1', 'D1', '', '2024-06-01', 5, 50), ('PEND', 1, 'B1', 'D1', '', ?, 7, 70)",
                new DateTime(wFutura.Year, wFutura.Month, 1));
            this.mBD.Ejecutar("INSERT INTO stock_mov (estado, tiposaldo, articulo, deposito, partida, fecha, cantidad, importemn) VALUES ('PEND', 1, 'B1', 'D1', '', '2024-06-10', 5, 50), ('PEND', 1, 'B1', 'D1', '', ?, 7, 70)", wFutura);

            // Only one 5 is counted, and the two 7s dated after today stay out.
            Assert.Equal(5, this.mFisico.GetStockFisicoResumido_TipoSaldo((int)TipoSaldosStock.StockDisponible, true, "PEND", "B1", "MN",
                new DateTime(2024, 5, 15), null, this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void StockOfOneLot()
        {
            // Lot P1 in D1: 100 + 20 - 10 = 110.
            Assert.Equal(110, this.mFisico.GetSaldoFinalFisicoPartidas("DISP", "A1", "D1", "P1", "MN", Dia, this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void StockPerDeposit()
        {
            List<ListaDepositos> wDepositos = new List<ListaDepositos> { new ListaDepositos { Deposito = "D1" }, new ListaDepositos { Deposito = "D2" } };

            // D1 adds both lots, 110 + 8 = 118, and its last movement is March 5.
            List<DepositoSaldo> wSaldos = this.mFisico.GetDepositosSaldos("DISP", "A1", wDepositos, "", Dia, this.mBD.Conexion, this.mLlamada);
            Assert.Equal(118, wSaldos.Single(s => s.Deposito == "D1").Saldo);
            Assert.Equal(new DateTime(2024, 3, 5), wSaldos.Single(s => s.Deposito == "D1").FechaUltMov);
            Assert.Equal(55, wSaldos.Single(s => s.Deposito == "D2").Saldo);

            // DISP-RES per deposit: D1 is 118 - 10 = 108, and D2 has no reservation, so 55. There
            // is one row per requested deposit.
            wSaldos = this.mFisico.DepositosSaldos_SumaEstadosArticuloFecha("DISP-RES", "A1", wDepositos, "", Dia, this.mBD.Conexion, this.mLlamada);
            Assert.Equal(2, wSaldos.Count);
            Assert.Equal(108, wSaldos.Single(s => s.Deposito == "D1").Saldo);
            Assert.Equal(55, wSaldos.Single(s => s.Deposito == "D2").Saldo);
        }

        [Fact]
        public void LastMovementDateOfADepositMovedInAClosedMonth()
        {
            // A2 moved in D1 only on January 25, a closed month.
            List<ListaDepositos> wDepositos = new List<ListaDepositos> { new ListaDepositos { Deposito = "D1" } };
            Assert.Equal(new DateTime(2024, 1, 25), this.mFisico.GetDepositosSaldos("DISP", "A2", wDepositos, "", Dia, this.mBD.Conexion, this.mLlamada).Single().FechaUltMov);
            // Both per-deposit methods take the date from the closed month when the deposit has no
            // later day movement.
            Assert.Equal(new DateTime(2024, 1, 25), this.mFisico.DepositosSaldos_SumaEstadosArticuloFecha("DISP-RES", "A2", wDepositos, "", Dia, this.mBD.Conexion, this.mLlamada).Single().FechaUltMov);
        }

        [Fact]
        public void StockPerDepositAndArticle()
        {
            // With an empty article, deposit D1 gives one row per article.
            List<DepositoArticuloSaldo> wSaldos = this.mFisico.GetDepositosArticulosSaldos("DISP-RES", "", "D1", "", Dia, this.mBD.Conexion, this.mLlamada);

            Assert.Equal(2, wSaldos.Count);
            Assert.Equal(108, wSaldos.Single(s => s.Articulo == "A1").Saldo);
            Assert.Equal(30, wSaldos.Single(s => s.Articulo == "A2" && s.Deposito == "D1").Saldo);
        }

        [Fact]
        public void TreeOfDepositsArticlesAndLots()
        {
            // Gives a tree of deposit, then article (under the property Aticulo), then lot, each
            // lot with balance, description and expiry.
            List<DepositoArticuloPartida> wArbol = this.mFisico.GetPartidasSaldos(new DatosPartida { Estado = "DISP" }, Dia, this.mBD.Conexion, this.mLlamada);

            Assert.Equal(new[] { "D1", "D2" }, wArbol.Select(d => d.Deposito).OrderBy(d => d));
            DepositoArticuloPartida wD1 = wArbol.Single(d => d.Deposito == "D1");
            List<PartidaSaldo> wLotes = wD1.ArticulosPartidas.Single(a => a.Aticulo == "A1").Partidas;
            Assert.Equal(110, wLotes.Single(p => p.Partida == "P1").Saldo);
            Assert.Equal("Lote dos", wLotes.Single(p => p.Partida == "P2").Descripcion);
            Assert.Equal(new DateTime(2025, 6, 30), wLotes.Single(p => p.Partida == "P2").Vencimiento);
            Assert.Equal(30, wD1.ArticulosPartidas.Single(a => a.Aticulo == "A2").Partidas.Single().Saldo);
            Assert.Equal(55, wArbol.Single(d => d.Deposito == "D2").ArticulosPartidas.Single().Partidas.Single().Saldo);
            // Without a date, today's balance.
            Assert.Equal(55, this.mFisico.GetPartidasSaldos(new DatosPartida { Estado = "DISP", Deposito = "D2" }, null, this.mBD.Conexion, this.mLlamada).Single().ArticulosPartidas.Single().Partidas.Single().Saldo);
        }

        [Fact]
        public void DatesOfTheLastMovementAndTheLastClose()
        {
            Assert.Equal(new DateTime(2024, 3, 10), this.mFisico.PSIGFUltStockFisMov("DISP", "D2", this.mBD.Conexion));
            // Across all deposits the last movement is March 20, which is after Dia. The last
            // close, on the next line, is March 31.
            Assert.Equal(new DateTime(2024, 3, 20), this.mFisico.PSIGFUltStockFisMov("DISP", "", this.mBD.Conexion));
            Assert.Equal(new DateTime(2024, 3, 31), this.mFisico.PSIGFUltStockFisMes("DISP", "", this.mBD.Conexion));
        }

        [Fact]
        public void WhetherAStateIsKeptPerDeposit()
        {
            // DISP is kept per deposit for physical stock but not for valued stock. RES is not
            // kept per deposit.
            Assert.True(this.mFisico.AbiertoPorDeposito("DISP", false, this.mBD.Conexion.OdbcConn));
            Assert.False(this.mValorado.AbiertoPorDeposito("DISP", true, this.mBD.Conexion.OdbcConn));
            Assert.False(this.mFisico.AbiertoPorDeposito("RES", false, this.mBD.Conexion.OdbcConn));
        }

        [Fact]
        public void ValuedStockAtADateUpToTheCostCutoff()
        {
            // Closed to February 1200, March 1-4: +80.
            Assert.Equal(1280, this.mValorado.GetSaldoFinalStockValorado(true, "DISP", "A1", "D1", "MN", new DateTime(2024, 3, 4), this.mBD.Conexion, this.mLlamada));
            // Past the cutoff (March 12): March 1-12 only (+80-100); the -40 of March 20 stays out.
            Assert.Equal(1180, this.mValorado.GetSaldoFinalStockValorado(true, "DISP", "A1", "D1", "MN", new DateTime(2024, 3, 25), this.mBD.Conexion, this.mLlamada));
            // With the flag false only closed months count: February's 1200.
            Assert.Equal(1200, this.mValorado.GetSaldoFinalStockValorado(false, "DISP", "A1", "D1", "MN", new DateTime(2024, 2, 20), this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void ValuedStockOfABalanceTypeBetweenDates()
        {
            // StockDisponible is cut at March 12: closed 400+60, March 12 +20 (March 18 stays out).
            Assert.Equal(480, this.mValorado.GetStockValorado_TipoSaldo((int)TipoSaldosStock.StockDisponible, true, "DISP", "A1", "D1", "MN",
                null, new DateTime(2024, 3, 31), this.mBD.Conexion, this.mLlamada));
            // Type 0 is not cut: March 1-31 in one month, -100-40+80.
            Assert.Equal(-60, this.mValorado.GetStockValorado_TipoSaldo(0, true, "DISP", "A1", "D1", "MN",
                new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), this.mBD.Conexion, this.mLlamada));
            // With the flag false, January to February come from the closes: 1200.
            Assert.Equal(1200, this.mValorado.GetStockValorado_TipoSaldo(0, false, "DISP", "A1", "D1", "MN",
                new DateTime(2024, 1, 1), new DateTime(2024, 2, 29), this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void ValuedStockOfABalanceTypeFromMidMonthAcrossMonths()
        {
            // January 20 (+100), closed February (60), March 12 (+20).
            Assert.Equal(180, this.mValorado.GetStockValorado_TipoSaldo((int)TipoSaldosStock.StockDisponible, true, "DISP", "A1", "D1", "MN",
                new DateTime(2024, 1, 15), new DateTime(2024, 3, 31), this.mBD.Conexion, this.mLlamada));
            // From the 1st, February once.
            Assert.Equal(80, this.mValorado.GetStockValorado_TipoSaldo((int)TipoSaldosStock.StockDisponible, true, "DISP", "A1", "D1", "MN",
                new DateTime(2024, 2, 1), new DateTime(2024, 3, 31), this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void ValuedStockOfAStateTheUserMayNotSee()
        {
            // A hidden state gives 0 for valued stock, as it does for physical stock.
            Assert.Equal(0, this.mValorado.GetSaldoFinalStockValorado(true, "BLOQ", "A1", "D1", "MN", new DateTime(2024, 3, 4), this.mBD.Conexion, this.mLlamada));
            Assert.Equal(0, this.mValorado.GetStockValorado_TipoSaldo(0, true, "BLOQ", "A1", "D1", "MN",
                new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), this.mBD.Conexion, this.mLlamada));
        }
    }
}
