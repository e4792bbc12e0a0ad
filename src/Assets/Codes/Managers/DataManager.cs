/*
 * Holds the scene's shared state: the current branch and cash register, the lists that the API
 * coroutines fill, the selected documents, and a counter of finished loads. Awake publishes
 * Instance, and the API code writes only through it. The lists start non-null, so Clear and Add
 * work before any load.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; it stays null until this component has woken.
    /// </summary>
    public static DataManager Instance;

    [Header("Valores de la escena")]
    public Sucursal sucursalActual;
    public Caja CajaActual;

    [Header("Listas")]
    public List<Producto> productos = new List<Producto>();
    public List<ProductoResultado> productosVenta = new List<ProductoResultado>();
    public List<Marca> marcas = new List<Marca>();
    public List<Medida> medidas = new List<Medida>();
    public List<Origen> origenes = new List<Origen>();
    public List<Documento> documentos = new List<Documento>();
    public List<TotalesRecaudadosPorDiaViewModel> importesDelMesPorDia = new List<TotalesRecaudadosPorDiaViewModel>();
    public List<RetiroResultViewModel> retirosDelMes = new List<RetiroResultViewModel>();

    public Documento documentoConsultado;
    public Documento documentoParaImpresion;
    /// <summary>
    /// Null when the last query failed or none has run yet.
    /// </summary>
    public AltaNegocioViewModel ultimoNegocio;

    // Cargas terminadas (las llamadas que cierran con CompletarTarea).
    public int tareasCompletadas;

    private void Awake()
    {
        Instance = this;
    }

    public void LimpiarMarcas()
    {
        marcas.Clear();
    }

    public void LimpiarMedias()
    {
        medidas.Clear();
    }

    public void LimpiarOrigenes()
    {
        origenes.Clear();
    }

    /// <summary>
    /// Returns the first match, or null when there is none; documents whose Id is null never match.
    /// </summary>
    public Documento ObtenerDocumentoPorId(int id)
    {
        return documentos.FirstOrDefault(documento => documento.Id == id);
    }

    /// <summary>
    /// A plain counter that is never reset here, so callers compare against a value they read
    /// earlier.
    /// </summary>
    public void CompletarTarea()
    {
        tareasCompletadas++;
    }
}
