/*
 * Tests of Boletas.GetHoras, which sums each customer's ticket minutes as hours under range, list
 * and pending filters and leaves out customers the user is denied. Five tickets, two users and one
 * denial are inserted once into the class fixture's database. Horas passes null or unrestricted
 * defaults for every filter not given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PSIGContracts;
using Xunit;

namespace DotNet.Tests
{
    public class BoletasTests : IClassFixture<BaseDatos>
    {
        private readonly BaseDatos mBD;
        private readonly Boletas mBoletas;

        public BoletasTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            this.mBoletas = new Boletas(pBD.ConnectionString);
            // xUnit builds a new instance for each test but shares the fixture, so the data is
            // inserted only while the table is empty.
            if (Convert.ToInt64(pBD.Escalar("SELECT count(*) FROM boletas")) > 0) return;
            // The fifth column is minutes: C1 has 90 + 10 = 100, which is 1.67 hours. Ticket 2 is
            // the one with S in the last column, which drops out when only pending tickets are
            // asked for.
            pBD.Ejecutar("INSERT INTO boletas VALUES (1, 'C1', 'T1', '2024-01-10', 90, 'H', 'K1', 'N'), (2, 'C1', 'T2', '2024-01-20', 10, 'H', 'K1', 'S'), " +
                "(3, 'C2', 'T1', '2024-02-05', 45, 'C', 'K2', 'N'), (4, 'C2', 'T1', '2024-03-01', 30, 'H', 'K2', 'N'), (5, 'C3', 'T2', '2024-01-15', 60, 'H', 'K3', 'N')");
            pBD.Ejecutar("INSERT INTO usuarios VALUES ('ana', 'x'), ('beto', 'x')");
            pBD.Ejecutar("INSERT INTO usuario_denegados VALUES ('beto', 'BOLETAS', 'Consulta', 'C2')");
        }

        private List<BoletasCliente> Horas(string pUsuario, RangoString pClientes = null, RangoString pTecnicos = null, RangoDateTime pFechas = null, RangoDouble pBoletas = null,
            bool pSoloPendientes = false, string pFacturacion = null, string pContrato = null, int pMinimo = 0)
        {
            return this.mBoletas.GetHoras(pClientes, pTecnicos, pFechas, pBoletas, pSoloPendientes, pFacturacion, pContrato, pMinimo, this.mBD.Conexion, new DatosLlamada { Usuario = pUsuario });
        }

        private static string Texto(List<BoletasCliente> pLista)
        {
            // Invariant culture with two decimals keeps the expected strings independent of the
            // machine's culture.
            return string.Join(" ", pLista.Select(b => b.Cliente + ":" + b.Boletas + ":" + b.Horas.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void AddsUpEachCustomersTicketHours()
        {
            Assert.Equal("C1:2:1.67 C2:2:1.25 C3:1:1.00", Texto(this.Horas("ana", new RangoString(), null, new RangoDateTime(), new RangoDouble())));
        }

        [Fact]
        public void TakesOnlyTheTicketsInTheRangesAndListsWithTheMinimumMinutes()
        {
            RangoString wClientes = new RangoString { Desde = "C1", Hasta = "C2" };
            RangoDateTime wFechas = new RangoDateTime { Desde = new DateTime(2024, 1, 1), Hasta = new DateTime(2024, 2, 28) };
            // With a 60-minute minimum, C2's 45-minute ticket 3 counts as 1.00 hour. Ticket 4
            // falls after the date range, and C1's ticket 2 is not pending.
            Assert.Equal("C1:1:1.50 C2:1:1.00", Texto(this.Horas("ana", wClientes, null, wFechas, null, true, "H, C", "K1,K2", 60)));
            Assert.Equal("C2:1:0.75", Texto(this.Horas("ana", wClientes, null, wFechas, null, true, "C")));
            Assert.Equal("C1:2:1.67", Texto(this.Horas("ana", null, null, null, null, false, null, "K1")));
            // Technician T1 alone: C1's ticket 1 (90 minutes) and C2's tickets 3 and 4 (45 + 30 =
            // 75); C3's only ticket is T2's.
            Assert.Equal("C1:1:1.50 C2:2:1.25", Texto(this.Horas("ana", null, new RangoString { Desde = "T1", Hasta = "T1" })));
            // Ticket numbers 2 to 3: C1's 10 minutes is 0.17 hours and C2's 45 is 0.75.
            Assert.Equal("C1:1:0.17 C2:1:0.75", Texto(this.Horas("ana", null, null, null, new RangoDouble { Desde = 2, Hasta = 3 })));
        }

        [Fact]
        public void LeavesOutTheCustomersTheUserMayNotSee()
        {
            // beto is denied Consulta on C2, and nadie is not in usuarios, so sees nothing.
            Assert.Equal("C1:2:1.67 C3:1:1.00", Texto(this.Horas("beto")));
            Assert.Empty(this.Horas("nadie"));
        }
    }
}
