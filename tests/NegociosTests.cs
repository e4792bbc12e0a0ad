/*
 * Checks purchase-price records against the seeded data: loading an invoice adds each line's
 * quantity to the branch stock and makes its price the latest, a single new record becomes the
 * last one, and unknown products or missing records end in an error modal.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class NegociosTests : Prueba
{
    [Fact]
    public void CargarNegocioFactura_SumaStockYFijaPrecio()
    {
        var lineas = new List<NegocioFacturaCargaViewModel>
        {
            new NegocioFacturaCargaViewModel { IdProducto = 1, IdSucursal = 1, Precio = 1500, Cantidad = 5 },
            new NegocioFacturaCargaViewModel { IdProducto = 2, IdSucursal = 1, Precio = 800, Cantidad = 3 }
        };
        Hacer(() => Api.CargarNegocioFactura(lineas));
        Hacer(() => Api.ListarProductosNegocio(1));

        // Product 1 ends at 15 (5 added to the 10 it already had) and product 2 at 3; each price
        // is the one just loaded, because the product listing takes the last record for the
        // product and branch.
        Assert.Equal(new[] { (1500m, (int?)15), (800m, (int?)3) }, Datos.productosVenta.Select(p => (p.Precio, p.TotalStock)));
    }

    [Fact]
    public void AltaNegocio_EsElUltimoNegocio()
    {
        Hacer(() => Api.AltaNegocio(new AltaNegocioViewModel { IdProducto = 2, IdSucursal = 1, Precio = 990 }));
        Hacer(() => Api.ObtenerUltimoNegocio(2, 1));

        // The record just added is appended after the seeded ones, so it is the one returned as
        // last.
        Assert.Equal(990m, Datos.ultimoNegocio.Precio);
    }

    [Fact]
    public void ObtenerUltimoNegocio_ElMasReciente()
    {
        Hacer(() => Api.ObtenerUltimoNegocio(1, 1));

        // 1200 is the price on the last seeded record of product 1 in branch 1.
        Assert.Equal(1200m, Datos.ultimoNegocio.Precio);
    }

    [Fact]
    public void SinNegocioOProductoDesconocido_ErrorEnModal()
    {
        Hacer(() => Api.ObtenerUltimoNegocio(2, 1));
        Assert.Equal("No hay negocios del producto 2 en la sucursal 1.", UltimoModal);
        // After the error the data manager holds no record.
        Assert.Null(Datos.ultimoNegocio);

        var linea = new NegocioFacturaCargaViewModel { IdProducto = 99, IdSucursal = 1, Precio = 1, Cantidad = 1 };
        // Product 99 is unknown, so the whole invoice is refused before any line touches the
        // stock.
        Hacer(() => Api.CargarNegocioFactura(new List<NegocioFacturaCargaViewModel> { linea }));
        Assert.Equal("No existe el producto 99.", UltimoModal);
    }
}
