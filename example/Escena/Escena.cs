// Hace la parte de Unity: arma la escena como el inspector (cada campo serializado asignado),
// registra los oyentes de eventos como los GameEventListener de la escena, corre los frames
// y recibe los clics y lo que se escribe como comandos de texto.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;

public class Escena
{
    private const BindingFlags Campos = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private readonly Dictionary<string, GameObject> objetos = new Dictionary<string, GameObject>();
    private readonly Dictionary<string, ScriptableObject> eventos = new Dictionary<string, ScriptableObject>();

    public readonly DataManager DataManager;
    public readonly ApiController Api;
    public readonly CotizacionesHandler Cotizaciones;
    public readonly DocumentosHandler Documentos;
    public readonly ReporteDelMesCaja ReporteCaja;
    public readonly List<string> Modales = new List<string>();

    public Escena()
    {
        DataManager = Crear<DataManager>("DataManager");
        DataManager.sucursalActual = new Sucursal { id = 1 };
        DataManager.CajaActual = new Caja { Id = 1 };
        Api = Crear<ApiController>("ApiController");
        Cotizaciones = Crear<CotizacionesHandler>("Cotizaciones");
        Documentos = Crear<DocumentosHandler>("Documentos");
        ReporteCaja = Crear<ReporteDelMesCaja>("ReporteCaja");

        Evento<GameEventSO>("ListaDocumentosRecibida").RegistrarOyente(Cotizaciones.ActualizarListaCotizaciones);
        Evento<GameEventSO>("ListaDocumentosRecibida").RegistrarOyente(Documentos.ActualizarListaDocumentos);
        Evento<GameEventSO>("ImportesDelMesRecibidos").RegistrarOyente(ReporteCaja.ActualizarListaVentas);
        Evento<GameEventSO>("RetirosDelMesRecibidos").RegistrarOyente(ReporteCaja.SumarTotalEnRetiros);
        Evento<GameEventIntSO>("SeleccionarVoucher").RegistrarOyente(Cotizaciones.CargarCotizacion);
        Evento<GameEventStringSO>("Modal").RegistrarOyente(mensaje =>
        {
            Modales.Add(mensaje);
            Console.WriteLine("Modal: " + mensaje);
        });
    }

    private T Crear<T>(string nombre) where T : MonoBehaviour, new()
    {
        var objeto = new GameObject(nombre);
        objeto.SetActive(false);
        T componente = objeto.AddComponent<T>();
        Cablear(componente);
        objetos[nombre] = objeto;
        objeto.SetActive(true);
        return componente;
    }

    private T Evento<T>(string nombre) where T : ScriptableObject
    {
        return (T)Evento(nombre, typeof(T));
    }

    private ScriptableObject Evento(string nombre, Type tipo)
    {
        if (!eventos.TryGetValue(nombre, out ScriptableObject evento))
            eventos[nombre] = evento = (ScriptableObject)Activator.CreateInstance(tipo);
        return evento;
    }

    private static IEnumerable<FieldInfo> CamposDe(Component componente)
    {
        for (Type t = componente.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo campo in t.GetFields(Campos))
                yield return campo;
    }

    // Lo que haría el inspector: cada campo serializado recibe su objeto; los eventos se comparten por nombre,
    // las filas son prefabs fuera de la escena y cada lista tiene su fila de encabezado como hijo 0.
    private void Cablear(Component componente)
    {
        foreach (FieldInfo campo in CamposDe(componente).Where(c => c.IsPublic || c.IsDefined(typeof(SerializeField))))
        {
            Type tipo = campo.FieldType;
            object valor = null;
            if (typeof(ScriptableObject).IsAssignableFrom(tipo))
                valor = Evento(campo.Name, tipo);
            else if (tipo == typeof(GameObject))
                valor = Hijo(componente.transform, campo.Name);
            else if (tipo == typeof(Transform))
            {
                Transform lista = Hijo(componente.transform, campo.Name).transform;
                Hijo(lista, "Encabezado");
                valor = lista;
            }
            else if (tipo.Name.StartsWith("Fila"))
            {
                Component fila = new GameObject(campo.Name).AddComponent(tipo);
                Cablear(fila);
                valor = fila;
            }
            else if (typeof(Component).IsAssignableFrom(tipo))
            {
                GameObject hijo = Hijo(componente.transform, campo.Name);
                Component parte = hijo.AddComponent(tipo);
                if (parte is MonoBehaviour)
                {
                    Cablear(parte);
                    objetos[tipo.Name] = hijo;
                }
                valor = parte;
            }
            if (valor != null)
                campo.SetValue(componente, valor);
        }
    }

    private static GameObject Hijo(Transform padre, string nombre)
    {
        var hijo = new GameObject(nombre);
        hijo.transform.SetParent(padre);
        return hijo;
    }

    // Corre frames hasta que no quede ninguna corrutina pendiente.
    public void EjecutarFrames()
    {
        while (Motor.EjecutarFrame())
            Thread.Sleep(1);
    }

