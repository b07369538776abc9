using System.Collections.Generic;
using PSIGContracts;

namespace PSIGContractsNull
{
    /// <summary>A code whose unset properties stay null, so that as a filter null means any.</summary>
    public class DatoCodigoNull
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string RazonSoc { get; set; }
        public string Cedula { get; set; }
        public string Ruc { get; set; }
        public double? MCredito { get; set; }
        public List<string> Atributos { get; set; }
        public List<string> Vinculos { get; set; }
        public string Texto { get; set; }
    }

    /// <summary>An article with its family code split into family, group and subgroup.</summary>
    public class DatoArticuloNull
    {
        public string Articulo { get; set; }
        public string Nombre { get; set; }
        public string Familia { get; set; }
        public string Grupo { get; set; }
        public string SubGrupo { get; set; }
        public string Activo { get; set; }
        public string TipoVar { get; set; }
        public string Texto { get; set; }
        public List<DatoArticuloUnidades> Unidades { get; set; }
    }

    public class DatoArticuloNullProyeccion
    {
        public bool Texto { get; set; }
        public bool Unidades { get; set; }
    }
}
