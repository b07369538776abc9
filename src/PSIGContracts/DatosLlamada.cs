namespace PSIGContracts
{
    /// <summary>
    /// Who is calling and for which company: the user and his password, the company, whether the
    /// call is local and whether it came through a log-in.
    /// </summary>
    public class DatosLlamada
    {
        public string Usuario { get; set; }
        public string Clave { get; set; }
        public string Empresa { get; set; }
        public bool EsLocalLlamada { get; set; }
        public bool EsConLogIn { get; set; }
        public bool LocalMachine { get; set; }
        public string Entidad { get; set; }
    }
}
