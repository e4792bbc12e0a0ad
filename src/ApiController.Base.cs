/*
 * Sends requests to the backend API and passes the replies to the scene. Each public method starts
 * a coroutine that builds a JSON request with CreateRequestData, waits for it, and parses the
 * reply with SimpleJSON. A reply carries a success flag, an error text and its data under
 * objetoGenerico. The data is written into DataManager.Instance, and then events are raised:
 * OffCargaScreen in each branch after parsing, a ...Recibida event on success, or Modal with the
 * error text. DataManager must have run Awake before any of these coroutines resumes, because they
 * reach it only through its static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public partial class ApiController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the ApiController that woke last, so other scripts can reach it without a
    /// serialized reference.
    /// </summary>
    public static ApiController Instance;

    // Dirección del backend: la configuración API_URL (entorno), por defecto este equipo.
    private string DEFAULT_API => Environment.GetEnvironmentVariable("API_URL") ?? "http://localhost:5000";

    /// <summary>
    /// Endpoint paths; each one is appended to DEFAULT_API to form the full URL, and the callers
    /// add their query strings after it.
    /// </summary>
    private const string LISTAR_TODOS_LOS_PRODUCTOS = "/api/Producto/ListarTodosLosProductos";
    private const string TRAER_PRODUCTOS_NEGOCIO = "/api/Producto/TraerProductosNegocio";
    private const string ALTA_MODIFICACION_PRODUCTO = "/api/Producto/AltaOModificacionProducto";
    private const string CARGA_MASIVA_PRODUCTOS = "/api/Producto/CargaMasivaProductos";
    private const string GET_PLANILLA_PRODUCTOS = "/api/Producto/GenerarPlanillaCargaMasiva";
    private const string GET_MARCAS = "/api/Marca/ListarMarcas";
    private const string ALTA_MARCA = "/api/Marca/AltaOModificacionMarca";
    private const string GET_MEDIDAS = "/api/Medida/ListarMedidas";
    private const string ALTA_MEDIDA = "/api/Medida/AltaOModificacionMedida";
    private const string GET_ORIGENES = "/api/Origen/ListarOrigenes";
    private const string ALTA_ORIGEN = "/api/Origen/AltaOModificacionOrigen";
    private const string POST_CARGA_NEGOCIO_FACTURA = "/api/Negocio/CargarNegocioFactura";
    private const string ALTA_NEGOCIO = "/api/Negocio/AltaNegocio";
    private const string GET_ULTIMO_NEGOCIO = "/api/Negocio/ObtenerUltimoNegocio";
    private const string GET_DOCUMENTOS_TIPO_SUCURSAL = "/api/Documento/ObtenerDocumentosPorTipoYSucursal";
    private const string GET_DOCUMENTOS_POR_TIPOS = "/api/Documento/ObtenerDocumentosPorTipos";
    private const string GET_TOTALES_POR_DIA_Y_CAJA = "/api/Pago/ObtenerTotalesRecaudadosPorDiaYCaja";
    private const string GET_RETIROS_MES_CAJA = "/api/Retiro/TraerRetirosPorMesYCaja";

    /// <summary>
    /// The member name itself is passed as the HTTP method string to UnityWebRequest, so each name
    /// must spell the verb exactly.
    /// </summary>
    public enum RequestType { GET, POST }

    /// <summary>
    /// Events this component raises; the listeners are registered on the same event assets
    /// elsewhere. Modal carries the message to show, and the others carry no data, so listeners
    /// read the results from DataManager.
    /// </summary>
    [Header("Eventos")]
    public GameEventSO OffCargaScreen;
    public GameEventStringSO Modal;
    public GameEventSO ListaProductosRecibida;
    public GameEventSO ListaProductosVentaRecibida;
    public GameEventSO ProductoModificacionOAltaExitoso;
    public GameEventSO ListaMarcasRecibida;
    public GameEventSO MarcaModificacionOAltaExitoso;
    public GameEventSO ListaMedidasRecibida;
    public GameEventSO MedidaModificacionOAltaExitoso;
    public GameEventSO ListaOrigenesRecibida;
    public GameEventSO OrigenModificacionOAltaExitoso;
    public GameEventSO NegocioModificacionOAltaExitoso;
    public GameEventSO UltimoNegocioRecibido;
    public GameEventSO ListaDocumentosRecibida;
    public GameEventSO ImportesDelMesRecibidos;
    public GameEventSO RetirosDelMesRecibidos;

    /// <summary>
    /// Publishes the static Instance as soon as the component wakes, before any Start or click can
    /// use it.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Only non-null data is serialized, with Newtonsoft, into a UTF-8 body; the GET calls here
    /// pass null and so send no upload handler. A buffered download handler is always attached so
    /// that downloadHandler.text can be read after the request completes.
    /// </summary>
    private UnityWebRequest CreateRequestData(string url, RequestType type, object data)
    {
        UnityWebRequest request = new UnityWebRequest(url, type.ToString());
        if (data != null)
        {
            byte[] cuerpo = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
            request.uploadHandler = new UploadHandlerRaw(cuerpo);
        }
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        return request;
    }

    /// <summary>
    /// Returns at once; the request runs as a coroutine on this component, so the result comes
    /// later through events, not through a return value.
    /// </summary>
    public void ListarTodosLosProductos()
    {
        StartCoroutine(ListarTodosLosProductosAPI());
    }

    #region Documentos

    /// <summary>
    /// Returns at once; the documents reach DataManager.documents and ListaDocumentosRecibida is
    /// raised when the reply arrives.
    /// </summary>
    public void ObtenerDocumentosPorTipoYSucursal(int idSucursal, int idTipoDocumento)
    {
        StartCoroutine(ObtenerDocumentosPorTipoYSucursalAPI(idSucursal, idTipoDocumento));
    }

    /// <summary>
    /// Builds only the URL and reuses the shared document coroutine; for example, idSucursal 1 and
    /// idTipoDocumento 3 end in "?idSucursal=1&amp;idTipoDocumento=3".
    /// </summary>
    private IEnumerator ObtenerDocumentosPorTipoYSucursalAPI(int idSucursal, int idTipoDocumento)
    {
        return ObtenerDocumentosAPI(DEFAULT_API + GET_DOCUMENTOS_TIPO_SUCURSAL + "?idSucursal=" + idSucursal + "&idTipoDocumento=" + idTipoDocumento);
    }

    public void ObtenerDocumentosPorTipos(int idSucursal, List<int> tipos)
    {
        StartCoroutine(ObtenerDocumentosPorTiposAPI(idSucursal, tipos));
    }

    /// <summary>
    /// The tipos key is repeated once per value, so [1, 2] gives "&amp;tipos=1&amp;tipos=2", while
    /// an empty list leaves a single "&amp;tipos=" with no value.
    /// </summary>
    private IEnumerator ObtenerDocumentosPorTiposAPI(int idSucursal, List<int> tipos)
    {
        return ObtenerDocumentosAPI(DEFAULT_API + GET_DOCUMENTOS_POR_TIPOS + "?idSucursal=" + idSucursal + "&tipos=" + string.Join("&tipos=", tipos));
    }

    /// <summary>
    /// Shared by both document queries: the URL alone decides which documents come back, and the
    /// parsing and events are the same.
    /// </summary>
    private IEnumerator ObtenerDocumentosAPI(string urlDestino)
    {
        UnityWebRequest documentosRequest = CreateRequestData(urlDestino, RequestType.GET, null);

        // The coroutine pauses here until the request completes, and resumes on a later frame.
        yield return documentosRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(documentosRequest.downloadHandler.text);
        // The list is cleared before success is checked, so a failed reply leaves no documents
        // from the previous query.
        DataManager.Instance.documentos.Clear();

        try
        {
            // On failure the request is disposed here because yield break skips the Dispose at the
            // end of the method.
            if (jsonRespuesta["success"].AsBool == false)
            {
                OffCargaScreen.Raise();
                Modal.Raise((string)jsonRespuesta["error"]);
                documentosRequest.Dispose();
                yield break;
            }

            // If a node fails to parse, control jumps to the catch, and the documents already
            // added stay in the list.
            foreach (JSONNode documentoNode in jsonRespuesta["objetoGenerico"].AsArray)
            {
                DataManager.Instance.documentos.Add(ParsearDocumento(documentoNode));
            }
            // The loading screen is turned off first, and then listeners are told that the list is
            // ready.
            OffCargaScreen.Raise();
            ListaDocumentosRecibida.Raise();
        }
        catch (Exception ex)
        {
            // The exception text goes both to the log and to the user through Modal.
            Debug.Log("Error " + ex);
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }
        documentosRequest.Dispose();
    }

    /// <summary>
    /// Copies the JSON fields into a Documento by their camelCase keys. Nullable members check
    /// IsNull and become null; the others take AsInt or AsDecimal directly. Dates go through
    /// DateTime.Parse on the string, and each child of listaItem.items becomes an Item with its
    /// code and quantity.
    /// </summary>
    private static Documento ParsearDocumento(JSONNode d)
    {
        return new Documento
        {
            Id = d["id"].IsNull ? (int?)null : d["id"].AsInt,
            NumeroDocumento = d["numeroDocumento"].AsInt,
            IdTipoDocumento = d["idTipoDocumento"].AsInt,
            IdSucursal = d["idSucursal"].AsInt,
            IdTipoCliente = d["idTipoCliente"].IsNull ? (int?)null : d["idTipoCliente"].AsInt,
            FechaEmision = d["fechaEmision"].IsNull ? (DateTime?)null : DateTime.Parse((string)d["fechaEmision"]),
            FechaVencimiento = d["fechaVencimiento"].IsNull ? (DateTime?)null : DateTime.Parse((string)d["fechaVencimiento"]),
            RutEmisor = (string)d["rutEmisor"],
            NombreEmisor = (string)d["nombreEmisor"],
            GiroEmisor = (string)d["giroEmisor"],
            ComunaEmisor = (string)d["comunaEmisor"],
            CiudadEmisor = (string)d["ciudadEmisor"],
            DireccionEmisor = (string)d["direccionEmisor"],
            EmailEmisor = (string)d["emailEmisor"],
            TelefonoEmisor = (string)d["telefonoEmisor"],
            RutReceptor = (string)d["rutReceptor"],
            NombreReceptor = (string)d["nombreReceptor"],
            GiroReceptor = (string)d["giroReceptor"],
            ComunaReceptor = (string)d["comunaReceptor"],
            CiudadReceptor = (string)d["ciudadReceptor"],
            DireccionReceptor = (string)d["direccionReceptor"],
            EmailReceptor = (string)d["emailReceptor"],
            TelefonoReceptor = (string)d["telefonoReceptor"],
            IdVendedor = d["idVendedor"].IsNull ? (int?)null : d["idVendedor"].AsInt,
            NombreVendedor = (string)d["nombreVendedor"],
            Comentarios = (string)d["comentarios"],
            TotalDescuentos = d["totalDescuentos"].IsNull ? (decimal?)null : d["totalDescuentos"].AsDecimal,
            Neto = d["neto"].AsDecimal,
            Iva = d["iva"].AsDecimal,
            Total = d["total"].AsDecimal,
            ListaItem = new ListaItem
            {
                Items = new List<Item>(d["listaItem"]["items"].Children.Select(itemNode => new Item
                {
                    CodigoInterno = (string)itemNode["codigoInterno"],
                    Cantidad = itemNode["cantidad"].AsInt
                }))
            }
        };
    }

    #endregion

    #region Caja

    /// <summary>
    /// The parameter order is branch, month, year, register, which is not the order used by
    /// TraerRetirosPorMesYCaja.
    /// </summary>
    public void ObtenerTotalesRecaudadosPorDiaYCaja(int idSucursal, int mes, int anio, int idCaja)
    {
        StartCoroutine(ObtenerTotalesRecaudadosPorDiaYCajaAPI(idSucursal, mes, anio, idCaja));
    }

    private IEnumerator ObtenerTotalesRecaudadosPorDiaYCajaAPI(int idSucursal, int mes, int anio, int idCaja)
    {
        // For example, branch 1, month 5, year 2024 and register 2 give
        // "?idSucursal=1&mes=5&anio=2024&idCaja=2".
        string urlDestino = DEFAULT_API + GET_TOTALES_POR_DIA_Y_CAJA + "?idSucursal=" + idSucursal + "&mes=" + mes + "&anio=" + anio + "&idCaja=" + idCaja;
        UnityWebRequest totalesRequest = CreateRequestData(urlDestino, RequestType.GET, null);

        yield return totalesRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(totalesRequest.downloadHandler.text);
        // As with documents, the totals are emptied before the success check, so a failure leaves
        // the report with no days.
        DataManager.Instance.importesDelMesPorDia.Clear();

        try
        {
            if (jsonRespuesta["success"].AsBool == false)
            {
                OffCargaScreen.Raise();
                Modal.Raise((string)jsonRespuesta["error"]);
                totalesRequest.Dispose();
                yield break;
            }

            // Each node becomes one day's totals; TotalRecaudado is copied as sent, not summed
            // here from the payment methods.
            foreach (JSONNode importeNode in jsonRespuesta["objetoGenerico"].AsArray)
            {
                TotalesRecaudadosPorDiaViewModel importe = new TotalesRecaudadosPorDiaViewModel
                {
                    Fecha = DateTime.Parse((string)importeNode["fecha"]),
                    Efectivo = importeNode["efectivo"].AsDecimal,
                    TarjetaDebito = importeNode["tarjetaDebito"].AsDecimal,
                    TarjetaCredito = importeNode["tarjetaCredito"].AsDecimal,
                    TransferenciaBancaria = importeNode["transferenciaBancaria"].AsDecimal,
                    CuentaCorriente = importeNode["cuentaCorriente"].AsDecimal,
                    Cheque = importeNode["cheque"].AsDecimal,
                    TotalRecaudado = importeNode["totalRecaudado"].AsDecimal
                };
                DataManager.Instance.importesDelMesPorDia.Add(importe);
            }
            OffCargaScreen.Raise();
            ImportesDelMesRecibidos.Raise();
        }
        catch (Exception ex)
        {
            Debug.Log("Error " + ex);
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }
        totalesRequest.Dispose();
    }

    /// <summary>
    /// The parameter order is branch, register, month, year; callers must not reuse the order of
    /// ObtenerTotalesRecaudadosPorDiaYCaja.
    /// </summary>
    public void TraerRetirosPorMesYCaja(int idSucursal, int idCaja, int mes, int anio)
    {
        StartCoroutine(TraerRetirosPorMesYCajaAPI(idSucursal, idCaja, mes, anio));
    }

    private IEnumerator TraerRetirosPorMesYCajaAPI(int idSucursal, int idCaja, int mes, int anio)
    {
        string urlDestino = DEFAULT_API + GET_RETIROS_MES_CAJA + "?idSucursal=" + idSucursal + "&idCaja=" + idCaja + "&mes=" + mes + "&anio=" + anio;
        UnityWebRequest retirosRequest = CreateRequestData(urlDestino, RequestType.GET, null);

        yield return retirosRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(retirosRequest.downloadHandler.text);
        DataManager.Instance.retirosDelMes.Clear();

        try
        {
            if (jsonRespuesta["success"].AsBool == false)
            {
                OffCargaScreen.Raise();
                Modal.Raise((string)jsonRespuesta["error"]);
                retirosRequest.Dispose();
                yield break;
            }

            foreach (JSONNode retiroNode in jsonRespuesta["objetoGenerico"].AsArray)
            {
                // Only the amount of each withdrawal is kept, because the listeners need nothing
                // more than the amounts to sum.
                DataManager.Instance.retirosDelMes.Add(new RetiroResultViewModel { Monto = retiroNode["monto"].AsDecimal });
            }
            OffCargaScreen.Raise();
            RetirosDelMesRecibidos.Raise();
        }
        catch (Exception ex)
        {
            Debug.Log("Error " + ex);
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }
        retirosRequest.Dispose();
    }

    #endregion

    /// <summary>
    /// Unlike the list queries, this one stores a single value: on failure it sets ultimoNegocio to
    /// null, and it raises UltimoNegocioRecibido only on success. OffCargaScreen is raised after
    /// either branch.
    /// </summary>
    private IEnumerator ObtenerUltimoNegocioAPI(int idProducto, int idSucursal)
    {
        string urlDestino = DEFAULT_API + GET_ULTIMO_NEGOCIO + "?idProducto=" + idProducto + "&idSucursal=" + idSucursal;
        UnityWebRequest negocioRequest = CreateRequestData(urlDestino, RequestType.GET, null);

        yield return negocioRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(negocioRequest.downloadHandler.text);

        try
        {
            if (jsonRespuesta["success"].AsBool == false)
            {
                // Null marks that no previous deal was found, so a stale price is never left in
                // place.
                DataManager.Instance.ultimoNegocio = null;
                Modal.Raise((string)jsonRespuesta["error"]);
            }
            else
            {
                JSONNode negocioNode = jsonRespuesta["objetoGenerico"];
                DataManager.Instance.ultimoNegocio = new AltaNegocioViewModel
                {
                    IdProducto = negocioNode["idProducto"].AsInt,
                    IdSucursal = negocioNode["idSucursal"].AsInt,
                    Precio = negocioNode["precio"].AsDecimal
                };
                UltimoNegocioRecibido.Raise();
            }
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            // The message is prefixed with the coroutine name, so the error shown can be traced to
            // this call.
            Modal.Raise("ObtenerUltimoNegocioAPI " + ex);
        }
        negocioRequest.Dispose();
    }
}
