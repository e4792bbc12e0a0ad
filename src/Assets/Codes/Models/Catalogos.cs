/*
 * Catalog entries for brands, measures and origins, with the request shapes for creating or
 * editing them; in those shapes Id is nullable, so a request can be sent without one.
 */
using System;

[Serializable]
public class Marca
{
    public int Id;
    public string Nombre;
}

[Serializable]
public class Medida
{
    public int Id;
    public string UnidadMedida;
}

[Serializable]
public class Origen
{
    public int Id;
    public string Nombre;
}

[Serializable]
public class AltaOModificacionMarcaViewModel
{
    public int? Id;
    public string Nombre;
}

[Serializable]
public class AltaOModificacionMedidaViewModel
{
    public int? Id;
    public string UnidadMedida;
}

[Serializable]
public class AltaOModificacionOrigenViewModel
{
    public int? Id;
    public string Nombre;
}
