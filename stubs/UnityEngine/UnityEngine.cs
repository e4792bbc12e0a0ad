// Stand-in del motor Unity (UnityEngine): objetos, componentes, corrutinas y el frame que corre el anfitrión.
// No es Unity: sólo los miembros que llaman los scripts del proyecto, la escena de ejemplo y las pruebas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity overrides equality so that a destroyed object compares equal to null, but this stub
    /// does not, so a destroyed object never equals null.
    /// </summary>
    public class Object
    {
        public string name;

        // Copia el objeto (o el GameObject del componente) con sus hijos; los campos que apuntan
        // dentro de la copia se redirigen a las copias, como Unity copia un prefab.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var mapa = new Dictionary<Object, Object>();
            GameObject origen = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copia = origen.Copiar(mapa);
            foreach (Component c in mapa.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && mapa.TryGetValue(o, out Object nuevo))
                            f.SetValue(c, nuevo);
                    }
                }
            }
            copia.transform.SetParent(parent);
            copia.Activar();
            return (T)mapa[original];
        }

        // Como Unity: el objeto deja a su padre al terminar el frame.
        public static void Destroy(Object obj)
        {
            // Unlike Unity, OnDisable and OnDestroy are never called, and a destroyed component
            // stays on its GameObject, because EjecutarFrame only detaches destroyed GameObjects.
            Motor.destruidos.Add(obj);
        }

        internal Object Clonar()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class GameObject : Object
    {
        internal readonly List<Component> componentes = new List<Component>();
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string nombre = "GameObject")
        {
            name = nombre;
            transform = new Transform { gameObject = this };
            componentes.Add(transform);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type tipo)
        {
            var c = (Component)Activator.CreateInstance(tipo);
            c.gameObject = this;
            c.name = name;
            componentes.Add(c);
            if (activeInHierarchy)
                (c as MonoBehaviour)?.Activar();
            return c;
        }

        public T GetComponent<T>()
        {
            return componentes.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return componentes.OfType<T>().ToArray();
        }

        public void SetActive(bool valor)
        {
            if (valor == activeSelf)
                return;
            activeSelf = valor;
            if (valor)
                Activar();
            else
                Desactivar();
        }

        // Como Unity, activar o desactivar un objeto alcanza a sus hijos activos.
        internal void Activar()
        {
            if (!activeInHierarchy)
                return;
            foreach (MonoBehaviour m in componentes.OfType<MonoBehaviour>().ToList())
                m.Activar();
            foreach (Transform hijo in transform.hijos.ToList())
                hijo.gameObject.Activar();
        }

        private void Desactivar()
        {
            foreach (MonoBehaviour m in componentes.OfType<MonoBehaviour>().ToList())
                m.Llamar("OnDisable");
            foreach (Transform hijo in transform.hijos.Where(h => h.gameObject.activeSelf).ToList())
                hijo.gameObject.Desactivar();
        }

        internal GameObject Copiar(Dictionary<Object, Object> mapa)
        {
            var copia = new GameObject(name) { activeSelf = activeSelf };
            mapa[this] = copia;
            mapa[transform] = copia.transform;
            foreach (Component c in componentes.Where(c => c != transform))
            {
                var nuevo = (Component)c.Clonar();
                nuevo.gameObject = copia;
                if (nuevo is MonoBehaviour m)
                    m.despierto = false;
                copia.componentes.Add(nuevo);
                mapa[c] = nuevo;
            }
            foreach (Transform hijo in transform.hijos)
                hijo.gameObject.Copiar(mapa).transform.SetParent(copia.transform);
            return copia;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> hijos = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => hijos.Count;

        public Transform GetChild(int index)
        {
            return hijos[index];
        }

        public void SetParent(Transform nuevoPadre)
        {
            parent?.hijos.Remove(this);
            parent = nuevoPadre;
            nuevoPadre?.hijos.Add(this);
        }
    }

    public class Behaviour : Component
    {
    }

    /// <summary>
    /// Only Awake, OnEnable and OnDisable are called here, whereas Unity also runs Start and
    /// Update.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool despierto;

        // Corre la rutina hasta su primer yield; el resto, un paso por frame (Motor.EjecutarFrame).
        public Coroutine StartCoroutine(IEnumerator rutina)
        {
            // Unlike Unity, the routine keeps running after its object is disabled or destroyed.
            if (Motor.Avanzar(rutina))
                Motor.rutinas.Add(rutina);
            return new Coroutine();
        }

        internal void Activar()
        {
            if (!despierto)
            {
                despierto = true;
                Llamar("Awake");
            }
            Llamar("OnEnable");
        }

        internal void Llamar(string metodo)
        {
            GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
        }
    }

    public sealed class Coroutine
    {
    }

    public class AsyncOperation
    {
        public virtual bool isDone => true;
    }

    // Lo que hace el bucle de Unity entre frames; el anfitrión (la escena de ejemplo) llama EjecutarFrame.
    public static class Motor
    {
        internal static readonly List<IEnumerator> rutinas = new List<IEnumerator>();
        internal static readonly List<Object> destruidos = new List<Object>();

        // Reanuda las corrutinas, luego quita los objetos destruidos; dice si quedan corrutinas pendientes.
        public static bool EjecutarFrame()
        {
            foreach (IEnumerator rutina in rutinas.ToList())
            {
                if (rutina.Current is AsyncOperation op && !op.isDone)
                    continue;
                if (!Avanzar(rutina))
                    rutinas.Remove(rutina);
            }
            foreach (GameObject go in destruidos.OfType<GameObject>())
                go.transform.SetParent(null);
            destruidos.Clear();
            return rutinas.Count > 0;
        }

        // Como Unity, una excepción en una corrutina se registra y la termina.
        internal static bool Avanzar(IEnumerator rutina)
        {
            try
            {
                return rutina.MoveNext();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
                return false;
            }
        }
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    public static class Debug
    {
        public static void Log(object mensaje) => Console.Error.WriteLine(mensaje);
        public static void LogWarning(object mensaje) => Console.Error.WriteLine("Warning: " + mensaje);
        public static void LogError(object mensaje) => Console.Error.WriteLine("Error: " + mensaje);
    }

    public static class Application
    {
        /// <summary>
        /// Unity returns a per-application folder chosen by the platform, but this stub uses a
        /// folder named Program under the system temp path and creates it on each read.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Program")).FullName;

        /// <summary>
        /// Only prints the URL to standard output, whereas Unity opens it with the platform's
        /// browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> oyentes = new List<UnityAction>();

        public void AddListener(UnityAction accion) => oyentes.Add(accion);
        public void RemoveListener(UnityAction accion) => oyentes.Remove(accion);

        public void Invoke()
        {
            foreach (UnityAction accion in oyentes.ToList())
                accion();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        public bool interactable = true;
    }

    public class Image : Behaviour
    {
        public Color color;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
