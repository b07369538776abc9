using System;
using System.Collections.Generic;

namespace PSIGContracts
{
    /// <summary>A leaf account of an expanded formula and its sign (1 or -1).</summary>
    public class RubrosSigno
    {
        public string Rubro { get; set; }
        public short Signo { get; set; }
    }

    /// <summary>An account of the chart of accounts.</summary>
    public class RubroClass
    {
        public string Rubro { get; set; }
    }

    /// <summary>A base: a named formula over accounts and bases.</summary>
    public class BaseClass
    {
        public string Base { get; set; }
        public string Formula { get; set; }
    }

    /// <summary>A chapter (an account's first character) and the sign of its balances.</summary>
    public class CapituloClass
    {
        public string Capitulo { get; set; }
        public short Signo { get; set; }
    }

    /// <summary>An amount in national (MN), the account's own (MR) and processing (TR) currency.</summary>
    public class Importes
    {
        public double ImporteMN { get; set; }
        public double ImporteMR { get; set; }
        public double ImporteTR { get; set; }
    }

    /// <summary>Which movement EvolucionSaldo gives; any other value gives the net movement.</summary>
    public enum Credito_DebitoEvolucion
    {
        Credito = 1,
        Debito = 2
    }

    /// <summary>
    /// The balances of an account, base or code over a range: opening and closing balance, debits,
    /// credits and adjustments, with the account's name and currency.
    /// </summary>
    public class SaldosContablesImportes
    {
        public SaldosContablesImportes()
        {
            this.Creditos = new Importes();
            this.Debitos = new Importes();
            this.SaldoInicial = new Importes();
            this.SaldoFinal = new Importes();
            this.AjusteDebe = new Importes();
            this.AjusteHaber = new Importes();
            this.MonedaRubro = string.Empty;
        }

        public Importes Creditos { get; set; }
        public Importes Debitos { get; set; }
        public Importes SaldoInicial { get; set; }
        public Importes SaldoFinal { get; set; }
        public Importes AjusteDebe { get; set; }
        public Importes AjusteHaber { get; set; }
        public string NombreRubro { get; set; }
        public string MonedaRubro { get; set; }
        public string NombreCodigo { get; set; }
        public string SignoRubro { get; set; }
        public DateTime FechaUltimoMovimiento { get; set; }
        public string Rubro { get; set; }
        public string Codigo { get; set; }
    }

    /// <summary>An account statement in one currency: the opening balance, the movements and the closing balance (debit minus credit).</summary>
    public class EstaCta
    {
        public string Base { get; set; }
        public string Codigo { get; set; }
        public double SaldoInicial { get; set; }
        public List<EstaCtaLinea> Movimientos { get; set; }
        public double SaldoFinal { get; set; }
    }

    /// <summary>A line of an account statement: its entry, debit, credit and the balance after it.</summary>
    public class EstaCtaLinea
    {
        public Asiento Asiento { get; set; }
        public double Documento { get; set; }
        public string Referencia { get; set; }
        public double Debe { get; set; }
        public double Haber { get; set; }
        public double Saldo { get; set; }
    }

    /// <summary>The statement of one account: its movements with the opening and closing balance.</summary>
    public class EstadoCuenta
    {
        public string Rubro { get; set; }
        public string Codigo { get; set; }
        public string SignoRubro { get; set; }
        public string NombreRubro { get; set; }
        public string NombreCodigo { get; set; }
        public string MonedaRubro { get; set; }
        public Importes SaldoInicial { get; set; }
        public Importes SaldoFinal { get; set; }
        public EstadoCtaMovimiento[] Movimientos { get; set; }
    }

    /// <summary>A journal line of an account statement.</summary>
    public class EstadoCtaMovimiento
    {
        public Asiento Asiento { get; set; }
        public Transaccion Transaccion { get; set; }
        public Importes Importe { get; set; }
        public string DbCr { get; set; }
        public double Documento { get; set; }
        public DateTime FechaV { get; set; }
        public string Referencia { get; set; }
        public string Rubro { get; set; }
    }
}
