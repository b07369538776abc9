namespace PSIGContracts
{
    /// <summary>The entities that a caller can browse, page through and ask attributes of.</summary>
    public enum EntidadPaginar
    {
        rubros,
        codigos,
        bases,
        articulos,
        familias,
        estadisticas,
        monedas,
        unidades,
        articulos_unids,
        estadosStock,
        depositos,
        lista_precios,
        articulo_precio,
        documentos,
        listaArticulo,
        articuloProveedor_Codigos,
        articuloProveedor_Articulos,
        dia,
        vistas,
        codigos_por_cuenta,
        cuentaauxiliar,
        empresa,
        ejercicio
    }
}
