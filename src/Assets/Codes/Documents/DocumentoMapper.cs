/// <summary>
/// Maps a Documento onto an AltaOModificacionDocumentoViewModel, copying issuer, receiver, seller,
/// amount, due date, type, branch and client-type fields one to one.
/// </summary>
public static class DocumentoMapper
{
    /// <summary>
    /// TotalDescuentos is the one value converted: GetValueOrDefault turns a null discount into 0,
    /// while every other field, Id included, is assigned as it stands.
    /// </summary>
    public static AltaOModificacionDocumentoViewModel ConvertirADocumentoViewModel(Documento documento)
    {
        // FechaEmision and NumeroDocumento, which Documento carries, are not part of this mapping.
        var viewModel = new AltaOModificacionDocumentoViewModel
        {
            Id = documento.Id,

            RutEmisor = documento.RutEmisor,
            NombreEmisor = documento.NombreEmisor,
            RutReceptor = documento.RutReceptor,
            NombreReceptor = documento.NombreReceptor,
            GiroEmisor = documento.GiroEmisor,
            GiroReceptor = documento.GiroReceptor,

            ComunaEmisor = documento.ComunaEmisor,
            ComunaReceptor = documento.ComunaReceptor,
            CiudadEmisor = documento.CiudadEmisor,
            CiudadReceptor = documento.CiudadReceptor,

            DireccionEmisor = documento.DireccionEmisor,
            DireccionReceptor = documento.DireccionReceptor,
            EmailEmisor = documento.EmailEmisor,
            EmailReceptor = documento.EmailReceptor,
            TelefonoEmisor = documento.TelefonoEmisor,
            TelefonoReceptor = documento.TelefonoReceptor,
            IdVendedor = documento.IdVendedor,
            NombreVendedor = documento.NombreVendedor,
            Comentarios = documento.Comentarios,

            TotalDescuentos = documento.TotalDescuentos.GetValueOrDefault(),
            Neto = documento.Neto,
            Iva = documento.Iva,
            Total = documento.Total,
            FechaVencimiento = documento.FechaVencimiento,

            IdTipoDocumento = documento.IdTipoDocumento,
            IdSucursal = documento.IdSucursal,
            IdTipoCliente = documento.IdTipoCliente,

            ListaItem = documento.ListaItem, // Se copia directamente el listado de items
        };

        return viewModel;
    }
}
