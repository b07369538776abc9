namespace PSIGContracts
{
    /// <summary>An article asked for with its price codes (ListaDePrecio.GetArticulosPrecioCodigo).</summary>
    public class DatoArticuloPrecioCodigo
    {
    }
}
