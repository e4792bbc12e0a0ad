/*
 * Holds one document row's texts and background, and reports its document id through an int game
 * event when selected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FilaDocumento : MonoBehaviour
{
    public TMP_Text Numero;
    public TMP_Text Tipo;
    public TMP_Text Fecha;
    public TMP_Text RutCliente;
    public TMP_Text NombreCliente;
    public TMP_Text Vendedor;
    public TMP_Text Total;

    [SerializeField]
    public Image Background;

    [SerializeField] private GameEventIntSO SeleccionarVoucher;

    private int idVoucher;

    public void SetId(int _id)
    {
        this.idVoucher = _id;
    }

    /// <summary>
    /// Sends 0 if SetId was never called.
    /// </summary>
    public void Seleccionar()
    {
        SeleccionarVoucher.Raise(idVoucher);
    }





}
