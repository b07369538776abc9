/*
 * Checks Documentos on the open-document inventory, the payments applied to a document or on
 * account, and the accounts where a document is imputed. The constructor loads SaldosContables.sql
 * into the shared fixture. Inventario flattens a result into code/document=balance pairs, so each
 * assertion compares order, keys and balances in one string.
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
    public class DocumentosTests : IClassFixture<BaseDatos>
    {
        private readonly BaseDatos mBD;
        private readonly ConnectionClass c;
        private readonly Documentos mDocumentos;

        public DocumentosTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            this.c = pBD.Conexion;
            this.mDocumentos = new Documentos(pBD.ConnectionString, TipoBD.PostgreSQL);
            pBD.Cargar("SaldosContables.sql");
        }

        private DatosLlamada Llamada(string pUsuario = "ana", bool pConLogIn = false)
        {
            // EsConLogIn is false unless a test passes true, as the permission check does.
            return new DatosLlamada { Usuario = pUsuario, Empresa = this.mBD.Nombre, EsConLogIn = pConLogIn };
        }

        private static string Inventario(List<Inventario> pLista)
        {
            // Pairs are joined with spaces, so an empty list gives the empty string that the
            // paid-in-full case expects.
            return string.Join(" ", pLista.Select(i => i.Codigo + "/" + i.Documento + "=" + i.Saldo.ImporteMN));
        }

        [Fact]
        public void GivesTheOpenDocumentsOfABaseOrCode()
        {
            DateTime h = new DateTime(2024, 2, 29);
            // C001's invoice 1001: 500 less 200 paid; C002's 1002: 300; the 50 on account is no document.
            Assert.Equal("C001/1001=300 C002/1002=300", Inventario(this.mDocumentos.GetInventario("1201", "", false, h, false, false, c, Llamada())));
            // By the end of January the invoice still shows its full 500, since the 200 payment
            // comes later.
            Assert.Equal("C001/1001=500", Inventario(this.mDocumentos.GetInventario("CLIEN", "G1", true, new DateTime(2024, 1, 31), false, true, c, Llamada())));
            // The supplier's invoice was paid in full: only shown with the cancelled ones.
            Assert.Equal("", Inventario(this.mDocumentos.GetInventario("2101", "P001", false, h, false, false, c, Llamada())));
            Assert.Equal("P001/9001=0", Inventario(this.mDocumentos.GetInventario("2101", "P001", false, h, true, false, c, Llamada())));
            // An unknown account throws ExceptionDatoNoEncontrado rather than returning an empty
            // list.
            Assert.Throws<ExceptionDatoNoEncontrado>(() => this.mDocumentos.GetInventario("XX", "", false, h, false, false, c, Llamada()));
        }

        [Fact]
        public void GivesThePaymentsOfADocumentAndOnAccount()
        {
            List<Pago> l = this.mDocumentos.GetPagosAsignadosyACuentas("CLIEN", "C001", 1001, new DateTime(2024, 2, 29), c, Llamada());
            // A payment applied to the document carries its number, and a payment on account
            // carries document 0.
            Assert.Equal(new[] { "REC 55 1001 200", "REC 56 0 50" }, l.Select(p => p.Transaccion.TipoDoc + " " + p.Transaccion.Numero + " " + p.Documento + " " + p.Importe.ImporteMN));
            // At the earlier date only one of the two payments exists.
            Assert.Single(this.mDocumentos.GetPagosAsignadosyACuentas("1201", "C001", 1001, new DateTime(2024, 2, 20), c, Llamada()));
        }

        [Fact]
        public void FindsWhereADocumentIsImputed()
        {
            Assert.Equal(new[] { "1201 C001" }, this.mDocumentos.GetRubrosCodigosDocumentos("NETO", 1001, c, Llamada()).Select(r => r.Rubro + " " + r.Codigo));
            Assert.Equal(new[] { "2101 P001" }, this.mDocumentos.GetRubrosCodigosDocumentos("NETO", 9001, c, Llamada()).Select(r => r.Rubro + " " + r.Codigo));
            // GetRubroDocumentos returns just the accounts for one code and document.
            Assert.Equal(new[] { "1201" }, this.mDocumentos.GetRubroDocumentos("C001", 1001, c, Llamada()));
            // luis may not see 1102: the formula gives him no account.
            Assert.Empty(new Documentos("", TipoBD.PostgreSQL).GetRubrosCodigosDocumentos("1102", 0, c, Llamada("luis", true)));
        }
    }
}
