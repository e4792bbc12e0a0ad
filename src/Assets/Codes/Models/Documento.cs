/*
 * Data for a sales document, both as sent to the backend and as received from it. The base type
 * holds the fields a request sends, and Documento adds the number and issue date. ParsearDocumento
 * fills these from JSON, setting the nullable members to null when the JSON value is null. Items
 * refer to products by internal code and quantity.
 */
using System;
using System.Collections.Generic;

// Los datos de un documento que se dan de alta o se modifican.
[Serializable]
public class AltaOModificacionDocumentoViewModel
{
    public int? Id;
    public int IdTipoDocumento;
    public int IdSucursal;
    public int? IdTipoCliente;

    public string RutEmisor;
    public string NombreEmisor;
    public string GiroEmisor;
    public string ComunaEmisor;
    public string CiudadEmisor;
    public string DireccionEmisor;
    public string EmailEmisor;
    public string TelefonoEmisor;

    public string RutReceptor;
    public string NombreReceptor;
    public string GiroReceptor;
    public string ComunaReceptor;
    public string CiudadReceptor;
    public string DireccionReceptor;
    public string EmailReceptor;
    public string TelefonoReceptor;

    public int? IdVendedor;
    public string NombreVendedor;
    public string Comentarios;

    public decimal? TotalDescuentos;
    public decimal Neto;
    public decimal Iva;
    public decimal Total;
    public DateTime? FechaVencimiento;

    public ListaItem ListaItem;
}

// Un documento emitido: lo anterior más lo que asigna el backend.
[Serializable]
public class Documento : AltaOModificacionDocumentoViewModel
{
    /// <summary>
    /// Not nullable, so it reads 0 when it has not been set.
    /// </summary>
    public int NumeroDocumento;
    public DateTime? FechaEmision;
}

[Serializable]
public class ListaItem
{
    /// <summary>
    /// Filled from listaItem.items; it is a fresh list for each parsed document.
    /// </summary>
    public List<Item> Items;
}

[Serializable]
public class Item
{
    /// <summary>
    /// The product is identified by its internal code string, not by a numeric id.
    /// </summary>
    public string CodigoInterno;
    public int Cantidad;
}
