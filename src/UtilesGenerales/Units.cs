namespace UtilesGenerales
{
    /// <summary>
    /// The same step values as Utils.Units, kept as decimals, for the transaction calculation
    /// (CalculoVirtualAuxiliar).
    /// </summary>
    public static class Units
    {
        [System.ThreadStatic] public static decimal IMPONIBLEI_MAX;
        [System.ThreadStatic] public static decimal IMPONIBLEB_MAX;
        [System.ThreadStatic] public static decimal NETO_MAX;
        [System.ThreadStatic] public static int CARGO_NETO;
    }
}
