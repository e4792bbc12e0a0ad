/*
 * One day's row in the monthly cash report: text fields for its number, its date, each payment
 * medium's total and the day's overall total, plus a background.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FilaVentaMes : MonoBehaviour
{
    public TMP_Text Numero;
    public TMP_Text Fecha;
    public TMP_Text TotalEfectivo;
    public TMP_Text TotalDebito;
    public TMP_Text TotalCredito;
    public TMP_Text TotalTranferencias;
    public TMP_Text TotalCtaCorriente;
    public TMP_Text TotalCheque;
    public TMP_Text TotalGeneral;

    [SerializeField]
    public Image Background;
}
