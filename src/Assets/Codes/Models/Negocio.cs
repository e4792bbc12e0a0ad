using System;

[Serializable]
public class AltaNegocioViewModel
{
    public int IdProducto;
    public int IdSucursal;
    public decimal Precio;
}

// Una línea de factura de compra: su precio y la cantidad que entra al stock.
[Serializable]
public class NegocioFacturaCargaViewModel
{
    public int IdProducto;
    public int IdSucursal;
    public decimal Precio;
    public int Cantidad;
}
