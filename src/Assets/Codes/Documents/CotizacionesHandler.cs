/*
 * Shows quotation documents in a paged, striped list and loads a chosen quotation into the detail
 * texts and the POS. SolicitarCotizaciones asks the API for type 4 documents of the current
 * branch. ActualizarListaCotizaciones then points documentosActuales at
 * DataManager.Instance.documentos, and ListarVotizaciones builds a new Paginacion before
 * ActualizarPagina draws the rows. The paging buttons, the search filter and the clear-filter
 * action each replace or walk documentosActuales and redraw through ActualizarPagina.
 * CargarCotizacion publishes the chosen document back to DataManager for consulting and printing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CotizacionesHandler : MonoBehaviour
{
    // Titulo
    [SerializeField]
    private TMP_Text TituloText;


    public GameEventSO OnCargaScreen;

    public Color oddColor;
    public Color evenColor;

    [Header("Textos Documento")]
    [Space]
    [SerializeField] private TMP_Text NumeroDocumentoText;



    [Header("Campos Receptor")]
    [Space]
    [SerializeField]
    private TMP_Text Rut_Text;
    [SerializeField]
    private TMP_Text NombreCliente_Text;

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
    /// Working list that is shown and paged. It is either the same object as
    /// DataManager.Instance.documentos or a filtered copy made by AplicarFiltrosVoucher.
    /// </summary>
    private List<Documento> documentosActuales = new List<Documento>();
    private Documento documentoConsultado = new Documento();



    public FilaVoucher filaVoucher;
    public Transform ColumnTransform;

    public PosHandler POS;


    [Header("Inputs Busqueda")]
    [Space]
    public TMP_InputField searchNombre;
    public TMP_InputField searchNDocumento;
    public TMP_InputField searchNRut;

    //Botones Voucher
    public GameObject BotonVoucher;
    public GameObject BotonModificarVoucher;
    public GameObject BotonCotizacion;
    public GameObject BotonAnularVoucher;


    /// <summary>
    /// Paired with the removal in OnDisable, so enabling the panel again does not stack duplicate
    /// click handlers on the paging buttons.
    /// </summary>
    private void OnEnable()
    {
        botonPaginaSiguiente.onClick.AddListener(SiguientePagina);
        botonPaginaAnterior.onClick.AddListener(PaginaAnterior);
    }

    private void OnDisable()
    {
        // Resets the detail texts to "-", so a quotation loaded earlier is not still shown when
        // the panel is reopened.
        LimpiarTextos();
        botonPaginaSiguiente.onClick.RemoveListener(SiguientePagina);
        botonPaginaAnterior.onClick.RemoveListener(PaginaAnterior);
    }


    public void SolicitarCotizaciones()
    {
        OnCargaScreen.Raise();
        // Type id 4 is the code that TipoDocumentoParser in DocumentosHandler names "Cotización".
        ApiController.Instance.ObtenerDocumentosPorTipoYSucursal(DataManager.Instance.sucursalActual.id, 4);
    }


    public void ActualizarListaCotizaciones()
    {
        // Assigns the list reference without copying it. It reads whatever DataManager holds at
        // call time, so it must run after that list has been filled.
        documentosActuales = DataManager.Instance.documentos;

        ListarVotizaciones();
    }
    public void ListarVotizaciones()
    {
        // Clears the old rows first. On an empty list it returns before InicializarPaginacion, so
        // the page counters keep their previous values.
        LimpiarLista();
        if (documentosActuales.Count == 0)
        {
            TituloText.text = "0 Cotizaciones encontrados.";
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
            TituloText.text = "0 Cotizaciones encontradas.";
            return;
        }

        // Overwrites any earlier "0 Cotizaciones" message once there is something to show.
        TituloText.text = ".";

        // Actualizar interacción de botones
        botonPaginaAnterior.interactable = !paginacion.EsPrimeraPagina();
        botonPaginaSiguiente.interactable = !paginacion.EsUltimaPagina();

        int indiceInicio = paginacion.ObtenerIndiceInicio();
        int indiceFinal = paginacion.ObtenerIndiceFinal();
        Debug.Log("Listar Cotizaciones");
        // Walks only the current page's slice, from indiceInicio up to but not including
        // indiceFinal. Both bounds come from paginacion, so InicializarPaginacion must have
        // created it first.
        for (int i = indiceInicio; i < indiceFinal; i++)
        {
            Documento documento = documentosActuales[i];
            FilaVoucher Fila = Instantiate(filaVoucher, ColumnTransform);
            int pos = i + 1;
            PopularDatosVoucher(pos, Fila, documento);

            // Stripes by absolute list index, not by row on the page. With 50 per page, every page
            // starts with evenColor because its first index (0, 50, 100) is even.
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

    private void PopularDatosVoucher(int pos, FilaVoucher f, Documento o)
    {
        // FechaEmision and Id are read through .Value, so every listed document needs both set. A
        // null throws InvalidOperationException and stops the loop.
        DateTime dt = o.FechaEmision.Value;
        f.Numero.text = o.NumeroDocumento.ToString();
        f.Fecha.text = dt.ToString("dd-MM-yyyy HH:mm");
        f.RutCliente.text = o.RutReceptor;
        f.NombreCliente.text = o.NombreReceptor;
        f.Vendedor.text = o.NombreVendedor;
        // N0 with es-ES gives a whole number with dot grouping; for example, 1234567.4 becomes
        // 1.234.567.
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
        // Keeps child 0 by starting at index 1. Unity's Destroy is deferred to the end of the
        // frame, so childCount does not shrink during the loop and every later child is visited.
        if (ColumnTransform.childCount > 1)
        {
            for (int i = 1; i < ColumnTransform.childCount; i++)
                Destroy(ColumnTransform.GetChild(i).gameObject);
        }
    }


    public void SiguientePagina()
    {
        // Moves the page inside paginacion, then rebuilds the rows. Stopping at the first or last
        // page is left to Paginacion and to the button states set in ActualizarPagina.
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







    public void LimpiarTextos()
    {
        NumeroDocumentoText.text = "-";

        Rut_Text.text = "-";
        NombreCliente_Text.text = "-";
    }

    public void CargarCotizacion(int idVoucher)
    {
        // Stores the same document as both the consulted and the printable document in
        // DataManager, so a print after this uses the quotation.
        documentoConsultado = DataManager.Instance.ObtenerDocumentoPorId(idVoucher);
        DataManager.Instance.documentoConsultado = documentoConsultado;
        DataManager.Instance.documentoParaImpresion = documentoConsultado;
        NumeroDocumentoText.text = documentoConsultado.NumeroDocumento.ToString();
        NumeroDocumentoText.text = "N. Documento : " + documentoConsultado.NumeroDocumento.ToString();
        Rut_Text.text = "Rut : " + documentoConsultado.RutReceptor.ToString();
        NombreCliente_Text.text = "Cliente : " + documentoConsultado.NombreReceptor.ToString();

        // Hands the item list to the POS. The toggles below then show the voucher and modify
        // buttons and hide the quotation and cancel buttons.
        POS.CargarListaCotizacion(documentoConsultado.ListaItem);

        BotonVoucher.SetActive(true);
        BotonCotizacion.SetActive(false);
        BotonModificarVoucher.SetActive(true);
        BotonAnularVoucher.SetActive(false);
    }





    public void AplicarFiltrosVoucher()
    {
        // Each filter is trimmed. Name and RUT are lower-cased on both sides for case-insensitive
        // substring matching, while the number filter is matched against the plain ToString of
        // NumeroDocumento.
        string filtroNombre = searchNombre.text.Trim().ToLower();
        string filtroNDocumento = searchNDocumento.text.Trim();
        string filtroNRut = searchNRut.text.Trim().ToLower();

        // Always filters the full DataManager list, so a new search replaces the previous one
        // instead of narrowing it. A blank filter matches every document, the three conditions are
        // joined with AND, and name or RUT may match either the issuer or the receiver. For
        // example, the number filter "12" keeps documents 1203 and 512.
        var documentosFiltrados = DataManager.Instance.documentos
            .Where(doc =>
                (string.IsNullOrEmpty(filtroNombre) ||
                 (!string.IsNullOrEmpty(doc.NombreEmisor) && doc.NombreEmisor.ToLower().Contains(filtroNombre)) ||
                 (!string.IsNullOrEmpty(doc.NombreReceptor) && doc.NombreReceptor.ToLower().Contains(filtroNombre))) &&

                (string.IsNullOrEmpty(filtroNDocumento) || doc.NumeroDocumento.ToString().Contains(filtroNDocumento)) &&

                (string.IsNullOrEmpty(filtroNRut) ||
                 (!string.IsNullOrEmpty(doc.RutEmisor) && doc.RutEmisor.ToLower().Contains(filtroNRut)) ||
                 (!string.IsNullOrEmpty(doc.RutReceptor) && doc.RutReceptor.ToLower().Contains(filtroNRut))))
            .ToList();

        documentosActuales = documentosFiltrados;
        ListarVotizaciones();
    }

    public void LimpiarFiltrosVoucher()
    {
        searchNombre.text = "";
        searchNDocumento.text = "";
        searchNRut.text = "";

        // Restores the full shared list by reference, undoing AplicarFiltrosVoucher.
        documentosActuales = DataManager.Instance.documentos;
        ListarVotizaciones();
    }



}
