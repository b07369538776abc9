/// <summary>
/// Pairs two settable strings, Campo and AscDesc.
/// </summary>
public class OrderClass
{
    public string Campo { get; set; }
    public string AscDesc { get; set; }

      public OrderClass(){}
}
