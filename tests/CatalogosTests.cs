/*
 * Checks the brand, measure and origin catalogs: each test sends a create or update through the
 * API, lists the catalog again and compares what reached the data manager, and a rejected request
 * must leave its error text as the last modal and the catalog unchanged.
 */
using System.Linq;
using Xunit;

public class CatalogosTests : Prueba
{
    [Fact]
    public void Marcas_AltaYListado()
    {
        // No Id, so this is a create rather than an update.
        Hacer(() => Api.AltaOModificarMarca(new AltaOModificacionMarcaViewModel { Nombre = "Valeo" }));
        Hacer(Api.ListarMarcas);

        // Bosch is the single brand already in the seeded data; the new one is listed after it.
        Assert.Equal(new[] { "Bosch", "Valeo" }, Datos.marcas.Select(m => m.Nombre));
    }

    [Fact]
    public void Medidas_ModificacionYListado()
    {
        // Id 1 is the existing measure, so this renames it instead of adding one, and the list
        // keeps a single entry.
        Hacer(() => Api.AltaOModificarMedida(new AltaOModificacionMedidaViewModel { Id = 1, UnidadMedida = "Par" }));
        Hacer(Api.ListarMedidas);

        Assert.Equal("Par", Datos.medidas.Single().UnidadMedida);
    }

    [Fact]
    public void Origenes_AltaYListado()
    {
        Hacer(() => Api.AltaOModificarOrigen(new AltaOModificacionOrigenViewModel { Nombre = "Japón" }));
        Hacer(Api.ListarOrigenes);

        // The new origin gets the highest existing id plus one: 1 + 1 = 2.
        Assert.Equal(new[] { (1, "Chile"), (2, "Japón") }, Datos.origenes.Select(o => (o.Id, o.Nombre)));
    }

    [Fact]
    public void AltaRechazada_ErrorEnModalYNadaCambia()
    {
        // A blank name fails the required-field check; the message names the field in camelCase.
        Hacer(() => Api.AltaOModificarMarca(new AltaOModificacionMarcaViewModel { Nombre = " " }));
        Assert.Equal("El campo nombre es obligatorio.", UltimoModal);
        // An Id that matches no origin makes this an update of nothing, which is refused.
        Hacer(() => Api.AltaOModificarOrigen(new AltaOModificacionOrigenViewModel { Id = 9, Nombre = "Perú" }));
        Assert.Equal("No existe origen con id 9.", UltimoModal);

        Hacer(Api.ListarMarcas);
        Hacer(Api.ListarOrigenes);
        // Still one each: neither refused request added anything.
        Assert.Single(Datos.marcas);
        Assert.Single(Datos.origenes);
    }
}
