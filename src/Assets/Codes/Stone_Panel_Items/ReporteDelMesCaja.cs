/*
 * Shows one cash register's daily collections for a month as a paged list, with per-method totals
 * for the whole month. It can also show the month's withdrawals and the net left after them.
 * SolicitarListaVentas asks the API for daily totals for the branch, the DatePicker's month and
 * year, and the current register. ActualizarListaVentas then requests the month's withdrawals,
 * takes DataManager.Instance.importesDelMesPorDia as the working list, draws the current page and
 * fills the totals. SumarTotalEnRetiros redraws and also subtracts the withdrawals held in
 * DataManager.Instance.retirosDelMes.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

public class ReporteDelMesCaja : MonoBehaviour
{
    public GameEventSO OnCargaScreen;

    [SerializeField] private TMP_Text OutConsultaText;
    public FilaVentaMes filaVenta;

    [Header("Textos Totales")]
    [Space]
    [SerializeField] private TMP_Text TotalGeneral;
    [SerializeField] private TMP_Text TotalCredito;
    [SerializeField] private TMP_Text TotalDebito;
    [SerializeField] private TMP_Text TotalEfectivo;
    [SerializeField] private TMP_Text TotalCtaCorriente;
    [SerializeField] private TMP_Text TotalCheque;
    [SerializeField] private TMP_Text TotalTranferencias;
    [SerializeField] private TMP_Text TotalRetiros;
    [SerializeField] private TMP_Text TotalDiario;

    [SerializeField] private int elementosPorPagina = 10;
    [Header("Paginacion Ventas")]
    [Space]
    [SerializeField] private TMP_Text paginaActualText;
    [SerializeField] private TMP_Text TotalPaginasText;
    [SerializeField] private TMP_Text totalElementosText;
    [SerializeField] private Button botonPaginaSiguiente;
    [SerializeField] private Button botonPaginaAnterior;

    private Paginacion paginacion;

    /// <summary>
    /// After ActualizarListaVentas, importesRegistrados and importesActuales are the same list
    /// object, so a change through either one shows in both.
    /// </summary>
    public List<TotalesRecaudadosPorDiaViewModel> importesRegistrados = new List<TotalesRecaudadosPorDiaViewModel>();
    public List<TotalesRecaudadosPorDiaViewModel> importesActuales = new List<TotalesRecaudadosPorDiaViewModel>();
    public Color oddColor;
    public Color evenColor;


    public Transform ventasTransform;

    public DatePicker date;
    private decimal Retiros;





    private void OnEnable()
    {
        botonPaginaSiguiente.onClick.AddListener(SiguientePagina);
        botonPaginaAnterior.onClick.AddListener(PaginaAnterior);
        Retiros = 0;
    }

    private void OnDisable()
    {
        botonPaginaSiguiente.onClick.RemoveListener(SiguientePagina);
        botonPaginaAnterior.onClick.RemoveListener(PaginaAnterior);
    }
    public void LimpiarListaVentas()
    {
        // Keeps child 0. Destroy is deferred to the end of the frame, so childCount does not
        // shrink while the loop runs.
        if (ventasTransform.childCount > 1)
        {
            for (int i = 1; i < ventasTransform.childCount; i++)
                Destroy(ventasTransform.GetChild(i).gameObject);
        }
    }


    public void SumarTotalEnRetiros()
    {

        // CalcularTotalesConRetiros runs last. It writes TotalGeneral again and also sets the
        // withdrawals and net texts, which CalcularYActualizarTotales does not touch.
        ListarVentas();
        CalcularYActualizarTotales();
        CalcularTotalesConRetiros();
    }

    public void CalcularTotalesConRetiros()
    {
        decimal TotalImportesDelMes = 0;
        
        // Sums TotalRecaudado over every day in importesActuales, not only the visible page.
        foreach(TotalesRecaudadosPorDiaViewModel importe in importesActuales)
        {
            TotalImportesDelMes += importe.TotalRecaudado; 
        }

        // Reads retirosDelMes as it is at call time; an empty list gives 0 withdrawals.
        decimal MontoRetiros = SumarMontos(DataManager.Instance.retirosDelMes);
        // Net after withdrawals: for example, 1.500.000 collected minus 200.000 withdrawn shows
        // 1.300.000. It goes negative if withdrawals exceed collections.
        decimal MontoDiario = TotalImportesDelMes - MontoRetiros;
        // Mostrar los totales
        TotalGeneral.text = TotalImportesDelMes.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        TotalRetiros.text = MontoRetiros.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        TotalDiario.text = MontoDiario.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));

    }


    public void SolicitarListaVentas()
    {
        OnCargaScreen.Raise();
        // The month and year are read from the DatePicker when this runs, so a later change in the
        // picker has no effect until the request is sent again.
        ApiController.Instance.ObtenerTotalesRecaudadosPorDiaYCaja(
            DataManager.Instance.sucursalActual.id,
            date.GetSelectedMonth(),
            date.GetSelectedYear(),
            DataManager.Instance.CajaActual.Id
            );
    }

    public void ActualizarListaVentas()
    {

        // This method only issues the withdrawals request. Nothing below reads withdrawals;
        // SumarTotalEnRetiros brings them into the totals.
        SolicitarRetirosMes();
        importesRegistrados = DataManager.Instance.importesDelMesPorDia;

        importesActuales = importesRegistrados;


        ListarVentas();
        // Runs even when the list is empty, so every total text then shows 0.
        CalcularYActualizarTotales();



    }

    public void SolicitarRetirosMes()
    {
        ApiController.Instance.TraerRetirosPorMesYCaja(DataManager.Instance.sucursalActual.id, DataManager.Instance.CajaActual.Id, date.GetSelectedMonth(), date.GetSelectedYear());
    }



    public void ListarVentas()
    {
        LimpiarListaVentas();

        // On an empty list the message goes through RespuestaConsulta, and the page counters keep
        // their previous values because paging is not rebuilt.
        if (importesActuales.Count == 0)
        {
            RespuestaConsulta("0 Ventas encontradas.");
            return;
        }
        InicializarPaginacion(importesActuales.Count);
        ActualizarPagina();

    }

    public void InicializarPaginacion(int total)
    {
        paginacion = new Paginacion(total, elementosPorPagina);
        totalElementosText.text = total.ToString();
    }
    public void ActualizarPagina()
    {
        LimpiarListaVentas();

        if (importesActuales.Count == 0)
        {
            RespuestaConsulta("No hay Ventas disponibles.");
            return;
        }

        // Actualizar interacción de botones
        botonPaginaAnterior.interactable = !paginacion.EsPrimeraPagina();
        botonPaginaSiguiente.interactable = !paginacion.EsUltimaPagina();

        int indiceInicio = paginacion.ObtenerIndiceInicio();
        int indiceFinal = paginacion.ObtenerIndiceFinal();

        // Clamps the end index to the list size, so the loop never reads past the last day
        // whatever Paginacion returns.
        indiceFinal = Mathf.Min(indiceFinal, importesActuales.Count);

        for (int i = indiceInicio; i < indiceFinal; i++)
        {
            TotalesRecaudadosPorDiaViewModel importe = importesActuales[i];
            FilaVentaMes Fila = Instantiate(filaVenta, ventasTransform);
            int pos = i + 1;
            PopularDatosVenta(pos, Fila, importe);

            // Parity of the absolute index: with 10 per page, page 2 starts at index 10 and so
            // again at evenColor.
            if (i % 2 == 0)
            {
                Fila.Background.color = evenColor;
            }
            else
            {
                Fila.Background.color = oddColor;
            }
        }
        ActualizarTextoPaginacion();
    }

    // Métodos para navegar entre páginas
    public void SiguientePagina()
    {
        paginacion.SiguientePagina();
        ActualizarPagina();
    }

    public void PaginaAnterior()
    {
        paginacion.PaginaAnterior();
        ActualizarPagina();
    }

    // Método para actualizar los textos de páginas
    private void ActualizarTextoPaginacion()
    {
        paginaActualText.text = paginacion.PaginaActual.ToString();
        TotalPaginasText.text = paginacion.TotalPaginas.ToString();
    }
    private void PopularDatosVenta(int pos, FilaVentaMes f, TotalesRecaudadosPorDiaViewModel p)
    {
        // pos is the 1-based position in the whole list, so numbering continues across pages; with
        // 10 per page, the second page starts at 11.
        f.Numero.text = pos.ToString();
        // Shows the day and the abbreviated Spanish month name, without the year.
        f.Fecha.text = p.Fecha.ToString("dd MMM", CultureInfo.GetCultureInfo("es-ES"));
        f.TotalEfectivo.text = p.Efectivo.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        f.TotalDebito.text = p.TarjetaDebito.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        f.TotalCredito.text = p.TarjetaCredito.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        f.TotalTranferencias.text = p.TransferenciaBancaria.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        f.TotalCtaCorriente.text = p.CuentaCorriente.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        f.TotalCheque.text = p.Cheque.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        f.TotalGeneral.text = p.TotalRecaudado.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
    }




    public void RespuestaConsulta(string _string)
    {
        Debug.Log("RespuestaConsulta " + _string);
        OutConsultaText.text = _string;
    }



    /// <summary>
    /// Totals cover every day in importesActuales, whichever page is shown. Each payment method and
    /// the overall TotalRecaudado are summed separately, with nothing checking that the methods add
    /// up to the overall total.
    /// </summary>
    public void CalcularYActualizarTotales()
    {
        decimal TotalGral = 0;
        decimal TotalEfect = 0;
        decimal TotalCredi = 0;
        decimal TotalDebit = 0;
        decimal TotalTransferencias = 0;
        decimal TotalCheqe = 0;
        decimal TotalCuentaCorriente = 0;

        foreach (TotalesRecaudadosPorDiaViewModel importe in importesActuales)
        {
            TotalGral += importe.TotalRecaudado;
            TotalEfect += importe.Efectivo;
            TotalCredi += importe.TarjetaCredito;
            TotalDebit += importe.TarjetaDebito;
            TotalTransferencias += importe.TransferenciaBancaria;
            TotalCheqe += importe.Cheque;
            TotalCuentaCorriente += importe.CuentaCorriente;
        }        // Mostrar los totales

        TotalGeneral.text = TotalGral.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        TotalEfectivo.text = TotalEfect.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        TotalCredito.text = TotalCredi.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        TotalDebito.text = TotalDebit.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        TotalTranferencias.text = TotalTransferencias.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        TotalCheque.text = TotalCheqe.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        TotalCtaCorriente.text = TotalCuentaCorriente.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
    }

    /// <summary>
    /// Adds the Monto of each withdrawal; an empty list returns 0.
    /// </summary>
    public decimal SumarMontos(List<RetiroResultViewModel> retiros)
    {
        decimal total = 0;
        foreach (var retiro in retiros)
        {
            total += retiro.Monto; // Sumar el monto
        }
        return total;
    }

}
