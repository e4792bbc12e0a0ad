/*
 * Lists the current branch's documents of the types TipoDocumentoParser names Factura and Boleta
 * in a paged, striped table with a type column. The list can be filtered by name, number, RUT or
 * item internal code. SolicitarDocumentos sends the request, and ActualizarListaDocumentos takes
 * DataManager.Instance.documentos by reference. ListarDocumentos then builds a new Paginacion
 * before ActualizarPagina draws the current page. Page buttons move paginacion and redraw, while
 * the filter actions replace documentosActuales and rebuild paging from scratch. The nested
 * TipoDocumentoParser turns type ids into display names for the rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DocumentosHandler : MonoBehaviour
{
    // Titulo
    [SerializeField]
    private TMP_Text TituloText;


    public GameEventSO OnCargaScreen;

    public Color oddColor;
    public Color evenColor;
    [SerializeField] private int elementosPorPagina = 50;
    [Header("Paginacion Voucher")]
    [Space]
    [SerializeField] private TMP_Text paginaActualText;
    [SerializeField] private TMP_Text TotalPaginasText;
    [SerializeField] private TMP_Text totalElementosText;
    [SerializeField] private Button botonPaginaSiguiente;
    [SerializeField] private Button botonPaginaAnterior;

    private Paginacion paginacion;

    /// <summary>
    /// Either the same object as DataManager.Instance.documentos or a filtered copy made by
    /// AplicarFiltrosVoucher.
    /// </summary>
    private List<Documento> documentosActuales = new List<Documento>();
    private Documento documentoConsultado = new Documento();



    public FilaDocumento filaDocumento;
    public Transform ColumnTransform;




    [Header("Inputs Busqueda")]
    [Space]
    public TMP_InputField searchNombre;
    public TMP_InputField searchNDocumento;
    public TMP_InputField searchNRut;
    public TMP_InputField searchCodInterno;


    /// <summary>
    /// Paired with the removal in OnDisable, so repeated enabling does not stack duplicate
    /// handlers.
    /// </summary>
    private void OnEnable()
    {
        botonPaginaSiguiente.onClick.AddListener(SiguientePagina);
        botonPaginaAnterior.onClick.AddListener(PaginaAnterior);
    }

    private void OnDisable()
    {
        botonPaginaSiguiente.onClick.RemoveListener(SiguientePagina);
        botonPaginaAnterior.onClick.RemoveListener(PaginaAnterior);
    }

    #region Metodos Administracion de POS
    public void SolicitarDocumentos()
    {
        OnCargaScreen.Raise();
        // Ids 1 and 2 are the types TipoDocumentoParser below names Factura and Boleta.
        ApiController.Instance.ObtenerDocumentosPorTipos(DataManager.Instance.sucursalActual.id, new List<int> { 1, 2 });
    }


    public void ActualizarListaDocumentos()
    {
        // Shares the list reference, so this must run after DataManager's list has been filled.
        documentosActuales = DataManager.Instance.documentos;

        ListarDocumentos();
    }
    public void ListarDocumentos()
    {
        // On an empty list it returns before InicializarPaginacion, leaving the old page counters
        // on screen.
        LimpiarLista();
        if (documentosActuales.Count == 0)
        {
            TituloText.text = "0 Documentos encontrados.";
            return;
        }

        InicializarPaginacion(documentosActuales.Count);
        ActualizarPagina();
    }


    public void ActualizarPagina()
    {
        LimpiarLista();


        if (documentosActuales.Count == 0)
        {
            TituloText.text = "0 Documentos encontradas.";
            return;
        }

        // Replaces any earlier "0 Documentos" message.
        TituloText.text = ".";

        // Actualizar interacción de botones
        botonPaginaAnterior.interactable = !paginacion.EsPrimeraPagina();
        botonPaginaSiguiente.interactable = !paginacion.EsUltimaPagina();

        int indiceInicio = paginacion.ObtenerIndiceInicio();
        int indiceFinal = paginacion.ObtenerIndiceFinal();
        Debug.Log("Listar Documentos");
        // Uses the page bounds from paginacion, which InicializarPaginacion must already have
        // created.
        for (int i = indiceInicio; i < indiceFinal; i++)
        {
            Documento documento = documentosActuales[i];
            FilaDocumento Fila = Instantiate(filaDocumento, ColumnTransform);
            int pos = i + 1;
            PopularDatosVoucher(pos, Fila, documento);

            // Parity of the absolute index, so with 50 per page each page begins with evenColor.
            if (i % 2 == 0)
            {
                Fila.Background.color = evenColor;
            }
            else
            {
                Fila.Background.color = oddColor;
            }
        }
        ActualizarTextoPaginacion();
    }

    private void PopularDatosVoucher(int pos, FilaDocumento f, Documento o)
    {

        // FechaEmision and Id must have values; .Value throws InvalidOperationException on null.
        DateTime dt = o.FechaEmision.Value;
        f.Numero.text = o.NumeroDocumento.ToString();
        // Any id missing from TipoDocumentoParser's switch shows as "Desconocido".
        f.Tipo.text = TipoDocumentoParser.ObtenerNombreTipoDocumento(o.IdTipoDocumento);
        f.Fecha.text = dt.ToString("dd-MM-yyyy HH:mm");
        f.RutCliente.text = o.RutReceptor;
        f.NombreCliente.text = o.NombreReceptor;
        f.Vendedor.text = o.NombreVendedor;
        // For example, 98765 is shown as 98.765, with no decimals.
        f.Total.text = o.Total.ToString("N0", CultureInfo.GetCultureInfo("es-ES")); ;
        f.SetId(o.Id.Value);
    }
    private void ActualizarTextoPaginacion()
    {
        paginaActualText.text = paginacion.PaginaActual.ToString();
        TotalPaginasText.text = paginacion.TotalPaginas.ToString();
    }
    public void LimpiarLista()
    {
        // Keeps child 0. Destroy is deferred to the end of the frame, so childCount stays fixed
        // while the loop runs.
        if (ColumnTransform.childCount > 1)
        {
            for (int i = 1; i < ColumnTransform.childCount; i++)
                Destroy(ColumnTransform.GetChild(i).gameObject);
        }
    }


    public void SiguientePagina()
    {
        // Moves the page inside paginacion and then redraws only that page's rows.
        paginacion.SiguientePagina();
        ActualizarPagina();
    }

    public void PaginaAnterior()
    {
        paginacion.PaginaAnterior();
        ActualizarPagina();
    }
    public void InicializarPaginacion(int total)
    {
        paginacion = new Paginacion(total, elementosPorPagina);
        totalElementosText.text = total.ToString();
    }






    public void AplicarFiltrosVoucher()
    {
        string filtroNombre = searchNombre.text.Trim().ToLower();
        string filtroNDocumento = searchNDocumento.text.Trim();
        string filtroNRut = searchNRut.text.Trim().ToLower();
        // The internal-code filter is lower-cased like name and RUT and compared against each
        // item's lower-cased code.
        string filtroCodInterno = searchCodInterno.text.Trim().ToLower();

        // Starts from the full DataManager list each time and ANDs four conditions, each passing
        // when its filter is blank. Because && short-circuits, the item scan runs only for
        // documents that already passed name, number and RUT. With a code filter set, a document
        // whose Items is null, or has no matching CodigoInterno, is dropped. For example, "ab1"
        // keeps a document with an item coded "XAB12".
        var documentosFiltrados = DataManager.Instance.documentos
            .Where(doc =>
                (string.IsNullOrEmpty(filtroNombre) ||
                 (!string.IsNullOrEmpty(doc.NombreEmisor) && doc.NombreEmisor.ToLower().Contains(filtroNombre)) ||
                 (!string.IsNullOrEmpty(doc.NombreReceptor) && doc.NombreReceptor.ToLower().Contains(filtroNombre))) &&

                (string.IsNullOrEmpty(filtroNDocumento) || doc.NumeroDocumento.ToString().Contains(filtroNDocumento)) &&

                (string.IsNullOrEmpty(filtroNRut) ||
                 (!string.IsNullOrEmpty(doc.RutEmisor) && doc.RutEmisor.ToLower().Contains(filtroNRut)) ||
                 (!string.IsNullOrEmpty(doc.RutReceptor) && doc.RutReceptor.ToLower().Contains(filtroNRut))) &&
                (string.IsNullOrEmpty(filtroCodInterno) ||
                (doc.ListaItem.Items != null &&
                     doc.ListaItem.Items.Any(item => !string.IsNullOrEmpty(item.CodigoInterno) && item.CodigoInterno.ToLower().Contains(filtroCodInterno)))))
            .ToList();

        documentosActuales = documentosFiltrados;
        ListarDocumentos();
    }

    public void LimpiarFiltrosVoucher()
    {
        searchNombre.text = "";
        searchNDocumento.text = "";
        searchNRut.text = "";
        searchCodInterno.text = "";

        // Restores the full shared list after clearing all four inputs.
        documentosActuales = DataManager.Instance.documentos;
        ListarDocumentos();
    }



    #endregion

    /// <summary>
    /// Maps type ids to Spanish display names. Ids 9 to 12, and any other id without a case, return
    /// "Desconocido".
    /// </summary>
    public static class TipoDocumentoParser
    {
        public static string ObtenerNombreTipoDocumento(int idTipoDocumento)
        {
            switch (idTipoDocumento)
            {
                case 1:
                    return "Factura";
                case 2:
                    return "Boleta";
                case 3:
                    return "Guía de despacho";
                case 4:
                    return "Cotización";
                case 5:
                    return "Voucher - Venta de Sala";
                case 6:
                    return "Comprobante de pago";
                case 7:
                    return "Factura de Compra Guardada";
                case 8:
                    return "Factura de Compra Ingresada";
                case 13:
                    return "Voucher - Orden de trabajo";
                case 14:
                    return "Nota de Credito";
                case 15:
                    return "Reserva de Stock";
                case 16:
                    return "Voucher Anulado";
                default:
                    return "Desconocido";
            }
        }
    }

}
