namespace Utils
{
    /// <summary>
    /// What the invoice calculation keeps between its steps on a line: the running maximum VAT and
    /// additional-tax bases, the net rebuilt from the price with taxes, and whether the line's net
    /// has already been reloaded from its gross with taxes (CARGO_NETO 1).
    /// </summary>
    public static class Units
    {
        public static double IMPONIBLEI_MAX;
        public static double IMPONIBLEB_MAX;
        public static double NETO_MAX;
        public static int CARGO_NETO;
    }
}
