using System;
using System.Collections.Generic;

namespace PSIGContracts
{
    /// <summary>Which columns a stock balance is grouped by (Saldo is always summed).</summary>
    public class DatoStockFisicoSaldoProyeccion
    {
        public bool Estado { get; set; }
        public bool Articulo { get; set; }
        public bool Deposito { get; set; }
        public bool Partida { get; set; }
        public bool Saldo { get; set; }
    }

    /// <summary>The key of one stock balance row: the grouped columns, null where not grouped.</summary>
    public class DepositoPartidaArticulo
    {
        public string Deposito { get; set; }
        public string Partida { get; set; }
        public string Articulo { get; set; }

        public override bool Equals(object pOtro)
        {
            DepositoPartidaArticulo wOtro = pOtro as DepositoPartidaArticulo;
            return wOtro != null && wOtro.Deposito == this.Deposito && wOtro.Partida == this.Partida && wOtro.Articulo == this.Articulo;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.Deposito, this.Partida, this.Articulo);
        }
    }

    /// <summary>
    /// One stock balance row, with the date of its last day movement and, for a lot, the lot's
    /// description and due date (DateTime.MinValue for none).
    /// </summary>
    public class DatoStockFisicoSaldo
    {
        public string Articulo { get; set; }
        public string Deposito { get; set; }
        public string Partida { get; set; }
        public decimal? Saldo { get; set; }
        public DateTime FechaUltMov { get; set; }
        public string DescripcionPartida { get; set; }
        public DateTime VtoPartida { get; set; }
    }

    /// <summary>A deposit of a deposit formula.</summary>
    public class ListaDepositos
    {
        public string Deposito { get; set; }
    }

    /// <summary>The lots asked for: a state and optionally an article, a deposit and a lot ("" = all).</summary>
    public class DatosPartida
    {
        public string Estado { get; set; }
        public string Articulo { get; set; }
        public string Deposito { get; set; }
        public string Partida { get; set; }
    }

    public class StockFisicoSaldoArticulos
    {
        public string Articulo { get; set; }
        public double Saldo { get; set; }
    }

    public class DepositoSaldo
    {
        public string Deposito { get; set; }
        public double Saldo { get; set; }
        public DateTime FechaUltMov { get; set; }
    }

    public class DepositoArticuloSaldo
    {
        public string Deposito { get; set; }
        public string Articulo { get; set; }
        public double Saldo { get; set; }
        public DateTime FechaUltMov { get; set; }
    }

    /// <summary>A deposit with its articles and their lots.</summary>
    public class DepositoArticuloPartida
    {
        public string Deposito { get; set; }
        public string Descripcion { get; set; }
        public DateTime Vencimiento { get; set; }
        public List<ArticuloPartida> ArticulosPartidas { get; set; }
    }

    public class ArticuloPartida
    {
        public string Aticulo { get; set; }
        public List<PartidaSaldo> Partidas { get; set; }
    }

    public class PartidaSaldo
    {
        public string Partida { get; set; }
        public double Saldo { get; set; }
        public string Descripcion { get; set; }
        public DateTime Vencimiento { get; set; }
    }
}
