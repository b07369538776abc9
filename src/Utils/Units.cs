namespace Utils
{
    /// <summary>
    /// What the invoice calculation keeps between its steps on a line: the running maximum VAT and
    /// additional-tax bases, the net rebuilt from the price with taxes, and whether the line's net
    /// has already been reloaded from its gross with taxes (CARGO_NETO 1). Each thread keeps its own
    /// values, so calculations on other threads never change them.
    /// </summary>
    public static class Units
    {
        [System.ThreadStatic] public static double IMPONIBLEI_MAX;
        [System.ThreadStatic] public static double IMPONIBLEB_MAX;
        [System.ThreadStatic] public static double NETO_MAX;
        [System.ThreadStatic] public static int CARGO_NETO;
    }
}
