namespace PSIGConstants
{
    /// <summary>
    /// The balance types of stock that the stock tables keep apart (column tiposaldo); 0 is the
    /// state's own stock.
    /// </summary>
    public enum TipoSaldosStock
    {
        StockDisponible = 1,
        StockEfectivo = 2,
        AFacturar = 3
    }
}
