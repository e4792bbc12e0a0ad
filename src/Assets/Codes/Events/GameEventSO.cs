using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// Evento de juego como asset: avisa con un valor a los oyentes que la escena registra.
public class GameEventSO<T> : ScriptableObject
{
    /// <summary>
    /// Raise walks this list from the end, so a listener that removes itself while being called
    /// does not make the next one get skipped. One added during Raise is not called until the next
    /// Raise.
    /// </summary>
    private readonly List<UnityAction<T>> oyentes = new List<UnityAction<T>>();

    public void Raise(T valor)
    {
        for (int i = oyentes.Count - 1; i >= 0; i--)
            oyentes[i](valor);
    }

    public void RegistrarOyente(UnityAction<T> oyente)
    {
        oyentes.Add(oyente);
    }

    // Quien registra un oyente lo quita al desactivarse, para que no quede colgado del asset.
    public void EliminarOyente(UnityAction<T> oyente)
    {
        oyentes.Remove(oyente);
    }
}

// Evento de juego sin valor.
public class GameEventSO : GameEventSO<object>
{
    private readonly Dictionary<UnityAction, UnityAction<object>> envoltorios = new Dictionary<UnityAction, UnityAction<object>>();

    public void Raise()
    {
        Raise(null);
    }

    public void RegistrarOyente(UnityAction oyente)
    {
        // The base list holds UnityAction<object>, so each oyente gets a wrapper. The dictionary
        // keeps that same wrapper so EliminarOyente can remove it, because a new lambda would not
        // match the registered one.
        UnityAction<object> envoltorio = _ => oyente();
        envoltorios[oyente] = envoltorio;
        RegistrarOyente(envoltorio);
    }

    public void EliminarOyente(UnityAction oyente)
    {
        if (envoltorios.Remove(oyente, out UnityAction<object> envoltorio))
            EliminarOyente(envoltorio);
    }
}

public class GameEventIntSO : GameEventSO<int>
{
}

public class GameEventStringSO : GameEventSO<string>
{
}
