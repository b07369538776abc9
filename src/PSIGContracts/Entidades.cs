using System;
using System.Collections.Generic;

namespace PSIGContracts
{
    /// <summary>One attribute of one record: its value as text and the name of its type.</summary>
    public class ResponseDatoEntidad
    {
        public string ResponseValue { get; set; }
        public string ResponseType { get; set; }
    }

    /// <summary>The lengths of the family, group and subgroup parts of an article's family code.</summary>
    public class FamiliaGrupoSubGrupo
    {
        public int Familia { get; set; }
        public int Grupo { get; set; }
        public int SubGrupo { get; set; }
    }

    /// <summary>A customer or supplier code; Atributos, Vinculos and Texto come only when projected.</summary>
    public class DatoCodigo
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string RazonSoc { get; set; }
        public string Cedula { get; set; }
        public string Ruc { get; set; }
        public double MCredito { get; set; }
        public List<string> Atributos { get; set; }
        public List<string> Vinculos { get; set; }
        public string Texto { get; set; }
    }

    /// <summary>The properties of a code to return; none marked means all of them.</summary>
    public class DatoCodigoProyeccion
    {
        public bool Codigo { get; set; }
        public bool Nombre { get; set; }
        public bool RazonSoc { get; set; }
        public bool Cedula { get; set; }
        public bool Ruc { get; set; }
        public bool MCredito { get; set; }
        public bool Atributos { get; set; }
        public bool Vinculos { get; set; }
        public bool Texto { get; set; }
    }

    /// <summary>An article; Texto and Unidades come only when projected.</summary>
    public class DatoArticulo
    {
        public string Articulo { get; set; }
        public string Nombre { get; set; }
        public string Familia { get; set; }
        public string Activo { get; set; }
        public string TipoVar { get; set; }
        public string Texto { get; set; }
        public List<DatoArticuloUnidades> Unidades { get; set; }
    }

    public class DatoArticuloProyeccion
    {
        public bool Texto { get; set; }
        public bool Unidades { get; set; }
    }

    /// <summary>One unit of an article: number 1 is the principal one, 2 to 10 the secondary ones.</summary>
    public class DatoArticuloUnidades
    {
        public string Articulo { get; set; }
        public short Numero { get; set; }
        public string Unidad { get; set; }
        public double Factor { get; set; }
        public short Decimales { get; set; }
    }

    public class DatoArticuloAlternativo
    {
        public string Articulo { get; set; }
        public string Alternativo { get; set; }
        public string Nombre { get; set; }
    }

    public class DatoTipoVariedad
    {
        public string TipoVar { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>An article's price in a list; Fecha is DateTime.MinValue when the price has no date.</summary>
    public class DatoArticuloPrecio
    {
        public string Articulo { get; set; }
        public string Lista { get; set; }
        public string Moneda { get; set; }
        public string Unidad { get; set; }
        public float Precio { get; set; }
        public DateTime Fecha { get; set; }
    }

    /// <summary>An article's current and previous price in a list; as a filter, null means any.</summary>
    public class DatoArticuloPrecioActualAnterior
    {
        public string Articulo { get; set; }
        public string Lista { get; set; }
        public string Moneda { get; set; }
        public string Unidad { get; set; }
        public decimal? Precio { get; set; }
        public DateTime? Fecha { get; set; }
        public decimal? PrecioAnt { get; set; }
        public DateTime? FechaAnt { get; set; }
    }

    public class DatoFamilia
    {
        public string Familia { get; set; }
        public string Nombre { get; set; }
        public string Unidad { get; set; }
    }

    public class DatoFamiliaProyeccion
    {
        public bool Familia { get; set; }
        public bool Nombre { get; set; }
        public bool Unidad { get; set; }
    }

    public class DatoHorario
    {
        public string Horario { get; set; }
        public string Nombre { get; set; }
        public string Desde { get; set; }
        public string Hasta { get; set; }
    }

    public class DatoHorarioProyeccion
    {
        public bool Horario { get; set; }
        public bool Nombre { get; set; }
        public bool Desde { get; set; }
        public bool Hasta { get; set; }
    }

    public class DatoEscalDtRequest
    {
        public string Escala { get; set; }
    }

    /// <summary>One step of a scale: from and to amounts and its percentage.</summary>
    public class DatoEscalDtResponse
    {
        public string Escala { get; set; }
        public double Desde { get; set; }
        public double Hasta { get; set; }
        public double Porcentaje { get; set; }
    }

    public class DatoTipoCambio
    {
        public string Moneda { get; set; }
        public DateTime Fecha { get; set; }
        public double TipoCambio { get; set; }
    }

    public class DatoRubro
    {
        public string Rubro { get; set; }
        public string Nombre { get; set; }
        public string Moneda { get; set; }
        public string Apertura { get; set; }
        public string Tipo { get; set; }
    }

    public class DatoUsuario
    {
        public string Usuario { get; set; }
        public string Nombre { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
    }

    public class FormaDePago
    {
        public string FormaPago { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>A contact of a company, with its category.</summary>
    public class EmpresaCategorias
    {
        public string Empresa { get; set; }
        public string Categoria { get; set; }
        public string Contacto { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>A company that has contacts of the category.</summary>
    public class CategoriaEmpresas
    {
        public string Categoria { get; set; }
        public string Empresa { get; set; }
    }

    public class ContactoCompleto
    {
        public string Empresa { get; set; }
        public string Contacto { get; set; }
        public string Nombre { get; set; }
        public string Categoria { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
    }
}
