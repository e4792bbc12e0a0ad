using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// Evento de juego como asset: avisa con un valor a los oyentes que la escena registra.
public class GameEventSO<T> : ScriptableObject
{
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
}

// Evento de juego sin valor.
public class GameEventSO : GameEventSO<object>
{
    public void Raise()
    {
        Raise(null);
    }

    public void RegistrarOyente(UnityAction oyente)
    {
        RegistrarOyente(_ => oyente());
    }
}

public class GameEventIntSO : GameEventSO<int>
{
}

public class GameEventStringSO : GameEventSO<string>
{
}
