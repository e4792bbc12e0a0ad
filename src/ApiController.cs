/*
 * Runs the client side of REST calls for products, brands, measures, origins and business records
 * as Unity coroutines. Each public void method only starts a coroutine on this component, and the
 * coroutine builds the request and waits on SendWebRequest. It then parses the JSON body with
 * SimpleJSON and checks its "success" flag. Listing calls clear and refill the shared lists on
 * DataManager.Instance before raising their matching event. Write calls show the server's "error"
 * or "mensaje" through Modal, and download calls save the raw bytes to a file. Most exit paths
 * raise OffCargaScreen and dispose the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using SFB;

public partial class ApiController : MonoBehaviour
{
    // Get
    private IEnumerator ListarTodosLosProductosAPI()
    {
        // No separator is inserted between DEFAULT_API and the route constant, so the route must
        // fit onto the base URL as written, as the literal route further down does with its
        // leading slash.
        string urlDestino = DEFAULT_API + LISTAR_TODOS_LOS_PRODUCTOS;
        UnityWebRequest productosRequest = UnityWebRequest.Get(urlDestino);

        // The coroutine resumes only once the request has finished or failed. request.result is
        // not checked afterwards, so a transport failure shows up only as an unparseable or
        // flagless body.
        yield return productosRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(productosRequest.downloadHandler.text);
        // The list is cleared before the success check, so a rejected or failed call leaves it
        // empty rather than holding the previous results.
        DataManager.Instance.productos.Clear();

       try
        {
            // Any response whose success flag is not true counts as a failure, and the server's
            // "error" text is shown.
            if (jsonRespuesta["success"].AsBool == false)
            {
                OffCargaScreen.Raise();
                Modal.Raise((string)jsonRespuesta["error"]);
                // yield break skips the Dispose call at the end of the method, so the request is
                // released here first.
                productosRequest.Dispose();
                yield break;
            }

            JSONArray productosArray = jsonRespuesta["objetoGenerico"].AsArray;

            foreach (JSONNode productoNode in productosArray)
            {
                // Each node maps to a Producto. A null id field becomes a null int?, a null
                // nombreCorto or descripcionProducto becomes string.Empty, and a null date becomes
                // DateTime.MinValue. The oems and numerosParte arrays become lists of their string
                // values. For example, {"id":5,"idMarca":null,"fechaAlta":null} gives Id 5,
                // IdMarca null and FechaAlta DateTime.MinValue.
                Producto producto = new Producto
                {
                    Id = productoNode["id"].AsInt,
                    CodigoInterno = productoNode["codigoInterno"].IsNull ? null : (string)productoNode["codigoInterno"],
                    CodigoProveedor = productoNode["codigoProveedor"].IsNull ? null : (string)productoNode["codigoProveedor"],
                    CodigoReferencia = productoNode["codigoReferencia"].IsNull ? null : (string)productoNode["codigoReferencia"],
                    NombreCorto = productoNode["nombreCorto"].IsNull ? string.Empty : (string)productoNode["nombreCorto"],
                    DescripcionProducto = productoNode["descripcionProducto"].IsNull ? string.Empty : (string)productoNode["descripcionProducto"],
                    IdMarca = productoNode["idMarca"].IsNull ? (int?)null : productoNode["idMarca"].AsInt,
                    IdOrigen = productoNode["idOrigen"].IsNull ? (int?)null : productoNode["idOrigen"].AsInt,
                    IdCategoria = productoNode["idCategoria"].IsNull ? (int?)null : productoNode["idCategoria"].AsInt,
                    IdSubcategoria = productoNode["idSubcategoria"].IsNull ? (int?)null : productoNode["idSubcategoria"].AsInt,
                    FechaAlta = productoNode["fechaAlta"].IsNull ? DateTime.MinValue : DateTime.Parse((string)productoNode["fechaAlta"]),
                    FechaModificacion = productoNode["fechaModificacion"].IsNull ? DateTime.MinValue : DateTime.Parse((string)productoNode["fechaModificacion"]),
                    Estado = productoNode["estado"].AsBool,
                    Medida = productoNode["medida"].IsNull ? null : (string)productoNode["medida"],
                    Oems = productoNode["oems"].IsNull ? null : new List<string>(productoNode["oems"].AsArray.Children.Select(oemNode => oemNode.Value)),
                    NumerosParte = productoNode["numerosParte"].IsNull ? null : new List<string>(productoNode["numerosParte"].AsArray.Children.Select(numeroParteNode => numeroParteNode.Value))
                };
                // Products are added one at a time. If a later node throws, for example from
                // DateTime.Parse on a malformed date, the list keeps the products already added,
                // and ListaProductosRecibida is not raised.
                DataManager.Instance.productos.Add(producto);
            }
            OffCargaScreen.Raise();
            // This is raised only after the whole array has been added, so listeners read a
            // complete DataManager.Instance.productos.
            ListaProductosRecibida.Raise();
        }
        catch (Exception ex)
        {
            // The full exception text, including its stack trace, goes both to the log and to the
            // Modal message.
            Debug.Log("Error " + ex);
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }
        productosRequest.Dispose();
    }

    /// <summary>
    /// The idSucursal is passed through unchanged into the POST body that the coroutine builds.
    /// </summary>
    public void ListarProductosNegocio(int idSucursal)
    {
        StartCoroutine(ListarProductosNegocioAPI(idSucursal));
    }

    private IEnumerator ListarProductosNegocioAPI(int idSucursal)
    {
        string urlDestino = DEFAULT_API + TRAER_PRODUCTOS_NEGOCIO;
        var model = new TraerProductosNegocioViewModel { IdSucursal = idSucursal };
        // This call uses POST with a body built from the view model, so the server filters by
        // branch instead of the client filtering a full product list.
        UnityWebRequest productosRequest = CreateRequestData(urlDestino, RequestType.POST, model);

        yield return productosRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(productosRequest.downloadHandler.text);
        // The sale-side list is separate from DataManager.Instance.productos. Clearing it here
        // leaves the full catalogue list untouched.
        DataManager.Instance.productosVenta.Clear();

        try
        {
            if (jsonRespuesta["success"].AsBool == false)
            {
                OffCargaScreen.Raise();
                Modal.Raise((string)jsonRespuesta["error"]);
                OffCargaScreen.Raise();
                productosRequest.Dispose();
                yield break;
            }

            JSONArray productosArray = jsonRespuesta["objetoGenerico"].AsArray;

            foreach (JSONNode productoNode in productosArray)
            {
                // The mapping differs from the catalogue mapping. A null nombreCorto stays null,
                // and null dates stay null because the fields are DateTime?. Precio is read with
                // AsDecimal, and stock and location fields are added. PermiteDescuentos is true
                // when permite_descuentos is null or true and false only for an explicit false, so
                // a product that sends no flag allows discounts.
                ProductoResultado productResult = new ProductoResultado
                {
                    Id = productoNode["id"].AsInt,
                    CodigoInterno = productoNode["codigoInterno"].IsNull ? null : (string)productoNode["codigoInterno"],
                    CodigoProveedor = productoNode["codigoProveedor"].IsNull ? null : (string)productoNode["codigoProveedor"],
                    CodigoReferencia = productoNode["codigoReferencia"].IsNull ? null : (string)productoNode["codigoReferencia"],
                    NombreCorto = productoNode["nombreCorto"].IsNull ? null : (string)productoNode["nombreCorto"],
                    DescripcionProducto = productoNode["descripcionProducto"].IsNull ? string.Empty : (string)productoNode["descripcionProducto"],
                    IdMarca = productoNode["idMarca"].IsNull ? (int?)null : productoNode["idMarca"].AsInt,
                    IdOrigen = productoNode["idOrigen"].IsNull ? (int?)null : productoNode["idOrigen"].AsInt,
                    IdCategoria = productoNode["idCategoria"].IsNull ? (int?)null : productoNode["idCategoria"].AsInt,
                    IdSubcategoria = productoNode["idSubcategoria"].IsNull ? (int?)null : productoNode["idSubcategoria"].AsInt,
                    FechaAlta = productoNode["fechaAlta"].IsNull ? (DateTime?)null : DateTime.Parse((string)productoNode["fechaAlta"]),
                    FechaModificacion = productoNode["fechaModificacion"].IsNull ? (DateTime?)null : DateTime.Parse((string)productoNode["fechaModificacion"]),
                    Estado = productoNode["estado"].AsBool,
                    Precio = productoNode["precio"].AsDecimal,
                    TotalStock = productoNode["totalStock"].IsNull ? (int?)null : productoNode["totalStock"].AsInt,
                    NombreUbicacion = productoNode["nombreUbicacion"].IsNull ? null : (string)productoNode["nombreUbicacion"],
                    IdUbicacionStock = productoNode["idUbicacionStock"].IsNull ? (int?)null : productoNode["idUbicacionStock"].AsInt,
                    NombreSucursal = productoNode["nombreSucursal"].IsNull ? null : (string)productoNode["nombreSucursal"],
                    Medida = productoNode["medida"].IsNull ? null : (string)productoNode["medida"],
                    Oems = productoNode["oems"].IsNull ? null : new List<string>(productoNode["oems"].AsArray.Children.Select(oemNode => oemNode.Value)),
                    NumerosParte = productoNode["numerosParte"].IsNull ? null : new List<string>(productoNode["numerosParte"].AsArray.Children.Select(numeroParteNode => numeroParteNode.Value)),
                    PermiteDescuentos = productoNode["permite_descuentos"].IsNull || productoNode["permite_descuentos"].AsBool
                };

                DataManager.Instance.productosVenta.Add(productResult);
            }
            // OffCargaScreen is not raised inside this block on success. The call after the
            // try/catch covers both the success path and the catch path.
            ListaProductosVentaRecibida.Raise();
        }
        catch (Exception ex)
        {
            Debug.Log("Error " + ex);
            Modal.Raise("Error " + ex);
            OffCargaScreen.Raise();
        }

        // Both the success path and the catch path reach this line. The rejected-response path has
        // already left through yield break.
        OffCargaScreen.Raise();
        productosRequest.Dispose();
    }

    public void AltaOModificarProducto(AltaOModificacionProductoViewModel model)
    {
        StartCoroutine(AltaOModificarProductoAPI(model));
    }

    private IEnumerator AltaOModificarProductoAPI(AltaOModificacionProductoViewModel model)
    {
        string urlDestino = DEFAULT_API + ALTA_MODIFICACION_PRODUCTO;
        // The view model becomes the POST body, and the same endpoint serves both creating and
        // modifying a product.
        UnityWebRequest productoRequest = CreateRequestData(urlDestino, RequestType.POST, model);

        yield return productoRequest.SendWebRequest();
        string jsonResponse = productoRequest.downloadHandler.text;

        try
        {
            // If the parsed root is not a JSONObject, the cast throws and the catch shows the
            // exception instead of a server message.
            JSONObject jsonObject = (JSONObject)JSON.Parse(jsonResponse);
            if (jsonObject["success"].AsBool == false)
            {
                Modal.Raise((string)jsonObject["error"]);
            }
            else
            {
                // A successful response whose mensaje starts with "Advertencia:" is shown only as
                // a message. For example, "Advertencia: codigo duplicado" raises no success event,
                // while any other mensaje raises ProductoModificacionOAltaExitoso and then shows
                // the text.
                if (jsonObject["mensaje"].Value.StartsWith("Advertencia:"))
                {
                    Modal.Raise((string)jsonObject["mensaje"]);
                }
                else
                {
                    // The success event is raised before the modal, so its listeners run before
                    // the message appears.
                    ProductoModificacionOAltaExitoso.Raise();
                    Modal.Raise((string)jsonObject["mensaje"]);
                }
            }
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }

        productoRequest.Dispose();
    }

    public void CargaMasivaProductos(List<Producto> productos)
    {
        StartCoroutine(CargaMasivaProductosAPI(productos));
    }
    private IEnumerator CargaMasivaProductosAPI(List<Producto> productos)
    {
        string urlDestino = DEFAULT_API + CARGA_MASIVA_PRODUCTOS;
        // The whole list of products is serialized as a single POST body, so the server accepts or
        // rejects the batch in one response.
        UnityWebRequest request = CreateRequestData(urlDestino, RequestType.POST, productos);

        yield return request.SendWebRequest();
        string jsonResponse = request.downloadHandler.text;

        try
        {
            JSONObject jsonObject = (JSONObject)JSON.Parse(jsonResponse);
            if (jsonObject["success"].AsBool == false)
            {
                Modal.Raise((string)jsonObject["error"]);
            }
            else
            {
                Modal.Raise((string)jsonObject["mensaje"]);
            }
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            // The exception text appears twice in this message, once before the method label and
            // once after it.
            Modal.Raise(ex.ToString() + " CargaMasivaProductosAPI: " +ex);
        }

        request.Dispose();
    }

    public void DescargarPlantillaProductos()
    {
        StartCoroutine(DescargarPlantillaProductosAPI());
    }

    private IEnumerator DescargarPlantillaProductosAPI()
    {
        string urlDestino = DEFAULT_API + GET_PLANILLA_PRODUCTOS;
        // This is a GET with a null body. The response is binary file data, not JSON.
        UnityWebRequest request = CreateRequestData(urlDestino, RequestType.GET, null);

        yield return request.SendWebRequest();

        try
        {
            // Unlike the JSON methods, this one checks request.result, so a network or HTTP error
            // never reaches the file-writing branch.
            if (request.result == UnityWebRequest.Result.Success)
            {
                string filePath = "";

                // Usar StandaloneFileBrowser para seleccionar ubicación
                filePath = StandaloneFileBrowser.SaveFilePanel("Guardar plantilla", "", "PlantillaCargaMasivaProductos", "xlsx");

                // Si el usuario canceló o no seleccionó ubicación, usar ruta predeterminada
                if (string.IsNullOrEmpty(filePath))
                {
                    // An empty path from the save dialog, which the code treats as a cancel, falls
                    // back to a fixed file name under Application.persistentDataPath. A later
                    // download to that fallback path replaces the earlier file.
                    string defaultPath = Path.Combine(Application.persistentDataPath, "PlantillaCargaMasivaProductos.xlsx");
                    Debug.LogWarning("Ruta de guardado no seleccionada. Usando ruta predeterminada: " + defaultPath);
                    Modal.Raise("Ruta no seleccionada. Archivo guardado en ubicación predeterminada.");
                    filePath = defaultPath;
                }

                // The inner try keeps file-system failures separate from request failures. If the
                // write fails, the folder is not opened and only the save error is shown.
                try
                {
                    // File.WriteAllBytes creates or overwrites the file with the downloaded bytes
                    // exactly as received.
                    File.WriteAllBytes(filePath, request.downloadHandler.data);
                    Debug.Log("Archivo guardado correctamente en: " + filePath);
                    Modal.Raise("Plantilla descargada exitosamente en: " + filePath);
                    Application.OpenURL("file://" + Path.GetDirectoryName(filePath));
                }
                catch (Exception e)
                {
                    Debug.LogError("Error al guardar el archivo: " + e.Message);
                    Modal.Raise("Error al guardar el archivo: " + e.Message);
                }
            }
            else
            {
                Debug.LogError("Error al descargar la plantilla: " + request.error);
                Modal.Raise("Error al descargar la plantilla: " + request.error);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("DescargarPlantillaProductosAPI Exception: " + ex.Message);
            Modal.Raise("Error inesperado: " + ex.Message);
        }
        finally
        {
            // The finally block runs on every path, whether the request failed, the write failed
            // or an exception occurred, so the request is always disposed here.
            OffCargaScreen.Raise();
            request.Dispose();
        }
    }

    public void DescargarProductosExistentesExcel()
    {
        StartCoroutine(DescargarProductosExistentesExcelAPI());
    }
    private IEnumerator DescargarProductosExistentesExcelAPI()
    {
        string urlDestino = DEFAULT_API + "/api/Producto/GenerarPlanillaProductosExistentes";
        // The request is built directly with UnityWebRequest.Get and the literal route rather than
        // through CreateRequestData.
        UnityWebRequest request = UnityWebRequest.Get(urlDestino);

        yield return request.SendWebRequest();

        try
        {
            if (request.result == UnityWebRequest.Result.Success)
            {
                string filePath = "";

                // Usar StandaloneFileBrowser para seleccionar ubicación
                filePath = StandaloneFileBrowser.SaveFilePanel("Guardar archivo", "", "ProductosExistentes", "xlsx");
                
                // Si el usuario canceló o no seleccionó ubicación, usar ruta predeterminada
                if (string.IsNullOrEmpty(filePath))
                {
                    // This follows the same save-dialog fallback as the template download, but
                    // with its own default file name, so the two downloads never overwrite each
                    // other.
                    string defaultPath = Path.Combine(Application.persistentDataPath, "ProductosExistentes.xlsx");
                    Debug.LogWarning("Ruta no seleccionada. Usando ruta predeterminada: " + defaultPath);
                    Modal.Raise("Ruta no seleccionada. Archivo guardado en ubicación predeterminada.");
                    filePath = defaultPath;
                }

                try
                {
                    File.WriteAllBytes(filePath, request.downloadHandler.data);
                    Debug.Log("Archivo guardado correctamente en: " + filePath);
                    Modal.Raise("Archivo de productos descargado exitosamente en: " + filePath);
                    Application.OpenURL("file://" + Path.GetDirectoryName(filePath));
                }
                catch (Exception e)
                {
                    Debug.LogError("Error al guardar el archivo: " + e.Message);
                    Modal.Raise("Error al guardar el archivo: " + e.Message);
                }
            }
            else
            {
                Debug.LogError("Error al descargar archivo de productos: " + request.error);
                Modal.Raise("Error al descargar archivo de productos: " + request.error);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("DescargarProductosExistentesExcelAPI Exception: " + ex.Message);
            Modal.Raise("Error inesperado: " + ex.Message);
        }
        finally
        {
            OffCargaScreen.Raise();
            request.Dispose();
        }
    }


    #region Marcas

    public void ListarMarcas()
    {
        StartCoroutine(ListarMarcasAPI());
    }

    public IEnumerator ListarMarcasAPI()
    {
        string urlDestino = DEFAULT_API + GET_MARCAS;
        UnityWebRequest marcaRequest = CreateRequestData(urlDestino, RequestType.GET, null);

        yield return marcaRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(marcaRequest.downloadHandler.text);
        // The brand list is emptied before the response is checked, so a failed call leaves no
        // brands loaded.
        DataManager.Instance.LimpiarMarcas();

        try
        {
            // The array is read before the success check. On a rejected response it is simply left
            // unused.
            JSONArray respuesta = jsonRespuesta["objetoGenerico"].AsArray;

            // This yield break sits inside a try that has a finally, so the finally block still
            // runs. CompletarTarea and OffCargaScreen are therefore called on this path too.
            if (jsonRespuesta["success"].AsBool == false)
            {
                OffCargaScreen.Raise();
                Modal.Raise((string)jsonRespuesta["error"]);
                marcaRequest.Dispose();
                yield break;
            }
            // The inner try catches failures while mapping individual brands. The outer catch is
            // left with errors from reading the response itself.
            try
            {
                foreach (JSONNode marcaJson in respuesta)
                {
                    Marca marca = new Marca
                    {
                        Id = marcaJson["id"].AsInt,
                        Nombre = (string)marcaJson["nombre"],
                    };
                    DataManager.Instance.marcas.Add(marca);
                }
                OffCargaScreen.Raise();
                // ListaMarcasRecibida is raised only after every brand has been added to
                // DataManager.Instance.marcas.
                ListaMarcasRecibida.Raise();
            }
            catch (Exception ex)
            {
                Debug.Log("Error " + ex);
                OffCargaScreen.Raise();
                Modal.Raise("Error " + ex);
            }
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise(" Error : " + ex.Message);
        }

        finally
        {
            // CompletarTarea runs on every exit from the try, including the rejected-response path
            // and both catch paths, so each call to this coroutine reports completion exactly
            // once.
            DataManager.Instance.CompletarTarea();
            OffCargaScreen.Raise();
        }
        marcaRequest.Dispose();
    }

    public void AltaOModificarMarca(AltaOModificacionMarcaViewModel model)
    {
        StartCoroutine(AltaOModificacionMarcaAPI(model));
    }
    public IEnumerator AltaOModificacionMarcaAPI(AltaOModificacionMarcaViewModel model)
    {
        string urlDestino = DEFAULT_API + ALTA_MARCA;
        UnityWebRequest marcaRequest = CreateRequestData(urlDestino, RequestType.POST, model);

        yield return marcaRequest.SendWebRequest();
        string jsonResponse = marcaRequest.downloadHandler.text;

        try
        {
            // The pattern is the same as the product write. A false flag shows "error", and a true
            // flag shows "mensaje" and then raises MarcaModificacionOAltaExitoso.
            JSONObject jsonObject = (JSONObject)JSON.Parse(jsonResponse);
            if (jsonObject["success"].AsBool == false)
            {
                Modal.Raise((string)jsonObject["error"]);
            }
            else
            {
                Modal.Raise((string)jsonObject["mensaje"]);
                // Here the success event is raised after the modal, the reverse of the order used
                // for products.
                MarcaModificacionOAltaExitoso.Raise();
            }
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise(" AltaOModificacionMarcaAPI " + ex);
        }

        marcaRequest.Dispose();
    }

    #endregion

    #region Medidas

    public void ListarMedidas()
    {
        StartCoroutine(ListarMedidasAPI());
    }

    public IEnumerator ListarMedidasAPI()
    {
        string urlDestino = DEFAULT_API + GET_MEDIDAS;
        UnityWebRequest medidaRequest = CreateRequestData(urlDestino, RequestType.GET, null);

        yield return medidaRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(medidaRequest.downloadHandler.text);
        // The measures list is emptied before the response is checked, so a failed call leaves it
        // empty.
        DataManager.Instance.LimpiarMedias();

        try
        {
            JSONArray respuesta = jsonRespuesta["objetoGenerico"].AsArray;

            // This returns early, disposing first because the Dispose at the end of the method is
            // skipped.
            if (jsonRespuesta["success"].AsBool == false)
            {
                OffCargaScreen.Raise();
                Modal.Raise((string)jsonRespuesta["error"]);
                medidaRequest.Dispose();
                yield break;
            }
            try
            {
                foreach (JSONNode medidaJson in respuesta)
                {
                    Medida medida = new Medida
                    {
                        Id = medidaJson["id"].AsInt,
                        UnidadMedida = (string)medidaJson["unidadMedida"],
                    };
                    DataManager.Instance.medidas.Add(medida);
                }
                OffCargaScreen.Raise();
                // Listeners read DataManager.Instance.medidas only after this event, once all
                // items are present.
                ListaMedidasRecibida.Raise();
            }
            catch (Exception ex)
            {
                Debug.Log("Error " + ex);
                OffCargaScreen.Raise();
                Modal.Raise("Error " + ex);
            }
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }
        // This Dispose is reached after a successful parse or after either catch, but not after
        // the early return, which disposes on its own.
        medidaRequest.Dispose();
    }

    public void AltaOModificarMedida(AltaOModificacionMedidaViewModel model)
    {
        StartCoroutine(AltaOModificacionMedidaAPI(model));
    }

    public IEnumerator AltaOModificacionMedidaAPI(AltaOModificacionMedidaViewModel model)
    {
        string urlDestino = DEFAULT_API + ALTA_MEDIDA;
        UnityWebRequest medidaRequest = CreateRequestData(urlDestino, RequestType.POST, model);

        yield return medidaRequest.SendWebRequest();
        string jsonResponse = medidaRequest.downloadHandler.text;

        try
        {
            // A root that is not a JSON object makes the cast throw. The catch then shows the
            // exception followed by the method name.
            JSONObject jsonObject = (JSONObject)JSON.Parse(jsonResponse);
            if (jsonObject["success"].AsBool == false)
            {
                Modal.Raise((string)jsonObject["error"]);
            }
            else
            {
                Modal.Raise((string)jsonObject["mensaje"]);
                MedidaModificacionOAltaExitoso.Raise();
            }
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise(ex + " AltaOModificacionMedidaAPI");
        }

        medidaRequest.Dispose();
    }

    #endregion

    #region Origen

    public void ListarOrigenes()
    {
        StartCoroutine(ListarOrigenesAPI());
    }

    public IEnumerator ListarOrigenesAPI()
    {
        string urlDestino = DEFAULT_API + GET_ORIGENES;
        UnityWebRequest origenRequest = CreateRequestData(urlDestino, RequestType.GET, null);

        yield return origenRequest.SendWebRequest();

        JSONNode jsonRespuesta = JSON.Parse(origenRequest.downloadHandler.text);
        // The origins list is cleared before the success check, so a rejected response leaves it
        // empty.
        DataManager.Instance.LimpiarOrigenes();
        try
        {
            JSONArray respuesta = jsonRespuesta["objetoGenerico"].AsArray;

            // This early return runs inside a try that has a finally, so CompletarTarea below
            // still runs.
            if (jsonRespuesta["success"].AsBool == false)
            {
                OffCargaScreen.Raise();
                Modal.Raise((string)jsonRespuesta["error"]);
                origenRequest.Dispose();
                yield break;
            }
            try
            {
                foreach (JSONNode origenJson in respuesta)
                {
                    Origen origen = new Origen
                    {
                        Id = origenJson["id"].AsInt,
                        Nombre = (string)origenJson["nombre"],
                    };
                    DataManager.Instance.origenes.Add(origen);
                }
                OffCargaScreen.Raise();
                ListaOrigenesRecibida.Raise();
            }
            catch (Exception ex)
            {
                Debug.Log("Error " + ex);
                OffCargaScreen.Raise();
                Modal.Raise("Error " + ex);
            }
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }

        finally
        {
            // CompletarTarea is called on every exit path of the try, including the early return
            // and both catches.
            DataManager.Instance.CompletarTarea();
        }
        origenRequest.Dispose();
    }

    public void AltaOModificarOrigen(AltaOModificacionOrigenViewModel model)
    {
        StartCoroutine(AltaOModificacionOrigenAPI(model));
    }

    public IEnumerator AltaOModificacionOrigenAPI(AltaOModificacionOrigenViewModel model)
    {
        string urlDestino = DEFAULT_API + ALTA_ORIGEN;
        UnityWebRequest origenRequest = CreateRequestData(urlDestino, RequestType.POST, model);

        yield return origenRequest.SendWebRequest();
        string jsonResponse = origenRequest.downloadHandler.text;

        try
        {
            // The flag is handled as in the other write calls: "error" on a false flag, "mensaje"
            // followed by OrigenModificacionOAltaExitoso on success.
            JSONObject jsonObject = (JSONObject)JSON.Parse(jsonResponse);
            if (jsonObject["success"].AsBool == false)
            {
                Modal.Raise((string)jsonObject["error"]);
            }
            else
            {
                Modal.Raise((string)jsonObject["mensaje"]);
                OrigenModificacionOAltaExitoso.Raise();
            }
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("AltaOModificacionOrigenAPI " + ex);
        }

        origenRequest.Dispose();
    }

    #endregion;

    #region Negocio

    public void CargarNegocioFactura(List<NegocioFacturaCargaViewModel> modelos)
    {
        StartCoroutine(CargarNegocioFacturaAPI(modelos));
    }

    private IEnumerator CargarNegocioFacturaAPI(List<NegocioFacturaCargaViewModel> modelos)
    {
        string urlDestino = DEFAULT_API + POST_CARGA_NEGOCIO_FACTURA;
        // The whole list of NegocioFacturaCargaViewModel is sent as one POST body, and the single
        // response covers the entire batch.
        UnityWebRequest request = CreateRequestData(urlDestino, RequestType.POST, modelos);

        yield return request.SendWebRequest();
       
        string jsonResponse = request.downloadHandler.text;

        try
        {
            // No event is raised on success. The caller only gets the modal with the server's
            // mensaje.
            JSONObject jsonObject = (JSONObject)JSON.Parse(jsonResponse);
            if (jsonObject["success"].AsBool == false)
            {
                Modal.Raise((string)jsonObject["error"]);
            }
            else
            {
                Modal.Raise((string)jsonObject["mensaje"]);
            }
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            // Only ex.Message is shown here, unlike most other catches, which include the full
            // exception text.
            Modal.Raise("CargarNegocioFacturaAPI: " + ex.Message);
            
        }

        request.Dispose();
    }
    public void AltaNegocio(AltaNegocioViewModel model)
    {
        StartCoroutine(AltaNegocioAPI(model));
    }

    public IEnumerator AltaNegocioAPI(AltaNegocioViewModel model)
    {
        string urlDestino = DEFAULT_API + ALTA_NEGOCIO;
        UnityWebRequest negocioRequest = CreateRequestData(urlDestino, RequestType.POST, model);

        yield return negocioRequest.SendWebRequest();
        string jsonResponse = negocioRequest.downloadHandler.text;

        try
        {
            // On success, the mensaje is shown and then NegocioModificacionOAltaExitoso is raised.
            // On a false flag only the error is shown.
            JSONObject jsonObject = (JSONObject)JSON.Parse(jsonResponse);
            if (jsonObject["success"].AsBool == false)
            {
                Modal.Raise((string)jsonObject["error"]);
            }
            else
            {
                Modal.Raise((string)jsonObject["mensaje"]);
                NegocioModificacionOAltaExitoso.Raise();
            }
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("AltaNegocioAPI " + ex);
        }

        negocioRequest.Dispose();
    }

    public void ObtenerUltimoNegocio(int idProducto, int idSucursal)
    {
        // This starts the ObtenerUltimoNegocioAPI coroutine on this component, passing the product
        // id and branch id through unchanged.
        StartCoroutine(ObtenerUltimoNegocioAPI(idProducto, idSucursal));
    }

    #endregion
}
