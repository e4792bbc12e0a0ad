/*
 * Drives the scene's screens as a user would and reads back what they show: the quotation list and
 * loading the selected quotation into the POS, the document list with its filters and paging, the
 * monthly cash report, and the document mapper. Rows are clicked with the same commands a user
 * types, and screen text is read through the scene's field lookup, so every assertion is checked
 * against the seeded data.
 */
using System.Linq;
using Xunit;

public class PantallasTests : Prueba
{
    /// <summary>
    /// Reads a text field's text, or any other field's value as JSON.
    /// </summary>
    private string Leer(string objeto, string campo) => escena.Leer(objeto, campo);

    [Fact]
    public void Cotizaciones_ListaYCargaLaSeleccionadaEnElPos()
    {
        // Only one quotation appears in the seeded data.
        Hacer(escena.Cotizaciones.SolicitarCotizaciones);
        Assert.Equal("1", Leer("Cotizaciones", "totalElementosText"));

        // Row 1 is child 1 of the list, because child 0 is the header row.
        Hacer(() => escena.Ejecutar("Cotizaciones fila 1"));

        Assert.Equal("N. Documento : 501", Leer("Cotizaciones", "NumeroDocumentoText"));
        Assert.Equal("Cliente : Juan Pérez", Leer("Cotizaciones", "NombreCliente_Text"));
        var item = escena.Cotizaciones.POS.itemsVenta.Single();
        // The POS now holds exactly the loaded quotation's single item: two of FIL-001.
        Assert.Equal(("FIL-001", 2), (item.CodigoInterno, item.Cantidad));
    }

    [Fact]
    public void Documentos_ListaFacturasYBoletasDeLaSucursal()
    {
        Hacer(escena.Documentos.SolicitarDocumentos);

        // Each row prints its text fields in declaration order, joined by " | ".
        Assert.Equal(
            "  fila 1: 1201 | Factura | 04-11-2026 10:00 | 22.222.222-2 | Taller Sur | Ana | 1.000\n" +
            "  fila 2: 8801 | Boleta | 05-11-2026 10:00 | 33.333.333-3 | Rosa Díaz | Ana | 1.200\n",
            string.Concat(escena.Pantalla("Documentos").Split('\n').Where(l => l.StartsWith("  fila")).Select(l => l + "\n")));

        Hacer(() => escena.Ejecutar("Documentos fila 2"));
        // Choosing a document row loads that document into the quotations screen as well.
        Assert.Equal("N. Documento : 8801", Leer("Cotizaciones", "NumeroDocumentoText"));
    }

    [Fact]
    public void Documentos_Filtros()
    {
        Hacer(escena.Documentos.SolicitarDocumentos);
        DocumentosHandler pantalla = escena.Documentos;

        (System.Action<string> escribir, string valor, string numero)[] casos =
        {
            (t => pantalla.searchNombre.text = t, "taller", "1201"),
            (t => pantalla.searchNDocumento.text = t, "880", "8801"),
            (t => pantalla.searchNRut.text = t, "33.333", "8801"),
            (t => pantalla.searchCodInterno.text = t, "buj", "1201"),
        };
        foreach (var caso in casos)
        {
            // Clears the filters before each case so the previous case's filter does not narrow
            // this one.
            pantalla.LimpiarFiltrosVoucher();
            caso.escribir(caso.valor);
            Hacer(pantalla.AplicarFiltrosVoucher);
            Assert.Equal("1", Leer("Documentos", "totalElementosText"));
            Assert.Contains("fila 1: " + caso.numero + " |", escena.Pantalla("Documentos"));
        }

        pantalla.searchNombre.text = "nadie";
        Hacer(pantalla.AplicarFiltrosVoucher);
        // A filter that matches nothing reports zero documents in the title.
        Assert.Equal("0 Documentos encontrados.", Leer("Documentos", "TituloText"));
        Hacer(pantalla.LimpiarFiltrosVoucher);
        Assert.Equal("2", Leer("Documentos", "totalElementosText"));
    }

    [Fact]
    public void Paginacion_PrimeraYUltimaPagina()
    {
        // This field holds a number, not text, so "1" is parsed as JSON into the field's type: one
        // document per page.
        escena.Escribir("Documentos", "elementosPorPagina", "1");
        Hacer(escena.Documentos.SolicitarDocumentos);
        UnityEngine.UI.Button siguiente = (UnityEngine.UI.Button)escena.Valor("Documentos", "botonPaginaSiguiente");

        // Two documents at one per page give two pages, and the view starts on the first.
        Assert.Equal(("1", "2"), (Leer("Documentos", "paginaActualText"), Leer("Documentos", "TotalPaginasText")));
        Assert.True(siguiente.interactable);

        Hacer(siguiente.onClick.Invoke);
        // Clicking twice tries to go past the last page; the view must stop at page 2.
        Hacer(siguiente.onClick.Invoke);

        Assert.Equal("2", Leer("Documentos", "paginaActualText"));
        Assert.False(siguiente.interactable);
        Assert.Contains("fila 1: 8801", escena.Pantalla("Documentos"));
        // The last page shows only the second document.
        Assert.DoesNotContain("fila 2", escena.Pantalla("Documentos"));
    }

    [Fact]
    public void ReporteDelMesCaja_DiasTotalesYRetiros()
    {
        // The text is not valid JSON for a date, so the conversion falls back to quoting it as a
        // JSON string before parsing it.
        escena.Escribir("DatePicker", "SelectedDate", "2026-11-15");

        Hacer(escena.ReporteCaja.SolicitarListaVentas);

        string pantalla = escena.Pantalla("ReporteCaja");
        // Column order is number, date, cash, debit, credit, transfer, current account, cheque,
        // then the day's total.
        Assert.Contains("fila 1: 1 | 03 nov | 1.000 | 500 | 0 | 0 | 0 | 0 | 1.500", pantalla);
        Assert.Contains("fila 2: 2 | 04 nov | 0 | 0 | 0 | 0 | 0 | 2.000 | 2.000", pantalla);
        Assert.DoesNotContain("fila 3", pantalla);
        // Overall 3.500 is 1.500 + 2.000; minus 300 in withdrawals gives 3.200.
        Assert.Equal(("3.500", "300", "3.200"), (Leer("ReporteCaja", "TotalGeneral"), Leer("ReporteCaja", "TotalRetiros"), Leer("ReporteCaja", "TotalDiario")));
    }

    [Fact]
    public void DocumentoMapper_CopiaElDocumentoRecibido()
    {
        Hacer(escena.Documentos.SolicitarDocumentos);
        Documento factura = escena.DataManager.ObtenerDocumentoPorId(2);

        AltaOModificacionDocumentoViewModel modelo = DocumentoMapper.ConvertirADocumentoViewModel(factura);

        Assert.Equal((2, 1, "Taller Sur", 100m, 1000m), (modelo.Id, modelo.IdTipoDocumento, modelo.NombreReceptor, modelo.TotalDescuentos, modelo.Total));
        // The view model shares the document's item list rather than holding a copy.
        Assert.Same(factura.ListaItem, modelo.ListaItem);
    }
}
