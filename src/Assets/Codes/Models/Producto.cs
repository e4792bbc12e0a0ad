using System;
using System.Collections.Generic;

// Los campos que envía el formulario de producto; sin Id, es un alta.
[Serializable]
public class AltaOModificacionProductoViewModel
{
    public int? Id;
    public string CodigoInterno;
    public string CodigoProveedor;
    public string CodigoReferencia;
    public string NombreCorto;
    public string DescripcionProducto;
    public int? IdMarca;
    public int? IdOrigen;
    public int? IdCategoria;
    public int? IdSubcategoria;
    public string Medida;
    public List<string> Oems;
    public List<string> NumerosParte;
}

// Un producto: lo anterior más lo que registra el backend.
[Serializable]
public class Producto : AltaOModificacionProductoViewModel
{
    public DateTime? FechaAlta;
    public DateTime? FechaModificacion;
    public bool Estado;
}

// Producto con sus datos de venta en una sucursal.
[Serializable]
public class ProductoResultado : Producto
{
    public decimal Precio;
    public int? TotalStock;
    public string NombreUbicacion;
    public int? IdUbicacionStock;
    public string NombreSucursal;
    public bool PermiteDescuentos;
}

[Serializable]
public class TraerProductosNegocioViewModel
{
    public int IdSucursal;
}
