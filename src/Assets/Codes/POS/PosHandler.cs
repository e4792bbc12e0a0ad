using System.Collections.Generic;
using UnityEngine;

public class PosHandler : MonoBehaviour
{
    // Los ítems de la venta en curso.
    public List<Item> itemsVenta = new List<Item>();

    public void CargarListaCotizacion(ListaItem listaItem)
    {
        itemsVenta = new List<Item>(listaItem.Items);
    }
}
