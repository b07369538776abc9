namespace UtilesGenerales
{
    /// <summary>
    /// The same step values as Utils.Units, kept as decimals, for the transaction calculation
    /// (CalculoVirtualAuxiliar).
    /// </summary>
    public static class Units
    {
        public static decimal IMPONIBLEI_MAX;
        public static decimal IMPONIBLEB_MAX;
        public static decimal NETO_MAX;
        public static int CARGO_NETO;
    }
}
