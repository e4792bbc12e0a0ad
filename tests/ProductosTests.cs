/*
 * Tests the product screens' actions on ApiController against a local backend seeded from the test
 * data. Each action runs through Hacer, so its coroutines finish before anything is checked.
 * Results are read from DataManager's lists, from the last modal text, or from Excel files written
 * to the working directory and read back with MiniExcel. Tests that add or edit products call
 * ListarTodosLosProductos afterwards so that Datos.productos shows the backend's new state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniExcelLibs;
using Xunit;

public class ProductosTests : Prueba
{
    [Fact]
    public void ListarTodosLosProductos_LlenaDataManager()
    {
        Hacer(Api.ListarTodosLosProductos);

        // The expected order assumes the seed holds exactly these two products, listed in this
        // order.
        Assert.Equal(new[] { "FIL-001", "BUJ-010" }, Datos.productos.Select(p => p.CodigoInterno));
    }

    [Fact]
    public void ListarProductosNegocio_TraePrecioStockYSucursal()
    {
        Hacer(() => Api.ListarProductosNegocio(1));

        ProductoResultado filtro = Datos.productosVenta.Single(p => p.Id == 1);
        Assert.Equal(1200m, filtro.Precio);
        Assert.Equal(10, filtro.TotalStock);
        Assert.Equal("A1", filtro.NombreUbicacion);
        Assert.Equal("Casa Matriz", filtro.NombreSucursal);
        Assert.False(filtro.PermiteDescuentos);
        // Product 2 is checked as the opposite case to product 1's false PermiteDescuentos.
        Assert.True(Datos.productosVenta.Single(p => p.Id == 2).PermiteDescuentos);
    }

    [Fact]
    public void AltaOModificarProducto_AgregaYModifica()
    {
        Hacer(() => Api.AltaOModificarProducto(new AltaOModificacionProductoViewModel { CodigoInterno = "PAS-020", NombreCorto = "Pastillas" }));
        // With Id 1 this edits the existing product, which keeps its first place, while the
        // Id-less call above appends a third.
        Hacer(() => Api.AltaOModificarProducto(new AltaOModificacionProductoViewModel { Id = 1, CodigoInterno = "FIL-001", NombreCorto = "Filtro de aceite" }));
        Hacer(Api.ListarTodosLosProductos);

        Assert.Equal(new[] { "Filtro de aceite", "Bujía", "Pastillas" }, Datos.productos.Select(p => p.NombreCorto));
    }

    [Fact]
    public void AltaOModificarProducto_CodigoExistente_AdvierteSinAgregar()
    {
        // No Id but an existing code, so the backend should refuse it and the count stays at the
        // seeded 2.
        Hacer(() => Api.AltaOModificarProducto(new AltaOModificacionProductoViewModel { CodigoInterno = "FIL-001", NombreCorto = "Otro" }));
        Hacer(Api.ListarTodosLosProductos);

        Assert.StartsWith("Advertencia:", UltimoModal);
        Assert.Equal(2, Datos.productos.Count);
    }

    [Fact]
    public void CargaMasivaProductos_CuentaCargadosYOmitidos()
    {
        var productos = new List<Producto>
        {
            new Producto { CodigoInterno = "NUEVO-1", NombreCorto = "Nuevo" },
            new Producto { CodigoInterno = "BUJ-010", NombreCorto = "Repetido" }
        };
        Hacer(() => Api.CargaMasivaProductos(productos));
        Hacer(Api.ListarTodosLosProductos);

        // One new code plus one repeat of BUJ-010 gives 1 loaded and 1 skipped, so the total
        // becomes 2 + 1 = 3.
        Assert.Equal("Carga masiva: 1 productos cargados, 1 omitidos.", UltimoModal);
        Assert.Equal(3, Datos.productos.Count);
    }

    [Fact]
    public void DescargarPlantillaProductos_GuardaEncabezadoDeCargaMasiva()
    {
        // A fresh working directory ensures the file read below was written by this action.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);

        Hacer(Api.DescargarPlantillaProductos);

        // Without a header row, MiniExcel returns the header itself as the single row, so its
        // values are the column names.
        var encabezado = (IDictionary<string, object>)MiniExcel.Query("PlantillaCargaMasivaProductos.xlsx").Single();
        Assert.Contains("codigoInterno", encabezado.Values);
    }

    [Fact]
    public void DescargarProductosExistentesExcel_GuardaUnaFilaPorProducto()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);

        Hacer(Api.DescargarProductosExistentesExcel);

        var filas = MiniExcel.Query("ProductosExistentes.xlsx", useHeaderRow: true).Cast<IDictionary<string, object>>();
        Assert.Equal(new object[] { "FIL-001", "BUJ-010" }, filas.Select(f => f["codigoInterno"]));
    }

    [Fact]
    public void BackendSinRespuesta_ErrorEnModal()
    {
        // Nothing listens on port 1, so both calls fail. The next test's constructor resets
        // API_URL.
        System.Environment.SetEnvironmentVariable("API_URL", "http://127.0.0.1:1");

        Hacer(Api.DescargarPlantillaProductos);
        Assert.StartsWith("Error al descargar la plantilla:", UltimoModal);
        Hacer(() => Api.AltaOModificarMarca(new AltaOModificacionMarcaViewModel { Nombre = "Valeo" }));
        Assert.StartsWith(" AltaOModificacionMarcaAPI", UltimoModal);
    }
}