    private IEnumerable<(MonoBehaviour componente, FieldInfo campo)> Miembros(string objeto)
    {
        return objetos[objeto].GetComponents<MonoBehaviour>().SelectMany(c => CamposDe(c).Select(f => (c, f)));
    }

    private (MonoBehaviour componente, FieldInfo campo) Miembro(string objeto, string campo)
    {
        return Miembros(objeto).First(m => m.campo.Name == campo);
    }

    // El valor de un campo de un objeto de la escena, como lo ve el inspector.
    public object Valor(string objeto, string campo)
    {
        var (componente, info) = Miembro(objeto, campo);
        return info.GetValue(componente);
    }

    // El texto de un campo de texto o de entrada; otro valor, como JSON.
    public string Leer(string objeto, string campo)
    {
        object valor = Valor(objeto, campo);
        return valor?.GetType().GetField("text")?.GetValue(valor) as string ?? JsonConvert.SerializeObject(valor);
    }

    // Escribe en un campo de entrada, o da un valor de la escena.
    public void Escribir(string objeto, string campo, string texto)
    {
        var (componente, info) = Miembro(objeto, campo);
        object actual = info.GetValue(componente);
        FieldInfo text = actual?.GetType().GetField("text");
        if (text != null)
            text.SetValue(actual, texto);
        else
            info.SetValue(componente, Convertir(texto, info.FieldType));
    }

    // El método público de un objeto de la escena, o el método estático de una clase de los scripts.
    private (object destino, MethodInfo info) Metodo(string objeto, string metodo)
    {
        var destinos = objetos.TryGetValue(objeto, out GameObject go)
            ? go.GetComponents<MonoBehaviour>().Select(c => ((object)c, c.GetType()))
            : new[] { ((object)null, typeof(ApiController).Assembly.GetType(objeto)) };
        return destinos.Select(d => (d.Item1, d.Item2?.GetMethod(metodo))).FirstOrDefault(d => d.Item2 != null);
    }

    // Llama un método, como lo hace el OnClick de un botón; devuelve lo que devuelva el método.
    public object Llamar(string objeto, string metodo, string argumentos)
    {
        var (destino, info) = Metodo(objeto, metodo);
        ParameterInfo[] parametros = info.GetParameters();
        string[] partes = parametros.Length > 1 ? argumentos.Split(' ', parametros.Length, StringSplitOptions.RemoveEmptyEntries) : new[] { argumentos };
        return info.Invoke(destino, parametros.Select((p, i) => Convertir(partes[i], p.ParameterType)).ToArray());
    }

    // Hace clic en la fila N (desde 1) de la lista del objeto.
    public void Fila(string objeto, int numero)
    {
        var (componente, lista) = Miembros(objeto).First(m => m.campo.FieldType == typeof(Transform));
        GameObject fila = ((Transform)lista.GetValue(componente)).GetChild(numero).gameObject;
        fila.GetComponent<FilaDocumento>().Seleccionar();
    }

    // La pantalla del objeto: sus textos y las filas de sus listas.
    public string Pantalla(string objeto)
    {
        var salida = new StringBuilder();
        foreach (var (componente, campo) in Miembros(objeto))
        {
            object valor = campo.GetValue(componente);
            if (valor is TMPro.TMP_Text texto)
                salida.AppendLine(campo.Name + ": " + texto.text);
            else if (valor is Transform lista)
                for (int i = 1; i < lista.childCount; i++)
                {
                    MonoBehaviour fila = lista.GetChild(i).gameObject.GetComponents<MonoBehaviour>().First();
                    salida.AppendLine("  fila " + i + ": " + string.Join(" | ", CamposDe(fila).Select(f => f.GetValue(fila)).OfType<TMPro.TMP_Text>().Select(t => t.text)));
                }
        }
        return salida.ToString();
    }

    // Un comando, una línea: "Objeto.Metodo args", "Objeto.campo = valor", "Objeto.campo", "Objeto fila N" u "Objeto".
    public string Ejecutar(string linea)
    {
        Match m;
        if ((m = Regex.Match(linea, @"^(\w+) fila (\d+)$")).Success)
            Fila(m.Groups[1].Value, int.Parse(m.Groups[2].Value));
        else if ((m = Regex.Match(linea, @"^(\w+)\.(\w+)\s*=\s*(.*)$")).Success)
            Escribir(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value);
        else if ((m = Regex.Match(linea, @"^(\w+)\.(\w+)\s*(.*)$")).Success)
        {
            if (Metodo(m.Groups[1].Value, m.Groups[2].Value).info == null)
                return Leer(m.Groups[1].Value, m.Groups[2].Value) + Environment.NewLine;
            object resultado = Llamar(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value);
            if (resultado != null)
                return JsonConvert.SerializeObject(resultado) + Environment.NewLine;
        }
        else
            return Pantalla(linea);
        return "";
    }

    private static object Convertir(string texto, Type tipo)
    {
        if (tipo == typeof(string))
            return texto;
        try
        {
            return JsonConvert.DeserializeObject(texto, tipo);
        }
        catch (JsonException)
        {
            return JsonConvert.DeserializeObject(JsonConvert.ToString(texto), tipo);
        }
    }
}
