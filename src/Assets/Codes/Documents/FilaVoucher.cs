// Fila de la lista de cotizaciones: la de documentos; al seleccionarla, la escena carga la cotización.
public class FilaVoucher : FilaDocumento
{
}
